/*
 * Tutorial droid state that starts no movement of its own, unlike DroidIdle.
 */
using UnityEngine;

namespace JediTrainer
{
	public class DroidIdleTutorial : DroidState
	{
		public virtual void Start ()
		{

		}
		
		public override void ExitState ()
		{
			base.ExitState ();
		}

	}
}
