/*
 * Runs a tutorial level as a chain of commands. InitTutorialLevel starts the first, and each
 * command's OnCommandComplete triggers the next until the list ends. Then progression is marked
 * complete and the lightsaber retract animation leads to EndState. Commands use DoDelay and
 * OnDelayComplete for timed waits and the prompt for text. Tutorial data is rebuilt whenever the
 * theme becomes JEDI or SITH.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace JediTrainer
{
	public class TutorialManager : MonoBehaviour 
	{
		public Prompt prompt;

		public TutorialData data;
		public GameManager gameManager;
		public ThemeController themeController;
		public PersistentPlayerData persistentPlayerData;

		public delegate void DelayCompleteDelegate();
		public event DelayCompleteDelegate OnDelayComplete;

		private List<ITutorialCommand> currentCommands;
		/// <summary>
		/// The index is static, so it survives across instances and restarts. -1 means nothing has
		/// run yet, and ExecuteNextCommand increments before indexing, so the first command is 0.
		/// </summary>
		public static int currentCommandIndex = -1;

		private ITutorialCommand currentExecutingCommand;

		public static bool isDebug
		{
			get
			{
				return Application.platform == RuntimePlatform.OSXEditor;
			}
		}

		void Start()
		{
			themeController.OnThemeChanged += new ThemeController.ThemeChangedDelegate(HandleOnThemeChanged);
			prompt.hide();
		}

		void HandleOnThemeChanged (THEME newTheme)
		{
			if (newTheme == THEME.JEDI || newTheme == THEME.SITH)
			{
				if (data == null)
				{
					data = new TutorialData();	
				}
				
				data.Init(themeController);
			}
		}

		void Update()
		{
			if (currentExecutingCommand != null)
			{
				currentExecutingCommand.Update();
			}
		}

		public void InitTutorialLevel(List<ITutorialCommand> commands)
		{
			gameManager.trainer.SetState<DroidIdleTutorial>();
			persistentPlayerData = new PersistentPlayerData();
			currentCommands = commands;
			ExecuteNextCommand();
		}

		void ExecuteNextCommand()
		{
			if (currentCommandIndex < currentCommands.Count)
			{
				currentCommandIndex ++;
				currentExecutingCommand = currentCommands[currentCommandIndex];
				currentExecutingCommand.OnCommandComplete += new CommandComplete(HandleOnCommandComplete);
				currentExecutingCommand.Execute(this);
			}
			else
			{
				Debug.Log ("No commands left.... suspicious! But not the end of the world. Executing HandleAllCommandsComplete.");
				HandleAllCommandsComplete();
			}
		}

		void HandleOnCommandComplete ()
		{
			currentExecutingCommand.OnCommandComplete -= new CommandComplete(HandleOnCommandComplete);
			currentExecutingCommand = null;

			// With 40 commands, finishing index 39 fails 39 < 39 and ends the tutorial instead of
			// running another command.
			if (currentCommandIndex < currentCommands.Count -1)
			{
				ExecuteNextCommand();
			}
			else
			{
				HandleAllCommandsComplete();
			}
		}

		public void Stop()
		{
			if (currentExecutingCommand != null)
			{
				currentExecutingCommand.OnCommandComplete -= HandleOnCommandComplete;
				CancelInvoke("HandleDelayComplete");
				currentExecutingCommand = null;
				// Stepping back one makes the next InitTutorialLevel re-run the interrupted
				// command: stopped at 5, the index becomes 4 and ExecuteNextCommand raises it to 5
				// again.
				currentCommandIndex--;
				prompt.release();
				// Dropping all delay listeners and the pending Invoke keeps the stopped command's
				// callbacks from firing later.
				OnDelayComplete = null;
				prompt.hide();
			}
		}

		void HandleAllCommandsComplete ()
		{
			currentCommandIndex = -1;
			currentExecutingCommand = null;

			gameManager.progression.tutorialCompleted = true;

			AnalyticsController.logTutorialEndEvent();

			gameManager.fxManager.lightsaberRetractAnim.OnAnimComplete += new LightsaberBaseAnim.AnimCompleteDelegate(HandleOnRetractComplete);
			gameManager.fxManager.lightsaberRetractAnim.DoAnim();
		}

		void HandleOnRetractComplete ()
		{
			gameManager.fxManager.lightsaberRetractAnim.OnAnimComplete -= HandleOnRetractComplete;
			gameManager.SetState<EndState>();
		}

		public void DoDelay(float delayTime)
		{
			// Invoke calls HandleDelayComplete by name after delayTime seconds, and every listener
			// subscribed at that moment fires, so commands unsubscribe inside their handlers.
			Invoke("HandleDelayComplete", delayTime);
		}

		void HandleDelayComplete()
		{
			if (OnDelayComplete != null)
			{
				OnDelayComplete();
			}
		}

		public void updateProgression()
		{
			gameManager.player.totalShots = persistentPlayerData.shotsTaken;
			gameManager.player.blocksMade = persistentPlayerData.blocksMade;
		}

		public bool getPassed()
		{
			// Passed means three or more stars on the current difficulty's phase and level.
			return gameManager.progression.GetProgressionForLevel(
				gameManager.difficulty.current.phase, 
				gameManager.difficulty.current.level).starScore >= 3;
		}
	}
}
