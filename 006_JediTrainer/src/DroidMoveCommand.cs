using UnityEngine;
using System.Collections;

namespace JediTrainer
{
	/// <summary>
	/// Moves the droid sideways to a screen x (pixels; off screen is allowed) at its height and
	/// distance, then completes after a delay.
	/// </summary>
	class DroidMoveCommand : TutorialCommandBase
	{
		private float delay;
		private float screenX;

		public DroidMoveCommand(float delay, float screenX)
		{
			this.delay = delay;
			this.screenX = screenX;
		}

		public override void Execute(TutorialManager manager)
		{
			manager.StartCoroutine(move(manager.gameManager.trainer));
		}

		IEnumerator move(TrainerDroid droid)
		{
			Vector3 screenPoint = Camera.main.WorldToScreenPoint(droid.transform.position);
			screenPoint.x = screenX;
			yield return droid.locomotion.MoveTo(Camera.main.ScreenToWorldPoint(screenPoint));
			yield return new WaitForSeconds(delay);
			fireComplete();
		}
	}
}
