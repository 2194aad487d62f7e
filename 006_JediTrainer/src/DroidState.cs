using UnityEngine;

namespace JediTrainer
{
	/// <summary>
	/// A droid state lives as a component on the droid; leaving it removes the component, as
	/// GameState does for the game.
	/// </summary>
	public class DroidState : MonoBehaviour
	{
		public TrainerDroid droid;

		public virtual void ExitState ()
		{
			Destroy (this);
		}
	}
}
