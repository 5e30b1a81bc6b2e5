// Stand-in for the HOTween v1 tween library: the HOTween entry points, its parameter builders, enums and
// callback delegate. Every tween steps once a frame (Engine.OnFrame) by Time.deltaTime.
using System;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using UnityEngine;

namespace Holoville.HOTween.Core
{
    public class TweenDelegate
    {
        public delegate void TweenCallback();
    }
}

namespace Holoville.HOTween
{
    /// <summary>
    /// Only these nine ease types exist in this stub; HOTween's EaseType has many more, such as the
    /// sine, back and bounce families.
    /// </summary>
    public enum EaseType
    {
        Linear,
        EaseOutQuad,
        EaseInOutQuad,
        EaseInOutCubic,
        EaseOutQuart,
        EaseOutQuint,
        EaseInCirc,
        EaseOutCirc,
        EaseOutElastic
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
        YoyoInverse,
        Incremental
    }

    /// <summary>
    /// Only two update types exist here; HOTween's UpdateType also has LateUpdate and
    /// TimeScaleIndependentUpdate.
    /// </summary>
    public enum UpdateType
    {
        Update,
        FixedUpdate
    }

    public static class HOTween
    {
        private static readonly List<TweenComponent> _tweens = new List<TweenComponent>();

        static HOTween()
        {
            Engine.OnFrame += Update;
            Engine.OnReset += _tweens.Clear;
        }

        public static Tweener To(object target, float duration, TweenParms parms)
        {
            var tweener = new Tweener(target, duration, parms);
            _tweens.Add(tweener);
            return tweener;
        }

        // Kills the tweens of a target (a sequence holding one of them goes as a whole), or a sequence passed itself.
        public static int Kill(object target)
        {
            int count = 0;
            foreach (TweenComponent tween in _tweens.ToArray())
            {
                if (ReferenceEquals(tween, target) || Tweeners(tween).Any(t => ReferenceEquals(t.Target, target)))
                {
                    tween.Kill();
                    count++;
                }
            }
            return count;
        }

        public static List<Tweener> GetTweenersByTarget(object target, bool includeNestedTweens)
        {
            return All(includeNestedTweens).OfType<Tweener>().Where(t => ReferenceEquals(t.Target, target)).ToList();
        }

        public static List<IHOTweenComponent> GetTweensById(string id, bool includeNestedTweens)
        {
            return All(includeNestedTweens).Where(t => t.Id == id).Cast<IHOTweenComponent>().ToList();
        }

        internal static void Add(TweenComponent tween) { _tweens.Add(tween); }
        internal static void Remove(TweenComponent tween) { _tweens.Remove(tween); }

        private static IEnumerable<TweenComponent> All(bool nested)
        {
            return nested ? _tweens.SelectMany(Nested).ToList() : _tweens.ToList();
        }

        private static IEnumerable<TweenComponent> Nested(TweenComponent tween)
        {
            var sequence = tween as Sequence;
            return sequence == null ? new[] { tween } : new[] { tween }.Concat(sequence.Items.SelectMany(Nested));
        }

        private static IEnumerable<Tweener> Tweeners(TweenComponent tween) { return Nested(tween).OfType<Tweener>(); }

        private static void Update()
        {
            foreach (TweenComponent tween in _tweens.ToArray())
            {
                if (tween.IsKilled || tween.IsPaused)
                {
                    continue;
                }
                // A destroyed target ends the tween silently.
                if (Tweeners(tween).Any(t => TweenMath.IsGone(t.Target)))
                {
                    tween.Kill();
                    continue;
                }
                try
                {
                    if (tween.Advance(Time.deltaTime, out _))
                    {
                        tween.Kill();
                    }
                }
                catch (Exception e)
                {
                    TweenMath.LogError(e);
                }
            }
        }
    }

    /// <summary>
    /// HOTween's TweenParms offers more setters than this stub, such as Id and AutoKill.
    /// </summary>
    public class TweenParms
    {
        internal readonly List<PropTween> Props = new List<PropTween>();
        internal EaseType EaseValue = EaseType.EaseOutQuad;
        internal float DelayValue;
        internal int LoopsValue = 1;
        internal LoopType LoopTypeValue = LoopType.Restart;
        internal TweenDelegate.TweenCallback OnStartValue;
        internal TweenDelegate.TweenCallback OnUpdateValue;
        internal TweenDelegate.TweenCallback OnCompleteValue;

        public TweenParms Prop(string propName, object endVal) { return Prop(propName, endVal, false); }
        public TweenParms Prop(string propName, object endVal, bool isRelative) { Props.Add(new PropTween(propName, null, endVal, isRelative)); return this; }
        public TweenParms Ease(EaseType easeType) { EaseValue = easeType; return this; }
        public TweenParms Delay(float delay) { DelayValue = delay; return this; }
        // loops: -1 repeats forever.
        public TweenParms Loops(int loops, LoopType loopType) { LoopsValue = loops; LoopTypeValue = loopType; return this; }
        // Accepted only: every tween steps in the same loop.
        public TweenParms UpdateType(UpdateType updateType) { return this; }
        public TweenParms OnStart(TweenDelegate.TweenCallback function) { OnStartValue = function; return this; }
        public TweenParms OnUpdate(TweenDelegate.TweenCallback function) { OnUpdateValue = function; return this; }
        public TweenParms OnComplete(TweenDelegate.TweenCallback function) { OnCompleteValue = function; return this; }
    }

    public class SequenceParms
    {
        internal string IdValue;
        internal int LoopsValue = 1;
        internal TweenDelegate.TweenCallback OnCompleteValue;

        public SequenceParms Id(string id) { IdValue = id; return this; }
        // loops: -1 repeats forever; each loop starts again from the start values.
        public SequenceParms Loops(int loops) { LoopsValue = loops; return this; }
        public SequenceParms OnComplete(TweenDelegate.TweenCallback function) { OnCompleteValue = function; return this; }
    }
}
