/*
 * Pauses the game. It logs the pause on entry, stops the tutorial and idles the droid outside
 * tutorial levels. It then retracts the lightsaber and shows the pause screen when the retract
 * animation ends.
 */
using UnityEngine;

namespace JediTrainer
{
	public class PauseState : GameState
	{
		FXManager fxManager;

		public override void EnterState (GameManager manager)
		{
			base.EnterState (manager);
			AnalyticsController.logGamePauseEvent ();
		}

		private void Start ()
		{
			// On tutorial levels the droid keeps its current state.
			if (!manager.difficulty.current.isTutorial)
				manager.trainer.SetState<DroidIdle> ();
			manager.tutorialManager.Stop ();
			fxManager = (FXManager)FindObjectOfType (typeof(FXManager));
			fxManager.lightsaberRetractAnim.DoAnim ();
			fxManager.lightsaberRetractAnim.OnAnimComplete += HandleOnAnimComplete;
		}

		void HandleOnAnimComplete ()
		{
			fxManager.lightsaberRetractAnim.OnAnimComplete -= HandleOnAnimComplete;
			manager.ui.LoadScreen (UIManager.UIScreen.PAUSE);

		}

	}
}
