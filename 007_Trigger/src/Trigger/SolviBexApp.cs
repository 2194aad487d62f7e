/*
 * Runs an AR camera feature whose UI state lives almost entirely in Animator parameters: the
 * private properties read and write those parameters, and several writes also ask the loader
 * service to clean up. Start waits for the loader service and camera permission, turns tracking
 * off, selects photo mode and runs Init_Scan, which waits for Vuforia, loads the tracker data sets
 * and starts polling for a nearby landmark. Update runs every frame and derives Vuforia
 * enablement, torch, tracker activity, gyro input and landmark prefab loading from the current
 * animator state and flags. Panel and trackable events are subscribed in OnEnable and removed in
 * OnDisable. Photos are read from the screen, and videos go through the video camera's session and
 * recording calls.
 */
namespace Trigger {
	using System;
	using System.Collections;
	using System.Collections.Generic;

	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.EventSystems;

	using Trigger.View;
	using Trigger.Service;
	using Trigger.Service.SolviBexAudioService;
	using Trigger.Native;
	using Trigger.Util;

	/// <summary>
	/// Awake also fetches an Animator from this object, and every state property below uses it, so
	/// the object needs one besides these two required components.
	/// </summary>
	[RequireComponent(typeof(UnityEngine.EventSystems.EventSystem))]
	[RequireComponent(typeof(UnityEngine.EventSystems.StandaloneInputModule))]
	public class SolviBexApp : MonoBehaviour {

		/// <summary>
		/// Parent that InitTarget moves looked-up trackables under, keeping their local transform.
		/// </summary>
		[SerializeField]
		private Transform TargetGroup = null;

		[SerializeField]
		private SolviBex.SolviBexWorldCamera WorldCamera = null;

		[SerializeField]
		private SolviBexVideoCamera VideoCamera = null;

		[SerializeField]
		private Vuforia.BackgroundPlaneBehaviour BackgroundPlane = null;

		/// <summary>
		/// Shows recording progress as a 0..1 fraction. It is reset to 0 when a recording stops.
		/// </summary>
		[SerializeField]
		private TrackbarView CaptureTrackbarView = null;

		[SerializeField]
		private TrackbarView ReplayTrackbarView = null;

		[SerializeField]
		private PhotoView PhotoView = null;

		/// <summary>
		/// Plays back the recorded clip in the replay state and is stopped before saving or
		/// deleting it.
		/// </summary>
		[SerializeField]
		private MediaPlayerCtrl VideoView = null;

		/// <summary>
		/// Receives a localization key built by DoToast before the toast trigger fires.
		/// </summary>
		[SerializeField]
		private LocalizationText ToastText = null;

		/// <summary>
		/// Switched on and off together with the tracker service by EnableTracking.
		/// </summary>
		[SerializeField]
		private GroupTrackers _groupTrackers;

		/// <summary>
		/// Supplies CurrentCharacter for analytics event names and drives the hold-to-record filler
		/// and the animated video button.
		/// </summary>
		[SerializeField]
		private TargetTrackedPanel _targetPanel;

		[SerializeField]
		private CollectiblesPanel _collectiblePanel;

		[SerializeField]
		private CollectibleItemPanel _collectibleItemPanel;

		[SerializeField]
		private Image videoPlayImage;

		/// <summary>
		/// Its pitch is copied into the animator every frame. It moves only while landmark scanning
		/// and is reset otherwise.
		/// </summary>
		[SerializeField]
		private Gyro _landmarkGyro;

		/// <summary>
		/// Forced to page 2 after the collectibles intro opens, by DelayIntroPanelPageSet.
		/// </summary>
		[SerializeField]
		private Carousel_Intro _introCarousel;

		/// <summary>
		/// Parent for the instantiated landmark prefab.
		/// </summary>
		[SerializeField]
		private Transform _landmarkRoot;

		/// <summary>
		/// Its fade events restart tracking when the scan panel is fully shown and stop it when the
		/// panel fades out with no object tracked.
		/// </summary>
		[SerializeField]
		private PanelAlpha _panelScanAlpha;

		[SerializeField]
		private Sprite _shareSpriteAndroid;

		private Animator _animator;

		private AudioSource _landmarkAmbience;

		private LandmarkAR _landmarkAr;

		/// <summary>
		/// Set by CheckLandmark to the first valid location found within range and time. Once
		/// non-null it ends the polling and is passed to the landmark prefab's Setup.
		/// </summary>
		private Location _landmarkTriggered;

		/// <summary>
		/// True from the start of a photo capture until the screenshot is taken. While set, Update
		/// leaves the torch alone and photo button releases are ignored.
		/// </summary>
		private bool _enableFlash = false;
		/// <summary>
		/// True while the video camera has an open session, between StartSession and EndSession.
		/// </summary>
		private bool _captureSession = false;
		/// <summary>
		/// Records whether the landmark prefab has been requested, so Update loads it once when
		/// scanning starts and cleans it up once when scanning stops.
		/// </summary>
		private bool _landmarkActive = false;

		/// <summary>
		/// Current and previous frame's "app-scan" state, compared in Update to detect entry into
		/// the scan state.
		/// </summary>
		private bool _isAppInScan = false;
		private bool _prevAppInScan = false;

		public bool IsAppInScan { get { return _isAppInScan; } }

		/// <summary>
		/// Each property here mirrors one Animator parameter, so the controller's transitions react
		/// to every write. The string names must match the controller's parameters exactly.
		/// </summary>
		private bool IsPhotoVidReady { get { return _animator.GetBool("PhotoVidReady"); } set { _animator.SetBool("PhotoVidReady", value); } }
		private bool IsLandmarkIntro { get { return _animator.GetBool("IsLandmarkIntro"); } set { _animator.SetBool("IsLandmarkIntro", value); } }

		private float LandmarkCapturePitch { get { return _animator.GetFloat("landmarkCapturePitch"); } set { _animator.SetFloat("landmarkCapturePitch", value); } }
		private bool IsPhotoFlash { get { return _animator.GetBool("photo-flash"); } set { _animator.SetBool("photo-flash", value); } }
		private bool IsFirstLaunch { get { return _animator.GetBool("IsFirstLaunch"); } set { _animator.SetBool("IsFirstLaunch", value); } }
		private bool IsObjectTracking { get { return _animator.GetBool("IsObjectTracking"); } set { _animator.SetBool("IsObjectTracking", value); } }
		private bool IsDebugPanel { get { return _animator.GetBool("debugPanel"); } set { _animator.SetBool("debugPanel", value); } }

