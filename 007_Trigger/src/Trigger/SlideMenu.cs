using UnityEngine;
using UnityEngine.EventSystems;

namespace Trigger
{
    /// <summary>
    /// Pages laid side by side under Content, one page as wide as this object. Pages count from
    /// 1. A page change slides Content over TransitionTime seconds; a swipe longer than
    /// SwipeDistance turns to the next or previous page.
    /// </summary>
    public class SlideMenu : MonoBehaviour, IBeginDragHandler, IEndDragHandler
    {
        public RectTransform Content;
        public float TransitionTime = 0.3f;
        public float SwipeDistance = 50f;

        private int _currentPage = 1;
        private float _transitionStart;
        private float _transitionFrom;
        private Vector2 _dragStart;

        public int CurrentPage { get { return _currentPage; } }

        public bool IsTransitioning { get; private set; }

        public void UpdatePage(int page)
        {
            _currentPage = Mathf.Clamp(page, 1, Mathf.Max(1, Content.childCount));
            _transitionFrom = Content.anchoredPosition.x;
            _transitionStart = Time.time;
            IsTransitioning = true;
        }

        protected void Update()
        {
            if (!IsTransitioning)
            {
                return;
            }

            var t = Mathf.Clamp01((Time.time - _transitionStart) / TransitionTime);
            var pageWidth = ((RectTransform)transform).rect.width;
            var pos = Content.anchoredPosition;
            pos.x = Mathf.Lerp(_transitionFrom, -(_currentPage - 1) * pageWidth, t);
            Content.anchoredPosition = pos;
            IsTransitioning = t < 1f;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _dragStart = eventData.position;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            var swipe = eventData.position.x - _dragStart.x;
            if (Mathf.Abs(swipe) > SwipeDistance)
            {
                UpdatePage(_currentPage + (swipe < 0 ? 1 : -1));
            }
        }
    }
}
