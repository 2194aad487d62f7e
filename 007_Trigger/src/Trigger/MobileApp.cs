/*
 * Drives an augmented-reality character feature through one Animator that holds the feature's
 * state. Button, animation-event and tracking callbacks write animator parameters, and Update
 * reads the animator's current state back to show one character view, run the tracking timeouts
 * and drive the torch. Start waits for camera permission and Vuforia initialisation, then loads
 * the tracker data set and attaches an ARTarget to each built-in target, whose found and lost
 * events set the tracking fields. Photos are read from the screen; videos come from a VideoCamera
 * session whose coroutine polls the recording length until the session ends. Each user action is
 * reported as a JSON event through NativeWrapper.CallEvent.
 */
using Trigger.View;
using Trigger.Service;
using Trigger.Native;
using UnityEngine;
using UnityEngine.UI;
using ZallaNo;
using Vuforia;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Trigger
{
	//==========================================================================
    // CLASS DEFINITIONS
	//==========================================================================
	[RequireComponent(typeof(StandaloneInputModule))]
	[RequireComponent(typeof(TouchInputModule))]
	[RequireComponent(typeof(EventSystem))]
	[RequireComponent(typeof(Animator))]
	public class MobileApp : AbstractRenneZoFeature
	{
		//----------------------------------------------------------------------
		// INSTANCE VARIABLES
		//----------------------------------------------------------------------
		public Transform TargetGroup;	// for setting parent of all ar targets

		public WorldCamera WorldCamera;	// for setting Hologram mode
		public VideoCamera VideoCamera;	// for setting X mirror and Y scale 

		public BackgroundPlaneBehaviour BackgroundPlane;	// for setting X mirror and Y scale

		/// <summary>
		/// Indexed by CharacterIndex - 1, because CharacterIndex 0 means no character. Update and
		/// the select methods check an entry for null before using it.
		/// </summary>
		public CharacterView[] CharacterViews;	// Aayla, Ben Solo, Ezra Bridger, Chewbacca, Kanan Jarrus, Thrawn

		/// <summary>
		/// CaptureTrackbarView shows recording progress as a 0..1 fraction, and ReplayTrackbarView
		/// follows VideoView.PlayerProgress each frame.
		/// </summary>
		public TrackbarView CaptureTrackbarView;
		public TrackbarView ReplayTrackbarView;

		public PhotoView PhotoView;
		public VideoView VideoView;

		/// <summary>
		/// UseFlash, UseTorch and a copy of ModeIndex are stored on this button's own Animator.
		/// </summary>
		public Button FlashButton;		// for using non-conventional animator parameter for Photo/Video/Clear flash
		public Button CycleButton;		// for using non-conventional button to handle nested OnClick event

		/// <summary>
		/// Raw image bytes passed to NativeShare.SharePhoto by the poster share buttons.
		/// </summary>
		public TextAsset AppPosterJpg;
		public TextAsset MoviePosterJpg;
		//----------------------------------------------------------------------

		// Feature state variables
		bool _tracking;				// camera has a Supplemental Trackers POI
		/// <summary>
		/// Counts down in Update only while the animator is in app-scan; reaching zero clears
		/// CharacterIndex and cancels any capture session.
		/// </summary>
		float _trackingTimeout;		// Aayla reverts to Standby after N seconds of no Supplemental Trackers POI
		/// <summary>
		/// Decremented every frame; IsTracking stays false while it is above zero, even when
		/// _tracking is true.
		/// </summary>
		float _trackingSuppress;	// Aayla shows Standby for N seconds after Supplemental Trackers POI re-acquired
		/// <summary>
		/// While true, Update leaves TorchMode alone so the photo coroutine controls the torch.
		/// </summary>
		bool _enableFlash;			// restore flash at end of current frame (for Start Over)
		/// <summary>
		/// True between a successful VideoCamera.StartSession and EndSession. It blocks a second
		/// session and ends the polling coroutine when cleared.
		/// </summary>
		bool _captureSession;		// session started
		/// <summary>
		/// When true, LateUpdate rotates both cameras by 180 degrees and mirrors the background
		/// plane.
		/// </summary>
		bool _rotateVideo;			// set after determining front-camera orientation

		//----------------------------------------------------------------------
		// CLASS CONSTANTS
		//----------------------------------------------------------------------
		const int PhotoMode = 0;
		/// <summary>
		/// Values of ModeIndex, which is written to both the main animator and the flash button's
		/// animator.
		/// </summary>
		const int VideoMode = 1;

		//----------------------------------------------------------------------
		// AWAKE, START, STOP CALLBACK
		//----------------------------------------------------------------------
        protected void Awake()
		{
            // Expects the main camera to be a child of the object holding VuforiaBehaviour; the
            // tracking-lost handler later moves that same parent.
            VuforiaBehaviour vuforiaBehaviour = Camera.main.transform.parent.GetComponent<VuforiaBehaviour>();
            vuforiaBehaviour.SetAppLicenseKey("YOUR_VUFORIA_LICENSE_KEY");
            // Assign the primary camera
            vuforiaBehaviour.PrimaryCamera = Camera.main;

			// there are two aspect ratios, based on which platform you're on
			IsAndroid = Application.platform == RuntimePlatform.Android;
			
			// there are two IsTablet results, driven by platform and aspect ratio
			float aspectRatio = ((float) Screen.height / (float) Screen.width);
			// Height over width, so a screen 1536 wide and 2048 high gives 1.33 and counts as a
			// tablet, while 1080 wide and 1920 high gives 1.78 and does not.
			IsTablet = (aspectRatio <= 1.4f);	// empirical results based on testing for hardware aspect ratio
        }

		// Use this for initialization
		protected IEnumerator Start()
		{
			// Polls every half second until the user has answered the camera permission prompt.
			while (NativeCamera.GetAuthorizationStatus() == NativeCamera.AuthorizationStatus.NotDetermined)
				yield return new WaitForSeconds(0.5f);
			
			NativeCamera.AuthorizationStatus cameraStatus = NativeCamera.GetAuthorizationStatus();
			Debug.Log("MobileApp.Start: camera authorization status: " + cameraStatus);
			// Any answer other than Authorized reports an error, waits one second, exits the
			// feature and ends the coroutine before any tracking setup.
			if (cameraStatus != NativeCamera.AuthorizationStatus.Authorized)
			{
				NativeCamera.ShowAlert("Camera access is required to use this feature. Please go to Settings to re-enable.");
				CyteraEvent("Error_CameraRestricted");
				yield return new WaitForSeconds(1f);
            	AnimEvent_ExitFeature();		// boost to PC only when finished waiting (12/4/15)
				yield break;
			}

			// A front-camera orientation of exactly 270 is the only value that turns on the
			// rotation applied in LateUpdate.
			int orientation = NativeCamera.GetCameraDisplayOrientation(true);
			Debug.Log("MobileApp.Start: camera display orientation: " + orientation);
			_rotateVideo = (orientation == 270);

			// Camera and tracker services are used only after Vuforia reports it is initialised.
			while (VuforiaManager.Instance.Initialized == false)
				yield return null;

			Service<CameraService>.I.SetContinuousAutoFocus();

			// The data set is loaded and activated before any trackable is looked up by name
			// below.
			Service<TrackerService>.I.LoadPredefinedDataSet();
			Service<TrackerService>.I.ActivatePredefinedDataSet();

			// Fires the animator's DoLoaded trigger once the tracker is ready.
			DoLoaded();

			// set target parent for builtins
			foreach(string targetName in Config.BuiltinTargetNames)
			{
				// Each built-in name is expected to resolve to a trackable in the activated data
				// set.
				TrackableBehaviour targetBehaviour = Service<TrackerService>.I.GetTrackableBehaviour(targetName);

				// Passing false keeps the target's local transform when it is moved under
				// TargetGroup.
				targetBehaviour.transform.SetParent(this.TargetGroup, false);

				ARTarget arTarget = targetBehaviour.gameObject.AddComponent<ARTarget>();
				// All built-in targets share these handlers, so found or lost on any one of them
				// updates the single _tracking flag.
				arTarget.TrackingFound += PosterTarget_TrackingFound;
				arTarget.TrackingLost += PosterTarget_TrackingLost;
				arTarget.StartExtendedTracking();
			}

            // Without a CyteraLoader, the bundled launch_config stands in for the host's startup
            // call. With a loader, only the loaded handling runs here.
            if (GameObject.FindObjectOfType<CyteraLoader>() == null)
            {
                // launch_config must exist under a Resources folder; its text is passed on as the
                // startup JSON.
                TextAsset configJson = Resources.Load<TextAsset>("launch_config");
                HandleFeatureStartup(configJson.text);
            }
            else
            {
                HandleFeatureLoaded();
            }
		}

		//======================================================================
		// COMPONENT OVERRIDES
		//======================================================================
		public override void HandleFeatureStartup(string json)
		{
			// Removes four-space indents and newlines so the JSON fits on one log line.
			Debug.Log("MobileApp.HandleFeatureStartup: " + json.Replace("    ", string.Empty).Replace("\n", string.Empty));

			// Sharing is enabled only when the native side reports that the user is not age
			// restricted.
			CanShare = (NativeWrapper.UserIsAgeRestricted() == false);
		}

		//======================================================================
		// COMPONENT CALLBACKS
		//======================================================================
		void PosterTarget_TrackingFound()
		{
			// Resets both countdowns, so a re-found target shows at once and no timeout is
			// pending.
			_tracking = true;
			_trackingTimeout = 0;
			_trackingSuppress = 0;
			CyteraEvent("Tracking_Found");
		}

		void PosterTarget_TrackingLost()
		{
			_tracking = false;
			// Starts the countdown that Update uses to drop back to no character while in
			// app-scan.
			_trackingTimeout = Config.TrackingTimeout;
			_trackingSuppress = 0;
			CyteraEvent("Tracking_Lost");

            // Only while this object is active, moves the camera rig 1000 units back and turns it
            // 180 degrees about the Y axis.
            if (gameObject.activeSelf) 
            { 
			    Camera.main.transform.parent.localPosition = Vector3.back * 1000;
                Camera.main.transform.parent.localRotation = Quaternion.AngleAxis(180f, Vector3.up);
            }
		}

        //======================================================================
        // ANIMATION CALLBACKS
        //======================================================================
		public void AnimEvent_CheckFirstRun()
		{
			// Help is shown once: the first run sets IsHelp and clears the stored flag, so later
			// runs skip it.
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
            // With a CyteraLoader present, the capture session is cancelled and this object
            // deactivated before the loader closes the feature. Without one, exit only logs.
            if(GameObject.FindObjectOfType<CyteraLoader>() != null)
            {
                CyteraEvent("Button_Exit");
                CancelCaptureSession();
                gameObject.SetActive(false);
                CyteraLoader.Instance.CloseFeature();	// <- Cytera code calls MobileApp.OnDestroy as a consequence of this method
                NativeWrapper.QcarRendererEnd();
            }
            else
            {
                Debug.Log("AnimEvent_ExitFeature");
            }
        }

        //======================================================================
        // BUTTON CALLBACKS
        //======================================================================
		public void ButtonEvent_Back()
		{
			// Back first dismisses help without leaving the current screen.
			if (IsHelp)
			{
				IsHelp = false;
				return;
			}

			const string name = "app-select";
			// In app-select, Back does not change state. It instead sets the suppression window,
			// so IsTracking stays false for Config.TrackingSuppress seconds.
			if (GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(name))
			{
				_trackingSuppress = Config.TrackingSuppress;	// ignore tracking events for a couple seconds
				return;
			}

			// The state is checked after DoBack, but a trigger set this frame has not yet moved
			// the animator, so app-view below means Back was pressed from the character view.
			DoBack();
			
			// Stop capture session if going back from Character mode, allows for loss of tracking while in Photo mode
			const string name2 = "app-view";
			if (GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(name2)) 
			{
				CharacterIndex = 0;		// ...so Character flag is always known to be clear in this context
                CancelCaptureSession();
				CyteraEvent("Character_Back");
			}
		}
            
        public void ButtonEvent_Help()
        {
			// Help cannot be toggled while recording.
			if (IsCapture)
				return;

            IsHelp = !IsHelp;
            if (IsHelp)
            {
                CyteraEvent("Button_Help");
            }
        }

			public void ButtonEvent_HelpClose()
			{
				// Closes help unconditionally, unlike ButtonEvent_Help, which toggles it.
				IsHelp = false;
			}

		public void ButtonEvent_TakePhoto()
		{
			StartCoroutine(Coroutine_TakePhoto());
		}

        IEnumerator Coroutine_TakePhoto()
        {
			// Set before the torch is switched on, so Update does not overwrite TorchMode during
			// the capture.
			_enableFlash = true;
			if (UseFlash)
			{
				Service<CameraService>.I.TorchMode = true;
				yield return new WaitForSeconds(0.2f);	// allow torch to "warm up" before taking the screenshot
			}

			int cullingMask = Camera.main.cullingMask;
			// ~256 clears bit 8 of the mask, hiding layer 8 from the main camera. Orthographic
			// cameras are disabled too, so the captured frame renders without them.
			Camera.main.cullingMask &= ~256;
			Camera[] cameras = Camera.allCameras;
			foreach (Camera cameraa in cameras)
				if (cameraa.orthographic)
					cameraa.enabled = false;

			// ReadPixels runs after WaitForEndOfFrame, so the frame has finished rendering with
			// the hidden layer and cameras left out.
			yield return new WaitForEndOfFrame();
			// Restoring before ReadPixels still captures the hidden-layer frame, because rendering
			// for this frame is already done.
			Camera.main.cullingMask = cullingMask;
			foreach (Camera cameraa in cameras)
				if (cameraa.orthographic)
					cameraa.enabled = true;
			if (UseFlash)
			{
				Service<CameraService>.I.TorchMode = false;
			}
			
			// A screen-sized RGB24 texture without mipmaps, filled from the bottom-left origin.
			Texture2D screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			screenshot.ReadPixels(new Rect(0, 0, screenshot.width, screenshot.height), 0, 0);
			screenshot.Apply();

			PhotoView.SetPhoto(screenshot);

            Service<AudioService>.I.PlayShutter();

			// Fires the DoShare trigger once the photo is in PhotoView.
			DoShare();
			
			CyteraEvent("Photo_Taken", CharacterIndex);
			// Clearing this hands torch control back to Update on the next frame.
			_enableFlash = false;
        }
            
		public void ButtonEvent_StartCaptureVideo()
		{
			// Recording needs a session from PrepareCaptureSession, which runs on entering video
			// mode or on selecting a character while in it.
			if (_captureSession == false)
			{
				Debug.LogError("MobileApp.StartCaptureVideo: capture session not active");
				return;
			}

			if (IsCapture == false)
			{
				// IsCapture takes StartRecording's result, so the animator enters capture only
				// when recording began.
				IsCapture = VideoCamera.StartRecording();
				Service<AudioService>.I.MuteClick = true;
			}
		}

		public void ButtonEvent_StopCaptureVideo()
		{
			if (IsCapture)
			{
				// IsCapture is cleared before the asynchronous stop, so a second stop press or the
				// max-length check in the polling coroutine does not reach FinishCaptureSession
				// again.
				IsCapture = false;

				Service<AudioService>.I.MuteClick = false;
				CaptureTrackbarView.SetPosition(0);
				
				// Clips at or above Config.CaptureVideoMinLength load into VideoView for sharing.
				// Shorter ones are dropped: the animator gets DoHold, and a fresh session is
				// prepared so the user can record again.
				FinishCaptureSession((videoLength) =>
				{
					if (videoLength >= Config.CaptureVideoMinLength)
					{
						VideoView.Load(Config.CaptureVideoPath);

						DoShare();

						CyteraEvent("Video_Record", CharacterIndex, videoLength);
					}
					else
					{
						DoHold();

						// start new session immediately
						PrepareCaptureSession();
					}
				});
			}
		}

		public void ButtonEvent_ModePhoto()
		{
			// The mode changes only when not recording, but the session is cancelled in either
			// case.
			if (IsCapture == false)
				ModeIndex = PhotoMode;

			// kill capture session for now, so tracking improves
			CancelCaptureSession();
		}

		public void ButtonEvent_ModeVideo()
		{
			if (IsCapture == true)
			{
				return;
			}
		
			// first check if microphone permission is granted
			NativeMicrophone.RequestRecordPermission((granted) =>
			{
				PrepareCaptureSession();
				ModeIndex = VideoMode;

				if (granted == false)
				{
		        	CyteraEvent("Error_MicrophoneRestricted");
				}
			});
		}
        
		public void ButtonEvent_ToggleFlash()
		{
			// Photo mode toggles the photo flash and video mode toggles the continuous torch; both
			// flags live on the flash button's animator.
			switch (ModeIndex)
			{
			case PhotoMode:
				UseFlash = !UseFlash;
				CyteraEvent("Photo_Flash", UseFlash);
				break;
			case VideoMode:
				UseTorch = !UseTorch;
				CyteraEvent("Video_Torch", UseTorch);
				break;
			}
		}
		
		public void ButtonEvent_PlayAction()
		{
			// Three cases. An idle character starts its current action, with
			// Config.CaptureVideoActionDelay in video mode and no delay in photo mode. Otherwise
			// IsPlay toggles between playing and paused, which Update turns into Frozen.
			if (CharacterViews[CharacterIndex - 1].Idle == true)
			{
				// output Play, but PlayAction takes care of event
				IsPlay = true;
				float length = (ModeIndex == VideoMode ? Config.CaptureVideoActionDelay : 0);
				CharacterViews[CharacterIndex - 1].PlayAction(length);
				CyteraEvent("Character_Animate", CharacterIndex, CharacterViews[CharacterIndex - 1].ActionIndex);
			}
			else if (IsPlay == true)
			{
				IsPlay = false;
				CyteraEvent("Character_Pause", CharacterIndex, true);
			}
			else
			{
				IsPlay = true;
				CyteraEvent("Character_Pause", CharacterIndex, false);
			}
		}
		
		public void ButtonEvent_CycleAction()
		{
			// Advances to the next action. If the character is idle afterwards, it starts that
			// action at once with the same mode-based delay as PlayAction.
			CharacterViews[CharacterIndex - 1].CycleAction();

			if (CharacterViews[CharacterIndex - 1].Idle)
			{
				IsPlay = true;
				float length = (ModeIndex == VideoMode ? Config.CaptureVideoActionDelay : 0);
				CharacterViews[CharacterIndex - 1].PlayAction(length);
				CyteraEvent("Character_Animate", CharacterIndex, CharacterViews[CharacterIndex - 1].ActionIndex);
			}
		}

		public void ButtonEvent_ToggleReplay()
		{
			// Any non-playing status listed here restarts the replay from time 0, Playing pauses
			// it, and other statuses do nothing.
			switch (VideoView.PlayerStatus)
			{
			case NativeVideoStatus.Ready:
			case NativeVideoStatus.Stopped:
			case NativeVideoStatus.Paused:
			case NativeVideoStatus.ReachedEnd:
				VideoView.Play(0f);
				CyteraEvent("Video_Replay", CharacterIndex);
				break;
			case NativeVideoStatus.Playing:
				VideoView.Pause();
				break;
			}
		}

        public void ButtonEvent_ToggleHologram()
        {
            IsHologram = !IsHologram;

            // be sure to apply this to the UI display camera, since games typically use two cameras
            WorldCamera.DoHologram = IsHologram;
        }

		/// <summary>
		/// CharacterIndex is 1-based. A selected character that is mid-action but paused resumes by
		/// setting IsPlay.
		/// </summary>
		public void ButtonEvent_SelectCharacter(int characterIndex)
		{
			CharacterIndex = characterIndex;
			if (CharacterViews[CharacterIndex - 1] != null)
			{
				Service<AudioService>.I.PlayReveal();

				if (CharacterViews[CharacterIndex - 1].Idle == false && IsPlay == false)
				{
					IsPlay = true;
				}
			}

			// In video mode a session is prepared so the record button has one to use;
			// PrepareCaptureSession returns early if one is already active.
			if (this.ModeIndex == VideoMode)
			{
				PrepareCaptureSession();
			}

			CyteraEvent("Character_Select", CharacterIndex);
		}

		public void ButtonEvent_ChangeCharacter(int characterIndexDelta)
		{
			// Wraps the 1-based index. With 6 views, index 6 and delta +1 gives 1 + (5+1+6)%6 = 1,
			// and index 1 and delta -1 gives 1 + (0-1+6)%6 = 6. Adding Length keeps the operand
			// non-negative for deltas down to -Length.
			ButtonEvent_PageToCharacter(1 + ((CharacterIndex - 1 + characterIndexDelta + CharacterViews.Length) % CharacterViews.Length));

			// A delta of zero is reported as Previous.
			if (characterIndexDelta > 0)
			{
				CyteraEvent("Character_Next");
			}
			else
			{
				CyteraEvent("Character_Previous");
			}
		}

		public void ButtonEvent_PageToCharacter(int characterIndex)
		{
			// Same as ButtonEvent_SelectCharacter, but without preparing a session or sending
			// Character_Select.
			CharacterIndex = characterIndex;
			if (CharacterViews[CharacterIndex - 1] != null)
			{
				Service<AudioService>.I.PlayReveal();

				if (CharacterViews[CharacterIndex - 1].Idle == false && IsPlay == false)
				{
					IsPlay = true;
				}
			}
		}
		
		//----------------------------------------------------------------------

		public void ButtonEvent_SavePhoto()
		{
			// On success the app goes back. On failure an alert is shown only when photo-library
			// access is restricted or denied; other failures are silent.
			NativeShare.SavePhoto(PhotoView.Texture, success =>
			{
				if (success)
				{
					DoBack();
					CyteraEvent("Photo_Save", CharacterIndex);
				}
				else
				{
					switch(NativeShare.GetAuthorizationStatus())
					{
					case NativeShare.AuthorizationStatus.Restricted:
					case NativeShare.AuthorizationStatus.Denied:
						NativeCamera.ShowAlert("Photo album access is required to save. Please go to Settings to re-enable.");
						CyteraEvent("Error_PhotosRestricted");
						break;
					}
				}
			});
		}

		public void ButtonEvent_SaveVideo()
		{
			NativeShare.SaveVideo(Config.CaptureVideoPath, success =>
			{
				if (success)
				{
					// A new session is prepared only while a character is still selected, so the
					// user can record again.
					if (CharacterIndex != 0)
					{
						PrepareCaptureSession();
					}

					DoBack();
					CyteraEvent("Video_Save", CharacterIndex);
				}
				else
				{
					switch (NativeShare.GetAuthorizationStatus())
					{
					case NativeShare.AuthorizationStatus.Restricted:
					case NativeShare.AuthorizationStatus.Denied:
						NativeCamera.ShowAlert("Photo album access is required to save. Please go to Settings to re-enable.");
						break;
					}
				}
			});
		}

		//----------------------------------------------------------------------
		void CheckUserIsLoggedIn(Action shareHandler)
		{
			// The share runs once the user is logged in, either at once or after the native
			// registration or login flow. If that flow ends without a login, nothing is shared.
			if (NativeWrapper.UserIsLoggedIn())
			{
				shareHandler();	// direct path, user logged in already
			}
			else
			{
				NativeWrapper.RequestRegistrationOrLogin(() =>
				{
					if (NativeWrapper.UserIsLoggedIn())
					{
						shareHandler();	// indirect path, user logged in by request
					}
				});
			}
		}
		
		public void ButtonEvent_ShareAppPoster()
		{
			// Shares the bundled poster bytes without the login check used for captured media.
			NativeShare.SharePhoto(AppPosterJpg.bytes, "Scan this image to unlock the Star Wars Augmented Reality experience.");
			CyteraEvent("Poster_Share");
		}
		
		public void ButtonEvent_ShareMoviePoster()
		{
			NativeShare.SharePhoto(MoviePosterJpg.bytes, "Scan this image to unlock the Star Wars Augmented Reality experience.");
			CyteraEvent("Poster_Share");
		}
		
		public void ButtonEvent_SharePhoto()
		{
			CheckUserIsLoggedIn(() =>
			{
				NativeShare.SharePhoto(PhotoView.Texture, "From the Star Wars app");
				CyteraEvent("Photo_Share", CharacterIndex);
			});
		}
		
		public void ButtonEvent_ShareVideo()
		{
			CheckUserIsLoggedIn(() =>
			{
				NativeShare.ShareVideo(Config.CaptureVideoPath, "From the Star Wars app");
				CyteraEvent("Video_Share", CharacterIndex);
			});
		}
		
		public void ButtonEvent_DeletePhoto()
		{
			// Only goes back; no call here clears PhotoView.
			DoBack();
			CyteraEvent("Photo_Delete", CharacterIndex);
		}
		
		public void ButtonEvent_DeleteVideo()
		{
			// Resets the player before going back, and prepares a fresh session if a character is
			// selected.
			VideoView.Reset();
			
			if (CharacterIndex != 0)
			{
				PrepareCaptureSession();
			}
		
			DoBack();
			CyteraEvent("Video_Delete", CharacterIndex);
		}

		//======================================================================
		// INTERNAL METHODS (SIMULATED)
		//======================================================================
		void PrepareCaptureSession()
		{
			// Returns early if a session is active; in the editor no session is ever started.
			if (_captureSession == true)
			{
				return;
			}

			if (Application.isEditor)
			{
				return;
			}

			// Removes any earlier recording at Config.CaptureVideoPath before the new session
			// starts.
			if (File.Exists(Config.CaptureVideoPath))
			{
				File.Delete(Config.CaptureVideoPath);
			}

			StartCoroutine(Coroutine_PrepareCaptureSession());
		}
		
		IEnumerator Coroutine_PrepareCaptureSession()
		{
			// The loop below is entered only when StartSession succeeds. It polls every frame for
			// the life of one session and ends once CancelCaptureSession or FinishCaptureSession's
			// callback clears _captureSession.
			if (VideoCamera.StartSession())
			{
				_captureSession = true;
			}
			else
			{
				Debug.LogError("MobileApp.PrepareCaptureSession: failed to start session");
			}

			while (_captureSession == true)
			{
				if (this.IsCapture)
				{
					float videoLength = VideoCamera.SessionLength;
					// Recording is capped at 15 s. The trackbar shows the fraction used, so 7.5 s
					// gives 0.5.
					if (videoLength < Config.CaptureVideoMaxLength)
					{
						CaptureTrackbarView.SetPosition(videoLength / Config.CaptureVideoMaxLength);
					}
					else
					{
						// Reaching Config.CaptureVideoMaxLength stops recording through the same
						// path as the stop button.
						ButtonEvent_StopCaptureVideo();
					}
				}

				yield return null;
			}
		}

		void CancelCaptureSession()
		{
			// If recording, the recording is finished with no follow-up action. If only a session
			// exists, it ends at once. Otherwise nothing happens.
			if (IsCapture)
			{
				FinishCaptureSession((videoLength) => {});
			}
			else if (_captureSession == true)
			{
				// Outside a recording there is nothing to stop, so the session just ends.
				VideoCamera.EndSession();
				_captureSession = false;
			}
		}

		void FinishCaptureSession(Action<float> completionHandler)
		{
			// Stopping is asynchronous. The session ends and _captureSession clears only inside
			// the StopRecording callback, which then passes the clip length to the caller.
			if (_captureSession == false)
			{
				return;
			}
		
			VideoCamera.StopRecording((videoLength) =>
			{
				VideoCamera.EndSession();
				_captureSession = false;
				completionHandler(videoLength);
			});
		}

		//----------------------------------------------------------------------
        protected void Update()
        {
			// The current state on layer 0 decides which character view is visible, whether the
			// tracking timeout runs and whether the torch may be on.
			Animator animator = GetComponent<Animator>();
			bool isScan = animator.GetCurrentAnimatorStateInfo(0).IsName("app-scan");
			bool isView = animator.GetCurrentAnimatorStateInfo(0).IsName("app-view");

			// restore flash if animating to Photo or Video modes while in view
			if (_enableFlash == false)
			{
				// Unless a photo is being taken, this is rewritten every frame: the torch is on
				// only in app-view, in video mode, with UseTorch set.
				Service<CameraService>.I.TorchMode = (isView && ModeIndex == VideoMode && UseTorch);
			}

			// don't hide Aayla until some number of seconds after settling on her, reset timout if still looking
			_trackingSuppress -= Time.deltaTime;
            IsTracking = _tracking && _trackingSuppress <= 0f;

			// revert to Aayla Secura after being lost for a while
			if (isScan && _trackingTimeout > 0f)
			{
				// Counts only while in app-scan, so the timeout pauses in other states.
				_trackingTimeout -= Time.deltaTime;
				if (_trackingTimeout <= 0f)
				{
					CharacterIndex = 0;
					CancelCaptureSession();
				}
			}

			// buttons are hacked to set character index to 1-6
			if (CharacterIndex != 0 &&
			    CharacterViews[CharacterIndex - 1] != null &&
				IsPlay == true &&
			    CharacterViews[CharacterIndex - 1].Idle == true)
			{
				// Once the action finishes and the character is idle, IsPlay is cleared, so the
				// next PlayAction press starts a new action instead of toggling pause.
				IsPlay = false;
			}

			for (int i = 0; i < CharacterViews.Length; i++)
			{
				if (CharacterViews[i] != null)
				{
					// Every view is hidden outside app-view. Inside it only the view at
					// CharacterIndex - 1 shows, so CharacterIndex 0 hides them all.
					CharacterViews[i].Hidden = !isView || (i != (CharacterIndex - 1));
				}
			}

			if (CharacterIndex != 0 &&
			    CharacterViews[CharacterIndex - 1] != null)
			{
				// A character is frozen only when mid-action and paused; its ActionIndex is copied
				// back to the animator each frame.
				CharacterViews[CharacterIndex - 1].Frozen = (CharacterViews[CharacterIndex - 1].Idle == false && IsPlay == false);
				ActionIndex = CharacterViews[CharacterIndex - 1].ActionIndex;
			}

			// The replay flag and trackbar follow the native player every frame.
			IsReplay = (VideoView.PlayerStatus == NativeVideoStatus.Playing);
			ReplayTrackbarView.SetPosition(VideoView.PlayerProgress);

			// In Unity the Android back key also arrives as Escape.
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				ButtonEvent_Back();
			}
		}

		protected void LateUpdate()
		{
			if (_rotateVideo)
			{
				// Reapplied every frame. The scale is negated only while x is positive, so
				// repeated calls leave the plane mirrored rather than flipping it back.
				WorldCamera.transform.localRotation = Quaternion.AngleAxis(180f, Vector3.back);
				VideoCamera.transform.localRotation = Quaternion.AngleAxis(180f, Vector3.back);

                if (BackgroundPlane.transform.localScale.x > 0)
                {
                    BackgroundPlane.transform.localScale = BackgroundPlane.transform.localScale * -1;
                }
			}
		}

		//======================================================================
		// INTERNAL METHODS (CALLBACKS)
		//======================================================================
		static void CyteraEvent(string eventType)
		{
			// Each overload wraps its fields in an eventData object beside eventType and sends the
			// serialized JSON to the native side; this one sends an empty eventData.
			Json eventData = new Json();

			Json eventInfo = new Json();
			eventInfo["eventType"] = eventType;
			eventInfo["eventData"] = eventData;
			NativeWrapper.CallEvent(eventInfo.serialized);
		}

		static void CyteraEvent(string eventType, bool active)
		{
			Json eventData = new Json();
			// For example, CyteraEvent("Photo_Flash", true) sends eventType Photo_Flash with
			// eventData holding active set to true.
			eventData["active"] = active;

			Json eventInfo = new Json();
			eventInfo["eventType"] = eventType;
			eventInfo["eventData"] = eventData;
			NativeWrapper.CallEvent(eventInfo.serialized);
		}

		static void CyteraEvent(string eventType, int character)
		{
			Json eventData = new Json();
			eventData["character"] = character;

			Json eventInfo = new Json();
			eventInfo["eventType"] = eventType;
			eventInfo["eventData"] = eventData;
			NativeWrapper.CallEvent(eventInfo.serialized);
		}

		static void CyteraEvent(string eventType, int character, int action)
		{
			Json eventData = new Json();
			eventData["character"] = character;
			eventData["action"] = action;

			Json eventInfo = new Json();
			eventInfo["eventType"] = eventType;
			eventInfo["eventData"] = eventData;
			NativeWrapper.CallEvent(eventInfo.serialized);
		}

		static void CyteraEvent(string eventType, int character, bool paused)
		{
			Json eventData = new Json();
			eventData["character"] = character;
			eventData["paused"] = paused;

			Json eventInfo = new Json();
			eventInfo["eventType"] = eventType;
			eventInfo["eventData"] = eventData;
			NativeWrapper.CallEvent(eventInfo.serialized);
		}

		static void CyteraEvent(string eventType, int character, float length)
		{
			Json eventData = new Json();
			eventData["character"] = character;
			// Used for Video_Record with the clip length reported by FinishCaptureSession.
			eventData["length"] = length;

			Json eventInfo = new Json();
			eventInfo["eventType"] = eventType;
			eventInfo["eventData"] = eventData;
			NativeWrapper.CallEvent(eventInfo.serialized);
		}
		//======================================================================
		// ANIMATOR TRIGGERS, PROPERTIES
		//======================================================================
		void DoLoaded() { GetComponent<Animator>().SetTrigger("DoLoaded"); }
		/// <summary>
		/// These only set animator triggers; the controller decides which state follows.
		/// </summary>
		void DoBack() { GetComponent<Animator>().SetTrigger("DoBack"); }
		void DoShare() { GetComponent<Animator>().SetTrigger("DoShare"); }
		void DoHold() { GetComponent<Animator>().SetTrigger("DoHold"); }

		/// <summary>
		/// IsAndroid and IsTablet are set once in Awake, and IsTracking every frame in Update.
		/// </summary>
		bool IsAndroid { set { GetComponent<Animator>().SetBool("IsAndroid", value); } }
		bool IsTablet { set { GetComponent<Animator>().SetBool("IsTablet", value); } }
		bool IsTracking { set { GetComponent<Animator>().SetBool("IsTracking", value); } }
		/// <summary>
		/// These properties keep no fields; each get and set goes straight to an Animator
		/// parameter, so the controller holds this state.
		/// </summary>
		bool IsHelp { get { return GetComponent<Animator>().GetBool("IsHelp"); } set { GetComponent<Animator>().SetBool("IsHelp", value); } }
		bool IsPlay { get { return GetComponent<Animator>().GetBool("IsPlay"); } set { GetComponent<Animator>().SetBool("IsPlay", value); } }
		bool IsHologram { get { return GetComponent<Animator>().GetBool("IsHologram"); } set { GetComponent<Animator>().SetBool("IsHologram", value); } }
		bool IsReplay { get { return GetComponent<Animator>().GetBool("IsReplay"); } set { GetComponent<Animator>().SetBool("IsReplay", value); } }
		bool IsCapture { get { return GetComponent<Animator>().GetBool("IsCapture"); } set { GetComponent<Animator>().SetBool("IsCapture", value); } }
		bool CanShare { get { return GetComponent<Animator>().GetBool("CanShare"); } set { GetComponent<Animator>().SetBool("CanShare", value); } }

		/// <summary>
		/// 1-based into CharacterViews, with 0 meaning no character.
		/// </summary>
		int CharacterIndex { get { return GetComponent<Animator>().GetInteger("CharacterIndex"); } set { GetComponent<Animator>().SetInteger("CharacterIndex", value); } }
		int ActionIndex { get { return GetComponent<Animator>().GetInteger("ActionIndex"); } set { GetComponent<Animator>().SetInteger("ActionIndex", value); } }
		/// <summary>
		/// The setter writes both animators, so the flash button's animator follows the mode.
		/// </summary>
		int ModeIndex { get { return GetComponent<Animator>().GetInteger("ModeIndex"); } set { GetComponent<Animator>().SetInteger("ModeIndex", value); FlashButton.GetComponent<Animator>().SetInteger("ModeIndex", value); } }

		/// <summary>
		/// Stored on the flash button's animator, not this one.
		/// </summary>
		bool UseFlash { get { return FlashButton.GetComponent<Animator>().GetBool("UseFlash"); } set { FlashButton.GetComponent<Animator>().SetBool("UseFlash", value); } }
		bool UseTorch { get { return FlashButton.GetComponent<Animator>().GetBool("UseTorch"); } set { FlashButton.GetComponent<Animator>().SetBool("UseTorch", value); } }
	}
}
