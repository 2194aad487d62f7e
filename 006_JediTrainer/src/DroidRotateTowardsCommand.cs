using UnityEngine;
using System.Collections;

namespace JediTrainer
{
	/// <summary>
	/// Turns the droid (about the vertical) to face the camera and completes when it does.
	/// </summary>
	class DroidRotateTowardsCommand : TutorialCommandBase
	{
		public override void Execute(TutorialManager manager)
		{
			manager.StartCoroutine(rotate(manager.gameManager.trainer));
		}

		IEnumerator rotate(TrainerDroid droid)
		{
			Vector3 toCamera = Camera.main.transform.position - droid.transform.position;
			toCamera.y = 0;
			yield return droid.locomotion.RotateTo(Quaternion.LookRotation(toCamera).eulerAngles);
			fireComplete();
		}
	}
}
