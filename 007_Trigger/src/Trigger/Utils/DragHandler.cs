using UnityEngine;
using UnityEngine.EventSystems;

namespace Trigger.Utils
{
    /// <summary>
    /// Tells listeners when a drag on this UI object starts and ends.
    /// </summary>
    public class DragHandler : MonoBehaviour, IBeginDragHandler, IEndDragHandler
    {
        public event System.Action OnDragStart = () => { };
        public event System.Action OnDragEnd = () => { };

        public void OnBeginDrag(PointerEventData eventData)
        {
            OnDragStart();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            OnDragEnd();
        }
    }
}