		private bool IsLandmarkARScanning { get { return _animator.GetBool("IsLandmarkARScanning"); } set { _animator.SetBool("IsLandmarkARScanning", value); } }
		public bool IsLandmarkARScan { get { return _animator.GetBool("IsLandmarkARScanBtn"); } set { _animator.SetBool("IsLandmarkARScanBtn", value); } }
		/// <summary>
		/// Any write, true or false, triggers loader cleanup. Only a true write plays the
		/// landmark-active sound.
		/// </summary>
		public bool IsLandmarkAR {
			get { return _animator.GetBool("IsLandmarkAR"); }
			set {
				_animator.SetBool("IsLandmarkAR", value);
				if (value) { ((SolviBexAudioService)Service<AudioService>.I).PlayLandmarkARActive(); }

				Service<LoaderService>.I.Cleanup();
			}
		}
		/// <summary>
		/// These setters also call LoaderService.Cleanup after every write, so toggling a panel
		/// flag releases loaded assets.
		/// </summary>
		private bool IsReview { get { return _animator.GetBool("IsReview"); } set { _animator.SetBool("IsReview", value); Service<LoaderService>.I.Cleanup(); } }
		private bool IsUnlockedItem { get { return _animator.GetBool("IsUnlockedItem"); } set { _animator.SetBool("IsUnlockedItem", value); Service<LoaderService>.I.Cleanup(); } }
		private bool IsLockedItem { get { return _animator.GetBool("IsLockedItem"); } set { _animator.SetBool("IsLockedItem", value); Service<LoaderService>.I.Cleanup(); } }
		private bool IsCollectibleItem { get { return _animator.GetBool("IsCollectibleItem"); } set { _animator.SetBool("IsCollectibleItem", value); Service<LoaderService>.I.Cleanup(); } }
		/// <summary>
		/// Write-only flags, set once in Awake or not read back here.
		/// </summary>
		private bool IsAndroid { set { _animator.SetBool("IsAndroid", value); } }
		private bool IsTablet { set { _animator.SetBool("IsTablet", value); } }
		private bool IsTracking { set { _animator.SetBool("IsTracking", value); } }
		private bool IsHelp { get { return _animator.GetBool("IsHelp"); } set { _animator.SetBool("IsHelp", value); } }
		private bool IsHologram { get { return _animator.GetBool("IsHologram"); } set { _animator.SetBool("IsHologram", value); } }
		private bool IsReplay { get { return _animator.GetBool("IsReplay"); } set { _animator.SetBool("IsReplay", value); Service<LoaderService>.I.Cleanup(); } }
		private bool IsCapture { get { return _animator.GetBool("IsCapture"); } set { _animator.SetBool("IsCapture", value); } }
		private bool CanShare { get { return _animator.GetBool("CanShare"); } set { _animator.SetBool("CanShare", value); } }

		/// <summary>
		/// Values of the ModeIndex animator integer. Update turns the torch on in "app-view" only
		/// in VideoMode.
		/// </summary>
		private const int PhotoMode = 0;
		private const int VideoMode = 1;

		private int ModeIndex { get { return _animator.GetInteger("ModeIndex"); } set { _animator.SetInteger("ModeIndex", value); } }
		/// <summary>
		/// Seconds the photo/video button has been held. Holding past 0.3 s switches to video.
		/// </summary>
		private float _clickTimer;
		/// <summary>
		/// Seconds of hold-driven recording. It stays 0 until video mode starts, and reaching
		/// Config.CaptureVideoMaxLength stops the recording.
		/// </summary>
		private float _videoTimer;
		private bool _isPhotoVideoBtnDown;
		/// <summary>
		/// Pending coroutine that restores tracking after focus returns. It is stopped on every
		/// focus change, so at most one runs.
		/// </summary>
		private Coroutine _onDelayCoroutine;

		/// <summary>
		/// Set in Awake. CheckDurationInApp measures the session length from it.
		/// </summary>
		private DateTime _appStartTime = DateTime.MinValue;
		/// <summary>
		/// Pending delayed show of the unlocked-item overlay. It is replaced on each
		/// DisplayUnlockedItem call.
		/// </summary>
		private Coroutine _delayUnlockedItemCoroutine;

		protected void Awake() {
			_animator = GetComponent<Animator>();
			IsAndroid = Application.platform == RuntimePlatform.Android;
			IsFirstLaunch = TriggerData.IsFirstTimeLaunched;
			// Height over width. For example, 1920x1080 gives about 1.78, which is not a tablet,
			// and 2048x1536 gives about 1.33, which counts as a tablet because it is at or below
			// 1.4.
			float screenRatio = ((float)Screen.height / (float)Screen.width);
			IsTablet = screenRatio <= 1.4f;

			// The early request's answer is ignored here. ButtonEvent_ModeVideo asks again and
			// reacts to the result.
			NativeMicrophone.RequestRecordPermission((bool granted) => { });
			// The key must be assigned before InitVuforia so that initialization uses it.
			Vuforia.VuforiaAbstractConfiguration.Instance.Vuforia.LicenseKey = "YOUR_VUFORIA_LICENSE_KEY";
			Vuforia.VuforiaRuntime.Instance.InitVuforia();
			_appStartTime = System.DateTime.Now;
		}

		/// <summary>
		/// Runs as a coroutine so it can wait for the loader service and the user's camera answer
		/// before any UI flow starts.
		/// </summary>
		protected IEnumerator Start() {
			while(!Service<LoaderService>.I.IsReady) {
				yield return null;
			}

			// Polls every 0.5 s while the user has not yet answered the camera permission prompt.
			while(NativeCamera.GetAuthorizationStatus() == NativeCamera.AuthorizationStatus.NotDetermined) {
				yield return new WaitForSeconds(0.5f);
			}

			var cameraStatus = NativeCamera.GetAuthorizationStatus();
			Debug.Log("SolviBexApp.Start: camera authorization status: " + cameraStatus);
			// Either a non-authorized status or a missing Android camera permission aborts the
			// feature: alert, analytics event, a one-second pause, then exit.
			if(cameraStatus != NativeCamera.AuthorizationStatus.Authorized || !NativeShare.CheckHasPermission("android.permission.CAMERA")) {
				NativeCamera.ShowAlert("Camera access is required to use this feature. Please go to Settings to re-enable.");
				SceneLauncher.CyteraEvent("Error_CameraRestricted");
				yield return new WaitForSeconds(1);
				AnimEvent_ExitFeature();
				yield break;
			}

			// Tracking starts off. Update enables it on the first frame the animator enters
			// "app-scan".
			EnableTracking(false);
			ModeIndex = PhotoMode;
			StartCoroutine(Init_Scan());
			// First launch shows the intro. Otherwise the loaded state is triggered directly.
			if(IsFirstLaunch) { DoIntro(); } else { DoLoaded(); }

			yield return null;
		}

