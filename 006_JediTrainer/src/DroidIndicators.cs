/*
 * Shows which side of the droid a shot will come from. Indicate moves a light onto the left or
 * right holder for the current facing, then either switches it fully on or ramps it up with an
 * iTween value tween. Update fades the light back down, keeps the overlay tint in step with its
 * intensity and raises OnLightComplete when the light reaches zero. While the droid is in
 * DroidPattern, this component also turns toward the camera, combining the facing picked by
 * ChangeSide with a side offset that shrinks toward zero.
 */
using UnityEngine;
using System.Collections;

namespace JediTrainer
{
	public class DroidIndicators : MonoBehaviour
	{
		public delegate void LightCompleteDelegate ();

		/// <summary>
		/// Raised through lightComplete, which runs both when Update fades the light to zero and
		/// when the Invoke scheduled by a shot indicator fires.
		/// </summary>
		public event LightCompleteDelegate OnLightComplete;
		
		/// <summary>
		/// Full light intensity. Overlay alpha is intensity divided by this value, so 4.5 maps to
		/// 1.
		/// </summary>
		private const float MAX_LIGHT_INTENSITY = 4.5f;
		
		public Color indicatorOverlayColor;
		public TrainerDroid droid;
		public Light lightIndicator;
		public GameObject indicatorOverlay;
		
		public GameObject forwardRightHolder;
		public GameObject forwardLeftHolder;
		public GameObject backwardRightHolder;
		public GameObject backwardLeftHolder;
		
		private const string FORWARD = "FORWARD";
		private const string BACKWARD = "BACKWARD";
		private const string LEFT = "LEFT";
		private const string RIGHT = "RIGHT";
		
		private float modelFacing = 0; // facing angle of the droid
		
		/// <summary>
		/// Holders for the current facing. changeFacingSide reassigns them, and Indicate parents
		/// the light to one of them.
		/// </summary>
		public GameObject rightHolder;
		public GameObject leftHolder;
		
		public string currentSide;
		/// <summary>
		/// Extra yaw in degrees added while facing the camera. Indicate sets it to 20 or -20, and
		/// Update moves it toward zero.
		/// </summary>
		public float rotationOffset = 0;
		public float offsetDegradeRate = 0;
		public float indicatorOverlayBaseRotation = 0;
		
		private GameManager manager;
		

		private void Start ()
		{
			manager = FindObjectOfType<GameManager> ();
			// Replaces any droid assigned in the inspector with the first TrainerDroid found in
			// the scene.
			droid = FindObjectOfType<TrainerDroid> ();
			lightIndicator.intensity = 0;
		}
		
		public void ChangeSide (int side)
		{
			changeFacingSide (side);
		}
		
		public void ChangeSide ()
		{
			// Range with int arguments excludes the upper bound, so this picks a side from 1 to 4.
			changeFacingSide (UnityEngine.Random.Range (1, 5));
		}
		
		public void Indicate (SHOT_POSITION position, INDICATOR type)
		{
			Indicate (position, type, 0);
		}
		
		/// <summary>
		/// Returns the holder the light was moved to. The duration is only used by SHOT indicators.
		/// </summary>
		public GameObject Indicate (SHOT_POSITION position, INDICATOR type, float duration)
		{
			switch (position) {
			case SHOT_POSITION.LEFT:

				// A LEFT shot lights the holder stored in rightHolder, and a RIGHT shot uses
				// leftHolder.
				lightIndicator.transform.parent = rightHolder.transform;
				rotationOffset = -20;
				offsetDegradeRate = -0.4f;
				// The overlay turns 90 degrees past its base rotation, wrapped into 0 to 360. For
				// example, a base of 270 gives 0.
				indicatorOverlay.transform.localRotation = Quaternion.Euler (0, (indicatorOverlayBaseRotation + 90) % 360, 0);
				break;
			case SHOT_POSITION.RIGHT:

				lightIndicator.transform.parent = leftHolder.transform;
				rotationOffset = 20;
				offsetDegradeRate = 0.4f;
				indicatorOverlay.transform.localRotation = Quaternion.Euler (0, indicatorOverlayBaseRotation, 0);
				break;
			}
			// Setting parent keeps the world position, so the local position is reset to seat the
			// light exactly on its new holder.
			lightIndicator.transform.localPosition = Vector3.zero;
			switch (type) {
			case INDICATOR.PATTERN:
				// Pattern indicators switch fully on at once if the difficulty allows it; Update
				// then fades them out.
				if (manager.difficulty.current.patternVisual) {
					lightIndicator.intensity = MAX_LIGHT_INTENSITY;
				}
				break;
			case INDICATOR.SHOT:
				if(manager.difficulty.current.shotVisual)
				{
					// The tween calls lightWarmup by name on this object with values from 0 to
					// full intensity over the duration. Invoke schedules the completion event for
					// the same moment.
					Hashtable h = iTween.Hash ("from", 0, "to", MAX_LIGHT_INTENSITY, "time", duration, "onupdate", "lightWarmup");
					iTween.ValueTo (gameObject, h);
					Invoke ("lightComplete", duration);
				}
				break;
			}
			
			return lightIndicator.transform.parent.gameObject;
		}
		
