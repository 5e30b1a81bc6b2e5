/*
 * Displays a CustomGraph as vertex objects and lets the player trace its edges by dragging from
 * vertex to vertex, driven by a small state machine. EasyTouch callbacks only record a touch state
 * and world point; Update hands them to the current state's handler, which consumes them.
 * ViewGraph lays the graph out and builds the vertices, then the view passes through
 * StartingAnimation into Default. A touch on a starting vertex enters UserDrawing, releasing
 * cancels the attempt, and a fulfilled task runs the folding coroutine and ends in Complete.
 * Subclasses supply vertex creation and the rules for starting, continuing and closing.
 */
using Holoville.HOTween;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityToolbag;
using Vectrosity;

public class GraphView : MonoBehaviour
{
    protected bool _isDestroyed = false;

    /// <summary>
    /// Begin is stamped each time a drag enters UserDrawing and End when the task is fulfilled, so
    /// GetCompletionTime covers only the final, successful drag.
    /// </summary>
    protected float _timeStampBegin;
    protected float _timeStampEnd;

    /// <summary>
    /// Name of the end cap registered in Start and removed in OnDestroy; the rubber-band line
    /// refers to it by this name.
    /// </summary>
    private const string EndCapName = "Rounded";
    public bool IsDebug;

    public int GraphID;

    public AudioClip TaskAppearing, GraphMatching;
    
    [SortingLayer]
    public int vertexSortingLayerID;
    public int vertexSortingOrder;
    public Sprite vertexOpen;
    public Sprite vertexClosed;
    public Sprite vertexTeleport;
    public Sprite vertexFlip;

    [SortingLayer]
    public int edgeSortingLayerID;
    public int edgeSortingOrder;
    public Material edgeTaskLine;
    public Material edgeFinalLine;
    public Texture2D edgeFinalEndCap;
    public Sprite edgeArrow;

    public enum States
    {
        DoNothing,
        StartingAnimation,
        Default,
        UserDrawing,
        FoldingAnimation,
        Complete
    }
    protected States _currentState = States.DoNothing;
    /// <summary>
    /// Setting the state runs the old state's exit handler, raises OnStateChange with old and new
    /// values, stores the value, then runs the new state's enter handler. Assigning the current
    /// value still exits and re-enters it. An enter handler may assign again, as StartingAnimation
    /// does, so the move into StartingAnimation is followed at once by a reported StartingAnimation
    /// to Default change.
    /// </summary>
    protected States currentState 
    {
        get 
        {
            return _currentState;
        }
        set 
        {
            switch( _currentState )
            {
                case States.StartingAnimation:
                    StartingAnimation_ExitState();
                    break;
                case States.Default:
                    break;
                case States.UserDrawing: 
                    UserDrawing_ExitState();
                    break;
                case States.FoldingAnimation:
                    FoldingAnimation_ExitState();
                    break;
                case States.Complete:
                    Complete_ExitState();
                    break;
            }
            if (OnStateChange != null) OnStateChange.Invoke(_currentState, value);
            _currentState = value;
            switch( value )
            {
                case States.StartingAnimation:
                    StartingAnimation_EnterState();
                    break;
                case States.Default:
                    Default_EnterState();
                    break;
                case States.UserDrawing:
                    UserDrawing_EnterState();
                    break;
                case States.FoldingAnimation:
                    FoldingAnimation_EnterState();
                    break;
                case States.Complete:
                    Complete_EnterState();
                    break;
            }
        }
    }

    public States GetState()
    {
        return currentState;
    }

    protected CustomGraph _graph;

    protected Transform _transform;
    protected Transform _verticesTransform;
    protected Transform _finalEdgesTransform;

    public Vector2 GraphCenter = new Vector2(0f, 0.4f);

    /// <summary>
    /// When false, all three touch handlers return early, so no touch reaches the state handlers.
    /// </summary>
    public bool IsTouchEnabled = true;
    public bool FoldAnimationEnabled = true;