		/// <summary>
		/// Hooks static events from panels, sections and Vuforia handlers. OnDisable removes each
		/// one, so disable/enable cycles do not stack duplicate handlers.
		/// </summary>
		private void OnEnable() {
			CollectibleSection.OnUnlockedCollectibleItemPressed += EnableCollectibleItem;
			CollectibleSection.OnLockedCollectibleItemPressed += ToggleLockedItem;

			CharacterSection.OnLockedCharacterPressed += ToggleLockedItem;
			CharacterSection.OnUnlockedCharacterPressed += ButtonEvent_ScanListToCollectibleItem;

			Vuforia.CharacterTrackableEventHandler.OnCharacterIsTracking += EnableIsObjectTracking;
			// Losing a tracked character both sends the animator back to scan and clears
			// IsObjectTracking.
			Vuforia.CharacterTrackableEventHandler.OnCharacterIsLostTracking += DoScan;
			Vuforia.CharacterTrackableEventHandler.OnCharacterIsLostTracking += DisableIsObjectTracking;

			ScanCharacter.OnDisplayUnlockedOverlay += DisplayUnlockedItem;

			CollectibleItemPanel.OnCollectiblePressed += EnableHologramMsg;

			CollectibleItemPanel.OnShareGifItemPressed += ButtonEvent_CopyGif;
			CollectibleItemPanel.OnSaveGifItemPressed += ButtonEvent_SaveGif;

			CollectibleItemPanel.OnSharePhotoItemPressed += ButtonEvent_SharePhoto;
			CollectibleItemPanel.OnSavePhotoItemPressed += ButtonEvent_SavePhoto;

			CollectibleItemPanel.OnChangedItem += DisableHologram;
			CollectibleItemPanel.OnOverwriteShare += OnOverwriteShare;

			ExclusiveSection.OnUnlockedCollectibleItemPressed += EnableCollectibleItem;

			TargetTrackedPanel.OnHideNewPinHeader += DisableUnlockedItem;
			TargetTrackedPanel.OnCharacterIsLoaded += EnablePhotoVidReady;

			_panelScanAlpha.OnAlphaFull += OnScanPanelAlphaFull;
			_panelScanAlpha.OnAlphaOut += OnScanPanelAlphaOut;
		}

		/// <summary>
		/// Unhooks everything OnEnable added, then reports the session length. This also happens
		/// when AnimEvent_ExitFeature deactivates the object.
		/// </summary>
		private void OnDisable() {
			CollectibleSection.OnUnlockedCollectibleItemPressed -= EnableCollectibleItem;
			CollectibleSection.OnLockedCollectibleItemPressed -= ToggleLockedItem;

			CharacterSection.OnLockedCharacterPressed -= ToggleLockedItem;
			CharacterSection.OnUnlockedCharacterPressed -= ButtonEvent_ScanListToCollectibleItem;

			Vuforia.CharacterTrackableEventHandler.OnCharacterIsTracking -= EnableIsObjectTracking;
			Vuforia.CharacterTrackableEventHandler.OnCharacterIsLostTracking -= DoScan;
			Vuforia.CharacterTrackableEventHandler.OnCharacterIsLostTracking -= DisableIsObjectTracking;

			ScanCharacter.OnDisplayUnlockedOverlay -= DisplayUnlockedItem;

			CollectibleItemPanel.OnCollectiblePressed -= EnableHologramMsg;

			CollectibleItemPanel.OnShareGifItemPressed -= ButtonEvent_CopyGif;
			CollectibleItemPanel.OnSaveGifItemPressed -= ButtonEvent_SaveGif;

			CollectibleItemPanel.OnSharePhotoItemPressed -= ButtonEvent_SharePhoto;
			CollectibleItemPanel.OnSavePhotoItemPressed -= ButtonEvent_SavePhoto;

			CollectibleItemPanel.OnChangedItem -= DisableHologram;
			CollectibleItemPanel.OnOverwriteShare -= OnOverwriteShare;

			ExclusiveSection.OnUnlockedCollectibleItemPressed -= EnableCollectibleItem; ;

			TargetTrackedPanel.OnHideNewPinHeader -= DisableUnlockedItem;
			TargetTrackedPanel.OnCharacterIsLoaded -= EnablePhotoVidReady;

			_panelScanAlpha.OnAlphaFull -= OnScanPanelAlphaFull;
			_panelScanAlpha.OnAlphaOut -= OnScanPanelAlphaOut;

			CheckDurationInApp();
		}

		/// <summary>
		/// Any pending restore is stopped first, so rapid focus changes leave at most one delayed
		/// restore. Losing focus stops tracking at once. Regaining focus restores it after a delay.
		/// </summary>
		private void OnApplicationFocus(bool hasFocus) {

			if(_onDelayCoroutine != null) {
				StopCoroutine(_onDelayCoroutine);
				_onDelayCoroutine = null;
			}

			if(!hasFocus) {
				EnableTracking(false);
			} else {
				_onDelayCoroutine = StartCoroutine(OnDelayFocus());
			}

			// In both directions the tracked-object flag is cleared and lingering characters are
			// deleted.
			IsObjectTracking = false;
			TriggerData.DeleteLingeringCharacters (false, false);
		}

		private void OnScanPanelAlphaFull() {
			if(_targetPanel != null) {
				_targetPanel.Reset();
			}
			// Tracking is disabled and then enabled, which restarts it from a stopped state after
			// the panel reset.
			EnableTracking(false);
			EnableTracking(true);
		}

		private void OnScanPanelAlphaOut() {
			// The fade-out only tears down tracking when no object is currently tracked.
			if(!IsObjectTracking) {
				if(_targetPanel != null) {
					_targetPanel.Reset();
				}
				TriggerData.DeleteLingeringCharacters (true, true);
				EnableTracking(false);
			}
		}

		/// <summary>
		/// Waits 0.75 s after focus returns, deletes lingering characters, waits one more frame,
		/// then re-enables tracking and clears its own handle.
		/// </summary>
		private IEnumerator OnDelayFocus() {
			yield return new WaitForSeconds(0.75f);

			TriggerData.DeleteLingeringCharacters (false, false);
			yield return null;

			EnableTracking(true);
			_onDelayCoroutine = null;
		}

		private void CheckDurationInApp()
		{
			// Measured from Awake. For example, 90.5 s in the feature sends 90.5 with
			// "Session_Length".
			TimeSpan duration = System.DateTime.Now - _appStartTime;
			SceneLauncher.CyteraEvent("Session_Length", (float)duration.TotalSeconds);
		}

		private void OnOverwriteShare(bool flag) {
			// Age restriction always wins. For a restricted user CanShare stays false whatever the
			// panel asks.
			CanShare = NativeWrapper.UserIsAgeRestricted() ? false : flag;
		}

		private void EnableHologramMsg() {
			ToggleHologram();
		}

		/// <summary>
		/// Started from Start, ButtonEvent_ToScan and DoBack. Sharing is set from the age check at
		/// once, and the camera and data set work waits for Vuforia to finish initializing.
		/// </summary>
		private IEnumerator Init_Scan() {
			CanShare = !NativeWrapper.UserIsAgeRestricted();
			while(!Vuforia.VuforiaManager.Instance.Initialized) { yield return null; }
			Service<CameraService>.I.SetContinuousAutoFocus();

			Service<TrackerService>.I.LoadAllPredefinedDataSet();

			StartCoroutine(CheckLandmark());
		}

