// Stand-in for the GoKit tween library: Go, GoTweenConfig, GoTween and GoTweenChain. Tweens step once a
// frame (Engine.OnFrame) by Time.deltaTime; Go.to starts at once, a new GoTween waits for play().
using System;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween.Plugins;
using UnityEngine;

/// <summary>
/// Only five ease types exist in this stub; GoKit's GoEaseType has many more, such as the quad,
/// cubic, back and elastic families.
/// </summary>
public enum GoEaseType
{
    Linear,
    SineIn,
    SineOut,
    SineInOut,
    QuadInOut
}

public static class Go
{
    private static readonly List<AbstractGoTween> _tweens = new List<AbstractGoTween>();

    static Go()
    {
        Engine.OnFrame += Update;
        Engine.OnReset += _tweens.Clear;
    }

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        var tween = new GoTween(target, duration, config);
        tween.play();
        return tween;
    }

    // Removes the tweens of the target, and every chain that holds one.
    public static void killAllTweensWithTarget(object target)
    {
        _tweens.RemoveAll(t => t.Targets().Any(o => ReferenceEquals(o, target)));
    }

    internal static void Add(AbstractGoTween tween) { if (!_tweens.Contains(tween)) _tweens.Add(tween); }
    internal static void Remove(AbstractGoTween tween) { _tweens.Remove(tween); }

    private static void Update()
    {
        foreach (AbstractGoTween tween in _tweens.ToArray())
        {
            if (!_tweens.Contains(tween) || !tween.IsPlaying)
            {
                continue;
            }
            // A destroyed target ends the tween silently.
            if (tween.Targets().Any(TweenMath.IsGone))
            {
                _tweens.Remove(tween);
                continue;
            }
            try
            {
                if (tween.Advance(Time.deltaTime, out _))
                {
                    tween.IsPlaying = false;
                    if (tween.autoRemoveOnComplete)
                    {
                        _tweens.Remove(tween);
                    }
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
/// GoKit's GoTweenConfig also offers position, rotation and other properties, plus setters such as
/// setDelay and setIterations; this stub keeps only scale, localRotation, colorProp and
/// setEaseType.
/// </summary>
public class GoTweenConfig
{
    internal readonly List<PropTween> Props = new List<PropTween>();
    internal GoEaseType EaseType = GoEaseType.Linear;

    // Tweens Transform.localScale.
    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
    {
        Props.Add(new PropTween("localScale", null, endValue, isRelative));
        return this;
    }

    // Tweens the Euler angles of Transform.localRotation.
    public GoTweenConfig localRotation(Vector3 endValue, bool isRelative = false)
    {
        // Start angles come from TweenMath.ToEuler, which gives x within -90 to 90 and y and z
        // within -180 to 180, unlike Unity's localEulerAngles, which gives 0 to 360.
        var euler = new TweenMember(typeof(Vector3),
            o => TweenMath.ToEuler(((Transform)o).localRotation),
            (o, v) => ((Transform)o).localRotation = Quaternion.Euler((Vector3)v));
        Props.Add(new PropTween("localRotation", euler, endValue, isRelative));
        return this;
    }

    public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false)
    {
        Props.Add(new PropTween(propertyName, null, endValue, isRelative));
        return this;
    }

    public GoTweenConfig setEaseType(GoEaseType easeType) { EaseType = easeType; return this; }
}

public abstract class AbstractGoTween
{
    internal bool IsPlaying;

    internal AbstractGoTween() { autoRemoveOnComplete = true; }

    public bool autoRemoveOnComplete { get; set; }

    public void play() { IsPlaying = true; Go.Add(this); }

    // Moves on by dt seconds; true once complete, with the time left over in rest.
    internal abstract bool Advance(float dt, out float rest);

    internal abstract IEnumerable<object> Targets();
}

public class GoTween : AbstractGoTween
{
    private readonly object _target;
    private readonly float _duration;
    private readonly List<PropTween> _props;
    private readonly GoEaseType _easeType;
    private float _elapsed;
    private bool _started;

    public GoTween(object target, float duration, GoTweenConfig config)
    {
        _target = target;
        _duration = duration;
        _props = config.Props.Select(p => p.Copy()).ToList();
        _easeType = config.EaseType;
    }

    internal override bool Advance(float dt, out float rest)
    {
        if (!_started)
        {
            _started = true;
            _props.ForEach(p => p.Begin(_target));
        }
        _elapsed += dt;
        rest = Math.Max(0f, _elapsed - _duration);
        float t = _duration > 0f ? Math.Min(1f, _elapsed / _duration) : 1f;
        _props.ForEach(p => p.Apply(_target, Ease(t)));
        return _elapsed >= _duration;
    }

    internal override IEnumerable<object> Targets() { return new[] { _target }; }

    private float Ease(float t)
    {
        switch (_easeType)
        {
            case GoEaseType.SineIn: return TweenMath.InSine(t);
            case GoEaseType.SineOut: return TweenMath.OutSine(t);
            case GoEaseType.SineInOut: return TweenMath.InOutSine(t);
            case GoEaseType.QuadInOut: return TweenMath.InOutPow(t, 2);
            default: return t;
        }
    }
}

public class GoTweenChain : AbstractGoTween
{
    private readonly List<AbstractGoTween> _items = new List<AbstractGoTween>();
    private int _index;

    // The tween plays as part of the chain, not on its own.
    public GoTweenChain append(AbstractGoTween tween)
    {
        Go.Remove(tween);
        _items.Add(tween);
        return this;
    }

    public GoTweenChain appendDelay(float delay) { _items.Add(new GoDelay(delay)); return this; }

    internal override bool Advance(float dt, out float rest)
    {
        rest = dt;
        for (; _index < _items.Count; _index++)
        {
            if (!_items[_index].Advance(rest, out rest))
            {
                return false;
            }
        }
        return true;
    }

    internal override IEnumerable<object> Targets() { return _items.SelectMany(t => t.Targets()); }

    private sealed class GoDelay : AbstractGoTween
    {
        private float _left;

        internal GoDelay(float delay) { _left = delay; }

        internal override bool Advance(float dt, out float rest)
        {
            _left -= dt;
            rest = Math.Max(0f, -_left);
            return _left <= 0f;
        }

        internal override IEnumerable<object> Targets() { return new object[0]; }
    }
}
