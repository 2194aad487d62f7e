/*
 * Shows the first camera that is not front facing as this object's material texture, after forcing
 * portrait orientation. PlayTexture starts the feed and StopTexture halts it only while it is
 * playing.
 */
using UnityEngine;

namespace JediTrainer
{
	public class CamTexture : MonoBehaviour 
	{
		WebCamTexture webCamTexture;
		
		public void PlayTexture()
		{
			Screen.orientation = ScreenOrientation.Portrait;
			
			foreach (WebCamDevice device in WebCamTexture.devices)
			{
				if (!device.isFrontFacing)
				{
					int width = 1024;
					int height = 1024;
					int fps = 30;
					
					// Android requests 128x128 at 20 fps instead of 1024x1024 at 30.
					if (Application.platform == RuntimePlatform.Android)
					{
						width = height = 128;
						fps = 20;
					}
					
					webCamTexture = new WebCamTexture(device.name, width, height, fps);
					this.GetComponent<Renderer>().material.mainTexture = webCamTexture;
					webCamTexture.Play();
					return;
				}
			}
		}

		public void StopTexture()
		{
			if (webCamTexture != null && webCamTexture.isPlaying)
			{	
				webCamTexture.Stop();
			}
		}
	}
}
