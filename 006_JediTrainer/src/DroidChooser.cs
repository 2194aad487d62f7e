/*
 * Handles the light or dark choice: it maps the button name to a theme, applies it through the
 * GameManager and logs it. It then moves the game to StartState and destroys the chooser's parent
 * object; Escape quits.
 */
using UnityEngine;

namespace JediTrainer
{
	public class DroidChooser : MonoBehaviour
	{
		public GameObject parentObject;
		
		void Start () 
		{
		
		}
		
		void Update ()
		{
			//he wants to quit
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				FindObjectOfType<GameManager>().QuitGame();
			}
		}
		
		public void OnDroidChoice(string buttonName)
		{
			THEME newTheme = THEME.NONE;

			switch (buttonName)
			{
				case "light":
					newTheme = THEME.JEDI;
					break;
				case "dark":
					newTheme = THEME.SITH;
					break;
			}

			// Any name other than "light" or "dark" leaves NONE and throws.
			if (newTheme == THEME.NONE)
			{
				throw new UnityException("Unrecognized Droid Chooser button " + buttonName);
			}

			GameManager gameManager = (GameManager)FindObjectOfType(typeof(GameManager));
			gameManager.theme.SetTheme(newTheme);
			AnalyticsController.logThemeSelectEvent();

			gameManager.SetState<StartState>();
			
			Destroy(parentObject);
		}
	}
}
