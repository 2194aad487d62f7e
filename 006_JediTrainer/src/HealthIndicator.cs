/*
 * Flashes the attached Image in damageColor and fades it to transparent over 0.5 s through an
 * iTween value tween, whose updates land in OnColorUpdated.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace JediTrainer
{
	[RequireComponent(typeof(Image))]
	public class HealthIndicator : MonoBehaviour 
	{
		protected Image damageImage;

		public Color damageColor = Color.red;

		public void ShowDamage()
		{	
			// Stopping a running flash first keeps two tweens from writing the color at once, so
			// each hit restarts the fade.
			iTween.Stop(gameObject);
			
			damageImage.color = Color.clear;
			var toColor = damageColor;
			toColor.a = 0;
			
			Hashtable hash = new Hashtable();
			hash.Add("from", damageColor);
			hash.Add("to", toColor);
			hash.Add("time", 0.5f);
			hash.Add("easeType", iTween.EaseType.easeOutSine);
			hash.Add("onupdate", "OnColorUpdated");
			iTween.ValueTo(gameObject, hash);
		}

		void OnColorUpdated(Color color)
		{
			damageImage.color = color;
		}

		void Start () 
		{
			if (damageImage == null)
			{
				damageImage = GetComponent<Image>();
			}
			damageImage.color = Color.clear;
		}
		
		void Update () 
		{
		
		}
	}
}
