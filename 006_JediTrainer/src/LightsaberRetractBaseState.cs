/*
 * Base for states that retract the lightsaber. Start plays the retract animation and then calls
 * onStart. When the animation completes, nextState runs, which subclasses override to choose the
 * state that follows.
 */
using UnityEngine;

namespace JediTrainer
{
	public class LightsaberRetractBaseState : GameState
	{
		protected FXManager fxManager;
		private void Start ()
		{

			fxManager = (FXManager)FindObjectOfType (typeof(FXManager));
			fxManager.lightsaberRetractAnim.DoAnim ();
			fxManager.lightsaberRetractAnim.OnAnimComplete += HandleOnAnimComplete;
			onStart ();
		}
	
		void HandleOnAnimComplete ()
		{
			// Unsubscribes so that a later retract animation does not call into this state again.
			fxManager.lightsaberRetractAnim.OnAnimComplete -= HandleOnAnimComplete;
			nextState ();
		}
	
		protected virtual void onStart ()
		{

		}

		protected virtual void nextState ()
		{

		}
	}
}
