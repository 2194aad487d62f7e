/*
 * Shows level select on entry: it clears the tutorial command index, idles the droid and loads the
 * level select screen, all in EnterState rather than Start.
 */
using UnityEngine;

namespace JediTrainer
{
	public class LevelSelectState : GameState
	{
		public override void EnterState (GameManager gm)
		{
			TutorialManager.currentCommandIndex = -1;
			gm.trainer.SetState<DroidIdle>();
			gm.ui.LoadScreen (UIManager.UIScreen.LEVEL_SELECT);
		}
		
		public override void ExitState ()
		{
			
		}
		


	}
}
