/*
 * Starts a level in three steps. A centring command moves the droid into place, then the
 * lightsaber wield animation plays. Finally the droid moves to camera height, switches to
 * DroidFollow, and the game enters PlayState. Each handler unsubscribes itself before moving on.
 */
using UnityEngine;

namespace JediTrainer
{
	public class LightsaberExtendState : GameState
	{
		FXManager fxManager;
		DroidCenterCommand centerCommand;

		protected void Start ()
		{
			centerCommand = new DroidCenterCommand (0.65f, 0.6f, 3.5f);
			centerCommand.OnCommandComplete += HandleOnOffsetCommandComplete;
			centerCommand.Execute (manager.tutorialManager);
		}

		void HandleOnOffsetCommandComplete ()
		{
			centerCommand.OnCommandComplete -= HandleOnOffsetCommandComplete;
			centerCommand = null;
			fxManager = (FXManager)FindObjectOfType (typeof(FXManager));
			fxManager.lightsaberWieldAnim.DoAnim ();
			fxManager.lightsaberWieldAnim.OnAnimComplete += HandleOnAnimComplete;
		}

		void HandleOnAnimComplete ()
		{
			Vector3 droidPos = manager.trainer.transform.position;
			Vector3 camPos = Camera.main.transform.position;
			// Keeps the droid's x and z but takes the camera's height, so it ends up at eye level.
			Vector3 eyeLevelPos = new Vector3 (droidPos.x, camPos.y, droidPos.z);
			fxManager.lightsaberWieldAnim.OnAnimComplete -= HandleOnAnimComplete;
			// The move runs as a coroutine on the droid itself, so it continues after this state
			// is destroyed.
			manager.trainer.StartCoroutine (manager.trainer.locomotion.MoveTo (eyeLevelPos));
			manager.trainer.SetState<DroidFollow> ();
			manager.SetState<PlayState> ();
		}
	}
}
