// Stand-in for UnityEngine.UI.Text (Unity engine UI): keeps its text; the player's "show" prints it.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
        public float lineSpacing { get; set; } = 1f;
        /// <summary>The lines' height at the font size (no font metrics here: one line a newline).</summary>
        public float preferredHeight { get { return (text.Split('\n').Length) * fontSize * lineSpacing; } }
    }
}
