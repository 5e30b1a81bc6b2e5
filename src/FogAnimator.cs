/*
 * Scrolls rows of sprites endlessly by tweening the parent's localPosition and recycling the
 * children that leave the view. Start applies quality scaling to the position, caches the children
 * and their renderers, and takes CanvasWidth from a TPSplittedSprite if one is present. It then
 * starts a looping leftward tween and runs one check. Every tween's update calls CheckPositions,
 * which moves the outermost child of a row that has left the view to the opposite end of that row.
 * RunCongratAnimation swaps the loop for a single eased move, after which RemoveClouds loops in
 * the chosen direction.
 */
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class FogAnimator : MonoBehaviour
{
    public float MoveSpeed;
    public float CanvasWidth;
    
    /// <summary>
    /// Half the visible width of the main orthographic camera, since orthographicSize is half the
    /// height; size 5 with aspect 1.6 gives 8.
    /// </summary>
    private float _delta_max;
    private Transform _transform;
    private List<Transform> _children = new List<Transform>();
    private List<SpriteRenderer> _renderers = new List<SpriteRenderer>();
    private bool _isMoveLeft = true;
    
    private void Start()
    {
        // Uses the quality-adjusted local position as the world position, before _transform is
        // cached.
        transform.position = QualitySetter.ApplyQuality(transform.localPosition);
        _transform = transform;
        SelfCompose();
        RunAnimation();
        CheckPositions();
    }

    private void OnDestroy()
    {
        // Stops the tweens on this transform so their callbacks no longer run after it is
        // destroyed.
        HOTween.Kill(_transform);
    }

    private void SelfCompose()
    {
        _delta_max = Camera.main.orthographicSize * Camera.main.aspect;
        var tpSpriteParent = _transform.GetComponent<TPSplittedSprite>();
        if (tpSpriteParent != null)
        {
            // Floored to two decimals; it is the distance each tween loop travels.
            CanvasWidth = MathHelpers.Floor(tpSpriteParent.Width, 2);
        }
        foreach (Transform child in _transform)
        {
            child.gameObject.layer = gameObject.layer;
            _children.Add(child);
            // Kept parallel to _children by index, so every child needs a SpriteRenderer for
            // CheckPositions.
            _renderers.Add(child.GetComponent<SpriteRenderer>());
        }
    } 

    private void CheckPositions()
    {
        // Rounds the parent's x to two decimals on every check.
        _transform.localPosition = new Vector3(MathHelpers.Round(_transform.localPosition.x, 2),
                                               _transform.localPosition.y, _transform.localPosition.z);

        for (int i = 0; i < _children.Count; i++)
        {
            var r = _renderers[i];
            var t = _children[i];
            float span = r.bounds.size.x;

            if (MoveSpeed < 0)
            {
                // While moving left, only the leftmost child of its row moves, and only once its
                // right edge is more than one width past the view's left edge; with _delta_max 8
                // and width 4, that is when its centre is below -14.
                if (t.position.x + r.bounds.size.x/2f < -_delta_max - span && IsTransformLastLeft(t))
                {
                    Transform right = lastRightTransform(t.position.y);
                    if (right == null)
                    {
                        Debug.LogError("Right Transform not founded! For " + t.gameObject.name);
                    }
                    var rRight = right.gameObject.GetComponent<SpriteRenderer>();
                    // Sets the centres one half width apart on each side, so the moved child's
                    // edge touches the right edge of the row's rightmost child.
                    t.localPosition = new Vector3(right.localPosition.x + rRight.bounds.size.x/2f +
                                                        r.bounds.size.x/2f, t.localPosition.y, t.localPosition.z);
                }
            }

            if (MoveSpeed > 0)
            {
                // The mirror case while moving right: only the rightmost child of its row moves,
                // and it goes to the left edge of the row's leftmost child.
                if (t.position.x - r.bounds.size.x / 2f > _delta_max + span && IsTransformLastRight(t))
                {
                    Transform left = lastLeftTransform(t.position.y);
                    if (left == null)
                    {
                        Debug.LogError("Left Transform not founded! For " + t.gameObject.name);
                    }
                    var rLeft = left.gameObject.GetComponent<SpriteRenderer>();
                    t.localPosition = new Vector3(left.localPosition.x - rLeft.bounds.size.x / 2f -
                                                        r.bounds.size.x / 2f, t.localPosition.y, t.localPosition.z);
                }
            }
        }
    }

    /// <summary>
    /// Finds the rightmost child whose world y exactly equals the tested one; on equal x the
    /// earlier child wins, so a row means children with identical y.
    /// </summary>
    private bool IsTransformLastRight(Transform tested)
    {
        Transform lastRight = null;
        foreach (Transform child in _children)
        {
            if (lastRight == null)
            {
                if (child.position.y == tested.position.y)
                {
                    lastRight = child;
                }
            }
            else
            {
                if (lastRight.position.x < child.position.x)
                {
                    if (child.position.y == tested.position.y)
                    {
                        lastRight = child;
                    }
                }
            }
        }
        return lastRight == tested;
    }

    /// <summary>
    /// Same search by y value; returns null when no child has that y.
    /// </summary>
    private Transform lastRightTransform(float posY)
    {
        Transform lastRight = null;
        foreach (Transform child in _children)
        {
            if (lastRight == null)
            {
                if (child.position.y == posY)
                {
                    lastRight = child;
                }
            }
            else
            {
                if (lastRight.position.x < child.position.x)
                {
                    if (child.position.y == posY)
                    {
                        lastRight = child;
                    }
                }
            }
        }
        return lastRight;
    }

    /// <summary>
    /// Leftmost counterpart of IsTransformLastRight, with the same exact-y rule.
    /// </summary>
    private bool IsTransformLastLeft(Transform tested)
    {
        Transform lastLeft = null;
        foreach (Transform child in _children)
        {
            if (lastLeft == null)
            {
                if (child.position.y == tested.position.y)
                {
                    lastLeft = child;
                }
            }
            else
            {
                if (lastLeft.position.x > child.position.x)
                {
                    if (child.position.y == tested.position.y)
                    {
                        lastLeft = child;
                    }
                }
            }
        }
        return lastLeft == tested;
    }

    /// <summary>
    /// Leftmost counterpart of lastRightTransform; returns null when no child has that y.
    /// </summary>
    private Transform lastLeftTransform(float posY)
    {
        Transform lastLeft = null;
        foreach (Transform child in _children)
        {
            if (lastLeft == null)
            {
                if (child.position.y == posY)
                {
                    lastLeft = child;
                }
            }
            else
            {
                if (lastLeft.position.x > child.position.x)
                {
                    if (child.position.y == posY)
                    {
                        lastLeft = child;
                    }
                }
            }
        }
        return lastLeft;
    }

    /// <summary>
    /// Time to travel one CanvasWidth at the speed's size, floored to two decimals; width 20 and
    /// speed -3 give 6.66.
    /// </summary>
    private float Duration()
    {
        return MathHelpers.Floor(Mathf.Abs(CanvasWidth / MoveSpeed), 2);
    }

    public void RunAnimation()
    {
        // Forces a leftward drift, so CheckPositions uses its left-moving branch.
        MoveSpeed = -Mathf.Abs(MoveSpeed);
        float duration = Duration();
        HOTween.Kill(_transform);
        HOTween.To(
            _transform, duration,
            new TweenParms()
                .Prop("localPosition", new Vector3(Mathf.Sign(MoveSpeed) * CanvasWidth, 0f, 0f), true)
                .Loops(-1, LoopType.Incremental)
                .OnUpdate(CheckPositions)
                .UpdateType(UpdateType.Update)
                .Ease(EaseType.Linear));
    }

    public float RunCongratAnimation(bool moveLeft)
    {
        HOTween.Kill(_transform);
        _isMoveLeft = moveLeft;
        // Quality-adjusted length of the congratulation move, which also sets its duration at the
        // current speed.
        float finalPos = QualitySetter.ApplyQuality(0.5f);
        // Divides by the speed's size, as the idle loop leaves MoveSpeed negative.
        float finalCongratDuration = finalPos / Mathf.Abs(MoveSpeed);
        HOTween.To(_transform, finalCongratDuration,
                                  new TweenParms()
                                      .Prop("localPosition", new Vector3(_isMoveLeft ? -finalPos : finalPos, 0f, 0f), true)
                                      .OnUpdate(CheckPositions)
                                      .UpdateType(UpdateType.FixedUpdate)
                                      .Ease(EaseType.EaseInOutCubic)
                                      .Delay(0.2f)
                                      .OnComplete(RemoveClouds));
        // Expects MoveSpeed to be negative on entry: moving left keeps it negative and moving
        // right makes it positive, which sets the direction of RemoveClouds and of the recycling
        // branch.
        MoveSpeed *= _isMoveLeft ? 1 : -1;
        // The returned time leaves out the 0.2 second delay.
        return finalCongratDuration;
    }

    /// <summary>
    /// Runs as the congratulation tween's completion callback and loops like RunAnimation, but on
    /// FixedUpdate timing and in the direction of MoveSpeed's sign.
    /// </summary>
    public void RemoveClouds()
    {
        float duration = Duration();
        HOTween.To(
            _transform, duration,
            new TweenParms()
                .Prop("localPosition", new Vector3(Mathf.Sign(MoveSpeed) * CanvasWidth, 0f, 0f), true)
                .Loops(-1, LoopType.Incremental)
                .OnUpdate(CheckPositions)
                .UpdateType(UpdateType.FixedUpdate)
                .Ease(EaseType.Linear));
    }
}
