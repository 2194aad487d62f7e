// Stand-in for UnityEngine.UI.Text (Unity engine UI): keeps its text; the player's "show" prints it.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }
}
