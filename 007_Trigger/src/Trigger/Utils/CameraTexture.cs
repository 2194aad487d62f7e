using UnityEngine;
using UnityEngine.UI;

namespace Trigger.Utils
{
	/// <summary>
	/// Maps Vuforia's video background texture onto CameraMaterial every frame, cropped to the
	/// screen's aspect ratio.
	/// </summary>
	public class CameraTexture : MonoBehaviour
	{
		public RawImage CamImage;
		public Material CameraMaterial;

		protected void Awake()
		{
			// On device the shader's ROTATE_ON variant is used. The math below then treats the
			// image as rotated, with x and y swapped.
			if (!Application.isEditor) CameraMaterial.EnableKeyword("ROTATE_ON");
		}

		/// <summary>
		/// Returns a pixel rect inside the video image. corner and size are fractions (0..1) of the
		/// visible area.
		/// </summary>
		Rect CalcVisibleVideoTexture(Vector2 corner, Vector2 size)
		{
			Vuforia.VuforiaRenderer.VideoTextureInfo info = Vuforia.VuforiaRenderer.Instance.GetVideoTextureInfo();

			float xMin = 0;
			float xMax = info.imageSize.x;
			float yMin = 0;
			float yMax = info.imageSize.y;

			if (Application.isEditor)
			{
				float frameAspect = (float)info.imageSize.x / (float)info.imageSize.y;
				float cameraAspect = (float)Screen.width / (float)Screen.height;

				if (frameAspect > cameraAspect) // frame is wider than container so frame left/right bounds are cropped to camera aspect ratio
				{
					// For example, a 1280x720 frame (1.78) on a 4:3 screen (1.33): width = 960,
					// cropX = 320, giving x from 160 to 1120.
					float width = (yMax - yMin) * cameraAspect;
					float cropX = (xMax - xMin) - width;
					xMin += cropX / 2f;
					xMax -= cropX / 2f;
				}
				else if (frameAspect < cameraAspect) // frame is narrower than container so frame top/bottom bounds are cropped to camera aspect ratio
				{
					float height = (xMax - xMin) / cameraAspect;
					float cropY = (yMax - yMin) - height;
					yMin += cropY / 2f;
					yMax -= cropY / 2f;
				}
			}
			else
			{
				// The ratio is inverted because the image is shown rotated on device.
				float frameAspect = (float)info.imageSize.y / (float)info.imageSize.x;
				float cameraAspect = (float)Screen.width / (float)Screen.height;

				if (frameAspect > cameraAspect) // frame is taller than container so frame top/bottom bounds are cropped to camera aspect ratio
				{
					float height = (xMax - xMin) * cameraAspect;
					float cropY = (yMax - yMin) - height;
					yMin += cropY / 2f;
					yMax -= cropY / 2f;
				}
				else if (frameAspect < cameraAspect) // frame is shorter than container so frame left/right bounds are cropped to camera aspect ratio
				{
					float width = (yMax - yMin) / cameraAspect;
					float cropX = (xMax - xMin) - width;
					xMin += cropX / 2f;
					xMax -= cropX / 2f;
				}
			}

			// now trim by corner and size
			if (Application.isEditor)
			{
				float width = xMax - xMin;
				float height = yMax - yMin;
				xMin = xMin + corner.x * width;
				xMax = xMin + size.x * width;
				// y is taken from the top, so corner.y moves down from yMax.
				yMax = yMax - corner.y * height;
				yMin = yMax - size.y * height;
			}
			else
			{
				float height = yMax - yMin;
				float width = xMax - xMin;
				// On device, screen y runs along image x from xMax, and screen x runs along image
				// y.
				xMax = xMax - corner.y * width;
				xMin = xMax - size.y * width;
				yMin = yMin + corner.x * height;
				yMax = yMin + size.x * height;
			}

			// round values to whole pixels
			return new Rect(Mathf.Round(xMin), Mathf.Round(yMin), Mathf.Round(xMax - xMin), Mathf.Round(yMax - yMin));
		}

		public void ApplyVideoTextureToMaterial(Material material, Vector2 corner, Vector2 size)
		{
			
			Texture nativeTexture = Vuforia.VuforiaRenderer.Instance.VideoBackgroundTexture;

			Vuforia.VuforiaRenderer.VideoTextureInfo info = Vuforia.VuforiaRenderer.Instance.GetVideoTextureInfo();
			// avoid textures with 0 pixels
			if (info.textureSize.x == 0 || info.textureSize.y == 0)
			{
				return;
			}

			Rect r = CalcVisibleVideoTexture(corner, size);

			// UVs divide by textureSize, which can exceed imageSize. Starting at yMax with a
			// negative y scale flips the image vertically.
			Vector2 offset = new Vector2(r.xMin / info.textureSize.x, r.yMax / info.textureSize.y);
			Vector2 scale = new Vector2(r.width / info.textureSize.x, -r.height / info.textureSize.y);

			material.SetTexture("_VideoTex", nativeTexture);
			material.SetTextureOffset("_VideoTex", offset);
			material.SetTextureScale("_VideoTex", scale);

			Vector4 texelSize = new Vector4(1.0f / info.textureSize.x, 1.0f / info.textureSize.y, 0, 0);
			material.SetVector("_TexelSize", texelSize);
		}

		protected void Update()
		{
			ApplyVideoTextureToMaterial(CameraMaterial, Vector2.zero, Vector2.one);
		}
	}
}
