/*
 * Moves the object up and down each frame along a slow wave, keeping x and z at zero and staying
 * within 0.05 units of its parent's origin.
 */
using UnityEngine;

namespace JediTrainer
{
	public class Bobb : MonoBehaviour
	{
		private void Update ()
		{
			float num = Mathf.Sin (Time.time * 1f) * Mathf.Cos (Time.time * 0.33f);
			Vector3 position = new Vector3 (0f, num * 0.05f, 0f);
			base.transform.localPosition = position;
		}
	}
}
