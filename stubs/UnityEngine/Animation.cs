// Stand-in for UnityEngine.Animation (Unity engine, legacy): keeps the clip last played; no clips run.
namespace UnityEngine
{
    public class Animation : Behaviour
    {
        public string playing { get; private set; }
        public bool isPlaying { get { return playing != null; } }
        public bool Play() { playing = ""; return true; }
        public bool Play(string animation) { playing = animation; return true; }
        public void Stop() { playing = null; }
    }
}
