/*
 * Connects a Vuforia trackable to C# callbacks. On Start it registers itself as the trackable's
 * event handler, folds each status change into one Tracking flag, and raises found or lost
 * callbacks only when that flag actually flips. Listeners can use the parameterless
 * TrackingFound/TrackingLost events or the TrackingFoundWithTarget/TrackingLostWithTarget
 * delegates, which also pass this component. Extended tracking is started or stopped on whichever
 * image or object target behaviour sits on the same GameObject.
 */
using System;
using UnityEngine;
using Vuforia;

namespace Trigger
{
	/// <summary>
	/// Guarantees a TrackableBehaviour for the GetComponent calls in Start and OnDestroy to
	/// register and unregister against.
	/// </summary>
	[RequireComponent(typeof(TrackableBehaviour))]
	public class ARTarget :
		MonoBehaviour,
		ITrackableEventHandler
	{
		/// <summary>
		/// The explicit add/remove route subscribers into a private backing field, so the state
		/// handler can null-check it and OnApplicationQuit can clear it.
		/// </summary>
		public event Action TrackingFound
		{
			add
			{
				_trackingFound += value;
			}
			remove
			{
				_trackingFound -= value;
			}
		}
		public event Action TrackingLost
		{
			add
			{
				_trackingLost += value;
			}
			remove
			{
				_trackingLost -= value;
			}
		}
		#region members

		private Action _trackingFound = null;
		private Action _trackingLost = null;

		#endregion

		public bool Tracking { get; private set; }

		/// <summary>
		/// Starts as a no-op lambda so the handler can invoke it without a null check; assigning
		/// null to this public field would make that invocation throw.
		/// </summary>
		public Action<ARTarget> TrackingFoundWithTarget = (a) => {};
		public Action<ARTarget> TrackingLostWithTarget = (a) => {};

		#region monobehaviour

		protected void Start()
		{
			GetComponent<TrackableBehaviour>().RegisterTrackableEventHandler(this);
		}

		protected void OnDestroy()
		{
			GetComponent<TrackableBehaviour>().UnregisterTrackableEventHandler(this);
		}

		protected void OnApplicationQuit()
		{
			// Only the event-backed lists are cleared here; the WithTarget delegates keep their
			// handlers.
			_trackingFound = null;
			_trackingLost = null;
		}

		#endregion

		void ITrackableEventHandler.OnTrackableStateChanged(
			TrackableBehaviour.Status previousStatus,
			TrackableBehaviour.Status newStatus)
		{
			Debug.Log("ARTarget.OnTrackableStateChanged: " + previousStatus + " to " + newStatus);

			// Leaving NO_POSE hides every renderer below this object, inactive ones included, even
			// when the new status is TRACKED.
			if (previousStatus == TrackableBehaviour.Status.NO_POSE)
			{
				var renderers = GetComponentsInChildren<Renderer>(true);
				foreach (var renderer in renderers)
				{
					renderer.enabled = false;
				}
			}

			var isCurrentlyTracking = Tracking; // save the old tracking state

			// Example: TRACKED to EXTENDED_TRACKED keeps the flag true and fires nothing, while
			// TRACKED to NOT_FOUND turns it false and fires the lost callbacks once.
			Tracking = newStatus == TrackableBehaviour.Status.DETECTED 
                    || newStatus == TrackableBehaviour.Status.TRACKED
                    || newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED;

			if (!isCurrentlyTracking && Tracking)
			{
				// Execute callbacks that listen to target found events if the tracking flag has actually switched to true.
				if (_trackingFound != null) _trackingFound();
				TrackingFoundWithTarget(this);
			}
			else if (isCurrentlyTracking && !Tracking)
			{
				// Execute callbacks that listen to target lost events if the tracking flag has actually switched to false.
				if (_trackingLost != null) _trackingLost();
				TrackingLostWithTarget(this);
			}
		}

		/// <summary>
		/// An image target is checked first, so an object carrying both behaviours only affects the
		/// image target; a failed start just logs a warning, and with neither behaviour nothing
		/// happens.
		/// </summary>
		public void StartExtendedTracking()
		{
			// try image target
			var imageTarget = GetComponent<ImageTargetAbstractBehaviour>();
			if (imageTarget != null)
			{
				if (!imageTarget.ImageTarget.StartExtendedTracking())
					Debug.LogWarning("ImageTarget.StartExtendedTracking failed");

				return;
			}

			// next, object target
			var objectTarget = GetComponent<ObjectTargetAbstractBehaviour>();
			if (objectTarget != null)
			{
				if (!objectTarget.ObjectTarget.StartExtendedTracking())
					Debug.LogWarning("ObjectTarget.StartExtendedTracking failed");

				return;
			}
		}

		/// <summary>
		/// Mirrors StartExtendedTracking, with the same image-first order and warning-only failure
		/// handling.
		/// </summary>
		public void StopExtendedTracking()
		{
			// try image target
			var imageTarget = GetComponent<ImageTargetAbstractBehaviour>();
			if (imageTarget != null)
			{
				if (!imageTarget.ImageTarget.StopExtendedTracking())
					Debug.LogWarning("ImageTarget.StopExtendedTracking failed");

				return;
			}

			// next, object target
			var objectTarget = GetComponent<ObjectTargetAbstractBehaviour>();
			if (objectTarget != null)
			{
				if (!objectTarget.ObjectTarget.StopExtendedTracking())
					Debug.LogWarning("ObjectTarget.StopExtendedTracking failed");

				return;
			}
		}
	}
}
