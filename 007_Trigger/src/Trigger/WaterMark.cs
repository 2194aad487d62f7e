/*
 * Draws a watermark texture over the current render target with immediate-mode GL, for photos and
 * for video. One instance is kept in Awake, and later copies destroy themselves. It owns the
 * textures and a private copy of the material, and the static Render methods return without
 * drawing until it exists. Rects given in reference pixels are divided by Config.ReferenceWidth
 * and Config.ReferenceHeight into the 0 to 1 space set up by GL.LoadOrtho.
 */
using UnityEngine;

namespace Trigger
{
    public class WaterMark : MonoBehaviour
    {
        /// <summary>
        /// For Photo. Check WaterMark Png
        /// </summary>
        static Rect _watermarkPhotoRect = new Rect(0f, 0f, 917f, 100f);
        /// <summary>
        /// For Phone. Playing video in 750 x 1334 resolution
        /// </summary>
        static Rect _watermarkVideoRect = new Rect(0f, 1334f, 750f, -160);

        [SerializeField]
        private Texture2D _photoTexture;

        [SerializeField]
        private Texture2D _videoTexture;

        [SerializeField]
        private Material _alphaMat;

        private static WaterMark _instance;

        void Awake()
        {
            if (_instance != null)
            {
                Destroy(gameObject);
                return;
            }
            _instance = this;
            // Copies the material so that setting mainTexture in SafeBlit changes this copy rather
            // than the shared asset.
            _alphaMat = new Material(_alphaMat);

        }

        public static void RenderToPhoto()
        {
            if (_instance == null)
            {
                return;
            }

            Rect src = new Rect();
            // Converts reference pixels to the 0 to 1 ortho range. A rect exactly as wide as
            // ReferenceWidth gives a width of 1.
            src.x = _watermarkPhotoRect.x / Config.ReferenceWidth;
            src.y = _watermarkPhotoRect.y / Config.ReferenceHeight;
            src.width = _watermarkPhotoRect.width / Config.ReferenceWidth;
            src.height = _watermarkPhotoRect.height / Config.ReferenceHeight;

            SafeBlit(_instance._photoTexture, _instance._alphaMat, src);
        }

        /// <summary>
        /// The unit rect covers the whole ortho viewport.
        /// </summary>
        public static void RenderToPhotoFullScreen()
        {
            if (_instance == null)
            {
                return;
            }

            Rect src = new Rect();
            src.x = 0;
            src.y = 0;
            src.width = 1;
            src.height = 1;

            SafeBlit(_instance._photoTexture, _instance._alphaMat, src);
        }

        public static void RenderToVideo()
        {
            if (_instance == null)
            {
                return;
            }

            Rect src = new Rect();
            // Height is negative, so yMax = y + height is below y and the quad extends downward
            // from y.
            src.x = _watermarkVideoRect.x / Config.ReferenceWidth;
            src.y = _watermarkVideoRect.y / Config.ReferenceHeight;
            src.width = _watermarkVideoRect.width / Config.ReferenceWidth;
            src.height = _watermarkVideoRect.height / Config.ReferenceHeight;


            SafeBlit(_instance._videoTexture, _instance._alphaMat, src);
        }

        /// <summary>
        /// Draws one textured quad per material pass, mapping texture corner (0,0) to rect (x, y)
        /// and (1,1) to (xMax, yMax). PushMatrix and PopMatrix restore the caller's matrices
        /// afterwards.
        /// </summary>
        static void SafeBlit(Texture src, Material mat, Rect srcRect)
        {
            mat.mainTexture = src;
            GL.PushMatrix();
            GL.LoadOrtho();

            for (var i = 0; i < mat.passCount; ++i)
            {

                mat.SetPass(i);
                GL.Begin(GL.QUADS);

                GL.TexCoord2(0f, 0f);
                GL.Vertex3(srcRect.x, srcRect.y, 0);

                GL.TexCoord2(0.0f, 1.0f);
                GL.Vertex3(srcRect.x, srcRect.yMax, 0);

                GL.TexCoord2(1.0f, 1.0f);
                GL.Vertex3(srcRect.xMax, srcRect.yMax, 0);

                GL.TexCoord2(1.0f, 0.0f);
                GL.Vertex3(srcRect.xMax, srcRect.y, 0);

                GL.End();
            }

            GL.PopMatrix();
        }
    }
}
