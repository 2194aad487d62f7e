/*
 * Loss screen. On Start it shows an upper-cased random failure line, END_0_STARS or END_1_STARS,
 * from the current theme. Restart, quit and Escape forward to GameManager.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JediTrainer
{
	public class LevelFailed : MonoBehaviour 
	{
		private GameManager manager;
		
		public Text message;

		private void Start()
		{
            int failure = UnityEngine.Random.Range(0, 2);
            manager = (GameManager)GameObject.FindObjectOfType(typeof(GameManager));

            THEME_ASSET ta = (THEME_ASSET)System.Enum.Parse(typeof(THEME_ASSET), "END_" + failure + "_STARS");

            message.text = manager.theme.GetMessage(ta).ToUpper();

			Debug.Log("WindowStarts");
		}
		
		public void OnRestartLevel()
		{
			manager.RestartLevel();
		}
		
		public void OnQuit()
		{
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
