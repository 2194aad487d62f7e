using UnityEngine;
using System.Collections;

namespace JediTrainer
{
	/// <summary>
	/// Moves the droid to a point of the view (viewport x and y, distance from the camera) and
	/// completes on arrival. Without arguments that is the centre, three units away.
	/// </summary>
	class DroidCenterCommand : TutorialCommandBase
	{
		private Vector3 viewportPoint;

		public DroidCenterCommand() : this(0.5f, 0.5f, 3.0f)
		{
		}

		public DroidCenterCommand(float x, float y, float distance)
		{
			viewportPoint = new Vector3(x, y, distance);
		}

		public override void Execute(TutorialManager manager)
		{
			manager.StartCoroutine(move(manager.gameManager.trainer, Camera.main.ViewportToWorldPoint(viewportPoint)));
		}

		IEnumerator move(TrainerDroid droid, Vector3 target)
		{
			yield return droid.locomotion.MoveTo(target);
			fireComplete();
		}
	}
}
