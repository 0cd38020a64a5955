// Stand-in for the LeanTween plug-in (LeanTween, LTDescr, LeanTweenType): real tweens run over the engine's frame time
// (scaled Time.deltaTime), with delays, ping-pong/clamp loops, repeats, easings by name or AnimationCurve, and
// bezier (move with a Vector3[] in groups of 4: start, end control, start control, end) and Catmull-Rom
// (moveSpline: first and last points are control points) paths, both walked at constant speed.
using System;
using System.Collections.Generic;
using StubTweens;
using UnityEngine;

public enum LeanTweenType
{
    notUsed, linear, once, clamp, pingPong,
    easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
    easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint,
    easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInCirc,
    easeInBack, easeOutBack, easeInOutBack, easeOutElastic, easeInOutElastic, easeShake
}

public class LTDescr
{
    internal Tween tween;
    internal Vector3 from, to;
    internal bool hasFrom, orient2d;

    public LTDescr setEase(LeanTweenType type) { tween.ease = Easing.ByName(type.ToString()); return this; }
    public LTDescr setEase(AnimationCurve curve) { tween.ease = curve.Evaluate; return this; }
    public LTDescr setDelay(float delay) { tween.delay = delay; return this; }
    public LTDescr setFrom(Vector3 from) { this.from = from; hasFrom = true; return this; }
    /// <summary>
    /// Passing true changes nothing in this stub, unlike LeanTween, where it turns the object to
    /// face along its path; false still clears the 2d orientation.
    /// </summary>
    public LTDescr setOrientToPath(bool orient) { if (!orient) orient2d = false; return this; } // only the 2d orientation is asked for
    public LTDescr setOrientToPath2d(bool orient) { orient2d = orient; return this; }

    public LTDescr setLoopType(LeanTweenType type)
    {
        tween.loop = type == LeanTweenType.pingPong ? Loop.PingPong : type == LeanTweenType.clamp ? Loop.Clamp : Loop.Once;
        return this;
    }

    public LTDescr setRepeat(int repeat)
    {
        tween.loopCount = repeat;
        if (tween.loop == Loop.Once) tween.loop = Loop.Clamp;
        return this;
    }

    public LTDescr setLoopPingPong()
    {
        tween.loop = Loop.PingPong;
        if (tween.loopCount == 0) tween.loopCount = -1;
        return this;
    }
}

public static class LeanTween
{
    // A tween of a Vector3 from the getter's value at start (or setFrom) to `to`.
    static LTDescr Vec(GameObject owner, float time, Vector3 to, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3, Vector3> adjustTo = null)
    {
        var d = new LTDescr { to = to };
        d.tween = TweenRunner.Add("LeanTween", owner, time,
            () => { if (!d.hasFrom) d.from = get(); if (adjustTo != null) d.to = adjustTo(d.from, to); },
            e => set(d.from + (d.to - d.from) * e));
        return d;
    }

    static LTDescr Path(GameObject go, float time, Func<float, Vector3> curve, int sections)
    {
        var path = new ArcLength(curve, sections);
        var d = new LTDescr();
        Transform tr = go.transform;
        d.tween = TweenRunner.Add("LeanTween", go, time, null, e =>
        {
            float r = Mathf.Clamp01(e);
            tr.position = path.At(r);
            if (!d.orient2d) return;
            Vector3 dir = r < 1f ? path.At(Mathf.Min(1f, r + 0.001f)) - tr.position : tr.position - path.At(r - 0.001f);
            if (dir.sqrMagnitude > 0f) tr.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
        });
        return d;
    }

    public static LTDescr move(GameObject go, Vector3 to, float time) =>
        Vec(go, time, to, () => go.transform.position, v => go.transform.position = v);

    // A RectTransform moves by its anchoredPosition3D.
    public static LTDescr move(RectTransform rect, Vector3 to, float time) =>
        Vec(rect.gameObject, time, to, () => rect.anchoredPosition3D, v => rect.anchoredPosition3D = v);