		/// <summary>
		/// Waits for the data and GPS services, gives up if location is disabled or no landmark
		/// data exists, then rechecks all landmarks every 30 s until one triggers.
		/// </summary>
		private IEnumerator CheckLandmark() {
			while(!Service<DataService>.I.IsReady) {
				Debug.Log("DataService not ready yet!!");
				yield return null;
			}

			while(!Service<GpsService>.I.IsReady) {
				Debug.Log("GpsService not ready yet!!");
				yield return null;
			}

			if (!Service<GpsService>.I.LocationEnabledByUser) {
				Debug.LogWarning("Location permissions not enabled, cannot activate landmark feature.");
				yield break;
			}

			if(Service<DataService>.I.Landmarks == null) {
				Debug.LogWarning("Could not retrieve landmark data, cannot activate landmark feature.");
				yield break;
			}

			while(_landmarkTriggered == null)  {
				Debug.Log("Checking if within range of landmark ...");

				foreach(Location location in Service<DataService>.I.Landmarks.Locations) {
					Debug.Log("Location Valid: " + location.Valid);
					if (!location.Valid)
						continue;

					// A location triggers only when both hold: the distance is within its
					// threshold, in whatever unit Gps.Distance returns, and now lies inside its
					// start/end window. For example, a distance of 120 against a threshold of 150,
					// inside the window, triggers. A distance of 200 does not.
					var distance = Gps.Distance(location.Gps, Service<GpsService>.I.Origin);
					var timeValid = Service<TimeService>.I.WithInDateTime(location.StartTime, location.EndTime);

					Debug.Log("location name: " + location.name);
					Debug.Log("Distance: " + distance + " | location threshold: " + location.threshold + " | time valid: " + timeValid);

					if(distance <= location.threshold) {
						if(timeValid) {
							_landmarkTriggered = location;
							IsLandmarkAR = true;
							Debug.Log("Triggering landmark for location: " + location.name + ".");
							SceneLauncher.CyteraEvent("Landmark_Activated",location.name);
							// Stops at the first match. The loop still waits its 30 s before the
							// while condition sees the location and ends.
							break;
						}
					}
				}

				yield return new WaitForSeconds(30);
			}
		}

		public void AnimEvent_PlaySound(AudioClip audioClip) {
			Service<AudioService>.I.PlaySound(audioClip, false);
		}

		public void AnimEvent_CheckFirstRun() {
			IsHelp = false;
		}

		public void AnimEvent_PlayDetect() {
			Service<AudioService>.I.PlayDetect();
		}

		/// <summary>
		/// Also called by Start when camera access is refused.
		/// </summary>
		public void AnimEvent_ExitFeature() {
			// Shutdown runs only when a ZallaNo.CyteraLoader exists in the scene. Otherwise the
			// call only logs.
			if(FindObjectOfType<ZallaNo.CyteraLoader>() != null) {
				((SolviBexAudioService)Service<AudioService>.I).PlayBackToSWApp();
				SceneLauncher.CyteraEvent("Button_Exit");
				// Recording is finished before the object is deactivated. Deactivation runs
				// OnDisable, which unhooks events and reports the session length.
				CancelCapture(null);
				gameObject.SetActive(false);
				SceneLauncher.HandleFeatureShutdown();
				ZallaNo.CyteraLoader.Instance.CloseFeature();
				NativeWrapper.QcarRendererEnd();
			} else {
				Debug.Log("AnimEvent_ExitFeature");
			}
		}

		public void AnimEvent_LoadInRoomScene() {
			UnityEngine.SceneManagement.SceneManager.LoadScene(Config.InRoomSceneName);
		}

		/// <summary>
		/// Back priority: inside landmark scanning, close its intro, then discard a reviewed photo,
		/// then leave scanning. Otherwise close a locked item, discard a reviewed photo, discard a
		/// replayed video, and only then go back a screen. Escape in Update also routes here.
		/// </summary>
		public void ButtonEvent_Back() {
			//if already in a landmark AR couroutine, then back out of that instead
			if (IsLandmarkARScanning) {
				if (IsLandmarkIntro) {
					IsLandmarkIntro = false;
					return;
				}

				if (IsReview) {
					ButtonEvent_DeletePhoto();
					return;
				}

				// Leaving landmark scanning also flips the scan-button flag. Both toggles do
				// nothing without location permission.
				ToggleIsLandmarkARScanning();
				ToggleIsLandmarkARScan();
				return;
			}
			if(IsLockedItem) {
				IsLockedItem = false;
				return;
			}
			if(IsReview) {
				ButtonEvent_DeletePhoto();
				return;
			}
			if(IsReplay) {
				ButtonEvent_DeleteVideo();
				return;
			}
			DoBack();
		}

		public void ButtonEvent_Help() {
			// Ignored while recording. Otherwise the action depends on the current layer-0 state:
			// intros close, the scan screen opens the matching intro, and collectibles open its
			// own intro.
			if(IsCapture) { return; }
			if(_animator.GetCurrentAnimatorStateInfo(0).IsName("app-intro") || _animator.GetCurrentAnimatorStateInfo(0).IsName("app-introcollectibles")) {
				ButtonEvent_Back();
			} else if(_animator.GetCurrentAnimatorStateInfo(0).IsName("app-scan")) {
				if(IsLandmarkARScanning) {
					IsLandmarkIntro = true;
				} else {
					DoIntro();
				}
			} else if(_animator.GetCurrentAnimatorStateInfo(0).IsName("app-collectibles")) {
				DoIntroCollectibles();
			}
		}

		public void ButtonEvent_HelpClose() {
		}

		public void ButtonEvent_TakePhoto() {
			StartCoroutine(Coroutine_TakePhoto());
		}

		/// <summary>
		/// The flash flag is raised for 0.2 s first. Layer 8 is then removed from the main camera
		/// and every orthographic camera is disabled, so the next rendered frame lacks them. Both
		/// are restored after WaitForEndOfFrame, before the pixels of that frame are read.
		/// </summary>
		private IEnumerator Coroutine_TakePhoto() {
			_enableFlash = true;
			IsPhotoFlash = true;
			yield return new WaitForSeconds(0.2f);

			var cullingMask = UnityEngine.Camera.main.cullingMask;
			// 1 << 8 is the mask 256, so only layer 8 is cleared. The original mask is saved just
			// above and restored after the frame.
			UnityEngine.Camera.main.cullingMask &= ~(1 << 8);
			var cameras = Camera.allCameras;
			foreach(var camera in cameras) {
				if(camera.orthographic)
					camera.enabled = false;
			}
			yield return new WaitForEndOfFrame();
			UnityEngine.Camera.main.cullingMask = cullingMask;
			foreach(var camera in cameras) {
				if(camera.orthographic)
					camera.enabled = true;
			}

			WaterMark.RenderToPhoto();
			// Full-screen RGB24 texture without mipmaps. Apply uploads the read pixels so
			// PhotoView can display them.
			var screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			screenshot.ReadPixels(new Rect(0, 0, screenshot.width, screenshot.height), 0, 0);
			screenshot.Apply();

			PhotoView.SetPhoto(screenshot);
			((SolviBexAudioService)Service<AudioService>.I).PlayCamera();
			IsReview = true;
			_enableFlash = false;

			// The flash stays on 0.2 s more after the review opens. The analytics name then
			// replaces spaces, so "Some Name" becomes "Some_Name".
			yield return new WaitForSeconds(0.2f);
			IsPhotoFlash = false;
			if(!string.IsNullOrEmpty(_targetPanel.CurrentCharacter)) {
				SceneLauncher.CyteraEvent("Photo_Taken",_targetPanel.CurrentCharacter.Replace(" ","_"));
			}
		}

