/*
 * End-of-level state. It idles the droid, turns the ratio of blocks to shots into a score of 0 to
 * 5 stars and opens the win screen. The stars go to the screen's LevelComplete, whose object is
 * destroyed on exit.
 */
using UnityEngine;


namespace JediTrainer
{
	public class EndState : GameState
	{
		private int starScore = 0;
		private GameObject endScreenObject;
		void Start ()
		{
			this.manager.trainer.SetState<DroidIdle> ();
			tallyStars ();
		
		}
		
		private void tallyStars ()
		{
			
			int totalShots = this.manager.player.totalShots;
			// Blocks over total shots, scaled to 5 and then floored. For example, 7 blocks from 10
			// shots gives 3.5, which becomes 3 stars.
			float score = (float)this.manager.player.blocksMade/totalShots*5;
			
			starScore = Mathf.FloorToInt (score); 
			this.manager.ui.LoadScreen (UIManager.UIScreen.WIN);
			// The win screen must be loaded first so that its LevelComplete can be found.
			LevelComplete levelComplete = FindObjectOfType<LevelComplete> ();
			endScreenObject = levelComplete.gameObject;
			levelComplete.TallyStars (starScore);
		}

		public override void ExitState ()
		{
			Destroy (endScreenObject);
			base.ExitState ();
		}

	}

}
