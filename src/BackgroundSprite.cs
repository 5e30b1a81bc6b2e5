/*
 * Moves a strip of child sprites sideways for parallax and wraps tiles that leave a range, so the
 * strip repeats. Start caches the direct children once. Translate shifts them instantly, while
 * MoveBy first kills earlier tweens through StopMove and then starts one relative x tween per
 * child; both scale the move by ParalaxFactor. While a tween runs, CheckPositions is called from
 * the tween's update callback and from Update and LateUpdate, moving any out-of-range tile next to
 * its neighbour in the cached list.
 */
using Holoville.HOTween;
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween.Core;

public class BackgroundSprite : MonoBehaviour
{
    public float ParalaxFactor = 1f;
    public bool StickToRoot;
    public bool Duplicate = true;
    /// <summary>
    /// Children further right than twice this in world x, or further left than minus this, are
    /// moved; the default gives limits of 93.16 and -46.58.
    /// </summary>
    public float CanvasWidth = 46.58f;

    private Transform _transform;
    private bool _isMoving;
    private readonly List<Tweener> _tweeners = new List<Tweener>();
    /// <summary>
    /// Filled once in Start in hierarchy order; CheckPositions treats it as a ring, so the last
    /// entry's neighbour is the first and the reverse.
    /// </summary>
    private readonly List<Transform> children = new List<Transform>();

    /// <summary>
    /// Needs Start to have run, since it reads the _transform cached there; it runs no wrap check.
    /// </summary>
    public void Translate(Vector3 v)
    {
        for (int i = 0; i < _transform.childCount; i++)
        {
            _transform.GetChild(i).Translate(v * ParalaxFactor);
        }
    }

    public void MoveBy(float x, float duration, EaseType ease)
    {
        StopMove();
        _isMoving = true;

        foreach (var child in children)
        {
            // Each child gets its own relative tween, so x 10 with ParalaxFactor 0.5 moves every
            // child 5 units over the duration.
            _tweeners.Add(HOTween.To(
                child, duration,
                new TweenParms()
                    .Prop("position", ParalaxFactor * new Vector3(x, 0, 0), true)
                    .OnComplete(delegate
                                    {
                                        // The first child to finish clears _isMoving, which stops
                                        // the Update and LateUpdate checks; tweens still running
                                        // keep checking through OnUpdate.
                                        _isMoving = false;
                                        CheckPositions();
                                    })
                    .Ease(ease)
                    .OnUpdate(CheckPositions)));
        }
    }

    private void Start()
    {
        _transform = transform;
        foreach (Transform child in _transform)
        {
            children.Add(child);
        }
    }

    private void Update()
    {
        if (_isMoving)
        {
            CheckPositions();
        }
    }

    private void LateUpdate()
    {
        if (_isMoving)
        {
            CheckPositions();
        }
    }

    public void CheckPositions()
    {
        if (!Duplicate)
        {
            return;
        }

        if (_transform == null)
        {
            _transform = transform;
        }

        for (int i = 0; i < children.Count; i++)
        {
            float xPos = children[i].position.x;
            if (xPos > CanvasWidth * 2)
            {
                int j = i + 1;
                if (j == children.Count)
                {
                    j = 0;
                }
                // Example with CanvasWidth 46.58: a tile at x 94 whose next entry sits at 40 goes
                // to 40 - 46.58 = -6.58.
                children[i].Translate(new Vector3(children[j].position.x - CanvasWidth - children[i].position.x, 0f, 0f));
            }

            if (xPos < -CanvasWidth)
            {
                int j = i - 1;
                if (j < 0)
                {
                    j = children.Count - 1;
                }
                // A tile past the left limit goes one CanvasWidth right of the previous entry; the
                // first entry wraps to the last.
                children[i].Translate(new Vector3(children[j].position.x + CanvasWidth - children[i].position.x, 0f, 0f));
            }
        }
    }

    public void StopMove()
    {
        _isMoving = false;
        // Kills every tween that MoveBy started, then snaps any tile left out of range.
        _tweeners.ForEach(t => t.Kill());
        _tweeners.Clear();
        CheckPositions();
    }
}
