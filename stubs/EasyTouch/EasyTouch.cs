// Stand-in for EasyTouch's EasyTouch component and Gesture: each frame it compares the stand-in engine's fingers
// (Engine.Fingers, screen pixels, index = finger id) with the previous frame and raises the touch and swipe events.
using System.Collections.Generic;
using UnityEngine;

public class Gesture
{
    public int touchCount;
    public Vector2 position;
    public Vector2 startPosition;
    // Movement since the previous frame; when a finger lifts, its last movement.
    public Vector2 deltaPosition;
    // Seconds since the touch began.
    public float actionTime;

    public Vector3 GetTouchToWordlPoint(float z, bool worldZ = false)
    {
        Camera camera = Camera.main;
        float distance = worldZ ? z - camera.transform.position.z : z;
        return camera.ScreenToWorldPoint(new Vector3(position.x, position.y, distance));
    }
}

public class EasyTouch : MonoBehaviour
{
    public delegate void TouchStartHandler(Gesture gesture);
    public delegate void TouchDownHandler(Gesture gesture);
    public delegate void TouchUpHandler(Gesture gesture);
    public delegate void SwipeEndHandler(Gesture gesture);
    public delegate void SwipeStart2FingersHandler(Gesture gesture);
    public delegate void Swipe2FingersHandler(Gesture gesture);
    public delegate void SwipeEnd2FingersHandler(Gesture gesture);

    public static event TouchStartHandler On_TouchStart;
    public static event TouchDownHandler On_TouchDown;
    public static event TouchUpHandler On_TouchUp;
    public static event SwipeEndHandler On_SwipeEnd;
    public static event SwipeStart2FingersHandler On_SwipeStart2Fingers;
    public static event Swipe2FingersHandler On_Swipe2Fingers;
    public static event SwipeEnd2FingersHandler On_SwipeEnd2Fingers;

    // Pixels a finger (or the middle of two) must move before it counts as a swipe.
    private const float SwipeThreshold = 10f;

    private sealed class Finger
    {
        public Vector2 start;
        public Vector2 position;
        public Vector2 delta;
        public float startTime;
        public bool live;       // landed while events were enabled
        public bool twoFinger;  // was down together with another finger
    }

    private static readonly List<Finger> _fingers = new List<Finger>();
    private static bool _enabled = true;
    private static int _lastFrame = -1;
    private static bool _twoDown;
    private static bool _twoSwiping;
    private static Vector2 _twoStart;
    private static Vector2 _twoPosition;
    private static float _twoStartTime;

    static EasyTouch()
    {
        Engine.OnReset += Clear;
    }

    public static void SetEnabled(bool enable)
    {
        _enabled = enable;
    }

    public static int GetTouchCount()
    {
        return Engine.Fingers.Count;
    }

    private static void Clear()
    {
        On_TouchStart = null;
        On_TouchDown = null;
        On_TouchUp = null;
        On_SwipeEnd = null;
        On_SwipeStart2Fingers = null;
        On_Swipe2Fingers = null;
        On_SwipeEnd2Fingers = null;
        _fingers.Clear();
        _enabled = true;
        _lastFrame = -1;
        _twoDown = false;
        _twoSwiping = false;
    }

    private void Update()
    {
        // One pass a frame, however many of these components the scenes hold.
        if (_lastFrame == Engine.FrameCount)
        {
            return;
        }
        _lastFrame = Engine.FrameCount;

        // The state is brought up to date first, so a handler that throws cannot leave it half done.
        List<System.Action> events = new List<System.Action>();
        List<Vector2> now = Engine.Fingers;
        int count = Mathf.Max(now.Count, _fingers.Count);
        for (int id = 0; id < count; id++)
        {
            if (id >= _fingers.Count)
            {
                Finger finger = new Finger { start = now[id], position = now[id], startTime = Time.time, live = _enabled };
                _fingers.Add(finger);
                Gesture g = Make(finger, count);
                if (finger.live)
                {
                    events.Add(() => { if (_enabled && On_TouchStart != null) On_TouchStart(g); });
                }
            }
            else if (id < now.Count)
            {
                Finger finger = _fingers[id];
                finger.delta = now[id] - finger.position;
                finger.position = now[id];
                Gesture g = Make(finger, count);
                if (finger.live)
                {
                    events.Add(() => { if (_enabled && On_TouchDown != null) On_TouchDown(g); });
                }
            }
            else
            {
                Finger finger = _fingers[id];
                Gesture g = Make(finger, count);
                if (finger.live)
                {
                    events.Add(() => { if (_enabled && On_TouchUp != null) On_TouchUp(g); });
                    if (!finger.twoFinger && (finger.position - finger.start).magnitude > SwipeThreshold)
                    {
                        events.Add(() => { if (_enabled && On_SwipeEnd != null) On_SwipeEnd(g); });
                    }
                }
            }
        }
        // Fingers are matched only by their index in Engine.Fingers, so the fingers beyond the new
        // count are the ones taken as lifted. EasyTouch itself reads Unity's touches, and each of
        // those keeps its own fingerId while it stays down.
        if (_fingers.Count > now.Count)
        {
            _fingers.RemoveRange(now.Count, _fingers.Count - now.Count);
        }
        if (_fingers.Count > 1)
        {
            _fingers.ForEach(f => f.twoFinger = true);
        }
        UpdateTwoFingers(count, events);
        events.ForEach(e => e());
    }

    private static void UpdateTwoFingers(int count, List<System.Action> events)
    {
        if (_fingers.Count == 2)
        {
            Vector2 middle = (_fingers[0].position + _fingers[1].position) * 0.5f;
            if (!_twoDown)
            {
                _twoDown = true;
                _twoStart = middle;
                _twoPosition = middle;
                _twoStartTime = Time.time;
                return;
            }
            Vector2 delta = middle - _twoPosition;
            _twoPosition = middle;
            Gesture g = MakeTwo(delta, count);
            if (!_twoSwiping && (middle - _twoStart).magnitude > SwipeThreshold)
            {
                _twoSwiping = true;
                events.Add(() => { if (_enabled && On_SwipeStart2Fingers != null) On_SwipeStart2Fingers(g); });
            }
            else if (_twoSwiping && delta != Vector2.zero)
            {
                events.Add(() => { if (_enabled && On_Swipe2Fingers != null) On_Swipe2Fingers(g); });
            }
        }
        else if (_twoDown)
        {
            if (_twoSwiping)
            {
                Gesture g = MakeTwo(Vector2.zero, count);
                events.Add(() => { if (_enabled && On_SwipeEnd2Fingers != null) On_SwipeEnd2Fingers(g); });
            }
            _twoDown = false;
            _twoSwiping = false;
        }
    }

    private static Gesture Make(Finger finger, int count)
    {
        return new Gesture
        {
            touchCount = count,
            position = finger.position,
            startPosition = finger.start,
            deltaPosition = finger.delta,
            actionTime = Time.time - finger.startTime,
        };
    }

    private static Gesture MakeTwo(Vector2 delta, int count)
    {
        return new Gesture
        {
            touchCount = count,
            position = _twoPosition,
            startPosition = _twoStart,
            deltaPosition = delta,
            actionTime = Time.time - _twoStartTime,
        };
    }
}
