/*
 * Carousel that shows the linked collectible-item carousel only while the nearest page is the last
 * one; SetPage takes a 1-based page and does nothing if already there.
 */
using UnityEngine;

namespace Trigger {
    public class Carousel_PinDetail : Carousel {
        [SerializeField] Carousel_CollectibleItem _carouselCollectibleItem;

        #region "Public Methods"
        public void SetPage(int page) {
            if ((int)_currentAnimTime == page - 1) {
                return;
            }

            _jumpTarget = (page - 1) * PageSpacing;
            _forceJump = true;
        }
        #endregion

        protected override void Update() {
            base.Update();

            _carouselCollectibleItem.gameObject.SetActive((int)(_currentAnimTime + 0.5f) == PageCount - 1);
        }
    }
}
