/*
 * Builds the scripted tutorial as lists of commands, one list per level, and hands a level's list
 * to TutorialManager. Init fills only level 0. It fetches each prompt through the ThemeController
 * and upper-cases it, so Init must run again after a theme change to pick up new text. Each shot
 * is followed by a pass/fail prompt built from the generic pass and fail messages; from the third
 * shot on, a ResetRecentPersistentDataCommand follows that prompt.
 */
using System.Collections.Generic;

using UnityEngine;

namespace JediTrainer
{
	public class TutorialData
	{
		public TutorialData()
		{

		}

		private const string ICON_PATH = "images/icons/";
		private List<List<ITutorialCommand>> commands;

		public void Init(ThemeController themeController)
		{
			// The list is recreated on every call, so a repeated Init replaces the steps rather
			// than appending to them.
			commands = new List<List<ITutorialCommand>>();

			List<ITutorialCommand> level0 = new List<ITutorialCommand>();
			// Persistent data is reset before the first prompt appears.
			level0.Add(new ResetPersistentDataCommand());
			level0.Add(new ShowPromptCommand (themeController.GetMessage(THEME_ASSET.TUTORIAL_1_PHONE).ToUpper()));
			level0.Add(new DroidCenterCommand());
			level0.Add(new ShowPromptCommand (themeController.GetMessage(THEME_ASSET.TUTORIAL_1).ToUpper(), true));
			level0.Add(new DroidRotateTowardsCommand());
			// Left, then right: an indicator, a tilt prompt for that side, a shot and a pass/fail
			// prompt.
			level0.Add(new DroidIndicatorCommand(INDICATOR.PATTERN, SHOT_POSITION.LEFT, 1.0f, 0.5f));
			level0.Add(new TiltPhoneCommand(themeController.GetMessage(THEME_ASSET.TUTORIAL_2).ToUpper(), SABER_POSITION.LEFT));
			level0.Add(new DroidShotCommand(SHOT_POSITION.LEFT, true, false, 0.5f, 1f));
			level0.Add(new ConditionalPromptCommand(themeController.GetMessage(THEME_ASSET.TUTORIAL_GENERIC_PASS).ToUpper(),
			                                        themeController.GetMessage(THEME_ASSET.TUTORIAL_GENERIC_FAIL).ToUpper()));
			level0.Add(new DroidIndicatorCommand(INDICATOR.PATTERN, SHOT_POSITION.RIGHT, 1.0f, 0.5f));
			level0.Add(new TiltPhoneCommand(themeController.GetMessage(THEME_ASSET.TUTORIAL_3).ToUpper(), SABER_POSITION.RIGHT));
			level0.Add(new DroidShotCommand(SHOT_POSITION.RIGHT, true, false, 0.5f, 1f));
			level0.Add(new ConditionalPromptCommand(themeController.GetMessage(THEME_ASSET.TUTORIAL_GENERIC_PASS).ToUpper(),
			                                        themeController.GetMessage(THEME_ASSET.TUTORIAL_GENERIC_FAIL).ToUpper()));			

			level0.Add(new ShowPromptCommand (themeController.GetMessage(THEME_ASSET.TUTORIAL_4).ToUpper(), true));
			level0.Add(new DroidIndicatorCommand(INDICATOR.PATTERN, SHOT_POSITION.LEFT, 1.0f, 0.1f));
			
			level0.Add(new DroidIndicatorCommand(INDICATOR.PATTERN, SHOT_POSITION.LEFT, 0.25f, 0.5f));
			level0.Add(new ShowPromptCommand (themeController.GetMessage(THEME_ASSET.TUTORIAL_5).ToUpper(), true));
			level0.Add(new DroidShotCommand(SHOT_POSITION.LEFT, true, true, 0.5f, 0.75f));
			level0.Add(new ConditionalPromptCommand(themeController.GetMessage(THEME_ASSET.TUTORIAL_GENERIC_PASS).ToUpper(),
			                                        themeController.GetMessage(THEME_ASSET.TUTORIAL_GENERIC_FAIL).ToUpper()));
			level0.Add(new ResetRecentPersistentDataCommand());
			level0.Add(new DroidShotCommand(SHOT_POSITION.LEFT, true, true, 0.5f, 1f));
			level0.Add(new ConditionalPromptCommand(themeController.GetMessage(THEME_ASSET.TUTORIAL_GENERIC_PASS).ToUpper(),
			                                        themeController.GetMessage(THEME_ASSET.TUTORIAL_GENERIC_FAIL).ToUpper()));
			level0.Add(new ResetRecentPersistentDataCommand());

			level0.Add(new ShowPromptCommand (themeController.GetMessage(THEME_ASSET.TUTORIAL_6).ToUpper(), true));
			level0.Add(new DroidIndicatorCommand(INDICATOR.PATTERN, SHOT_POSITION.LEFT, 1.0f, 0.1f));
			level0.Add(new DroidIndicatorCommand(INDICATOR.PATTERN, SHOT_POSITION.RIGHT, 0.25f, 0.5f));
			level0.Add(new DroidShotCommand(SHOT_POSITION.LEFT, true, true, 0.5f, 0.75f));
			level0.Add(new ConditionalPromptCommand(themeController.GetMessage(THEME_ASSET.TUTORIAL_GENERIC_PASS).ToUpper(),
			                                        themeController.GetMessage(THEME_ASSET.TUTORIAL_GENERIC_FAIL).ToUpper()));
			level0.Add(new ResetRecentPersistentDataCommand());
			level0.Add(new DroidShotCommand(SHOT_POSITION.RIGHT, true, true, 0.5f, 1f));
			level0.Add(new ConditionalPromptCommand(themeController.GetMessage(THEME_ASSET.TUTORIAL_GENERIC_PASS).ToUpper(),
			                                        themeController.GetMessage(THEME_ASSET.TUTORIAL_GENERIC_FAIL).ToUpper()));
			level0.Add(new ResetRecentPersistentDataCommand());
			
			level0.Add(new ShowPromptCommand (themeController.GetMessage(THEME_ASSET.TUTORIAL_7).ToUpper(), true));
			// The move target comes from screen width at Init time. On a 1080-pixel-wide screen,
			// -0.5 gives -540 here and 1.1 gives 1188 below; a resolution change is not seen until
			// Init runs again.
			level0.Add(new DroidMoveCommand(0.5f, Screen.width * -0.5f));
			level0.Add(new DroidRotateTowardsCommand());
			level0.Add(new DroidIndicatorCommand(INDICATOR.PATTERN, SHOT_POSITION.LEFT, 1.5f, 0.5f));
			level0.Add(new DroidShotCommand(SHOT_POSITION.LEFT, true, true, 0.5f, 0.75f));
			level0.Add(new ConditionalPromptCommand(themeController.GetMessage(THEME_ASSET.TUTORIAL_GENERIC_PASS).ToUpper(),
			                                        themeController.GetMessage(THEME_ASSET.TUTORIAL_GENERIC_FAIL).ToUpper()));
			level0.Add(new ResetRecentPersistentDataCommand());
			level0.Add(new ShowPromptCommand (themeController.GetMessage(THEME_ASSET.TUTORIAL_8).ToUpper(), true));
			level0.Add(new DroidMoveCommand(0.5f, Screen.width * 1.1f));
			level0.Add(new DroidRotateTowardsCommand());
			level0.Add(new DroidIndicatorCommand(INDICATOR.PATTERN, SHOT_POSITION.RIGHT, 1.5f, 0.5f));
			level0.Add(new DroidShotCommand(SHOT_POSITION.RIGHT, true, true, 0.5f, 1.25f));
			level0.Add(new ConditionalPromptCommand(themeController.GetMessage(THEME_ASSET.TUTORIAL_GENERIC_PASS).ToUpper(),
			                                        themeController.GetMessage(THEME_ASSET.TUTORIAL_GENERIC_FAIL).ToUpper()));

			level0.Add(new ResetRecentPersistentDataCommand());
			
			// The last step copies the tutorial's shot and block counts to the player before
			// TutorialManager finishes.
			level0.Add(new UpdateProgressionCommand());
			
			commands.Add(level0);
		}

		/// <summary>
		/// Requires Init first. level indexes the outer list, and only 0 exists, so
		/// GetCommandsForLevel(0) returns the list above and GetCommandsForLevel(1) throws.
		/// </summary>
		public List<ITutorialCommand> GetCommandsForLevel(uint level)
		{
			if (level < commands.Count && commands[(int)level] != null)
			{
				return commands[(int)level];
			}
			else
			{
				throw new UnityException("No tutorial commands exist at index " + level);
			}

		}
	}
}
