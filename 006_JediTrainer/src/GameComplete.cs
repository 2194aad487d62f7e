/*
 * Shows a full-screen image that pans sideways as the device turns, and handles the continue, quit
 * and share buttons. Each frame, Update recomputes the image's anchors from its aspect ratio, the
 * screen's and the gyro reading, then treats Escape as continue.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace JediTrainer
{
	public class GameComplete : MonoBehaviour 
	{
		public Image			fullScreenImage;

		void Start()
		{

			// Disabling aspect preservation lets the anchors set in Update stretch the image to
			// exactly the computed rectangle.
			fullScreenImage.preserveAspect = false;
			fullScreenImage.useGUILayout = false;

		}

		void themeImageLoadedHandler( UnityEngine.Object data )
		{
			setImageFromObject( data );
		}

		private void setImageFromObject(UnityEngine.Object obj)
		{
			Sprite sprite = null;

			if (obj != null)
			{
				sprite = obj as Sprite;
			}

			// A null or non-Sprite object leaves the current sprite in place.
			if (sprite != null)
			{
				fullScreenImage.sprite = sprite;
				Debug.Log("IMAGE: " + fullScreenImage + " : ");
				Debug.Log("SPRITE: " + fullScreenImage.sprite);
			}
			else
			{
				Debug.Log("SPRITE IS NULL ");
			}
		}
			
		public void OnGUI()
		{
		}

		public void OnShareButton()
		{
			Debug.Log( "SHARE GOES HERE" );
		}

		public void OnContinueButton()
		{
			Debug.Log( "CONTINUE GOES HERE" );
			FindObjectOfType<GameManager>().SetState<LevelSelectState>();
			Destroy( gameObject );
		}

		public void OnQuitButton()
		{
			FindObjectOfType<GameManager>().QuitGame();
		}

		void Update()
		{
			float ref_point = .5f;
			if(Input.gyro.enabled)
			{
				Quaternion comparison = Quaternion.identity;
				Quaternion gyroAttitude = new Quaternion(.5f, .5f, -.5f, .5f) * Input.gyro.attitude * new Quaternion(0, 0, 1, 0);
				// Removes the tilt of the device's up axis so only the turn about it remains;
				// angles past π fold back, so ref_point runs 0 to 1.
				Quaternion diffGyroAttitudeY = Quaternion.Inverse(Quaternion.FromToRotation(comparison * Vector3.up, gyroAttitude * Vector3.up)) * gyroAttitude;
				float y_axis_value = diffGyroAttitudeY.eulerAngles.y * (Mathf.PI / 180.0f);
				if(y_axis_value > Mathf.PI)
				{
					y_axis_value = 2.0f*Mathf.PI-y_axis_value;
				}
				float rangeMin = 0.0f;
				float rangeMax = Mathf.PI;
				float range = rangeMax - rangeMin;
				y_axis_value = Mathf.Clamp(y_axis_value, rangeMin, rangeMax);
				ref_point = (y_axis_value-rangeMin)/range;
			}

			float scaleFactor = fullScreenImage.preferredWidth / fullScreenImage.preferredHeight;
			float width = (float)Screen.width;
			float scaleDifinHeight = (Screen.height/width);
			float scaleInW = 1.0f;
			// Image width as a fraction of screen width at full height, e.g. a 2:1 image on
			// 1920x1080 gives 2 × 0.5625 = 1.125.
			float actualScaleInW = (scaleInW*scaleFactor*scaleDifinHeight);

			float amountCutoffX = 0.5f-(actualScaleInW*0.5f);
			float remX = 0.5f + (actualScaleInW*0.5f);

			float amountCutoffY = 0.5f-(scaleInW*0.5f);
			float remY = 0.5f + (scaleInW*0.5f);

			float panOffsetX = 0;

			// Pans only when the image overflows both sides; there it overflows by 0.125, so
			// offsets stay within ±0.0625.
			if (amountCutoffX <= 0 && remX >= 1)
			{
				float amountToScroll = remX-amountCutoffX-1;
				panOffsetX = (0.5f-ref_point) * amountToScroll;
			}

			fullScreenImage.rectTransform.anchorMin = new Vector2(panOffsetX+amountCutoffX, amountCutoffY);
			fullScreenImage.rectTransform.anchorMax = new Vector2(panOffsetX+remX, remY);

			if (Input.GetKeyDown(KeyCode.Escape))
			{
				OnContinueButton();
			}
		}
	}
}
