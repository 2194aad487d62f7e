// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): a scrolling area; the project only looks it up, so it holds
// nothing.
namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
    }
}