    public static LTDescr moveX(GameObject go, float to, float time) =>
        Vec(go, time, new Vector3(to, 0f, 0f), () => new Vector3(go.transform.position.x, 0f, 0f),
            v => { Vector3 p = go.transform.position; p.x = v.x; go.transform.position = p; });

    public static LTDescr moveY(GameObject go, float to, float time) =>
        Vec(go, time, new Vector3(to, 0f, 0f), () => new Vector3(go.transform.position.y, 0f, 0f),
            v => { Vector3 p = go.transform.position; p.y = v.x; go.transform.position = p; });

    public static LTDescr moveLocal(GameObject go, Vector3 to, float time) =>
        Vec(go, time, to, () => go.transform.localPosition, v => go.transform.localPosition = v);

    public static LTDescr moveLocalX(GameObject go, float to, float time) =>
        Vec(go, time, new Vector3(to, 0f, 0f), () => new Vector3(go.transform.localPosition.x, 0f, 0f),
            v => { Vector3 p = go.transform.localPosition; p.x = v.x; go.transform.localPosition = p; });

    // Cubic bezier segments, 4 points each: start, end control, start control, end.
    public static LTDescr move(GameObject go, Vector3[] pts, float time)
    {
        int n = pts.Length / 4;
        return Path(go, time, u =>
        {
            int s = Mathf.Min((int)(u * n), n - 1);
            float t = u * n - s, m = 1f - t;
            Vector3 a = pts[4 * s], endCtl = pts[4 * s + 1], startCtl = pts[4 * s + 2], b = pts[4 * s + 3];
            return a * (m * m * m) + startCtl * (3f * m * m * t) + endCtl * (3f * m * t * t) + b * (t * t * t);
        }, n);
    }

    // Catmull-Rom through pts[1..n-2]; pts[0] and pts[n-1] only shape the ends.
    public static LTDescr moveSpline(GameObject go, Vector3[] pts, float time)
    {
        int n = pts.Length - 3;
        return Path(go, time, u =>
        {
            int s = Mathf.Min((int)(u * n), n - 1);
            float t = u * n - s;
            Vector3 a = pts[s], b = pts[s + 1], c = pts[s + 2], d = pts[s + 3];
            return 0.5f * ((-a + 3f * b - 3f * c + d) * (t * t * t) + (2f * a - 5f * b + 4f * c - d) * (t * t) + (c - a) * t + 2f * b);
        }, n);
    }

    public static LTDescr rotate(GameObject go, Vector3 to, float time) =>
        Vec(go, time, to, () => go.transform.eulerAngles, v => go.transform.eulerAngles = v,
            (f, t) => new Vector3(ClosestRot(f.x, t.x), ClosestRot(f.y, t.y), ClosestRot(f.z, t.z)));

    public static LTDescr rotateZ(GameObject go, float to, float time) =>
        Vec(go, time, new Vector3(to, 0f, 0f), () => new Vector3(go.transform.eulerAngles.z, 0f, 0f),
            v => { Vector3 e = go.transform.eulerAngles; e.z = v.x; go.transform.eulerAngles = e; },
            (f, t) => new Vector3(ClosestRot(f.x, t.x), 0f, 0f));

    // Turns by `add` degrees about a world axis through the object's own position (from 0, or setFrom's x).
    public static LTDescr rotateAround(GameObject go, Vector3 axis, float add, float time) => Around(go, axis, add, time, false);
    public static LTDescr rotateAround(RectTransform rect, Vector3 axis, float add, float time) => Around(rect.gameObject, axis, add, time, false);
    public static LTDescr rotateAroundLocal(GameObject go, Vector3 axis, float add, float time) => Around(go, axis, add, time, true);
    public static LTDescr rotateAroundLocal(RectTransform rect, Vector3 axis, float add, float time) => Around(rect.gameObject, axis, add, time, true);

