/*
 * Builds analytics events from the running game's state and passes each one to native code. Each
 * log method clears a shared static dictionary, fills it with the current level, phase, stars and
 * theme, and adds extra keys for some events. It then serializes the dictionary to JSON with
 * LitJson and hands the event name and JSON to the GameManager's nativeController through
 * CallExternEvent. Every lookup finds the GameManager in the scene again with FindObjectOfType, so
 * a GameManager must be present whenever an event is logged. Because the dictionary is shared, a
 * clear-add-send sequence must finish before another one starts.
 */
using UnityEngine;
using System;
using UnityEngine.UI;


#pragma warning disable 618
namespace JediTrainer
{
	/// <summary>
	/// Apart from the empty Start, every member is static, so callers use the type directly and
	/// need no instance in the scene.
	/// </summary>
	public class AnalyticsController : MonoBehaviour {

		/// <summary>
		/// Payload shared by every log method. Dictionary.Add throws on a repeated key, which is
		/// why each builder clears it first, even though SharedDataObjectSendAndClear also clears
		/// it after sending.
		/// </summary>
		private static System.Collections.Generic.Dictionary<string, object> dataBlob = new System.Collections.Generic.Dictionary<string, object>();

		// Key Constants
		public const string KEY_JSON_LEVEL_CURRENT = "level_current";
		/// <summary>
		/// Key names written into the JSON payload; several events reuse the same keys, so a
		/// receiver can read the same fields across event types.
		/// </summary>
		public const string KEY_JSON_PHASE_CURRENT = "phase_current";
		public const string KEY_JSON_STARS_CURRENT = "stars_current";
		public const string KEY_JSON_STARS_BEST = "stars_best";
		public const string KEY_JSON_LEVEL_NEXT = "level_next";
		public const string KEY_JSON_PHASE_NEXT = "phase_next";
		public const string KEY_JSON_STARS_NEXT = "stars_next";
		public const string KEY_JSON_STARS_GAME = "stars_game";
		public const string KEY_JSON_GAME_DATA = "game_data";
		public const string KEY_JSON_GAME_END_STATUS = "game_end_status";
		/// <summary>
		/// game_end_status holds one of these two values: success when this single game reached the
		/// star threshold, failure otherwise.
		/// </summary>
		public const string VALUE_JSON_GAME_END_STATUS_SUCCESS = "success";
		public const string VALUE_JSON_GAME_END_STATUS_FAILURE = "failure";
		public const string KEY_JSON_LEVEL_COMPLETE_STATUS = "level_complete_status";
		/// <summary>
		/// The level and game completion values use the same strings, so a receiver tells them
		/// apart only by their keys.
		/// </summary>
		public const string VALUE_JSON_LEVEL_COMPLETE_STATUS_YES = "complete";
		public const string VALUE_JSON_LEVEL_COMPLETE_STATUS_NO = "incomplete";
		public const string KEY_JSON_GAME_COMPLETE_STATUS = "game_complete_status";
		public const string VALUE_JSON_GAME_COMPLETE_STATUS_YES = "complete";
		public const string VALUE_JSON_GAME_COMPLETE_STATUS_NO = "incomplete";
		public const string KEY_JSON_THEME_SELECT = "theme_select";
		/// <summary>
		/// These three values are produced only by currentThemeString, from the THEME enum.
		/// </summary>
		public const string VALUE_JSON_THEME_SELECT_DARK = "dark_side";
		public const string VALUE_JSON_THEME_SELECT_LIGHT = "light_side";
		public const string VALUE_JSON_THEME_SELECT_UNKNOWN = "unknown";


