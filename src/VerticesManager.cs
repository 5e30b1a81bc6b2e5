using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The splash rune: two vertices the player joins with one stroke, from the vertex of the first
/// id given to ShowVerticesForSplash to that of the second. A line follows the finger from the
/// first vertex, and the progress towards the second is reported as the finger moves; lifting the
/// finger early drops the line. ShowCompleteState plays the vertices' complete animation, shows
/// the magic star and spirals the vertices, with the line's ends, into the centre, where they are
/// removed.
/// </summary>
public class VerticesManager : MonoBehaviour
{
    public bool IsTouchEnabled;
    public Material LineMaterial;

    public EventHandler Event_RuneComplete;
    public EventHandler Event_ShowMagicStar;
    public EventHandler Event_VerticesRemoved;
    public EventHandler<RuneCompletionEventArgs> Event_SetProcentOfRuneCompletion;

    /// <summary>
    /// Length of GameVertex.ShowCompleteState: a 0.15 s shrink, then a 0.15 s grow.
    /// </summary>
    private const float CompleteAnimationDuration = 0.3f;

    private readonly List<GameVertex> _vertices = new List<GameVertex>();
    private GameLine _line;
    private int _countOfRemovedVertices;

    void OnEnable()
    {
        EasyTouch.On_TouchStart += On_TouchStart;
        EasyTouch.On_TouchDown += On_TouchDown;
        EasyTouch.On_TouchUp += On_TouchUp;
    }

    void OnDisable()
    {
        EasyTouch.On_TouchStart -= On_TouchStart;
        EasyTouch.On_TouchDown -= On_TouchDown;
        EasyTouch.On_TouchUp -= On_TouchUp;
    }

    /// <summary>
    /// The line ends follow the vertices they are attached to.
    /// </summary>
    void Update()
    {
        foreach (GameVertex vertex in _vertices)
        {
            foreach (LineVertex lineVertex in vertex.LineVertexes)
            {
                lineVertex.Line.SetVertexPosition(lineVertex.VertexIndex, vertex.CurrentPosition);
            }
        }
    }

    /// <summary>
    /// scales and vertices go together by index; ids gives the order of the stroke. Touch is
    /// turned on once the vertices have appeared.
    /// </summary>
    public void ShowVerticesForSplash(List<Vector3> scales, List<int> ids, List<VertexInfo> vertices)
    {
        float duration = 0f;
        foreach (int id in ids)
        {
            int index = vertices.FindIndex(v => v.ID == id);
            GameVertex vertex = new GameVertex(vertices[index], transform, scales[index]);
            vertex.IsFreeHand = true;
            duration = vertex.ShowAnimationForSplash();
            _vertices.Add(vertex);
        }
        StartCoroutine(EnableTouchAfter(duration));
    }

    private IEnumerator EnableTouchAfter(float delay)
    {
        yield return new WaitForSeconds(delay);
        IsTouchEnabled = true;
    }

    public void ShowCompleteState(Vector3 center)
    {
        _vertices.ForEach(v => v.ShowCompleteState());
        StartCoroutine(RemoveVertices(center));
    }

    private IEnumerator RemoveVertices(Vector3 center)
    {
        yield return new WaitForSeconds(CompleteAnimationDuration);

        if (Event_ShowMagicStar != null)
        {
            Event_ShowMagicStar(this, new EventArgs());
        }

        foreach (GameVertex vertex in _vertices)
        {
            vertex.Event_DotRemovingAnimationComplete += OnDotRemovingAnimationComplete;
            vertex.RunDotRemovingAnimation(center);
        }
    }

    private void OnDotRemovingAnimationComplete(object sender, EventArgs e)
    {
        _countOfRemovedVertices++;
        if (_countOfRemovedVertices < _vertices.Count)
        {
            return;
        }

        _vertices.ForEach(v => v.Destroy());
        _vertices.Clear();
        _line.Destroy();
        _line = null;

        if (Event_VerticesRemoved != null)
        {
            Event_VerticesRemoved(this, new EventArgs());
        }
    }

    private void On_TouchStart(Gesture gesture)
    {
        if (!IsTouchEnabled || _line != null || !IsOnVertex(_vertices[0], gesture))
        {
            return;
        }
        _line = new GameLine(_vertices[0].CurrentPosition, transform, false, LineMaterial);
        _vertices[0].AddLineVertexIndex(_line, 0);
        SetProcentOfRuneCompletion(0f);
    }

    private void On_TouchDown(Gesture gesture)
    {
        if (!IsTouchEnabled || _line == null)
        {
            return;
        }

        GameVertex last = _vertices[_vertices.Count - 1];
        if (IsOnVertex(last, gesture))
        {
            // The line end now belongs to the last vertex, and the stroke is over.
            IsTouchEnabled = false;
            last.AddLineVertexIndex(_line, 1);
            SetProcentOfRuneCompletion(1f);
            if (Event_RuneComplete != null)
            {
                Event_RuneComplete(this, new EventArgs());
            }
            return;
        }

        Vector2 point = gesture.GetTouchToWordlPoint(0f);
        _line.SetVertexPosition(1, point);
        SetProcentOfRuneCompletion(Progress(point));
    }

    private void On_TouchUp(Gesture gesture)
    {
        if (!IsTouchEnabled || _line == null)
        {
            return;
        }
        _vertices[0].ClearLineVertices();
        _line.Destroy();
        _line = null;
        SetProcentOfRuneCompletion(0f);
    }

    /// <summary>
    /// The finger's progress along the segment between the two vertices, from 0 to 1.
    /// </summary>
    private float Progress(Vector2 point)
    {
        Vector2 start = _vertices[0].CurrentPosition;
        Vector2 segment = (Vector2)_vertices[_vertices.Count - 1].CurrentPosition - start;
        Vector2 stroke = point - start;
        return Mathf.Clamp01((stroke.x * segment.x + stroke.y * segment.y) / segment.sqrMagnitude);
    }

    private static bool IsOnVertex(GameVertex vertex, Gesture gesture)
    {
        Vector3 point = gesture.GetTouchToWordlPoint(0f);
        Bounds bounds = vertex.VertexSprite.GetComponent<SpriteRenderer>().bounds;
        return bounds.Contains(new Vector3(point.x, point.y, bounds.center.z));
    }

    private void SetProcentOfRuneCompletion(float procent)
    {
        if (Event_SetProcentOfRuneCompletion != null)
        {
            Event_SetProcentOfRuneCompletion(this, new RuneCompletionEventArgs(procent));
        }
    }
}
