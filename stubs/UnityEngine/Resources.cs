// Stand-in for UnityEngine.Resources and TextAsset (Unity engine): Load reads the parts' Resources folders
// (Engine.ResourceFolders): a TextAsset from a file of that name, a prefab from its builder, other types as blank
// placeholders.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(string name, byte[] data) { this.name = name; this.data = data; }
        public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        internal static string FindFile(string path)
        {
            foreach (string folder in Engine.ResourceFolders)
            {
                string dir = Path.GetDirectoryName(Path.Combine(folder, path));
                if (!Directory.Exists(dir)) continue;
                string bare = Path.GetFileName(path);
                // A name written with its extension also matches here through the second search,
                // but Unity's Load needs the extension left off.
                string hit = Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), bare, StringComparison.OrdinalIgnoreCase))
                    ?? Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileName(f), bare, StringComparison.OrdinalIgnoreCase));
                if (hit != null) return hit;
            }
            return null;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            string file = FindFile(path);
            if (typeof(GameObject).IsAssignableFrom(type) || (type == typeof(Object) && file == null))
            {
                GameObject prefab = Engine.BuildPrefab("Resources/" + path);
                if (prefab != null || type != typeof(Object)) return prefab;
            }
            if (file == null) return null;
            return Assets.FromFile(file, Path.GetFileNameWithoutExtension(file), type);
        }
        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type type)
        {
            return Engine.ResourceFolders.Select(f => Path.Combine(f, path)).Where(Directory.Exists)
                .SelectMany(d => Directory.GetFiles(d)).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Assets.FromFile(f, Path.GetFileNameWithoutExtension(f), type)).Where(o => o != null).ToArray();
        }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The asset is loaded here, before the request is returned. In Unity a ResourceRequest
            // is not done when LoadAsync returns.
            ResourceRequest r = new ResourceRequest { asset = Load(path, type) };
            r.Complete();
            return r;
        }
        /// <summary>
        /// This frees nothing, while Unity unloads the asset's data from memory.
        /// </summary>
        public static void UnloadAsset(Object asset) { }
        public static AsyncOperation UnloadUnusedAssets() { AsyncOperation op = new AsyncOperation(); op.Complete(); return op; }
    }

    /// <summary>Stand-in only: makes an asset object of the asked type from a file (text, or a blank placeholder).</summary>
    internal static class Assets
    {
        public static Object FromFile(string file, string name, Type type)
        {
            if (type == typeof(Object)) type = TypeByExtension(file);
            if (typeof(TextAsset).IsAssignableFrom(type)) return new TextAsset(name, File.ReadAllBytes(file));
            if (typeof(GameObject).IsAssignableFrom(type)) return null;
            if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null && !type.IsValueType)
            {
                if (!typeof(Texture).IsAssignableFrom(type)) return null;
                type = typeof(Texture2D);
            }
            Object o = (Object)Activator.CreateInstance(type);
            o.name = name;
            if (o is Texture2D tex) tex.LoadImage(File.ReadAllBytes(file));
            return o;
        }

        static Type TypeByExtension(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".png": case ".jpg": case ".jpeg": case ".psd": case ".tga": return typeof(Texture2D);
                case ".shader": return typeof(Shader);
                case ".mat": return typeof(Material);
                default: return typeof(TextAsset);
            }
        }
    }
}
