/*
 * Runs an augmented-reality feature as a screen state machine built on an Animator.
 * _currentTransition names the current screen. Router methods such as DoScan or DoProducts set it
 * and fire "transition-in", and the animation then calls AnimEvent_TransitionChange, which fires
 * that screen's trigger and clears _isTransitioning. Start waits for camera permission, then
 * Init_Scan waits for Vuforia, activates the predefined dataset and attaches a
 * TorraLiaTrackableEvent to each trackable. A found target moves the app to the scan-product
 * screen. Each frame, Update reads _currentTransition to toggle the video background, choose the
 * camera, and switch tracking on entering or leaving SCAN.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using Trigger.Service;
using static Trigger.Service.QuizService;
using Trigger.UI;
using Trigger.Native;
using Trigger.View;
using Vuforia;
using Trigger.Service.ExploreTheForceAudioService;
using ZallaNo;

namespace Trigger{
    
	/// <summary>
	/// Unity adds an EventSystem and a StandaloneInputModule to the object when this script is
	/// attached.
	/// </summary>
	[RequireComponent(typeof(UnityEngine.EventSystems.EventSystem))]
	[RequireComponent(typeof(UnityEngine.EventSystems.StandaloneInputModule))]
	public class ExploreTheForceApp : MonoBehaviour{

		#region ENUMS
		/// <summary>
		/// LOAD is the starting state and DoLoaded sets CTA; neither has a case in
		/// AnimEvent_TransitionChange, so they fire no screen trigger.
		/// </summary>
		private enum TransitionType{ INTRO, SCAN, PRODUCTS, PRODUCT_VIEW, SCAN_PRODUCT, QUIZ, PHOTO_CONFIRM, PHOTO_REVIEW, REVEAL_PANEL, EXCLUSIVE_PANEL, PRODUCT_TO_EXCLUSIVE, CTA, LOAD };
        #endregion

        #region UNITY INSPECTOR
        [SerializeField] private BackgroundPlaneBehaviour BackgroundPlane;

	    [SerializeField] private PhotoView PhotoView;

		[SerializeField] private PanelAlpha _panelAlpha;

	    [SerializeField] private QuizCarousel _carouselQuiz;

		[SerializeField] private RevealPanel _revealPanel;

		[SerializeField] private ProductsPanel _productPanel;

		[SerializeField] private ScanProductPanel _scanProductPanel;

		[SerializeField] private ExclusivePanel _exclusivePanel;

		/// <summary>
		/// Sits under _rightAnchor during the product slide animations and goes back under
		/// _screenCanvasTransform when the slide ends.
		/// </summary>
		[SerializeField] private Transform _productViewTransform;

		[SerializeField] private Transform _leftAnchor;

		[SerializeField] private Transform _rightAnchor;

		[SerializeField] private Transform _screenCanvasTransform;

		[SerializeField] private Text _toastText;

		/// <summary>
		/// Parent of every trackable after InitTargets; it is shown or hidden together with
		/// tracking in EnableTracking.
		/// </summary>
		[SerializeField] private Transform _targetGroup;
        
        /// <summary>
        /// Enabled only in SCAN, PHOTO_CONFIRM, CTA and LOAD, as computed in Update.
        /// </summary>
        [SerializeField] private MeshRenderer _videoBgMeshRenderer;

        /// <summary>
        /// Hidden once DoScan runs.
        /// </summary>
        [SerializeField] private GameObject _exitFeaturePanel;

        /// <summary>
        /// Switched to _pulseBtnAnim after TimeTillScanBtnPulse seconds in SCAN, and back to
        /// _normalBtnAnim when the app leaves SCAN.
        /// </summary>
        [SerializeField] private Animator _scanBtnAnimator;

        [SerializeField] private RuntimeAnimatorController _normalBtnAnim;

        [SerializeField] private RuntimeAnimatorController _pulseBtnAnim;

        #endregion

        #region Private Variables

        /// <summary>
        /// Set in Awake; every Animator-backed property below reads or writes it, so none of them
        /// work before Awake.
        /// </summary>
        private Animator _animator = null;

		/// <summary>
		/// Holds at most one pending move to the scan-product screen; it is restarted on each found
		/// target and stopped on a lost one.
		/// </summary>
		private Coroutine _quizCoroutine = null;

        private DateTime _appStartTime = DateTime.MinValue;

        /// <summary>
        /// Recomputed at the start of every Update; together with _prevAppInScan it detects the
        /// frame on which SCAN is entered or left.
        /// </summary>
        private bool _isAppInScan = false;       

		private bool _prevAppInScan = false;

		/// <summary>
		/// Set when the last quiz question is answered and cleared by DoScanProduct and
		/// ButtonEvent_ProductSide; the back button on PHOTO_CONFIRM reads it to return to the
		/// quiz.
		/// </summary>
		private bool _hasTakenQuiz = false;

        /// <summary>
        /// Blocks every guarded router method until AnimEvent_TransitionChange or
        /// AnimEvent_TransitionSlideComplete clears it.
        /// </summary>
        private bool _isTransitioning = false;

		/// <summary>
		/// Cleared after a handled back press and restored one second later by
		/// OnActivateBackButton.
		/// </summary>
		private bool _isBackButtonActive = true;

		/// <summary>
		/// Set by DoPhotoConfirmSkippedQuiz; it makes back from PHOTO_CONFIRM go to the
		/// scan-product screen, and DoReveal clears it.
		/// </summary>
		private bool _hasQuizBeenSkipped = false;

		private TransitionType _currentTransition = TransitionType.LOAD;

        /// <summary>
        /// Animator layer index whose current clip length sets how long Co_GoToQuiz waits after the
        /// reticle success animation starts.
        /// </summary>
        private const int ReticleAnimControllerLayer = 1;

        /// <summary>
        /// In seconds; Update adds Time.deltaTime to _scanBtnPulseTimer until it reaches this
        /// value.
        /// </summary>
        private const float TimeTillScanBtnPulse = 5f;

        private float _scanBtnPulseTimer = 0;
		#endregion

		#region PUBLIC PROPERTIES

        /// <summary>
        /// Updated at the start of each Update, so callers see the state as of the latest frame.
        /// </summary>
        public bool IsAppInScan { get { return _isAppInScan; } }

        #endregion

        #region PRIVATE PROPERTIES

        /// <summary>
        /// Animator bool parameters hold this UI state, so the animator graph and this code share
        /// the same flags; this one also blocks a second photo while one is being taken.
        /// </summary>
        private bool IsPhotoFlash{
			get { return _animator.GetBool("photo-flash"); }
			set{ _animator.SetBool("photo-flash", value); }
		}

        /// <summary>
        /// Starts from the persisted TriggerData flag in Awake; DoScan clears both.
        /// </summary>
        private bool IsFirstLaunch
        {
            get { return _animator.GetBool("IsFirstLaunch"); }
            set { _animator.SetBool("IsFirstLaunch", value); }
        }

        private bool IsDebugPanel{
			get{ return _animator.GetBool("debugPanel"); }
			set{ _animator.SetBool("debugPanel", value); }
		}
        private bool IsReview
        {
            get { return _animator.GetBool("IsReview"); }
            set { _animator.SetBool("IsReview", value); }
        }
        /// <summary>
        /// Write-only; the Animator reads this value but the code here never does.
        /// </summary>
        private bool IsAndroid{
		    set { _animator.SetBool("IsAndroid", value); }
		}

        private bool IsTablet
        {
            set { _animator.SetBool("IsTablet", value); }
        }

        private bool CanShare
        {
            get { return _animator.GetBool("CanShare"); }
            set { _animator.SetBool("CanShare", value); }
        }

        /// <summary>
        /// Turned on when tracking starts and when the scan panel fades in; turned off on a
        /// successful detection and when the panel fades out.
        /// </summary>
        private bool reticleOn
        {
            get { return _animator.GetBool("reticleOn");}
            set { _animator.SetBool("reticleOn", value); }
        }

        #endregion

        #region MONOBEHAVIOUR
        protected void Awake()
        {    
            // Must run before any of the Animator-backed properties are used.
            _animator = GetComponent<Animator>();

            IsAndroid = Application.platform == RuntimePlatform.Android;

            IsFirstLaunch = TriggerData.IsFirstTimeLaunched;
			
			// Height divided by width: a 1080x1920 portrait screen gives 1.78 (not a tablet), and
			// a 1536x2048 one gives 1.33 (tablet). A landscape screen gives less than 1, so it
			// also counts as a tablet.
			float aspectRatio = (float)Screen.height /(float)Screen.width;

			IsTablet = aspectRatio <= 1.4f;
			
			var customConfig = VuforiaAbstractConfiguration.Instance.Vuforia;
            customConfig.LicenseKey = @"YOUR_VUFORIA_LICENSE_KEY";

			// Init_Scan later waits on VuforiaManager.Instance.Initialized before using the
			// tracker.
			VuforiaRuntime.Instance.InitVuforia();

            _appStartTime = System.DateTime.Now;
        }

        //COROUTINE
        protected IEnumerator Start()
        {			
			// Polls every half second until the user answers the camera permission prompt.
			while (NativeCamera.GetAuthorizationStatus() == NativeCamera.AuthorizationStatus.NotDetermined)
			{
			    yield return new WaitForSeconds(0.5f);
			}
			
			/*=================== CHECK PERMISSON ===================*/
			var cameraStatus = NativeCamera.GetAuthorizationStatus();
			Debug.Log("ExploreTheForce.Start: camera authorization status: " + cameraStatus);
			
			// Both the camera authorization status and the Android camera permission check must
			// pass; if either fails, the feature shows an alert and exits.
			if (cameraStatus != NativeCamera.AuthorizationStatus.Authorized || !Trigger.Native.NativeShare.CheckHasPermission("android.permission.CAMERA"))
			{
				NativeCamera.ShowAlert("Camera access is required to use this feature. Please go to Settings to re-enable.");
                SceneLauncher.CyteraEvent("Error_CameraRestricted");
                yield return new WaitForSeconds(1.0f); //give user a little time to see the alert before shutting down
				
				// Shuts down only if a CyteraLoader is in the scene; otherwise it just logs.
				AnimEvent_ExitFeature();
				yield break;
			}
			/*=================== CHECK PERMISSON ===================*/

			EnableTracking(false);

			// Started as its own coroutine, so Start ends without waiting for Vuforia.
			StartCoroutine(Init_Scan());
			
			yield return null;
        }

        /// <summary>
        /// These are static or external events, so OnDisable removes each handler again; otherwise
        /// a disabled instance would still receive calls.
        /// </summary>
        private void OnEnable()
        {
            Product.OnDisplayViewPanel += DoProductView;
            Product.OnExclusivePanel += ButtonEvent_ProductSide;
            QuizPanel.OnFinalQuestionAnswered += OnQuizFinished;
            TorraLiaTrackableEvent.OnTrackingIsFound += OnTrackingFound;
            TorraLiaTrackableEvent.OnTrackingIsLost += OnTrackingLost;

            RevealPanel.OnSaveScreenShot += ButtonEvent_SavePhoto;
            _panelAlpha.OnAlphaFull += OnScanPanelAlphaFull;
            _panelAlpha.OnAlphaOut += OnScanPanelAlphaOut;
        }

		private void OnDisable(){
            Product.OnDisplayViewPanel -= DoProductView;
            Product.OnExclusivePanel -= ButtonEvent_ProductSide;
            QuizPanel.OnFinalQuestionAnswered -= OnQuizFinished;
            TorraLiaTrackableEvent.OnTrackingIsFound -= OnTrackingFound;
            TorraLiaTrackableEvent.OnTrackingIsLost -= OnTrackingLost;

            RevealPanel.OnSaveScreenShot -= ButtonEvent_SavePhoto;
			_panelAlpha.OnAlphaFull -= OnScanPanelAlphaFull;
            _panelAlpha.OnAlphaOut -= OnScanPanelAlphaOut;
        }

		/// <summary>
		/// Stopping and then starting tracking resets the tracker and the reticle each time the
		/// scan panel fades fully in.
		/// </summary>
		private void OnScanPanelAlphaFull(){
            EnableTracking(false);
            EnableTracking(true);
            reticleOn = true;
        }

        private void OnScanPanelAlphaOut(){
            reticleOn = false;
        }

        /// <summary>
        /// The reveal panel is initialized even if DoPhotoConfirm is ignored because a transition
        /// is running, and _hasTakenQuiz is set in either case.
        /// </summary>
        private void OnQuizFinished(){
			_revealPanel.Initialize();
            DoPhotoConfirm();
			_hasTakenQuiz = true;            
        }

        //ANIM EVENT
        public void AnimEvent_TransitionChange(){
			// Called from the animation after "transition-in"; DoPhotoReview and AnimEvent_ExitCTA
			// also call it directly to skip that step.
			Debug.Log("Transition To: " + _currentTransition);

			switch(_currentTransition){
				case TransitionType.INTRO:
					_animator.SetTrigger("DoIntro");
                    break;
				case TransitionType.SCAN:
					_animator.SetTrigger("DoScan");
                    break;
				case TransitionType.PRODUCTS:
					_animator.SetTrigger("DoProducts");
					// The product panel may still be under an anchor from a slide, so it goes back
					// under the screen canvas.
					_productPanel.transform.SetParent(_screenCanvasTransform ,false);
                    break;
				case TransitionType.PRODUCT_VIEW:
					_animator.SetTrigger("DoProductView");
					_productViewTransform.SetParent(_screenCanvasTransform ,false);
                    break;
				case TransitionType.SCAN_PRODUCT:
					_animator.SetTrigger("DoScanProduct");
                    break;
				case TransitionType.QUIZ:
					_animator.SetTrigger("DoQuiz");
                    break;
				case TransitionType.PHOTO_CONFIRM:
					_animator.SetTrigger("DoPhotoConfirm");
                    break;
				case TransitionType.PHOTO_REVIEW:
                    _animator.SetTrigger("DoPhotoReview");
                    break;
			    case TransitionType.REVEAL_PANEL:
			        _animator.SetTrigger("DoReveal");
			        break;
				case TransitionType.EXCLUSIVE_PANEL:
					_animator.SetTrigger("DoExclusive");
                    break;
				case TransitionType.PRODUCT_TO_EXCLUSIVE:
					_animator.SetTrigger("product-to-exclusive");
			        break;
			}
			
			// This is what ends a guarded transition; if the animation never calls this, every
			// guarded router method stays blocked.
			_isTransitioning = false;
		}

		//ANIM EVENT
		public void AnimEvent_TransitionSlideComplete(){
			// Ends the left/right slides started by DoProductsBackBtn and DoProductView by putting
			// both panels back on the canvas.
			_productPanel.transform.SetParent(_screenCanvasTransform ,false);
			_productViewTransform.SetParent(_screenCanvasTransform ,false);
			_isTransitioning = false;
		}


		/// <summary>
		/// Update calls this every frame in SCAN and PHOTO_CONFIRM, so the camera restarts only
		/// when the direction actually changes.
		/// </summary>
		private void UpdateCameraDirection(CameraDevice.CameraDirection direction)
		{
			if(CameraDevice.Instance.GetCameraDirection() != direction)
			{
				CameraDevice.Instance.Stop();
				CameraDevice.Instance.Init(direction);
				CameraDevice.Instance.Start();
                Service<CameraService>.I.SetContinuousAutoFocus();
            }
        }

		private IEnumerator Init_Scan(){
            // Animator flag that the UI can use to offer sharing only to users who are not
            // age-restricted.
            CanShare = !NativeWrapper.UserIsAgeRestricted();

            VuforiaBehaviour.Instance.enabled = true;

			// Waits frame by frame for the initialization started in Awake.
			while(!VuforiaManager.Instance.Initialized)
				yield return null;

			// A fixed 1.2 second delay before showing the CTA state and loading targets.
			yield return new WaitForSeconds(1.2f);
			DoLoaded();
            Service<CameraService>.I.SetContinuousAutoFocus();
			// Passes an empty name and leaves the choice of dataset to TrackerService.
			Service<TrackerService>.I.LoadPredefinedDataSet(string.Empty);
			Service<TrackerService>.I.ActivatePredefinedDataSet();
			InitTargets();
        }

		//TARGETS
		private void InitTargets(){
			// Turns each trackable's name into a ProductItem and tags the trackable with it.
			List<TrackableBehaviour> trackables = Service<TrackerService>.I.GetTrackableBehaviours();

			for(int i = 0 ; i < trackables.Count ; i++){
				
				// Keeps the first two underscore-separated parts. For example, "ab_cd_ef" becomes
				// "AB_CD_EF", forward is "AB_", back is "CD_EF" and then "CD", giving "AB_CD". A
				// name needs at least two underscores, or Substring throws.
				string targetName = trackables[i].TrackableName.ToUpper();

				string forward = targetName.Substring(0 , targetName.IndexOf('_') + 1);
				
				string back = targetName.Substring(targetName.IndexOf('_') + 1);
				
				back = back.Substring(0 , back.IndexOf('_')); 
				targetName = forward + back;

				// Enum.Parse throws if the result does not match a ProductItem name.
				ProductItem item = (ProductItem)System.Enum.Parse(typeof(ProductItem) ,targetName);
				ProductType type = ProductData.GetProductTypeFromItemType(item);
				
				TorraLiaTrackableEvent gmTrackableEvent = trackables[i].gameObject.AddComponent<TorraLiaTrackableEvent>();
				gmTrackableEvent.ProductType = type;
				gmTrackableEvent.ProductItem = item;
				
				// Grouped under _targetGroup so EnableTracking can show or hide all targets at
				// once.
				trackables[i].transform.SetParent(_targetGroup);
			}
		}

		/// <summary>
		/// Restarts the pending move so that only the latest found target leads to the scan-product
		/// screen.
		/// </summary>
		private void OnTrackingFound(ProductType type ,ProductItem item, string trackerName)
		{
			if(_quizCoroutine != null)
				StopCoroutine(_quizCoroutine);

			_quizCoroutine = StartCoroutine(Co_GoToQuiz(type, trackerName));
		}

		/// <summary>
		/// Cancels a pending move if the target is lost during the success animation; the reticle
		/// stays on only in SCAN.
		/// </summary>
		private void OnTrackingLost(){
			
			if(_quizCoroutine != null)
				StopCoroutine(_quizCoroutine);
            
            reticleNormal();
            reticleOn = _isAppInScan;
		}

		private IEnumerator Co_GoToQuiz(ProductType type, string trackerName){
            ((ExploreTheForceAudioService)Service<AudioService>.I).PlayArSuccess();

			reticleOn = false;
            // The one-frame yield below lets the Animator take this trigger before the clip on
            // ReticleAnimControllerLayer is read, so the wait matches the success clip.
            reticleSuccess();
            yield return null;
			yield return new WaitForSeconds(_animator.GetCurrentAnimatorClipInfo(ReticleAnimControllerLayer)[0].clip.length);
			// Builds a short label: "ab_cd_ef" gives "ab" plus "_ef", which is "ab_ef".
			// LastIndexOf keeps the underscore in the second part.
			string first = trackerName.Substring(0, trackerName.IndexOf('_'));
			string last = trackerName.Substring(trackerName.LastIndexOf('_'));
			SceneLauncher.CyteraEvent("Tracking_Found", first + last);
			_scanProductPanel.ProductType = type;
			DoScanProduct();
			// Tracking stops after the screen change, so no further target can trigger another
			// move.
			EnableTracking(false);

            reticleNormal();
        }

        public void AnimEvent_PlayDetect(){
			Service<AudioService>.I.PlayDetect();
		}

		// BUTTON EVENT
        public void ButtonEvent_ExitFeature()
        {
            _animator.SetTrigger("ExitFeature");
        }

		public void AnimEvent_ExitFeature(){			
           
            CyteraLoader cyteraLoader = FindObjectOfType<CyteraLoader>();

			if(cyteraLoader != null)
			{
                ((ExploreTheForceAudioService)Service<AudioService>.I).PlayBackToSWApp();
                        
				SceneLauncher.CyteraEvent("Button_Exit");

				// Deactivating this object runs OnDisable, which unsubscribes every handler before
				// the feature closes.
				gameObject.SetActive(false);
                SceneLauncher.HandleFeatureShutdown();
				CyteraLoader.Instance.CloseFeature();
                Native.NativeWrapper.QcarRendererEnd();
            }
            else
            {
                Debug.Log("AnimEvent_ExitFeature");
            }
		}
        
		public void AnimEvent_ExitCTA(){

			SceneLauncher.CyteraEvent("Intro_CTA");
			// Returning users skip the intro and go straight to SCAN without "transition-in" or
			// the _isTransitioning guard.
			if(IsFirstLaunch) 
				DoIntro();
			else
			{
				_currentTransition = TransitionType.SCAN;
                AnimEvent_TransitionChange();
			}
        }

        // BUTTON EVENT
        public void ButtonEvent_Back()
        {
            // Debounce: after a handled press, further presses are ignored for one second.
            if (!_isBackButtonActive)
            {
                return;
            }

            // The target screen depends on the current one; each branch calls a guarded router
            // method, which does nothing while a transition is running.
            if (_currentTransition == TransitionType.PRODUCTS || _currentTransition == TransitionType.SCAN_PRODUCT || _currentTransition == TransitionType.INTRO)
            {
                DoScan(); // go to ar scanner
            }
            else if (_currentTransition == TransitionType.PRODUCT_VIEW)
            {
                DoProductsBackBtn();
            }
            else if (_currentTransition == TransitionType.QUIZ)
            {
                // On the first quiz page, back leaves the quiz; on later pages it only moves the
                // carousel back one page.
                if ( _carouselQuiz.CurrentPage == 0)
                {
                    //go to product page
                    DoScanProduct();
                }
                else
                {
                    _carouselQuiz.ButtonEvent_Left();
                    SceneLauncher.CyteraEvent("Quiz_Back");
                }
			}
			else if(_currentTransition == TransitionType.PHOTO_CONFIRM)
			{
                // The skipped-quiz flag is checked first and then cleared, so the next back press
                // from PHOTO_CONFIRM uses _hasTakenQuiz.
                if (_hasQuizBeenSkipped)
                {
                    DoScanProduct();
                    _hasQuizBeenSkipped = false;
                }
                else if(_hasTakenQuiz)
                {
                    DoQuizPanel();
                }
                else
                {
                    DoScanProduct();
                }
            }
            else if(_currentTransition == TransitionType.PHOTO_REVIEW)
            {
                DoPhotoConfirm();
                SceneLauncher.CyteraEvent("Photo_Back");
            }
			else if(_currentTransition == TransitionType.EXCLUSIVE_PANEL)
			{
				DoReveal();
				SceneLauncher.CyteraEvent("Exclusive_Back");
			}
			else if(_currentTransition == TransitionType.PRODUCT_TO_EXCLUSIVE)
			{
                DoProducts();
			}
            else if (_currentTransition == TransitionType.REVEAL_PANEL)
            {
                DoPhotoConfirm();
            }

            else
			{
				// Unmatched states such as SCAN, CTA and LOAD only fire "DoBack"; the early return
				// skips the debounce and the click sound.
				_animator.SetTrigger("DoBack");
				return;
			}

    
            _isBackButtonActive = false;
            StartCoroutine(OnActivateBackButton());
            ((ExploreTheForceAudioService)Service<AudioService>.I).PlayClick();
		}
		
		public void ButtonEvent_TakePhoto(){

			// A photo already in progress keeps IsPhotoFlash true, so repeat taps are ignored.
			if(IsPhotoFlash) return;

			StartCoroutine(Coroutine_TakePhoto());
		}


		private IEnumerator Coroutine_TakePhoto(){
			IsPhotoFlash = true;

			bool isPhotoTaken = false;
			// The callback sets the flag, and the loop below checks it once per frame.
			Service<ExploreTheForcePictureService>.I.TakePhotoFromMain(() => {isPhotoTaken = true;});

			while(!isPhotoTaken)
				yield return null;

			yield return new WaitForSeconds(0.2f);

			
			// Ignored if a transition is still running, but IsPhotoFlash is cleared either way.
			DoPhotoReview();
			SceneLauncher.CyteraEvent("Photo_Take");
			IsPhotoFlash = false;
		}

		/// <summary>
		/// Chooses the texture in order: the media sprite, then the screenshot, then the live
		/// PhotoView texture.
		/// </summary>
		public void ButtonEvent_SavePhoto(){

            Texture2D photoTexture = null;

            if(Service<ExploreTheForcePictureService>.I.MediaSprieAsset != null)
            {
                photoTexture = Service<ExploreTheForcePictureService>.I.MediaSprieAsset.texture;
                
                SceneLauncher.CyteraEvent("Exclusive_Download");
            }
            else if(Service<ExploreTheForcePictureService>.I.MediaScreenShotAsset != null)
            {
                photoTexture = Service<ExploreTheForcePictureService>.I.MediaScreenShotAsset;
                
            }
            else
            {
                photoTexture = PhotoView.Texture;
            }

            // Both stored media assets are cleared after the save, whether it succeeded or not.
            NativeShare.SavePhoto(photoTexture, (bool success)  => {
				if(success) 
                {
                    DoToast(ToastType.Saved);
                    SceneLauncher.CyteraEvent("Result_Download");
                }
				else
				{
					// Only Restricted and Denied show the settings alert; other failures are
					// silent apart from the event call below.
					switch(NativeShare.GetAuthorizationStatus())
					{
					case NativeShare.AuthorizationStatus.Restricted:
					case NativeShare.AuthorizationStatus.Denied:
						NativeCamera.ShowAlert("Photo album access is required to save. Please go to Settings to re-enable.");
                        SceneLauncher.CyteraEvent("Error_PhotosRestricted");
                        break;
					}

                    if (Service<ExploreTheForcePictureService>.I.MediaSprieAsset != null)
                    {
                        SceneLauncher.CyteraEvent("Exclusive_DownloadError");
                    }
                }

                Service<ExploreTheForcePictureService>.I.MediaSprieAsset = null;
                Service<ExploreTheForcePictureService>.I.MediaScreenShotAsset = null;
            });
		}

        /// <summary>
        /// Runs shareHandler at most once, and only for a logged-in user; if the login request ends
        /// without a login, nothing happens.
        /// </summary>
        private void CheckUserIsLoggedIn(Action shareHandler)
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

		public void ButtonEvent_SharePhoto(){
            CheckUserIsLoggedIn(() =>
            {
                // The media sprite takes priority over the PhotoView texture; only the sprite is
                // cleared afterward.
                var photoTexture = PhotoView.Texture;
                if (Service<ExploreTheForcePictureService>.I.MediaSprieAsset != null)
                {
                    photoTexture = Service<ExploreTheForcePictureService>.I.MediaSprieAsset.texture;
                }
                NativeShare.SharePhoto(photoTexture, "From the Star Wars app");

                Service<ExploreTheForcePictureService>.I.MediaSprieAsset = null;
            });
        }

		public void ButtonEvent_DeletePhoto(){
			DoPhotoConfirm();
			SceneLauncher.CyteraEvent("Photo_Reject");
		}

		// BUTTON EVENT
		public void ButtonEvent_DoIntro(){
			DoIntro();
		}
		
		// BUTTON EVENT
		public void ButtonEvent_ToScan(){
			// Runs the whole scan setup again, including InitTargets.
			StartCoroutine(Init_Scan());
		}

        // BUTTON EVENT
        public void ToggleIsReview()
        {
            IsReview = !IsReview;
        }

		// UPDATE
		protected void Update(){

			// All per-frame behaviour below is derived from _currentTransition alone.
			_isAppInScan = _currentTransition == TransitionType.SCAN;
            bool isReviewPhoto = _currentTransition == TransitionType.PHOTO_CONFIRM;
            bool introCTA = _currentTransition == TransitionType.CTA || _currentTransition == TransitionType.LOAD;

            _videoBgMeshRenderer.enabled = _isAppInScan || isReviewPhoto || introCTA;

			// PHOTO REVIEW CAMERA PREW
			if(isReviewPhoto)
				UpdateCameraDirection(CameraDevice.CameraDirection.CAMERA_FRONT);
			else if(_isAppInScan)
				UpdateCameraDirection(CameraDevice.CameraDirection.CAMERA_BACK);

			// ENITY RO SCAN STATE CHENCK
			if(_isAppInScan && !_prevAppInScan)
				EnableTracking(true);
			else if(!_isAppInScan && _prevAppInScan)
				EnableTracking(false);

			// On Android, Unity reports the system back button as Escape.
			if(Input.GetKeyDown(KeyCode.Escape))
				ButtonEvent_Back();

            if (Input.GetKeyDown(KeyCode.T))
            {
                DoToast(ToastType.Copied);
            }

            // Keyboard shortcuts for debugging; P with D held clears all PlayerPrefs.
            if(Input.GetKeyDown(KeyCode.C))
                Service<LoaderService>.I.Cleanup();

			if(Input.GetKeyDown(KeyCode.P) && Input.GetKey(KeyCode.D))
				PlayerPrefs.DeleteAll();

			// Must run after the edge checks above, or entering and leaving SCAN would never be
			// detected.
			_prevAppInScan = _isAppInScan;

            // Opens the debug panel when three or more fingers touch down on the same frame;
            // touchCount > 2 makes indexes 0 to 2 valid.
            if (!IsDebugPanel && SceneLauncher.IsDebugMenuEnabled && Input.touchCount > 2)
            {
                var touches = Input.touches;
                if(touches[0].phase == TouchPhase.Began && touches[1].phase == TouchPhase.Began && touches[2].phase == TouchPhase.Began)
                {
                    ToggleDebug();
                }
            }

            // After 5 seconds in SCAN (for example, about 300 frames at 60 fps), the button
            // switches to the pulse controller once; leaving SCAN resets the timer and the button.
            if (_isAppInScan)
            {
                if (_scanBtnPulseTimer < TimeTillScanBtnPulse)
                {
                    _scanBtnPulseTimer += Time.deltaTime;
                    if (_scanBtnPulseTimer >= TimeTillScanBtnPulse)
                    {
                        _scanBtnAnimator.runtimeAnimatorController = _pulseBtnAnim;
                        _scanBtnAnimator.SetTrigger("pulse");
                    }
                }
            }
            else
            {
                _scanBtnAnimator.SetTrigger("no-pulse");
                _scanBtnAnimator.runtimeAnimatorController = _normalBtnAnim;
                _scanBtnPulseTimer = 0;
            }
		}

		/// <summary>
		/// Starting or stopping tracking also turns the reticle and every target under _targetGroup
		/// on or off, keeping them in sync with the tracker.
		/// </summary>
		private void EnableTracking(bool enable)
		{
            if (enable) { 
                Service<TrackerService>.I.StartTracking();
				Service<TrackerService>.I.ActivatePredefinedDataSet();
			} else {
                Service<TrackerService>.I.StopTracking();
				Service<TrackerService>.I.DeactivatePredefinedDataSet();
			}
			Service<TrackerService>.I.DoTrack = enable;        

			/* Synce reticle with target */
			reticleOn = enable;
			reticleNormal();
			_targetGroup.gameObject.SetActive(enable);
		}
        
        public void ToggleDebug(){
			IsDebugPanel = !IsDebugPanel;
        }
        #endregion

        #region ROUTER PANEL


        /// <summary>
        /// Router pattern: set the state, fire "transition-in", then block further routing until
        /// the animation calls AnimEvent_TransitionChange.
        /// </summary>
        public void DoIntro(){
			if(_isTransitioning) return;
			_currentTransition = TransitionType.INTRO;
			DoTransitionIn();
			_isTransitioning = true;
		}
		
		/// <summary>
		/// Not guarded; Init_Scan calls it once Vuforia is ready, and it moves LOAD to CTA.
		/// </summary>
		private void DoLoaded(){
			_currentTransition = TransitionType.CTA;
			_animator.SetTrigger("DoLoaded");
		}

		public void DoProducts(){
			if(_isTransitioning) return;			
			_currentTransition = TransitionType.PRODUCTS;
			DoTransitionIn();
            _productPanel.Initialize();
            SceneLauncher.CyteraEvent("Scan_ProductButton");
            _isTransitioning = true;
		}

		/// <summary>
		/// Slides from the product view back to the list; both panels stay under the anchors until
		/// AnimEvent_TransitionSlideComplete puts them back on the canvas.
		/// </summary>
		public void DoProductsBackBtn(){
			if(_isTransitioning) return;
			
			_currentTransition = TransitionType.PRODUCTS;
            _animator.SetTrigger("transition-from-left");
            _animator.SetTrigger("DoProductViewToProducts");
			
			_productPanel.transform.SetParent(_leftAnchor ,false);
			_productPanel.transform.localPosition = Vector3.zero;
            _productPanel.Initialize();
			
			_productViewTransform.SetParent(_rightAnchor ,false);
			_productViewTransform.localPosition = Vector3.zero;

			_isTransitioning = true;
		}

		/// <summary>
		/// The event reported depends on the screen being left; the first-launch flag is cleared
		/// both in storage and on the Animator.
		/// </summary>
		public void DoScan(){
			if(_isTransitioning) return;

            if (IsFirstLaunch)
            {
                SceneLauncher.CyteraEvent("Intro_BeginBtn");
            }
            else if(_currentTransition == TransitionType.PRODUCT_VIEW)
            {
                SceneLauncher.CyteraEvent("LargeProduct_ARScanner");
            }
			else if(_currentTransition == TransitionType.EXCLUSIVE_PANEL)
			{
				SceneLauncher.CyteraEvent("Exclusive_TakeQuiz");
			}
			
			TriggerData.IsFirstTimeLaunched = false;
            IsFirstLaunch = false;
            _currentTransition = TransitionType.SCAN;
			DoTransitionIn();
			_isTransitioning = true;
            _exitFeaturePanel.SetActive(false);
        }
		
		/// <summary>
		/// Called through Product.OnDisplayViewPanel; it is the reverse of DoProductsBackBtn, with
		/// the product view sliding in from the right.
		/// </summary>
		public void DoProductView()
		{
			if(_isTransitioning) return;

			_currentTransition = TransitionType.PRODUCT_VIEW;
            _animator.SetTrigger("transition-from-right");
            _animator.SetTrigger("DoProductToProductView");
			
			_productPanel.transform.SetParent(_leftAnchor ,false);
			_productPanel.transform.localPosition = Vector3.zero;
			
			_productViewTransform.SetParent(_rightAnchor ,false);
			_productViewTransform.localPosition = Vector3.zero;

			_isTransitioning = true;
		}

		/// <summary>
		/// Entering the scan-product screen resets _hasTakenQuiz, so back from PHOTO_CONFIRM
		/// returns here until the quiz is finished again.
		/// </summary>
		public void DoScanProduct(){
			if(_isTransitioning) return;
			_currentTransition = TransitionType.SCAN_PRODUCT;
			DoTransitionIn();

			_scanProductPanel.Initialize();
            _hasTakenQuiz = false;
            _isTransitioning = true;
		}

		public void DoQuizPanel(){
			if(_isTransitioning) return;
			_currentTransition = TransitionType.QUIZ;
			DoTransitionIn();
			SceneLauncher.CyteraEvent("Quiz_Start");
			_isTransitioning = true;
		}
        
        public void DoPhotoConfirm(){
			if(_isTransitioning) return;
			_currentTransition = TransitionType.PHOTO_CONFIRM;
			DoTransitionIn();
			_isTransitioning = true;
		}

        /// <summary>
        /// The reveal panel is built from the scanned product type instead of quiz answers, and the
        /// skip flag changes what back does on PHOTO_CONFIRM.
        /// </summary>
        public void DoPhotoConfirmSkippedQuiz()
        {
            if (_isTransitioning) return;
            _currentTransition = TransitionType.PHOTO_CONFIRM;
            DoTransitionIn();
            _revealPanel.InitializeBySkippedQuiz(_scanProductPanel.ProductType);
			SceneLauncher.CyteraEvent("Quiz_Skip");
			_hasQuizBeenSkipped = true;
			_isTransitioning = true;
		}

		/// <summary>
		/// Calls AnimEvent_TransitionChange directly, so there is no "transition-in" and
		/// _isTransitioning stays false.
		/// </summary>
		public void DoPhotoReview(){
			if(_isTransitioning) return;
			_currentTransition = TransitionType.PHOTO_REVIEW;
            AnimEvent_TransitionChange();
        }

		public void DoReveal(){
			if(_isTransitioning) return;
			_currentTransition = TransitionType.REVEAL_PANEL;
			DoTransitionIn();
            // Reveals the photo captured in PhotoView; clears the skip flag because the photo has
            // now been accepted.
            _revealPanel.InitializeTextures(PhotoView.Texture);
            SceneLauncher.CyteraEvent("Photo_Accept");
			_isTransitioning = true;
            _hasQuizBeenSkipped = false;
        }
		
		public void DoExclsuive(){
			if(_isTransitioning) return;
			_currentTransition = TransitionType.EXCLUSIVE_PANEL;
			DoTransitionIn();
			// Uses the product type stored on _scanProductPanel by Co_GoToQuiz or
			// ButtonEvent_ProductSide.
			_exclusivePanel.Initialize(_scanProductPanel.ProductType);
            SceneLauncher.CyteraEvent("Result_Accept");
            _isTransitioning = true;
		}

		private IEnumerator OnActivateBackButton()
		{
			// Sets the one-second back-button debounce.
			yield return new WaitForSeconds(1);
			_isBackButtonActive = true;
		}
		#endregion

		public void DoToast(ToastType toastType){			
				// Shows the enum name in capitals; for example, ToastType.Saved displays as
				// "SAVED".
				_toastText.text = toastType.ToString().ToUpper();
				_animator.SetTrigger("DoToast");
		}

		
		/// <summary>
		/// Called through Product.OnExclusivePanel; it stores the product type so DoExclsuive and
		/// DoPhotoConfirmSkippedQuiz later use the same product.
		/// </summary>
		public void ButtonEvent_ProductSide(ProductType type, Side side){
			if(_isTransitioning) return;

			_currentTransition = TransitionType.PRODUCT_TO_EXCLUSIVE;
			DoTransitionIn();
			_scanProductPanel.ProductType = type;
			_exclusivePanel.Initialize(type, side);
			_hasTakenQuiz = false;
			_isTransitioning = true;
			
		}

        private void OnApplicationFocus(bool focus) {
            if (focus)
                StartCoroutine(Co_ReFocusApp());
        }

        /// <summary>
        /// Waits one frame after the app regains focus before setting continuous autofocus again.
        /// </summary>
        private IEnumerator Co_ReFocusApp() {
            yield return null;
            Service<CameraService>.I.SetContinuousAutoFocus();
        }

        private void DoShare(){
			_animator.SetTrigger("DoShare");
        }

        private void DoTransitionIn()
        {
			_animator.SetTrigger("transition-in");
        }

        private void reticleSuccess()
        {
            _animator.SetTrigger("reticle_success");
        }

        private void reticleNormal(){
			_animator.SetTrigger("reticle_normal");
        }

    }

}
