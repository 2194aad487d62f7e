// Stand-in for UnityEngine.Camera (Unity engine): a state holder with Camera.main and the
// viewport and screen point math; nothing is rendered.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera")); }
        }
    }
}