    /// <summary>
    /// Vertex the rubber-band line currently grows from; _temporaryLinePoints[0] is its position
    /// and [1] follows the touch point.
    /// </summary>
    protected VertexView _startingVertex;
    protected VectorLine _temporaryLine;
    protected Vector3[] _temporaryLinePoints;
    protected Vector3 _touchPoint; // world space
    protected enum TouchStates
    {
        Default,
        Start,
        Move,
        End
    }
    /// <summary>
    /// Hand-off between the touch callbacks and Update: Start and End are set back to Default once
    /// a state handler acts on them, while Move stays set and is handled every frame until another
    /// touch event overwrites it.
    /// </summary>
    [SerializeField]
    protected TouchStates _touchState = TouchStates.Default;

    /// <summary>
    /// Keyed by vertex ID; SetScales and SetPositions assume the IDs run 1..n, matching list
    /// indices 0..n-1.
    /// </summary>
    protected readonly Dictionary<int, VertexView> _vertices = new Dictionary<int, VertexView>();
    /// <summary>
    /// Edges placed during the current drag; their count is reported when a drag is cancelled, and
    /// the list is emptied then.
    /// </summary>
    protected List<FinalEdgeView> _finalLines = new List<FinalEdgeView>();

    // Event
    public delegate void OnGraphViewDelegate();
    public OnGraphViewDelegate OnGraphView;
    public delegate void OnGraphCompletionDelegate();
    public OnGraphCompletionDelegate OnGraphCompletion;
    public delegate void OnGraphCompletingStartDelegate();
    public OnGraphCompletingStartDelegate OnGraphCompletingStart;
    /// <summary>
    /// cancellStep receives the number of edges placed before release, totalSteps the graph's edge
    /// count.
    /// </summary>
    public delegate void OnGraphCompletingCancelledDelegate(int cancellStep, int totalSteps);
    public OnGraphCompletingCancelledDelegate OnGraphCompletingCancelled;
    public delegate void OnGraphWillDestroyDelegate();
    public OnGraphWillDestroyDelegate OnGraphWillDestroy;
    public delegate void OnStateChangeDelegate(States stateFrom, States stateTo);
    public OnStateChangeDelegate OnStateChange;

    public List<AudioClip> DotSounds = new List<AudioClip>();

    protected void Update()
    {
        switch( currentState )
        {
            case States.StartingAnimation:
                StartingAnimation_Update();
                break;
            case States.Default:
                Default_Update();
                break;
            case States.UserDrawing:
                UserDrawing_Update();
                break;
            case States.FoldingAnimation:
                FoldingAnimation_Update();
                break;
            case States.Complete:
                Complete_Update();
                break;
        }
    }

    #region [Unity Methods]

    private void Start()
    {
        AudioController.Instance.AddAudioClip( TaskAppearing );
        // Clips are registered here and removed in OnDestroy; dot sounds play at 0.2 volume, the
        // appearing sound at 0.5.
        AudioController.Instance.SetVolume( TaskAppearing, 0.5f );

        DotSounds.ForEach(( s ) =>
            {
                AudioController.Instance.AddAudioClip(s);
                AudioController.Instance.SetVolume(s, 0.2f);
            });

        AudioController.Instance.AddAudioClip( GraphMatching );

        _transform = transform;

        VectorLine.SetEndCap(EndCapName, EndCap.Mirror, edgeFinalLine, edgeFinalEndCap);
    }
    
    private void OnEnable()
    {
        // Subscription follows the enabled state; OnDestroy unsubscribes again, which has no
        // effect when OnDisable already removed the handlers.
        SubscribeEasyTouch();
    }

    private void OnDisable()
    {
        UnsubscribeEasyTouch();
    }

