// Stand-in for UnityEngine.UI.InputField (Unity engine UI): keeps its text.
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public string text { get; set; } = "";
    }
}
