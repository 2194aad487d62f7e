/*
 * Turns a horizontal swipe into the playback time of one legacy Animation clip, at one second of
 * clip per page: time = position / PageSpacing. Drag callbacks move _dragPos and smooth _dragVel.
 * Once the drag is released, Update pulls the position toward a page with a critically damped
 * spring. It aims at the next or previous page on a fast flick, at the nearest page otherwise, or
 * at a jump target set by the Previous/Next buttons. Each frame then converts the position to clip
 * time, samples the clip and advances the auto-cycle timer. Awake must run first, because sampling
 * uses the Animation it fetches.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using Trigger.Service;
using Trigger.Service.SolviBexAudioService;
using Trigger.Utils;

namespace Trigger {
  public class Carousel : UIBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler {

    #region "Properties"
    public bool IsDragging { get { return _dragging; } }
    #endregion

    #region "Public Variables"
    public int PageSpacing;
    public float AutoCycleTime;
    public bool IsBookEnded;
    #endregion

    #region "Protected Variables"
    /// <summary>
    /// Clip times within 0.001 of a whole number are snapped onto it in UpdateAnimTime.
    /// </summary>
    protected const float TimeSnapTolerance = 1.0f / 1000.0f;

    protected bool _dragging;
    /// <summary>
    /// Scroll offset in world units; page n rests at n * PageSpacing.
    /// </summary>
    protected float _dragPos;
    /// <summary>
    /// Units per second; its sign chooses the swipe sound and whether the snap target rounds up or
    /// down.
    /// </summary>
    protected float _dragVel;

    /// <summary>
    /// While set, Update aims at _jumpTarget instead of the snap target, until within PageSpacing /
    /// 1.6 of it.
    /// </summary>
    protected bool _forceJump;
    protected float _jumpTarget;

    /// <summary>
    /// Counts up from here; OnEndDrag starts it at -AutoCycleTime, so the first auto advance after
    /// a swipe comes after 2 * AutoCycleTime.
    /// </summary>
    protected float _cycleTimer;

    protected int PageCount = 4;

    protected Animation _anim;
    protected float _currentAnimTime;
    protected float _currentAnimTimeMod;
    #endregion

    #region "Events"
    /// <summary>
    /// Empty delegates by default, so they can be invoked with no subscriber and no null check.
    /// </summary>
    public Action Evt_Previous = () => {};
    public Action Evt_Next = () => {};
    public Action Evt_SwipeStart = () => {};
    public Action Evt_SwipeEnd = () => {};
    #endregion

    #region "Unity Callbacks"
    protected override void Awake() {
      base.Awake();

      _anim = GetComponent<Animation>();
    }
    #endregion

    #region "Protected Methods"
    protected void Restart() {
      _dragging = false;
      _forceJump = false;

      _cycleTimer = 0;

      _dragPos = 0;
      _dragVel = 0;

      _currentAnimTime = 0;
      _currentAnimTimeMod = 0;

      // Only sample animation if animation exists
      if (_anim != null) {
        SampleAnimation();
      }
    }
    #endregion

    #region "Interfaces Implementation - IBeginDragHandler"
    public virtual void OnBeginDrag(PointerEventData eventData) {
      _dragging = true;
      Evt_SwipeStart();
    }

    public virtual void OnEndDrag(PointerEventData eventData) {
      _dragging = false;
      _cycleTimer = -AutoCycleTime;
      Evt_SwipeEnd();

      // Uses the same threshold that makes Update snap to the next page rather than the nearest
      // one; with PageSpacing 10 that is 16 units/s.
      if (Mathf.Abs(_dragVel) >= PageSpacing * MagicNumber) {

        if(_dragVel < 0)
        {
          // The sound plays only when the registered AudioService is a SolviBexAudioService.
          if ((Service<AudioService>.I as SolviBexAudioService) != null)
            (Service<AudioService>.I as SolviBexAudioService).PlaySwipeLeft();
        } else if(_dragVel > 0) {
          if ((Service<AudioService>.I as SolviBexAudioService) != null)
            (Service<AudioService>.I as SolviBexAudioService).PlaySwipeRight();
        }
        
      }
    }

    public virtual void OnDrag(PointerEventData eventData) {
      // Only left click can input drag
      if (eventData.button != PointerEventData.InputButton.Left) {
        return;
      }

      // Check if is active
      if (!IsActive()) {
        return;
      }

      // Check direction
      Vector3 worldSpace0 = eventData.pressEventCamera.ScreenToWorldPoint(Vector3.zero);
      Vector3 worldSpace1 = eventData.pressEventCamera.ScreenToWorldPoint(eventData.delta);
      Vector3 diff = worldSpace1 - worldSpace0;
      // A mostly vertical move returns here, before the velocity update, so it changes neither
      // position nor velocity.
      if (Mathf.Abs(diff.x) > Mathf.Abs(diff.y)) {
        _dragPos -= diff.x;

        // Book End Limit
        if (IsBookEnded) {
          // With PageCount 4 and PageSpacing 10, the position stays within 0..30.
          _dragPos = Mathf.Clamp(_dragPos, 0, (PageCount - 1) * PageSpacing);
        }
      }
      else {
        return;
      }

      // Get drag velocity
      float targetDragVel = -diff.x / Time.unscaledDeltaTime;
      // Blend factor dt / 0.05: at 60 fps about 0.33 of the way to the instant velocity per event,
      // and a full replace once dt reaches 0.05, because Lerp clamps.
      _dragVel = Mathf.Lerp(_dragVel, targetDragVel, Time.unscaledDeltaTime / TimeToVelocity);
    }
    #endregion

    #region "Update Methods"
    protected virtual void Update() {
      // Auto spring to growth point
      if (!_dragging) {
        float velocityLimit = PageSpacing * MagicNumber;
        // Example with spacing 10 and position 13: velocity 20 gives ceil → 20, velocity -20 gives
        // floor → 10, velocity 5 gives round → 10.
        float target = PageSpacing * (_dragVel > velocityLimit ? Mathf.Ceil(_dragPos / PageSpacing) : (_dragVel < -velocityLimit ? Mathf.Floor(_dragPos / PageSpacing) : Mathf.Round(_dragPos / PageSpacing)));

        if (_forceJump) {
          bool nearJumpTarget = Mathf.Abs(_dragPos - _jumpTarget) < PageSpacing / MagicNumber;
          if (nearJumpTarget) {
            _forceJump = false;
          }
          else {
            target = _jumpTarget;
          }
        }

        // Unit-mass spring toward target; with PageSpacing 16, stiffness is 4 and damping is 4.
        RungeKutta4.Integrate(ref _dragPos, ref _dragVel, Time.unscaledDeltaTime, (float x, float v) => {
          float diff = x - target;
          float stiffness = PageSpacing / 4.0f; // Critical Damping = 2 * sqrt(inertia * k)
          float criticalDamping = 2 * Mathf.Sqrt(stiffness);
          return -stiffness * diff - criticalDamping * v;
        });

        // Speeds under 1 unit/s count as stopped, which is what the subclasses' IsTransitioning
        // tests.
        if (Mathf.FloorToInt(Mathf.Abs(_dragVel)) == 0) {
          _dragVel = 0;
        }
      }

      // Clip time is derived from this frame's position before sampling; the auto cycle runs last,
      // and its jump takes effect next frame.
      UpdateAnimTime();
      SampleAnimation();
      UpdateAutoCycle();
    }

    protected void UpdateAnimTime() {
      // Calculate anim time
      // Note: '%' is not modulo in C#
      if (IsBookEnded) {
        _currentAnimTime = Mathf.Clamp(_dragPos / PageSpacing, 0, PageCount - 1);
      }
      else {
        // Wraps over PageCount - 1 pages: with PageCount 4 and a position of -0.5 pages, the
        // remainder is -0.5, plus 3 gives 2.5.
        _currentAnimTime = (_dragPos / PageSpacing) % (PageCount - 1);
        if (_currentAnimTime < 0) {
          _currentAnimTime += PageCount - 1;
        }
      }
      _currentAnimTimeMod = _currentAnimTime % 1;

      // Biasing time samples to integer boundaries
      if(_currentAnimTimeMod < TimeSnapTolerance) {
        _currentAnimTimeMod = 0;
        _currentAnimTime = Mathf.FloorToInt(_currentAnimTime);
      }
      else if(_currentAnimTimeMod > (1 - TimeSnapTolerance)) {
        _currentAnimTimeMod = 0;
        _currentAnimTime = Mathf.CeilToInt(_currentAnimTime);
      }
    }

    /// <summary>
    /// Needs _anim and its clip to be set; the state is enabled only for the Sample call and then
    /// disabled again, so it does not advance on its own.
    /// </summary>
    protected void SampleAnimation() {
      // Set sample time
      AnimationState currentAnimState = _anim[_anim.clip.name];
      currentAnimState.time = _currentAnimTime;
      // Sample
      currentAnimState.enabled = true;
      _anim.Sample();
      currentAnimState.enabled = false;
    }

    protected virtual void UpdateAutoCycle() {
      if (!_dragging && AutoCycleTime > 0) {
        // Check time
        _cycleTimer += Time.deltaTime;
        if (_cycleTimer > AutoCycleTime) {
          // Go next
          _cycleTimer = 0;
          ButtonEvt_Next();
        }
      }
    }
    #endregion

    #region "Button Events"
    public void ButtonEvt_Previous() {
      _cycleTimer = 0; // Reset auto cycle
      _forceJump = true;
      _jumpTarget = _dragPos - PageSpacing;

      // Book End Left Limit
      if (IsBookEnded) {
        // In book-ended mode, Previous on page 0 keeps the target at 0.
        _jumpTarget = Mathf.Max(0, _jumpTarget);
      }

      Evt_Previous ();
    }

    public void ButtonEvt_Next() {
      _cycleTimer = 0; // Reset auto cycle
      _forceJump = true;
      _jumpTarget = _dragPos + PageSpacing;

      // Book End Right Limit
      if (IsBookEnded) {
        // With PageCount 4 and spacing 10, the target never passes 30.
        _jumpTarget = Mathf.Min(PageSpacing * (PageCount - 1), _jumpTarget);
      }

      Evt_Next ();
    }
    #endregion

    #region "class Constants"
    /// <summary>
    /// Multiplies PageSpacing for the flick-velocity threshold and divides it for the jump arrival
    /// distance.
    /// </summary>
    const float MagicNumber = 1.6f;
    /// <summary>
    /// Smoothing time constant, in seconds, for the drag velocity.
    /// </summary>
    private const float TimeToVelocity = 0.05f;
    #endregion
  }
}
