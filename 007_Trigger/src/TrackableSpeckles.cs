using UnityEngine;
using Vuforia;

/// <summary>
/// A custom handler that implements the ITrackableEventHandler interface.
/// </summary>
public class TrackableSpeckles : MonoBehaviour, ITrackableEventHandler
{
    private TrackableBehaviour mTrackableBehaviour;

    public bool tracked;
    public string characterName;
    public bool isSpeclesTarget;

    /// <summary>
    /// Sets up event handler
    /// </summary>
    private void Start()
    {
        mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        if (mTrackableBehaviour)
        {
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }
    }

    /// <summary>
    /// Handles when the state of the target changes
    /// </summary>
    /// <param name="previousStatus">the vuforia recognized status of the image in the last frame</param>
    /// <param name="newStatus">the most recent status of the image being tracked by the vuforia api.</param>
    public void OnTrackableStateChanged(
        TrackableBehaviour.Status previousStatus,
        TrackableBehaviour.Status newStatus)
    {
        // Transitions out of UNDEFINED or UNKNOWN are ignored, so the first status report after
        // registration never counts as a find or a loss and never calls the service.
        if (previousStatus == TrackableBehaviour.Status.UNDEFINED || previousStatus == TrackableBehaviour.Status.UNKNOWN) return;               // Fake loss tracking

        if (newStatus == TrackableBehaviour.Status.DETECTED
            || newStatus == TrackableBehaviour.Status.TRACKED
            || newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
        {
            OnTrackingFound();
        }
        else
        {
            OnTrackingLost();
        }
    }

    #region Private Methods
    private void OnTrackingFound()
    {
        // The true flag includes inactive children, which is needed because OnTrackingLost
        // deactivates them and they must be found again here.
        Transform[] childTransforms = GetComponentsInChildren<Transform>(true);
      
        foreach (Transform component in childTransforms)
        {
            // The tracker's own object is skipped so it stays active and keeps receiving tracking
            // events.
            if (component.gameObject != gameObject)
            {
                component.gameObject.SetActive(true);
            }
        }

      
        tracked = true;

        Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");
        // The service is told after the children are active and tracked is set, so anything it
        // reads already sees the found state.
        Trigger.Service<Trigger.Service.DataSetService>.I.TrackingFound(characterName, isSpeclesTarget);
    }

    private void OnTrackingLost()
    {
        // Mirrors OnTrackingFound; every child, active or not, is switched off while the root
        // stays active.
        Transform[] childTransforms = GetComponentsInChildren<Transform>(true);


        foreach (Transform component in childTransforms)
        {
            if (component.gameObject != gameObject)
            {
                component.gameObject.SetActive(false);
            }
        }

        tracked = false;
        Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
        Trigger.Service<Trigger.Service.DataSetService>.I.TrackingLost(characterName, isSpeclesTarget);
    }
    #endregion //PRIVATE_METHODS
}
