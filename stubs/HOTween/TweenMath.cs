// Stand-in support shared by the HOTween and GoKit stand-ins (not a library API): easing formulas,
// members reached by name through reflection, and the interpolation of one tweened member.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween.Plugins
{
    internal static class TweenMath
    {
        private static readonly Dictionary<(Type, string), TweenMember> _members = new Dictionary<(Type, string), TweenMember>();

        internal static float OutPow(float t, int p) { return 1f - (float)Math.Pow(1f - t, p); }
        internal static float InOutPow(float t, int p) { return t < 0.5f ? (float)Math.Pow(2f, p - 1) * (float)Math.Pow(t, p) : 1f - (float)Math.Pow(2f - 2f * t, p) / 2f; }
        internal static float InCirc(float t) { return 1f - (float)Math.Sqrt(1f - t * t); }
        internal static float OutCirc(float t) { return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f)); }
        internal static float OutElastic(float t) { return t <= 0f ? 0f : t >= 1f ? 1f : (float)(Math.Pow(2.0, -10.0 * t) * Math.Sin((t * 10.0 - 0.75) * (2.0 * Math.PI / 3.0)) + 1.0); }
        internal static float InSine(float t) { return 1f - (float)Math.Cos(t * Math.PI / 2.0); }
        internal static float OutSine(float t) { return (float)Math.Sin(t * Math.PI / 2.0); }
        internal static float InOutSine(float t) { return (float)(1.0 - Math.Cos(Math.PI * t)) / 2f; }

        // Unity's `o == null`: true for a destroyed engine object.
        internal static bool IsGone(object target) { return target is UnityEngine.Object o && o == null; }

        internal static void LogError(Exception e) { Debug.LogError(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); }

        // A field or a property with a setter, public or not, on the type or its bases.
        internal static TweenMember FindMember(Type type, string name)
        {
            if (_members.TryGetValue((type, name), out TweenMember member))
            {
                return member;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && member == null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, flags);
                PropertyInfo prop = t.GetProperty(name, flags);
                if (field != null)
                {
                    member = new TweenMember(field.FieldType, field.GetValue, field.SetValue);
                }
                else if (prop != null && prop.CanRead && prop.CanWrite)
                {
                    member = new TweenMember(prop.PropertyType, prop.GetValue, prop.SetValue);
                }
            }
            _members[(type, name)] = member;
            return member;
        }

        internal static float[] ToArray(object v)
        {
            switch (v)
            {
                case Vector3 a: return new[] { a.x, a.y, a.z };
                case Vector2 a: return new[] { a.x, a.y };
                case Color a: return new[] { a.r, a.g, a.b, a.a };
                case Quaternion a: return new[] { a.x, a.y, a.z, a.w };
                default: return new[] { Convert.ToSingle(v) };
            }
        }

        internal static object FromArray(Type type, float[] a)
        {
            if (type == typeof(Vector3)) return new Vector3(a[0], a[1], a[2]);
            if (type == typeof(Vector2)) return new Vector2(a[0], a[1]);
            if (type == typeof(Color)) return new Color(a[0], a[1], a[2], a[3]);
            if (type == typeof(Quaternion)) return new Quaternion(a[0], a[1], a[2], a[3]);
            if (type == typeof(int)) return (int)Math.Round(a[0]);
            return a[0];
        }

        // Spherical interpolation of two quaternions given as x, y, z, w; a zero quaternion counts as identity.
        internal static float[] Slerp(float[] a, float[] b, float t)
        {
            a = Normalized(a);
            b = Normalized(b);
            float dot = a[0] * b[0] + a[1] * b[1] + a[2] * b[2] + a[3] * b[3];
            float sign = dot < 0f ? -1f : 1f;
            dot *= sign;
            float wa = 1f - t, wb = t;
            if (dot < 0.9995f)
            {
                double angle = Math.Acos(dot);
                wa = (float)(Math.Sin((1.0 - t) * angle) / Math.Sin(angle));
                wb = (float)(Math.Sin(t * angle) / Math.Sin(angle));
            }
            var r = new float[4];
            for (int i = 0; i < 4; i++)
            {
                r[i] = wa * a[i] + wb * sign * b[i];
            }
            return Normalized(r);
        }

        private static float[] Normalized(float[] q)
        {
            float m = (float)Math.Sqrt(q[0] * q[0] + q[1] * q[1] + q[2] * q[2] + q[3] * q[3]);
            return m < 1e-6f ? new[] { 0f, 0f, 0f, 1f } : new[] { q[0] / m, q[1] / m, q[2] / m, q[3] / m };
        }

        // Euler angles in degrees of a rotation built as Quaternion.Euler builds it (z, then x, then y).
        internal static Vector3 ToEuler(Quaternion rotation)
        {
            float[] q = Normalized(ToArray(rotation));
            float x = q[0], y = q[1], z = q[2], w = q[3];
            double ex = Math.Asin(Math.Max(-1f, Math.Min(1f, 2f * (w * x - y * z))));
            double ey = Math.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
            double ez = Math.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
            const double deg = 180.0 / Math.PI;
            return new Vector3((float)(ex * deg), (float)(ey * deg), (float)(ez * deg));
        }
    }

    internal sealed class TweenMember
    {
        internal readonly Type Type;
        internal readonly Func<object, object> Get;
        internal readonly Action<object, object> Set;

        internal TweenMember(Type type, Func<object, object> get, Action<object, object> set) { Type = type; Get = get; Set = set; }
    }

    // One member tweened from its value at Begin to the end value (or by it when relative).
    internal sealed class PropTween
    {
        private readonly string _name;
        private readonly object _endValue;
        private readonly bool _isRelative;
        private TweenMember _member;
        private float[] _start;
        private float[] _end;

        internal PropTween(string name, TweenMember member, object endValue, bool isRelative)
        {
            _name = name;
            _member = member;
            _endValue = endValue;
            _isRelative = isRelative;
        }

        // A fresh copy for one tween, so parameters given twice do not share start values.
        internal PropTween Copy() { return new PropTween(_name, _member, _endValue, _isRelative); }

        internal void Begin(object target)
        {
            _member = _member ?? TweenMath.FindMember(target.GetType(), _name);
            if (_member == null)
            {
                Debug.LogWarning("Tween: " + target.GetType().Name + " has no member " + _name);
                return;
            }
            _start = TweenMath.ToArray(_member.Get(target));
            _end = TweenMath.ToArray(_endValue);
            for (int i = 0; _isRelative && i < _start.Length; i++)
            {
                _end[i] += _start[i];
            }
        }

        // factor: eased progress, 0 at the start value and 1 at the end value (may pass beyond both).
        internal void Apply(object target, float factor)
        {
            if (_start == null)
            {
                return;
            }
            float[] v = new float[_start.Length];
            if (_member.Type == typeof(Quaternion))
            {
                v = TweenMath.Slerp(_start, _end, factor);
            }
            else
            {
                for (int i = 0; i < v.Length; i++)
                {
                    v[i] = _start[i] + (_end[i] - _start[i]) * factor;
                }
            }
            _member.Set(target, TweenMath.FromArray(_member.Type, v));
        }

        internal void Restore(object target)
        {
            if (_start != null)
            {
                _member.Set(target, TweenMath.FromArray(_member.Type, _start));
            }
        }
    }
}
