/*
 * Base class for navigable pages. When a page appears, it applies the orientation override and
 * takes over any orientation-hiding overlay. The remaining virtual hooks are empty and are called
 * by UINav around each transition.
 */
using System.Collections;
using UnityEngine;

public class UIPage : MonoBehaviour {
    public UIHeaderButton HeadButton;

    public bool CanGoBack = false;
    public bool BackGoesToSWApp = false;
    public bool ShowHeader = true;

    [Tooltip("AutoRotation = Don't override")]
    public ScreenOrientation OrientationOverride = ScreenOrientation.AutoRotation;

    public virtual void OnAppearing() {
        if (Screen.orientation != OrientationOverride && OrientationOverride != ScreenOrientation.AutoRotation) {
            Screen.orientation = OrientationOverride;
        }
        // The overlay is only present while UINav's own 0.1-second hider runs, so pages appearing
        // after that find nothing.
        GameObject go = GameObject.FindGameObjectWithTag("OrientationHider");
        if (go != null) {
            StartCoroutine(HideOrientationChange(go));
        }
    }

    private IEnumerator HideOrientationChange(GameObject toHide) {
        // Changing the tag keeps later lookups from returning this overlay during the 0.1 seconds
        // before it is destroyed.
        toHide.tag = "";
        yield return new WaitForSeconds(0.1f);
        Destroy(toHide);
    }

    public virtual void OnDisappearing() {
    }

    public virtual void OnAppeared() {
    }

    public virtual void OnDisappeared() {
    }
}
