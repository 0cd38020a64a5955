// Stand-in for the iTween plug-in (ScaleTo, FadeTo, Hash): real tweens over scaled engine frame time.
// Arguments: "time" (default 1 s), "delay" (0), "easetype" (default easeOutExpo), "looptype" (none|loop|pingPong),
// "scale" (Vector3, localScale) and "alpha" (float). As in iTween, FadeTo fades the material colour of the object's
// renderers and its children's; UI Graphics (Text, Image) have no renderer and are left alone.
using System;
using System.Collections;
using System.Collections.Generic;
using StubTweens;
using UnityEngine;

public static class iTween
{
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Vector3 from = Vector3.zero, to = (Vector3)args["scale"];
        Start(target, args, () => from = target.transform.localScale,
            e => target.transform.localScale = from + (to - from) * e);
    }

    public static void FadeTo(GameObject target, Hashtable args)
    {
        float to = Convert.ToSingle(args["alpha"]);
        Action<float> apply = null;
        Start(target, args, () =>
        {
            List<ColorSlot> slots = ColorSlot.On(target, true, c => c is Renderer);
            ColorSlot.AlphaTween(slots, to, out Action init, out apply);
            init();
        }, e => apply(e));
    }

    static void Start(GameObject target, Hashtable args, Action init, Action<float> apply)
    {
        Tween t = TweenRunner.Add("iTween", target, args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f, init, apply);
        t.delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        t.ease = Easing.ByName(args.ContainsKey("easetype") ? args["easetype"].ToString() : "easeOutExpo");
        string loop = args.ContainsKey("looptype") ? args["looptype"].ToString().ToLowerInvariant() : "none";
        if (loop == "pingpong") t.loop = Loop.PingPong;
        else if (loop == "loop") { t.loop = Loop.Clamp; t.loopCount = -1; }
    }
}
