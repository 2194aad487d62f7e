/*
 * Opens the droid chooser screen when the droid theme is active, and goes straight to the start
 * screen otherwise.
 */
using UnityEngine;

namespace JediTrainer
{
	public class DroidChooserState : GameState
	{
		void Start ()
		{
			if (this.manager.theme.CurrentTheme == THEME.DROID)
				this.manager.ui.LoadScreen (UIManager.UIScreen.DROID_CHOOSER);
			else
			{
				this.manager.ui.LoadScreen (UIManager.UIScreen.START);
			}
		}
	}
}