    private void OnDestroy()
    {
        // Clip removal is skipped when no audio controller instance exists.
        if (AudioController.Instance != null)
        {
            AudioController.Instance.RemoveClip( TaskAppearing );

            DotSounds.ForEach(( s ) =>
                {
                    AudioController.Instance.RemoveClip(s);
                });

            AudioController.Instance.RemoveClip( GraphMatching );
        }

        VectorLine.RemoveEndCap(EndCapName);
        
        UnsubscribeEasyTouch();
    }
        
    #endregion

    public void ViewGraph( CustomGraph g )
    {
        if (IsDebug)
        {
            Debug.Log("ViewGraph");
        }

        if( OnGraphView != null ) OnGraphView.Invoke();

        _isDestroyed = false; 

        GraphCenter = g.config.GetCustomPosition();
        Vector2 customSize = g.config.GetCustomSize();

        g.MoveGraphTo( GraphCenter );
        g.SetScale(1f, -1f);
        // The layout area is a fraction of the camera view: with orthographicSize 5, aspect 1.5
        // and a custom size of (0.8, 0.6), the graph is fitted into 12 by 6 world units.
        g.PlaceInSize(
            2f * Camera.main.orthographicSize * Camera.main.aspect * customSize.x, 
            2f * Camera.main.orthographicSize * customSize.y );

        _graph = g;

        // the container object for everything
        _transform = transform;

        // Layout is applied to the graph before any vertex object is created from its positions.
        CreateAllObjects();
        CreateGraph(); // creates a graph representation
                
        // Applied after creation so every child, the vertex container included, takes the view's
        // layer.
        SetLayerRecursively( gameObject, gameObject.layer );

        // StartingAnimation switches straight on to Default, so the view accepts touches when this
        // returns.
        currentState = States.StartingAnimation;
    }

    /// <summary>
    /// The placed-edge container and the vertex container are destroyed with their objects.
    /// </summary>
    public virtual void DestroyCurrentGraph()
    {
        if( OnGraphWillDestroy != null ) OnGraphWillDestroy.Invoke();

        if( _finalEdgesTransform != null )
        {
            // Unity's Destroy takes effect at the end of the frame; _vertices is not emptied here,
            // and CreateGraph clears it when the next graph is shown.
            Destroy( _finalEdgesTransform.gameObject );
            _finalLines.Clear();
        }

        if( _verticesTransform != null )
        {
            Destroy( _verticesTransform.gameObject );
        }
    }

    protected virtual void CreateAllObjects()
    {
        // create the game object to keep everything tidy
        GameObject obj = new GameObject("Vertices");
        _verticesTransform = obj.transform;
        _verticesTransform.parent = _transform;
        _verticesTransform.position = Vector3.zero;
    }

    // Main purpose is to create a graph object from the given configuration
    protected virtual void CreateGraph()
    {
        // destroy existing graph:
        _vertices.Clear();

        // create continues graph:
        List<CustomGraph.Vertex> vs = _graph.GetVertices();
        // The base CreateVertex only builds a named, positioned GameObject under the vertex
        // container; adding views to _vertices is left to overriding versions.
        foreach (CustomGraph.Vertex v in vs)
        {
            this.CreateVertex(v);
        }
    }

    /// <summary>
    /// Returns the first vertex, in dictionary enumeration order, whose ContainsPoint accepts the
    /// point, or null; where hit areas overlap, that order decides.
    /// </summary>
    protected VertexView VertextAtPoint(Vector2 p)
    {
        foreach( var kvp in _vertices )
        {
            if( kvp.Value.ContainsPoint( p ) )
            {
                return kvp.Value;
            }
        }
        return null;
    }

    protected virtual VertexView CreateVertex(CustomGraph.Vertex v)
    {
        GameObject vertexObj = new GameObject("vertex " + v.ID);
        Transform vertexTransform = vertexObj.transform;
        vertexTransform.parent = _verticesTransform;
        vertexTransform.position = MathHelpers.V2ToV3(v.Position, 0);
        vertexObj.layer = gameObject.layer;

        return null;
    } 

