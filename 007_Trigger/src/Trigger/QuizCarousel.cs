/*
 * Quiz carousel that can lock out dragging, reports the current page, jumps to a page on request
 * and, every frame, lights the page indicator nearest the animation position. SetPage takes
 * 1-based pages, while CurrentPage and the indicators use 0-based indices.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Trigger
{
    public class QuizCarousel : Carousel
    {
        [SerializeField] private Transform _pageIndicatorRoot;
        [SerializeField] private bool _disableDrag;

        public bool IsTransitioning
        {
            // Speeds under 1 unit per second, either way, count as stopped.
            get { return Mathf.Floor(Mathf.Abs(_dragVel)) > 0.0f; }
        }

        /// <summary>
        /// Truncates, so a position of 1.9 between pages reports 1, while Update's indicator rounds
        /// the same value to 2.
        /// </summary>
        public int CurrentPage
        {
            get { return (int) _currentAnimTime; }
        }

        /// <summary>
        /// With _disableDrag set the base handler is skipped entirely, so no drag state begins.
        /// </summary>
        public override void OnBeginDrag(PointerEventData eventData)
        {
            if (_disableDrag) return;

            base.OnBeginDrag(eventData);
        }

        public override void OnDrag(PointerEventData eventData)
        {
            if (_disableDrag) return;

            base.OnDrag(eventData);
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            if (_disableDrag) return;

            base.OnEndDrag(eventData);
        }

        public void ButtonEvent_Left()
        {
            // Ignored while the carousel is still moving.
            if (IsTransitioning) return;

            ButtonEvt_Previous();
        }

        public void SetPage(int page, bool animate = true)
        {
            // Page is 1-based: SetPage(3) targets index 2 at 2 * PageSpacing, and returns at once
            // if the truncated position is already 2.
            if ((int) _currentAnimTime == (page - 1))
                return;

            _jumpTarget = (page - 1) * PageSpacing;
            if (!animate)
            {
                // Without animation the drag position is placed straight on the target.
                _dragPos = _jumpTarget;
            }

            _forceJump = true;
        }

        public void SetPageCount(int newValue)
        {
            PageCount = newValue;
        }

        protected override void Update()
        {
            base.Update();

            for (var i = 0; i < _pageIndicatorRoot.childCount; ++i)
            {
                // Each indicator's second child is its highlight; adding 0.5 before truncating
                // picks the nearest page, so 1.6 lights index 2.
                _pageIndicatorRoot.GetChild(i).GetChild(1).gameObject
                    .SetActive(i == (int) (_currentAnimTime + 0.5f));
            }
        }
    }
}
