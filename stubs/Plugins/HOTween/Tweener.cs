// Stand-in for HOTween's Tweener: moves named properties/fields of its target (found by reflection) every frame, landing on the end values.
using System;
using System.Collections.Generic;
using System.Reflection;
using DG.Tweening;
using UnityEngine;

namespace Holoville.HOTween
{
    public class Tweener
    {
        internal readonly TweenJob job = new TweenJob();

        class Slot
        {
            public Func<object> get;
            public Action<object> set;
            public object from, to, end;
        }

        internal Tweener(object target, float duration, TweenParms parms, bool isRelative, EaseType ease, float delay)
        {
            List<Slot> slots = new List<Slot>();
            foreach (KeyValuePair<string, object> p in parms.props)
            {
                Slot s = Bind(target, p.Key);
                if (s == null) { Debug.LogWarning("HOTween: " + target.GetType().Name + " has no property or field " + p.Key); continue; }
                s.to = p.Value;
                slots.Add(s);
            }
            job.target = target;
            job.duration = duration;
            job.delay = delay;
            job.hotween = true;
            job.ease = Curve(ease);
            job.begin = () =>
            {
                foreach (Slot s in slots)
                {
                    s.from = s.get();
                    s.end = EndValue(s.from, s.to, isRelative);
                }
            };
            job.apply = t => { foreach (Slot s in slots) s.set(Lerp(s.from, s.end, t)); };
            job.end = () => { foreach (Slot s in slots) s.set(s.end); };
            TweenRunner.Add(job);
        }

        static Slot Bind(object target, string name)
        {
            Type type = target.GetType();
            PropertyInfo pi = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (pi != null && pi.CanRead && pi.CanWrite)
                return new Slot { get = () => pi.GetValue(target, null), set = v => pi.SetValue(target, v, null) };
            FieldInfo fi = type.GetField(name, BindingFlags.Public | BindingFlags.Instance);
            if (fi != null)
                return new Slot { get = () => fi.GetValue(target), set = v => fi.SetValue(target, v) };
            return null;
        }

        // The end value in the member's own type (a Vector3 given for a rotation means Euler angles).
        static object EndValue(object from, object to, bool relative)
        {
            if (from is Quaternion) return to is Vector3 ? Quaternion.Euler((Vector3)to) : to;
            if (from is float) return relative ? (float)from + Convert.ToSingle(to) : Convert.ToSingle(to);
            if (relative && from is Vector3) return (Vector3)from + (Vector3)to;
            return to;
        }

        static object Lerp(object a, object b, float t)
        {
            if (a is float) return (float)a + ((float)b - (float)a) * t;
            if (a is Vector3)
            {
                Vector3 x = (Vector3)a, y = (Vector3)b;
                return new Vector3(x.x + (y.x - x.x) * t, x.y + (y.y - x.y) * t, x.z + (y.z - x.z) * t);
            }
            if (a is Color)
            {
                Color x = (Color)a, y = (Color)b;
                return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
            }
            if (a is Quaternion) return Quaternion.Slerp((Quaternion)a, (Quaternion)b, t);
            // Any other type, such as int, Vector2, Rect or string, keeps its start value and
            // jumps to the end only when t reaches 1, whereas HOTween interpolates those types
            // through its plugins.
            return t < 1f ? a : b;
        }

        static Func<float, float> Curve(EaseType ease)
        {
            switch (ease)
            {
                case EaseType.EaseInSine: return EaseCurves.InSine;
                case EaseType.EaseOutSine: return EaseCurves.OutSine;
                case EaseType.EaseInOutSine: return EaseCurves.InOutSine;
                case EaseType.EaseOutBack: return EaseCurves.OutBack;
                case EaseType.EaseOutBounce: return EaseCurves.OutBounce;
                // Linear and every other ease type not listed here fall back to
                // EaseCurves.OutQuad, while HOTween gives each EaseType its own curve.
                default: return EaseCurves.OutQuad;
            }
        }
    }
}