		/// <summary>
		/// Requires an open capture session. IsCapture takes StartRecording's result, so a failed
		/// start leaves it false and keeps click sounds unmuted.
		/// </summary>
		public void ButtonEvent_StartCaptureVideo() {
			Debug.Log("ButtonEvent_StartCaptureVideo()");
			if(!_captureSession) {
				Debug.LogError("SolviBex.StartCaptureVideo: capture session not active");
				return;
			}

			if(!IsCapture) {
				Debug.Log("StartCaptureVideo!!!");

				IsCapture = VideoCamera.StartRecording();
				Service<AudioService>.I.MuteClick = IsCapture;
			}
		}

		public void ButtonEvent_StopCaptureVideo() {
			if(IsCapture) {
				Debug.Log("ButtonEvent_StopCaptureVideo()");

				Service<AudioService>.I.MuteClick = false;
				CaptureTrackbarView.SetPosition(0.0f);

				// A clip shorter than Config.CaptureVideoMinLength is dropped and a new session is
				// prepared. A long enough clip is loaded from the playback path and shown in
				// replay.
				FinishCapture((videoLength) => {
					Debug.Log("Capture Finished!!!!");
					if(videoLength >= Config.CaptureVideoMinLength) {
						VideoView.Load(Config.CaptureVideoPlaybackPath);
						IsReplay = true;
						if(!string.IsNullOrEmpty(_targetPanel.CurrentCharacter)) {
							SceneLauncher.CyteraEvent("Video_Taken",_targetPanel.CurrentCharacter.Replace(" ","_"));
						}

					} else {
						PrepareCaptureSession();
					}
				});
			}
		}

		/// <summary>
		/// Ends any open video session and finishes a running recording. CancelCapture does nothing
		/// when not recording.
		/// </summary>
		public void ButtonEvent_ModePhoto() {
			if(ModeIndex != PhotoMode) {
				ModeIndex = PhotoMode;
			}
			if(_captureSession) {
				VideoCamera.EndSession();
				_captureSession = false;
			}
			CancelCapture(null);
		}

		void OnDrawGizmos() {
			Gizmos.color = Color.blue;
			Gizmos.DrawCube(GameObject.Find("WorldCamera").transform.position, new Vector3(20,20,20));
		}

		public void ButtonEvent_ModeVideo() {
			if(IsCapture) { return; }

			// The callback prepares capture and switches to video mode whether or not the
			// microphone was granted. A refusal is only reported to analytics.
			NativeMicrophone.RequestRecordPermission((bool granted) => {
				Debug.Log("REQUEST GRANTED : " + granted);
				PrepareCaptureSession();
				ModeIndex = VideoMode;
				if(!granted) {
					SceneLauncher.CyteraEvent("Error_MicrophoneRestricted");
				}
			});
		}

		public void ButtonEvent_ToggleFlash() {
			switch(ModeIndex) {
			case PhotoMode:
				break;
			case VideoMode:
				break;
			}
		}

		/// <summary>
		/// In ready, ended, paused or stopped states the clip restarts from the beginning. While
		/// playing it is rewound and left paused on its first frame. Other player states are
		/// ignored.
		/// </summary>
		public void ButtonEvent_ToggleReplay() {
			switch(VideoView.GetCurrentState()) {
				case MediaPlayerCtrl.MEDIAPLAYER_STATE.READY:
				case MediaPlayerCtrl.MEDIAPLAYER_STATE.END:
				case MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED:
				case MediaPlayerCtrl.MEDIAPLAYER_STATE.STOPPED:
					VideoView.Stop();
					VideoView.Pause();
					VideoView.Play();
					break;
				case MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING:
					VideoView.Stop();
					VideoView.Pause();
					VideoView.Play();
					VideoView.Pause();
					VideoCamera.ResetVideoFirstFrame();
					break;
			}
		}

		public void ButtonEvent_ToggleHologram() {
		}

		/// <summary>
		/// A pending pin sprite takes precedence over the captured photo.
		/// </summary>
		public void ButtonEvent_SavePhoto() {
			Texture2D tex = null;
			if(Service<AssetLoader_Images>.I.MediaPinSprite != null) {
				tex = Service<AssetLoader_Images>.I.MediaPinSprite.texture;
			} else {
					tex = PhotoView.Texture;
			}

			NativeShare.SavePhoto(tex, (success) => {
				if(success) {
					if(Service<AssetLoader_Images>.I.MediaPinSprite != null) {
						if(_collectibleItemPanel.CurrentUnlockedPin != null) {
							SceneLauncher.CyteraEvent("Media_Save",_collectibleItemPanel.CurrentUnlockedPin.Item.characterName.Replace(" ","_") + "_Pin");
						}
						// The pin sprite is cleared after either outcome, so a later save uses the
						// captured photo again.
						Service<AssetLoader_Images>.I.MediaPinSprite = null;
						Service<LoaderService>.I.Cleanup();
					} else if(!string.IsNullOrEmpty(_targetPanel.CurrentCharacter)) {
						SceneLauncher.CyteraEvent("Media_Save",_targetPanel.CurrentCharacter.Replace(" ","_"));
					}
					DoToast(ToastType.Saved);
				} else {
					if(Service<AssetLoader_Images>.I.MediaPinSprite != null) {
						Service<AssetLoader_Images>.I.MediaPinSprite = null;
						Service<LoaderService>.I.Cleanup();
					}
					// Only restricted or denied photo-library access shows the settings alert.
					// Other failures are silent.
					switch(NativeShare.GetAuthorizationStatus()) {
					case NativeShare.AuthorizationStatus.Restricted:
					case NativeShare.AuthorizationStatus.Denied:
						NativeCamera.ShowAlert("Photo album access is required to save. Please go to Settings to re-enable.");
						SceneLauncher.CyteraEvent("Error_PhotosRestricted");
						break;
					}
				}
			});
		}

		/// <summary>
		/// Playback is stopped first. The saved file is Config.CaptureVideoPath, not the playback
		/// path that VideoView loaded.
		/// </summary>
		public void ButtonEvent_SaveVideo() {
			VideoView.Stop();
			NativeShare.SaveVideo(Config.CaptureVideoPath, (success) => {
				if(success) {
					DoToast(ToastType.Saved);
					if(!string.IsNullOrEmpty(_targetPanel.CurrentCharacter)) {
						SceneLauncher.CyteraEvent("Media_Save",_targetPanel.CurrentCharacter.Replace(" ","_") + "_Video");
					}
				} else {
					switch(NativeShare.GetAuthorizationStatus()) {
					case NativeShare.AuthorizationStatus.Restricted:
					case NativeShare.AuthorizationStatus.Denied:
						NativeCamera.ShowAlert("Photo album access is required to save. Please go to Settings to re-enable.");
						break;
					}
				}
			});
		}