    protected void ResetVertices()
    {
        foreach( var kvp in _vertices )
        {
            kvp.Value.Reset();
        }
    }

    /// <summary>
    /// These defaults log an error; with IsStartingVertex returning false, no drag begins unless a
    /// subclass overrides it.
    /// </summary>
    protected virtual bool IsStartingVertex(VertexView v)
    { Debug.LogError("IsStartingVertex is not implemented"); return false; }

    protected virtual bool IsNextVertex(VertexView v) 
    { Debug.LogError("IsNextVertex is not implemented"); return true; }

    protected virtual bool IsVertexStillUsed(int vertexID, bool isFirst)
    { Debug.LogError("IsVertexStillUsed is not implemented"); return false; }

    #region [Navigation]

    public virtual List<float> GetScales()
    {
        List<float> scales = new List<float>();
        foreach (VertexView v in _vertices.Values)
        {
            scales.Add(v.scale);
        }
        return scales;
    }

    public virtual void SetScales(List<float> scales)
    {
        for (int i = 0; i < scales.Count; i++)
        {
            // scales[i] goes to the vertex with ID i + 1, e.g. scales[0] to vertex 1, tweened over
            // 0.5 s; an ID missing from the dictionary throws KeyNotFoundException.
            _vertices[i + 1].RescaleAnimation(scales[i], .5f);
        }
    }

    public virtual List<Vector3> GetPositions()
    {
        List<Vector3> positions = new List<Vector3>();
        foreach (VertexView v in _vertices.Values)
        {
            positions.Add(v.cachedTransform.position);
        }
        return positions;
    }

    public virtual void SetPositions(List<Vector2> positions)
    {
        for (int i = 0; i < positions.Count; i++)
        {
            // Assigning a Vector2 to position sets z to 0.
            _vertices[i + 1].cachedTransform.position = positions[i];
        }
    }

    #endregion

    /// <summary>
    /// In UserDrawing_Update, IsVertexValid decides whether the path moves on to the touched vertex
    /// and this check, inside it, whether an edge is placed, so a subclass can let the path pass
    /// through a vertex without drawing a line.
    /// </summary>
    protected virtual bool IsItPossibleToPlaceLine(int v1, int v2)
    {
        return true;
    }

    protected virtual bool IsVertexValid(int fromV, int toV) { return true; }

    protected FinalEdgeView CreateFinalEdge(VertexView v1, VertexView v2, VectorLine line)
    {
        float index1 = v1.VertexInfo.ID;
        float index2 = v2.VertexInfo.ID;
        
        GameObject obj = new GameObject("Final Edge (" + index1 + ", " + index2 + ")");
        Transform finalEdgeT = obj.transform;
        // The parent container exists only after UserDrawing_EnterState has run.
        finalEdgeT.parent = _finalEdgesTransform;
        finalEdgeT.position = Vector3.zero;
        
        FinalEdgeView edge = obj.AddComponent<FinalEdgeView>();
        edge.Init(v1, v2, line, edgeSortingLayerID);

        return edge;
    }

#region [State Machine]

    #region [StartingAnimation]

    protected void StartingAnimation_EnterState()
    {
        currentState = States.Default;
    }

    protected void StartingAnimation_Update() {}

    protected void StartingAnimation_ExitState() {}

    #endregion

    #region [Default]


    protected void Default_EnterState()
    {
        _touchState = TouchStates.Default;
    }

    protected void Default_Update()
    {
        if (_touchState == TouchStates.Start)
        {
            // The start is consumed at once so the same tap is not handled again on the next
            // frame.
            _touchState = TouchStates.Default;
            VertexView v = VertextAtPoint( _touchPoint );
            // A touch on a vertex that is not a valid start is treated like a touch on empty space
            // and resets every vertex.
            if( v != null && IsStartingVertex( v ) )
            {
                _startingVertex = v;
                currentState = States.UserDrawing;
            }
            else
            {
                // tapping on empty space:
                ResetVertices();
            }
            if (IsDebug) Debug.Log("Touch at " + _touchPoint + (v == null ? " found no vertices" : " found vertex with id:" + v.VertexInfo.ID));
        }
        // A release in this state only clears the flag; Move is never recorded while in Default.
        if (_touchState == TouchStates.End)
        {
            _touchState = TouchStates.Default;
        }

    }

