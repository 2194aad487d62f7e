/*
 * Pause overlay showing the theme's pause message. Resume, exit and restart change GameManager
 * state and then destroy this overlay. Quit, also bound to Escape, calls GameManager.QuitGame and
 * leaves the overlay in place.
 */
using UnityEngine;

using UnityEngine.UI;

namespace JediTrainer {
	public class PauseGame : MonoBehaviour {

		private GameManager manager;
		
		public Text message;

		void Start()
		{
			manager = GameObject.FindObjectOfType(typeof(GameManager)) as GameManager;
			message.text = manager.theme.GetMessage(THEME_ASSET.PAUSE_MESSAGE);
		}


		public void OnResumeGame()
		{
			//Don't unpause, but bring the lightsaber back from the hilt
			//until the animation is complete, when you can proceed
			GameObject.FindObjectOfType<GameManager>().SetState<LightsaberExtendFromPauseState>();
            AnalyticsController.logGameUnpauseEvent();
			Destroy(this.gameObject);
		}
		
		public void OnExitGame()
		{
			// Goes to level select through a state change rather than loading the screen directly.
			GameObject.FindObjectOfType<GameManager>().SetState<LevelSelectState>();
			Destroy(this.gameObject);
		}
		
		public void OnRestartLevel()
		{
			manager.RestartLevel();
			Destroy(this.gameObject);
		}

        public void OnQuitGame()
        {
            GameObject.FindObjectOfType<GameManager>().QuitGame();
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnQuitGame();
            }
        }
    }
}
