/*
 * Central controller that owns the game-state machine and level setup. Startup goes through
 * LoadStartupConfig, which applies the theme, the difficulty table and saved progress from JSON,
 * then picks a starting level. It then calls Init, which creates or reuses the player and trainer
 * droid and enters DroidChooserState. Each state is a GameState component added to this object:
 * SetState exits the old one, records its type as the previous state and enters the new one.
 * Restarting, moving to the next level, choosing a difficulty and pausing all run through Init or
 * SetState.
 */
using UnityEngine;
using System.Collections;
using ZallaNo;
using System;
using LitJson;


namespace JediTrainer
{
	public class GameManager : MonoBehaviour
	{
	
		public const string TRAINER_VERSION = "1.0.2";

		public ThemeController theme { get; private set; }
		public UIManager ui { get; private set; }
	
		public bool levelSelected = false;
		public TrainerDroid trainer;
		public TrainerDroid trainerPrefab;

		public Player player;
		public Player playerPrefab;

		public Lightsaber lightsaber;
		public FXManager fxManager;
		public AnalyticsController analytics;
		public DifficultyManager difficulty;
		public TutorialManager tutorialManager;
		public PlayerProgression progression;
		public NativeLayerController nativeController;

		/// <summary>
		/// The live state component. currentState and previousState hold types, so a state can be
		/// recreated after its component has been destroyed.
		/// </summary>
		protected GameState state;
		private Type currentState;
		private Type previousState;
			
		public GameState State { get { return this.state; } }

		public static bool firstTimeShowingScreen = true;
	
		/// <summary>
		/// Collects sibling and scene components and picks the native interface. LoadStartupConfig
		/// relies on theme, difficulty and progression being set here first.
		/// </summary>
		IEnumerator Start ()
		{
			this.theme = FindObjectOfType<ThemeController> ();
			this.analytics = GetComponent<AnalyticsController> ();
			this.ui = (UIManager)FindObjectOfType (typeof(UIManager));
			this.difficulty = GetComponent<DifficultyManager> ();
			this.progression = GetComponent<PlayerProgression> ();
			this.nativeController = GetComponent<NativeLayerController> ();

			nativeController.Init ();

			yield return null;
		}

		/// <summary>
		/// The old state exits before the new component is added. EnterState runs at once, so
		/// manager is already set when Unity later calls the new component's Start.
		/// </summary>
		public GameState SetState<T> () where T : GameState
		{
			if (state != null) {
				state.ExitState ();

			}
			if (currentState != null) {
				previousState = currentState;
			}

			currentState = typeof(T);
			state = (GameState)gameObject.AddComponent (typeof(T));
			state.EnterState (this);
			return state;
		}
		
		/// <summary>
		/// Type-based form, used to return to a recorded state. stateType must derive from
		/// GameState.
		/// </summary>
		public GameState SetState (Type stateType)
		{
			if (state != null) {
				state.ExitState ();
			}
			if (currentState != null) {
				previousState = currentState;
			}
			
			currentState = stateType;
			state = gameObject.AddComponent (stateType) as GameState;
			state.EnterState (this);
			return state;
		}

		/// <summary>
		/// Recreates the state from before the last switch as a fresh component, or returns null
		/// and stays put if there has been no switch. The state just left then becomes the previous
		/// one, so repeated calls alternate between two states.
		/// </summary>
		public GameState SetToPreviousState ()
		{
			if (previousState != null) {
				return SetState (previousState);
			}
			return null;		
		}

		public void LoadStartupConfig (string configJson)
		{
			StartupConfig startupConfig = LitJson.JsonMapper.ToObject<StartupConfig> (configJson);

			// The theme string must match a THEME name exactly; Enum.Parse throws otherwise.
			THEME newTheme = (THEME)Enum.Parse (typeof(THEME), startupConfig.theme);
			this.theme.SetTheme (newTheme);

			this.difficulty.difficulties = startupConfig.difficultyLevels;
			this.progression.progress = startupConfig.progress;
			// A negative level or phase means resume from saved progress instead of starting at a
			// fixed level.
			if (startupConfig.startingLevel < 0 || startupConfig.startingPhase < 0)
			{
				LevelProgress nextlevel = nextLevelFromArray(progression.progress);
					
				startupConfig.startingLevel = nextlevel.level;
				startupConfig.startingPhase = nextlevel.phase;
			}
			this.difficulty.setDifficulty (startupConfig.startingPhase, startupConfig.startingLevel);
			if(FindObjectOfType<DebugPanel>() != null)
			{
				FindObjectOfType<DebugPanel>().Init(startupConfig.debugMode);
			}
			Init ();

			AnalyticsController.logApplicationStartEvent ();
		}

