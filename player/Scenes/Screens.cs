// The screens of a scene's animator controller (an engine asset, not code), for the scene builders that stand in for
// it: the states of the Animator's base layer (its controller's, entered by their triggers) and its flags show panels.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Player.Scenes
{
    /// <summary>
    /// The state the Animator is in on its base layer shows that state's panels and hides the other states' panels; a
    /// flag shows its panel while set. A panel with a CanvasGroup is shown by its alpha (as the controller's clips fade
    /// it), any other is activated.
    /// </summary>
    public class AnimatorScreens : MonoBehaviour
    {
        public Animator Animator;
        public Dictionary<string, GameObject[]> States = new Dictionary<string, GameObject[]>();
        public Dictionary<string, GameObject> Flags = new Dictionary<string, GameObject>();

        protected void LateUpdate()
        {
            AnimatorStateInfo state = Animator.GetCurrentAnimatorStateInfo(0);
            foreach (GameObject panel in States.Values.SelectMany(p => p).Distinct())
                Show(panel, States.Any(s => s.Value.Contains(panel) && state.IsName(s.Key)));
            foreach (KeyValuePair<string, GameObject> flag in Flags)
                Show(flag.Value, Animator.GetBool(flag.Key));
        }

        static void Show(GameObject panel, bool show)
        {
            CanvasGroup group = panel.GetComponent<CanvasGroup>();
            if (group != null) group.alpha = show ? 1f : 0f;
            else if (panel.activeSelf != show) panel.SetActive(show);
        }
    }
}
