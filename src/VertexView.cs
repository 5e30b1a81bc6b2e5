using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// View of one puzzle vertex. It starts open; each Close moves it one state on, to semi-closed
/// and then to closed, and Reset opens it again. Subclasses draw each state in the Enter hooks.
/// </summary>
public class VertexView : MonoBehaviour
{
    public enum States
    {
        Open,
        SemiClosed,
        Closed
    }

    private const float ClosedAlpha = 0.5f;
    private const float BlinkDuration = 0.15f;
    private const int BlinkLoops = 4;

    public CustomGraph.Vertex VertexInfo;
    public States state = States.Open;

    public Transform cachedTransform;
    public SpriteRenderer spriteRenderer;
    public int sortingLayerID;
    public float openScale;

    private float _angle;

    public float scale
    {
        get { return cachedTransform.localScale.x; }
        set { cachedTransform.localScale = new Vector3(value, value, 1f); }
    }

    /// <summary>
    /// Rotation about z in degrees; the fold tweens it by name to spin the vertex.
    /// </summary>
    public float angle
    {
        get { return _angle; }
        set
        {
            _angle = value;
            cachedTransform.localRotation = Quaternion.Euler(0f, 0f, value);
        }
    }

    /// <summary>
    /// Wires a view made from a vertex prefab to its vertex: the base makes the sprite renderer,
    /// OpenInit dresses it, and the view enters the open state.
    /// </summary>
    public void Init(CustomGraph.Vertex vertexInfo, int sortingLayerID)
    {
        VertexInfo = vertexInfo;
        this.sortingLayerID = sortingLayerID;
        cachedTransform = transform;
        spriteRenderer = gameObject.AddComponent<SpriteRenderer>();

        OpenInit();
        EnterState(States.Open);
    }

    protected virtual void OpenInit()
    {
    }

    protected virtual void OpenEnter()
    {
        SetAlpha(1f);
    }

    protected virtual void SemiClosedEnter()
    {
    }

    protected virtual void ClosedEnter()
    {
        SetAlpha(ClosedAlpha);
    }

    protected virtual void OnDestroy()
    {
        Go.killAllTweensWithTarget(cachedTransform);
    }

    protected virtual void SetAlpha(float a)
    {
        spriteRenderer.color = SetAlpha(spriteRenderer.color, a);
    }

    protected Color SetAlpha(Color c, float a)
    {
        c.a = a;
        return c;
    }

    public virtual void Reset()
    {
        EnterState(States.Open);
    }

    public virtual void RescaleAnimation(float scale, float duration)
    {
        Go.to(cachedTransform, duration, new GoTweenConfig().scale(new Vector3(scale, scale, 1f)));
    }

    /// <summary>
    /// The stroke has reached this vertex; isLast when that solves the puzzle.
    /// </summary>
    public virtual void OnMatch(bool isLast = false)
    {
    }

    public virtual bool ContainsPoint(Vector2 point)
    {
        return spriteRenderer.bounds.Contains(point);
    }

    public void Close()
    {
        if (state == States.Open)
        {
            EnterState(States.SemiClosed);
        }
        else if (state == States.SemiClosed)
        {
            EnterState(States.Closed);
        }
    }

    /// <summary>
    /// The stroke has jumped here from the teleporting vertex bound to this one.
    /// </summary>
    public void OnJumpTo()
    {
        OnMatch();
    }

    /// <summary>
    /// Blinks the sprite out and back twice; returns how long that takes.
    /// </summary>
    public float RunBlinkingAnimation()
    {
        HOTween.To(spriteRenderer, BlinkDuration, new TweenParms()
            .Prop("color", SetAlpha(spriteRenderer.color, 0f))
            .Loops(BlinkLoops, LoopType.Yoyo));

        return BlinkDuration * BlinkLoops;
    }

    private void EnterState(States newState)
    {
        state = newState;
        switch (newState)
        {
            case States.Open:
                OpenEnter();
                break;
            case States.SemiClosed:
                SemiClosedEnter();
                break;
            case States.Closed:
                ClosedEnter();
                break;
        }
    }
}