    #endregion

    #region [UserDrawing]

    protected virtual bool IsTaskFulfilled()
    { Debug.LogError("IsTaskFulfilled is not implemented"); return true; }

    protected virtual void UserDrawing_OnEnter()
    {
        if( OnGraphCompletingStart != null )
            OnGraphCompletingStart.Invoke();
    }

    protected void UserDrawing_EnterState()
    {
        // Each new drag restarts the timer and builds a fresh container for its placed edges.
        _timeStampBegin = Time.time;
        UserDrawing_OnEnter();

        GameObject linesObj = new GameObject("Vector Lines");
        _finalEdgesTransform = linesObj.transform;
        _finalEdgesTransform.parent = _transform;
        _finalEdgesTransform.position = Vector3.zero;

        // Line width is 64 at a screen height of 2048 pixels and shrinks below it: 1536 pixels
        // gives 0.75 and a width of 48, while taller screens stay at 64.
        float resolutionScale = Mathf.Clamp( Screen.height / 2048f, 0f, 1f );

        _temporaryLinePoints = new Vector3[2];
        _temporaryLinePoints[0] = _startingVertex.cachedTransform.position;
        _temporaryLinePoints[1] = _touchPoint;
        _temporaryLine = new VectorLine ( 
            "Temporary Line",
         	_temporaryLinePoints,
         	edgeFinalLine,
         	64f * resolutionScale,
         	LineType.Discrete );
        _temporaryLine.vectorObject.transform.parent = _transform;
        _temporaryLine.sortingLayerID = edgeSortingLayerID;
        _temporaryLine.sortingOrder = 1;
        _temporaryLine.endCap = EndCapName;
        _temporaryLine.Draw3D();

        linesObj.layer = gameObject.layer;
        _temporaryLine.vectorObject.layer = gameObject.layer;
    }

    protected virtual void OnPlacingLine(VertexView v1, VertexView v2) { }

    protected virtual void OnTouchStateEnd() { }

