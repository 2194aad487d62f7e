/*
 * Tutorial step that logs its string and completes at once inside Execute.
 */
using UnityEngine;

namespace JediTrainer
{
	class TestCommand : TutorialCommandBase
	{
		private string val;
		public TestCommand(string val)
		{
			this.val = val;
		}

		public override void Execute(TutorialManager manager)
		{
			Debug.Log(this.val);
			this.fireComplete();
		}
	}
}
