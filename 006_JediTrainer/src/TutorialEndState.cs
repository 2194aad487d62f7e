/*
 * Tutorial version of EndState. It opens the win screen and shows the stars already saved for the
 * current phase and level instead of computing them. The screen object is destroyed on exit.
 */
using UnityEngine;


namespace JediTrainer
{
	public class TutorialEndState : GameState
	{
		private int starScore = 0;
		private GameObject endScreenObject;
		void Start ()
		{
			manager.ui.LoadScreen (UIManager.UIScreen.WIN);

			
			// The win screen must be loaded first so that its LevelComplete can be found.
			LevelComplete levelComplete = FindObjectOfType<LevelComplete> ();
			endScreenObject = levelComplete.gameObject;
			levelComplete.TallyStars(manager.progression.GetProgressionForLevel(manager.difficulty.current.phase, manager.difficulty.current.level).starScore);
		}
		
		public override void ExitState ()
		{
			Destroy (endScreenObject);
			base.ExitState ();
		}
	}
}