    static LTDescr Around(GameObject go, Vector3 axis, float add, float time, bool local)
    {
        Quaternion orig = Quaternion.identity;
        var d = new LTDescr { to = new Vector3(add, 0f, 0f) };
        d.tween = TweenRunner.Add("LeanTween", go, time, () => orig = local ? go.transform.localRotation : go.transform.rotation, e =>
        {
            float angle = d.from.x + (d.to.x - d.from.x) * e;
            if (local) go.transform.localRotation = orig * Quaternion.AngleAxis(angle, axis);
            else go.transform.rotation = Quaternion.AngleAxis(angle, axis) * orig;
        });
        return d;
    }

    public static LTDescr scale(GameObject go, Vector3 to, float time) =>
        Vec(go, time, to, () => go.transform.localScale, v => go.transform.localScale = v);

    public static LTDescr scale(RectTransform rect, Vector3 to, float time) => scale(rect.gameObject, to, time);

    public static LTDescr value(GameObject owner, Action<float> callback, float from, float to, float time)
    {
        var d = Vec(owner, time, new Vector3(to, 0f, 0f), null, v => callback(v.x));
        return d.setFrom(new Vector3(from, 0f, 0f));
    }

    // Renderer colour alpha (a SpriteRenderer's color, else the material colour) of the object and its children.
    public static LTDescr alpha(GameObject go, float to, float time) => Alpha(go, to, time, c => c is Renderer);

    // UI image alpha of the rect and its children (UI texts are left to textAlpha).
    public static LTDescr alpha(RectTransform rect, float to, float time) =>
        Alpha(rect.gameObject, to, time, c => c.GetType().Name != "Text");

    // UI Text alpha of the rect and its children.
    public static LTDescr textAlpha(RectTransform rect, float to, float time) =>
        Alpha(rect.gameObject, to, time, c => c.GetType().Name == "Text");

    static LTDescr Alpha(GameObject go, float to, float time, Func<Component, bool> filter)
    {
        List<ColorSlot> slots = null;
        Action<float> apply = null;
        var d = new LTDescr();
        d.tween = TweenRunner.Add("LeanTween", go, time, () =>
        {
            slots = ColorSlot.On(go, true, filter);
            ColorSlot.AlphaTween(slots, to, out Action init, out apply);
            init();
        }, e => apply(e));
        return d;
    }

    public static void cancel(GameObject go) => TweenRunner.Cancel("LeanTween", go);
    public static bool isTweening(GameObject go) => TweenRunner.IsTweening("LeanTween", go);

    static float ClosestRot(float from, float to)
    {
        float minus = to - 360f, plus = to + 360f;
        float dTo = Mathf.Abs(to - from), dMinus = Mathf.Abs(minus - from), dPlus = Mathf.Abs(plus - from);
        if (dTo < dMinus && dTo < dPlus) return to;
        return dMinus < dPlus ? minus : plus;
    }

    // Samples a curve u in [0,1] and maps a ratio of its length back to a point.
    sealed class ArcLength
    {
        readonly Vector3[] pts;
        readonly float[] cum;

        public ArcLength(Func<float, Vector3> curve, int sections)
        {
            int n = Math.Max(1, sections) * 64;
            pts = new Vector3[n + 1];
            cum = new float[n + 1];
            for (int i = 0; i <= n; i++)
            {
                pts[i] = curve((float)i / n);
                if (i > 0) cum[i] = cum[i - 1] + (pts[i] - pts[i - 1]).magnitude;
            }
        }

        public Vector3 At(float ratio)
        {
            int n = pts.Length - 1;
            float total = cum[n], dist = Mathf.Clamp01(ratio) * total;
            if (total <= 0f) return pts[Mathf.RoundToInt(Mathf.Clamp01(ratio) * n)];
            int i = Array.BinarySearch(cum, dist);
            if (i >= 0) return pts[i];
            i = ~i;
            if (i > n) return pts[n];
            float seg = cum[i] - cum[i - 1];
            return Vector3.Lerp(pts[i - 1], pts[i], seg > 0f ? (dist - cum[i - 1]) / seg : 0f);
        }
    }
}
