// Stand-in support shared by the LeanTween, iTween and HOTween stand-ins (engine not available here): one tween list
// ticked once per engine frame (UnityHost.Engine.OnFrame), Penner easings by name, and colour access by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace StubTweens
{
    internal enum Loop { Once, Clamp, PingPong }

    internal sealed class Tween
    {
        public int id;
        public string lib;                   // "LeanTween", "iTween" or "HOTween": each cancels only its own
        public GameObject owner;             // what cancel/isTweening match; its destruction ends the tween
        public float time, passed, delay;
        public float direction = 1f;
        public bool started, unscaled;
        public Loop loop = Loop.Once;
        public int loopCount;                // 0: play once (unless ping-pong); -1: forever; n: n legs
        public Func<float, float> ease = t => t;
        public Action init;                  // captures start values when the delay is over
        public Action<float> apply;          // receives the eased ratio
    }

    internal static class TweenRunner
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static int nextId;

        public static Tween Add(string lib, GameObject owner, float time, Action init, Action<float> apply)
        {
            Hook();
            var t = new Tween { id = ++nextId, lib = lib, owner = owner, time = time, init = init, apply = apply };
            tweens.Add(t);
            return t;
        }

        // Engine.Reset drops every OnFrame handler (and destroys the objects old tweens belong to): subscribe again, once.
        static void Hook()
        {
            UnityHost.Engine.OnFrame -= Tick;
            UnityHost.Engine.OnFrame += Tick;
        }

        public static void Cancel(string lib, GameObject owner) => tweens.RemoveAll(t => t.lib == lib && ReferenceEquals(t.owner, owner));
        public static bool IsTweening(string lib, GameObject owner) => tweens.Exists(t => t.lib == lib && ReferenceEquals(t.owner, owner));

        static void Tick()
        {
            foreach (var t in tweens.ToArray())
            {
                if (!tweens.Contains(t)) continue;
                if (t.owner == null) { tweens.Remove(t); continue; }
                float dt = t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                if (!t.started)
                {
                    t.delay -= dt;
                    if (t.delay > 0f) continue;
                    t.started = true;
                    try { t.init?.Invoke(); }
                    catch (Exception e) { Debug.LogException(e); tweens.Remove(t); continue; }
                }
                t.passed += dt * t.direction;
                bool end = t.direction > 0f ? t.passed >= t.time - 1e-5f : t.passed <= 1e-5f; // 1e-5: summed frame times fall just short
                t.passed = Mathf.Clamp(t.passed, 0f, t.time);
                try { t.apply(t.ease(t.time <= 0f ? 1f : t.passed / t.time)); }
                catch (Exception e) { Debug.LogException(e); tweens.Remove(t); continue; } // Unity logs it and goes on
                if (!end || !tweens.Contains(t)) continue;
                if ((t.loop == Loop.Once && t.loopCount == 0) || t.loopCount == 1) { tweens.Remove(t); continue; }
                if (t.loopCount > 1) t.loopCount--;
                if (t.loop == Loop.PingPong) t.direction = -t.direction; else t.passed = 0f;
            }
        }
    }

    internal static class Easing
    {
        const float Back = 1.70158f;

        // name: a LeanTweenType / iTween / HOTween ease name, any case ("easeInOutSine", "EaseOutQuad", "linear").
        public static Func<float, float> ByName(string name)
        {
            string n = name.ToLowerInvariant();
            switch (n)
            {
                case "linear": return t => t;
                case "easeshake": return t => Mathf.Sin(2f * Mathf.PI * t); // LeanTween's shake curve: 0, peak 1 at 1/4, -1 at 3/4, back to 0
            }
            Func<float, float> easeIn;
            switch (n.Replace("easeinout", "").Replace("easein", "").Replace("easeout", ""))
            {
                case "quad": easeIn = t => t * t; break;
                case "cubic": easeIn = t => t * t * t; break;
                case "quart": easeIn = t => t * t * t * t; break;
                case "quint": easeIn = t => t * t * t * t * t; break;
                case "sine": easeIn = t => 1f - Mathf.Cos(t * Mathf.PI / 2f); break;
                case "expo": easeIn = t => t <= 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f); break;
                case "circ": easeIn = t => 1f - Mathf.Sqrt(1f - t * t); break;
                case "back": easeIn = t => (Back + 1f) * t * t * t - Back * t * t; break;
                case "elastic": easeIn = t => t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * t - 10f) * Mathf.Sin((t * 10f - 10.75f) * 2f * Mathf.PI / 3f); break;
                case "bounce": easeIn = t => 1f - BounceOut(1f - t); break;
                default: throw new ArgumentException("Unknown ease type: " + name);
            }
            if (n.StartsWith("easeinout")) return t => t < 0.5f ? easeIn(2f * t) / 2f : 1f - easeIn(2f - 2f * t) / 2f;
            if (n.StartsWith("easeout")) return t => 1f - easeIn(1f - t);
            return easeIn;
        }

        static float BounceOut(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d; return n * t * t + 0.984375f;
        }
    }

    // Reads and writes the colour of whatever colour holder a component is (a public "color" property or field of type
    // Color, else a renderer's material colour), or a CanvasGroup-like "alpha" float.
    internal sealed class ColorSlot
    {
        readonly Func<Color> get;
        readonly Action<Color> set;

        ColorSlot(Func<Color> get, Action<Color> set) { this.get = get; this.set = set; }

        public Color Color { get => get(); set => set(value); }

        public float Alpha
        {
            get => get().a;
            set { Color c = get(); c.a = value; set(c); }
        }

        public static ColorSlot For(object target)
        {
            if (target == null) return null;
            var color = Member(target, "color", typeof(Color));
            if (color != null) return new ColorSlot(() => (Color)color.Item1(), c => color.Item2(c));
            if (target is Renderer r)
            {
                if (r.material == null) return null;
                return new ColorSlot(() => For(r.material).Color, c => For(r.material).Color = c);
            }
            var alpha = Member(target, "alpha", typeof(float));
            if (alpha != null) return new ColorSlot(() => new Color(1f, 1f, 1f, (float)alpha.Item1()), c => alpha.Item2(c.a));
            return null;
        }

        // A public read/write property or field of the given type, as getter and setter.
        static Tuple<Func<object>, Action<object>> Member(object target, string name, Type type)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
            PropertyInfo p = target.GetType().GetProperty(name, flags);
            if (p != null && p.PropertyType == type && p.CanRead && p.CanWrite)
                return Tuple.Create<Func<object>, Action<object>>(() => p.GetValue(target), v => p.SetValue(target, v));
            FieldInfo f = target.GetType().GetField(name, flags);
            if (f != null && f.FieldType == type)
                return Tuple.Create<Func<object>, Action<object>>(() => f.GetValue(target), v => f.SetValue(target, v));
            return null;
        }

        // Every colour holder on the object (and, when children is true, on its descendants).
        public static List<ColorSlot> On(GameObject go, bool children, Func<Component, bool> filter = null)
        {
            var list = new List<ColorSlot>();
            foreach (Component c in children ? go.GetComponentsInChildren<Component>(true) : go.GetComponents<Component>())
            {
                if (c is Transform || (filter != null && !filter(c))) continue;
                ColorSlot s = For(c);
                if (s != null) list.Add(s);
            }
            return list;
        }

        // Tweens the alpha of every slot from its value at the start to `to`.
        public static void AlphaTween(List<ColorSlot> slots, float to, out Action init, out Action<float> apply)
        {
            var from = new float[slots.Count];
            init = () => { for (int i = 0; i < slots.Count; i++) from[i] = slots[i].Alpha; };
            apply = e => { for (int i = 0; i < slots.Count; i++) slots[i].Alpha = from[i] + (to - from[i]) * e; };
        }
    }
}
