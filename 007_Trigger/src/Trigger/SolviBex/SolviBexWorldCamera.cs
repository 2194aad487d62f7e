/*
 * Composites a character camera's render over the video camera's output with post effects, each
 * time the video camera's PostRenderHook fires. Awake makes this camera render into an off-screen
 * texture sized to the screen and allocates full-size and quarter-size work buffers. Update keeps
 * its projection matched to the main camera. RenderComposite builds a saturation mask from layer
 * 24 and adds a blurred back glow. It then either runs the hologram, chromatic-aberration and
 * bloom passes plus a layer-25 overlay, or just composites the camera image and bloom. Each pass
 * redirects RenderTexture.active and blends its result back into the buffer that was active on
 * entry.
 */
using UnityEngine;

namespace Trigger.SolviBex
{	
	[RequireComponent(typeof(Camera))]
	public class SolviBexWorldCamera : MonoBehaviour {

		public SolviBexVideoCamera VideoCamera;
		public CharacterEffectProfile CharacterProfile;

		[Header("Materials")]
		public Material CompositeMaterial;
		public Material ChromaticAberrationMaterial;
		public Material CopyMaterial;
		public Material HologramMaterial;
		public Material BloomThresholdMaterial;
		public Material BloomCompositeMaterial;
		public Material BloomMaterial;
		public Material BackGlowBlurMaterial;
		public Material BackGlowBlurPrepassMaterial;

		private RenderTexture _hologramRenderTexture;
		private RenderTexture _thresholdBuffer;
		private RenderTexture _chromaticAberrationTexture;
		private RenderTexture _bloomBuffer1;
		private RenderTexture _bloomBuffer2;
		private RenderTexture _defaultBuffer;
		private RenderTexture _saturationMask;

		private int _maxResolutionx;
		private int _maxResolutiony;

		private Camera _camera;
		private Camera _saturationMaskCamera;
		
		private CharacterEffectProfile _defaultCharacterProfile;

		protected void Awake()
		{
			InitializeProfile ();
			_camera = GetComponent<Camera> ();
			_maxResolutionx = Screen.width;
			_maxResolutiony = Screen.height;		

			// The camera renders only into this texture, not to the screen, and RenderComposite
			// reads it as the character image.
			_camera.targetTexture = new RenderTexture( _maxResolutionx, _maxResolutiony, 24, RenderTextureFormat.Default );     

			// OnEnable later removes and re-adds this handler, so it stays attached exactly once.
			VideoCamera.PostRenderHook += RenderComposite;

			// A copy is made so the SetTexture calls in the blits change this instance, not the
			// assigned material.
			CopyMaterial = new Material(CopyMaterial);

			_hologramRenderTexture = new RenderTexture( _maxResolutionx, _maxResolutiony, 24, RenderTextureFormat.Default );
			_thresholdBuffer = new RenderTexture( _maxResolutionx, _maxResolutiony, 24, RenderTextureFormat.Default );
			_chromaticAberrationTexture = new RenderTexture( _maxResolutionx, _maxResolutiony, 24, RenderTextureFormat.Default );
			// Blur buffers are a quarter of each screen dimension with integer truncation, e.g.
			// 1920x1080 gives 480x270, which keeps the repeated blur passes small.
			_bloomBuffer1 = new RenderTexture( _maxResolutionx / 4, _maxResolutiony / 4, 24, RenderTextureFormat.Default );
			_bloomBuffer2 = new RenderTexture( _maxResolutionx / 4, _maxResolutiony / 4, 24, RenderTextureFormat.Default );
			_saturationMask = new RenderTexture( _maxResolutionx, _maxResolutiony, 24, RenderTextureFormat.Default );
		}

