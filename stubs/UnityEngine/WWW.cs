// Stand-in for UnityEngine.WWW (Unity engine): file:// URLs and plain paths read the disk, http(s) goes through
// HttpClient; a bundle request opens the bundle folder.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<byte[]> task;
        readonly bool bundle;
        AssetBundle loadedBundle;

        public string url { get; private set; }

        public WWW(string url) : this(url, (byte[])null) { }
        public WWW(string url, WWWForm form) : this(url, form?.data) { }
        public WWW(string url, byte[] postData)
        {
            this.url = url;
            task = Fetch(url, postData);
        }
        WWW(string url, bool bundle)
        {
            this.url = url;
            this.bundle = bundle;
            loadedBundle = AssetBundle.Open(url);
            task = Task.FromResult(new byte[0]);
        }

        /// <summary>
        /// Ignores version and crc and opens the bundle straight away, with no download or cache;
        /// Unity downloads it and caches it under that version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, true); }
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url, true); }
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }

        internal static Task<byte[]> Fetch(string url, byte[] postData)
        {
            if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                if (postData != null) return Task.Run(async () => await (await client.PostAsync(url, new ByteArrayContent(postData))).EnsureSuccessStatusCode().Content.ReadAsByteArrayAsync());
                return Task.Run(async () => await (await client.GetAsync(url)).EnsureSuccessStatusCode().Content.ReadAsByteArrayAsync());
            }
            try
            {
                string path = url.StartsWith("file://") ? new Uri(url).LocalPath : url;
                return Task.FromResult(File.ReadAllBytes(path));
            }
            catch (Exception e) { return Task.FromException<byte[]>(e); }
        }

        public override bool keepWaiting { get { return !task.IsCompleted; } }
        public bool isDone { get { return task.IsCompleted; } }
        /// <summary>
        /// Only ever 0 or 1 here; Unity reports the fraction downloaded so far.
        /// </summary>
        public float progress { get { return task.IsCompleted ? 1f : 0f; } }
        public string error
        {
            get
            {
                if (bundle) return loadedBundle == null ? "Cannot load bundle: " + url : null;
                if (!task.IsCompleted) return null;
                return task.IsFaulted ? (task.Exception.InnerException ?? task.Exception).Message : null;
            }
        }
        public byte[] bytes { get { return task.IsCompletedSuccessfully ? task.Result : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public int bytesDownloaded { get { return bytes.Length; } }
        public AssetBundle assetBundle { get { return loadedBundle; } }
        public Texture2D texture { get { Texture2D t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        /// <summary>
        /// Does nothing here; Unity aborts an unfinished request and frees its resources.
        /// </summary>
        public void Dispose() { }
    }

    public class WWWForm
    {
        readonly StringBuilder body = new StringBuilder();
        public void AddField(string field, string value)
        {
            if (body.Length > 0) body.Append('&');
            body.Append(Uri.EscapeDataString(field)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
        }
        public void AddField(string field, int value) { AddField(field, value.ToString()); }
        public byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }
    }
}
