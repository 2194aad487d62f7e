/*
 * A droid state that fires once after 0.15 seconds, then returns the droid to SimpleMovement 0.25
 * seconds later.
 */
using UnityEngine;
using System.Collections;

namespace JediTrainer
{
	public class DroidAttack : DroidState
	{
		private void Start ()
		{
			StartCoroutine (Fire ());
		}
		
		IEnumerator Fire ()
		{
			yield return new WaitForSeconds (.15f);
			
			droid.Fire(1,"FrontLeft");
			yield return new WaitForSeconds (.25f);
			droid.SetState<SimpleMovement> ();
		}
		
		private void Update ()
		{
		}
	}
}