		private void InitializeProfile()
		{
			// This fallback profile is built once and used whenever no CharacterProfile is
			// assigned: hologram off, zero back-glow opacity and intensity, and glow limited to
			// sabers.
			if (null == _defaultCharacterProfile) {
				_defaultCharacterProfile = ScriptableObject.CreateInstance<CharacterEffectProfile> ();

				_defaultCharacterProfile.DistortionScale = 30.0f;
				_defaultCharacterProfile.DistortionFrequency = 4.0f;
				_defaultCharacterProfile.DoHologram = false;
				_defaultCharacterProfile.BloomPasses = 5;
				_defaultCharacterProfile.BloomThreshold = 1;
				_defaultCharacterProfile.BloomSpread = 0.6f;
				_defaultCharacterProfile.BloomIntensity = 1.4f;
				_defaultCharacterProfile.BackGlowPasses = 5;
				_defaultCharacterProfile.BackGlowSpread = 0.2f;
				_defaultCharacterProfile.BackGlowIntensity = 0.0f;
				_defaultCharacterProfile.BackGlowOpacity = 0.0f;
				_defaultCharacterProfile.BackGlowColor = Color.blue;				
				_defaultCharacterProfile.LightsaberColor = Color.blue;
				_defaultCharacterProfile.OnlyGlowSabers = true;
			}

			if (null == CharacterProfile) CharacterProfile = _defaultCharacterProfile;
		}

		protected void Update( )
		{
			// Copying the main camera's projection each frame keeps the character render aligned
			// with the AR view.
			_camera.projectionMatrix = Camera.main.projectionMatrix;
		}
		
		void RenderComposite(Vector2 corner, Vector2 size, bool flip)
		{
			// With flip set, the camera renders here before compositing; otherwise its target
			// texture holds whatever it last rendered.
			if(flip)
			{
				_camera.Render();			
			}
			// The target active on entry is remembered so every pass can blend back into it, and
			// it is restored at the end.
			_defaultBuffer = RenderTexture.active;

			if (null == CharacterProfile) {
				CharacterProfile = _defaultCharacterProfile;
			}

			if ( CharacterProfile.DoHologram )
			{
				RenderSaturationMask();
				BackGlowPass(corner, size, flip);
				// The hologram is drawn unflipped into its own texture, and the flip is applied
				// once when the chromatic-aberration pass copies it out.
				HologramPass(corner, size, false);
				ChromaticAbberationPass(corner, size, flip);
				BloomPass(corner, size, flip);
				RenderPostHologram(corner, size, flip);
			}
			else
			{
				RenderSaturationMask();
				BackGlowPass(corner, size, flip);
				SafeBlit(_camera.targetTexture, CompositeMaterial, corner, size, flip);
				BloomPass(corner, size, flip);
			}

			RenderTexture.active = _defaultBuffer;
		}

		private void BackGlowPass(Vector2 corner, Vector2 size, bool flip)
		{
			// The glow source goes into the quarter-size buffer, first cleared to transparent
			// black.
			RenderTexture.active = _bloomBuffer1;
			GL.Clear( false, true, new Color(0.0f, 0.0f, 0.0f, 0.0f) );	

			BackGlowBlurMaterial.SetFloat("_Spread", CharacterProfile.BackGlowSpread);
			BackGlowBlurMaterial.SetFloat("_Intensity", CharacterProfile.BackGlowIntensity);
			BackGlowBlurPrepassMaterial.SetFloat("_Opacity", CharacterProfile.BackGlowOpacity);
			BackGlowBlurPrepassMaterial.SetColor("_Color", CharacterProfile.BackGlowColor);

			BackGlowBlurPrepassMaterial.SetTexture ("_LightsaberMask", _saturationMask);
			BackGlowBlurPrepassMaterial.SetColor ("_LightsaberColor", CharacterProfile.LightsaberColor);
			// OnlyGlowSabers feeds the prepass from the saturation mask instead of the full camera
			// image, so only layer-24 content glows.
			if(CharacterProfile.OnlyGlowSabers)
			{				
				SafeBlit( _saturationMask, BackGlowBlurPrepassMaterial, corner, size, false);
			} else
			{
				SafeBlit( _camera.targetTexture, BackGlowBlurPrepassMaterial, corner, size, false);
			}			

			// Ping-pong blur: each pass reads buffer1 into buffer2 and then swaps them, so after
			// the loop buffer1 holds the latest result; with zero passes it holds the unblurred
			// prepass.
			for(int i=0 ; i < CharacterProfile.BackGlowPasses ; i++)
			{
				RenderTexture.active = _bloomBuffer2;
				GL.Clear( false, true, new Color(0.0f, 0.0f, 0.0f, 0.0f) );
				SafeBlit( _bloomBuffer1, BackGlowBlurMaterial, corner, size, false);

				RenderTexture tmp = _bloomBuffer1;
				_bloomBuffer1 = _bloomBuffer2;
				_bloomBuffer2 = tmp;
			}

			RenderTexture.active = _defaultBuffer;
			// Only this final copy into the entry buffer honours flip.
			SafeBlit(_bloomBuffer1, CopyMaterial, corner, size, flip);			
		}

