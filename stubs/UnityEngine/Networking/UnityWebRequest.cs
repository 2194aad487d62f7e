// Stand-in for UnityEngine.Networking.UnityWebRequest (Unity engine): file:// URLs and plain paths read
// the disk, http(s) to this machine goes through HttpClient. This machine has no other network, so a
// request to any other host fails as unreachable, without being sent. A request completes when sent.
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public bool isError { get { return error != null; } }
        public bool isNetworkError { get { return error != null; } }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET"); }

        public AsyncOperation Send()
        {
            Uri uri;
            bool web = url.StartsWith("http://") || url.StartsWith("https://");
            Task<byte[]> task = web && (!Uri.TryCreate(url, UriKind.Absolute, out uri) || !(uri.IsLoopback || IPAddress.TryParse(uri.Host, out IPAddress ip) && IPAddress.IsLoopback(ip)))
                ? Task.FromException<byte[]>(new Exception("Cannot resolve destination host"))
                : WWW.Fetch(url, null);
            try
            {
                task.Wait(TimeSpan.FromSeconds(10));
            }
            catch (AggregateException) { }
            if (task.IsCompletedSuccessfully) downloadHandler.data = task.Result;
            else error = task.IsFaulted ? (task.Exception.InnerException ?? task.Exception).Message : "Request timeout";
            isDone = true;
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        public AsyncOperation SendWebRequest() { return Send(); }

        public void Dispose() { }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; } = new byte[0];
        public string text { get { return Encoding.UTF8.GetString(data); } }
    }
}
