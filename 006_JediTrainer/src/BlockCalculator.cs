/*
 * Tracks, each frame, whether the droid is on screen, which side the saber is tilted to and how
 * fast it is rolling, and uses these to judge whether an incoming shot is blocked. Update
 * refreshes the three readings in that order from the z-axis rotation and the droid's renderer.
 * CheckBlock combines them with the in-view flag saved earlier by SetWasLookingAtDroid, so that
 * call has to happen before a shot arrives for a block to count.
 */
using UnityEngine;
using JediTrainer.Internal;
using System;
using JediTrainer;


namespace JediTrainer {
	public class BlockCalculator : MonoBehaviour {
		public RotationMatch yAxis;

		public RotationMatch zAxis;

		public Range rightSide;

		public Range leftSide;

		public Range droidCenter;

		public Renderer droidRenderer;
		
		public float AngleToDroid { get; private set;}

		public SABER_POSITION SaberPosition { get; private set;}

		public bool LookingAtDroid { get; private set; }

		private GameManager manager;

		private bool wasLookingAtDroid;

		public float prev_rotation;

		public float RollVelocity;

		public void SetWasLookingAtDroid() {
			wasLookingAtDroid = LookingAtDroid;
		}
		
		void Start () {
			manager = (GameManager)FindObjectOfType(typeof(GameManager));
		}

		void Update () {
			calculateDroidInView ();
			calculateSaberPosition ();
			calculateSaberRollVelocity ();
		}

		/// <summary>
		/// A block needs three things: the droid in view at the snapshot, then either any roll
		/// movement or the droid still in view, then the saber on the same side as the shot. A
		/// MIDDLE saber or any other shot position returns false.
		/// </summary>
		public bool CheckBlock(SHOT_POSITION shotPos) {
			if (wasLookingAtDroid) {
				if (RollVelocity > 0 ||
					LookingAtDroid) {
					switch (shotPos) {
						case SHOT_POSITION.LEFT:
							if (SaberPosition == SABER_POSITION.LEFT)
							{
								return true;
							}
						break;
						case SHOT_POSITION.RIGHT:
							if (SaberPosition == SABER_POSITION.RIGHT)
							{
								return true;
							}
						break;
					}
				}
			}
			return false;
		}

		private void calculateDroidInView() {
			LookingAtDroid = droidRenderer.isVisible;
		}

		private void calculateSaberPosition() {
			float z_rotation = zAxis.GetRotation();
			// Angles are in degrees from 0 to 360. With saberAngle 30, rightSide.max 180 and
			// leftSide.min 180, a z of 90 gives LEFT and 300 gives RIGHT. A z of 10 or 345 falls
			// in neither range and gives MIDDLE. LEFT is tested first, so it wins where the two
			// ranges overlap.
			if (z_rotation > manager.difficulty.current.saberAngle && z_rotation < rightSide.max) {
				SaberPosition = SABER_POSITION.LEFT;
				return;
			}
			if (z_rotation > leftSide.min && z_rotation < (360 - manager.difficulty.current.saberAngle)) {
				SaberPosition = SABER_POSITION.RIGHT;
				return;
			}
			SaberPosition = SABER_POSITION.MIDDLE;
		}

		private void calculateSaberRollVelocity() {
			float rotation = zAxis.GetRotation();
			// Degrees per second from the rounded frame-to-frame change. A move from 10 to 12.4 in
			// a 0.02 second frame rounds to 2 and gives 100. Changes under half a degree round to
			// 0, so CheckBlock's RollVelocity > 0 test ignores them.
			float velocity = Mathf.Abs(Mathf.Round(rotation - prev_rotation) / Time.deltaTime);
			RollVelocity = velocity;
			prev_rotation = rotation;
		}
	}
}
