// Stand-in for UnityEngine.Event (Unity engine, immediate-mode GUI events): Event.current is set only
// while OnGUI runs, and the stand-in runs no OnGUI.
namespace UnityEngine
{
    public enum EventType { MouseDown = 0, MouseUp = 1, Repaint = 7, Layout = 8 }

    public class Event
    {
        public static Event current { get; internal set; }
        public EventType type { get; set; }
    }
}