		/// <summary>
		/// Tween callback: sets the intensity and keeps the overlay alpha proportional to it. For
		/// example, 2.25 gives an alpha of 0.5 before scaling.
		/// </summary>
		private void lightWarmup (float val)
		{
			lightIndicator.intensity = val;
			setIndicatorOverlayAlpha (lightIndicator.intensity / MAX_LIGHT_INTENSITY);
		}
		
		private void lightComplete ()
		{
			if (OnLightComplete != null)
				OnLightComplete ();
		}
		
		/// <summary>
		/// Maps side 1 to forward, 2 to backward, 3 to left and 4 to right, setting a model yaw, an
		/// overlay base angle and a pair of holders for each. Any other value leaves the side,
		/// holders and base angle unchanged but resets modelFacing to 0.
		/// </summary>
		private void changeFacingSide (int side)
		{
			float desiredRotation = 0f;
			
			switch (side) {
			case 1:
				desiredRotation = 0f;
				indicatorOverlayBaseRotation = 180;
				currentSide = FORWARD;
				rightHolder = forwardRightHolder;
				leftHolder = forwardLeftHolder;
				break;
			case 2:
				desiredRotation = 180f;
				indicatorOverlayBaseRotation = 0;
				currentSide = BACKWARD;
				// Backward facing puts the backward-left holder in the right slot and the
				// backward-right holder in the left slot.
				rightHolder = backwardLeftHolder;
				leftHolder = backwardRightHolder;
				break;
			case 3:
				desiredRotation = 90f;
				indicatorOverlayBaseRotation = 90;
				currentSide = LEFT;
				rightHolder = forwardLeftHolder;
				leftHolder = backwardLeftHolder;
				break;
			case 4:
				desiredRotation = 270f;
				indicatorOverlayBaseRotation = 270;
				currentSide = RIGHT;
				rightHolder = backwardRightHolder;
				leftHolder = forwardRightHolder;
				break;
			}
			
			Debug.Log ("Changing side to " + currentSide + " WITH SIDE " + side);
			modelFacing = desiredRotation;
		}
		
		private void Update ()
		{
			
			// Fades at 10 units per second, so full intensity of 4.5 goes dark in 0.45 seconds.
			if (lightIndicator.intensity > 0) {
				lightIndicator.intensity -= 10f * Time.deltaTime;
				float indicatorAlpha = lightIndicator.intensity / MAX_LIGHT_INTENSITY;
				// Clamps any overshoot to zero. Completion fires only once here, because the check
				// above skips the fade from then on.
				if (lightIndicator.intensity <= 0) {
					lightIndicator.intensity = 0f;
					indicatorAlpha = 0f;
					lightComplete ();
				}
				setIndicatorOverlayAlpha (indicatorAlpha);
			}

			// Only an exact DroidPattern type turns the droid toward the camera; subclasses do not
			// match.
			if ((droid.CurrentState != null) && (droid.CurrentState.GetType () == typeof(DroidPattern))) {
					
				// The offset steps toward zero until it is within 5 degrees, then snaps to 0. For
				// example, starting at 20 with a rate of 0.4, it takes 38 frames to reach 4.8 and
				// becomes 0 on the next frame.
				if (Mathf.Abs (rotationOffset) > 5) {
					rotationOffset -= offsetDegradeRate;
				} else {
					rotationOffset = 0;
				}
				faceCamera ();
			}
		}
		
		/// <summary>
		/// Yaw only: the height difference is dropped so the droid stays level. The look direction
		/// is then rotated by modelFacing plus the offset, and Slerp eases toward it at a rate of
		/// deltaTime*10.
		/// </summary>
		public void faceCamera ()
		{
			Vector3 camPos = Camera.main.transform.position;
			Vector3 relCamPos = camPos - gameObject.transform.position;
			relCamPos.y = 0;
			Quaternion lookRotation = Quaternion.LookRotation (relCamPos);
			lookRotation *= Quaternion.Euler (Vector3.up * (modelFacing + rotationOffset));
			transform.rotation = Quaternion.Slerp (transform.rotation, lookRotation, Time.deltaTime * 10);
		}
		
		private void setIndicatorOverlayAlpha (float a)
		{
			
			// Alpha is scaled by 0.4, so full intensity tints at 0.4. Reading Renderer.material
			// gives this renderer its own material instance.
			indicatorOverlay.GetComponent<Renderer> ().material.SetColor ("_TintColor", new Color (1, 0.4f, 0, a * 0.4f));

		}
		

	}
}
