/*
 * Adds 1-based page control for a carousel whose page count is set at runtime: SetPage(page) jumps
 * to index page - 1, moving there instantly when animate is false, and CurrentPage reports the
 * truncated clip time.
 */
using UnityEngine;
using Trigger.Service;

namespace Trigger {
  public class Carousel_CollectibleItem : Carousel {
    #region "Properties"
    public bool IsTransitioning { get { return Mathf.Floor(Mathf.Abs(_dragVel)) > 0.0f; } }
    public int CurrentPage { get { return (int)_currentAnimTime; } }
    #endregion

    #region "Public Methods"
    public void SetPage(int page, bool animate = true) {
      // Skips the jump when the truncated time already equals the target index.
      if ((int)_currentAnimTime == page - 1) {
        return;
      }

      _jumpTarget = (page - 1) * PageSpacing;
      if (!animate) {
        _dragPos = _jumpTarget;
      }
      _forceJump = true;
    }

    public void SetPageCount(int newValue) {
      PageCount = newValue;
    }
    #endregion
  }
}
