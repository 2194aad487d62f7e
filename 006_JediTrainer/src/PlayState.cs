/*
 * Starts play for a level. On normal levels it resets the tutorial index and, if the difficulty
 * has an intro prompt, shows its themed message first; it then puts the droid into SimpleMovement
 * and shows the HUD. Tutorial levels instead show the HUD and load that level's tutorial commands.
 * In both cases the blast shield is initialised if it is not active.
 */
using UnityEngine;
using System;

namespace JediTrainer
{
	public class PlayState : GameState
	{
		private ShowPromptCommand promptCommand;

		private void Start ()
		{
			if (!manager.difficulty.current.isTutorial) {
				TutorialManager.currentCommandIndex = -1;
				if (!string.IsNullOrEmpty (manager.difficulty.current.introPrompt)) {
					// introPrompt must name a THEME_ASSET value; Enum.Parse throws otherwise.
					THEME_ASSET assetKey = (THEME_ASSET)Enum.Parse (typeof(THEME_ASSET), manager.difficulty.current.introPrompt);
					promptCommand = new ShowPromptCommand (manager.theme.GetMessage (assetKey).ToUpper ());
					promptCommand.OnCommandComplete += HandleOnPromptCommandComplete;
					promptCommand.Execute (manager.tutorialManager);
				} else {
					startTrainer ();
				}
			} else {
				manager.ui.LoadScreen (UIManager.UIScreen.HUD);
				// Passes the level minus one, so level 1 reads tutorial command set 0.
				manager.tutorialManager.InitTutorialLevel (manager.tutorialManager.data.GetCommandsForLevel ((uint)(manager.difficulty.current.level - 1)));
			}

			BlastShield blastShield = FindObjectOfType<BlastShield> ();
			if (!blastShield.active)
				blastShield.Init ();
		}

		void HandleOnPromptCommandComplete ()
		{
			promptCommand.OnCommandComplete -= HandleOnPromptCommandComplete;
			promptCommand = null;
			// The droid only starts moving after the prompt command reports completion.
			startTrainer ();
		}

		void startTrainer ()
		{
			manager.trainer.SetState<SimpleMovement> ();
			manager.ui.LoadScreen (UIManager.UIScreen.HUD);
		}
	
	}
	

}
