using UnityEngine;
using System.Collections;

namespace JediTrainer
{
	/// <summary>
	/// The training droid: holds one DroidState component at a time, moves through its locomotion
	/// and fires lasers at the camera from its hardpoints.
	/// </summary>
	public class TrainerDroid : MonoBehaviour
	{
		public Laser laserPrefab;
		public DroidIndicators indicators;
		public Droid3DSounds sounds;

		/// <summary>
		/// Side that the next laser comes from; set by whoever fires.
		/// </summary>
		public SHOT_POSITION shotPosition;

		/// <summary>
		/// Attacks started in the current level; the level ends once it reaches attackCount.
		/// </summary>
		public int attacksMade;

		public DroidLocomotion locomotion { get; private set; }

		public DroidState CurrentState { get; private set; }

		/// <summary>
		/// Resets the droid for a new level: no attacks made, idle, three units before the camera.
		/// </summary>
		public void Init ()
		{
			gameObject.SetActive (true);
			locomotion = new DroidLocomotion (transform);
			attacksMade = 0;
			transform.position = Camera.main.transform.TransformPoint (new Vector3 (0, 0, 3));
			SetState<DroidIdle> ();
		}

		/// <summary>
		/// Ends the current state and adds a fresh T component, as GameManager.SetState does for
		/// game states.
		/// </summary>
		public T SetState<T> () where T : DroidState
		{
			if (CurrentState != null) {
				CurrentState.ExitState ();
			}
			T state = gameObject.AddComponent<T> ();
			state.droid = this;
			CurrentState = state;
			return state;
		}

		/// <summary>
		/// Spawns a laser at the named hardpoint, aimed at the camera, from the current shot side.
		/// Whether the droid was in view is taken now, as the shot leaves.
		/// </summary>
		public Laser Fire (int damage, string hardpoint)
		{
			Transform point = transform.Find (hardpoint);
			if (point == null) {
				point = transform;
			}
			FindObjectOfType<BlockCalculator> ().SetWasLookingAtDroid ();

			Laser laser = (Laser)Instantiate (laserPrefab);
			laser.transform.position = point.position;
			laser.transform.rotation = Quaternion.LookRotation (Camera.main.transform.position - point.position);
			laser.position = shotPosition;
			laser.damage = damage;
			return laser;
		}

		/// <summary>
		/// Waits the level's movement delay, then circles the camera by the level's movement
		/// distance (degrees, either way) at a height within its y movement range (degrees).
		/// </summary>
		public IEnumerator Reposition (DifficultyLevel level)
		{
			yield return new WaitForSeconds (level.movementDelay.random);

			Vector3 camPos = Camera.main.transform.position;
			Vector3 rel = transform.position - camPos;
			float yaw = Mathf.Atan2 (rel.x, rel.z) * Mathf.Rad2Deg;
			float turn = level.movementDistance.random;
			yaw += UnityEngine.Random.value < 0.5f ? -turn : turn;
			float pitch = UnityEngine.Random.Range (-(float)level.yMovementRange, (float)level.yMovementRange) * 0.5f;

			locomotion.speed = (float)level.movementSpeed;
			yield return locomotion.MoveTo (camPos + Quaternion.Euler (-pitch, yaw, 0) * Vector3.forward * rel.magnitude);
		}
	}

	/// <summary>
	/// Moves and turns the droid over frames; each call is a coroutine that ends on arrival.
	/// </summary>
	public class DroidLocomotion
	{
		private const float TURN_SPEED = 180f;

		/// <summary>
		/// Units per second.
		/// </summary>
		public float speed = 1.25f;

		private Transform body;

		public DroidLocomotion (Transform body)
		{
			this.body = body;
		}

		public IEnumerator MoveTo (Vector3 position)
		{
			while (body != null && body.position != position) {
				body.position = Vector3.MoveTowards (body.position, position, speed * Time.deltaTime);
				yield return null;
			}
		}

		public IEnumerator RotateTo (Vector3 eulerAngles)
		{
			Quaternion target = Quaternion.Euler (eulerAngles);
			while (body != null && Quaternion.Angle (body.rotation, target) > 0.5f) {
				body.rotation = Quaternion.RotateTowards (body.rotation, target, TURN_SPEED * Time.deltaTime);
				yield return null;
			}
			if (body != null) {
				body.rotation = target;
			}
		}
	}
}
