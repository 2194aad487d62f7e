/*
 * Plays a saber put-away sequence hidden behind a quick screen flash. DoAnim shows the blade fully
 * extended, puts the saber back at its reset pose dropped 2 units, and starts a 0.15 second flash
 * in and out. When the flash peaks, OnFlashFadeIn starts the container's move and rotate tweens
 * and retracts the blade after 0.35 seconds. The end of the delayed move raises OnAnimComplete.
 */
using System.Collections;
using JediTrainer.Internal;
using UnityEngine;

namespace JediTrainer
{
	public class LightsaberRetractAnim : LightsaberBaseAnim {

		public event LightsaberBaseAnim.AnimCompleteDelegate OnAnimComplete;
		
		public override void DoAnim() {
			base.DoAnim();
			lightsaber.ExtendWithoutAnim();
			lightsaber.ResetPosition();			
			
			// Translate works in the container's own space, so this lowers it relative to its
			// reset position.
			lightsaber.container.transform.Translate(0.0f, -2.0f, 0.0f);
		
			lightsaber.container.transform.localRotation = Quaternion.Euler(new Vector3(5.0f, 0.0f, 0.0f));

			fxManager.colorOverlay.fadeInSeconds = 0.15f;
			fxManager.colorOverlay.fadeOutSeconds = 0.15f;
			// The flash's static fade-in event starts the next stage. The handler removes itself
			// at once, so later flashes from any overlay don't run it again.
			ColorOverlay.OnFadeIn += OnFlashFadeIn;
			fxManager.colorOverlay.FadeInAndOut();
		}

		private void OnFlashFadeIn() {
			ColorOverlay.OnFadeIn -= OnFlashFadeIn;
			lightsaber.container.SetActive(true);

			var initTween = new Hashtable();
			// Targets are read from the container's position at the flash peak, after DoAnim's
			// drop.
			initTween.Add("z", lightsaber.container.transform.localPosition.z + 0.5f);
			initTween.Add("y", lightsaber.container.transform.localPosition.y + 1.5f);
			initTween.Add("time", 0.75f);
			initTween.Add("islocal", true);
			initTween.Add("oncompletetarget", this.gameObject);
			initTween.Add("oncomplete", "OnInitTweenComplete");

			iTween.MoveTo(lightsaber.container, initTween);

			var rotateTween = new Hashtable();
			rotateTween.Add("x", 65f);
			rotateTween.Add("time", 0.75f);
			rotateTween.Add("islocal", true);		

			iTween.RotateTo(lightsaber.container, rotateTween);

			var bldTween = new Hashtable();
			bldTween.Add("y", lightsaber.container.transform.localPosition.y - 0.75f);
			bldTween.Add("time", 0.5f);
			bldTween.Add("easeType", iTween.EaseType.easeOutCubic);
			bldTween.Add("oncompletetarget", this.gameObject);
			bldTween.Add("oncomplete", "OnRetractTweenComplete");
			bldTween.Add("delay", 0.5f);
			bldTween.Add("islocal", true);

			// MoveFrom starts the container 0.75 lower and moves it back after a 0.5 second delay,
			// so its completion, about one second after the flash peak, ends the animation.
			iTween.MoveFrom(lightsaber.container, bldTween);

			var bldRotTween = new Hashtable();
			bldRotTween.Add("z", 35f);
			bldRotTween.Add("x", 20f);
			bldRotTween.Add("time", 0.5f);
			bldRotTween.Add("easeType", iTween.EaseType.easeOutCubic);
			bldRotTween.Add("delay", 0.5f);
			bldRotTween.Add("islocal", true);

			iTween.RotateTo(lightsaber.container, bldRotTween);
			// Retraction starts before the delayed tweens begin at 0.5 seconds.
			Invoke("retractBlade", 0.35f);
		}

		private void retractBlade() {
			lightsaber.Retract();
		}

		private void OnRetractTweenComplete() {
			OnAnimComplete();
		}
	}
}
