/*
 * Renders each configured UI panel layer in its own camera pass during the OnGUI repaint, either
 * directly or through a post-process material with an optional blur underlay. Start launches two
 * endless coroutines per panel. They randomly time glitch and scan-line animations and write the
 * results into that panel's PanelRenderInfo, which the render path reads on every repaint.
 * Post-processed panels are drawn into temporary render textures, then blitted to the screen as GL
 * quads limited to the panel's normalized screen rectangle. After each panel, the camera goes back
 * to the "UI" layer, a depth-only clear and no target texture.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Trigger {
    public class PanelRenderer : MonoBehaviour {
        [System.Serializable]
        public class PanelRenderInfo {
            public string LayerName;
            public float DistortAmount;
            public float ScanLineY;
            public RectTransform Group;
            public Material PostProcessMat;
            public Material BlurMat;
            public string BlurLayerName;
        }

        public Material DistortionMat;
        public List<PanelRenderInfo> PanelInfo;
        public CanvasScaler Scaler;


        public float DistortRange;
        public float DistortDuration;
        public float ScanLineDuration;
        public float MaxTimeBetweenDistorts;
        public float MinTimeBetweenDistorts;
        public float MaxTimeBetweenScanLines;
        public float MinTimeBetweenScanLines;
        /// <summary>
        /// Sets the lower bound of each random glitch amplitude as a fraction of DistortRange; with
        /// range 0.1 and coherence 0.8, amplitudes fall between 0.08 and 0.1.
        /// </summary>
        public float Coherence;
        /// <summary>
        /// Normalized screen units added to the blit rectangle's width and height, with half taken
        /// off x and y so it grows evenly on both sides.
        /// </summary>
        public float Padding;
        // Use this for initialization
        protected void Start() {
            
            // The two coroutines per panel never leave their loops, so they run for as long as
            // this component does.
            for (int i = 0; i<PanelInfo.Count; ++i)
            {
                StartCoroutine(PlayScanLine(PanelInfo[i]));
                StartCoroutine(DistortPanel(PanelInfo[i]));
            }
        }

        protected void OnGUI() {
            // OnGUI also fires for layout and input events; rendering only on Repaint keeps those
            // from causing extra camera renders.
            if (UnityEngine.Event.current.type == UnityEngine.EventType.Repaint)
            {
                foreach (PanelRenderInfo pi in PanelInfo)
                {
                    if(ShouldRender(pi))
                    {
                        RenderPanel(pi);
                    }
                }
            }
        }

        void RenderPanel(PanelRenderInfo panelInfo) {
            // The camera draws only this panel's layer for the passes below.
            GetComponent<Camera>().cullingMask = NameToLayerMask(panelInfo.LayerName);
            if(panelInfo.PostProcessMat != null)
            {

                // Blit area in 0..1 screen space, matching the GL.LoadOrtho coordinates used by
                // SafeBlit.
                Rect screenRect = GetScreenRect(panelInfo.Group);
                RenderDistort(panelInfo, screenRect);
                if (ShouldBlur(panelInfo))
                {
                    RenderBlur(panelInfo, screenRect);
                }
            }
            else
            {
                // Without a post-process material, the layer is drawn straight to the screen,
                // clearing only depth so it draws over what is already there.
                GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
                GetComponent<Camera>().targetTexture = null;
                GetComponent<Camera>().Render();

            }
            // Restores the camera's defaults so its own render sees just the "UI" layer.
            GetComponent<Camera>().cullingMask = NameToLayerMask("UI");
            GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
            GetComponent<Camera>().targetTexture = null;
        }

        void RenderDistort(PanelRenderInfo panelInfo, Rect blitRect) {
            RenderTexture temp = RenderTexture.GetTemporary(Screen.width, Screen.height, 24);
            // A transparent clear leaves alpha zero wherever the panel draws nothing.
            GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;
            GetComponent<Camera>().backgroundColor = Color.clear;
            GetComponent<Camera>().targetTexture = temp;
            panelInfo.PostProcessMat.SetFloat("_DistortAmount", panelInfo.DistortAmount);
            panelInfo.PostProcessMat.SetFloat("_ScanLineY", panelInfo.ScanLineY);
            GetComponent<Camera>().Render();
            // Draws the texture onto the screen (null destination) through the post-process
            // material, only inside blitRect.
            SafeBlit(null, temp, panelInfo.PostProcessMat, blitRect.min, blitRect.size);
            RenderTexture.ReleaseTemporary(temp);
        }

        void RenderBlur(PanelRenderInfo panelInfo, Rect blitRect) {
            RenderTexture temp = RenderTexture.GetTemporary(Screen.width, Screen.height, 24);
            // Blur source at a third of the screen size, using integer division; 1920x1080 gives
            // 640x360.
            RenderTexture smallTemp =
                RenderTexture.GetTemporary(Screen.width / 3, Screen.height / 3, 24);
            GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;
            GetComponent<Camera>().backgroundColor = Color.clear;
            GetComponent<Camera>().cullingMask = NameToLayerMask(panelInfo.BlurLayerName);
            GetComponent<Camera>().targetTexture = smallTemp;
            GetComponent<Camera>().Render();
            // The blur layer is drawn first so that the panel drawn next lands on top of it.
            SafeBlit(null, smallTemp, panelInfo.BlurMat, blitRect.min, blitRect.size);
            GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;
            GetComponent<Camera>().cullingMask = NameToLayerMask(panelInfo.LayerName);
            GetComponent<Camera>().targetTexture = temp;
            GetComponent<Camera>().Render();
            // The material still holds the _DistortAmount and _ScanLineY values set by
            // RenderDistort just before this call.
            SafeBlit(null, temp, panelInfo.PostProcessMat, blitRect.min, blitRect.size);
            RenderTexture.ReleaseTemporary(temp);
            RenderTexture.ReleaseTemporary(smallTemp);
        }

        IEnumerator DistortPanel(PanelRenderInfo panelInfo) {
            // A random initial delay keeps the panels from glitching in step.
            yield return new WaitForSeconds(GetTimeUntilDistort());
            float t = 0f;
            while (true)
            {
                // The glitch sound plays only while the panel's group is visible.
                if (
                    panelInfo.Group != null &&
                    panelInfo.Group.GetComponent<CanvasGroup>().alpha > 0f
                ) {
                    Service<Service.AudioService>.I.PlayGlitch();
                }
                while (t < 1f)
                {
                    // t goes from 0 to 1 over DistortDuration seconds, so sin(t·π) rises and falls
                    // back to zero; with 0.5 seconds at 60 fps that is about 30 frames. The random
                    // factor changes every frame, adding jitter.
                    t += Time.deltaTime / DistortDuration;
                    panelInfo.DistortAmount = Mathf.Sin(t * Mathf.PI) * Random.Range(DistortRange*Coherence, DistortRange); 
                    yield return null;
                }
                t = 0f;
                // The last step can push t past 1, so the amount is zeroed to leave no distortion
                // between glitches.
                panelInfo.DistortAmount = 0f;
                yield return new WaitForSeconds(GetTimeUntilDistort());
            }
        }

        IEnumerator PlayScanLine(PanelRenderInfo panelInfo) {
            yield return new WaitForSeconds(GetTimeUntilScanLine());
            float t = 0f;
            while (true)
            {
                while (t < 1f)
                {
                    t += Time.deltaTime / ScanLineDuration;
                    // Sweeps from 0 to just past 1 and is not reset, so it keeps its last value
                    // during the wait.
                    panelInfo.ScanLineY = t;
                    yield return null;
                }
                t = 0f;
                yield return new WaitForSeconds(GetTimeUntilScanLine());
            }
        }

        float GetTimeUntilDistort() {
            return Random.Range(MinTimeBetweenDistorts, MaxTimeBetweenDistorts);
        }

        float GetTimeUntilScanLine() {
            return Random.Range(MinTimeBetweenScanLines, MaxTimeBetweenScanLines);
        }

        Rect GetScreenRect(RectTransform rectTrans) {
            Vector3[] corners = new Vector3[4];
            rectTrans.GetWorldCorners(corners);
            // Get ortho camera sizes
            float ratio = (float)Screen.width/(float)Screen.height;
            // Visible width in world units, taking the canvas height as the reference height; a
            // 16:9 screen with reference height 1080 gives 1920.
            float size = ratio*Scaler.referenceResolution.y;
            float width = (Mathf.Abs(corners[0].x-corners[2].x))/size + Padding;
            float height = (Mathf.Abs(corners[0].y-corners[2].y))/Scaler.referenceResolution.y + Padding;
            // Get bottom left corner in middle organized space
            float x = ((corners[0].x - Scaler.transform.position.x)/size) + 0.5f - Padding/2f;
            float y = ((corners[0].y - Scaler.transform.position.y)/Scaler.referenceResolution.y) + 0.5f - Padding / 2f;
            return new Rect(x, y, width, height);
        }

        void SafeBlit(RenderTexture dest, RenderTexture src, Material mat,
            Vector2 corner, Vector2 size) {
            // The source is bound as the material's main texture for every pass.
            mat.mainTexture = src;
            RenderTexture.active = dest;
            GL.PushMatrix();
            GL.LoadOrtho();
            // Texcoord 0 carries the quad's screen position for sampling the full-screen source at
            // the same spot, while texcoord 1 carries 0..1 coordinates local to the quad.
            for (int i = 0; i < mat.passCount; i++)
            {
                mat.SetPass(i);
                GL.Begin(GL.QUADS);
                GL.MultiTexCoord2(0, corner.x, corner.y);
                GL.MultiTexCoord2(1, 0.0f, 0.0f);
                GL.Vertex3(corner.x, corner.y, 0.0f);
                GL.MultiTexCoord2(0, corner.x, corner.y + size.y);
                GL.MultiTexCoord2(1, 0.0f, 1.0f);
                GL.Vertex3(corner.x, corner.y + size.y, 0.0f);
                GL.MultiTexCoord2(0, corner.x + size.x, corner.y + size.y);
                GL.MultiTexCoord2(1, 1.0f, 1.0f);
                GL.Vertex3(corner.x + size.x, corner.y + size.y, 0.0f);
                GL.MultiTexCoord2(0, corner.x + size.x, corner.y);
                GL.MultiTexCoord2(1, 1.0f, 0.0f);
                GL.Vertex3(corner.x + size.x, corner.y, 0.0f);
                GL.End();
            }
            GL.PopMatrix();
        }

        static int NameToLayerMask(string n) {
            // Produces a one-bit culling mask from the layer index.
            return 1 << Config.LayerNamesToIndices[n];
        }

        bool ShouldBlur(PanelRenderInfo info) {
            // Blur requires a visible CanvasGroup and a blur material; panels without a group are
            // never blurred.
            if (info.Group == null)
            {
                return false;
            }
            CanvasGroup cg = info.Group.GetComponent<CanvasGroup>();
            return cg != null && cg.alpha > 0f && info.BlurMat != null;
        }

        bool ShouldRender(PanelRenderInfo info) {
            // Panels without a group always render; otherwise their CanvasGroup must exist and
            // have alpha above zero.
            if (info.Group == null)
            {
                return true;
            }
            CanvasGroup cg = info.Group.GetComponent<CanvasGroup>();
            return cg != null && cg.alpha > 0f;
        }
    }
}
