/*
 * Runs the level flow: it loads a level's graph JSON from streaming assets and hands it to the
 * GraphView on the same object. It also forwards the view's events to analytics timing and to the
 * on-screen level controls. LoadLevel stops the view and starts a coroutine, and the graph is
 * shown only once the file has arrived. After a solve, OnGUI swaps the prev, next and give up
 * buttons for difficulty and rating menus until both answers are in, then moves to the next level.
 * Start must run before the view is used, since it fetches the GraphView and analytics components.
 */
using Assets.Scripts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GameflowController : MonoBehaviour
{
    public delegate void OnGraphStateChangeDelegate(GraphView.States stateFrom, GraphView.States stateTo);

    public OnGraphStateChangeDelegate OnGraphStateChange;

    public enum GameTypes
    {
        CharmedGraph,
        CustomGraph
    }

    public GameTypes GameType;
    public bool UseRemoteController;
    public int CurrentLevelNumber = 1;

    private string _filePath;
    private GraphView _graphView;

    public bool IsCompleted = false;
    public bool IsCompletingStarted = false;

    private float timeStamp;
    private GraphAnalyticsData _analytics;

    /// <summary>
    /// Set in OnEnable, so the last enabled instance is the one returned.
    /// </summary>
    private static GameflowController _instance = null;

    private bool showRateGraph = false;
    private bool showDifficulty = false;
    private bool showLikes = false;
    private bool blockLevelChangeButtons = false;
    private bool setDifficulty = false;
    private bool setRate = false;

    private bool _isTouchEnabled = true;

    public int CountOfLevels =  30;

    private string givupText = "give up";

    /// <summary>
    /// The setter writes through to the GraphView, so Start must have run first.
    /// </summary>
    public bool IsTouchEnabled
    {
        get { return _isTouchEnabled; }
        set
        {
            _isTouchEnabled = value;
            _graphView.IsTouchEnabled = value;
        }
    }

    /// <summary>
    /// With UseRemoteController set, no level is loaded here and OnGUI draws nothing.
    /// </summary>
    private void Start()
    {
        _analytics = GetComponent<GraphAnalyticsData>();
        _graphView = GetComponent<GraphView>();

        SubscribeToCustomGraphViewEvents();
        if (!UseRemoteController)
        {
            LoadLevel(CurrentLevelNumber);
        }
    }

    private void Update()
    {
    }

    public static GameflowController GetInstance()
    {
        return _instance;
    }

    public GraphView.States state
    {
        get { return _graphView.GetState(); }
    }

    /// <summary>
    /// Unity calls OnEnable before Start, while _graphView is still null, so the first subscription
    /// happens in Start and this branch covers re-enabling.
    /// </summary>
    private void OnEnable()
    {
        _instance = this;

        if (_graphView != null)
        {
            SubscribeToCustomGraphViewEvents();
        }
    }

    private void OnDisable()
    {
        UnsubscribeToCustomGraphViewEvents();
    }

    private void OnDestroy()
    {
        UnsubscribeToCustomGraphViewEvents();
    }

    public void LoadLevel()
    {
        LoadLevel(CurrentLevelNumber);
    }

    /// <summary>
    /// Level 3 of CharmedGraph reads CharmedGraphs/graph3.json under the streaming assets folder.
    /// The view is stopped first and IsCompleted is cleared; the graph appears later, in
    /// OnFileDownloadComplete.
    /// </summary>
    public void LoadLevel(int levelNumber)
    {
        _graphView.Stop();

        givupText = "give up";

        _analytics.SetLevel(levelNumber);

        CurrentLevelNumber = levelNumber;

        IsCompleted = false;

        string path = GameType == GameTypes.CharmedGraph ? "CharmedGraphs/" : "CustomGraphs/";
        path += "graph" + levelNumber + ".json";
        _filePath = Path.Combine(Application.streamingAssetsPath, path);

        StartCoroutine(DownloadFile());
    }

    public void DestroyCurrentGraph()
    {
        _graphView.DestroyCurrentGraph();
    }

    /// <summary>
    /// A path without a scheme gets a file prefix so WWW can read it; a path that already has one
    /// is used as it is.
    /// </summary>
    private IEnumerator DownloadFile()
    {
        if (!_filePath.Contains("://"))
        {
            _filePath = "File://" + _filePath;
        }

        WWW file = new WWW(_filePath);
        yield return file;
        OnFileDownloadComplete(file.text);
    }

    /// <summary>
    /// Resets timeStamp, so the first interaction time is measured from when the graph is shown.
    /// </summary>
    private void OnFileDownloadComplete(string fileContent)
    {
        CustomGraph graph = CustomGraphParser.Parse(fileContent);
        _graphView.GraphID = CurrentLevelNumber;
        _graphView.ViewGraph(graph);
        timeStamp = Time.time;
    }

    private void SubscribeToCustomGraphViewEvents()
    {
        _graphView.OnGraphCompletion += OnGraphCompletion;
        _graphView.OnGraphCompletingStart += OnCustomGraphStart;
        _graphView.OnGraphCompletingCancelled += OnCustomGraphCancell;

        _graphView.OnGraphWillDestroy += OnGraphWillDestroy;

        _graphView.OnStateChange += OnStateChange;
    }

    private void UnsubscribeToCustomGraphViewEvents()
    {
        // _graphView is set in Start, so an object disabled or destroyed before then has nothing
        // to unsubscribe.
        if (_graphView == null)
        {
            return;
        }
        _graphView.OnGraphCompletion -= OnGraphCompletion;
        _graphView.OnGraphCompletingStart -= OnCustomGraphStart;
        _graphView.OnGraphCompletingCancelled -= OnCustomGraphCancell;
        _graphView.OnGraphWillDestroy -= OnGraphWillDestroy;
        _graphView.OnStateChange -= OnStateChange;
    }

    /// <summary>
    /// Reports the time since the graph was shown or since the last start, then restarts the clock.
    /// </summary>
    private void OnCustomGraphStart()
    {
        IsCompletingStarted = true;

        float t = Time.time;
        _analytics.MarkGraphInteractionBegin(t - timeStamp);
        timeStamp = t;
    }

    /// <summary>
    /// k / n is passed as a fraction, so k = 3 and n = 4 give 0.75; the clock is not reset here.
    /// </summary>
    private void OnCustomGraphCancell(int k, int n)
    {
        IsCompletingStarted = false;
        _analytics.MarkFailure(Time.time - timeStamp, (float)k / (float)n);
    }

    private void OnGraphCompletion()
    {
        // A solve locks the level buttons until both difficulty and like are given. Both flags are
        // cleared so answers from an earlier level do not count.
        // The graph goes first, as its destroy event hides the rating panel.
        _graphView.DestroyCurrentGraph();
        IsCompletingStarted = false;
        IsCompleted = true;
        showRateGraph = true;
        blockLevelChangeButtons = true;
        setDifficulty = false;
        setRate = false;
        _analytics.MarkSuccess(Time.time - timeStamp);
    }

    private void OnGraphWillDestroy()
    {
        showRateGraph = false;
    }

    private void OnStateChange(GraphView.States stateFrom, GraphView.States stateTo)
    {
        if (OnGraphStateChange != null)
        {
            OnGraphStateChange(stateFrom, stateTo);
        }
    }

    public List<float> GetScales()
    {
        return _graphView.GetScales();
    }

    public List<Vector3> GetPositions()
    {
        return _graphView.GetPositions();
    }

    public void SetScales(List<float> scales)
    {
        _graphView.SetScales(scales);
    }

    // x, y - start x and y coordinates 
    // width, height - needed sizes
    // pivot - points that we want to change
    private Rect RelativeRect(Rect r0, Vector2 pivot)
    {
        Rect r = new Rect(ApplyScreenSize(r0.x), ApplyScreenSize(r0.y), ApplyScreenSize(r0.width), ApplyScreenSize(r0.height));
        // Pivot x 0 places the rect r.x from the left edge, and pivot x 1 places it r.x from the
        // right edge. Pivot y 1 places it r.y from the top, and pivot y 0 places it r.y from the
        // bottom. With Screen.width 768, Button(42, 42, 300, 100, 1, 1) scales to (21, 21, 150,
        // 50) and lands at x = 768 - 150 - 42 + 21 = 597, ending 21 px from the right.
        return new Rect(pivot.x * (Screen.width - r.width - r.x * (1 + pivot.x)) + r.x, (1 - pivot.y) * (Screen.height - r.height - r.y * (2 - pivot.y)) + r.y, r.width, r.height);
    }

    /// <summary>
    /// Scales design pixels by screen width alone, taking 1536 as the design width: at 768 wide, 50
    /// becomes 25.
    /// </summary>
    private float ApplyScreenSize(float x)
    {
        return Screen.width * x / 1536;
    }

    private void OnGUI()
    {
        if (UseRemoteController)
        {
            return;
        }
        // Recomputed every frame: once both difficulty and rating are set, the block and the
        // rating panel both turn off. The difficulty and rate buttons share the places of prev and
        // next, and the two sets are never drawn in the same frame.
        blockLevelChangeButtons = (showRateGraph && (!setDifficulty || !setRate));

        showRateGraph = blockLevelChangeButtons;

        GUIStyle labelStyle = GUI.skin.GetStyle("label");
        labelStyle.fontSize = Mathf.RoundToInt(ApplyScreenSize(50f));
        labelStyle.alignment = TextAnchor.MiddleCenter;
        if (!blockLevelChangeButtons && Button(42, 42, 300, 100, 0, 1, "prev"))
        {
            OnPrev();
        }

        if (!blockLevelChangeButtons && Button(42, 42, 300, 100, 1, 1, "next"))
        {
            OnNext();
        }

        // Two clicks are needed: the first changes the caption to ask again, and the second skips
        // to the next level; LoadLevel resets the caption.
        if (!blockLevelChangeButtons && Button(42, 180, 300, 100, 1, 1, givupText))
        {
            if (givupText == "give up")
            {
                givupText = "really?";
            }
            else
            {
                givupText = "give up";
                OnNext();
            }
        }

        GUI.Label(RelativeRect(new Rect(0, 42, 600, 100), new Vector2(0.5f, 1)), "Graph #" + CurrentLevelNumber + ", " + _analytics.LevelState(), labelStyle);
        if (blockLevelChangeButtons)
        {
            GUI.Label(RelativeRect(new Rect(0, 142, 600, 280), new Vector2(0.5f, 1)), "RATE LEVEL BEFORE YOU CAN CHANGE IT", labelStyle);
        }

        if (showRateGraph)
        {
            if (Button(42, 42, 300, 100, 0, 1, "difficulty"))
            {
                showDifficulty = !showDifficulty;
            }

            if (showDifficulty)
            {
                if (Button(42, 152, 300, 100, 0, 1, "easy"))
                {
                    showDifficulty = false;
                    SetDifficulty("easy");
                }

                if (Button(42, 252, 300, 100, 0, 1, "medium"))
                {
                    showDifficulty = false;
                    SetDifficulty("medium");
                }

                if (Button(42, 352, 300, 100, 0, 1, "hard"))
                {
                    showDifficulty = false;
                    SetDifficulty("hard");
                }
            }

            if (Button(42, 42, 300, 100, 1, 1, "rate"))
            {
                showLikes = !showLikes;
            }

            if (showLikes)
            {
                if (Button(42, 152, 300, 100, 1, 1, "★"))
                {
                    showLikes = false;
                    SetLike("bad");
                }

                if (Button(42, 252, 300, 100, 1, 1, "★★"))
                {
                    showLikes = false;
                    SetLike("so so");
                }

                if (Button(42, 352, 300, 100, 1, 1, "★★★"))
                {
                    showLikes = false;
                    SetLike("great");
                }
            }
        }
    }

    private bool Button(float x0, float y0, float w, float h, float pivotX, float pivotY, string text)
    {
        GUIStyle buttonStyle = GUI.skin.GetStyle("button");
        
        buttonStyle.fontSize = Mathf.RoundToInt(ApplyScreenSize(50f));
        
        return GUI.Button(RelativeRect(new Rect(x0, y0, w, h), new Vector2(pivotX, pivotY)), text, buttonStyle);
    }

    public void OnPrev()
    {
        _graphView.DestroyCurrentGraph();
        // The decrement happens inside the Clamp call, and the result is clamped to
        // 1..CountOfLevels, so prev on level 1 reloads level 1 and next on the last level reloads
        // that level.
        CurrentLevelNumber = Mathf.Clamp(CurrentLevelNumber -= 1, 1, CountOfLevels);
        LoadLevel(CurrentLevelNumber);
    }

    public void OnNext()
    {
        _graphView.DestroyCurrentGraph();
        CurrentLevelNumber = Mathf.Clamp(CurrentLevelNumber += 1, 1, CountOfLevels );
        LoadLevel(CurrentLevelNumber);
    }

    /// <summary>
    /// Whichever of difficulty and like is given second moves on to the next level.
    /// </summary>
    private void SetDifficulty(string difficulty)
    {
        setDifficulty = true;
        _analytics.MarkDifficulty(difficulty);

        if (setRate)
        {
            OnNext();
        }
    }

    private void SetLike(string like)
    {
        setRate = true;
        _analytics.MarkLike(like);

        if (setDifficulty)
        {
            OnNext();
        }
    }

    public void ShowGraph()
    {
    }

    public void HideGraph()
    {
        _graphView.Hide();
    }
}
