/*
 * Base for game states: EnterState stores the manager, and the default ExitState destroys the
 * component.
 */
using UnityEngine;


namespace JediTrainer
{
	public class GameState : MonoBehaviour
	{
		protected GameManager manager;
		
		public virtual void EnterState (GameManager manager)
		{
			this.manager = manager;	
		}

		public virtual void ExitState ()
		{
			Destroy (this);
		}
	}
}
