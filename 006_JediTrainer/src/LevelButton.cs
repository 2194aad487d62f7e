/*
 * Sets up a level-select button. Init wires its click to select this phase and level through the
 * GameManager and colors the star images from saved progress. Init must run before
 * SetLevelAvailability or a press, because it fills the button and manager references.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace JediTrainer
{
	public class LevelButton : MonoBehaviour
	{
		public int phase;
		public int level;
		
		//Components
		Button button;
		GameManager manager;
		
		//Stars
		public List<GameObject> stars;
		
		public Text levelNumber;

		public void Init()
		{
			button = GetComponent<Button>();

			if (button != null)
			{
				manager = FindObjectOfType<GameManager>();
				
				//search the children of our sliding window for a star display.
				//If one is found, pull back references to it.
				gatherStarObjects();
				// Clearing listeners first keeps repeated Init calls from adding onButtonPress
				// more than once.
				button.onClick.RemoveAllListeners();
				button.onClick.AddListener(onButtonPress);

				if (button == null)
				{
					// DEBUG
					for (Transform parent = transform.parent; parent != null; parent = parent.transform.parent)
					{
						Debug.LogError(parent.name);
					}
				}
			}
		}
		
		public void SetLevelAvailability(bool status)
		{
			// Passing true changes nothing, so a button disabled earlier stays disabled.
			if (!status)
			{
				button.enabled = false;
				if (levelNumber != null)
				{
					levelNumber.gameObject.GetComponent<ThemedUI>().colorized = false;
					levelNumber.color = new Color(1.0f, 1.0f, 1.0f, 0.25f);
				}
			}
		}
		
		void gatherStarObjects()
		{
			foreach(Transform child in gameObject.transform)
			{
				if (child.gameObject.name == "Star_Group")	//Definitely a star
				{
					LevelProgress progress =  manager.progression.GetProgressionForLevel(phase, level);
					// starLevel grows only when a star is filled, so stars fill in child order.
					// With starScore 2 and three stars, the first two take the theme's primary
					// color and the third is dimmed to 0.25 alpha; a null progress dims them all.
					int starLevel = 1;
					
					//Fill the 'gold stars' with gold
					stars = new List<GameObject>();
					foreach(Transform child2 in child.transform)
					{
						if ((progress != null) && (progress.starScore >= starLevel))
						{
							child2.gameObject.GetComponent<Image>().color = manager.theme.Primary;
							starLevel++;
						}
						else
						{
							child2.gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 0.25f);
						}
						
						//add to stars[] list
						stars.Add(child2.gameObject);
					}
				}
				else if (child.gameObject.name == "Level_Number")
				{
					levelNumber = child.gameObject.GetComponent<Text>();
				}
			}
		}

		public void onButtonPress()
		{
			AnalyticsController.logLevelSelectEvent(phase, level);

			manager.SetDifficulty (phase, level, true);
		}
	}
}
