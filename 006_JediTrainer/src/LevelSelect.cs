/*
 * Level picker. On Start it collects every LevelButton in the scene, initialises them and sorts
 * them by phase, then level. Outside debug mode it locks each button whose predecessor has no
 * saved progress or fewer stars than nextLevelThreshhold. Back and Escape quit.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JediTrainer
{
	public class LevelSelect : MonoBehaviour 
	{
		private GameManager manager;
        /// <summary>
        /// Minimum stars that count as a pass; LevelComplete also uses it for tutorial and
        /// final-level results.
        /// </summary>
        public static int nextLevelThreshhold = 3;

		public List<LevelButton> buttons;


		private void Start() {
            AnalyticsController.logLevelListingEvent();
			
			manager = (GameManager)GameObject.FindObjectOfType(typeof(GameManager));
			
			LevelButton[] levelButtons = GameObject.FindObjectsOfType(typeof(LevelButton)) as LevelButton[];
			
			buttons = new List<LevelButton>();
			
			foreach(LevelButton b in levelButtons)
			{
                b.Init();
				buttons.Add(b);
			}

            //sort buttons
            buttons.Sort(delegate(LevelButton first, LevelButton second)
            {
                int phaseCompare = first.phase.CompareTo(second.phase);
                if (phaseCompare == 0)
                {
                    return first.level.CompareTo(second.level);
                }
                return phaseCompare;
            });


            // Requires a DebugPanel in the scene; in debug mode no button is locked.
            if (GameObject.FindObjectOfType<DebugPanel>().DebugMode == false)
            {
                for (int i = 0; i < buttons.Count; i++)
                {
                    //If not last
                    //if current button progress is not pass
                    //disable next button

                    LevelProgress levelProgress = manager.progression.GetProgressionForLevel(buttons[i].phase, buttons[i].level);

                    // The last button has no successor to lock. Each lock depends only on the
                    // button just before; with scores [3, 1] the third button is locked and the
                    // second stays open.
                    if (i + 1 <= buttons.Count - 1)
                    {
                        if ((levelProgress != null && levelProgress.starScore < nextLevelThreshhold) || levelProgress == null)
                        {
                            buttons[i + 1].SetLevelAvailability(false);
                        }
                    }
                }
            }
		}
		
		public void OnBackButton()
		{
			GameObject.FindObjectOfType<GameManager>().QuitGame();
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
