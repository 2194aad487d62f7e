/*
 * Shows the start screen when the state starts; exiting just destroys the component.
 */
using UnityEngine;


namespace JediTrainer
{
	public class StartState : GameState
	{
		
		void Start ()
		{
			manager.ui.LoadScreen (UIManager.UIScreen.START);

			
		}

		public override void ExitState ()
		{
			base.ExitState ();
		}
	}
}