		/// <summary>
		/// Runs the handler at once for a logged-in user. Otherwise it runs after the
		/// registration/login flow, and only if the user is then logged in. The handler runs at
		/// most once.
		/// </summary>
		private void CheckUserIsLoggedIn(System.Action shareHandler)
		{
			if(NativeWrapper.UserIsLoggedIn())
			{
				shareHandler();
			}
			else
			{
				NativeWrapper.RequestRegistrationOrLogin(() =>
				{
					if(NativeWrapper.UserIsLoggedIn())
					{
						shareHandler();
					}
				});
			}
		}
		/// <summary>
		/// For example, "gifs/abc" reads the bundle asset "gifs/abc.bytes" and writes it under
		/// "abc". The saved path is returned.
		/// </summary>
		private string GetPersistentGifUrl(string gifUrl) {
			string assetName = gifUrl + ".bytes";
			string filePath = gifUrl.Replace("gifs/", string.Empty);
			return Service<LoaderService>.I.SaveFromBundle(assetName, "solvibex_assets", filePath);
		    }
		public void ButtonEvent_CopyGif(string gifUrl)
		{
		}

		/// <summary>
		/// Copies the bundled gif out to a file, then hands that path to NativeShare as a gif image
		/// before showing the saved toast.
		/// </summary>
		private void ButtonEvent_SaveGif(string gifUrl)
		{
			string gifPath = GetPersistentGifUrl(gifUrl);

			NativeShare.InsertImage(gifPath, "gif");

			DoToast(ToastType.Saved);
			Debug.Log("copied gif to clipboard: " + gifPath);
		}

		/// <summary>
		/// Sharing waits for a logged-in user and uses the same source order as saving: a pending
		/// pin sprite, else the captured photo, and the sprite is cleared afterwards.
		/// </summary>
		public void ButtonEvent_SharePhoto() {
			CheckUserIsLoggedIn(() =>
			{
				Texture2D tex = null;
				if(Service<AssetLoader_Images>.I.MediaPinSprite != null) {
					tex = Service<AssetLoader_Images>.I.MediaPinSprite.texture;
				} else {
					tex = PhotoView.Texture;
				}
				NativeShare.SharePhoto(tex, "From the Star Wars app");

				if(Service<AssetLoader_Images>.I.MediaPinSprite != null) {
					Service<AssetLoader_Images>.I.MediaPinSprite = null;
					Service<LoaderService>.I.Cleanup();
				}
				// Analytics names the current unlocked pin when one is set. Otherwise it names the
				// tracked character.
				if(_collectibleItemPanel.CurrentUnlockedPin != null) {
					SceneLauncher.CyteraEvent("Media_Share",_collectibleItemPanel.CurrentUnlockedPin.Item.characterName.Replace(" ","_") + "_Pin");
				} else if(!string.IsNullOrEmpty(_targetPanel.CurrentCharacter)) {
					SceneLauncher.CyteraEvent("Media_Share",_targetPanel.CurrentCharacter.Replace(" ","_"));
				}
			});
		}

		public void ButtonEvent_ShareVideo() {
			CheckUserIsLoggedIn(() =>
				{
					// A pending pin movie path is resolved asynchronously, shared, then cleared.
					// Without one, the recorded capture is shared after pausing playback.
					if(Service<AssetLoader_Images>.I.MediaMovPath != string.Empty) {
						Service<AssetLoader_Images>.I.GetVideoPathToLoad(Service<AssetLoader_Images>.I.MediaMovPath,
							(string path) => {
								NativeShare.ShareVideo(path, "From the Star Wars app");
								Service<AssetLoader_Images>.I.MediaMovPath = string.Empty;
							}, null);
					} else {
						VideoView.Pause();
						NativeShare.ShareVideo(Config.CaptureVideoPath, "From the Star Wars app");
						if(!string.IsNullOrEmpty(_targetPanel.CurrentCharacter)) {
							SceneLauncher.CyteraEvent("Media_Share",_targetPanel.CurrentCharacter.Replace(" ","_") + "_Video");
						}
					}
				});
		}

		/// <summary>
		/// Toggling closes the review, so this only discards while a photo is under review.
		/// </summary>
		public void ButtonEvent_DeletePhoto() {
			ToggleIsReview();
		}

		public void ButtonEvent_DeleteVideo() {
			Debug.Log("ButtonEvent_DeleteVideo()");

			VideoView.Stop();
			IsReplay = false;
		}

		public void ButtonEvent_DoCollectibles() {
			DoCollectibles();
		}

		public void ButtonEvent_DoIntro() {
			DoIntro();
		}

		public void ButtonEvent_ToScan() {
			StartCoroutine(Init_Scan());
		}

		public void ButtonEvent_LockedItem_To_Scan() {
			StartCoroutine(LockedItem_To_Scan());
		}

		/// <summary>
		/// One frame passes between clearing IsLockedItem and DoBack, so the animator has updated
		/// before DoBack reads its current state.
		/// </summary>
		private IEnumerator LockedItem_To_Scan() {
			IsLockedItem = false;
			yield return null;
			DoBack();
		}

		public void ToggleLockedItem() {
			IsLockedItem = !IsLockedItem;
		}

		/// <summary>
		/// The overlay is hidden at once and any pending show is cancelled. A true value reappears
		/// after 1.5 s, so true followed by false within 1.5 s leaves it hidden.
		/// </summary>
		public void DisplayUnlockedItem(bool newValue) {
			IsUnlockedItem = false;
			if (_delayUnlockedItemCoroutine != null) {
				StopCoroutine(_delayUnlockedItemCoroutine);
			}
			_delayUnlockedItemCoroutine = StartCoroutine(OnDelayDisplayUnlockedItem(newValue));
		}

		/// <summary>
		/// A false value is applied in the same call, since a coroutine runs synchronously up to
		/// its first yield.
		/// </summary>
		private IEnumerator OnDelayDisplayUnlockedItem(bool newValue) {
			if (newValue == false) {
				IsUnlockedItem = newValue;
				yield return null;
			} else {
				yield return new WaitForSeconds (1.5f);
				IsUnlockedItem = newValue;
			}
		}

		public void DisableUnlockedItem() {
			IsUnlockedItem = false;
		}

		public void ToggleIsReview() {
			IsReview = !IsReview;
		}

		public void ButtonEvent_PhotoVideoDown() {
		}

