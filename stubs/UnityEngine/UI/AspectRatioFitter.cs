// Stand-in for UnityEngine.UI.AspectRatioFitter (Unity engine UI): a state holder.
namespace UnityEngine.UI
{
    public class AspectRatioFitter : EventSystems.UIBehaviour
    {
        public float aspectRatio { get; set; } = 1f;
    }
}