		void HologramPass(Vector2 corner, Vector2 size, bool flip)
		{
			Vector3[] uv2 = new Vector3[4];
			
			// Each viewport corner of the region is projected onto the plane z = -150, and the
			// four points go to the shader as a second UV set.
			uv2[0] = InterlacedIntersect(new Vector2(corner.x, corner.y), -150.0f);
			uv2[1] = InterlacedIntersect(new Vector2(corner.x + size.x, corner.y), -150.0f);
			uv2[2] = InterlacedIntersect(new Vector2(corner.x, corner.y + size.y), -150.0f);
			uv2[3] =  InterlacedIntersect(new Vector2(corner.x + size.x, corner.y + size.y), -150.0f);


			// x and y stay in world space, while z is replaced by the point's depth in this
			// camera's local space.
			uv2[0].z = transform.InverseTransformPoint(uv2[0]).z;
			uv2[1].z = transform.InverseTransformPoint(uv2[1]).z;
			uv2[2].z = transform.InverseTransformPoint(uv2[2]).z;
			uv2[3].z = transform.InverseTransformPoint(uv2[3]).z;

			// Raising the noise to the fourth power pushes mid values down: noise 0.5 gives
			// 0.0625, which times the default DistortionScale of 30 is about 1.9.
			HologramMaterial.SetFloat("_Distortion", Mathf.Pow(Mathf.PerlinNoise(Time.time * CharacterProfile.DistortionFrequency, 0.0f) , 4.0f) * CharacterProfile.DistortionScale);
			// The scan lines wrap at different speeds and periods; at time 1 the first is
			// Repeat(-0.3, 1.2) = 0.9.
			HologramMaterial.SetFloat("_ScanLine", Mathf.Repeat(-Time.time * 0.3f, 1.2f) );
			HologramMaterial.SetFloat("_ScanLine2", Mathf.Repeat(-Time.time * 0.75f, 1.3f) );
			HologramMaterial.SetFloat("_ScanLine3", Mathf.Repeat(-Time.time * 0.25f, 1.0f) );
			// Flicker1 stays between 0.75 and 1, and Flicker2 sits around 0.4 to 0.65, since the
			// squared noise product is scaled by 0.25.
			HologramMaterial.SetFloat("_Flicker1", Mathf.Clamp01( 0.75f + Mathf.Pow(Mathf.PerlinNoise(Time.time * 2.3f, Time.time * 4.3f), 4.0f)));
			HologramMaterial.SetFloat("_Flicker2", Mathf.Clamp01( 0.4f + Mathf.Pow(Mathf.PerlinNoise(Time.time * 4.1f, Time.time * 6.3f) * Mathf.PerlinNoise(Time.time * 6.7f, Time.time * 4.7f), 2.0f) * 0.25f));

			HologramMaterial.SetTexture ("_SaturationMask", _saturationMask);
		
			RenderTexture.active = _hologramRenderTexture;
			GL.Clear( false, true, new Color(0.0f, 0.0f, 0.0f, 0.0f) );
			
			InterlacedBlit(_camera.targetTexture, HologramMaterial, corner, size, flip, uv2);
		}

		private void ChromaticAbberationPass(Vector2 corner, Vector2 size, bool flip)
		{
			RenderTexture.active = _defaultBuffer;
			SafeBlit(_hologramRenderTexture, ChromaticAberrationMaterial, corner, size, flip);
		}
	
