// Stand-in for UnityEngine.UI.Mask (Unity engine UI): a state holder.
namespace UnityEngine.UI
{
    public class Mask : EventSystems.UIBehaviour
    {
        public bool showMaskGraphic { get; set; } = true;
    }
}