		/// <summary>
		/// Finds the entry after (phase, level) in the difficulty order and returns its saved
		/// progression. If no progress exists at that index, it falls back to phase 0, level 0.
		/// </summary>
		public LevelProgress nextProgressFromProgress (int phase, int level)
		{

			//make sure trainer starts on the next level after Starting level
			int startLvlDifficultyLoc = this.difficulty.difficultyIndexFromProgress(phase, level);
			int index = startLvlDifficultyLoc + 1 ;

			LevelProgress	progress = this.difficulty.progressFromDifficultyIndex(index);

			if (progress == null)
			{
				progress = new LevelProgress();
				progress.level = 0;
				progress.phase = 0;
			}
			progress = this.progression.GetProgressionForLevel (progress.phase, progress.level);


			Debug.Log (string.Format ("PROGRESS DIFFICULTY INDEX: {0}->{1} ", startLvlDifficultyLoc,index));
			return progress;
		}

		/// <summary>
		/// Walks the progress entries in order and returns the first one whose stars are below the
		/// unlock threshold. If every entry meets the threshold it returns the last entry, and for
		/// an empty array it returns null. For example, with a threshold of 2, stars of 3, 3, 1 and
		/// 0 give the third entry.
		/// </summary>
		public static LevelProgress nextLevelFromArray(LevelProgress[] progress)
		{
			LevelProgress nextLevel = null;
			foreach (LevelProgress p in progress)
			{
				int starScore = p.starScore;
				nextLevel = p;
				if (starScore < LevelSelect.nextLevelThreshhold)
				{
					break;
				}
			}

			return nextLevel;

		}
		
		/// <summary>
		/// Rebuilds for each level start. The player and trainer are created or reused first, then
		/// the lightsaber and effects are initialised, and the state machine restarts at
		/// DroidChooserState. RestartLevel, NextLevel and SetDifficulty then switch straight to
		/// another state.
		/// </summary>
		public void Init ()
		{
			CreatePlayer ();
			CreateTrainer ();
			this.lightsaber.Init ();
			this.fxManager.Init ();
			this.SetState<DroidChooserState> ();

		}

		public void CreatePlayer ()
		{
			// Reuses a Player already in the scene or instantiates the prefab. Init runs either
			// way, so it runs again on every restart.
			if ((Player)FindObjectOfType (typeof(Player)) == null)
				this.player = ((Player)Instantiate (this.playerPrefab));
			else
				this.player = ((Player)FindObjectOfType (typeof(Player)));
			player.Init ();
			
		}
		
		public void CreateTrainer ()
		{
			// Same reuse-or-instantiate rule as for the player, applied to the trainer droid.
			if ((TrainerDroid)FindObjectOfType (typeof(TrainerDroid)) == null)
				this.trainer = ((TrainerDroid)Instantiate (this.trainerPrefab));
			else
				this.trainer = ((TrainerDroid)FindObjectOfType (typeof(TrainerDroid)));
			
			this.trainer.Init ();
			
		}
		
		public void RestartLevel ()
		{
			AnalyticsController.logGameRestartEvent ();
			Debug.Log ("Restarting");

			Init ();
			this.SetState<LightsaberExtendState> ();
		}
		
		public void NextLevel ()
		{
			// Steps the difficulty index forward by one before rebuilding.
			this.difficulty.currentDifficulty ++;
			Init ();
			AnalyticsController.logGameContinueEvent ();
			this.SetState<LightsaberExtendState> ();
		}

		/// <summary>
		/// Level selection path: it records whether the player picked the level and goes to the
		/// start screen, whereas the two-argument overload restarts play directly.
		/// </summary>
		public void SetDifficulty (int phase, int level, bool levelSelected)
		{
			this.levelSelected = levelSelected;
			difficulty.setDifficulty (phase, level);
			Init ();
			this.SetState<StartState> ();
		}

		public void SetDifficulty (int phase, int level)
		{
			this.difficulty.setDifficulty (phase, level);
			RestartLevel ();
		}
		
		public void QuitGame ()
		{
			Debug.Log ("Quitting the game");
			
			// The camera texture is stopped only on Android before shutdown.
			if (Application.platform == RuntimePlatform.Android) {
				CamTexture ct = (CamTexture)FindObjectOfType (typeof(CamTexture));
				if (ct != null) {
					ct.StopTexture ();
				}
			}
			
			AnalyticsController.logApplicationQuitEvent ();
			ShaderLibrary.Release();
			CyteraLoader.Instance.CloseFeature ();
		}

		public void ForcePause ()
		{
			// Pauses only when not already paused, unlike Pause, which toggles.
			if (!(state is PauseState)) {
				this.SetState<PauseState> ();
			}
		}
		
		public void Pause ()
		{
			// Resuming goes straight to PlayState rather than through the previous state.
			if (state is PauseState) {
				this.SetState<PlayState> ();
			} else {
				this.SetState<PauseState> ();
			}
		}
		
		void OnGUI ()
		{
		}
	}
}
