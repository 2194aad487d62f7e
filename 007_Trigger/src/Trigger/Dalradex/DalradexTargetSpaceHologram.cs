/*
 * Renders the scene as a hologram over the camera image while T drives a transition curve. When
 * active, the main camera culls everything. A hidden duplicate camera, which keeps the original
 * culling mask, renders the scene into its own texture, and OnPostRender blits that texture
 * through the hologram material. The material's colour, distortion, colour adjustment and
 * inherited flicker are updated each frame. When the transition returns to zero, the original mask
 * is restored.
 */
using UnityEngine;
using Trigger.Util;

namespace Trigger.Dalradex {

    public class DalradexTargetSpaceHologram : Flicker {
        [Header("Hologram Properties")]
        public Color HologramColor;
        public AnimationCurve HologramTransitionCurve;

        [Range(0, 1)]
        public float T;

        public Material DalradexTargetSpaceHologramMaterial;

        const float Saturation = 0.701f;
        const float Contrast = 0.317f;
        const float Brightness = 0.007f;

        #region Private

        float _prevHologramTransition;
        float _hologramTransition;

        Camera _camera;
        Camera _cameraDuplicate;

        LayerMask _originalMask;

        #endregion

        void Awake() {

            // Copies the material so this instance's shader values do not change the shared asset.
            DalradexTargetSpaceHologramMaterial = new Material(DalradexTargetSpaceHologramMaterial);

            _camera = GetComponent<Camera>();

            var camera2Go = new GameObject("camera-target-space-duplicate");
            camera2Go.transform.parent = _camera.gameObject.transform;
            _cameraDuplicate = camera2Go.AddComponent<Camera>();
            // The duplicate copies the main camera's settings, including its culling mask, before
            // the main camera's mask is set to zero in Update.
            _cameraDuplicate.CopyFrom(_camera);

            // The texture is sized to the screen at Awake and is not resized later. It is cleared
            // to transparent black so that only rendered objects show through the blit.
            _cameraDuplicate.targetTexture = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.Default);
            // Disabled so that it renders only when OnPostRender calls Render.
            _cameraDuplicate.enabled = false;
            _cameraDuplicate.clearFlags = CameraClearFlags.Color;
            _cameraDuplicate.backgroundColor = new Color(0f, 0f, 0f, 0f);

            _originalMask = _camera.cullingMask;
        }

        void OnPostRender() {

            if(_hologramTransition <= 0f) { return; }

            // The projection is copied every frame so the duplicate matches any change to the main
            // camera's projection.
            _cameraDuplicate.projectionMatrix = _camera.projectionMatrix;
            _cameraDuplicate.Render();

            // Sets the blit destination to the main camera's target, which is the screen when the
            // target is null.
            RenderTexture.active = _camera.targetTexture;
            SafeBlit(_cameraDuplicate.targetTexture, DalradexTargetSpaceHologramMaterial, false);
        }

        protected override void Update() {

            // Multiplying by 2 spreads a 0 to 1 curve over two phases. From 0 to 1 the colour and
            // distortion ramp in, and from 1 to 2 the alpha fades out.
            _hologramTransition = HologramTransitionCurve.Evaluate(T) * 2f;

            if(_hologramTransition <= 0f) {

                // The mask is restored only on the first frame the transition reaches zero, not on
                // every frame.
                if(_prevHologramTransition > 0f) {
                    _prevHologramTransition = 0f;
                    _camera.cullingMask = _originalMask;
                }

                return;
            }

            base.Update();

            // With nothing culled in, scene objects appear only through the hologram blit.
            _camera.cullingMask = 0;

            // For example, a transition of 0.5 gives alpha min(0.804, 1) = 0.804, 1.5 gives 0.5,
            // and 2 gives 0.
            HologramColor.a = Mathf.Min(0.804f, 1f - Mathf.Max(0f, _hologramTransition - 1f));
            DalradexTargetSpaceHologramMaterial.SetColor("_Color", Color.Lerp(Color.white, HologramColor, Mathf.Clamp01(_hologramTransition)));
            DalradexTargetSpaceHologramMaterial.SetFloat("_DistortionScale", Mathf.Clamp01(_hologramTransition));
            DalradexTargetSpaceHologramMaterial.SetVector("_HSBC", new Vector4(0f, Brightness, Contrast, Saturation));

            _prevHologramTransition = _hologramTransition;
        }

        // Renders the texture into the target with the provided material,
        // supports a flip in case the texture needs to be y-flipped
        public static void SafeBlit(RenderTexture src, Material mat, bool flip) {

            // The UV rect always covers the whole texture. One quad fills the 0 to 1 ortho
            // viewport for each material pass.
            Vector2 uvRectPosition = Vector2.zero;
            Vector2 uvRectSize = Vector2.one;

            mat.SetTexture("_MainTex", src);
            GL.PushMatrix();
            GL.LoadOrtho();
            for(int i = 0; i < mat.passCount; i++) {
                mat.SetPass(i);
                GL.Begin(GL.QUADS);
                GL.TexCoord2(uvRectPosition.x, uvRectPosition.y);
                GL.Vertex3(0.0f, flip ? 1f : 0f, 0f);
                GL.TexCoord2(uvRectPosition.x, uvRectPosition.y + uvRectSize.y);
                GL.Vertex3(0.0f, flip ? 0f : 1f, 0f);
                GL.TexCoord2(uvRectPosition.x + uvRectSize.x, uvRectPosition.y + uvRectSize.y);
                GL.Vertex3(1.0f, flip ? 0f : 1f, 0f);
                GL.TexCoord2(uvRectPosition.x + uvRectSize.x, uvRectPosition.y);
                GL.Vertex3(1.0f, flip ? 1f : 0f, 0f);
                GL.End();
            }
            GL.PopMatrix();
        }

        protected override void ApplyFlicker() {
            // Passes the inherited _flicker value to the hologram shader.
            DalradexTargetSpaceHologramMaterial.SetFloat("_Flicker", _flicker);
        }
    }
}
