/*
 * Controls the saber's handle skin, blade extension and humming sounds. Start applies the Jedi
 * skin, records the container's starting local position and collapses the blade. Extend and
 * Retract scale the blade's height with named iTween tweens whose completion callbacks arrive on
 * this object. The hum and swing loops start only once extension finishes, and they stop as soon
 * as retraction begins. Init must run before the hum plays, because Update reads saber speed from
 * the GyroController that Init finds.
 */
using System.Collections;
using UnityEngine;

namespace JediTrainer
{
	public class Lightsaber : MonoBehaviour {
		public SoundManager sounds;
		
		public GameObject container;

		public GameObject blade;

		public GameObject sithHandle;

		public GameObject jediHandle;

		public GameObject bladeColor;

		public AudioSource humSource;

		public AudioSource swingSource;

		public delegate void SaberExtendCompleteDelegate();

		public event SaberExtendCompleteDelegate OnExtendComplete;

		public delegate void SaberRetractCompleteDelegate();

		public event SaberRetractCompleteDelegate OnRetractComplete;

		public enum Skin {JEDI, SITH};

		private const float EXTEND_SECONDS = 0.25f;

		private const float RETRACT_SECONDS = 0.25f;

		private const string BLADE_TWEEN_NAME = "blade";

		private Vector3 initialPosition;

		private GyroController gController;

		private void Start() {
			SetSkin(Skin.JEDI);
			initialPosition = container.transform.localPosition;
			RetractWithoutAnim();			
		}

		public void Init() {
			this.gameObject.SetActive(true);
			gController = FindObjectOfType<GyroController>();
			if (gController == null) {
				throw new UnityException("Could not find GyroController in scene");
			}
		}

		void Update() {
			if (humSource.isPlaying) {
				// Pitch rises with speed and stops rising at a velocity of 150. At 75 the hum
				// plays at pitch 1.1 and the swing at 1.05, with swing volume 75/180 × 0.65 ≈
				// 0.27, reaching 0.65 at 180.
				humSource.pitch = 0.95f + Mathf.Min(gController.velocity / 150, 1) * 0.3f;
			}

			if (swingSource.isPlaying) {
				swingSource.pitch = 0.95f + Mathf.Min(gController.velocity / 150, 1) * 0.2f;
				swingSource.volume = Mathf.Min(gController.velocity / 180, 1) * 0.65f;
			}
		}

		public void SetSkin(Skin skin) {
			// Each skin shows one handle and tints the blade through the material's _TintColor
			// property.
			switch(skin) {
				case Skin.JEDI:
					sithHandle.SetActive(false);
					jediHandle.SetActive(true);
					bladeColor.GetComponent<Renderer>().material.SetColor("_TintColor",	Color.green);
				break;
				case Skin.SITH:
					sithHandle.SetActive(true);
					jediHandle.SetActive(false);
					bladeColor.GetComponent<Renderer>().material.SetColor("_TintColor", Color.red);
				break;
			}
		}

		public void ResetPosition() {
			container.transform.localPosition = initialPosition;
			AlignToCamera();
		}

		public void AlignToCamera() {		
			// Copies the camera's world pose, so the container's local offsets are measured from
			// the camera.
			gameObject.transform.rotation = Camera.main.transform.rotation;
			gameObject.transform.position = Camera.main.transform.position;	
		}

		public void Retract() {
			// Stopping the blade's tweens cancels an extend in progress, so its completion never
			// fires and the hum it would start never plays.
			iTween.Stop(blade);
			var tween = new Hashtable();
			tween.Add("y", 0f);
			tween.Add("time", RETRACT_SECONDS);
			tween.Add("name", BLADE_TWEEN_NAME);
			tween.Add("oncompletetarget", this.gameObject);
			tween.Add("oncomplete", "OnRetractTweenComplete");
			iTween.ScaleTo(blade, tween);			

			humSource.Stop();
			swingSource.Stop();

			sounds.lightsaberSounds.PlayClip(LightSaberSounds.SABER_RETRACT);
		}

		public void RetractWithoutAnim() {
			// A y scale of 0 collapses the blade while leaving it active.
			blade.transform.localScale = new Vector3(1, 0, 1);
			
		}

		public void ExtendWithoutAnim() {
			blade.transform.localScale = new Vector3(1, 1, 1);
		}

		public void Extend() {
			iTween.Stop(blade);
			var tween = new Hashtable();
			tween.Add("y", 1f);
			tween.Add("time", EXTEND_SECONDS);
			tween.Add("name", BLADE_TWEEN_NAME);
			tween.Add("easetype", iTween.EaseType.linear);
			tween.Add("oncompletetarget", this.gameObject);
			tween.Add("oncomplete", "OnExtendTweenComplete");

			iTween.ScaleTo(blade, tween);

			sounds.lightsaberSounds.PlayClip(LightSaberSounds.SABER_EXTEND);
		}

		private void OnExtendTweenComplete() {
			humSource.clip = sounds.lightsaberSounds.hum;
			humSource.Play();

			swingSource.clip = sounds.lightsaberSounds.swingHum;
			// The swing loop starts silent; Update raises its volume with saber speed.
			swingSource.volume = 0;
			swingSource.Play();

			// OnExtendComplete is raised without a null check, so a handler must be attached
			// before any extend finishes.
			OnExtendComplete();
		}

		private void OnRetractTweenComplete() {
			// Unlike the extend event, nothing in the game listens for this one.
			if (OnRetractComplete != null) OnRetractComplete();
		}
	}
}
