using UnityEngine;

namespace JediTrainer
{
	/// <summary>
	/// Sends the pause button, the back key and app suspension to the same forced pause.
	/// </summary>
	public class GameHUD : MonoBehaviour
	{
		//Components
		GameManager manager;
		
		void Start () 
		{
			manager = FindObjectOfType<GameManager>();
		}
		
		public void Pause()
		{
			manager.ForcePause();
		}
		
		void OnApplicationPause(bool pauseStatus)
		{
			manager.ForcePause();
		}
		
		void Update ()
		{
			// The hardware back button should behave the same as the pause menu even on iOS
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				Pause();
			}
		}
	}
}
