/*
 * Switches Vuforia between a speckles dataset and a characters dataset, and loads the character
 * shown for a scan. After Vuforia starts, OnInitializeUpdatedTrackers waits for the image targets.
 * It reads each target's character name, size and speckles flag from the object name, adds
 * tracking components, and then activates the speckles dataset. When a speckles target is found
 * while no character is tracked, TrackingFound switches to the characters dataset. Losing that
 * character starts a 1.5 second countdown in Update, which switches back to speckles unless a
 * character is found again first. GetScanCharacterByName loads character prefabs asynchronously
 * and drops any result that a newer request or a stopped tracker has made stale.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Vuforia;

namespace Trigger.Service
{
    // Handles service initializations regarding Vuforia dataset management
    public class DataSetService : Service<DataSetService>
    {
        private string JARPath
        {
            get { return Application.streamingAssetsPath; }
        }

        /// <summary>
        /// Empty means no character is being followed. It is set when a speckles target or a
        /// character target is found, and cleared when the tracked character is lost or the
        /// countdown expires.
        /// </summary>
        public string lastCharacterTracked;
        [SerializeField]
        private List<string> scanCharacters;

        [SerializeField]
        TargetTrackedPanel _targetTrackedPanel;

        [SerializeField]
        CollectibleSection _availableSection;

        [SerializeField]
        CollectibleSection _unlockedSection;

        [SerializeField]
        MulitpleGridLayout _multiGridLayout;

        [SerializeField]
        Transform _parentTransform;

        /// <summary>
        /// Seconds left before returning to the speckles dataset; Update only counts down while
        /// this is above 0.
        /// </summary>
        public float timeSinceTrackedSpeckles = 0;

        private ObjectTracker Tracker
        {
            // The tracker is fetched lazily on first use, and every tracker method here returns
            // early when it is still null.
            get { if (_tracker == null) _tracker = TrackerManager.Instance.GetTracker<ObjectTracker>(); return _tracker; }
            set { _tracker = value; }
        }

        ObjectTracker _tracker;
        ImageTargetBehaviour[] _imageTargets;

        string path = "";
        /// <summary>
        /// Name of the latest scan request, used to discard async loads that finish after a newer
        /// request.
        /// </summary>
        string _lastScannedCharacter = "";

        private const string CharactersDataSetName = "fenlalor_rennezo_solvibex_characters";
        private const string SpecklesDataSetName = "fenlalor_rennezo_solvibex_speckles";

        protected override void InitService()
        {
            path = JARPath + "/Vuforia/";
            // Defers tracker setup until Vuforia has started and the tracker can be fetched.
            VuforiaARController.Instance.RegisterVuforiaStartedCallback(RunFirst);
        }

        void RunFirst()
        {
            if (Tracker == null)
            {
                Debug.Log("no tracker!");
                return;
            }

            StartCoroutine(OnInitializeUpdatedTrackers());
        }

        public void TrackingLost(string trackableCharacterName, bool isSpeckles)
        {
            // Only losing the character currently being followed starts the countdown; losing a
            // speckles target is ignored.
            if (!isSpeckles && trackableCharacterName == lastCharacterTracked)
            {
                timeSinceTrackedSpeckles = 1.5f;
                lastCharacterTracked = "";
            }
        }

        public void TrackingFound(string trackableCharacterName, bool isSpeckles)
        {
            // A speckles target only triggers the switch while no character is followed, so the
            // switch happens once per character session.
            if (isSpeckles && string.IsNullOrEmpty(lastCharacterTracked))
            {
                lastCharacterTracked = trackableCharacterName;
                StartSingleDataSet(CharactersDataSetName);
                return;
            }

            if (!isSpeckles)
            {
                // Finding a character cancels any running countdown, so brief losses under 1.5
                // seconds keep the characters dataset active.
                timeSinceTrackedSpeckles = 0;
                lastCharacterTracked = trackableCharacterName;
            }
        }

        /// <summary>
        /// Predefined Dataset that have targets grouped together (Characters, speckles or multitarget) need to be tracked separately
        /// as the tracker can get confused because the target images are so similar. This activates one datset.
        /// </summary>
        /// <param name="dataSetName"></param>
        public void StartSingleDataSet(string dataSetName)
        {
            if (Tracker == null)
                return;

            // The tracker is stopped while datasets are swapped and started again afterwards.
            StopTracking();

            Service<TrackerService>.I.DeactivatePredefinedDataSet();

            Service<TrackerService>.I.ActivatePredefinedDataSetByName(dataSetName);

            LogTrackerDatasets();

            StartTracking();
        }

        IEnumerator OnInitializeUpdatedTrackers()
        {
            while (true)
            {
                // Polls once per frame until at least one image target exists in the scene.
                _imageTargets = FindObjectsOfType<ImageTargetBehaviour>();

                if (_imageTargets != null && _imageTargets.Length > 0)
                    break;

                yield return null;
            }

            string targetObjectName = string.Empty, targetHeightText = string.Empty, targetSize = string.Empty;
            string[] targetSizes = null;
            bool isSpeclesTarget = false;
            float targetWidth = 0, scale = 0, targetHeight = 0;

            // Configure image targets based on their data set metadata
            for (int i = 0; i < _imageTargets.Length; i++)
            {
                targetObjectName = _imageTargets[i].name;

                // Get the character target name and speckless flag based on the ImageTargetBehaviour's name
                string tName = targetObjectName.Substring(targetObjectName.IndexOf('_') + 1);
                tName = tName.Substring(0, tName.IndexOf('_')).ToUpper();
                isSpeclesTarget = targetObjectName.ToUpper().Contains("SPECKLES");

                // Search for the target size based on the ImageTargetBehaviour's name
                targetSize = targetObjectName.Substring(0, targetObjectName.LastIndexOf('_'));
                targetSize = targetSize.Substring(targetSize.LastIndexOf('_') + 1);

                // The width part uses '-' as its decimal point and is converted below; the scale
                // part is parsed without that replacement.
                targetSizes = targetSize.Split('x');

                targetHeightText = targetObjectName.Substring(targetObjectName.LastIndexOf('_') + 1);
                targetHeightText = targetHeightText.Replace('-', '.');

                // float.Parse uses the invariant culture and throws on a badly formed name, which
                // stops this setup coroutine.
                targetWidth = float.Parse(targetSizes[0].Replace('-', '.'), CultureInfo.InvariantCulture);
                scale = float.Parse(targetSizes[1], CultureInfo.InvariantCulture);
                targetHeight = float.Parse(targetHeightText, CultureInfo.InvariantCulture);
                // Every target gets this component, which carries the speckles flag and the poster
                // name used elsewhere.
                TrackableSpeckles speckle = _imageTargets[i].gameObject.AddComponent<TrackableSpeckles>();
                speckle.isSpeclesTarget = isSpeclesTarget;
                speckle.characterName = CollectibleData.GetTargetPosterNameByDataSetTargetName(tName);
                // Rotating -90 degrees around X lays the target flat.
                speckle.transform.rotation = Quaternion.Euler(-90, 0, 0);
                // Places the target at the poster height stored for this character, plus half of
                // its own Y scale.
                speckle.transform.position = new Vector3(0, CollectibleData.GetTargetHeight(speckle.characterName) + speckle.transform.localScale.y * 0.5f, 0);

                // Only character targets get the unlockables handler and extended tracking.
                if (!isSpeclesTarget)
                {
                    // Handles what Unlockables are registered to each poster.
                    CharacterTrackableEventHandler handler = _imageTargets[i].gameObject.AddComponent<CharacterTrackableEventHandler>();
                    handler.TargetPanel = _targetTrackedPanel;
                    handler.PosterName = speckle.characterName;
                    handler.AddCharacters(CollectibleData.GetUnlockablesByPosterName(handler.PosterName));
                    ((ImageTarget)_imageTargets[i].Trackable).StartExtendedTracking();
                }
            }

            // Setup ends by tracking speckles only, which is the starting state of the speckles
            // and characters cycle.
            StartSingleDataSet(SpecklesDataSetName);
        }

        void Update()
        {
            // Example: a lost character sets 1.5, each frame subtracts its deltaTime, and the
            // first frame that takes the value below 0 clears the character and reactivates
            // speckles.
            if (timeSinceTrackedSpeckles > 0)
            {
                timeSinceTrackedSpeckles -= Time.deltaTime;
                if (timeSinceTrackedSpeckles < 0)
                {
                    timeSinceTrackedSpeckles = 0;
                    lastCharacterTracked = "";
                    StartSingleDataSet(SpecklesDataSetName);
                }
            }
        }

        /// <summary>
        /// Activates a Vuforia DataSet. 
        /// </summary>
        /// <param name="dataSet"></param>
        public void ActivateDataSets(DataSet dataSet)
        {
            if (Tracker == null)
                return;

            if (dataSet != null)
            {
                // Make sure only to activate non-active
                if (!Tracker.GetActiveDataSets().Contains(dataSet))
                {
                    Debug.Log("activating dataset: " + Tracker.ActivateDataSet(dataSet));
                }
                else
                {
                    Debug.Log(dataSet.Path + " already activated");
                }
            }
            else
            {
                Debug.Log("couldn't load dataset to activate it");
            }
        }

        /// <summary>
        /// Just a debugging function
        /// </summary>
        public void LogTrackerDatasets()
        {
            if (Tracker == null)
                return;
            
            Debug.Log("Tracker active dataset set count: " + Tracker.GetActiveDataSets().Count());

            foreach (DataSet dataSet in Tracker.GetActiveDataSets())
            {
                LogDatasetTrackables(dataSet);
            }
        }

        /// <summary>
        /// Just a debugging function
        /// </summary>
        public void LogDatasetTrackables(DataSet dataSet)
        {
            string names = string.Empty;
            foreach (Trackable trackable in dataSet.GetTrackables())
            {
                // Builds a single space-separated string so all trackable names appear in one log
                // entry.
                names += (trackable.Name + " ");
            }

            Debug.Log("trackableNames: " + names);
        }

        /// <summary>
        /// Just simply deactivates datasets 
        /// </summary>
        /// <param name="dataSetName"></param>
        public void DeactivateAllDataSets(string dataSetName)
        {
            if (Tracker == null)
                return;

            // Copies the active datasets into a list first, so deactivating them does not change
            // the collection being looped over. The name argument only appears in the log.
            List<DataSet> dataSets = Tracker.GetActiveDataSets().ToList();

            for (int i = 0; i < dataSets.Count(); i++)
            {
                DataSet dataSet = dataSets[i];

                if (Tracker.DeactivateDataSet(dataSet))
                {
                    Debug.Log("all datasets deactivated because of " + dataSetName);
                }
                else
                {
                    Debug.Log(" already deactivated");
                }
            }
        }

        private void StartTracking()
        {
            if (Tracker == null)
                return;

            // Start is only called when the tracker is not already running.
            if (!Tracker.IsActive)
            {
                if (Tracker.Start())
                {
                    Debug.Log("TrackerService tracking started");
                }
                else
                {
                    Debug.LogError("ImageTracker.Start failed");
                }
            }
        }

        /// <summary>
        /// Finaglery way to reset tracker after removing the actively tracked target. 
        /// This should not be modified.
        /// </summary>
        public IEnumerator ResetTracker()
        {
            if (Tracker == null)
                yield break;

            if (Tracker.IsActive)
                Tracker.Stop();

            // Triggers an autofocus while the tracker stops, then waits frame by frame until it is
            // inactive before switching back to continuous focus and restarting.
            CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO);

            while (Tracker.IsActive)
                yield return null;

            CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
            Tracker.Start();
        }

        private void StopTracking()
        {
            if (Tracker == null)
                return;

            if (Tracker.IsActive)
            {
                Tracker.Stop();
                Debug.Log("TrackerService tracking stopped");
            }
        }

        /// <summary>
        /// Uses the loader service to pull the scan character from asset bundle. Once loaded, instantiates it under the
        /// parent transform and hands its ScanCharacter to the callback.
        /// </summary>
        public void GetScanCharacterByName(string characterName, System.Action<ScanCharacter> onComplete)
        {
            // For example, "Red Fox" becomes "red_fox", which is both the bundle path part and the
            // later name check.
            characterName = characterName.Replace(" ", "_").ToLower();

            Debug.Log("Scan Character: " + characterName);
            _lastScannedCharacter = characterName;

            const string bundle = "solvibex_assets"; 

            // The callback runs when the async load finishes, by which time another request or a
            // tracker stop may have happened.
            Service<LoaderService>.I.LoadFromBundleAsync<GameObject>("characters/" + characterName + ".prefab", bundle, (GameObject character) =>
            {
                if (character == null)
                {
                    Debug.LogError("Unable to find character: " + characterName);
                    return;
                }

                // Cancel loading request if this load has expired
                if (_lastScannedCharacter != character.name || Tracker.IsActive == false)
                    return;

                // Clears characters left from earlier scans before adding the new one.
                TriggerData.DeleteLingeringCharacters(true, false);

                GameObject go = Instantiate(character);
                // Passing false keeps the prefab's local transform under the parent.
                go.transform.SetParent(_parentTransform, false);

                ScanCharacter sc = go.GetComponentInChildren<ScanCharacter>();

                if (sc == null)
                {
                    // The instance is removed when it has no ScanCharacter, and onComplete is not
                    // called. It is also not called for missing or stale loads.
                    Destroy(go);
                    Debug.LogError("Unable to find ScanCharacter script on character prefab loaded!");
                }
                else
                {
                    // Renames the ScanCharacter object from the prefab's name to the normalized
                    // character name.
                    sc.gameObject.name = characterName;
                    sc.TargetTrackedPanel = _targetTrackedPanel;
                    sc.AvailableSection = _availableSection;
                    sc.UnlockedSection = _unlockedSection;
                    sc.MultiGridLayout = _multiGridLayout;
                    // Callback to provide instantiate character of loaded prefab
                    onComplete(sc);
                }
            });
        }

    }
}
