/*
 * Tutorial step that completes once the droid's screen position lies within 140 of the screen
 * center, which is taken when the step is built, or at once in the OSX editor.
 */
using UnityEngine;

namespace JediTrainer
{
	class WaitForDroidCenteredCommand : TutorialCommandBase
	{
		TutorialManager manager;
		Vector3 centerPoint;
		const float MAX_DIST = 140.0f;

		public WaitForDroidCenteredCommand()
		{
			centerPoint = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0);
		}

		public override void Execute(TutorialManager manager)
		{
			this.manager = manager;

			if (TutorialManager.isDebug)
			{
				fireComplete();
			}
		}

		public override void Update ()
		{
			var screenPoint = Camera.main.WorldToScreenPoint(manager.gameManager.trainer.transform.position);
			// The screen point's z is its depth from the camera and adds to this distance.
			var distance = (screenPoint - centerPoint).magnitude;
			if (distance < MAX_DIST)
			{
				fireComplete();
			}
		}
	}
}
