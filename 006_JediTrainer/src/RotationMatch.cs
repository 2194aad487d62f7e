using UnityEngine;

namespace JediTrainer.Internal
{
	/// <summary>
	/// Reads the rotation of a transform (its own unless a target is set) about one axis.
	/// </summary>
	public class RotationMatch : MonoBehaviour
	{
		public Transform target;
		public MATCH_AXIS axis;

		/// <summary>
		/// Degrees from 0 to 360 about the axis.
		/// </summary>
		public float GetRotation ()
		{
			Vector3 angles = (target != null ? target : transform).eulerAngles;
			switch (axis) {
			case MATCH_AXIS.X:
				return angles.x;
			case MATCH_AXIS.Y:
				return angles.y;
			default:
				return angles.z;
			}
		}
	}
}
