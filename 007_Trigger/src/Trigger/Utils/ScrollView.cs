/*
 * Scrolls a content RectTransform vertically by drag, and keeps it coasting after release. While
 * dragging, moves that are mostly vertical slide the content and feed a smoothed velocity. After
 * release, Update decays that velocity every frame and slides by the resulting distance. Each
 * slide clamps the content between 0 and the scroll range and reports any new position through
 * Evt_ScrollerMoved.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace Trigger.Utils
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollView : UIBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        public RectTransform ScrollContent;

        public Vector2 ScrollableArea { get { return transform.parent.GetComponent<RectTransform>().rect.size; } }
        public bool IsDragging { get; private set; }
        /// <summary>
        /// Defaults to a no-op, so Slide can invoke it without a null check.
        /// </summary>
        public Action<Vector2> Evt_ScrollerMoved = (a) => { };
        
        float _dragVel;
        RectTransform _rectTransform;
        Vector2 _lastPos;

        protected override void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
        }

        protected override void OnEnable()
        {
            Restart();
        }

        void Restart()
        {
            IsDragging = false;
            _dragVel = 0.0f;
        }
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            IsDragging = true;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            IsDragging = false;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            if (!IsActive())
                return;

            // The screen delta becomes a world delta by subtracting the world point of the screen
            // origin from the world point of the delta, which cancels out the camera's position.
            var curWorldPos = eventData.pressEventCamera.ScreenToWorldPoint(new Vector3(0, 0, 0));
            var deltaWorldPos = eventData.pressEventCamera.ScreenToWorldPoint(eventData.delta);
            var curProgress = deltaWorldPos - curWorldPos;

            // Moves that are mostly horizontal are dropped and do not update the velocity.
            if (Mathf.Abs(curProgress.y) > Mathf.Abs(curProgress.x))
            {
                Slide(curProgress.y);
            }
            else
            {
                return;
            }

            var dragVel = curProgress.y / Time.unscaledDeltaTime;
            // At 60 fps the blend factor is about 0.0167 / 0.05 ≈ 0.33 of the new sample per
            // frame.
            _dragVel = Mathf.Lerp(_dragVel, dragVel, Time.unscaledDeltaTime / 0.05f);
        }

        protected void Update()
        {
            if (IsDragging)
            {
                return;
            }

            float newDelta = 0.0f;
            // An acceleration of -8 times velocity acts as drag, so _dragVel shrinks toward zero
            // and newDelta is this frame's coasting distance.
            RungeKutta4.Integrate(ref newDelta, ref _dragVel, Time.deltaTime,
                (x, v) =>
                {
                    return -8.0f * v;
                });
            Slide(newDelta);
        }

        void Slide(float delta)
        {
            var scrollRange = 0.0f;
            {
                var contentRect = _rectTransform.rect;
                var scrollContentRect = ScrollContent.rect;
                // The range is this rect's height minus the content's height, never below zero.
                scrollRange = Mathf.Max(contentRect.height - scrollContentRect.height, 0.0f);
            }

            var pos = ScrollContent.anchoredPosition;
            pos.y = Mathf.Clamp(pos.y + delta, 0.0f, scrollRange);
            ScrollContent.anchoredPosition = pos;
            
            if( pos != _lastPos)
            {
                Evt_ScrollerMoved(pos);
                _lastPos = pos;
            }
        }

        public void SetHeight(float scrollContentHeight)
        {
            if(_rectTransform == null)
            {
                _rectTransform = GetComponent<RectTransform>();
            }
            var view = ScrollableArea;
            // The height becomes the content's overflow past the parent view, e.g. content 1500 in
            // a 1000 view gives 500, or 0 if it fits.
            _rectTransform.sizeDelta = new Vector2(0, Mathf.Max(0, scrollContentHeight - view.y));
        }
        
        public void ResetScrollerToTop()
        {
            ScrollContent.anchoredPosition = new Vector2(0, 0);
        }

        public void ResetScrollerToBottom()
        {
            // Sets y straight to this rect's height, without Slide's clamp and without raising a
            // move event.
            ScrollContent.anchoredPosition = new Vector2(0, _rectTransform.rect.height);
        }
    }
}
