/*
 * Keeps the droid drifting in front of the main camera. A coroutine picks random viewport targets
 * and holds each one for a random time, while FixedUpdate eases the droid toward the current
 * target.
 */
using UnityEngine;
using System.Collections;

namespace JediTrainer
{
	public class DroidFollow : DroidIdle
	{
		/// <summary>
		/// Viewport target: x and y are screen fractions from 0 to 1, and z is the distance from
		/// the camera in world units. The droid starts aimed at the screen centre.
		/// </summary>
		private float xPos = 0.5f;
		private float yPos = 0.5f;
		private float zPos = 0.5f;
		
		public override void Start ()
		{
			base.Start ();
			StartCoroutine (StartViewportJitter ());
		}
		
		
		IEnumerator StartViewportJitter ()
		{
			while (enabled)
			{
				if (UnityEngine.Random.value > 0.8f)
					yield return StartCoroutine (RandomViewportPosition ());
			}
			yield return null;
		}
		IEnumerator RandomViewportPosition ()
		{
			this.xPos = UnityEngine.Random.Range (.1f, .9f);
			this.yPos = UnityEngine.Random.Range (.1f, .9f);
			// Depth between 2 and 4 units keeps the droid a short distance from the camera.
			this.zPos = UnityEngine.Random.Range (2f, 4f);
			yield return new WaitForSeconds (UnityEngine.Random.Range (.5f, 6f));
		}
		
		
		private void FixedUpdate ()
		{
			var target = Camera.main.ViewportToWorldPoint (new Vector3 (xPos, yPos, zPos));
			// Each step covers deltaTime*3 of the remaining distance. At a step of 0.02 that is
			// 6%, so the droid slows as it nears the target.
			var lerp = Vector3.Lerp (transform.position, target, Time.deltaTime * 3);
			transform.position = lerp;
		}
	}
}
