/*
 * Idle droid state that keeps turning the droid to random headings about the vertical axis while
 * the component is enabled. After each turn it pauses for 0.5 to 6 seconds.
 */
using UnityEngine;
using System.Collections;
using System;

namespace JediTrainer
{
	public class DroidIdle : DroidState
	{
		public virtual void Start ()
		{
			StartCoroutine (StartJitter ());
		}
		
		
		IEnumerator StartJitter ()
		{
			while (enabled)
			{
				if (UnityEngine.Random.value > 0.3f)
					yield return StartCoroutine (RandomRotation ());
			}
			yield return null;
		}
		
		IEnumerator RandomRotation ()
		{
			// Waits for the locomotion rotation to finish before the pause begins.
			yield return StartCoroutine (droid.locomotion.RotateTo (new Vector3 (0, UnityEngine.Random.Range (0, 360), 0)));
			yield return new WaitForSeconds (UnityEngine.Random.Range (.5f, 6f));
		}

		public override void ExitState ()
		{
			base.ExitState ();
		}

	}
}
