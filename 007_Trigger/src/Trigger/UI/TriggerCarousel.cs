using System;
using System.Collections.Generic;
using Trigger.UI;
using Trigger.Utils;
using Trigger.Dalradex;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Trigger.UI
{
	/// <summary>
	/// Carries no fields; subclasses of TriggerCarousel_UIAsset get the page's data through Load.
	/// </summary>
	public class TriggerCarousel_PageData { }

/// <summary>
/// Trigger UI asset.
/// </summary>
public class TriggerCarousel_UIAsset : UIAsset
{
	/// <summary>
	/// Loads data into the page element.
	/// </summary>
	/// <param name="data">Data.</param>
	public virtual void Load(TriggerCarousel_PageData data) { }

	/// <summary>
	/// Unloads the asset.
	/// </summary>
	public virtual void Unload() { }
}

/// <summary>
/// Animation is sampled every frame to place the three elements, and Mask clips them to this rect.
/// </summary>
[RequireComponent(typeof(Animation))]
[RequireComponent(typeof(Image))]
[RequireComponent(typeof(Mask))]
/// <summary>
/// Trigger carousel, custom carousel for floating carousel items
/// </summary>
public class TriggerCarousel : UIBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
	/// <summary>
	/// Fired when the user swipes left
	/// </summary>
	public event Action<SFXType> OnSwipeLeft = (SFXType a) => { };
	/// <summary>
	/// Fired when the user swipes right
	/// </summary>
	public event Action<SFXType> OnSwipeRight = (SFXType a) => { };
    
	/// <summary>
	/// Perform an action when we go to the previous page
	/// </summary>
	public Action Evt_Previous = () => { };
	/// <summary>
	/// Perform an action when we go to the next page
	/// </summary>
	public Action Evt_Next = () => { };

	/// <summary>
	/// Gets a value indicating whether this instance is dragging.
	/// </summary>
	/// <value><c>true</c> if this instance is dragging; otherwise, <c>false</c>.</value>
	public bool IsDragging { get; protected set; }
    
	/// <summary>
	/// The spacing between pages.
	/// </summary>
	public int PageSpacing;
	/// <summary>
	/// The amount of seconds it takes to auto cycle
	/// </summary>
	public float AutoCycleTime;
    /// <summary>
    /// Used to indicate that we are at the end of the book, 
    /// and no more forward navigation is allowed
    /// </summary>
    public bool IsBookEnded = false;

	/// <summary>
	/// What hierarchy idx will this element live at
	/// </summary>
	public int HierarchyIdxForFrontElement;
	/// <summary>
	/// How long time between element swapping.
	/// </summary>
	public float ElementSwapTime;

	// Indicator Settings
	/// <summary>
	/// The indicator sprite.
	/// </summary>
	public Sprite IndicatorSprite;
    /// <summary>
    /// The indicator sprite for pages that are off
    /// </summary>
    public Sprite IndicatorSpriteOff;
	/// <summary>
	/// The indicator group.
	/// </summary>
	public RectTransform IndicatorGroup;
	/// <summary>
	/// The color of the indicator when it is active.
	/// </summary>
	public Color IndicatorColor_Active;
	/// <summary>
	/// The color of the indicator when it is inactive.
	/// </summary>
	public Color IndicatorColor_Inactive;
	/// <summary>
	/// The x spacing between indicators in pixels
	/// </summary>
	public int IndicatorSpacingAdjustment = 0;

    // Sound Settings
    /// <summary>
    /// The SF x_ swip e_ left.
    /// </summary>
    public SFXType SFX_Swipe_Left;
    /// <summary>
    /// The SF x_ swip e_ right.
    /// </summary>
    public SFXType SFX_Swipe_Right;

	// Variables to be assigned by subclass

	/// <summary>
	/// The anim.
	/// </summary>
	protected Animation Anim;
	/// <summary>
	/// Force a jump to the next page (without dragging)
	/// </summary>
	protected bool ForceJump = false;
	/// <summary>
	/// Current drag position
	/// </summary>
	protected float DragPos;
	/// <summary>
	/// The drag velocity.
	/// </summary>
	protected float DragVel;
	/// <summary>
	/// The auto cycle time.
	/// </summary>
	protected float CycleTimer;
	/// <summary>
	/// The jump target.
	/// </summary>
	protected float JumpTarget;
	/// <summary>
	/// The prev anim time.
	/// </summary>
	protected float PrevAnimTime;
	/// <summary>
	/// The current animation time.
	/// </summary>
	protected float CurrentAnimTime;
	/// <summary>
	/// The current animation time mod.
	/// </summary>
	protected float CurrentAnimTimeMod;

	/// <summary>
	/// The swipe start pos.
	/// </summary>
	protected Vector2 SwipeStartPos;

	/// <summary>
	/// The _elements.
	/// </summary>
	TriggerCarousel_UIAsset[] _elements;
	/// <summary>
	/// Three reused elements. The animation time wraps in [0, 3), one unit per page.
	/// </summary>
	const int ElementCount = 3;

	/// <summary>
	/// The _page data.
	/// </summary>
	List<TriggerCarousel_PageData> _pageData;

	/// <summary>
	/// The _indicators.
	/// </summary>
	List<Image> _indicators;

	/// <summary>
	/// The off indicators drawn beneath the coloured ones.
	/// </summary>
	List<Image> _offIndicators;

	/// <summary>
	/// The time snap tolerance.
	/// </summary>
	const float TimeSnapTolerance = 0.001f;
	/// <summary>
	/// The magic number.
	/// </summary>
	const float MagicNumber = 1.6f;
	/// <summary>
	/// The _current pages.
	/// </summary>
	int[] _currentPages = new int[ElementCount];
	/// <summary>
	/// The indicator values.
	/// </summary>
	readonly float[] _indicatorValues = new float[ElementCount];

	/// <summary>
	/// Gets the page count.
	/// </summary>
	/// <value>The page count.</value>
	int PageCount{ get { return _pageData.Count; } }

	/// <summary>
	/// Setup anything we need
	/// </summary>
	protected override void Awake()
	{
	    base.Awake();
        
		// Cached here because SampleAnimation reads it every frame and Restart skips sampling
		// while it is null.
		Anim = GetComponent<Animation>();
		// Registered on Awake and unregistered on OnDestroy, so the service only holds carousels
		// that still exist.
		Service<DalradexAudioService>.I.RegisterCarousel(this);
	}

	/// <summary>
	/// Cleanup
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		Service<DalradexAudioService>.I.UnregisterCarousel(this);
	}

	/// <summary>
	/// Called when dragging begins
	/// </summary>
	/// <param name="eventData">Event data.</param>
    public void OnBeginDrag(PointerEventData eventData)
    {
        IsDragging = true;
		SwipeStartPos = eventData.position;
    }

	/// <summary>
	/// Called when draggin ends
	/// </summary>
	/// <param name="eventData">Event data.</param>
    public void OnEndDrag(PointerEventData eventData)
    {
        // Clearing this lets Update resume snapping. The timer below starts at -AutoCycleTime, so
        // after a release the next auto advance waits twice as long: for AutoCycleTime 5,
        // CycleTimer must pass 5 from -5, which takes more than 10 s.
        IsDragging = false;
        // Reset CycleTimer on release
        CycleTimer = -AutoCycleTime;
        
		// Play swipe sound
        if (eventData.position.x < SwipeStartPos.x)
        {
            // Direction comes from the release point against the start point. A release at the
            // same x counts as a right swipe.
            OnSwipeLeft(SFX_Swipe_Left);
        }
        else
        {
            OnSwipeRight(SFX_Swipe_Right);
        }
        SwipeStartPos = Vector2.zero;
    }

	/// <summary>
	/// Called when dragging is being updated
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnDrag(PointerEventData eventData)
    {
		// check for left click
		if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }
        
        // Return if not active in scene
        if (!IsActive())
        {
            return;
        }

		// Convert the drag to world coordinates
		var origin = eventData.pressEventCamera.ScreenToWorldPoint(Vector3.zero);
        // Subtracting the world point of the screen origin cancels the camera's position, leaving
        // only the drag as a world-space vector.
        var dragTo = eventData.pressEventCamera.ScreenToWorldPoint(eventData.delta);
        var worldDrag = dragTo - origin;
        
		// Evaluate to make sure we havn't just dragged up or down
		if( Mathf.Abs(worldDrag.x) > Mathf.Abs(worldDrag.y) )
        {
            // Subtracted, so dragging the finger left raises DragPos and moves toward later pages.
            DragPos -= worldDrag.x;
			if (IsBookEnded)
            {
                // Keeps DragPos within [0, PageSpacing*(PageCount-1)]. With one page this range is
                // [0, 0].
                DragPos = Mathf.Clamp(DragPos, 0, PageSpacing*(PageCount-1));
            }
	    }
	    else
	    {
            // Vertical drag, ignore.
	        return;
	    }
	    
		// Update the velocity of our drag
        var vel = -worldDrag.x / Time.unscaledDeltaTime;
        // Smooths the velocity. At 60 fps the factor is about 0.0167/0.05 ≈ 0.33 per frame. At 20
        // fps or slower Lerp clamps the factor to 1 and the raw velocity is taken.
        DragVel = Mathf.Lerp(DragVel, vel, Time.unscaledDeltaTime / 0.05f);
    }

	/// <summary>
	/// Called when time updates
	/// </summary>
    void Update()
    {
		// Sometimes we enable the page before it can populate its _pageData. Just let it wait for now.
		if (_pageData == null)
		{
			// Stays idle until BuildCarousel has supplied page data.
			return;
		}

		// While we arn't dragging we need to snap toward an ideal
		// offset value
		if (!IsDragging)
	    {
			// Velocity threshold for a flick. With PageSpacing 100, speeds above 160 per second
			// snap toward the next page instead of the nearest one.
			var snappingPoint = PageSpacing*MagicNumber;
			var snapTargetIfGoingLeft = Mathf.Floor(DragPos/PageSpacing);
			var snapTargetIfGoingRight = Mathf.Ceil(DragPos/PageSpacing);
			var snapTargetIfNoExtremeVelocity = Mathf.Round(DragPos/PageSpacing);
			
			var dragVelExceedsRightSnapPoint = (DragVel > snappingPoint);
			var dragVelExceedsLeftSnapPoint = (DragVel < -snappingPoint);
			
			// With PageSpacing 100 and DragPos 230, the target is 300 for a fast positive flick,
			// 200 for a fast negative one, and 200 otherwise.
			var target = PageSpacing * (dragVelExceedsRightSnapPoint?snapTargetIfGoingRight:dragVelExceedsLeftSnapPoint?snapTargetIfGoingLeft:snapTargetIfNoExtremeVelocity);
           
			// If we force a jump, we are overriding
			if( ForceJump )
            {
                
                // Check to see if we are within reach of our jump target, 
                // move current position towards the target until we make at
                // lease 1/2 way of the target.
                if (Mathf.Abs(DragPos - JumpTarget) < PageSpacing / MagicNumber)
                {
                    // Disable the jump
                    ForceJump = false;
                }
                else
                {
                    // Holds the jump target until DragPos is within PageSpacing/1.6 (0.625 of a
                    // page) of it. After that, normal snapping settles on the nearest page.
                    target = JumpTarget;
                }
            }

		    // Runge-Kutta4, integrator
			// https://en.wikipedia.org/wiki/Runge%E2%80%93Kutta_methods
		    RungeKutta4.Integrate(
		        ref DragPos,
		        ref DragVel,
		        Time.unscaledDeltaTime,
		        (x, v) =>
		        {
		            // Stiffness is PageSpacing/4 and damping is 2*sqrt(stiffness), which is
		            // critical damping for unit mass, so the motion settles without oscillating.
		            // With PageSpacing 100 these are 25 and 10.
		            var targetDelta = x - target;
            
		            // spring "stiffness"
		            var SpringStiffness = PageSpacing/4f;
            
		            // dampening for the spring
		            var SpringDampen = 2*Mathf.Sqrt(SpringStiffness);

					// self.force defines the force on an object attached to a
					// spring. It is calculated using Hooks law in 1-D.
					return -SpringStiffness*targetDelta -SpringDampen*v;
		        }
		    );
        }
        
        // Book Checks
        if (IsBookEnded)
        {
            // Clamped again after integration, because leftover drag velocity can carry the spring
            // past either end.
            DragPos = Mathf.Clamp(DragPos, 0, PageSpacing*(PageCount-1));
        }
        
        // Now that we have our number, lets find out what elements to display
		UpdateAnimTime();

		// Sample the animation
		SampleAnimation();

		// Update our timer
		UpdateAutoCycle();
        
		// Update the element
		UpdateElementOrder();

		// Update the indicator values
		UpdateIndicatorValues();
        
		// Last: Pass our estimates towards previous.
		PrevAnimTime = CurrentAnimTime;
	}

	/// <summary>
	/// Updates the anim time.
	/// </summary>
	private void UpdateAnimTime()
	{
		// C# % keeps the sign of the dividend, so negative positions are shifted up. With
		// PageSpacing 100 and DragPos -50, -0.5 becomes 2.5.
		CurrentAnimTime = (DragPos/PageSpacing) % ElementCount;
		if( CurrentAnimTime < 0 )
		{
			CurrentAnimTime += ElementCount;
		}
        
		// Fraction of the way between two pages. It drives the indicator blending.
		CurrentAnimTimeMod = CurrentAnimTime % 1;
        
		// XXX This is a special check to make sure we can stop at the
		//		proper time based on the time slide. It doesn't look
		//		to have any side effects.
		if (CurrentAnimTimeMod < TimeSnapTolerance)
		{
			CurrentAnimTimeMod = 0;
			// Snapping to a whole number lets the animation land exactly on a keyframe when the
			// spring has almost settled.
			CurrentAnimTime = Mathf.FloorToInt(CurrentAnimTime);
		}
		else if (CurrentAnimTimeMod > 0.999f)
		{
			CurrentAnimTimeMod = 0;
			// Rounding up can produce exactly 3 (ElementCount). UpdateIndicatorValues treats this
			// the same as 0.
			CurrentAnimTime = Mathf.CeilToInt(CurrentAnimTime);
		}
	}

	void SampleAnimation()
    {
        // Uses the clip named on the Animation component, so Anim.clip must be set. The state is
        // enabled only for Sample, so the clip never plays on its own.
        var anim_state = Anim[Anim.clip.name];
        anim_state.time = CurrentAnimTime;
        anim_state.enabled = true;
        
        Anim.Sample();
        
        anim_state.enabled = false;
    }

    /// <summary>
    /// Update the autocycle
    /// </summary>
    private void UpdateAutoCycle()
    {
        if (!IsDragging && AutoCycleTime > 0)
        {
            // Scaled deltaTime, unlike the unscaled drag and spring, so a timeScale of 0 pauses
            // auto advance but not swiping.
            CycleTimer += Time.deltaTime;
            if (CycleTimer > AutoCycleTime)
            {
                CycleTimer = 0;
                ButtonEvt_Next();
            }
        }
    }

    /// <summary>
    /// Updates the order of the elements based on the position
    /// </summary>
    void UpdateElementOrder()
    {
        // Each front change happens once per crossing, guarded by the sibling index. It reloads
        // the slot on the far side with the next page when moving forward, or the previous page
        // when moving back. A time exactly on a boundary matches no branch.
        if( (CurrentAnimTime < ElementSwapTime) || (CurrentAnimTime > ElementCount-1+ElementSwapTime) )
        {
            // Update the first element (the dates comming in front of the first object)
            if(_elements[1].RectTransform.GetSiblingIndex() != HierarchyIdxForFrontElement)
            {
                // Set the sibling
                _elements[1].RectTransform.SetSiblingIndex(HierarchyIdxForFrontElement);

                // Set the event values
                var page_data_num = CurrentAnimTime < PrevAnimTime ? GetWrappedPageDataIndex(_currentPages[1] - 1) : GetWrappedPageDataIndex(_currentPages[1] + 1);
                var element_num = CurrentAnimTime < PrevAnimTime ? 0 : ElementCount-1;
                
                // Assign the values
                AssignPageDataToElement(page_data_num, element_num);
            }
        }
        // Update the second element (element appears to the third)
        if( CurrentAnimTime > ElementSwapTime && CurrentAnimTime < 1 + ElementSwapTime )
        {
            // Update the second element (dates comming in front of second element)
            if(_elements[2].RectTransform.GetSiblingIndex() != HierarchyIdxForFrontElement)
            {
                // Set sibling
                _elements[2].RectTransform.SetSiblingIndex(HierarchyIdxForFrontElement);

                // Set the event values
                var page_data_num = CurrentAnimTime < PrevAnimTime ? GetWrappedPageDataIndex(_currentPages[2] - 1) : GetWrappedPageDataIndex(_currentPages[2] + 1);
                var element_num = CurrentAnimTime < PrevAnimTime ? 1 : 0;
                
	            // Assign the values
                AssignPageDataToElement(page_data_num, element_num);
            }
        }
        else if( CurrentAnimTime > 1 + ElementSwapTime && CurrentAnimTime < ElementCount-1 + ElementSwapTime )
        {
            // Update the last element (third element in the sequence, appears first)
            if(_elements[0].RectTransform.GetSiblingIndex() != HierarchyIdxForFrontElement)
            {
                // Set Sibling
                _elements[0].RectTransform.SetSiblingIndex(HierarchyIdxForFrontElement);

                // Set the event values
                var page_data_num = CurrentAnimTime < PrevAnimTime ? GetWrappedPageDataIndex(_currentPages[0] - 1) : GetWrappedPageDataIndex(_currentPages[0] + 1);
                var element_num = CurrentAnimTime < PrevAnimTime ? ElementCount-1 : 1;
	            
                // Assign the values
                AssignPageDataToElement( page_data_num, element_num);
            }
        }
    }

	/// <summary>
	/// Updates the indicator values
	/// </summary>
	void UpdateIndicatorValues()
    {
		// If the Indicator Group is null, 
		if (_indicators == null)
		{
			// Null when there is no IndicatorSprite or fewer than two pages.
			return;
		}

		// ELEMENT 3 TO 1
        if( CurrentAnimTime >= ElementCount || CurrentAnimTime < 1 )
        {
            // Brightness of each slot's page. At time 0.25, slot 1 gets 0.75 and slot 2 gets 0.25.
            _indicatorValues[0] = 0;
            _indicatorValues[1] = 1-CurrentAnimTimeMod;
            _indicatorValues[2] = CurrentAnimTimeMod;
        }
		// ELEMENT 1 TO 2
		else if( CurrentAnimTime < 2 )
        {
            _indicatorValues[0] = CurrentAnimTimeMod;
            _indicatorValues[1] = 0;
            _indicatorValues[2] = 1-CurrentAnimTimeMod;
        }
		// ELEMENT 2 TO 3
		else
        {
            _indicatorValues[0] = 1-CurrentAnimTimeMod;
            _indicatorValues[1] = CurrentAnimTimeMod;
            _indicatorValues[2] = 0;
        }

		// Assign Indicator Color Values
		_indicators[_currentPages[0]].color = Color.Lerp(IndicatorColor_Inactive, IndicatorColor_Active, _indicatorValues[0]);
		// When slots share a page (with two pages the slots hold [1, 0, 1]), the later write wins.
		_indicators[_currentPages[1]].color = Color.Lerp(IndicatorColor_Inactive, IndicatorColor_Active, _indicatorValues[1]);
		_indicators[_currentPages[2]].color = Color.Lerp(IndicatorColor_Inactive, IndicatorColor_Active, _indicatorValues[2]);
	}

    //
    // Button Events
    //
    
    /// <summary>
	/// Buttons the evt_ previous.
	/// </summary>
    public void ButtonEvt_Previous()
    {
        // A manual press restarts the auto-advance wait.
        CycleTimer = 0;
        ForceJump = true;
		// Measured from the current position, not from a page boundary.
		JumpTarget = DragPos-PageSpacing;
        if (IsBookEnded)
        {
            JumpTarget = Mathf.Max(0, JumpTarget);
        }
        
        Evt_Previous();
    }

    /// <summary>
	/// Buttons the evt_ next.
	/// </summary>
    public void ButtonEvt_Next()
    {
        CycleTimer = 0;
        ForceJump = true;
		JumpTarget = DragPos+PageSpacing;
        if (IsBookEnded)
        {
            // With IsBookEnded set, the last page is the furthest a jump can go.
            JumpTarget = Mathf.Min(PageSpacing*(PageCount-1), JumpTarget);
        }
        
        Evt_Next();
    }

	//
	// Build and Refresh commands
	//

	/// <summary>
	/// Builds the carousel and the indicators
	/// </summary>
	/// <param name="pageData">Page data.</param>
	public void BuildCarousel(List<TriggerCarousel_PageData> pageData)
	{
		// Assign page data
		_pageData = pageData;
        
		// Get all of the elements in our GameObject
		_elements = GetComponentsInChildren<TriggerCarousel_UIAsset>();

		// Only build indicators if we have any
		if( IndicatorSprite != null && PageCount >= 2 )
		{
			// Must follow the assignment of _pageData, since indicator count and layout use its
			// size.
			Buildindicators();
		}

		// Needs _elements filled first, because it loads pages into them.
		Init();
	}

	/// <summary>
	/// Assigns the pages to elements.
	/// </summary>
	private void Init()
	{
		if (_pageData == null)
		{
			Debug.LogWarning("Page data it null when attempting to call init()");
			return;
		}

		// Slot 0 holds the previous page, slot 1 the current, slot 2 the next. Five pages give [4,
		// 0, 1]; one page gives [0, 0, 0].
		_currentPages = new int[]
		{
			GetWrappedPageDataIndex(_pageData.Count - 1),
			0,
			GetWrappedPageDataIndex(1),
		};
		
		AssignPageDataToElement( _currentPages[0], 0 );
		AssignPageDataToElement( _currentPages[1], 1 );
		AssignPageDataToElement( _currentPages[2], 2 );
	}

	/// <summary>
	/// Clears the carousel of all the data as well as its indicators
	/// </summary>
	public void ClearCarousel()
	{
		// Clear the page numbers sent to elements
		_currentPages = null;

		// Clear the indicators if they are present
		DestroyOffIndicators();
		if(_indicators != null)
		{
			foreach (var indicator in _indicators)
			{
				Destroy(indicator.gameObject);
			}
			_indicators.Clear();
			_indicators = null;
		}
		
		// Clear the page data if it exists
		if(_pageData != null)
		{
			// This is the list passed to BuildCarousel, so the caller's list is emptied too.
			_pageData.Clear();
			_pageData = null;
		}

		// Unload all of the elements
		if(_elements != null)
		{
			foreach (var element in _elements)
			{
				element.Unload();
			}
			_elements = null;
		}

		// Restart the state
		Restart();
	}

	/// <summary>
	/// Restarts this instance.
	/// </summary>
	void Restart()
	{
		IsDragging = false;
		ForceJump = false;
		CycleTimer = 0;
		DragPos = 0;
		DragVel = 0;
		CurrentAnimTime = 0;
		CurrentAnimTimeMod = 0;

		if(_indicators != null)
		{
			foreach (var indicator in _indicators)
			{
				indicator.color = IndicatorColor_Inactive;
			}
		}

		if (Anim != null)
		{
			// Sampling at time 0 returns the elements to the first frame's layout.
			SampleAnimation();
		}
	}

	/// <summary>
	/// Resets to first page.
	/// </summary>
	public void ResetToFirstPage()
	{
		// Restart zeroes the position before Init reloads pages 0 and its neighbours.
		Restart();
		Init();
	}

	/// <summary>
	/// Gets the cycle idx.
	/// </summary>
	/// <returns>The cycle idx.</returns>
	int GetWrappedPageDataIndex(int idx)
	{
		// Wrap around if we exceed the length of the cycle
		if (idx < 0)
		{
			// Any negative index returns the last page. Callers pass at most one below zero.
			return _pageData.Count - 1;
		}
		// With an empty list this modulo divides by zero and throws.
		return idx % _pageData.Count;
	}

	/// <summary>
	/// Buildindicators this instance.
	/// </summary>
	private void Buildindicators()
	{
		// Construct a list of images
		DestroyOffIndicators();
		_offIndicators = new List<Image>();
		_indicators = new List<Image>( _pageData.Count );
		for( var i = 0; i < _pageData.Count; ++i )
		{
			if (IndicatorSpriteOff != null)
			{
				// Created before the coloured indicator at the same position, so the coloured one
				// is a later sibling and draws on top. It is not kept in _indicators.
				_offIndicators.Add(BuildIndicator(IndicatorSpriteOff, Color.white, i, "Indicator-"+i+"-Off"));
			}
			// Build an Indicator to this Sprite
			// Create the object
			var indicator = BuildIndicator(IndicatorSprite, i!=0?IndicatorColor_Inactive:IndicatorColor_Active, i, "Indicator-"+i);

			// Add it to our list
			_indicators.Add(indicator);
		}
	}

	/// <summary>
	/// Destroys the off indicators, if any.
	/// </summary>
	private void DestroyOffIndicators()
	{
		if (_offIndicators == null)
		{
			return;
		}
		foreach (var offIndicator in _offIndicators)
		{
			Destroy(offIndicator.gameObject);
		}
		_offIndicators = null;
	}

	/// <summary>
	/// Builds the indicator.
	/// </summary>
	/// <returns>The indicator.</returns>
	/// <param name="sprite">Sprite.</param>
	/// <param name="color">Color.</param>
	/// <param name="num">Number.</param>
	Image BuildIndicator(Sprite sprite, Color color, int num, string indicatorName)
	{
		// Create the object
		var go = new GameObject(indicatorName, typeof (RectTransform));
		var rectTran = go.GetComponent<RectTransform>();
		rectTran.SetParent(IndicatorGroup, false);

		var indicator = go.AddComponent<Image>();
		indicator.sprite = sprite;
		indicator.color = color;
		// Native size must be set before the width is read below.
		indicator.SetNativeSize();

		var candidateWidth = rectTran.rect.width + IndicatorSpacingAdjustment;
		// Centres the row on the group. With 5 pages and a candidate width of 20, the x positions
		// are -40, -20, 0, 20, 40.
		rectTran.anchoredPosition = new Vector2(-((_pageData.Count - 1) * candidateWidth / 2) + candidateWidth * num, 0);

		return indicator;
	}

	/// <summary>
	/// Assigns the page data to element.
	/// </summary>
	/// <param name="pageDataNum">Page data number.</param>
	/// <param name="element">Element.</param>
	private void AssignPageDataToElement(int pageDataNum, int element)
	{
		// Just in case this is a no op, unload it first
		_elements[element].Unload();

		// Load this element up
		_elements[element].Load(_pageData[pageDataNum]);

		// Assign the new page number
		_currentPages[element] = pageDataNum;
	}
}

}
