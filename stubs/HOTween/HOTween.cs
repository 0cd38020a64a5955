// Stand-in for the HOTween plug-in (Holoville.HOTween: HOTween.To, TweenParms, EaseType, UpdateType, Tweener): real tweens
// of a target's public property or field by name (Color, float, Vector2, Vector3), start value read when the delay ends,
// default ease EaseOutQuad, run on scaled frame time or on unscaled time with TimeScaleIndependentUpdate.
using System;
using System.Collections.Generic;
using System.Reflection;
using StubTweens;
using UnityEngine;

namespace Holoville.HOTween
{
    public enum EaseType { EaseOutQuad, EaseInOutSine }

    public enum UpdateType { Update, TimeScaleIndependentUpdate }

    public class Tweener
    {
        internal Tween tween;
    }

    public class TweenParms
    {
        internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
        internal float delay;
        internal EaseType ease = EaseType.EaseOutQuad;
        internal UpdateType updateType = Holoville.HOTween.UpdateType.Update;

        public TweenParms Prop(string name, object endValue) { props.Add(new KeyValuePair<string, object>(name, endValue)); return this; }
        public TweenParms Delay(float seconds) { delay = seconds; return this; }
        public TweenParms Ease(EaseType type) { ease = type; return this; }
        public TweenParms UpdateType(UpdateType type) { updateType = type; return this; }
    }

    public static class HOTween
    {
        public static Tweener To(object target, float duration, TweenParms parms)
        {
            var setters = new List<Action<float>>();
            var starts = new List<Action>();
            foreach (var prop in parms.props)
            {
                const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
                PropertyInfo p = target.GetType().GetProperty(prop.Key, flags);
                FieldInfo f = p == null ? target.GetType().GetField(prop.Key, flags) : null;
                if (p == null && f == null) throw new ArgumentException("HOTween: " + target.GetType().Name + " has no property " + prop.Key);
                Func<object> get = p != null ? () => p.GetValue(target) : (Func<object>)(() => f.GetValue(target));
                Action<object> set = p != null ? v => p.SetValue(target, v) : (Action<object>)(v => f.SetValue(target, v));
                object end = prop.Value, from = null;
                starts.Add(() => from = get());
                setters.Add(e => set(Lerp(from, end, e)));
            }
            GameObject owner = target is Component c ? c.gameObject : target as GameObject;
            Tween t = TweenRunner.Add("HOTween", owner, duration, () => starts.ForEach(s => s()), e => setters.ForEach(s => s(e)));
            t.delay = parms.delay;
            t.ease = Easing.ByName(parms.ease.ToString());
            t.unscaled = parms.updateType == Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate;
            return new Tweener { tween = t };
        }

        static object Lerp(object from, object to, float e)
        {
            switch (to)
            {
                case Color c: { var a = (Color)from; return a + (c - a) * e; }
                // HOTween's plug-ins also tween types such as Quaternion and Rect. Here any end
                // value that is not Color, Vector3 or Vector2 goes through the float conversion.
                case Vector3 v: { var a = (Vector3)from; return a + (v - a) * e; }
                case Vector2 v: { var a = (Vector2)from; return a + (v - a) * e; }
                default: { float a = Convert.ToSingle(from); return a + (Convert.ToSingle(to) - a) * e; }
            }
        }
    }
}
