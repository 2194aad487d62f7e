// Stand-in for UnityEngine.GUI, GUILayout and GUILayoutOption (Unity engine's immediate-mode GUI): nothing is
// drawn and no pointer reaches it, so a button is never pressed and a toggle or slider keeps the value given.
namespace UnityEngine
{
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static bool Button(Rect position, string text) { return false; }
        public static bool Toggle(Rect position, bool value, string text) { return value; }
        public static void Label(Rect position, string text) { }
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect, string text) { }
        public static void EndArea() { }
        public static void Box(string text, params GUILayoutOption[] options) { }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
    }

    public sealed class GUILayoutOption { }
}