		/// <summary>
		/// Ignored while reviewing or during a flash. Switching to photo mode first ends any video
		/// session before the photo is taken.
		/// </summary>
		public void ButtonEvent_PhotoVideoUp() {
			if(IsReview || _enableFlash || IsPhotoFlash) { return; }
			Debug.Log("ButtonEvent_PhotoVideoUp()");
			ButtonEvent_ModePhoto();
			ButtonEvent_TakePhoto();

			_isPhotoVideoBtnDown = false;
			_targetPanel.UpdateFillerVideoImage(0f);
		}

		/// <summary>
		/// Skipped in the editor. An open session is routed through CancelCapture with this method
		/// as its callback. A new session then starts recording immediately.
		/// </summary>
		private void PrepareCaptureSession() {
			if(Application.isEditor) { return; }
			if(_captureSession) {
				CancelCapture(() => {
					PrepareCaptureSession();
				});
				return;
			}
			Debug.Log("PrepareCaptureSession() " + IsCapture);
			_captureSession = VideoCamera.StartSession();
			ButtonEvent_StartCaptureVideo();
		}

		/// <summary>
		/// Starts a session and recording, then updates the trackbar each frame while the session
		/// stays open. For example, 6 s recorded with a 15 s maximum sets 0.4. At the maximum it
		/// stops the recording.
		/// </summary>
		private IEnumerator Coroutine_PrepareCaptureSession() {
			_captureSession = VideoCamera.StartSession();
			Debug.Log("Coroutine_PrepareCaptureSession()" + _captureSession);
			ButtonEvent_StartCaptureVideo();
			while(_captureSession) {
				if(IsCapture) {
					if(VideoCamera.SessionLength < Config.CaptureVideoMaxLength) {
						CaptureTrackbarView.SetPosition(VideoCamera.SessionLength / Config.CaptureVideoMaxLength);
					} else {
						ButtonEvent_StopCaptureVideo();
					}
				}
				yield return null;
			}
		}

		/// <summary>
		/// Wraps FinishCapture and drops the clip length. The optional callback runs only through
		/// that completion handler.
		/// </summary>
		private void CancelCapture(System.Action callback = null) {
				FinishCapture((videoLength) => {
					if(callback != null) {
						callback();
					}
				});
		}

		/// <summary>
		/// Does nothing unless recording, and then the handler never runs. Otherwise recording
		/// stops with the handler, the flags are cleared, and the session ends.
		/// </summary>
		private void FinishCapture(System.Action<float> completionHandler) {
			if(!IsCapture) {
				return;
			}

			VideoCamera.StopRecording(completionHandler);
			IsCapture = false;
			_captureSession = false;
			VideoCamera.EndSession();
		}

		/// <summary>
		/// Cleared for 0.5 s after each animator back, so repeated presses within that window are
		/// ignored.
		/// </summary>
		private bool _isBackButtonActive = true;

		protected void Update() {
			_isAppInScan = _animator.GetCurrentAnimatorStateInfo(0).IsName("app-scan");

			bool isAppInView = _animator.GetCurrentAnimatorStateInfo(0).IsName("app-view");

			if(Vuforia.VuforiaRuntime.Instance.HasInitialized) {
				// Vuforia runs only in the scan and target-tracked states and the two transitions
				// between them.
				Vuforia.VuforiaBehaviour.Instance.enabled = _isAppInScan || _animator.GetCurrentAnimatorStateInfo(0).IsName("app-targetTracked") || _animator.GetCurrentAnimatorStateInfo(0).IsName("app-scan-to-targetTracked") || _animator.GetCurrentAnimatorStateInfo(0).IsName("app-targetTracked-to-scan");
			}

			if(!_enableFlash) {
				// The torch is on only in "app-view" with video mode. It is left untouched during
				// a photo flash.
				Service<CameraService>.I.TorchMode = isAppInView && ModeIndex == VideoMode;
			}

			// This per-frame write overrides the DoTrack set by EnableTracking from the next frame
			// on. Tracking stays off during the landmark modes or while Vuforia is disabled.
			Service<TrackerService>.I.DoTrack = !IsLandmarkAR && !IsLandmarkARScanning && Vuforia.VuforiaBehaviour.Instance.enabled;

			// Escape is also what Unity reports for the Android back button. The other keys clear
			// the landmark flags, show a test toast, force cleanup, or, with D held while P is
			// pressed, delete all PlayerPrefs.
			if(Input.GetKeyDown(KeyCode.Escape)) { ButtonEvent_Back(); }
			if(Input.GetKeyDown(KeyCode.Space)) {
				IsLandmarkAR = false;
				IsLandmarkARScan = false;
			}
			if(Input.GetKeyDown(KeyCode.T)) { DoToast(ToastType.Copied); }
			if(Input.GetKeyDown(KeyCode.C)) { Service<LoaderService>.I.Cleanup(); }
			if(Input.GetKeyDown(KeyCode.P) && Input.GetKey(KeyCode.D)) { PlayerPrefs.DeleteAll(); }
			// Tracking is enabled only on the frame the scan state is entered. Leaving the scan
			// state does not disable it here.
			if(!_prevAppInScan && _isAppInScan) { EnableTracking(_isAppInScan); }
			_prevAppInScan = _isAppInScan;

			// While the button is held: after 0.3 s video mode is requested once, because the
			// timer then becomes positive. While recording, the timer feeds the filler as a
			// fraction of the maximum length. Reaching the maximum stops the recording and ends
			// the hold.
			if(_isPhotoVideoBtnDown) {
				if(_clickTimer > 0.3f && _videoTimer <= 0f) {
					_videoTimer += Time.deltaTime;
					ButtonEvent_ModeVideo();
				} else if(_videoTimer > 0f && IsCapture) {
					_videoTimer += Time.deltaTime;

					_targetPanel.UpdateFillerVideoImage(_videoTimer / Config.CaptureVideoMaxLength);
				}

				if(_videoTimer >= Config.CaptureVideoMaxLength) {
					ButtonEvent_StopCaptureVideo();
					_isPhotoVideoBtnDown = false;
				}

				_clickTimer += Time.deltaTime;
			}


			// The animated video button shows only while the button is held past 0.3 s and
			// recording is running.
			_targetPanel.EnableAnimVideoButton(_isPhotoVideoBtnDown && IsCapture && _clickTimer > 0.3f);

			_landmarkGyro.DisableMovement = !IsLandmarkARScanning;
			LandmarkCapturePitch = _landmarkGyro.GetPitch();
			if(!IsLandmarkARScanning) {
				_landmarkGyro.Reset();
			}

			// The landmark prefab is requested once when scanning starts. It is parented without
			// keeping world position and set up with the triggered location. Cleanup runs when
			// scanning stops.
			if (IsLandmarkARScanning && !_landmarkActive) {
				_landmarkActive = true;
				Service<LoaderService>.I.LoadFromBundleAsync<GameObject>("landmark/landmark-ar.prefab", "solvibex_assets", (GameObject landmarkAsset) => {
					GameObject landmarkObj = Instantiate(landmarkAsset);
					landmarkObj.transform.SetParent(_landmarkRoot, false);
					_landmarkAr = landmarkObj.GetComponent<LandmarkAR>();
					_landmarkAr.Setup(_landmarkTriggered);
				});
            } else if (!IsLandmarkARScanning && _landmarkActive) {
	            _landmarkActive = false;
	            _landmarkAr.Cleanup();
            }

			// With the debug menu enabled, three or more touches whose first three all begin on
			// the same frame open the debug panel. The guard means this gesture never closes it.
			if(!IsDebugPanel && SceneLauncher.IsDebugMenuEnabled) {
				if(Input.touchCount > 2) {
					Touch[] touches = Input.touches;
					if(touches[0].phase == TouchPhase.Began && touches[1].phase == TouchPhase.Began && touches[2].phase == TouchPhase.Began) {
						ToggleDebug();
					}
				}
			}
			// Photo/video readiness is cleared on every frame with no tracked object.
			// EnablePhotoVidReady sets it again once a character loads.
			if(!IsObjectTracking) {
				IsPhotoVidReady = false;
			}
		}

