/*
 * Vuforia tracking handler that registers with the TrackableBehaviour on its own GameObject and
 * turns status changes into two static events. DETECTED, TRACKED and EXTENDED_TRACKED count as
 * found, every other status as lost. In both cases the renderers and colliders under this object,
 * inactive ones included, are disabled, the matching event fires, an analytics event is sent and a
 * log line written. The found event carries the externally set ProductType and ProductItem plus
 * the GameObject's name.
 */
using Trigger;
using UnityEngine;

namespace Vuforia
{
    public class TorraLiaTrackableEvent : MonoBehaviour,
        ITrackableEventHandler
    {
        public delegate void OnTrackingFoundEvent(ProductType type, ProductItem item, string trackerName);

        public delegate void OnTrackingLostEvent();

        /// <summary>
        /// Static, so a subscriber hears every target's events without holding a reference to any
        /// one of them.
        /// </summary>
        public static OnTrackingFoundEvent OnTrackingIsFound;

        public static OnTrackingLostEvent OnTrackingIsLost;
        private TrackableBehaviour mTrackableBehaviour;

        public ProductType ProductType { get; set; }

        public ProductItem ProductItem { get; set; }


        public void OnTrackableStateChanged(
            TrackableBehaviour.Status previousStatus,
            TrackableBehaviour.Status newStatus)
        {
            // Lost is raised for every other status, even one that follows another non-found
            // status, so listeners can get lost without a prior found.
            if (newStatus == TrackableBehaviour.Status.DETECTED ||
                newStatus == TrackableBehaviour.Status.TRACKED ||
                newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
                OnTrackingFound();
            else
                OnTrackingLost();
        }


        private void Start()
        {
            mTrackableBehaviour = GetComponent<TrackableBehaviour>();

            // Without a TrackableBehaviour no registration happens and this object never raises
            // events.
            if (mTrackableBehaviour)
                mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }

        private void OnTrackingFound()
        {
            var rendererComponents = GetComponentsInChildren<Renderer>(true);
            var colliderComponents = GetComponentsInChildren<Collider>(true);

            foreach (var component in rendererComponents)
                component.enabled = false;

            foreach (var component in colliderComponents)
                component.enabled = false;

            // The GameObject's name is passed as the tracker name, so renaming the object changes
            // what listeners receive.
            if (OnTrackingIsFound != null) OnTrackingIsFound(ProductType, ProductItem, gameObject.name);

            SceneLauncher.CyteraEvent("Tracking_Found");
            Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");
        }

        private void OnTrackingLost()
        {
            var rendererComponents = GetComponentsInChildren<Renderer>(true);
            var colliderComponents = GetComponentsInChildren<Collider>(true);

            foreach (var component in rendererComponents)
                component.enabled = false;

            foreach (var component in colliderComponents)
                component.enabled = false;

            // Null-checked, so with no subscribers only the analytics event and log line run.
            if (OnTrackingIsLost != null) OnTrackingIsLost();

            SceneLauncher.CyteraEvent("Tracking_Lost");
            Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
        }
    }
}