    protected void UserDrawing_Update()
    {
        if (_touchState == TouchStates.Move)
        {
            // The loose end follows the finger on every frame of the drag.
            _temporaryLinePoints[1] = _touchPoint;
            
            VertexView v = VertextAtPoint(_touchPoint);
            if ( v != null && IsNextVertex(v))
            {
                int fromV = _startingVertex.VertexInfo.ID;
                int toV = v.VertexInfo.ID;

                if (IsVertexValid(fromV, toV))
                {
                    if (IsItPossibleToPlaceLine(fromV, toV))
                    {
                        // The end is snapped to the target vertex's position before the line is
                        // handed to the new edge.
                        _temporaryLinePoints[1] = v.cachedTransform.position;

                        _finalLines.Add(CreateFinalEdge(_startingVertex, v, _temporaryLine));
                        OnPlacingLine( _startingVertex, v );

                        // A vertex closes once IsVertexStillUsed reports no remaining use; the
                        // flag tells the check whether the ID was the start or the end of this
                        // edge.
                        if (!IsVertexStillUsed(fromV, true))
                        {
                            _vertices[fromV].Close();
                        }

                        if (!IsVertexStillUsed(toV, false))
                        {
                            _vertices[toV].Close();
                        }
                    }

                    // Handle teleporting vertex requirements
                    if (v.VertexInfo.Type == CustomGraph.Vertex.VertexTypes.Teleporting && _vertices[v.VertexInfo.BoundedID].state != VertexView.States.Closed)
                    {
                        // Touching a teleporting vertex whose bound partner is not closed
                        // continues the path from that partner, which is told through OnJumpTo;
                        // otherwise it continues from the touched vertex.
                        _startingVertex = _vertices[v.VertexInfo.BoundedID];
                        _startingVertex.OnJumpTo();
                    }
                    else
                    {
                        _startingVertex = v;
                    }

                    // A new point pair is built from the new start so the rubber band restarts
                    // there.
                    _temporaryLinePoints = new Vector3[2];
                    _temporaryLinePoints[0] = _startingVertex.cachedTransform.position;
                    _temporaryLinePoints[1] = _touchPoint;
                    _temporaryLine.Resize(_temporaryLinePoints);
                    _temporaryLine.Draw3D();




                    // Completion is checked only after a step onto a valid vertex; the time is
                    // recorded, the level reported, and the temporary line destroyed through its
                    // reference, which is why the redraw below checks for null.
                    if (IsTaskFulfilled())
                    {
                        _timeStampEnd = Time.time;
                        GraphCompletionData.OnLevelCompletion(GraphID, GetCompletionTime());
                        currentState = States.FoldingAnimation;
                        VectorLine.Destroy(ref _temporaryLine, _temporaryLine.vectorObject);
                    }
                }
            }

            if (_temporaryLine != null)
            {
                _temporaryLine.Draw3D();
            }
        }
        if (_touchState == TouchStates.End)
        {
            
            // Releasing before completion abandons the attempt: progress is reported, the placed
            // edges and the temporary line are destroyed, the vertices reset and a failure
            // recorded.
            if (OnGraphCompletingCancelled != null)
            {
                OnGraphCompletingCancelled.Invoke(_finalLines.Count, _graph.CountOfEdges());
            }
            // destroy all lines and start over
            VectorLine.Destroy(ref _temporaryLine, _temporaryLine.vectorObject);
            // Entering Default also sets the touch state back to Default, which consumes this End.
            currentState = States.Default;
            _finalLines.Clear();
            Destroy(_finalEdgesTransform.gameObject);
            OnTouchStateEnd();
            ResetVertices(); // it is a course of change the color
            GraphCompletionData.OnLevelFailure(GraphID);
        }
    }

    protected void UserDrawing_ExitState()
    {
    }

    #endregion

    #region [FoldingAnimation]

    protected void FoldingAnimation_EnterState()
    {
        StartCoroutine(OnFoldingAnimationEnter());
    }

    protected IEnumerator OnFoldingAnimationEnter()
    {
        // With folding disabled, Complete is entered straight away, without waiting or sound.
        if ( FoldAnimationEnabled )
        {
            // The wait lasts as long as the longest blink duration returned by any vertex.
            float delay = Single.MinValue;
            foreach (VertexView v in _vertices.Values)
            {
                delay = Mathf.Max(v.RunBlinkingAnimation(), delay);
            }
            yield return new WaitForSeconds(delay);

            AudioController.Instance.SetVolume(GraphMatching, 1f);
            AudioController.Instance.PlayAudioClip(GraphMatching);

            // Random magnitude of 430–610 degrees with a random sign: a sign draw of -0.3 and a
            // magnitude of 500 give -500 degrees, more than a full turn.
            float angle = UnityEngine.Random.Range(430f, 610f) * Mathf.Sign(UnityEngine.Random.Range(-1f, 1f));
            foreach (VertexView v in _vertices.Values)
            {
                // Every vertex moves to the world origin and turns through the same angle over the
                // same 2 s, so they fold together.
                HOTween.To(v.cachedTransform, 2f, new TweenParms().Prop("position", Vector3.zero).Ease(EaseType.EaseInOutQuad));
                HOTween.To(v, 2f, new TweenParms().Prop("angle", angle).Ease(EaseType.EaseInOutQuad));
            }
            yield return new WaitForSeconds(2f);

            // The sound fades over 0.2 s, and Complete is entered without waiting for the fade to
            // end.
            AudioController.Instance.VolumeFadeTo(GraphMatching, 0f, 0.2f, false, 
                Holoville.HOTween.EaseType.Linear, StopGrapfMatchingSound);
        }

        currentState = States.Complete;
    }

