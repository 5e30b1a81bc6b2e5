// Stand-in for HOTween v1's tween objects: IHOTweenComponent, the common tween state, and Tweener, which
// tweens named fields and properties of one target from their values when it starts to the end values.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

namespace Holoville.HOTween
{
    public interface IHOTweenComponent
    {
        void Kill();
        void Pause();
        void Play();
        void Rewind();
    }

    public abstract class TweenComponent : IHOTweenComponent
    {
        internal string Id;
        internal Sequence Parent;
        internal bool IsPaused;
        internal bool IsKilled;
        internal TweenDelegate.TweenCallback OnCompleteCallback;

        internal TweenComponent() { }

        // Full length in seconds (delays and loops included).
        internal abstract float Duration { get; }

        // Kills without callbacks; a tween inside a sequence leaves the sequence.
        public void Kill()
        {
            if (!IsKilled)
            {
                IsKilled = true;
                if (Parent != null) Parent.Remove(this); else HOTween.Remove(this);
            }
        }

        public void Pause() { IsPaused = true; }
        public void Play() { IsPaused = false; }
        // Back to the start values, paused.
        public void Rewind() { Restart(); IsPaused = true; }

        // Moves on by dt seconds; true once complete, with the time left over in rest.
        internal abstract bool Advance(float dt, out float rest);

        // Puts back the start values and the state of a tween not yet started.
        internal abstract void Restart();

        internal static void Call(TweenDelegate.TweenCallback callback)
        {
            try
            {
                callback?.Invoke();
            }
            catch (Exception e)
            {
                TweenMath.LogError(e);
            }
        }
    }

    public class Tweener : TweenComponent
    {
        internal readonly object Target;
        private readonly float _duration;
        private readonly List<PropTween> _props = new List<PropTween>();
        private readonly EaseType _ease;
        private readonly float _delay;
        private readonly int _loops;
        private readonly LoopType _loopType;
        private readonly TweenDelegate.TweenCallback _onStart;
        private readonly TweenDelegate.TweenCallback _onUpdate;
        private float _delayLeft;
        private float _elapsed;
        private bool _started;

        internal Tweener(object target, float duration, TweenParms parms)
        {
            Target = target;
            _duration = duration;
            parms.Props.ForEach(p => _props.Add(p.Copy()));
            _ease = parms.EaseValue;
            _delay = _delayLeft = parms.DelayValue;
            _loops = parms.LoopsValue;
            _loopType = parms.LoopTypeValue;
            _onStart = parms.OnStartValue;
            _onUpdate = parms.OnUpdateValue;
            OnCompleteCallback = parms.OnCompleteValue;
        }

        internal override float Duration
        {
            get { return _delay + (_loops < 0 ? float.PositiveInfinity : _duration * Math.Max(_loops, 1)); }
        }

        internal override bool Advance(float dt, out float rest)
        {
            rest = 0f;
            if (_delayLeft > 0f)
            {
                _delayLeft -= dt;
                if (_delayLeft > 0f)
                {
                    return false;
                }
                dt = -_delayLeft;
                _delayLeft = 0f;
            }
            if (!_started)
            {
                _started = true;
                _props.ForEach(p => p.Begin(Target));
                Call(_onStart);
            }
            float total = _loops < 0 && _duration > 0f ? float.PositiveInfinity : _duration * Math.Max(_loops, 1);
            _elapsed += dt;
            bool done = _elapsed >= total;
            if (done)
            {
                rest = _elapsed - total;
                _elapsed = total;
            }
            float factor = Factor(done);
            _props.ForEach(p => p.Apply(Target, factor));
            Call(_onUpdate);
            if (done)
            {
                Call(OnCompleteCallback);
            }
            return done;
        }

        internal override void Restart()
        {
            for (int i = _props.Count - 1; i >= 0 && _started; i--)
            {
                _props[i].Restore(Target);
            }
            _started = false;
            _elapsed = 0f;
            _delayLeft = _delay;
        }

        // Eased progress of the current loop; odd loops run backwards for the yoyo types.
        private float Factor(bool done)
        {
            int loop = done ? Math.Max(_loops, 1) - 1 : (int)(_elapsed / _duration);
            float t = done ? 1f : _elapsed / _duration - loop;
            bool back = loop % 2 == 1;
            switch (_loopType)
            {
                case LoopType.Yoyo: return Ease(back ? 1f - t : t);
                case LoopType.YoyoInverse: return back ? 1f - Ease(t) : Ease(t);
                case LoopType.Incremental: return loop + Ease(t);
                default: return Ease(t);
            }
        }

        private float Ease(float t)
        {
            switch (_ease)
            {
                case EaseType.EaseOutQuad: return TweenMath.OutPow(t, 2);
                case EaseType.EaseInOutQuad: return TweenMath.InOutPow(t, 2);
                case EaseType.EaseInOutCubic: return TweenMath.InOutPow(t, 3);
                case EaseType.EaseOutQuart: return TweenMath.OutPow(t, 4);
                case EaseType.EaseOutQuint: return TweenMath.OutPow(t, 5);
                case EaseType.EaseInCirc: return TweenMath.InCirc(t);
                case EaseType.EaseOutCirc: return TweenMath.OutCirc(t);
                case EaseType.EaseOutElastic: return TweenMath.OutElastic(t);
                // Ease types without a case here fall back to linear progress in this stub, where
                // HOTween gives each its own curve.
                default: return t;
            }
        }
    }
}
