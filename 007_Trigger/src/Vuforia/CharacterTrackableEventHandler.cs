/*
 * Reacts to tracking changes of one poster target. On a find it resets the panel and raises the
 * tracking event, and after 0.5 s it adds the poster's characters available today to the
 * TargetTrackedPanel. On a loss it resets the panel and raises the lost event. _hasLostTracking
 * makes find handling run once per find, and Update keeps raising the tracking event while the
 * target stays found. The panel, PosterName and character list should be set before a find.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Trigger;

namespace Vuforia
{
  /// <summary>
  /// A custom handler that implements the ITrackableEventHandler interface.
  /// </summary>
  public class CharacterTrackableEventHandler : MonoBehaviour, ITrackableEventHandler
  {
    public delegate void OnCharacterIsTrackingEvent();
    public delegate void OnCharacterIsLostTrackingEvent();

    /// <summary>
    /// Static, so subscribers hear from every handler instance.
    /// </summary>
    public static OnCharacterIsTrackingEvent OnCharacterIsTracking;
    public static OnCharacterIsLostTrackingEvent OnCharacterIsLostTracking;

    public TargetTrackedPanel TargetPanel {
      set {
        _targetTrackedPanel = value;
      }
    }

    public string PosterName {
      get {
        return _posterName;
      }
      set {
        _posterName = value;
      }
    }

    #region PRIVATE_MEMBER_VARIABLES
    TargetTrackedPanel _targetTrackedPanel;
    string _posterName;
    /// <summary>
    /// AddCharacters appends without removing duplicates, so a name added twice is offered to the
    /// panel twice.
    /// </summary>
    List<string> _characters = new List<string>();

    TrackableBehaviour mTrackableBehaviour;
    /// <summary>
    /// Starts true so the first found status runs OnTrackingFound.
    /// </summary>
    bool _hasLostTracking = true;
    /// <summary>
    /// Cached and reused for each delayed display.
    /// </summary>
    WaitForSeconds _delayCharacterDisplay = new WaitForSeconds(0.5f);
    #endregion // PRIVATE_MEMBER_VARIABLES

    #region ITrackableEventHandler implementation
    public void OnTrackableStateChanged(
      TrackableBehaviour.Status previousStatus,
      TrackableBehaviour.Status newStatus)
    {
        // Coming out of NO_POSE or UNKNOWN without being found only hides the content; found or
        // lost handling runs for all other changes.
        if ((previousStatus == TrackableBehaviour.Status.NO_POSE || previousStatus == TrackableBehaviour.Status.UNKNOWN) &&
            newStatus != TrackableBehaviour.Status.DETECTED &&
            newStatus != TrackableBehaviour.Status.EXTENDED_TRACKED &&
            newStatus != TrackableBehaviour.Status.TRACKED)
        {
            Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
            Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);

            // Disable rendering:
            foreach (Renderer component in rendererComponents)
            {
                component.enabled = false;
            }

            // Disable colliders:
            foreach (Collider component in colliderComponents)
            {
                component.enabled = false;
            }

        }
        else
        {
            if (newStatus == TrackableBehaviour.Status.DETECTED ||
                newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED ||
                newStatus == TrackableBehaviour.Status.TRACKED)
            {
                // Runs once per find: a change between found statuses, such as DETECTED to
                // TRACKED, is the same find.
                if (_hasLostTracking)
                {
                    OnTrackingFound();
                }
            }
            else
            {
                // Any other status runs loss handling, even when the target was already lost.
                OnTrackingLost();
            }
        }
    }
    #endregion // ITrackableEventHandler implementation


    #region PRIVATE_METHODS

    void Start()
    {
      mTrackableBehaviour = GetComponent<TrackableBehaviour>();
      // A missing TrackableBehaviour converts to false, so nothing is registered and no state
      // changes arrive.
      if (mTrackableBehaviour)
      {
        mTrackableBehaviour.RegisterTrackableEventHandler(this);
      }
    }

    void OnTrackingFound()
    {
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
        Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);

        // Disable rendering:
        foreach (Renderer component in rendererComponents)
        {
            component.enabled = false;
        }

        // Disable colliders:
        foreach (Collider component in colliderComponents)
        {
            component.enabled = false;
        }

        // Cleared before the delay starts, so the delayed display sees the target as still found.
        _hasLostTracking = false;

        // Default reset when detected
        if (_targetTrackedPanel != null) {
            _targetTrackedPanel.Reset();
        }

        // Event and display start at most once, and only if at least one of the poster's
        // characters is available today.
        for (int i = 0; i < _characters.Count; i++) {
            if (CollectibleData.IsCharacterAvailable(TriggerData.GetCurrentDayIdx(), PosterName, _characters[i])) {
                if (OnCharacterIsTracking != null) {
                    OnCharacterIsTracking.Invoke();
                }

                // Cancels a delayed display still pending from an earlier find, so only one adds
                // characters.
                StopAllCoroutines();
                StartCoroutine(OnDelayCharacterDisplay());
                break;
            }
        }

        SceneLauncher.CyteraEvent("Target_Scan", _posterName);

        SceneLauncher.CyteraEvent("Tracking_Found");
        Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");
    }


    void OnTrackingLost()
    {
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
        Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);

        // Disable rendering:
        foreach (Renderer component in rendererComponents)
        {
            component.enabled = false;
        }

        // Disable colliders:
        foreach (Collider component in colliderComponents)
        {
            component.enabled = false;
        }

        if (OnCharacterIsLostTracking != null) {
            OnCharacterIsLostTracking.Invoke();
        }

        // Lets the next found status run OnTrackingFound again, and makes a pending delayed
        // display add nothing.
        _hasLostTracking = true;
        _targetTrackedPanel.Reset();

        SceneLauncher.CyteraEvent("Tracking_Lost");
        Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
    }

    /// <summary>
    /// Add new characters to the list.
    /// </summary>
    /// <param name="characters"></param>
    public void AddCharacters(List<string> characters) {
      for (int i = 0; i < characters.Count; ++i) {
        _characters.Add(characters[i]);
      }
    }

    IEnumerator OnDelayCharacterDisplay() {
      yield return _delayCharacterDisplay;

      // Tracking may be lost during the 0.5 s wait; in that case nothing is added.
      if (_hasLostTracking == false) {
        int initialCharacterIdx = 0;
        int addedCharacterCount = 0;

        for (int i = 0; i < _characters.Count; i++) {
          if (CollectibleData.IsCharacterAvailable(TriggerData.GetCurrentDayIdx(), PosterName, _characters[i])) {
            // Example: characters A, B, C with B unavailable and C selected; C is the second one
            // added, so the index is 1.
            if (_characters[i] == TriggerData.CurrentCharacterSelected) {
              initialCharacterIdx = addedCharacterCount;
            }

            _targetTrackedPanel.AddCharacter(_characters[i], PosterName);
            addedCharacterCount++;
          }
        }

        // The index counts only the characters added to the panel, matching the panel's list
        // when some characters are unavailable today.
        _targetTrackedPanel.UpdateCharacters(initialCharacterIdx);
        // Cleared after use, so later finds start at index 0 unless a selection is set again.
        TriggerData.CurrentCharacterSelected = string.Empty;
      }
    }

    void OnApplicationFocus(bool hasFocus) {
        // Runs on focus gained as well as lost, so the target must be found again afterwards.
        OnTrackingLost();
    }

    // This will call the character found event as long as it actually contains Characters that should be visible and the character tracking has found.
    void Update() {
      // Raised on every frame while found, not once, so subscribers must tolerate repeated calls.
      if (_hasLostTracking == false && CollectibleData.PosterContainsCurrentDayCharacters(TriggerData.GetCurrentDayIdx(), PosterName) == true) {
        if (OnCharacterIsTracking != null) {
          OnCharacterIsTracking.Invoke();
        }
      }
    }
    #endregion // PRIVATE_METHODS
  }
}
