/*
 * Runs the app's flow around the Animator. Awake starts Vuforia, and Start waits for it, loads and
 * activates the data set, hooks a found event on each trackable, then fires DoLoaded.
 * DalradexAppStateBehaviour calls OnStateEnter and OnStateExit, which switch each state's parts on
 * and off. _state records the current state and gates both Update and target handling. While in
 * AR, Update feeds the battle and explosions the time since AR was entered, then fires DoEnd once
 * the sequence is finished.
 */
using System.Collections;
using Trigger.Service;
using UnityEngine;
using Vuforia;
using ZallaNo;

namespace Trigger.Dalradex
{
    /// <summary>
    /// The Dalradex app. Its Animator's "dalradex" layer runs load, scan, ar and end, moved on by
    /// the triggers DoLoaded (tracking ready), DoAR (the target found) and DoEnd (the battle
    /// over); DalradexAppStateBehaviour reports each state here, which starts and stops that
    /// state's parts: the instructions in load, tracking in scan, and in ar the hotspots with
    /// their prompt, the battle, its explosions and its sound.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class DalradexApp : MonoBehaviour
    {
        public Transform LaserContainer;
        public GameObject Instructions;
        public DalradexHotspotController Hotspots;
        public DalradexHotspotPromptController HotspotPrompt;
        public DalradexBattleSequence BattleSequence;
        public DalradexExplosionController Explosions;

        /// <summary>
        /// Cached in Awake; IsFirstLaunch reads and writes through it, so it must be set first.
        /// </summary>
        private Animator _animator;
        /// <summary>
        /// The last state reported by OnStateEnter, or Transition once Update has fired DoEnd.
        /// </summary>
        private DalradexAppState _state;
        /// <summary>
        /// Time.time when AR was entered. For example, entered at 12.0 s, a frame at 15.5 s gives a
        /// battle time of 3.5.
        /// </summary>
        private float _battleStartTime;

        /// <summary>
        /// Backed by the Animator bool of the same name rather than a field.
        /// </summary>
        public bool IsFirstLaunch
        {
            get { return _animator.GetBool("IsFirstLaunch"); }
            private set { _animator.SetBool("IsFirstLaunch", value); }
        }

        protected void Awake()
        {
            _animator = GetComponent<Animator>();

            // The stored flag is copied in once here; clearing it in End does not change this
            // Animator bool.
            IsFirstLaunch = TriggerData.IsFirstTimeLaunched;

            var customConfig = VuforiaAbstractConfiguration.Instance.Vuforia;
            // The license key must be on the configuration before InitVuforia is called.
            customConfig.LicenseKey = Config.VuforiaAppLicenseKey;

            VuforiaRuntime.Instance.InitVuforia();
        }

        /// <summary>
        /// The data set can be loaded only once Vuforia has initialised; until then the app stays
        /// in load.
        /// </summary>
        protected IEnumerator Start()
        {
            // Yields a frame at a time; nothing below runs until Vuforia reports it has
            // initialised.
            while (!VuforiaManager.Instance.Initialized)
                yield return null;

            Service<CameraService>.I.SetContinuousAutoFocus();
            Service<TrackerService>.I.LoadPredefinedDataSet(Config.Dalradex_DataSetName);
            Service<TrackerService>.I.ActivatePredefinedDataSet();

            foreach (var trackable in Service<TrackerService>.I.GetTrackableBehaviours())
            {
                // Captured per trackable, so each found event reports its own target's name.
                var targetName = trackable.TrackableName;
                trackable.gameObject.AddComponent<ARTarget>().TrackingFound += () => OnTargetFound(targetName);
            }

            // Fired only after the data set is active and every target is hooked, so scan never
            // starts without targets.
            _animator.SetTrigger("DoLoaded");
        }

        protected void Update()
        {
            if (_state != DalradexAppState.AR)
                return;

            // Measured from entering AR, so the sequence and the explosions share one clock that
            // starts at zero.
            var battleTime = Time.time - _battleStartTime;
            BattleSequence.UpdateBattleSequence(battleTime);
            Explosions.UpdateExperienceTime(battleTime);
            if (BattleSequence.IsSequenceFinished())
            {
                // Leaving AR here stops Update from advancing the battle and firing DoEnd again on
                // the frames while the Animator moves to end.
                _state = DalradexAppState.Transition;
                _animator.SetTrigger("DoEnd");
            }
        }

        public void OnStateEnter(DalradexAppState state)
        {
            // Recorded before the parts start, so Update and OnTargetFound see the new state at
            // once; states with no case change nothing else.
            _state = state;
            switch (state)
            {
                case DalradexAppState.Load:
                    Instructions.SetActive(true);
                    Hotspots.gameObject.SetActive(false);
                    HotspotPrompt.gameObject.SetActive(false);
                    break;
                case DalradexAppState.Scan:
                    EnableTracking(true);
                    break;
                case DalradexAppState.AR:
                    Service<DalradexAudioService>.I.PlaySFX(SFXType.Dalradex_Evt_ArReveal);
                    Service<DalradexAudioService>.I.PlayLoop(LoopingSFXType.Dalradex_AR_Battle);
                    Hotspots.gameObject.SetActive(true);
                    HotspotPrompt.gameObject.SetActive(true);
                    // Reset comes before the start time is taken, so the first Update shows the
                    // sequence at time near zero.
                    BattleSequence.Reset();
                    _battleStartTime = Time.time;
                    Explosions.StartExplosions(false);
                    break;
                case DalradexAppState.End:
                    Service<DalradexAudioService>.I.PlaySFX(SFXType.Dalradex_Evt_EndCard);
                    // Only the stored flag is cleared; the next launch reads it in Awake.
                    TriggerData.IsFirstTimeLaunched = false;
                    break;
            }
        }

        public void OnStateExit(DalradexAppState state)
        {
            // Undoes what OnStateEnter switched on for the same state; End has nothing to undo.
            switch (state)
            {
                case DalradexAppState.Load:
                    Instructions.SetActive(false);
                    break;
                case DalradexAppState.Scan:
                    EnableTracking(false);
                    break;
                case DalradexAppState.AR:
                    Service<DalradexAudioService>.I.StopLoop(LoopingSFXType.Dalradex_AR_Battle);
                    Explosions.StopExplosions();
                    Hotspots.gameObject.SetActive(false);
                    HotspotPrompt.gameObject.SetActive(false);
                    break;
            }
        }

        public void ButtonEvent_TakePhoto()
        {
            Service<DalradexScreenshotService>.I.TakePhoto(success =>
            {
                Debug.Log("DalradexApp: photo saved: " + success);
                // The success flag chooses which event name is sent.
                SceneLauncher.CyteraEventGeneric(success ? "Photo_Take" : "Error_PhotosRestricted");
            });
        }

        public void ButtonEvent_ExitFeature()
        {
            // Without a CyteraLoader in the scene the button only logs.
            if (FindObjectOfType<CyteraLoader>() != null)
            {
                SceneLauncher.CyteraEventGeneric("Button_Exit");
                gameObject.SetActive(false);
                SceneLauncher.HandleFeatureShutdown();
                CyteraLoader.Instance.CloseFeature();
            }
            else
            {
                Debug.Log("ButtonEvent_ExitFeature");
            }
        }

        private void OnTargetFound(string targetName)
        {
            // Found events outside scan are ignored, so a target regained during AR does not fire
            // DoAR again.
            if (_state != DalradexAppState.Scan)
                return;

            SceneLauncher.CyteraEventGeneric("Tracking_Found", "target", targetName);
            _animator.SetTrigger("DoAR");
        }

        private void EnableTracking(bool enable)
        {
            if (enable)
                Service<TrackerService>.I.StartTracking();
            else
                Service<TrackerService>.I.StopTracking();
            // DoTrack follows the same flag after tracking is started or stopped.
            Service<TrackerService>.I.DoTrack = enable;
        }
    }
}
