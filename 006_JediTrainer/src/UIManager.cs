/*
 * Keeps one screen instance alive. LoadScreen destroys the current one, instantiates the prefab
 * for the requested screen and parents it to this object. It also records the current and previous
 * screens, so ShowPreviousScreen can step back once.
 */
using UnityEngine;

namespace JediTrainer {
	public class UIManager : MonoBehaviour {
        

        public GameObject droidChooser;
		public GameObject startScreen;
		public GameObject pauseScreen;
		public GameObject hudScreen;
		public GameObject winScreen;
		public GameObject lossScreen;

		public GameObject levelSelect;

        /// <summary>
        /// The live screen instance, destroyed on the next LoadScreen.
        /// </summary>
        private GameObject go;
		
		private UIScreen currentScreen;
		/// <summary>
		/// Starts as DROID_CHOOSER, the enum's first value, so after the first load the previous
		/// screen is DROID_CHOOSER.
		/// </summary>
		private UIScreen previousScreen;
		
		public enum UIScreen
		{
            DROID_CHOOSER,
			START,
			HUD,
			WIN,
			LOSS,
			PAUSE,
			LEVEL_SELECT
		}
		
		public void LoadScreen(UIScreen screen)
		{
            // Unity's Destroy takes effect at the end of the frame, so old and new screens coexist
            // briefly.
            if (go != null)
                Destroy(go);

			switch(screen)
			{
                case UIScreen.DROID_CHOOSER:
                    go = (GameObject)Instantiate(droidChooser);
                    break;
				case UIScreen.START:
					go = (GameObject)Instantiate(startScreen);
				break;
				case UIScreen.HUD:
					go = (GameObject)Instantiate(hudScreen);
				break;
				case UIScreen.WIN:
					go = (GameObject)Instantiate(winScreen);
				break;
				case UIScreen.LOSS:
					go = (GameObject)Instantiate(lossScreen);
				break;
				case UIScreen.PAUSE:
					go = (GameObject)Instantiate(pauseScreen);
				break;
				case UIScreen.LEVEL_SELECT:
					go = (GameObject)Instantiate(levelSelect);
				break;
			}
			
			previousScreen = currentScreen;
			currentScreen = screen;
			
			// false keeps the prefab's RectTransform layout relative to this object.
			go.transform.SetParent(transform, false);
		}

        /// <summary>
        /// Loading a screen records it as current, so repeated calls alternate: after START then
        /// HUD, back gives START, and back again gives HUD.
        /// </summary>
        public void ShowPreviousScreen()
        {
            LoadScreen(previousScreen);
        }
    }
}
