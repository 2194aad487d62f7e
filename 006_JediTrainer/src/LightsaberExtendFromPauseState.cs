/*
 * Resumes from pause by playing the lightsaber wield animation, then switching to PlayState when
 * it completes.
 */
using UnityEngine;

namespace JediTrainer
{
	public class LightsaberExtendFromPauseState : GameState
	{
		FXManager fxManager;

		protected void Start ()
		{
			fxManager = (FXManager)FindObjectOfType (typeof(FXManager));
			fxManager.lightsaberWieldAnim.DoAnim ();
			fxManager.lightsaberWieldAnim.OnAnimComplete += HandleOnAnimComplete;
		}

		void HandleOnAnimComplete ()
		{
			// Unsubscribes first, because the animation object outlives this state and would
			// otherwise call back into it.
			fxManager.lightsaberWieldAnim.OnAnimComplete -= HandleOnAnimComplete;
			manager.SetState<PlayState> ();
		}
	
		void Update ()
		{
		
		}
	}
}
