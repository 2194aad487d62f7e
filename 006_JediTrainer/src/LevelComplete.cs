/*
 * End-of-level screen. TallyStars writes the phase and level heading and a result message, saves
 * the star score, and logs previous versus next progress to analytics. It then reveals stars one
 * at a time through a waitForStar and displayStar coroutine chain. On a passed final level it also
 * spawns a themed background behind itself. Each button handler destroys that background before
 * passing control to GameManager, and Escape acts as quit.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace JediTrainer
{
	public class LevelComplete : MonoBehaviour 
	{
		/// <summary>
		/// Distance each side button is moved toward the centre when Next is hidden.
		/// </summary>
		private int buttonOffset = 40;
	 
		public Button retryButton;
		public Button nextButton;
		public Button levelsButton;
	
		/// <summary>
		/// Indexed 0 to starScore-1 by displayStar, so the list needs at least as many entries as
		/// the highest score shown.
		/// </summary>
		public List<GameObject> stars;
		public Text difficultyText;
		public Text message;
		public GameObject backgroundScreenPrefabLight;
		public GameObject backgroundScreenPrefabDark;
		public Image background;
		/// <summary>
		/// The spawned background instance, or null when there is none. This keeps
		/// showBackgroundScreen from spawning twice and lets hideBackgroundScreen do nothing on
		/// repeat calls.
		/// </summary>
		private GameObject backgroundScreenObject;
		private int starScore = 0;
		private int currentStar = 0;
		
		private GameManager manager;
		
		private void Start() {
			manager = (GameManager)GameObject.FindObjectOfType(typeof(GameManager));
		}
		
		/// <summary>
		/// Chooses the light or dark prefab from the current theme and spawns it as a sibling of
		/// this screen. It does nothing if a background already exists or the theme is neither JEDI
		/// nor SITH.
		/// </summary>
		public void showBackgroundScreen() 
		{
			Debug.Log("SET BG TO ACTIVE");
			if(backgroundScreenObject == null) 
			{
				GameObject prefab = null;
				THEME currentTheme=(GameObject.FindObjectOfType(typeof(GameManager)) as GameManager).theme.CurrentTheme;
				if(currentTheme==THEME.JEDI)
				{
					prefab=backgroundScreenPrefabLight;
				} else if(currentTheme==THEME.SITH)
				{ 
					prefab=backgroundScreenPrefabDark;
				} else {
					Debug.Log("NO END SCREEN");
				}				
				if(prefab != null)
				{
                    GameObject newScreen = (GameObject) Instantiate(prefab);
					
					Transform parentObj = this.transform.parent;
					// Passing false keeps the prefab's local layout rather than its world
					// position.
					newScreen.transform.SetParent(parentObj, false);
					// First sibling draws first in uGUI, so the background renders behind this
					// screen.
					newScreen.transform.SetAsFirstSibling();
	
					backgroundScreenObject = newScreen;
					if(background != null)
					{
						background.color = new Color(0f, 0f, 0f, 0.5f);	
					}				
				}
			}
		}
		
		public void hideBackgroundScreen()
		{
            Debug.Log("HIDE BG SCREEN");
            if (backgroundScreenObject)
            {
                Object.Destroy(backgroundScreenObject);
                backgroundScreenObject = null;
            }
        }
		
		public void TallyStars(int score)
		{
            manager = (GameManager)GameObject.FindObjectOfType(typeof(GameManager));
            // Read before SetProgression overwrites this level's entry, so the previous* values
            // describe the state before this attempt.
            LevelProgress existingLevelProgress = manager.progression.GetProgressionForLevel(manager.difficulty.current.phase, manager.difficulty.current.level);

            int previousPhase = existingLevelProgress.phase;
            int previousLevel = existingLevelProgress.level;
            int previousScore = existingLevelProgress.starScore;

			int currentScore = score;
			bool completionMessage=false;

            switch (manager.difficulty.current.phase)
            {
                case 1:
                    if (manager.difficulty.current.isTutorial == true)
                    {
                        difficultyText.text = "TUTORIAL";
                    }
                    else
                    {
                        // In phase 1, level 1 is the tutorial, so displayed numbers are one lower;
                        // e.g. level 3 shows as "LEVEL 2".
                        difficultyText.text = manager.theme.GetMessage(THEME_ASSET.PHASE_1) + " LEVEL " + (manager.difficulty.current.level - 1);
                    }
                    break;
                case 2:
                    difficultyText.text = manager.theme.GetMessage(THEME_ASSET.PHASE_2) + " LEVEL " + manager.difficulty.current.level;
                    break;
                case 3:
                    difficultyText.text = manager.theme.GetMessage(THEME_ASSET.PHASE_3) + " LEVEL " + manager.difficulty.current.level;
                    break;
                case 4:
                    difficultyText.text = manager.theme.GetMessage(THEME_ASSET.PHASE_4) + " LEVEL " + manager.difficulty.current.level;
                    break;

            }

            // Cases are tested in order: tutorial, passed final level, fail (0-2), then pass
            // (3-5). A score outside 0-5 leaves the message text as it was.
            if (manager.difficulty.current.isTutorial == true)
            {
                if (score >= LevelSelect.nextLevelThreshhold)
                {
                    message.text = manager.theme.GetMessage(THEME_ASSET.TUTORIAL_PASS);
                }
                else
                {
                    message.text = manager.theme.GetMessage(THEME_ASSET.TUTORIAL_FAIL);
                }
            }
            else if (manager.difficulty.isLastLevelOfAll() && score >= LevelSelect.nextLevelThreshhold)
            {
                //this level is a pass and is the last level of the game
                message.text = manager.theme.GetMessage(THEME_ASSET.GAME_COMPLETE);
                completionMessage = true;
                // Next is hidden here without disableNextButton, so Retry and Levels keep their
                // positions.
                nextButton.gameObject.SetActive(false);
            }
            else if (score >= 0 && score <= 2)
            {
                //this is a failed level score (0 to 2 stars)
                message.text = getRandomFailureMessage();

                disableNextButton();
            }
            else if (score >= 3 && score <= 5)
            {
                //this is a passed level score (3 to 5 stars)
				completionMessage=true;
				
                // A pass on a phase's last level shows the transition text for the next phase
                // instead of a random success line.
                if (manager.difficulty.isLastLevelOfPhase == true)
                {
                    //last level of the phase - override the message
                    message.text = getPhasePassedMessage();
                }
                else
                {
                    message.text = getRandomSuccessMessage();
                }
            }

            starScore = score;
			
            //save progress to 'persistent store'
            manager.progression.SetProgression(manager.difficulty.current.phase, manager.difficulty.current.level, starScore);

            //find 'next level' based on current attempt variables
            LevelProgress nextProgress = manager.nextProgressFromProgress(previousPhase, previousLevel);

            int nextPhase = nextProgress.phase;
            int nextLevel = nextProgress.level;
            int nextStars = nextProgress.starScore;

            Debug.Log("PROGRESS: p" + previousPhase + "l" + previousLevel + "s" + previousScore + " => p" + nextPhase + "l" + nextLevel + "s" + nextStars + " <<< ");
            
            // Analytics receives the old state, the next state and this attempt's raw score.
            AnalyticsController.logGameEndEvent(previousPhase, previousLevel, previousScore, nextPhase, nextLevel, nextStars, currentScore);

            // The counter is reset before the chain starts so the reveal begins at the first star.
            currentStar = 0;
            StartCoroutine(waitForStar());
			
			//end screen stuff.
			if(manager.difficulty.isLastLevelOfAll() & completionMessage)
			{
				Debug.Log("IS LAST LEVEL OF PHASE - GOTO SCREEN GAME_COMPLETE");
				showBackgroundScreen();
			}
			else
			{
				hideBackgroundScreen();
			}
            
		}

        /// <summary>
        /// Unity's integer Random.Range excludes its max, so this yields 0 or 1 and parses
        /// END_0_STARS or END_1_STARS. Enum.Parse throws if the name is absent from THEME_ASSET.
        /// </summary>
        private string getRandomFailureMessage()
        {
            int failure = UnityEngine.Random.Range(0, 2);
            THEME_ASSET ta = (THEME_ASSET)System.Enum.Parse(typeof(THEME_ASSET), "END_" + failure + "_STARS");
            return manager.theme.GetMessage(ta).ToUpper();
        }

        private string getRandomSuccessMessage()
        {
            // Yields 3 or 4, selecting END_3_STARS or END_4_STARS.
            int success = UnityEngine.Random.Range(3, 5);
            THEME_ASSET ta = (THEME_ASSET)System.Enum.Parse(typeof(THEME_ASSET), "END_" + success + "_STARS");
            return manager.theme.GetMessage(ta).ToUpper();
        }

        /// <summary>
        /// Returns the transition text for the following phase. Phase 4 returns the game-complete
        /// text, and any other phase an empty string.
        /// </summary>
        private string getPhasePassedMessage()
        {
            switch (manager.difficulty.current.phase)
            {
                case 1:
                    return manager.theme.GetMessage(THEME_ASSET.PHASE_2_TRANSITION);
                case 2:
                    return manager.theme.GetMessage(THEME_ASSET.PHASE_3_TRANSITION);
                case 3:
                    return manager.theme.GetMessage(THEME_ASSET.PHASE_4_TRANSITION);
                case 4:
                    return manager.theme.GetMessage(THEME_ASSET.GAME_COMPLETE);
            }
            return "";
        }

        /// <summary>
        /// Hides Next and moves Retry right and Levels left by buttonOffset to close the gap. Each
        /// call moves them again.
        /// </summary>
        private void disableNextButton()
        {
            nextButton.gameObject.SetActive(false);
            retryButton.transform.localPosition = new Vector3(retryButton.transform.localPosition.x + buttonOffset, retryButton.transform.localPosition.y, retryButton.transform.localPosition.z);
            levelsButton.transform.localPosition = new Vector3(levelsButton.transform.localPosition.x - buttonOffset, levelsButton.transform.localPosition.y, levelsButton.transform.localPosition.z);
        }

        /// <summary>
        /// Each link waits 0.35 s and then shows one star; a score of 3 reveals stars at about
        /// 0.35, 0.70 and 1.05 s.
        /// </summary>
        private IEnumerator waitForStar()
        {
            yield return new WaitForSeconds(0.35f);
            displayStar();
        }
		
		private void displayStar()
		{
			// The chain stops once currentStar reaches starScore, or at the first null entry.
			if(currentStar < starScore && stars[currentStar] != null)
			{
				stars[currentStar].gameObject.SetActive(true);
				// Stars take the theme's primary colour.
				stars[currentStar].gameObject.GetComponent<Image>().color = manager.theme.Primary;

                currentStar++;
                StartCoroutine(waitForStar());
			}
		}
		
		public void OnRestartLevel()
		{
			hideBackgroundScreen();
			manager.RestartLevel();
		}
		
		public void OnNextLevel()
		{
			hideBackgroundScreen();
			manager.NextLevel();
		}
		
		public void OnLevelSelect()
		{
			hideBackgroundScreen();
			manager.ui.LoadScreen(UIManager.UIScreen.LEVEL_SELECT);
		}
		
		public void OnQuit()
		{
			hideBackgroundScreen();
			manager.QuitGame();
		}

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnQuit();
            }
        }
    }
}
