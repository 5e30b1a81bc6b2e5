/*
 * Drives paged horizontal scrolling of a set of background layers from touch input. Start collects
 * every child layer, finds the root layer and the layers stuck to it, and builds the sorted world
 * x positions of the grid cells. One-finger touch events feed StartGesture, StepGesture and
 * EndDragGesture. The steps drag the layers live and track a smoothed velocity. When the finger
 * lifts, the layers move one cell left or right or snap back, always through Scroll, which tweens
 * every layer so the tracked root child lands on the current grid position. Drag and swipe
 * handlers are attached or detached when BlockDrag or BlockSwipe changes and when the component is
 * enabled or disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;
using Holoville.HOTween;

public class GridScroll : MonoBehaviour
{
    public bool IsDebugModeOn;
    public delegate void OnScrollLeftDelegate(float t);
    public delegate void OnScrollRightDelegate(float t);
    public delegate void OnScrollBackDelegate(float t);
    public delegate void ApplyDeltaDelegate(float delta);
    public delegate void OnSwipeLeftDelegate();
    public delegate void OnSwipeRightDelegate();

    /// <summary>
    /// Raised only when the end of a drag triggers the move; the public ScrollLeft, ScrollRight and
    /// ScrollBack overloads pass raiseEvent as false.
    /// </summary>
    public OnScrollLeftDelegate OnScrollLeft;
    public OnScrollRightDelegate OnScrollRight;
    public OnScrollBackDelegate OnScrollBack;
    /// <summary>
    /// Called on each applied drag step with ConvertedDelta, which is the drag measured in cells
    /// and capped at 1.
    /// </summary>
    public ApplyDeltaDelegate ApplyDelta;
    public OnSwipeLeftDelegate OnSwipeLeft;
    public OnSwipeRightDelegate OnSwipeRight;

    // obsolete, use blockScrollBy/unblockScrollBy instead
    public IGridScrollContrtoller GridScrollController;

    /// <summary>
    /// Number of grid cells. The grid offsets use a third of CanvasWidth whatever this value is,
    /// and the root and stuck layers need at least this many children because _canvasIndex wraps
    /// within it.
    /// </summary>
    public int CountOfCells = 3;
    public string RootChildName = "castle";
    /// <summary>
    /// Checked in EndDragGesture: passing either threshold turns a released drag into a page move
    /// instead of a snap back.
    /// </summary>
    public float VelocityInfinum = 1.4f;
    public float DeltaInfinum = 7.7f;
    public bool AutoSetPageToCurrentLevel = true;
    public bool BlockDrag;
    public bool BlockSwipe;
    public bool SwipeAutoHandle = true;
    /// <summary>
    /// When set, the controller's CanScrollLeft and CanScrollRight limit neither the drag
    /// resistance nor the page move, though IsScrollBlocked still stops drag steps.
    /// </summary>
    public bool IgnoreBlockFromController;
    /// <summary>
    /// Last values acted on; Update compares them with the public flags so the handlers are
    /// re-wired once per change.
    /// </summary>
    private bool _blockDrag;
    private bool _blockSwipe;
#region private fields

    private Vector2 _previousTouchPosition = Vector2.zero;
    private float _totalDelta;
    /// <summary>
    /// Smoothed drag speed; its sign picks the page direction in EndDragGesture.
    /// </summary>
    private float _velocity;
    private float _timestamp;
    /// <summary>
    /// Latches true for the rest of a gesture once the controller reports the scroll blocked; only
    /// StartGesture clears it.
    /// </summary>
    private bool _blockScroll;

    private bool _isFirstGestureStep = true;

    private List<float> _gridPositions = new List<float>();
    private List<BackgroundSprite> _backgroundSprites = new List<BackgroundSprite>();
    private List<Transform> _rootChildren = new List<Transform>();
    /// <summary>
    /// Children of each stuck layer sorted by x, keyed by the layer's object name; two stuck layers
    /// with the same name make Start throw on Add.
    /// </summary>
    private Dictionary<string, List<Transform>> _stickedChildren = new Dictionary<string, List<Transform>>();
    /// <summary>
    /// For each stuck layer: x of its child at the starting _canvasIndex minus the root child's x
    /// at that index, the offset Scroll keeps between them.
    /// </summary>
    private Dictionary<string, float> _stickedDelta = new Dictionary<string, float>();

    private int _gridIndex;
    private int _canvasIndex; // index of last entering canvas in _gridPositions;

    private Transform _transform;
    private BackgroundSprite _rootBackgroundSprite;
#endregion

    private float CanvasWidth;
    /// <summary>
    /// Set of components blocking page moves. It only affects TryToScrollLeft and TryToScrollRight,
    /// not live dragging.
    /// </summary>
    private readonly List<MonoBehaviour> _externalBlockers = new List<MonoBehaviour>();

    private bool _externalBlock
    {
        get { return _externalBlockers.Count != 0; }
    }

    // Use this for initialization
    void Start()
    {
        // Start expects a BackgroundLayer on this object, a child named RootChildName + "(root)",
        // and a BackgroundSprite on every child.
        _transform = transform;
        CanvasWidth = _transform.GetComponent<BackgroundLayer>().CanvasWidth;
        _blockDrag = BlockDrag;
        _blockSwipe = BlockSwipe;

        foreach (Transform child in _transform)
        {
            BackgroundSprite backgroundSprite = child.GetComponent<BackgroundSprite>();
            if (backgroundSprite == null)
            {
                Debug.LogError("Every child of " + transform.name + " must has BackgroundSprite as it's component");
                // Returning here skips the rest of Start, so no grid positions are generated.
                return;
            }

            _backgroundSprites.Add(backgroundSprite);

            if (child.name.Equals(RootChildName + "(root)"))
            {
                _rootBackgroundSprite = backgroundSprite;
            }

            if (backgroundSprite.StickToRoot)
            {
                List<Transform> childTransforms = new List<Transform>();
                foreach (Transform childTransform in child)
                {
                    childTransforms.Add(childTransform);
                }

                // Sorting by x makes index k mean the same left-to-right slot in every layer,
                // which _stickedDelta and Scroll rely on.
                childTransforms = childTransforms.OrderBy(t => t.position.x).ToList();
                _stickedChildren.Add(child.name, childTransforms);
            }
        }

        if (IsDebugModeOn)
        {
            Debug.Log("-- | using " + _rootBackgroundSprite.transform.name + " as root sprite for grid scroll");
        }

        Transform root = _rootBackgroundSprite.transform;
        for (int i = 0; i < root.childCount; i++)
        {
            _rootChildren.Add(root.GetChild(i));
        }

        _rootChildren = _rootChildren.OrderBy(t => t.position.x).ToList();
        _canvasIndex = _rootChildren.Count / 2;

        float _rootCanvasPosition = _rootChildren[_canvasIndex].position.x;

        foreach (string key in _stickedChildren.Keys)
        {
            List<Transform> stickedChildren = _stickedChildren[key];
            float stickCanvasPosition = stickedChildren[_canvasIndex].position.x;
            _stickedDelta.Add(key, stickCanvasPosition - _rootCanvasPosition);
        }

        GenerateGridPositions();
    }

    private void Update()
    {
        // The public flags may change at any time; comparing them with the shadow copies starts a
        // re-subscription only on the frame they change.
        if (_blockDrag != BlockDrag)
        {
            _blockDrag = BlockDrag;
            StartCoroutine(OnDragBlockUpdate());
        }

        if (_blockSwipe != BlockSwipe)
        {
            _blockSwipe = BlockSwipe;
            OnSwipeBlockUpdate();
        }
    }

    private IEnumerator OnDragBlockUpdate()
    {
        if (!BlockDrag)
        {
            // Handlers attach only once no finger is down, so every drag they see begins with
            // On_TouchStart resetting the gesture state.
            while (EasyTouch.GetTouchCount() != 0)
                yield return null;

            // The block may have been set again while the fingers were down.
            if (BlockDrag)
                yield break;

            EasyTouch.On_TouchStart += On_TouchStart;
            EasyTouch.On_TouchDown += On_TouchDown;
            EasyTouch.On_TouchUp += On_TouchUp;
        }
        else
        {
            // Removing a handler that is not attached does nothing, so the detach paths here, in
            // OnDisable and in OnDestroy can run repeatedly.
            EasyTouch.On_TouchStart -= On_TouchStart;
            EasyTouch.On_TouchDown -= On_TouchDown;
            EasyTouch.On_TouchUp -= On_TouchUp;
        }
    }

    private void OnSwipeBlockUpdate()
    {
        if (!BlockSwipe)
        {
            EasyTouch.On_SwipeStart2Fingers += On_SwipeStart2Fingers;
            EasyTouch.On_Swipe2Fingers += On_Swipe2Fingers;
            EasyTouch.On_SwipeEnd2Fingers += On_SwipeEnd2Fingers;
        }
        else
        {
            EasyTouch.On_SwipeStart2Fingers -= On_SwipeStart2Fingers;
            EasyTouch.On_Swipe2Fingers -= On_Swipe2Fingers;
            EasyTouch.On_SwipeEnd2Fingers -= On_SwipeEnd2Fingers;
        }
    }

    private void OnEnable()
    {
        StartCoroutine(OnDragBlockUpdate());
        OnSwipeBlockUpdate();
    }

    private void OnDisable()
    {
        EasyTouch.On_TouchStart -= On_TouchStart;
        EasyTouch.On_TouchDown -= On_TouchDown;
        EasyTouch.On_TouchUp -= On_TouchUp;

        EasyTouch.On_SwipeStart2Fingers -= On_SwipeStart2Fingers;
        EasyTouch.On_Swipe2Fingers -= On_Swipe2Fingers;
        EasyTouch.On_SwipeEnd2Fingers -= On_SwipeEnd2Fingers;
    }

    private void OnDestroy()
    {
        EasyTouch.On_TouchStart -= On_TouchStart;
        EasyTouch.On_TouchDown -= On_TouchDown;
        EasyTouch.On_TouchUp -= On_TouchUp;

        EasyTouch.On_SwipeStart2Fingers -= On_SwipeStart2Fingers;
        EasyTouch.On_Swipe2Fingers -= On_Swipe2Fingers;
        EasyTouch.On_SwipeEnd2Fingers -= On_SwipeEnd2Fingers;
    }

    private void GenerateGridPositions()
    {
        // (int)(CanvasWidth*100) % CountOfCells sets how many leading cells use the Ceil offset.
        // For example, CanvasWidth 10.24 with 3 cells gives 1024 % 3 = 1, so index 0 uses Ceil of
        // 10.24/3 and indices 1 and 2 use Floor.
        int extraIndex = (int)(CanvasWidth * 100) % CountOfCells;
        int middle = (int)Mathf.Floor( CountOfCells / 2 );

        for(int index = 0; index < CountOfCells; index++)
        {
            float offset = (index < extraIndex) ? MathHelpers.Ceil(CanvasWidth / 3f, 2) : MathHelpers.Floor(CanvasWidth / 3f, 2);

            // Cells are spread around the root's first child, shifted by this object's x, and the
            // offset is scaled by MathHelpers.Sign(index - middle).
            float xPosition = _rootBackgroundSprite.transform.GetChild(0).position.x + transform.position.x + MathHelpers.Sign(index - middle) * offset;
            _gridPositions.Add(MathHelpers.Round(xPosition, 2));

            if(IsDebugModeOn)
                Debug.Log("adding to _gridPositions value: " + xPosition);
        }

        // Sorting puts the cells in ascending x, and _gridIndex starts at the middle cell (1 of
        // 3).
        _gridPositions.Sort();
        _gridIndex = middle;
    }

    private void On_TouchStart(Gesture gesture)
    {
        if (gesture.touchCount == 1)
        {
            StartGesture(gesture);
        }
    }

    private void On_TouchDown(Gesture gesture)
    {
        if (gesture.touchCount == 1)
        {
            StepGesture(gesture, true);
        }
    }

    private void On_TouchUp(Gesture gesture)
    {
        if (gesture.touchCount == 1)
        {
            EndDragGesture(gesture);
        }
    }

    private void On_SwipeStart2Fingers(Gesture gesture)
    {
	    if (gesture.touchCount == 2)
	    {
		    StartGesture(gesture);
	    }
    }

    private void On_Swipe2Fingers(Gesture gesture)
    {
	    if (gesture.touchCount == 2)
	    {
		    StepGesture(gesture, false);
	    }
    }

    /// <summary>
    /// Empty, so a two-finger swipe never ends in a page move or a snap back from this handler.
    /// </summary>
    private void On_SwipeEnd2Fingers(Gesture gesture)
    {}

    private void StartGesture(Gesture gesture)
    {
        _previousTouchPosition = gesture.position;
        _totalDelta = 0;
        _velocity = 0;
        _timestamp = Time.time;
        // StopMove runs on every layer before any step of the new gesture moves them.
        _backgroundSprites.ForEach(c => c.StopMove());
        _blockScroll = false;

        _isFirstGestureStep = true;
    }

    private void StepGesture(Gesture gesture, bool moveChildren)
    {
        // The first step after StartGesture is skipped without updating _previousTouchPosition, so
        // the next delta is measured from the start position.
        if (_isFirstGestureStep)
        {
            _isFirstGestureStep = false;
            return;
        }

        // Once the latch is set, every later step and EndDragGesture do nothing until the next
        // StartGesture.
        if(_blockScroll || (GridScrollController != null && GridScrollController.IsScrollBlocked(gesture)))
        {
            _blockScroll = true;
            return;
        }

        float delta = gesture.position.x - _previousTouchPosition.x;
        delta = MathHelpers.PixelsToUnits(delta);
        delta = MathHelpers.Round(delta, 2);
        _previousTouchPosition = gesture.position;

        float currentTime = Time.time;
        float dt = currentTime - _timestamp;
        _timestamp = currentTime;

        // Example: delta 0.5 over dt 0.016 gives 10*0.5/1.016 ≈ 4.92, and from a previous velocity
        // of 0 the 80/20 blend gives about 3.94.
        float touchVelocity = 10 * delta / (1 + dt);
        _velocity = 0.8f * touchVelocity + 0.2f * _velocity;

        if (moveChildren)
        {
            if (!IgnoreBlockFromController && GridScrollController != null)
            {
                bool tryingToScrollLeft = delta < 0 && !GridScrollController.CanScrollLeft();
                bool tryingToScrollRight = delta > 0 && !GridScrollController.CanScrollRight();

                if (tryingToScrollLeft || tryingToScrollRight)
                {
                    // Resistance: a drag toward a side the controller disallows moves at 20%, so
                    // -0.5 becomes -0.1.
                    delta *= 0.2f;
                }
            }

            _totalDelta += delta;

            // Dead zone: layers move only once |_totalDelta| reaches 0.1, and then only by this
            // step's delta. Steps of 0.04, 0.04, 0.04 therefore move nothing, nothing, then 0.04.
            if (Mathf.Abs(_totalDelta) >= 0.1f)
            {
                TranslateChildren(new Vector3(delta, 0, 0));

                if (ApplyDelta != null)
                {
                    ApplyDelta.Invoke(ConvertedDelta());
                }
            }
        }
        else
        {
            _totalDelta += delta;
        }
    }

    private void EndDragGesture(Gesture gesture)
    {
        if(_blockScroll) return;

        // The direction comes from the velocity sign even when only the distance passed its
        // threshold, so _totalDelta 8 released with velocity -0.2 scrolls left.
        bool isBigDelta = Mathf.Abs(_totalDelta) > DeltaInfinum;
        bool isHighVelocity = Mathf.Abs(_velocity) > VelocityInfinum;

        if(isBigDelta || isHighVelocity)
        {
            if(_velocity < 0)
            {
                TryToScrollLeft(0.4f, gesture);
            }
            else
            {
                TryToScrollRight(0.4f, gesture);
            }
        }
        else
        {
            ScrollBack(0.4f, true); // hardcoded.
        }
    }

    private void TryToScrollLeft(float t, Gesture g)
    {
        // The controller is consulted only when it is present and not ignored; it must neither
        // block nor forbid leftward scrolling.
        bool gridScrollControllerAllowsToScroll = IgnoreBlockFromController ||
                                                  GridScrollController == null ||
                                                  (!GridScrollController.IsScrollBlocked(g) && GridScrollController.CanScrollLeft());
        bool canScroll = !BlockDrag && !_externalBlock && gridScrollControllerAllowsToScroll;

        if (canScroll)
        {
            ScrollLeft(t, true);
        }
        else
        {
            // A refused page move snaps back over twice t, which is 0.8 seconds when called from
            // EndDragGesture.
            ScrollBack(t * 2, true);
        }
    }

    private void TryToScrollRight(float t, Gesture g)
    {
        bool gridScrollControllerAllowsToScroll = IgnoreBlockFromController ||
                                                  GridScrollController == null ||
                                                  (!GridScrollController.IsScrollBlocked(g) && GridScrollController.CanScrollRight());
        bool canScroll = !BlockDrag && !_externalBlock && gridScrollControllerAllowsToScroll;

        if (canScroll)
        {
            ScrollRight(t, true);
        }
        else
        {
            ScrollBack(t * 2, true);
        }
    }

    private float ConvertedDelta()
    {
        float THIRD_CANVAS = CanvasWidth / CountOfCells;
        // Capped at 1 only from above. CanvasWidth 12 with 3 cells gives 4 units per cell, so
        // _totalDelta 2 gives 0.5, 6 gives 1 and -6 gives -1.5.
        return Mathf.Min(_totalDelta / THIRD_CANVAS, 1);
    }

    private void TranslateChildren(Vector3 translate)
    {
        _backgroundSprites.ForEach(c => {
            c.Translate(translate);
            c.CheckPositions();
        });
    }

    /// <summary>
    /// Moving to the previous cell wraps from the first cell to the last and then advances
    /// _canvasIndex, which also wraps. With 3 cells, grid 0 and canvas 2 become grid 2 and canvas
    /// 0.
    /// </summary>
    private void PrevoiusGridIndexes()
    {
        _gridIndex--;
        if (_gridIndex < 0)
        {
            _gridIndex = CountOfCells - 1;
            _canvasIndex++;
            if (_canvasIndex == CountOfCells)
            {
                _canvasIndex = 0;
            }
        }
    }

    /// <summary>
    /// Mirror of PrevoiusGridIndexes: wrapping past the last cell moves _canvasIndex back, so with
    /// 3 cells grid 2 and canvas 0 become grid 0 and canvas 2.
    /// </summary>
    private void NextGridIndexes()
    {
        _gridIndex++;
        if (_gridIndex == CountOfCells)
        {
            _gridIndex = 0;
            _canvasIndex--;
            if (_canvasIndex < 0)
            {
                _canvasIndex = CountOfCells - 1;
            }
        }
    }

    public void ScrollToFirstPage(float t = 0.6f)
    {
        // Steps forward through the indexes to the middle cell and scales the tween time by the
        // step count. From _gridIndex 2 of 3 this takes 2 steps, so 1.2 seconds by default; if
        // already at the middle, the duration is 0.
        int scrollsCount = 0;

        while (_gridIndex != (int) Mathf.Floor(CountOfCells / 2))
        {
            NextGridIndexes();
            scrollsCount++;
        }

        Scroll(scrollsCount*t);
    }

    public int PageIndex
    {
        get
        {
            // Maps grid index 0 to 2, index 2 to 3, and every other index to 1.
            if (_gridIndex == 0) return 2;
            if (_gridIndex == 2) return 3;
            return 1;
        }
    }

    public int CountOfPages
    {
        get { return CountOfCells; }
    }

    /// <summary>
    /// Tweens every layer so the root child at _canvasIndex lands on _gridPositions[_gridIndex].
    /// For example, a grid x of 0 with the root child at 3.5 moves the plain layers by -3.5.
    /// </summary>
    private void Scroll(float t)
    {
        float _rootCanvasPosition = _rootChildren[_canvasIndex].position.x;

        foreach (BackgroundSprite backgroundSprite in _backgroundSprites)
        {
            float delta = -_rootCanvasPosition + _gridPositions[_gridIndex];
            
            // A stuck layer aims its own child at the grid x plus its stored offset, then divides
            // the shift by ParalaxFactor. Offset 0.2, child at 4.1 and factor 0.5 give (0.2 - 4.1)
            // / 0.5 = -7.8.
            if (backgroundSprite.StickToRoot)
            {
                string name = backgroundSprite.transform.name;
                float desiredCanvasCoord = _gridPositions[_gridIndex] + _stickedDelta[name];
                delta = desiredCanvasCoord - _stickedChildren[name][_canvasIndex].position.x;
                delta /= backgroundSprite.ParalaxFactor;
            }

            backgroundSprite.MoveBy(delta, t, EaseType.EaseOutQuint);
        }
    }

    private void ScrollLeft(float t, bool raiseEvent)
    {
        PrevoiusGridIndexes();
        Scroll(t);
        if (raiseEvent && OnScrollLeft != null)
        {
            OnScrollLeft(t);
        }
    }

    private void ScrollRight(float t, bool raiseEvent)
    {
        NextGridIndexes();
        Scroll(t);
        if (raiseEvent && OnScrollRight != null)
        {
            OnScrollRight(t);
        }
    }

    private void ScrollBack(float t, bool raiseEvent)
    {
        Scroll(t);
        if (raiseEvent && OnScrollBack != null)
        {
            OnScrollBack(t);
        }
    }

    public void ScrollLeft(float t)
    {
        ScrollLeft(t, false);
    }

    /// <summary>
    /// Every layer moves by the given delta, except stuck layers, which compute their own shift.
    /// </summary>
    public void ScrollLeft(float t, float delta)
    {
        // Leaves _gridIndex and _canvasIndex unchanged, so the next Scroll still aims at the
        // current cell; the sign of delta sets the direction.
        float _rootCanvasPosition = _rootChildren[_canvasIndex].position.x;
        
        foreach (BackgroundSprite backgroundSprite in _backgroundSprites)
        {
            float layerDelta = delta;
            if (backgroundSprite.StickToRoot)
            {
                string name = backgroundSprite.transform.name;
                // A stuck layer aims where the root child will be after the shift, plus its stored
                // offset.
                float desiredCanvasCoord = _rootCanvasPosition + delta + _stickedDelta[name];
                layerDelta = desiredCanvasCoord - _stickedChildren[name][_canvasIndex].position.x;
                layerDelta /= backgroundSprite.ParalaxFactor;
            }

            backgroundSprite.MoveBy(layerDelta, t, EaseType.EaseOutQuint);
        }
    }

    public void ScrollRight(float t, float delta)
    {
        // Same body as ScrollLeft(t, delta); the direction is carried only by the sign of delta.
        float _rootCanvasPosition = _rootChildren[_canvasIndex].position.x;

        foreach (BackgroundSprite backgroundSprite in _backgroundSprites)
        {
            float layerDelta = delta;
            if (backgroundSprite.StickToRoot)
            {
                string name = backgroundSprite.transform.name;
                float desiredCanvasCoord = _rootCanvasPosition + delta + _stickedDelta[name];
                layerDelta = desiredCanvasCoord - _stickedChildren[name][_canvasIndex].position.x;
                layerDelta /= backgroundSprite.ParalaxFactor;
            }

            backgroundSprite.MoveBy(layerDelta, t, EaseType.EaseOutQuint);
        }
    }

    public void ScrollRight(float t)
    {
        ScrollRight(t, false);
    }

    public void ScrollBack(float t)
    {
        ScrollBack(t, false);
    }

    public void BlockScrollBy(MonoBehaviour blocker)
    {
        // Duplicate blockers are ignored, so a single UnblockScrollBy call releases a blocker.
        if (!_externalBlockers.Contains(blocker))
        {
            _externalBlockers.Add(blocker);
        }
    }

    public void UnblockScrollBy(MonoBehaviour blocker)
    {
        _externalBlockers.Remove(blocker);
    }
}
