// Stand-in for UnityEngine's rendering state holders (Unity engine): Renderer, MeshRenderer, MeshFilter, Mesh,
// Material, Shader. Nothing is drawn; values set are kept and read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material materialValue;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get { return materialValue; } set { materialValue = value; } }
        public Material material
        {
            // This returns the very object that sharedMaterial holds, so a change made through it
            // shows up for every user of that material. Unity instead gives each renderer its own
            // copy of the shared material the first time material is read.
            get { if (materialValue == null) materialValue = new Material((Shader)null) { name = "Default-Material" }; return materialValue; }
            set { materialValue = value; }
        }
        /// <summary>
        /// Only the first material is kept. Setting two materials stores value[0], and reading
        /// gives a one-element array, while Unity's Renderer keeps every material.
        /// </summary>
        public Material[] materials { get { return new[] { material }; } set { materialValue = value.Length > 0 ? value[0] : null; } }
        public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
        /// <summary>Drawn by some enabled camera: active, enabled, and its position within that camera's view.</summary>
        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return false;
                foreach (Camera cam in Object.FindObjectsOfType<Camera>())
                {
                    if (!cam.isActiveAndEnabled) continue;
                    Vector3 v = cam.WorldToViewportPoint(transform.position);
                    if (v.z > cam.nearClipPlane && v.z < cam.farClipPlane && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f) return true;
                }
                return false;
            }
        }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
        public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Color[] colors { get; set; } = new Color[0];
        public int vertexCount { get { return vertices.Length; } }
        /// <summary>
        /// colors is left as it was, while Unity's Mesh.Clear also empties the vertex colors.
        /// </summary>
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; normals = new Vector3[0]; }
        public void RecalculateNormals() { }
        public void RecalculateBounds() { }
    }

    public class Shader : Object
    {
        /// <summary>
        /// This always returns a new Shader with the asked name. Unity's Shader.Find returns null
        /// when no shader has that name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static int PropertyToID(string name) { return name.GetHashCode(); }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; foreach (var p in source.values) values[p.Key] = p.Value; name = source.name; }
        public Shader shader { get; set; }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
        public int renderQueue { get; set; } = 2000;
        public int passCount { get; set; } = 1;
        T Get<T>(string key, T def) { return values.TryGetValue(key, out object v) && v is T t ? t : def; }
        public bool SetPass(int pass) { return true; }
        /// <summary>
        /// This is always true here. Unity's HasProperty tells whether the material's shader
        /// declares that property.
        /// </summary>
        public bool HasProperty(string name) { return true; }
        public void SetTexture(string name, Texture value) { values[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
        public void SetColor(string name, Color value) { values[name] = value; }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public void SetFloat(string name, float value) { values[name] = value; }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetInt(string name, int value) { values[name] = value; }
        public int GetInt(string name) { return Get(name, 0); }
        public void SetVector(string name, Vector4 value) { values[name] = value; }
        public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }
        public void SetTextureOffset(string name, Vector2 value) { values[name + "_ST_offset"] = value; }
        public Vector2 GetTextureOffset(string name) { return Get(name + "_ST_offset", Vector2.zero); }
        public void SetTextureScale(string name, Vector2 value) { values[name + "_ST_scale"] = value; }
        public Vector2 GetTextureScale(string name) { return Get(name + "_ST_scale", Vector2.one); }
        public void EnableKeyword(string keyword) { values["kw:" + keyword] = true; }
        public void DisableKeyword(string keyword) { values.Remove("kw:" + keyword); }
    }

    /// <summary>Immediate-mode drawing: nothing is drawn.</summary>
    public static class GL
    {
        public const int TRIANGLES = 4, TRIANGLE_STRIP = 5, QUADS = 7, LINES = 1;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void LoadIdentity() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void TexCoord2(float x, float y) { }
        public static void Vertex3(float x, float y, float z) { }
        public static void Vertex(Vector3 v) { }
        public static void Color(Color c) { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public static void IssuePluginEvent(int eventID) { }
        public static void InvalidateState() { }
        public static void MultiTexCoord(int unit, Vector3 v) { }
        public static void MultiTexCoord2(int unit, float x, float y) { }
    }
}
