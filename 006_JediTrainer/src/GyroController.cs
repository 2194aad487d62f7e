using UnityEngine;

namespace JediTrainer
{
	/// <summary>
	/// Drives this transform from the gyroscope and derives roll and a decaying swing velocity.
	/// </summary>
	public class GyroController : MonoBehaviour {

		private Quaternion orientationDelta;

		public float velocity { get; private set; }

		public float roll { get; private set; }

		private float lastAng;

		void Start() {
			Transform oldParent = transform.parent;
			GameObject container = new GameObject("GyroContainer");
			// Reparents under a new container one unit lower. The container's fixed rotation
			// remaps the device axes.
			container.transform.position = transform.position - new Vector3(0,1,0);
			transform.parent = container.transform;
			container.transform.parent = oldParent;

			if (SystemInfo.supportsGyroscope) {
				Input.gyro.enabled = true;
				container.transform.eulerAngles = new Vector3(90, 180, 0);

				orientationDelta = new Quaternion(0, 0, 1, 0);
			}
		}
		// Update is called once per frame
		void Update () {
			Quaternion quatMap = Input.gyro.attitude * orientationDelta;

			transform.localRotation = quatMap;

			// change reference frame to that of the gyroscope
			Quaternion quatReal = new Quaternion (
				0.5f,
				0.5f,
				-0.5f,
				0.5f) * quatMap;


			// calculate force from the rotation of the z axis around the y axis
			quatReal =
				Quaternion.Inverse (Quaternion.FromToRotation (Quaternion.identity * Vector3.forward, quatReal * Vector3.forward)) * quatReal;

			
			Quaternion quat180 = Quaternion.Euler (0, 0, 180);

			roll = quatReal.eulerAngles.z;

			float ang = Quaternion.Angle (quat180, quatReal);	
			// Velocity adds each frame's angle change and decays by 15%, so it settles to zero
			// when the device is still. A steady 10 degrees per frame converges near 56.7.
			velocity += Mathf.Abs(lastAng - ang);
			velocity=  velocity * 0.85f;
			lastAng = ang;
		}
	}
}
