/*
 * Drives an AR photo booth screen whose UI and flow state live almost entirely as parameters on
 * the attached Animator. Button handlers and animation events set its bools, ints and triggers,
 * and the current animator state ("app-scan", "app-select", "app-view") is read back to decide
 * behaviour. Start waits for camera permission and Vuforia initialization, loads the tracker data
 * set, then wires tracking callbacks onto the poster targets and the in-room entry target. Update
 * polls every frame to drive the torch, the tracking timeout, character visibility and freezing,
 * and replay state. Video recording needs an open VideoCamera session (PrepareCaptureSession)
 * before ButtonEvent_StartCaptureVideo can record.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Trigger.Native;
using Trigger.Service;
using Trigger.InRoom;
using Trigger.View;
using ZallaNo;

namespace Trigger
{

	[RequireComponent(typeof(UnityEngine.EventSystems.EventSystem))]
	[RequireComponent(typeof(UnityEngine.EventSystems.StandaloneInputModule))]
	[RequireComponent(typeof(Animator))]
	public class PhotoBoothApp : MonoBehaviour
	{
		/// <summary>
		/// Tracked targets are re-parented under this transform in InitTarget, so moving it moves
		/// all of them.
		/// </summary>
		public Transform TargetGroup;
		public WorldCamera WorldCamera;
		public VideoCamera VideoCamera;
		public Vuforia.BackgroundPlaneBehaviour BackgroundPlane;

		/// <summary>
		/// Indexed by CharacterIndex - 1, because CharacterIndex 0 means no character is selected;
		/// null entries are skipped by Update and the selection handlers.
		/// </summary>
		public CharacterView[] CharacterViews;
		
		public TrackbarView CaptureTrackbarView;
		public TrackbarView ReplayTrackbarView;
		public PhotoView PhotoView;
		
		public MediaPlayerCtrl VideoView;

		public Button FlashButton;
		public Button CycleButton;
		public Button RebelsButton;

		public TextAsset AppPosterJpg;
		public TextAsset MoviePosterJpg;
		public TextAsset RogueOnePosterJpg;
		public TextAsset RogueOneBlurayPosterJpg;

		/// <summary>
		/// Write-only wrappers push values into the Animator, whose graph reacts to them; nothing
		/// is cached in fields.
		/// </summary>
		private bool IsAndroid { set { GetComponent<Animator>().SetBool("IsAndroid", value); } }

		private bool IsTablet { set { GetComponent<Animator>().SetBool("IsTablet", value); } }

		/// <summary>
		/// Raw tracking state from the ARTarget callbacks; it reaches the animator as IsTracking
		/// only once _trackingSuppress has run out.
		/// </summary>
		private bool _tracking;
		/// <summary>
		/// Seconds left before a lost target clears the selection; Update counts it down only while
		/// in "app-scan".
		/// </summary>
		private float _trackingTimeout;
		/// <summary>
		/// Holds IsTracking false for Config.TrackingSuppress seconds after Back in "app-select";
		/// Update keeps decreasing it below zero, and only the &lt;= 0 test matters.
		/// </summary>
		private float _trackingSuppress;

		private bool IsTracking { set { GetComponent<Animator>().SetBool("IsTracking", value); } }

		private bool IsHelp
		{
			get { return GetComponent<Animator>().GetBool("IsHelp"); }
			set { GetComponent<Animator>().SetBool("IsHelp", value); }
		}
		private bool IsPlay
		{
			get { return GetComponent<Animator>().GetBool("IsPlay"); }
			set { GetComponent<Animator>().SetBool("IsPlay", value); }
		}
		private bool IsHologram
		{
			get { return GetComponent<Animator>().GetBool("IsHologram"); }
			set { GetComponent<Animator>().SetBool("IsHologram", value); }
		}
		private bool IsReplay
		{
			get { return GetComponent<Animator>().GetBool("IsReplay"); }
			set { GetComponent<Animator>().SetBool("IsReplay", value); }
		}
		private bool IsCapture
		{
			get { return GetComponent<Animator>().GetBool("IsCapture"); }
			set { GetComponent<Animator>().SetBool("IsCapture", value); }
		}
		private bool CanShare
		{
			get { return GetComponent<Animator>().GetBool("CanShare"); }
			set { GetComponent<Animator>().SetBool("CanShare", value); }
		}

		/// <summary>
		/// 1-based selection stored on the Animator; 0 means none, and any nonzero value must be at
		/// most CharacterViews.Length.
		/// </summary>
		private int CharacterIndex
		{
			get { return GetComponent<Animator>().GetInteger("CharacterIndex"); }
			set { GetComponent<Animator>().SetInteger("CharacterIndex", value); }
		}
		private int ActionIndex
		{
			get { return GetComponent<Animator>().GetInteger("ActionIndex"); }
			set { GetComponent<Animator>().SetInteger("ActionIndex", value); }
		}
		private int ModeIndex
		{
			get { return GetComponent<Animator>().GetInteger("ModeIndex"); }
			// The setter also copies the mode to FlashButton's animator, so the flash button
			// follows photo or video mode.
			set { GetComponent<Animator>().SetInteger("ModeIndex", value); FlashButton.GetComponent<Animator>().SetInteger("ModeIndex", value); }
		}
		/// <summary>
		/// UseFlash and UseTorch live on FlashButton's Animator; UseFlash applies in photo mode and
		/// UseTorch in video mode.
		/// </summary>
		private bool UseFlash
		{
			get { return FlashButton.GetComponent<Animator>().GetBool("UseFlash"); }
			set { FlashButton.GetComponent<Animator>().SetBool("UseFlash", value); }
		}
		private bool UseTorch
		{
			get { return FlashButton.GetComponent<Animator>().GetBool("UseTorch"); }
			set { FlashButton.GetComponent<Animator>().SetBool("UseTorch", value); }
		}

		/// <summary>
		/// Set while Coroutine_TakePhoto runs, so Update does not overwrite TorchMode during the
		/// flash.
		/// </summary>
		private bool _enableFlash;
		/// <summary>
		/// True while a VideoCamera session is open; Coroutine_PrepareCaptureSession loops for as
		/// long as it stays true.
		/// </summary>
		private bool _captureSession;

		private const int PhotoMode = 0;
		private const int VideoMode = 1;


		protected void Awake()
		{
			IsAndroid = (Application.platform == RuntimePlatform.Android);

			float aspectRatio = (float)Screen.height / (float)Screen.width;
			// The ratio is height over width: 1536/2048 = 0.75 counts as a tablet, and 1920/1080 =
			// 1.78 does not.
			IsTablet = aspectRatio <= 1.4f;

			// The Rebels button shows only after Store records at least one waypoint.
			if (Store.WaypointsFound <= 0)
			{
				RebelsButton.gameObject.SetActive(false);
			}
			else
			{

				RebelsButton.gameObject.SetActive(true);
			}

			Vuforia.VuforiaAbstractConfiguration.Instance.Vuforia.LicenseKey = "YOUR_VUFORIA_LICENSE_KEY";
			// Initialization starts here so that Start can wait on
			// VuforiaManager.Instance.Initialized.
			Vuforia.VuforiaRuntime.Instance.InitVuforia();
		}

		protected IEnumerator Start()
		{
            CanShare = !NativeWrapper.UserIsAgeRestricted();

			// Polls every half second until the user answers the camera permission prompt.
			while (NativeCamera.GetAuthorizationStatus() == NativeCamera.AuthorizationStatus.NotDetermined)
			{
				yield return new WaitForSeconds(0.5f);
			}

			var cameraStatus = NativeCamera.GetAuthorizationStatus();
			Debug.Log("PhotoBoothApp.Start: camera authorization status: " + cameraStatus);

			if (cameraStatus != NativeCamera.AuthorizationStatus.Authorized)
			{
				NativeCamera.ShowAlert("Camera access is required to use this feature. Please go to Settings to re-enable.");

				SceneLauncher.CyteraEvent("Error_CameraRestricted");

				// A short pause after the alert before leaving the feature.
				yield return new WaitForSeconds(1.0f);

				AnimEvent_ExitFeature();

				yield break;
			}
            while (!Vuforia.VuforiaManager.Instance.Initialized)
            {
                yield return null;
			}


			Service<CameraService>.I.SetContinuousAutoFocus();

			Service<TrackerService>.I.LoadPredefinedDataSet(string.Empty);
			Service<TrackerService>.I.ActivatePredefinedDataSet();

			// DoLoaded fires before the targets are wired, so no tracking callback can arrive
			// before the loaded state.
			DoLoaded();

            // Poster targets report both found and lost; the in-room entry target reports only
            // found, which goes straight to DoInRoom.
            foreach (var t in Config.BuiltinTargetNames)
            {
                InitTarget(t, PosterTarget_TrackingFound, PosterTarget_TrackingLost);
            }
            InitTarget(Config.InRoomEntryTargetName, InRoomStart_TrackingFound, null);
        }

        private void PosterTarget_TrackingFound()
        {
            _tracking = true;
            // Clearing the timeout cancels any pending reset from an earlier loss.
            _trackingTimeout = 0.0f;
            _trackingSuppress = 0.0f;
            SceneLauncher.CyteraEvent("Tracking_Found");
        }

        private void PosterTarget_TrackingLost()
        {
            _tracking = false;
            // Starts the countdown in Update; if no poster is found again within
            // Config.TrackingTimeout while in "app-scan", the selection is cleared.
            _trackingTimeout = Config.TrackingTimeout;
            _trackingSuppress = 0.0f;
            SceneLauncher.CyteraEvent("Tracking_Lost");
            if (gameObject.activeSelf)
            {
                // Moves the main camera's parent 1000 units back and turns it 180 degrees, which
                // takes the scene content out of view while nothing is tracked.
                Camera.main.transform.parent.localPosition = Vector3.back * 1000.0f;
                Camera.main.transform.parent.localRotation = Quaternion.AngleAxis(180.0f, Vector3.up);
            }
        }

        private void InRoomStart_TrackingFound()
        {
            QuestManager.ScannedFirstTarget = true;
            DoInRoom();
        }

		/// <summary>
		/// Called from an animation event: opens help on the first run only and clears the flag in
		/// Store.
		/// </summary>
		public void AnimEvent_CheckFirstRun()
		{
			if (Store.FirstRun)
			{
				IsHelp = true;
				Store.FirstRun = false;
			}
		}
		public void AnimEvent_PlayDetect()
		{
			Service<AudioService>.I.PlayDetect();
		}

		public void AnimEvent_ExitFeature()
		{
			if (FindObjectOfType<CyteraLoader>() != null) // make sure some other misbehaving component hasn't already invoked close
			{
				SceneLauncher.CyteraEvent("Button_Exit");

				// Recording is cancelled before the object is deactivated, because deactivation
				// also stops this component's coroutines.
				CancelCapture();
				gameObject.SetActive(false);

				SceneLauncher.HandleFeatureShutdown();
				CyteraLoader.Instance.CloseFeature();
				NativeWrapper.QcarRendererEnd();
			}
			else
			{
				Debug.Log("AnimEvent_ExitFeature");
			}
		}
		public void AnimEvent_LoadInRoomScene()
		{
			SceneManager.LoadScene(Config.InRoomSceneName);
		}

		/// <summary>
		/// The order matters: open help is closed first; in "app-select" Back only suppresses
		/// tracking; otherwise DoBack fires. The state check afterwards still sees the state from
		/// before the trigger, because the Animator only applies transitions in its own update, so
		/// leaving "app-view" clears the selection and any recording.
		/// </summary>
		public void ButtonEvent_Back()
		{
			if (IsHelp)
			{
				IsHelp = false;
				return;
			}

			var stateInfo = GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
			if (stateInfo.IsName("app-select"))
			{
				_trackingSuppress = Config.TrackingSuppress;
				return;
			}

			DoBack();

			if (GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("app-view"))
			{
				CharacterIndex = 0;
				CancelCapture();
				SceneLauncher.CyteraEvent("Character_Back");
			}
		}

		public void ButtonEvent_Help()
		{
			// Help cannot be toggled while a recording is running.
			if (IsCapture)
			{
				return;
			}

			IsHelp = !IsHelp;

			if (IsHelp)
			{
				SceneLauncher.CyteraEvent("Button_Help");
			}
		}

		public void ButtonEvent_HelpClose()
		{
			IsHelp = false;
		}

		public void ButtonEvent_TakePhoto()
		{
			StartCoroutine(Coroutine_TakePhoto());
		}

		/// <summary>
		/// Optionally lights the torch for 0.2 s as a flash, hides layer 8 and every orthographic
		/// camera for one rendered frame, then reads that frame back as the photo and moves on to
		/// the share state.
		/// </summary>
		private IEnumerator Coroutine_TakePhoto()
		{
			// Keeps Update from overriding the torch until the photo is done.
			_enableFlash = true;

			if (UseFlash)
			{
				Service<CameraService>.I.TorchMode = true;
				yield return new WaitForSeconds(0.2f);
			}

			// hide layer 8 and the orthographic (UI) cameras while the frame is rendered
			int cullingMask = Camera.main.cullingMask;
			Camera.main.cullingMask &= ~(1 << 8);

			var cameras = Camera.allCameras;
			foreach (var cam in cameras)
			{
				if (cam.orthographic)
				{
					cam.enabled = false;
				}
			}

			// At end of frame the back buffer holds the frame drawn without the hidden layers.
			// Re-enabling the cameras before ReadPixels is fine, because the change only affects
			// the next render.
			yield return new WaitForEndOfFrame();

			Camera.main.cullingMask = cullingMask;
			foreach (var cam in cameras)
			{
				if (cam.orthographic)
				{
					cam.enabled = true;
				}
			}

			if (UseFlash)
			{
				Service<CameraService>.I.TorchMode = false;
			}

			// Full-screen RGB24 texture without mipmaps; Apply uploads the pixels read back so
			// PhotoView can display them.
			var screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			screenshot.ReadPixels(new Rect(0.0f, 0.0f, screenshot.width, screenshot.height), 0, 0);
			screenshot.Apply();

			PhotoView.SetPhoto(screenshot);
			Service<AudioService>.I.PlayShutter();

			DoShare();
			SceneLauncher.CyteraEvent("Photo_Taken", CharacterIndex);

			_enableFlash = false;
		}

		public void ButtonEvent_StartCaptureVideo()
		{
			if (!_captureSession)
			{
				Debug.LogError("PhotoBoothApp.StartCaptureVideo: capture session not active");
				return;
			}

			if (!IsCapture)
			{
				// IsCapture takes StartRecording's result, so a failed start leaves capture off;
				// the click sound is muted only while recording.
				IsCapture = VideoCamera.StartRecording();
				Service<AudioService>.I.MuteClick = IsCapture;
			}
		}

		public void ButtonEvent_StopCaptureVideo()
		{
			if (IsCapture)
			{
				Service<AudioService>.I.MuteClick = false;
				CaptureTrackbarView.SetPosition(0.0f);

				// Clips shorter than Config.CaptureVideoMinLength are dropped: DoHold and
				// PrepareCaptureSession replace the share screen, and PrepareCaptureSession does
				// nothing if the session is still open.
				FinishCapture(videoLength =>
				{
					if (videoLength >= Config.CaptureVideoMinLength)
					{
						VideoView.Load(Config.CaptureVideoPlaybackPath);
						DoShare();
						SceneLauncher.CyteraEvent("Video_Record", CharacterIndex, videoLength);
					}
					else
					{
						DoHold();
						PrepareCaptureSession();
					}
				});
			}
		}

		public void ButtonEvent_ModePhoto()
		{
			if (ModeIndex != PhotoMode)
			{
				ModeIndex = PhotoMode;
			}

			// Ending the session also ends Coroutine_PrepareCaptureSession's loop on its next
			// frame.
			if (_captureSession)
			{
				VideoCamera.EndSession();
				_captureSession = false;
			}

			CancelCapture();
		}

		public void ButtonEvent_ModeVideo()
		{
			if (IsCapture)
			{
				return;
			}

			// The mode switches to video whether or not the microphone is allowed; a refusal is
			// only reported.
			NativeMicrophone.RequestRecordPermission(granted =>
			{
				PrepareCaptureSession();
				ModeIndex = VideoMode;

				if (!granted)
				{
					SceneLauncher.CyteraEvent("Error_MicrophoneRestricted");
				}
			});
		}

		public void ButtonEvent_ToggleFlash()
		{
			// One button toggles the flash in photo mode and the torch in video mode; any other
			// ModeIndex does nothing.
			switch (ModeIndex)
			{
				case PhotoMode:
					UseFlash = !UseFlash;
					SceneLauncher.CyteraEvent("Photo_Flash", UseFlash);
					break;
				case VideoMode:
					UseTorch = !UseTorch;
					SceneLauncher.CyteraEvent("Video_Torch", UseTorch);
					break;
			}
		}

		public void ButtonEvent_PlayAction()
		{
			// Needs CharacterIndex >= 1. An idle character starts its action, delayed by
			// Config.CaptureVideoActionDelay in video mode; otherwise IsPlay toggles between pause
			// and resume.
			if (CharacterViews[CharacterIndex - 1].Idle)
			{
				IsPlay = true;
				CharacterViews[CharacterIndex - 1].PlayAction(ModeIndex == VideoMode ? Config.CaptureVideoActionDelay : 0.0f);
				SceneLauncher.CyteraEvent("Character_Animate", CharacterIndex, CharacterViews[CharacterIndex - 1].ActionIndex);
			}
			else if (IsPlay)
			{
				IsPlay = false;
				SceneLauncher.CyteraEvent("Character_Pause", CharacterIndex, true);
			}
			else
			{
				IsPlay = true;
				SceneLauncher.CyteraEvent("Character_Pause", CharacterIndex, false);
			}
		}

		public void ButtonEvent_CycleAction()
		{
			// After cycling, an idle character starts the new action at once.
			CharacterViews[CharacterIndex - 1].CycleAction();

			if (CharacterViews[CharacterIndex - 1].Idle)
			{
				IsPlay = true;
				CharacterViews[CharacterIndex - 1].PlayAction(ModeIndex == VideoMode ? Config.CaptureVideoActionDelay : 0.0f);
				SceneLauncher.CyteraEvent("Character_Animate", CharacterIndex, CharacterViews[CharacterIndex - 1].ActionIndex);
			}
		}

		public void ButtonEvent_ToggleReplay()
		{
			switch (VideoView.GetCurrentState())
			{
				case MediaPlayerCtrl.MEDIAPLAYER_STATE.READY:
				case MediaPlayerCtrl.MEDIAPLAYER_STATE.END:
				case MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED:
				case MediaPlayerCtrl.MEDIAPLAYER_STATE.STOPPED:
					VideoView.Play();
					SceneLauncher.CyteraEvent("Video_Replay", CharacterIndex);
					break;
				case MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING:
					VideoView.Pause();
					break;
			}
		}

		public void ButtonEvent_ToggleHologram()
		{
			IsHologram = !IsHologram;
			WorldCamera.DoHologram = IsHologram;
		}

		public void ButtonEvent_SelectCharacter(int characterIndex)
		{
			CharacterIndex = characterIndex;

			if (CharacterViews[CharacterIndex - 1] != null)
			{
				Service<AudioService>.I.PlayReveal();

				// A character stopped mid-action is resumed on selection.
				if (!CharacterViews[CharacterIndex - 1].Idle && !IsPlay)
				{
					IsPlay = true;
				}
			}

			if (ModeIndex == VideoMode)
			{
				PrepareCaptureSession();
			}

			SceneLauncher.CyteraEvent("Character_Select", CharacterIndex);
		}

		public void ButtonEvent_ChangeCharacter(int characterIndexDelta)
		{
			// Wraps the 1-based index. With 5 views, index 1 and delta -1 give (0 - 1 + 5) % 5 + 1
			// = 5; index 5 and delta +1 give (4 + 1 + 5) % 5 + 1 = 1. Adding Length keeps the
			// dividend non-negative for deltas down to -Length.
			ButtonEvent_PageToCharacter((CharacterIndex - 1 + characterIndexDelta + CharacterViews.Length) % CharacterViews.Length + 1);

			if (characterIndexDelta > 0)
			{
				SceneLauncher.CyteraEvent("Character_Next");
			}
			else
			{
				SceneLauncher.CyteraEvent("Character_Previous");
			}
		}

		public void ButtonEvent_PageToCharacter(int characterIndex)
		{
			// Same as ButtonEvent_SelectCharacter, but without opening a video session or sending
			// a selection event.
			CharacterIndex = characterIndex;

			if (CharacterViews[CharacterIndex - 1] != null)
			{
				Service<AudioService>.I.PlayReveal();

				if (!CharacterViews[CharacterIndex - 1].Idle && !IsPlay)
				{
					IsPlay = true;
				}
			}
		}

		public void ButtonEvent_SavePhoto()
		{
			// On failure, only denied or restricted album access raises an alert; other failures
			// pass silently.
			NativeShare.SavePhoto(PhotoView.Texture, success =>
			{
				if (success)
				{
					DoBack();
					SceneLauncher.CyteraEvent("Photo_Save", CharacterIndex);
				}
				else
				{
					var status = NativeShare.GetAuthorizationStatus();
					if (status == NativeShare.AuthorizationStatus.Restricted || status == NativeShare.AuthorizationStatus.Denied)
					{
						NativeCamera.ShowAlert("Photo album access is required to save. Please go to Settings to re-enable.");
						SceneLauncher.CyteraEvent("Error_PhotosRestricted");
					}
				}
			});
		}

		public void ButtonEvent_SaveVideo()
		{
			// Playback stops before the file is saved. After a successful save a new session opens
			// only if a character is still selected.
			VideoView.Stop();

			NativeShare.SaveVideo(Config.CaptureVideoPath, success =>
			{
				if (success)
				{
					if (CharacterIndex != 0)
					{
						PrepareCaptureSession();
					}

					DoBack();
					SceneLauncher.CyteraEvent("Video_Save", CharacterIndex);
				}
				else
				{
					var status = NativeShare.GetAuthorizationStatus();
					if (status == NativeShare.AuthorizationStatus.Restricted || status == NativeShare.AuthorizationStatus.Denied)
					{
						NativeCamera.ShowAlert("Photo album access is required to save. Please go to Settings to re-enable.");
					}
				}
			});
		}

		/// <summary>
		/// Runs the handler at once for a logged-in user; otherwise it runs after the registration
		/// or login flow returns, and only if the user is then logged in.
		/// </summary>
		private void CheckUserIsLoggedIn(System.Action shareHandler)
		{
			if (NativeWrapper.UserIsLoggedIn())
			{
				shareHandler();
			}
			else
			{
				NativeWrapper.RequestRegistrationOrLogin(() =>
				{
					if (NativeWrapper.UserIsLoggedIn())
					{
						shareHandler();
					}
				});
			}
		}

		public void ButtonEvent_GoToInRoom()
		{
			Service<AudioService>.I.PlayTransmitting();
			SceneLauncher.CyteraEvent("Button_GoToInRoom");
			DoInRoom();
		}

		public void ButtonEvent_ShareAppPoster()
		{
			// Shares the raw bytes of the JPEG text asset.
			NativeShare.SharePhoto(AppPosterJpg.bytes, "Scan this image to unlock the Star Wars Augmented Reality experience.");
			SceneLauncher.CyteraEvent("Poster_Share");
		}

		public void ButtonEvent_ShareRogueOneBlurayPoster()
		{
			NativeShare.SharePhoto(RogueOneBlurayPosterJpg.bytes, "Scan this image to unlock the Star Wars Augmented Reality experience.");
			SceneLauncher.CyteraEvent("Poster_Share");
		}

		public void ButtonEvent_ShareRogueOnePoster()
		{
			NativeShare.SharePhoto(RogueOnePosterJpg.bytes, "Scan this image to unlock the Star Wars Augmented Reality experience.");
			SceneLauncher.CyteraEvent("Poster_Share");
		}

		public void ButtonEvent_ShareMoviePoster()
		{
			NativeShare.SharePhoto(MoviePosterJpg.bytes, "Scan this image to unlock the Star Wars Augmented Reality experience.");
			SceneLauncher.CyteraEvent("Poster_Share");
		}

		public void ButtonEvent_SharePhoto()
		{
			CheckUserIsLoggedIn(() =>
			{
				NativeShare.SharePhoto(PhotoView.Texture, "From the Star Wars app");
				SceneLauncher.CyteraEvent("Photo_Share", CharacterIndex);
			});
		}

		public void ButtonEvent_ShareVideo()
		{
			CheckUserIsLoggedIn(() =>
			{
				// Replay is paused before the share sheet opens.
				VideoView.Pause();
				NativeShare.ShareVideo(Config.CaptureVideoPath, "From the Star Wars app");
				SceneLauncher.CyteraEvent("Video_Share", CharacterIndex);
			});
		}

		public void ButtonEvent_DeletePhoto()
		{
			DoBack();
			SceneLauncher.CyteraEvent("Photo_Delete", CharacterIndex);
		}

		public void ButtonEvent_DeleteVideo()
		{
			VideoView.Stop();

			// As after a save, a new capture session opens only while a character is selected.
			if (CharacterIndex != 0)
			{
				PrepareCaptureSession();
			}

			DoBack();
			SceneLauncher.CyteraEvent("Video_Delete", CharacterIndex);
		}

		/// <summary>
		/// Does nothing in the editor or while a session is open, so repeated calls start only one
		/// polling coroutine.
		/// </summary>
		private void PrepareCaptureSession()
		{
			if (Application.isEditor)
			{
				return;
			}

			if (_captureSession)
			{
				return;
			}

			StartCoroutine(Coroutine_PrepareCaptureSession());
		}

		/// <summary>
		/// While recording, moves the trackbar to SessionLength / Config.CaptureVideoMaxLength (6 s
		/// of a 15 s maximum gives 0.4) and stops the recording once the maximum is reached.
		/// FinishCapture clears IsCapture, so the stop runs only once.
		/// </summary>
		private IEnumerator Coroutine_PrepareCaptureSession()
		{
			_captureSession = VideoCamera.StartSession();

			while (_captureSession)
			{
				if (IsCapture)
				{
					if (VideoCamera.SessionLength < Config.CaptureVideoMaxLength)
					{
						CaptureTrackbarView.SetPosition(VideoCamera.SessionLength / Config.CaptureVideoMaxLength);
					}
					else
					{
						ButtonEvent_StopCaptureVideo();
					}
				}

				yield return null;
			}
		}

		private void CancelCapture()
		{
			// Stops any recording and discards its result.
			FinishCapture(videoLength => { });
		}

		private void FinishCapture(System.Action<float> completionHandler)
		{
			// Does nothing when not recording; IsCapture is cleared right after the completion
			// handler is handed to StopRecording.
			if (!IsCapture)
			{
				return;
			}

			VideoCamera.StopRecording(completionHandler);
			IsCapture = false;
		}

        protected void Update()
		{
			var animator = GetComponent<Animator>();
			bool isScan = animator.GetCurrentAnimatorStateInfo(0).IsName("app-scan");
			bool isView = animator.GetCurrentAnimatorStateInfo(0).IsName("app-view");

			if (!_enableFlash)
			{
				// Outside the photo flash, the torch is on only in "app-view", in video mode, with
				// UseTorch set, and is forced off in every other frame.
				Service<CameraService>.I.TorchMode = isView && ModeIndex == VideoMode && UseTorch;
			}

			_trackingSuppress -= Time.deltaTime;
			IsTracking = _tracking && _trackingSuppress <= 0.0f;

			// The loss timeout counts down only in "app-scan"; when it reaches zero the selection
			// and any recording are cleared.
			if (isScan && _trackingTimeout > 0.0f)
			{
				_trackingTimeout -= Time.deltaTime;

				if (_trackingTimeout <= 0.0f)
				{
					CharacterIndex = 0;
					CancelCapture();
				}
			}



			// once the character is idle again, clear the play state
			if (CharacterIndex != 0 && CharacterViews[CharacterIndex - 1] != null && IsPlay && CharacterViews[CharacterIndex - 1].Idle)
			{
				IsPlay = false;
			}

			// activate the currently selected character's view
			for (int i = 0; i < CharacterViews.Length; i++)
			{
				if (CharacterViews[i] != null)
				{
					// Only the selected character is visible, and only in "app-view".
					CharacterViews[i].Hidden = !(isView && i == CharacterIndex - 1);
				}
			}


			// update character and action state
			if (CharacterIndex != 0 && CharacterViews[CharacterIndex - 1] != null)
			{
				// A character that is mid-action while IsPlay is false is frozen, which is how
				// pause works.
				CharacterViews[CharacterIndex - 1].Frozen = !CharacterViews[CharacterIndex - 1].Idle && !IsPlay;

				ActionIndex = CharacterViews[CharacterIndex - 1].ActionIndex;
			}

			IsReplay = (VideoView.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING);



			// On Android the back key arrives as Escape, so it shares the Back button's logic.
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				ButtonEvent_Back();
			}

		}
        #region INITTARGET
        /// <summary>
        /// Targets the tracker service does not return are skipped silently, and null callbacks are
        /// not subscribed.
        /// </summary>
        private void InitTarget(string targetName, System.Action OnTrackingFound, System.Action OnTrackingLost)
        {
            var targetBehavior = Service<TrackerService>.I.GetTrackableBehaviour(targetName);
            if (targetBehavior != null)
            {

                // re-parent target behavior so that it follows target group movement
                targetBehavior.transform.SetParent(TargetGroup, false);

                // add ARTarget for feedback
                var arTarget = targetBehavior.gameObject.AddComponent<ARTarget>();
                {
                    if (OnTrackingFound != null)
                    {
                        arTarget.TrackingFound += OnTrackingFound;
                    }
                    if (OnTrackingLost != null)
                    {
                        arTarget.TrackingLost += OnTrackingLost;
                    }
                }
                // Extended tracking starts only after the handlers are attached.
                arTarget.StartExtendedTracking();

            }
        }
        #endregion
        #region ANIM
        /// <summary>
        /// These only set Animator triggers; the animator graph decides the resulting transition.
        /// </summary>
        private void DoInRoom()
		{
			GetComponent<Animator>().SetTrigger("DoInRoom");
		}
		private void DoLoaded()
		{
			GetComponent<Animator>().SetTrigger("DoLoaded");
		}
		private void DoBack()
		{
			GetComponent<Animator>().SetTrigger("DoBack");
		}
		private void DoShare()
		{
			GetComponent<Animator>().SetTrigger("DoShare");
		}
		private void DoHold()
		{
			GetComponent<Animator>().SetTrigger("DoHold");
		}
        #endregion
    }
}
