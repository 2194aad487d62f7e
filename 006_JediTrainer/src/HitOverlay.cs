/*
 * Plays a one-second hit flash on its images and then deactivates itself. The no-argument
 * showOverlay fades only the centered color image. The positional overload pins the color and
 * white images to the left or right edge and fades both, the white one in half the time. iTween
 * calls the On...Updated methods by name as the tweens run, and OnTweenInComplete hides the object
 * when the color tween ends.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace JediTrainer
{
	public class HitOverlay : MonoBehaviour 
	{
		public RectTransform rectTransform;

		public Color toColor;
		public Color fromColor;
		private Color whiteToColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		private Color whiteFromColor = new Color(1.0f, 1.0f, 1.0f, 0.7f);

		public Image colorImage;
		public Image colorCenteredImage;
		public Image whiteImage;

		void Start () 
		{
		}
		
		void Update () 
		{
		
		}

		public enum POSITION 
		{
			LEFT,
			RIGHT
		}

		public void showOverlay()
		{
			gameObject.SetActive(true);

			colorCenteredImage.gameObject.SetActive(true);
			colorImage.gameObject.SetActive(false);
			whiteImage.gameObject.SetActive(false);
			
			// Stopping earlier tweens keeps a previous flash's completion callback from hiding
			// this one early.
			iTween.Stop(gameObject);
			Hashtable hash = new Hashtable();
			hash.Add("from", fromColor);
			hash.Add("to", toColor);
			hash.Add("time", 1.0f);
			hash.Add("easeType", iTween.EaseType.easeOutQuad);
			hash.Add("onupdate", "OnColorCenteredImageUpdated");
			hash.Add("oncomplete", "OnTweenInComplete");
			iTween.ValueTo(gameObject, hash);
		}

		public void showOverlay(POSITION position)
		{	
			gameObject.SetActive(true);
			
			colorCenteredImage.gameObject.SetActive(false);
			colorImage.gameObject.SetActive(true);
			whiteImage.gameObject.SetActive(true);
			
			// Only the x anchors change, so y keeps rectTransform's current anchors; LEFT sets
			// both min.x and max.x to 0, which pins both images to the left edge.
			Vector2 anchorMin = rectTransform.anchorMin;
			Vector2 anchorMax = rectTransform.anchorMax;
			
			if (position == POSITION.LEFT)
			{
				anchorMin.x = 0.0f;
				anchorMax.x = 0.0f;
			}
			else if (position == POSITION.RIGHT)
			{
				anchorMin.x = 1.0f;
				anchorMax.x = 1.0f;
			}
			
			whiteImage.rectTransform.anchorMin = anchorMin;
			whiteImage.rectTransform.anchorMax = anchorMax;
			colorImage.rectTransform.anchorMin = anchorMin;
			colorImage.rectTransform.anchorMax = anchorMax;
			
			iTween.Stop(gameObject);
			Hashtable hash = new Hashtable();
			hash.Add("from", fromColor);
			hash.Add("to", toColor);
			hash.Add("time", 1.0f);
			hash.Add("easeType", iTween.EaseType.easeOutQuad);
			hash.Add("onupdate", "OnColorImageUpdated");
			hash.Add("oncomplete", "OnTweenInComplete");
			
			Hashtable hash2 = new Hashtable();
			hash2.Add("from", whiteFromColor);
			hash2.Add("to", whiteToColor);
			hash2.Add("time", 0.5f);
			hash2.Add("easeType", iTween.EaseType.easeOutQuad);
			hash2.Add("onupdate", "OnWhiteImageUpdated");
			
			iTween.ValueTo(gameObject, hash);
			// Only the color tween has an oncomplete, so the object hides after 1 s; the white
			// fade from 0.7 alpha has already ended at 0.5 s.
			iTween.ValueTo(gameObject, hash2);
		}
		
		void OnColorCenteredImageUpdated(Color color)
		{
			colorCenteredImage.color = color;
		}
		
		void OnColorImageUpdated(Color color)
		{
			colorImage.color = color;
		}
		
		void OnWhiteImageUpdated(Color color)
		{
			whiteImage.color = color;
		}
		
		public void OnTweenInComplete()
		{
			gameObject.SetActive(false);
		}
	}
}