		/// <summary>
		/// Looks the trackable up by name and does nothing if none exists. Otherwise it reparents
		/// the trackable under TargetGroup, adds an ARTarget, hooks any non-null callbacks, and
		/// starts extended tracking.
		/// </summary>
		private void InitTarget(string targetName, System.Action OnTrackingFound, System.Action OnTrackingLost) {
			var trackableBehaviour = Service<TrackerService>.I.GetTrackableBehaviour(targetName);
			if(trackableBehaviour != null) {
				trackableBehaviour.transform.SetParent(TargetGroup, false);
				ARTarget Target = trackableBehaviour.gameObject.AddComponent<ARTarget>();
				if(OnTrackingFound != null) {
					Target.TrackingFound += OnTrackingFound;
				}
				if(OnTrackingLost != null) {
					Target.TrackingLost += OnTrackingLost;
				}
				Target.StartExtendedTracking();
			}
		}

		/// <summary>
		/// Enables or disables the tracker group and the tracker service together and sets DoTrack
		/// to match.
		/// </summary>
		private void EnableTracking(bool enable) {
			_groupTrackers.EnableTrackers(enable);

			if(enable) {
				Service<TrackerService>.I.StartTracking();
			} else {
				Service<TrackerService>.I.StopTracking();
			}

			Service<TrackerService>.I.DoTrack = enable;
		}

	    /// <summary>
	    /// These landmark toggles are no-ops while the user has location disabled.
	    /// </summary>
	    public void ToggleIsLandmarkAR() {
			if (!Service<GpsService>.I.LocationEnabledByUser) {
				return;
			}

	        IsLandmarkAR = !IsLandmarkAR;
	    }

	    public void ToggleIsLandmarkARScan() {
			if (!Service<GpsService>.I.LocationEnabledByUser) {
				return;
			}

	        IsLandmarkARScan = !IsLandmarkARScan;
	    }

	    public void ToggleIsLandmarkARScanning() {
			if (!Service<GpsService>.I.LocationEnabledByUser) {
				return;
			}

	        IsLandmarkARScanning = !IsLandmarkARScanning;
	    }

	    public void ToggleIsObjectTracking() {
	        IsObjectTracking = !IsObjectTracking;
	    }

	    public void EnableIsObjectTracking() {
	        IsObjectTracking = true;
	    }

	    public void DisableIsObjectTracking() {
	        IsObjectTracking = false;
	    }

		public void ButtonEvent_CollectibleItem() {
			IsCollectibleItem = true;
		}

		public void ButtonEvent_ScanListToCollectibleItem() {
			IsCollectibleItem = true;
		}

		public void ToggleHologram() {
			IsHologram = !IsHologram;
		}

		public void DisableHologram() {
			IsHologram = false;
		}

		public void ToggleDebug() {
			IsDebugPanel = !IsDebugPanel;
		}

		public void EnableCollectibleItem() {
			IsCollectibleItem = true;
		}

		/// <summary>
		/// Any hologram is closed before the collectible item panel.
		/// </summary>
		public void DisableCollectibleItem() {
			if(IsHologram) {
				IsHologram = false;
			}
			IsCollectibleItem = false;
		}

		/// <summary>
		/// Waits until the carousel is active in the hierarchy, then one more frame, before forcing
		/// its page.
		/// </summary>
		private IEnumerator DelayIntroPanelPageSet() {
			while(!_introCarousel.gameObject.activeInHierarchy) {
				yield return null;
			}
			yield return null;
			_introCarousel.SetPage(2);
		}

		private void EnablePhotoVidReady() {
			IsPhotoVidReady = true;
		}

		private void DoTargetTracked() {
			_animator.SetTrigger("DoTargetTracked");
			Service<LoaderService>.I.Cleanup();
		}

		private void DoScan() {
			_animator.SetTrigger("DoScan");
			Service<LoaderService>.I.Cleanup();
		}

		private void DoIntroCollectibles() {
			_animator.SetTrigger("DoIntroCollectibles");
			StartCoroutine(DelayIntroPanelPageSet());
			Service<LoaderService>.I.Cleanup();
		}

		private void DoIntro() {
			_animator.SetTrigger("DoIntro");
			Service<LoaderService>.I.Cleanup();
		}

		private void DoLoaded() {
			_animator.SetTrigger("DoLoaded");
		}

		public void DoReturnPrevious() {
			_animator.SetTrigger("ReturnPrevious");
		}

		/// <summary>
		/// Ignored during replay, review, or the 0.5 s lockout. Intro screens return to the
		/// previous state and start Init_Scan if Vuforia is not yet initialized. Other screens fire
		/// the animator back trigger and start the lockout.
		/// </summary>
		private void DoBack() {
			if(IsReplay || IsReview || !_isBackButtonActive) { return; }

			if(_animator.GetCurrentAnimatorStateInfo(0).IsName("app-intro") ||
				_animator.GetCurrentAnimatorStateInfo(0).IsName("app-introcollectibles")) {
				if(!Vuforia.VuforiaManager.Instance.Initialized) {
					StartCoroutine(Init_Scan());
				}
				DoReturnPrevious();
			} else {
				_animator.SetTrigger("DoBack");
				Service<LoaderService>.I.Cleanup();
				StartCoroutine(OnActivateBackButton());
				_isBackButtonActive = false;
			}
		}

		private IEnumerator OnActivateBackButton() {
			yield return new WaitForSeconds(0.5f);
			_isBackButtonActive = true;
		}

		public void DoToast(ToastType toastType) {
			// For example, ToastType.Saved sets the key "TOAST_SAVED".
			ToastText.SetKey("TOAST_" + toastType.ToString().ToUpper());
			_animator.SetTrigger("DoToast");
		}

		private void DoShare() {
			_animator.SetTrigger("DoShare");
		}

		private void DoHold() {
			_animator.SetTrigger("DoHold");
		}

		private void DoCollectibles() {
			// Tracking is stopped before leaving for the collectibles screen.
			EnableTracking(false);
			_animator.SetTrigger("DoCollectibles");
			Service<LoaderService>.I.Cleanup();
		}
	}
}
