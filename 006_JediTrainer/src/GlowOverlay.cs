/*
 * Drives the alpha of one overlay image and two glow images, which always fade together, using
 * colors cached from the images at Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JediTrainer
{
	public class GlowOverlay : MonoBehaviour 
	{
		public UnityEngine.UI.Image colorOverlay;
		public UnityEngine.UI.Image colorGlow;
		public UnityEngine.UI.Image whiteGlow;


		Color overlayColor;
		Color glowColor;
		Color whiteGlowColor;

		void Start () 
		{
			overlayColor = colorOverlay.color;
			glowColor = colorGlow.color;
			whiteGlowColor = whiteGlow.color;

			setGlowVal(0.0f);
		}
		
		void Update () 
		{
		
		}

		public void setOverlayVal(float val)
		{
			overlayColor.a = val;
			colorOverlay.color = overlayColor;
		}

		public void setGlowVal(float val)
		{
			glowColor.a = val;
			whiteGlowColor.a = val;
			colorGlow.color = glowColor;
			whiteGlow.color = whiteGlowColor;
		}

		public void setColor(Color color)
		{
			// Only caches the color; it shows once setOverlayVal or setGlowVal applies it, with
			// that call's alpha.
			overlayColor = color;
			glowColor = color;
		}
	}
}