    /// <summary>
    /// Runs when the fade ends; stops the clip and restores full volume so the next play is
    /// audible.
    /// </summary>
    private void StopGrapfMatchingSound ( )
    {
        AudioController.Instance.StopAudioClip(GraphMatching);
        AudioController.Instance.SetVolume(GraphMatching, 1f);
    }

    protected void FoldingAnimation_Update() { }

    protected void FoldingAnimation_ExitState() { }

    #endregion

    #region [Complete]

    protected void Complete_EnterState()
    {
        if (OnGraphCompletion != null) OnGraphCompletion.Invoke();
    }

    protected void Complete_Update() { }

    protected void Complete_ExitState() { }    

    #endregion

#endregion

    #region [Input Handling]

    protected void SubscribeEasyTouch()
    {
        EasyTouch.On_TouchStart += On_TouchStart;
        EasyTouch.On_TouchDown += On_TouchDown;
        EasyTouch.On_TouchUp += On_TouchUp;
    }

    protected void UnsubscribeEasyTouch()
    {
        EasyTouch.On_TouchStart -= On_TouchStart;
        EasyTouch.On_TouchDown -= On_TouchDown;
        EasyTouch.On_TouchUp -= On_TouchUp;
    }

    /// <summary>
    /// Handles the start of user input, usually a single tap on a touchscreen or click on the desktop.
    /// Mouse clicks are considered finger 0 in this framework.
    /// </summary>
    protected void On_TouchStart(Gesture g)
    {
        // Gestures with more than one finger are ignored.
        if( g.touchCount > 1 ) return;

        if (!IsTouchEnabled) return;

        // Only recorded here; the state handler acts on it in the next Update, and a later event
        // before then overwrites it.
        _touchState = TouchStates.Start;

        _touchPoint = g.GetTouchToWordlPoint( 0f );
    }

    /// <summary>
    /// Handles the drag/swipe input, which may be also a mouse drag.
    /// </summary>
    protected void On_TouchDown(Gesture g)
    {
        if( g.touchCount > 1 ) return;

        if (!IsTouchEnabled) return;

        // Drag positions are recorded only outside Default, so Default_Update sees only Start and
        // End.
        if( !currentState.Equals( States.Default ) )
        {
            _touchState = TouchStates.Move;

            _touchPoint = g.GetTouchToWordlPoint( 0f );
        }
    }

    /// <summary>
    /// Handles the end of user input, when the finger has been released or the mouse button has been released.
    /// </summary>
    protected void On_TouchUp(Gesture g)
    {
        if( g.touchCount > 1 ) return;

        if (!IsTouchEnabled) return;

        // End is recorded in every state; only Default and UserDrawing react to it.
        _touchState = TouchStates.End;

        _touchPoint = g.GetTouchToWordlPoint( 0f );
    }

    #endregion

    #region [Utility Methods]
    /// <summary>
    /// Depth-first: the object takes the layer first, then each child subtree.
    /// </summary>
    protected void SetLayerRecursively(GameObject obj, int newLayer)
    {
        if (null == obj)
        {
            return;
        }

        obj.layer = newLayer;

        foreach (Transform child in obj.transform)
        {
            if (null == child)
            {
                continue;
            }
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }
    #endregion

    public virtual void Hide()
    {

    }

    #region Calculate Completion Time For Task.

    /// <summary>
    /// Seconds between the last drag start and completion, e.g. a begin of 12.5 and an end of 20.0
    /// give 7.5.
    /// </summary>
    public float GetCompletionTime()
    {
        return _timeStampEnd - _timeStampBegin;
    }

    #endregion

    public void Stop()
    {
        // DoNothing runs the current state's exit handler and then stops all per-state updates; a
        // folding coroutine already running still moves the view on to Complete when it finishes.
        currentState = States.DoNothing;
    }
}
