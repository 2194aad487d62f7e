// Stand-in for UnityEngine.Camera (Unity engine): a state holder with Camera.main and the
// viewport and screen point math of a perspective (or orthographic) camera; nothing is rendered.
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        float? aspectValue;

        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera")); }
        }

        public static Camera[] allCameras { get { return Object.FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).ToArray(); } }

        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        /// <summary>
        /// The projection matrix is only stored: it stays identity unless set and never follows
        /// fieldOfView, aspect or the clip planes, whereas Unity computes it from them until it is
        /// set.
        /// </summary>
        public Matrix4x4 projectionMatrix { get; set; } = Matrix4x4.identity;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = Color.black;
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public float aspect { get { return aspectValue ?? (float)pixelWidth / pixelHeight; } set { aspectValue = value; } }
        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        /// <summary>Nothing is drawn; the camera's post-render message still runs.</summary>
        public void Render() { SendMessage("OnPostRender", SendMessageOptions.DontRequireReceiver); }

        public void CopyFrom(Camera other)
        {
            cullingMask = other.cullingMask; targetTexture = other.targetTexture; projectionMatrix = other.projectionMatrix;
            clearFlags = other.clearFlags; backgroundColor = other.backgroundColor; fieldOfView = other.fieldOfView;
            orthographic = other.orthographic; orthographicSize = other.orthographicSize; nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane; depth = other.depth; aspectValue = other.aspectValue;
            transform.position = other.transform.position; transform.rotation = other.transform.rotation;
        }

        /// <summary>The camera-space offset of a viewport point at the given distance in front.</summary>
        Vector3 LocalPoint(Vector3 viewport, float distance)
        {
            float halfHeight = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
            return new Vector3((viewport.x * 2f - 1f) * halfHeight * aspect, (viewport.y * 2f - 1f) * halfHeight, distance);
        }

        public Vector3 ViewportToWorldPoint(Vector3 viewport)
        {
            return transform.position + transform.rotation * LocalPoint(viewport, viewport.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 screen) { return ViewportToWorldPoint(ScreenToViewportPoint(screen)); }
        /// <summary>
        /// The screen conversions assume that the camera covers the whole screen or target texture;
        /// Unity's conversions go through the camera's pixelRect.
        /// </summary>
        public Vector3 ScreenToViewportPoint(Vector3 screen) { return new Vector3(screen.x / pixelWidth, screen.y / pixelHeight, screen.z); }
        public Vector3 ViewportToScreenPoint(Vector3 viewport) { return new Vector3(viewport.x * pixelWidth, viewport.y * pixelHeight, viewport.z); }

        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float halfHeight = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * local.z;
            return new Vector3(local.x / (halfHeight * aspect) * 0.5f + 0.5f, local.y / halfHeight * 0.5f + 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world) { return ViewportToScreenPoint(WorldToViewportPoint(world)); }

        public Ray ViewportPointToRay(Vector3 viewport)
        {
            if (orthographic) return new Ray(ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, 0f)), transform.forward);
            return new Ray(transform.position, transform.rotation * LocalPoint(viewport, 1f));
        }

        public Ray ScreenPointToRay(Vector3 screen) { return ViewportPointToRay(ScreenToViewportPoint(screen)); }
    }
}
