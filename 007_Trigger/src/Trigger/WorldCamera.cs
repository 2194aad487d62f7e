/*
 * Renders the world through its own camera into a screen-sized texture. Through the VideoCamera
 * post-render hook, it then draws that texture as a quad over the current target after every
 * VideoCamera render. Capture renders pass the capture band with a vertical flip; ordinary renders
 * pass the full 0..1 rectangle without one. With DoHologram the quad uses HologramMaterial, with
 * per-corner world points and time-driven parameters; otherwise it uses CompositeMaterial.
 */
using UnityEngine;

namespace Trigger
{
    [RequireComponent(typeof(Camera))]
    public class WorldCamera : MonoBehaviour
    {
        public VideoCamera VideoCamera;
        public Material CompositeMaterial;
        public Material HologramMaterial;
        public Material SwizzleMaterial;

        public bool DoHologram;
        public bool DoSwizzle;

        private Camera _camera;

        protected void Awake()
        {
            this._camera = this.GetComponent<Camera>();
            // Sized once from the screen at Awake, with a 24-bit depth buffer. VideoCamera must be
            // assigned before Awake, or subscribing the hook throws.
            this._camera.targetTexture = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.Default);
            this.VideoCamera.PostRenderHook += this.RenderComposite;
        }

        protected void Update()
        {
            // Copies the main camera's projection every frame so both cameras project the same
            // way.
            this._camera.projectionMatrix = Camera.main.projectionMatrix;
        }

        private void RenderComposite(Vector2 corner, Vector2 size, bool flip)
        {
            if (this.DoHologram)
            {
                var uv2 = new Vector3[4];
                // The band's four viewport corners, in the order bottom-left, bottom-right,
                // top-left, top-right, are cast as rays onto the plane z = -150. Each z is then
                // replaced by that point's local z relative to this transform.
                uv2[0] = this.InterlacedIntersect(new Vector2(corner.x, corner.y), -150f);
                uv2[1] = this.InterlacedIntersect(new Vector2(corner.x + size.x, corner.y), -150f);
                uv2[2] = this.InterlacedIntersect(new Vector2(corner.x, corner.y + size.y), -150f);
                uv2[3] = this.InterlacedIntersect(new Vector2(corner.x + size.x, corner.y + size.y), -150f);

                uv2[0].z = transform.InverseTransformPoint(uv2[0]).z;
                uv2[1].z = transform.InverseTransformPoint(uv2[1]).z;
                uv2[2].z = transform.InverseTransformPoint(uv2[2]).z;
                uv2[3].z = transform.InverseTransformPoint(uv2[3]).z;

                // The shader inputs follow Time.time. _Distortion is a Perlin value to the 4th
                // power times 4, so roughly 0..4. _ScanLine moves by -250 per second, wrapped into
                // 0..2000; at t = 1 it is 1750. _Flicker1 is clamped to 0..0.8, and _Flicker2
                // stays near 0.4..0.65.
                HologramMaterial.SetFloat("_Distortion", Mathf.Pow(Mathf.PerlinNoise(Time.time * 4f, 0), 4) * 4f);
                HologramMaterial.SetFloat("_ScanLine", Mathf.Repeat(-Time.time * 250f, 2000f));
                HologramMaterial.SetFloat("_Flicker1", Mathf.Clamp01(0.8f - Mathf.Pow(Mathf.PerlinNoise(Time.time * 2.3f, Time.time * 4.3f) * Mathf.PerlinNoise(Time.time * 3.7f, Time.time * 1.7f), 4)));
                HologramMaterial.SetFloat("_Flicker2", Mathf.Clamp01(0.4f + Mathf.Pow(Mathf.PerlinNoise(Time.time * 1.1f, Time.time * 2.3f) * Mathf.PerlinNoise(Time.time * 1.7f, Time.time * 0.7f), 2) * 0.25f));
                InterlacedBlit(this._camera.targetTexture, HologramMaterial, corner, size, flip, uv2);
            }
            else
            {
                SafeBlit(this._camera.targetTexture, CompositeMaterial, corner, size, flip);
            }
        }

        private Vector3 InterlacedIntersect(Vector2 viewportPos, float intersectZ)
        {
            var ray = this._camera.ViewportPointToRay(viewportPos);
            // Solves origin.z + t * direction.z = intersectZ for t, which gives the point where
            // the ray meets that z plane.
            var rayT = (intersectZ - ray.origin.z) / ray.direction.z;
            return ray.origin + ray.direction * rayT;
        }

        public static void InterlacedBlit(RenderTexture src, Material mat, Vector2 corner, Vector2 size, bool flip, Vector3[] uv2)
        {
            mat.SetTexture("_MainTex", src);
            GL.PushMatrix();
            // LoadOrtho maps 0..1 to the whole target, so the quad covers it. Texture coordinates
            // span corner to corner + size, and flip swaps y between 0 and 1. Channel 1 takes uv2
            // in corner order 0, 2, 3, 1, matching the vertex order.
            GL.LoadOrtho();
            // Each pass of the material draws the quad once.
            for (var i = 0; i < mat.passCount; ++i)
            {
                mat.SetPass(i);
                GL.Begin(GL.QUADS);
                GL.TexCoord2(corner.x, corner.y); GL.MultiTexCoord(1, uv2[0]); GL.Vertex3(0f, flip ? 1 : 0, 0f);
                GL.TexCoord2(corner.x, corner.y + size.y); GL.MultiTexCoord(1, uv2[2]); GL.Vertex3(0f, flip ? 0 : 1, 0f);
                GL.TexCoord2(corner.x + size.x, corner.y + size.y); GL.MultiTexCoord(1, uv2[3]); GL.Vertex3(1f, flip ? 0 : 1, 0f);
                GL.TexCoord2(corner.x + size.x, corner.y); GL.MultiTexCoord(1, uv2[1]); GL.Vertex3(1f, flip ? 1 : 0, 0f);
                GL.End();
            }
            GL.PopMatrix();
        }

        public static void SafeBlit(RenderTexture src, Material mat, Vector2 corner, Vector2 size, bool flip)
        {
            mat.SetTexture("_MainTex", src);
            GL.PushMatrix();
            // The same quad as InterlacedBlit without the second texture channel. PushMatrix and
            // PopMatrix restore the GL matrices that LoadOrtho replaced.
            GL.LoadOrtho();
            for (var i = 0; i < mat.passCount; ++i)
            {
                mat.SetPass(i);
                GL.Begin(GL.QUADS);
                GL.TexCoord2(corner.x, corner.y); GL.Vertex3(0f, flip ? 1 : 0, 0f);
                GL.TexCoord2(corner.x, corner.y + size.y); GL.Vertex3(0f, flip ? 0 : 1, 0f);
                GL.TexCoord2(corner.x + size.x, corner.y + size.y); GL.Vertex3(1f, flip ? 0 : 1, 0f);
                GL.TexCoord2(corner.x + size.x, corner.y); GL.Vertex3(1f, flip ? 1 : 0, 0f);
                GL.End();
            }
            GL.PopMatrix();
        }
    }
}
