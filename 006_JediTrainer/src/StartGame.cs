/*
 * Start screen shown before a level. Start calls checkStart. If the theme is not loaded yet,
 * checkStart subscribes to OnThemeChanged and retries on each change. Otherwise it unsubscribes,
 * fills in the level heading and welcome message, clears firstTimeShowingScreen and logs a start
 * event. The buttons move GameManager to the lightsaber-extend or level-select state and destroy
 * parentObject.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace JediTrainer
{
	public class StartGame : MonoBehaviour 
	{
		public Text levelText;
		public Text messageText;
		public GameObject parentObject;
		
		private GameManager gm;

		void Start()
		{
			gm = (GameManager)GameObject.FindObjectOfType(typeof(GameManager));
			checkStart();
		}
		
		/// <summary>
		/// Handles the on theme changed delegate
		/// </summary>
		/// <param name='newTheme'>
		/// New theme.
		/// </param>
		void HandleOnThemeChanged (THEME newTheme)
		{
			checkStart();
		}
		
		private void addThemeListener()
		{
			// Removing before adding keeps at most one subscription however often checkStart
			// waits; removing a handler that isn't attached has no effect.
			removeThemeListener();
			if(gm != null)
			{
				gm.theme.OnThemeChanged += HandleOnThemeChanged;
			}
		}
		
		private void removeThemeListener()
		{
			if(gm != null)
			{
				gm.theme.OnThemeChanged -= HandleOnThemeChanged;
			}
		}
		
		private void checkStart()
		{
			if(!gm.theme.themeLoaded)
			{
				addThemeListener();
				return;
			} else 
			{
				removeThemeListener();
				int p = gm.difficulty.current.phase;
				int l = gm.difficulty.current.level;
				bool isFirstRun = gm.progression.CheckIsFirstRun();
				
				switch(p)
				{
					case 1:
						// Phase 1 level 1 is the tutorial, and later phase 1 levels are shown one
						// lower; l = 4 shows "LEVEL 3".
						if(l == 1)
						{
							levelText.text = "TUTORIAL";
						} else {
							levelText.text = gm.theme.GetMessage(THEME_ASSET.PHASE_1) + " LEVEL " + (l-1);
						}
					break;
					case 2:
						levelText.text = gm.theme.GetMessage(THEME_ASSET.PHASE_2) + " LEVEL "  + l;
					break;
					case 3:
						levelText.text = gm.theme.GetMessage(THEME_ASSET.PHASE_3) + " LEVEL "  + l;
					break;
					case 4:
						levelText.text = gm.theme.GetMessage(THEME_ASSET.PHASE_4) + " LEVEL "  + l;
					break;
				}
				
				messageText.text = getWelcomeMessage(isFirstRun);

                // Cleared after the message is chosen, so welcome-back can appear only on the
                // first start screen after JediFeature.Start sets the flag.
                GameManager.firstTimeShowingScreen = false;

                Debug.Log("<<start game ... phase: " + p + ", level: " + l);
                AnalyticsController.logGameStartEvent();
			}
		}
		
		/// <summary>
		/// Returns welcome-back on the first screen for a returning player. Otherwise it returns an
		/// empty string when arriving from level select, also resetting levelSelected so the next
		/// visit shows WELCOME, and WELCOME in any other case.
		/// </summary>
		private string getWelcomeMessage(bool firstRun)
		{
			//only display the message once, and only if this is not the first time playing
			if(GameManager.firstTimeShowingScreen && !firstRun)
			{
				return gm.theme.GetMessage(THEME_ASSET.WELCOME_BACK).ToUpper();
			} else 
			{
				if(gm.levelSelected)
				{
					//clear message;
					gm.levelSelected = false;
					return "";
				} else 
				{
					return gm.theme.GetMessage(THEME_ASSET.WELCOME).ToUpper();
				}
			}
		}
		
		public void OnBackButton()
		{
			// Detaches from the theme event before quitting.
			removeThemeListener();
			gm.QuitGame();
		}
		
		public void OnStartGame()
		{
            Debug.Log("SG btn");
            AnalyticsController.logGamePlayEvent();
			gm.SetState<LightsaberExtendState>();
			Destroy(parentObject);
		}
		
		public void OnLevelSelect()
		{
			Debug.Log("LS btn");
			gm.SetState<LevelSelectState>();
			Destroy(parentObject);
		}

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnBackButton();
            }
        }
    }
}