		// Event Value constants 
		public const string EVENT_NAME_APPLICATION_START = "APPLICATION_START";
		/// <summary>
		/// Event names passed unchanged as the eventType argument of CallExternEvent. Some constant
		/// names differ from their values: EVENT_NAME_PROGRESS_SAVE_EVENT sends PROGRESS_SAVE, and
		/// EVENT_NAME_GAME_PLAY sends GAME_PLAY_SELECT.
		/// </summary>
		public const string EVENT_NAME_APPLICATION_QUIT = "APPLICATION_QUIT";
		public const string EVENT_NAME_PROGRESS_SAVE_EVENT = "PROGRESS_SAVE";
		public const string EVENT_NAME_FORCE_SIDE_SELECT = "FORCE_SIDE_SELECT";
		public const string EVENT_NAME_GAME_START = "GAME_START";
		public const string EVENT_NAME_GAME_RESTART = "GAME_RESTART";
		public const string EVENT_NAME_GAME_PAUSE = "GAME_PAUSE";
		public const string EVENT_NAME_GAME_UNPAUSE = "GAME_UNPAUSE";
		public const string EVENT_NAME_GAME_END = "GAME_END";
		public const string EVENT_NAME_GAME_CONTINUE = "GAME_CONTINUE";
		public const string EVENT_NAME_GAME_PLAY = "GAME_PLAY_SELECT";
		public const string EVENT_NAME_TUTORIAL_END = "TUTORIAL_END";
		public const string EVENT_NAME_LEVEL_MENU = "LEVEL_MENU";
		public const string EVENT_NAME_LEVEL_SELECT = "LEVEL_SELECT";

		// Use this for initialization
		void Start () {
		}

		/// <summary>
		/// Serializes any object to a JSON string and forwards it with the event name. It resolves
		/// the GameManager on every call; if none is in the scene, the as-cast yields null and the
		/// nativeController access throws.
		/// </summary>
		public static void SendAnalyticsObject(string eventType, object dataBlob)
		{
			// The dataBlob parameter hides the static field of the same name, so this serializes
			// whatever the caller passes, not necessarily the shared dictionary.
			string jsonString = LitJson.JsonMapper.ToJson(dataBlob);
			GameManager gameManager = GameObject.FindObjectOfType (typeof(GameManager)) as GameManager;
			gameManager.nativeController.CallExternEvent(eventType, jsonString);
		}


		/// <summary>
		/// Empties the shared payload; it is called at the start of every builder and after every
		/// send.
		/// </summary>
		public static void SharedDataObjectClear()
		{
			AnalyticsController.dataBlob.Clear ();
		}
		public static void SharedDataObjectAdd(string key, object value)
		{
			// Throws ArgumentException if the key is already present, so a builder must never add
			// the same key twice between clears.
			AnalyticsController.dataBlob.Add (key, value);
		}

		public static void SharedDataObjectSendAndClear(string eventType)
		{
			// The JSON string is produced synchronously inside SendAnalyticsObject, so clearing
			// the dictionary afterwards cannot alter what was sent.
			AnalyticsController.SendAnalyticsObject (eventType, dataBlob);
			AnalyticsController.SharedDataObjectClear ();
		}

		/// <summary>
		/// Sends a caller-built string as is, with no JSON serialization, and leaves the shared
		/// dictionary untouched.
		/// </summary>
		public static void SendAnalyticData(string eventType, string eventData)
		{
			GameManager gameManager = GameObject.FindObjectOfType (typeof(GameManager)) as GameManager;
			gameManager.nativeController.CallExternEvent(eventType, eventData);
		}


		/** Methods for sending data names to the native code for analytics **/
		public static int currentStars()
		{
			// The stars, phase and level readers each call currentProgress separately, so each one
			// performs its own scene search and progression lookup.
			return currentProgress().starScore;
		}

		public static int currentPhase()
		{
			return currentProgress().phase;
		}

		public static int currentLevel()
		{
			return currentProgress().level;
		}

		public static LevelProgress[] currentProgresses()
		{
			// The whole progress array, not just the current entry; logGameProgressEvent
			// serializes it as a nested JSON array under game_data.
			return currentGameManager().progression.progress;
		}

		public static LevelProgress currentProgress()
		{
			GameManager manager = currentGameManager ();
			// The current entry is picked by the phase and level held in difficulty.current, so it
			// follows whichever level the difficulty settings currently point at.
			return manager.progression.GetProgressionForLevel(manager.difficulty.current.phase, manager.difficulty.current.level);
		}

