/*
 * Carousel that hides its back and info buttons on the first launch. It also drives a page
 * indicator and ignores arrow presses while the pages are still moving.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Trigger {
    public class Carousel_Intro : Carousel {
        [SerializeField] Button backButtonGo;
        [SerializeField] GameObject infoBtn;

        #region "Properties"
        public bool IsTransitioning { get { return Mathf.Floor(Mathf.Abs(_dragVel)) > 0.0f; } }
        #endregion

        [SerializeField] Transform pageIndicatorRoot;

        protected override void OnEnable() {
            base.OnEnable();
            backButtonGo.gameObject.SetActive(!TriggerData.IsFirstTimeLaunched);
            infoBtn.SetActive(!TriggerData.IsFirstTimeLaunched);
            // The flag is cleared after the first enable, so later enables show both buttons.
            TriggerData.IsFirstTimeLaunched = false;
        }

        protected override void OnDisable() {
            base.OnDisable();

            // If component is disable, force reset all drag related info
            backButtonGo.gameObject.SetActive(true);
            infoBtn.SetActive(true);
            // Disabling also restores both buttons and returns the carousel to page 0 through
            // Restart.
            Restart();
        } 

        protected override void Update() {
            base.Update();

            // The page is the clip time rounded to the nearest whole page (2.6 → 3). The indicator
            // is hidden on the last page, and each dot's child 1 is lit only for the current page.
            pageIndicatorRoot.gameObject.SetActive((int)(_currentAnimTime + 0.5f) != PageCount - 1);
            for (int i = 0; i < pageIndicatorRoot.childCount; i++) {
                pageIndicatorRoot.GetChild(i).GetChild(1).gameObject.SetActive(i == (int)(_currentAnimTime + 0.5f));
            }
        }

        #region "Public Methods"
        public void SetPage(int page) {
            _jumpTarget = (page - 1) * PageSpacing;
            _forceJump = true;
        }
        #endregion

        #region "Button Events"
        public void ButtonEvent_Left() {
            // Ignored while the speed is at least 1 unit/s, so jumps are not started from a
            // position that is still moving.
            if (IsTransitioning) {
                return;
            }
            ButtonEvt_Previous();
        }

        public void ButtonEvent_Right() {
            if (IsTransitioning) {
                return;
            }
            ButtonEvt_Next();
        }
        #endregion
    }
}
