/*
 * Fades a full-screen UI Image between two colors with iTween and announces when each fade
 * finishes. The public fade methods activate the object, set the alphas of fromColor and toColor,
 * and start a value tween. That tween finds its update and completion callbacks by method name on
 * this object. A fade-in-out chains the fade-out from the fade-in's completion, after a sustain
 * delay. OnFadeIn and OnFadeOut are static, so every listener hears every overlay's fades and has
 * to unsubscribe itself.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


namespace JediTrainer {

	public class ColorOverlay : MonoBehaviour {
		public Color fromColor = Color.green;
		
		public Color toColor = Color.white;

		public float fadeInSeconds = 0.15f;

		public float fadeOutSeconds = 0.45f;

		public float sustainSeconds = 0.15f;

		private Image fadeImage;

		private enum FadeTypes {
			FADE_IN,
			FADE_OUT,
			FADE_IN_OUT,
			NONE
		}

		/// <summary>
		/// Read by the completion handlers to decide whether to chain a fade-out or finish; NONE
		/// means idle.
		/// </summary>
		private FadeTypes currentFadeType;

		public delegate void FadeInDelegate();

		public static event FadeInDelegate OnFadeIn;

		public delegate void FadeOutDelegate();

		public static event FadeOutDelegate OnFadeOut;

		public void FadeInAndOut() {
			gameObject.SetActive(true);
			currentFadeType = FadeTypes.FADE_IN_OUT;
			// Alphas are overwritten on every call, so only the RGB of the inspector colors
			// matters.
			toColor.a = 1;
			fromColor.a = 0;
			fadeImage.color = Color.clear;
			doFadeIn();
		}

		public void FadeIn() {
			gameObject.SetActive(true);
			currentFadeType = FadeTypes.FADE_IN;	
			toColor.a = 1;
			fromColor.a = 0;		
			fadeImage.color = Color.clear;	
			doFadeIn();
		}

		public void FadeOut() {
			gameObject.SetActive(true);		
			currentFadeType = FadeTypes.FADE_OUT;
			toColor.a = 0;
			fromColor.a = 1;
			doFadeOut();
		}

		private void doFadeIn() {
			// Cancels any fade still running on this object so the new tween does not fight it.
			iTween.Stop(gameObject);

			var tween = new Hashtable();
			tween.Add("from", fromColor);
			tween.Add("to", toColor);
			tween.Add("time", fadeInSeconds);
			tween.Add("easeType", iTween.EaseType.easeOutSine);
			// iTween calls these handlers by name, so renaming them breaks the fade without any
			// compile error.
			tween.Add("onupdate", "OnColorUpdated");
			tween.Add("oncomplete", "OnTweenInComplete");

			iTween.ValueTo(gameObject, tween);
		}

		private void doFadeOut() {
			iTween.Stop(gameObject);

			var tween = new Hashtable();
			// Runs the colors in reverse, from toColor to fromColor; in a fade-in-out this takes
			// alpha from 1 back to 0.
			tween.Add("from", toColor);
			tween.Add("to", fromColor);
			tween.Add("time", fadeOutSeconds);
			tween.Add("easeType", iTween.EaseType.easeOutSine);
			tween.Add("onupdate", "OnColorUpdated");
			tween.Add("oncomplete", "OnTweenOutComplete");

			if (currentFadeType == FadeTypes.FADE_IN_OUT) {
				tween.Add("delay", sustainSeconds);
			}
			
			iTween.ValueTo(gameObject, tween);		
		}

		private void OnColorUpdated(Color color) {
			fadeImage.color = color;
		}

		private void OnTweenInComplete() {
			if (OnFadeIn != null) {
				OnFadeIn();
			}

			if (currentFadeType == FadeTypes.FADE_IN_OUT) {			
				doFadeOut();
			} else {
				// A plain fade-in ends by deactivating the object, which hides the image.
				gameObject.SetActive(false);
				currentFadeType = FadeTypes.NONE;
			}
		}

		private void OnTweenOutComplete() {
			if (OnFadeOut != null) {
				OnFadeOut();
			}
			gameObject.SetActive(false);
			currentFadeType = FadeTypes.NONE;
		}
		
		void Start () {
			// Caches the Image and starts hidden; each fade method re-activates the object.
			if (fadeImage == null) {
				fadeImage = GetComponent<Image>();
				gameObject.SetActive(false);	
			}
		}

		void Update () {

		}
	}
}