		public static LevelProgress findProgress(int phase, int level)
		{
			GameManager manager = currentGameManager ();
			// Same lookup as currentProgress, but for an explicit phase and level;
			// logLevelSelectEvent uses it to read the chosen level's stars.
			return manager.progression.GetProgressionForLevel(phase, level);
		}

		public static string currentThemeString()
		{
			// JEDI maps to light_side and SITH to dark_side. Any other THEME value falls through
			// to unknown, so adding a theme needs a new case here to be reported by name.
			switch (currentTheme ()) {
			case THEME.JEDI :
				return VALUE_JSON_THEME_SELECT_LIGHT;
			case THEME.SITH :
				return VALUE_JSON_THEME_SELECT_DARK;
			default :
				return VALUE_JSON_THEME_SELECT_UNKNOWN;
			}
		}

		public static THEME currentTheme()
		{
			return currentGameManager ().theme.CurrentTheme;
		}

		public static GameManager currentGameManager()
		{
			// Scans the loaded scene objects on every call and returns null when no GameManager
			// exists. Callers dereference the result without checking.
			return GameObject.FindObjectOfType (typeof(GameManager)) as GameManager;
		}

		/***** Methods for post event sending *****/

		public static void logApplicationStartEvent()
		{
			// Standard four-field payload shared by most events: current level, phase, stars and
			// theme string, read live from the GameManager at the moment of logging.
			AnalyticsController.SharedDataObjectClear ();
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_LEVEL_CURRENT, AnalyticsController.currentLevel());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_PHASE_CURRENT, AnalyticsController.currentPhase());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_STARS_CURRENT, AnalyticsController.currentStars());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_THEME_SELECT, AnalyticsController.currentThemeString());
			// Only the event name distinguishes this payload from the quit, pause, unpause,
			// restart and similar events that follow.
			AnalyticsController.SharedDataObjectSendAndClear (AnalyticsController.EVENT_NAME_APPLICATION_START);
		}

		public static void logApplicationQuitEvent()
		{
			AnalyticsController.SharedDataObjectClear ();
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_LEVEL_CURRENT, AnalyticsController.currentLevel());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_PHASE_CURRENT, AnalyticsController.currentPhase());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_STARS_CURRENT, AnalyticsController.currentStars());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_THEME_SELECT, AnalyticsController.currentThemeString());
			AnalyticsController.SharedDataObjectSendAndClear (AnalyticsController.EVENT_NAME_APPLICATION_QUIT);
		}

		public static void logGameProgressEvent()
		{
			AnalyticsController.SharedDataObjectClear ();
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_LEVEL_CURRENT, AnalyticsController.currentLevel());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_PHASE_CURRENT, AnalyticsController.currentPhase());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_STARS_CURRENT, AnalyticsController.currentStars());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_THEME_SELECT, AnalyticsController.currentThemeString());
			// Only this event adds the full progression data, which makes it the largest payload.
			// Each LevelProgress is serialized field by field by LitJson.
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_GAME_DATA, AnalyticsController.currentProgresses());
			AnalyticsController.SharedDataObjectSendAndClear (AnalyticsController.EVENT_NAME_PROGRESS_SAVE_EVENT);
		}

		public static void logThemeSelectEvent()
		{
			AnalyticsController.SharedDataObjectClear ();
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_LEVEL_CURRENT, AnalyticsController.currentLevel());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_PHASE_CURRENT, AnalyticsController.currentPhase());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_STARS_CURRENT, AnalyticsController.currentStars());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_THEME_SELECT, AnalyticsController.currentThemeString());
			// Sends the theme string as it reads when this method runs, so the order of this call
			// relative to the theme change decides which side is reported.
			AnalyticsController.SharedDataObjectSendAndClear (AnalyticsController.EVENT_NAME_FORCE_SIDE_SELECT);
		}

		public static void logGameStartEvent()
		{		
			AnalyticsController.SharedDataObjectClear ();
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_LEVEL_CURRENT, AnalyticsController.currentLevel());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_PHASE_CURRENT, AnalyticsController.currentPhase());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_STARS_CURRENT, AnalyticsController.currentStars());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_THEME_SELECT, AnalyticsController.currentThemeString());
			AnalyticsController.SharedDataObjectSendAndClear (AnalyticsController.EVENT_NAME_GAME_START);
		}

		public static void logGameRestartEvent()
		{	
			AnalyticsController.SharedDataObjectClear ();
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_LEVEL_CURRENT, AnalyticsController.currentLevel());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_PHASE_CURRENT, AnalyticsController.currentPhase());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_STARS_CURRENT, AnalyticsController.currentStars());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_THEME_SELECT, AnalyticsController.currentThemeString());
			AnalyticsController.SharedDataObjectSendAndClear (AnalyticsController.EVENT_NAME_GAME_RESTART);
		}

		public static void logGamePauseEvent()
		{	
			AnalyticsController.SharedDataObjectClear ();
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_LEVEL_CURRENT, AnalyticsController.currentLevel());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_PHASE_CURRENT, AnalyticsController.currentPhase());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_STARS_CURRENT, AnalyticsController.currentStars());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_THEME_SELECT, AnalyticsController.currentThemeString());
			AnalyticsController.SharedDataObjectSendAndClear (AnalyticsController.EVENT_NAME_GAME_PAUSE);
		}

		public static void logGameUnpauseEvent()
		{
			AnalyticsController.SharedDataObjectClear ();
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_LEVEL_CURRENT, AnalyticsController.currentLevel());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_PHASE_CURRENT, AnalyticsController.currentPhase());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_STARS_CURRENT, AnalyticsController.currentStars());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_THEME_SELECT, AnalyticsController.currentThemeString());
			AnalyticsController.SharedDataObjectSendAndClear (AnalyticsController.EVENT_NAME_GAME_UNPAUSE);
		}

		public static void logGameEndEvent(int currentPhase, int currentLevel, int currentStars, int nextPhase, int nextLevel, int nextStars,int gameStars)
		{
			// Best stars is the higher of the previously stored score and this game's score. For
			// example, stored 3 and game 1 give best 3; stored 1 and game 2 give best 2.
			int bestStars = Math.Max(currentStars, gameStars);
            
			// The manager is fetched once here and used only for the isLastLevelOfAll check.
			// Level, phase and stars come from the parameters instead of the live progress.
			GameManager manager = currentGameManager ();
			AnalyticsController.SharedDataObjectClear ();
			// Current stars are the caller-supplied stored score, which may already differ from
			// what currentStars would read if progress was saved first.
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_STARS_CURRENT, currentStars);
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_LEVEL_CURRENT, currentLevel);
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_PHASE_CURRENT, currentPhase);
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_THEME_SELECT, AnalyticsController.currentThemeString());

			// Success depends only on this game's stars. If the threshold is 2, a game scoring 1
			// is a failure even when the level was cleared before.
			string gameEndStatus = gameStars >= LevelSelect.nextLevelThreshhold ? VALUE_JSON_GAME_END_STATUS_SUCCESS : VALUE_JSON_GAME_END_STATUS_FAILURE;
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_GAME_END_STATUS, gameEndStatus);
			// Completion uses the best score. With threshold 2, stored 3 and game 1, the event
			// reports failure for the game but complete for the level.
			string levelCompleteStatus = bestStars >= LevelSelect.nextLevelThreshhold ? VALUE_JSON_LEVEL_COMPLETE_STATUS_YES : VALUE_JSON_LEVEL_COMPLETE_STATUS_NO;
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_LEVEL_COMPLETE_STATUS, levelCompleteStatus);
			// Game completion needs both conditions: the difficulty must be at the last level of
			// all, and this game's own stars must reach the threshold. An earlier best score on
			// that level does not count.
			string gameCompleteStatus = manager.difficulty.isLastLevelOfAll() && gameStars >= LevelSelect.nextLevelThreshhold ? VALUE_JSON_GAME_COMPLETE_STATUS_YES : VALUE_JSON_GAME_COMPLETE_STATUS_NO;
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_GAME_COMPLETE_STATUS, gameCompleteStatus);

			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_STARS_GAME, gameStars);
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_STARS_BEST, bestStars);
			// The next level, phase and stars are passed in by the caller and written without
			// validation or lookup.
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_LEVEL_NEXT, nextLevel);
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_PHASE_NEXT, nextPhase);
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_STARS_NEXT, nextStars);
			AnalyticsController.SharedDataObjectSendAndClear (AnalyticsController.EVENT_NAME_GAME_END);
		}

		public static void logTutorialEndEvent()
		{
			AnalyticsController.SharedDataObjectClear ();
			// Same four-field payload as the other simple events, sent when the tutorial ends.
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_LEVEL_CURRENT, AnalyticsController.currentLevel());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_PHASE_CURRENT, AnalyticsController.currentPhase());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_STARS_CURRENT, AnalyticsController.currentStars());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_THEME_SELECT, AnalyticsController.currentThemeString());
			AnalyticsController.SharedDataObjectSendAndClear (AnalyticsController.EVENT_NAME_TUTORIAL_END);
		}

		public static void logLevelListingEvent()
		{		
			AnalyticsController.SharedDataObjectClear ();
			// Sent when the level menu is shown; the fields describe the level the difficulty
			// currently points at, not a chosen one.
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_LEVEL_CURRENT, AnalyticsController.currentLevel());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_PHASE_CURRENT, AnalyticsController.currentPhase());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_STARS_CURRENT, AnalyticsController.currentStars());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_THEME_SELECT, AnalyticsController.currentThemeString());
			AnalyticsController.SharedDataObjectSendAndClear (AnalyticsController.EVENT_NAME_LEVEL_MENU);
		}

		public static void logLevelSelectEvent(int nextPhase, int nextLevel)
		{	
			// The stars for the chosen level are read before the payload is cleared and built. The
			// level must exist in the progression, because starScore is read directly from the
			// returned entry.
			int nextStars = AnalyticsController.findProgress (nextPhase, nextLevel).starScore;
			AnalyticsController.SharedDataObjectClear ();
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_LEVEL_CURRENT, AnalyticsController.currentLevel());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_PHASE_CURRENT, AnalyticsController.currentPhase());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_STARS_CURRENT, AnalyticsController.currentStars());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_THEME_SELECT, AnalyticsController.currentThemeString());
			// The current keys describe the level the player is leaving and the next keys describe
			// the one they picked, so both appear in one event.
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_LEVEL_NEXT, nextLevel);
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_PHASE_NEXT, nextPhase);
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_STARS_NEXT, nextStars);
			AnalyticsController.SharedDataObjectSendAndClear (AnalyticsController.EVENT_NAME_LEVEL_SELECT);
		}

		public static void logGameContinueEvent()
		{
			AnalyticsController.SharedDataObjectClear ();
			// Continue and play-select events carry the standard four fields and differ only in
			// their event names.
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_LEVEL_CURRENT, AnalyticsController.currentLevel());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_PHASE_CURRENT, AnalyticsController.currentPhase());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_STARS_CURRENT, AnalyticsController.currentStars());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_THEME_SELECT, AnalyticsController.currentThemeString());
			AnalyticsController.SharedDataObjectSendAndClear (AnalyticsController.EVENT_NAME_GAME_CONTINUE);
		}

		public static void logGamePlayEvent()
		{
			AnalyticsController.SharedDataObjectClear ();
			// Sends GAME_PLAY_SELECT, whose value differs from the constant name
			// EVENT_NAME_GAME_PLAY.
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_LEVEL_CURRENT, AnalyticsController.currentLevel());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_PHASE_CURRENT, AnalyticsController.currentPhase());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_STARS_CURRENT, AnalyticsController.currentStars());
			AnalyticsController.SharedDataObjectAdd (AnalyticsController.KEY_JSON_THEME_SELECT, AnalyticsController.currentThemeString());
			AnalyticsController.SharedDataObjectSendAndClear (AnalyticsController.EVENT_NAME_GAME_PLAY);
		}
	}
} // namespace
#pragma warning restore 618
