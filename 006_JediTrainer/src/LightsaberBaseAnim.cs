/*
 * Keeps the lightsaber aligned to the camera each frame, while the overridable DoAnim styles the
 * saber for the current theme and resets it before an animation.
 */
using UnityEngine;

namespace JediTrainer
{
	public class LightsaberBaseAnim : MonoBehaviour
	{
		public delegate void AnimCompleteDelegate ();

		public FXManager fxManager;
		public Lightsaber lightsaber;

		void Start ()
		{
		}

		void Update ()
		{
			lightsaber.AlignToCamera ();
		}

		public virtual void DoAnim ()
		{
			// Themes other than JEDI and SITH leave the skin and overlay color unchanged.
			switch (fxManager.themeController.CurrentTheme) {
			case THEME.JEDI:
				lightsaber.SetSkin (Lightsaber.Skin.JEDI);
				fxManager.colorOverlay.fromColor = Color.green;
				break;
			case THEME.SITH:
				lightsaber.SetSkin (Lightsaber.Skin.SITH);
				fxManager.colorOverlay.fromColor = Color.red;
				break;
			}

			// Stopping tweens before ResetPosition keeps a running tween from moving the container
			// again after the reset.
			iTween.Stop (lightsaber.container);
			lightsaber.ResetPosition ();
		}
	}
}
