/*
 * Raises the blast shield as the lightsaber retract animation starts, and moves the game to
 * EndState once the animation finishes.
 */
using UnityEngine;

namespace JediTrainer
{
	public class EndTransitionState : LightsaberRetractBaseState
	{
		protected override void onStart ()
		{
			FindObjectOfType<BlastShield> ().RaiseBlastShield ();
		}
		
		protected override void nextState ()
		{
			this.manager.SetState<EndState> ();
		}
	}
}
