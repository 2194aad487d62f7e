// Stand-in for the AR tracking SDK's trackers (Vuforia): TrackerManager, the object tracker with
// its data sets, and the state manager listing the trackable behaviours. There is a tracker only
// once the SDK is initialised (behind the licence check).
using System.Collections.Generic;
using System.Linq;

namespace Vuforia
{
    public class TrackerManager
    {
        private static readonly TrackerManager instance = new TrackerManager();

        public static TrackerManager Instance { get { return instance; } }

        /// <summary>
        /// Null until the SDK is initialised.
        /// </summary>
        public T GetTracker<T>() where T : Tracker
        {
            if (!VuforiaState.Initialized) return null;

            if (VuforiaState.Tracker == null)
            {
                VuforiaState.Tracker = new ObjectTracker();
            }
            return VuforiaState.Tracker as T;
        }

        public StateManager GetStateManager()
        {
            return new StateManager();
        }
    }

    public abstract class Tracker
    {
        public bool IsActive { get; private set; }

        public bool Start()
        {
            IsActive = VuforiaState.Initialized;
            return IsActive;
        }

        public void Stop()
        {
            IsActive = false;
        }
    }

    public class ObjectTracker : Tracker
    {
        private readonly List<DataSet> dataSets = new List<DataSet>();
        private readonly List<DataSet> activeDataSets = new List<DataSet>();

        public DataSet CreateDataSet()
        {
            var dataSet = new DataSet();
            dataSets.Add(dataSet);
            return dataSet;
        }

        /// <summary>
        /// An active data set can't be destroyed.
        /// </summary>
        public bool DestroyDataSet(DataSet dataSet, bool destroyTrackables)
        {
            if (dataSet == null || activeDataSets.Contains(dataSet) || !dataSets.Remove(dataSet)) return false;

            if (destroyTrackables)
            {
                dataSet.DestroyBehaviours();
            }
            return true;
        }

        public bool ActivateDataSet(DataSet dataSet)
        {
            if (dataSet == null || !dataSets.Contains(dataSet) || activeDataSets.Contains(dataSet)) return false;

            activeDataSets.Add(dataSet);
            dataSet.EnableBehaviours(true);
            return true;
        }

        /// <summary>
        /// As the SDK does, a data set's trackable behaviours are enabled with it and disabled with it.
        /// </summary>
        public bool DeactivateDataSet(DataSet dataSet)
        {
            if (!activeDataSets.Remove(dataSet)) return false;
            dataSet.EnableBehaviours(false);
            return true;
        }

        public IEnumerable<DataSet> GetActiveDataSets()
        {
            return activeDataSets.ToArray();
        }

        public bool ResetExtendedTracking()
        {
            return IsActive;
        }

        /// <summary>
        /// Whether this tracker, running, tracks that behaviour: its data set is active and the
        /// behaviour enabled on an active object.
        /// </summary>
        internal bool IsTracking(TrackableBehaviour behaviour)
        {
            return IsActive && behaviour.enabled && behaviour.gameObject.activeInHierarchy
                && activeDataSets.Any(dataSet => dataSet.Contains(behaviour.Trackable));
        }
    }

    public class StateManager
    {
        public IEnumerable<TrackableBehaviour> GetTrackableBehaviours()
        {
            VuforiaState.Behaviours.RemoveAll(behaviour => behaviour == null);
            return VuforiaState.Behaviours.ToArray();
        }
    }
}
