/*
 * Forwards animator state enter and exit events on the layer named "dalradex" to the DalradexApp
 * component on the animator's GameObject, turning the animator state into a DalradexAppState by
 * its name.
 */
using UnityEngine;

namespace Trigger.Dalradex
{
	public class DalradexAppStateBehaviour : StateMachineBehaviour 
	{
		override public void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			var app = animator.GetComponent<DalradexApp>();

			// Only states on the "dalradex" layer are forwarded, so states on other animator
			// layers never change the app state.
			if (layerIndex == animator.GetLayerIndex("dalradex"))
			{
				app.OnStateEnter(GetAppState(stateInfo));
			}
		}

        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            var app = animator.GetComponent<DalradexApp>();

            // Same layer filter as OnStateEnter, so exit events from other layers are ignored.
            if (layerIndex == animator.GetLayerIndex("dalradex"))
            {
                app.OnStateExit(GetAppState(stateInfo));
            }
        }

        /// <summary>
        /// Names are compared in order; any state on the layer that matches none of the four maps
        /// to Transition.
        /// </summary>
        private DalradexAppState GetAppState(AnimatorStateInfo stateInfo)
        {
            if (stateInfo.IsName("dalradex-load"))       return DalradexAppState.Load;
            if (stateInfo.IsName("dalradex-scan"))       return DalradexAppState.Scan;
            if (stateInfo.IsName("dalradex-ar"))         return DalradexAppState.AR;
            if (stateInfo.IsName("dalradex-end"))        return DalradexAppState.End;

            return DalradexAppState.Transition;
        }
    }
}
