/*
 * Places its object at a stored GPS coordinate through GpsService, either on enable, every frame
 * or on demand, in edit mode as well as play mode.
 */
using UnityEngine;

namespace Trigger
{
	[ExecuteInEditMode]
	public class GpsLocation : MonoBehaviour {

		public Service.Gps Gps;

		public enum SyncMode
		{
			OnEnable = 0,
			OnUpdate = 1,
			Manual = 2
		}

		public SyncMode SyncMethod;

		private void OnEnable () {
			if (SyncMethod == SyncMode.OnEnable)
			{
				Sync ();
			}
		}

		private void Update () {
			if (SyncMethod == SyncMode.OnUpdate)
			{
				Sync ();
			}
		}

		public void Sync (double latitude, double longitude) {
			Gps = new Service.Gps(latitude, longitude);
			Sync ();
		}

		[ContextMenu("Sync")]
		public void Sync () {
			if (Service.GpsService.I != null && Gps != null)
			{
				// The current Y is passed as elevation, so only X and Z follow the coordinate.
				Service.GpsService.I.Sync (gameObject, Gps, transform.position.y);
			}
		}
	}
}