		private void BloomPass(Vector2 corner, Vector2 size, bool flip)
		{
			// Bloom comes only from the saturation mask: it is thresholded at full size and then
			// copied down into the quarter-size buffer before blurring.
			RenderTexture.active = _thresholdBuffer;
			GL.Clear( false, true, new Color(0.0f, 0.0f, 0.0f, 0.0f) );	

			BloomThresholdMaterial.SetFloat ("_Threshold", CharacterProfile.BloomThreshold);
			SafeBlit(_saturationMask, BloomThresholdMaterial, corner, size, false);

			RenderTexture.active = _bloomBuffer1;
			GL.Clear( false, true, new Color(0.0f, 0.0f, 0.0f, 0.0f) );			
			SafeBlit(_thresholdBuffer, CopyMaterial, corner, size, false);

			BloomMaterial.SetFloat("_Spread", CharacterProfile.BloomSpread);

			// This is the same ping-pong as the back glow; BloomSpread is set once before the loop
			// because it does not change between passes.
			for(int i=0 ; i < CharacterProfile.BloomPasses ; i++)
			{
				RenderTexture.active = _bloomBuffer2;
				GL.Clear( false, true, new Color(0.0f, 0.0f, 0.0f, 0.0f) );
				SafeBlit( _bloomBuffer1, BloomMaterial, corner, size, false);

				RenderTexture tmp = _bloomBuffer1;
				_bloomBuffer1 = _bloomBuffer2;
				_bloomBuffer2 = tmp;
			}

			RenderTexture.active = _defaultBuffer;

			BloomCompositeMaterial.SetFloat("_Intensity", CharacterProfile.BloomIntensity);
			SafeBlit(_bloomBuffer1, BloomCompositeMaterial, corner, size, flip);
		}

		private void RenderPostHologram( Vector2 corner, Vector2 size, bool flip )
		{
			RenderTexture target = _hologramRenderTexture;
			RenderTexture.active = target;

			GL.Clear( false, true, new Color(0.0f, 0.0f, 0.0f, 0.0f) );	
			int oldMask = _camera.cullingMask;
			RenderTexture oldTarget = _camera.targetTexture;
			// Only layer 25 is rendered into the reused hologram texture, after bloom, and then
			// the culling mask and target are restored so later renders see the normal settings.
			_camera.cullingMask = 1 << 25;
			_camera.targetTexture = target;
			_camera.Render();
			_camera.cullingMask = oldMask;
			_camera.targetTexture = oldTarget;

			RenderTexture.active = _defaultBuffer;

			SafeBlit(target, CopyMaterial, corner, size, flip);
		}
		
		private Vector3 InterlacedIntersect(Vector2 viewportPos, float intersectZ)
		{
			Ray cast = _camera.ViewportPointToRay(viewportPos);
			// Solves origin.z + t * direction.z = intersectZ for t; a ray parallel to the plane,
			// with direction.z of 0, divides by zero.
			float intersectScalar = (intersectZ - cast.origin.z) / cast.direction.z;
			return cast.origin + cast.direction * intersectScalar;
		}
		
