// Stand-in for the AR tracking SDK's runtime (Vuforia): initialisation with its licence check,
// VuforiaRuntime, VuforiaManager, VuforiaARController and VuforiaUnity. The licence check stays in
// force: InitVuforia refuses every key with the licence init error and never initialises. Only a
// test's own call (InitForTests) puts the SDK behind the check; tracking then works from the
// targets of the loaded data sets, and SetTargetInView says which target the camera sees.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public static class VuforiaUnity
    {
        public enum InitError
        {
            INIT_SUCCESS,
            INIT_ERROR,
            INIT_DEVICE_NOT_SUPPORTED,
            INIT_NO_CAMERA_ACCESS,
            INIT_LICENSE_ERROR_MISSING_KEY,
            INIT_LICENSE_ERROR_INVALID_KEY,
            INIT_LICENSE_ERROR_NO_NETWORK_PERMANENT,
            INIT_LICENSE_ERROR_NO_NETWORK_TRANSIENT,
            INIT_LICENSE_ERROR_CANCELED_KEY,
            INIT_LICENSE_ERROR_PRODUCT_TYPE_MISMATCH,
            INIT_EXTERNAL_DEVICE_NOT_DETECTED
        }

        public enum StorageType
        {
            STORAGE_APP,
            STORAGE_APPRESOURCE,
            STORAGE_ABSOLUTE
        }

        public static void SetStandardInitializationParameters()
        {
        }
    }

    /// <summary>
    /// The SDK's state for one engine world; Reset drops it with the world.
    /// </summary>
    internal static class VuforiaState
    {
        public static bool InitStarted;
        public static bool Initialized;
        public static VuforiaUnity.InitError? InitError;
        public static readonly List<Action<VuforiaUnity.InitError>> ErrorCallbacks = new List<Action<VuforiaUnity.InitError>>();
        public static readonly List<Action> StartedCallbacks = new List<Action>();
        public static readonly List<TrackableBehaviour> Behaviours = new List<TrackableBehaviour>();
        public static ObjectTracker Tracker;
        public static CameraDevice Camera;

        static VuforiaState()
        {
            Engine.WorldReset += Reset;
        }

        public static void Reset()
        {
            InitStarted = false;
            Initialized = false;
            InitError = null;
            ErrorCallbacks.Clear();
            StartedCallbacks.Clear();
            Behaviours.Clear();
            Tracker = null;
            Camera = null;
            VuforiaAbstractConfiguration.instance = null;
        }
    }

    public class VuforiaRuntime
    {
        private static readonly VuforiaRuntime instance = new VuforiaRuntime();

        public static VuforiaRuntime Instance { get { return instance; } }

        public bool HasInitialized { get { return VuforiaState.Initialized; } }

        public void InitPlatform(IUnityPlayer unityPlayer)
        {
        }

        /// <summary>
        /// Checks the licence key: every key is refused (an empty one as missing), and the
        /// registered error callbacks get the licence error. A second call does nothing.
        /// </summary>
        public void InitVuforia()
        {
            if (VuforiaState.InitStarted || VuforiaState.Initialized) return;

            VuforiaState.InitStarted = true;
            string key = VuforiaAbstractConfiguration.Instance.Vuforia.LicenseKey;
            VuforiaState.InitError = string.IsNullOrEmpty(key)
                ? VuforiaUnity.InitError.INIT_LICENSE_ERROR_MISSING_KEY
                : VuforiaUnity.InitError.INIT_LICENSE_ERROR_INVALID_KEY;

            foreach (Action<VuforiaUnity.InitError> callback in VuforiaState.ErrorCallbacks.ToArray())
            {
                callback(VuforiaState.InitError.Value);
            }
        }

        /// <summary>
        /// A callback registered after the initialisation failed gets that error at once.
        /// </summary>
        public void RegisterVuforiaInitErrorCallback(Action<VuforiaUnity.InitError> callback)
        {
            VuforiaState.ErrorCallbacks.Add(callback);
            if (VuforiaState.InitError.HasValue)
            {
                callback(VuforiaState.InitError.Value);
            }
        }

        /// <summary>
        /// Stand-in only, for a test's own call: puts the SDK behind the licence check
        /// (initialised, camera running, started callbacks run).
        /// </summary>
        public static void InitForTests()
        {
            VuforiaState.InitStarted = true;
            VuforiaState.Initialized = true;
            VuforiaState.InitError = null;
            CameraDevice.Instance.Start();
            foreach (Action callback in VuforiaState.StartedCallbacks.ToArray())
            {
                callback();
            }
        }
    }

    public class VuforiaManager
    {
        private static readonly VuforiaManager instance = new VuforiaManager();

        public static VuforiaManager Instance { get { return instance; } }

        public bool Initialized { get { return VuforiaState.Initialized; } }

        /// <summary>
        /// Stand-in only, for a test's own call: the camera sees (or stops seeing) the target of
        /// that name. A target that the running tracker tracks (its data set active, its behaviour
        /// enabled) goes to DETECTED and then TRACKED; one that leaves the view goes to NO_POSE.
        /// Each change calls the behaviour's handlers.
        /// </summary>
        public static void SetTargetInView(string trackableName, bool inView)
        {
            foreach (TrackableBehaviour behaviour in TrackerManager.Instance.GetStateManager().GetTrackableBehaviours())
            {
                if (behaviour.TrackableName != trackableName) continue;

                if (inView && VuforiaState.Initialized && VuforiaState.Tracker != null && VuforiaState.Tracker.IsTracking(behaviour))
                {
                    behaviour.ChangeStatus(TrackableBehaviour.Status.DETECTED);
                    behaviour.ChangeStatus(TrackableBehaviour.Status.TRACKED);
                }
                else if (!inView && behaviour.CurrentStatus != TrackableBehaviour.Status.NO_POSE)
                {
                    behaviour.ChangeStatus(TrackableBehaviour.Status.NO_POSE);
                }
            }
        }
    }

    public class VuforiaARController
    {
        private static readonly VuforiaARController instance = new VuforiaARController();

        public static VuforiaARController Instance { get { return instance; } }

        /// <summary>
        /// Called once the SDK has started; at once when it already has.
        /// </summary>
        public void RegisterVuforiaStartedCallback(Action callback)
        {
            VuforiaState.StartedCallbacks.Add(callback);
            if (VuforiaState.Initialized)
            {
                callback();
            }
        }
    }
}
