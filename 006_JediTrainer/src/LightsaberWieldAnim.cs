using UnityEngine;

namespace JediTrainer
{
	/// <summary>
	/// Under a colour flash the saber is put in place with its blade in, then the blade extends
	/// and completion is reported.
	/// </summary>
	public class LightsaberWieldAnim : LightsaberBaseAnim
	{
		public event LightsaberBaseAnim.AnimCompleteDelegate OnAnimComplete;

		public override void DoAnim ()
		{
			base.DoAnim ();
			lightsaber.RetractWithoutAnim ();

			fxManager.colorOverlay.fadeInSeconds = 0.15f;
			fxManager.colorOverlay.fadeOutSeconds = 0.45f;
			ColorOverlay.OnFadeIn += OnFlashFadeIn;
			fxManager.colorOverlay.FadeInAndOut ();
		}

		private void OnFlashFadeIn ()
		{
			ColorOverlay.OnFadeIn -= OnFlashFadeIn;
			lightsaber.container.SetActive (true);
			lightsaber.OnExtendComplete += OnExtendComplete;
			lightsaber.Extend ();
		}

		private void OnExtendComplete ()
		{
			lightsaber.OnExtendComplete -= OnExtendComplete;
			if (OnAnimComplete != null) {
				OnAnimComplete ();
			}
		}
	}
}