		/// <summary>
		/// Draws a quad over the whole ortho target for each material pass. Its primary UVs span
		/// corner to corner + size of src, and its second UV set takes uv2 with index 0 at BL, 1 at
		/// BR, 2 at TL and 3 at TR. flip swaps the vertical vertex positions.
		/// </summary>
		public static void InterlacedBlit( RenderTexture src, Material mat, Vector2 corner, Vector2 size, bool flip, Vector3[] uv2)
		{
			mat.SetTexture("_MainTex", src);			
			GL.PushMatrix();
			GL.LoadOrtho();
			for (int i=0 ; i < mat.passCount ; i++)
			{
				mat.SetPass(i);			
				GL.Begin(GL.QUADS);
				GL.Begin(GL.QUADS);
				GL.TexCoord2(corner.x						, corner.y);				
				GL.MultiTexCoord(1,uv2[0]);
				GL.Vertex3(0.0f						, flip ? 1.0f : 0.0f						, 0.0f); // BL
				GL.TexCoord2(corner.x						, corner.y + size.y);
				GL.MultiTexCoord(1,uv2[2]);
				GL.Vertex3(0.0f						, flip ? 0.0f : 1.0f						, 0.0f); // TL
				GL.TexCoord2(corner.x + size.x				, corner.y + size.y);
				GL.MultiTexCoord(1,uv2[3]);
				GL.Vertex3(1.0f						, flip ? 0.0f : 1.0f						, 0.0f); // TR
				GL.TexCoord2(corner.x + size.x				, corner.y);
				GL.MultiTexCoord(1,uv2[1]);
				GL.Vertex3(1.0f						, flip ? 1.0f : 0.0f						, 0.0f); // BR
				GL.End();
				GL.End();
			}
			
			GL.PopMatrix();
		}
		
		/// <summary>
		/// Draws the region corner to corner + size of src through every pass of mat, stretched
		/// across whatever RenderTexture is active; flip mirrors it vertically by swapping the
		/// vertex y values.
		/// </summary>
		public static void SafeBlit( RenderTexture src, Material mat, Vector2 corner, Vector2 size, bool flip)
		{
			mat.SetTexture("_MainTex", src);			
			GL.PushMatrix();
			GL.LoadOrtho();
			for (int i=0 ; i < mat.passCount ; i++)
			{
				mat.SetPass(i);			
				GL.Begin(GL.QUADS);
				GL.TexCoord2(corner.x						, corner.y);				
				GL.Vertex3(0.0f						, flip ? 1.0f : 0.0f						, 0.0f); // BL
				GL.TexCoord2(corner.x						, corner.y + size.y);
				GL.Vertex3(0.0f						, flip ? 0.0f : 1.0f						, 0.0f); // TL
				GL.TexCoord2(corner.x + size.x				, corner.y + size.y);
				GL.Vertex3(1.0f						, flip ? 0.0f : 1.0f						, 0.0f); // TR
				GL.TexCoord2(corner.x + size.x				, corner.y);
				GL.Vertex3(1.0f						, flip ? 1.0f : 0.0f						, 0.0f); // BR
				GL.End();
			}
			
			GL.PopMatrix();
		}

		private void OnEnable()
		{
			// Removing before adding keeps exactly one subscription, whether or not Awake already
			// added one.
			VideoCamera.PostRenderHook -= RenderComposite;
			VideoCamera.PostRenderHook += RenderComposite;
		}

		private void OnDisable()
		{						
			VideoCamera.PostRenderHook -= RenderComposite;
			_hologramRenderTexture.Release();
			_bloomBuffer1.Release();
			_bloomBuffer2.Release();
			_chromaticAberrationTexture.Release();
			_thresholdBuffer.Release();
			// This is set only once RenderComposite has run, and it is null when the screen was
			// the active target.
			if (_defaultBuffer) {
				_defaultBuffer.Release ();
			}
			_saturationMask.Release ();
			
			_hologramRenderTexture = null;
			_bloomBuffer1 = null;
			_bloomBuffer2 = null;
			_chromaticAberrationTexture = null;
			_thresholdBuffer = null;
			_defaultBuffer = null;
			_saturationMask = null;
		}
		
		private void RenderSaturationMask()
		{
			int oldMask = _camera.cullingMask;
			RenderTexture oldTarget = _camera.targetTexture;
			// Only layer 24 is rendered into the saturation mask, which the glow, bloom and
			// hologram passes read; the camera's mask and target are restored afterwards.
			_camera.cullingMask = 1 << 24;
			_camera.targetTexture = _saturationMask;
			_camera.Render();
			_camera.cullingMask = oldMask;
			_camera.targetTexture = oldTarget;
		}
		
		/// <summary>
		/// This changes the profile object itself, so anything else holding the same profile sees
		/// the change too.
		/// </summary>
		public void setHologram(bool val) {
			CharacterProfile.DoHologram = val;
		}
	}
}
