// Stand-in for Unity's UnityEngine.Animator: keeps its parameters and plays clips (see AnimationClip) chosen by
// them; a playing clip sets the alpha of its curves' sprites each frame and sends its events as messages to its
// game object.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        // Filled by the start on a prefab's animator.
        public List<AnimationClip> clips = new List<AnimationClip>();

        private State _state;

        public bool logWarnings { get; set; } = true;

        // Runtime state belongs to this animator alone: a clone made by Instantiate starts afresh, as in the engine.
        private State S
        {
            get
            {
                if (_state == null || _state.Owner != this)
                {
                    _state = new State { Owner = this };
                }
                return _state;
            }
        }

        public void SetBool(string name, bool value)
        {
            S.Bools[name] = value;
            if (value)
            {
                PlayWhere(c => c == name);
            }
        }

        public bool GetBool(string name)
        {
            bool value;
            S.Bools.TryGetValue(name, out value);
            return value;
        }

        public void SetFloat(string name, float value)
        {
            S.Numbers[name] = value;
            PlayWhere(c => c.StartsWith(name + "=") && float.Parse(c.Substring(name.Length + 1), CultureInfo.InvariantCulture) == value);
        }

        public float GetFloat(string name)
        {
            float value;
            S.Numbers.TryGetValue(name, out value);
            return value;
        }

        public void SetInteger(string name, int value)
        {
            SetFloat(name, value);
        }

        public int GetInteger(string name)
        {
            return (int)GetFloat(name);
        }

        internal override void EngineEnable()
        {
            PlayWhere(string.IsNullOrEmpty);
        }

        internal override void EngineUpdate()
        {
            State s = S;
            AnimationClip clip = s.Clip;
            if (clip == null)
            {
                return;
            }
            int play = s.Plays;
            float from = s.Time;
            float to = from + Time.deltaTime;
            s.Time = to;
            Apply(clip, to);
            if (to < clip.length)
            {
                Fire(clip, play, from, to);
                return;
            }
            Fire(clip, play, from, float.PositiveInfinity);
            if (s.Plays != play)
            {
                return;
            }
            if (clip.loop && clip.length > 0f)
            {
                s.Time = to - clip.length;
                Fire(clip, play, 0f, s.Time);
            }
            else
            {
                s.Clip = null;
            }
        }

        // Starts the first clip whose condition matches, and whose bools named with a "!" are false, unless it is the
        // one already playing.
        private void PlayWhere(System.Func<string, bool> matches)
        {
            foreach (AnimationClip clip in clips)
            {
                string[] words = (clip.condition ?? "").Split(' ');
                if (matches(words[0]) && words.Skip(1).All(w => !GetBool(w.TrimStart('!'))))
                {
                    if (S.Clip != clip)
                    {
                        S.Clip = clip;
                        S.Time = 0f;
                        S.Plays++;
                    }
                    return;
                }
            }
        }

        // Sets each curve's sprite to its alpha at the time, held at the last value past the clip's end.
        private void Apply(AnimationClip clip, float time)
        {
            foreach (AnimationClip.AlphaCurve curve in clip.alphaCurves)
            {
                Transform target = transform.Find(curve.path);
                SpriteRenderer renderer = target != null ? target.GetComponent<SpriteRenderer>() : null;
                if (renderer != null)
                {
                    Color color = renderer.color;
                    color.a = curve.from + (curve.to - curve.from) * Mathf.Clamp01(time / clip.length);
                    renderer.color = color;
                }
            }
        }

        // Sends the events with from <= time < to (to is infinite at the clip's end, taking events at its length),
        // stopping if an event starts another clip.
        private void Fire(AnimationClip clip, int play, float from, float to)
        {
            foreach (AnimationEvent e in clip.events.Where(e => e.time >= from && e.time < to && e.time <= clip.length).OrderBy(e => e.time).ToList())
            {
                if (S.Plays != play || IsDestroyed)
                {
                    return;
                }
                gameObject.SendMessage(e.functionName);
            }
        }

        private sealed class State
        {
            public Animator Owner;
            public readonly Dictionary<string, bool> Bools = new Dictionary<string, bool>();
            public readonly Dictionary<string, float> Numbers = new Dictionary<string, float>();
            public AnimationClip Clip;
            public float Time;
            public int Plays;
        }
    }
}
