// Stand-in for UnityEngine.AssetBundle (Unity engine): a bundle is a folder "<id>.unity3d/" holding its assets as
// files under their asset names; a prefab comes from the builder registered under its path (Engine.PrefabBuilders).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        internal string folder;
        bool unloaded;

        internal static AssetBundle Open(string path)
        {
            if (path.StartsWith("file://")) path = new Uri(path).LocalPath;
            return Directory.Exists(path) ? new AssetBundle { folder = path, name = Path.GetFileNameWithoutExtension(path) } : null;
        }

        public static AssetBundle LoadFromFile(string path) { return Open(path); }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundleCreateRequest r = new AssetBundleCreateRequest { assetBundle = Open(path) };
            // The request is already done when it is returned; in Unity, an async load finishes
            // over later frames.
            r.Complete();
            return r;
        }

        IEnumerable<string> Files()
        {
            return unloaded ? new string[0] : Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal);
        }
        string Relative(string file) { return Path.GetRelativePath(folder, file).Replace('\\', '/'); }

        string FindFile(string name)
        {
            string n = name.Replace('\\', '/');
            return Files().FirstOrDefault(f => string.Equals(Relative(f), n, StringComparison.OrdinalIgnoreCase))
                ?? Files().FirstOrDefault(f => string.Equals(Path.ChangeExtension(Relative(f), null), n, StringComparison.OrdinalIgnoreCase))
                ?? Files().FirstOrDefault(f => Relative(f).EndsWith("/" + n, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileNameWithoutExtension(f), Path.GetFileName(n), StringComparison.OrdinalIgnoreCase) && !n.Contains("/"));
        }

        public bool Contains(string name) { return Engine.FindPrefabBuilder(name) != null || FindFile(name) != null; }
        public string[] GetAllAssetNames() { return Files().Select(f => Relative(f).ToLowerInvariant()).ToArray(); }

        public Object Load(string name) { return LoadAsset(name, typeof(Object)); }
        public Object Load(string name, Type type) { return LoadAsset(name, type); }
        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name, Type type)
        {
            if (unloaded) return null;
            string file = FindFile(name);
            bool prefab = typeof(GameObject).IsAssignableFrom(type) || (file != null && file.EndsWith(".prefab")) || (file == null && type == typeof(Object));
            if (prefab)
            {
                GameObject go = Engine.BuildPrefab(name);
                if (go != null || file == null) return go;
            }
            if (file == null) return null;
            if (typeof(Component).IsAssignableFrom(type)) return Engine.BuildPrefab(name)?.GetComponent(type);
            return Assets.FromFile(file, Path.GetFileNameWithoutExtension(file), type);
        }
        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
        public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            AssetBundleRequest r = new AssetBundleRequest { asset = LoadAsset(name, type) };
            // The request is done before it is returned, unlike Unity, where the asset loads over
            // later frames.
            r.Complete();
            return r;
        }
        public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }
        public T[] LoadAllAssets<T>() where T : Object { return LoadAllAssets(typeof(T)).Cast<T>().ToArray(); }
        public Object[] LoadAllAssets(Type type)
        {
            return Files().Select(f => LoadAsset(Relative(f), type)).Where(o => o != null && type.IsInstanceOfType(o)).ToArray();
        }
        /// <summary>
        /// The argument is ignored, so objects already loaded stay alive; in Unity, Unload(true)
        /// also destroys every object loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { unloaded = true; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
        public Object[] allAssets { get { return asset != null ? new[] { asset } : new Object[0]; } }
    }
}
