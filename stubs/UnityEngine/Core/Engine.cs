// Stand-in for the Unity engine's player loop and global services (UnityHost.Engine host API, UnityEngine.Time, Input, Debug, Application,
// SceneManagement): deterministic 1/60 s frames, headless, input set by the host or a test.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityHost
{
    /// <summary>The engine host: scenes, frame loop, input and life-cycle bookkeeping.</summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<UnityEngine.Object> assets = new List<UnityEngine.Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<(UnityEngine.Object obj, float at)> pendingDestroy = new List<(UnityEngine.Object, float)>();
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static bool suspended, inFixed;
        internal static int fixedStep;
        internal static string pendingScene;
        internal static Scene active;
        static double fixedAccum;

        internal class Invocation { public MonoBehaviour owner; public string method; public float at, rate; public int frame; }

        /// <summary>Raised once per frame, after Update and the coroutines.</summary>
        public static event Action OnFrame;
        /// <summary>True once the game called Application.Quit.</summary>
        public static bool QuitRequested { get; set; }
        /// <summary>Every line the game logged (Debug.Log & co, exceptions), also written to Console.Out.</summary>
        public static readonly List<string> Log = new List<string>();
        /// <summary>Exceptions thrown by game code (Unity logs them and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>The project's Script Execution Order: a script's Start and updates run before those of higher orders
        /// (default 0); scripts of one order keep the order they were loaded in. Set before the scenes load.</summary>
        public static readonly Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();

        public static void Reset()
        {
            foreach (var g in objects) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
            foreach (var c in coroutines) c.done = true;
            objects.Clear(); behaviours.Clear(); assets.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear(); scenes.Clear(); ExecutionOrder.Clear();
            pendingScene = null; active = default; fixedAccum = 0; fixedStep = 0; inFixed = false;
            OnFrame = null; QuitRequested = false; Log.Clear(); Exceptions.Clear();
            Time.Reset(); Input.Reset(); PlayerPrefs.ResetCache(); ComponentsState.Reset(); Resources.ResetCache(); UnityEngine.Random.InitState(0);
            Application.targetFrameRate = -1;
        }

        public static void RegisterScene(string name, Action build) { scenes.RemoveAll(s => s.name == name); scenes.Add((name, build)); }

        /// <summary>Loads a scene now, as the player does for the first scene.</summary>
        public static void LoadScene(string name) { pendingScene = null; DoLoad(name); FlushDestroys(); }

        static void DoLoad(string name)
        {
            int index = scenes.FindIndex(s => s.name == name);
            if (index < 0) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
            bool first = active.name == null;
            foreach (var g in objects.ToArray()) if (!g.destroyed && g.tr.parentT == null && !g.isPrefab && !g.dontDestroy) DestroyNow(g);
            active = new Scene(name, index);
            Time.levelStart = Time.time;
            suspended = true;
            try { scenes[index].build(); }
            finally { suspended = false; }
            foreach (var g in objects.ToArray()) if (g.tr.parentT == null) Refresh(g);
            if (!first)
                foreach (var mb in behaviours.ToArray())
                    if (!mb.destroyed && mb.gameObject.Live) Messages.Call(mb, "OnLevelWasLoaded", index, true);
        }

        /// <summary>The active root objects of the scene (and DontDestroyOnLoad ones), in creation order.</summary>
        public static GameObject[] SceneRoots() => objects.Where(g => g.Live && g.tr.parentT == null).ToArray();

        /// <summary>A GameObject kept out of the scene (never updated or found, survives scene loads) for Instantiate to copy.</summary>
        public static GameObject CreatePrefab(string name) => new GameObject(name, typeof(Transform), true);

        public static void Step(int frames = 1) { for (int i = 0; i < frames && !QuitRequested; i++) Frame(); }
        public static void StepSeconds(float seconds) => Step((int)Math.Ceiling(seconds / FrameTime - 1e-4));

        static void Frame()
        {
            Time.BeginFrame();
            RunStarts();
            fixedAccum += Time.deltaTime;
            while (fixedAccum >= Time.fixedDeltaTime - 1e-6)
            {
                fixedAccum -= Time.fixedDeltaTime;
                fixedStep++; inFixed = true;
                Tick("FixedUpdate");
                inFixed = false;
                Physics2D.Step();
                Resume(c => c.kind == 4 && c.fixedStep <= fixedStep);
                RunStarts();
            }
            Tick("Update");
            foreach (var inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv) || Time.frameCount <= inv.frame || Time.time < inv.at - 1e-5f) continue;
                if (!inv.owner) { invokes.Remove(inv); continue; }
                if (inv.rate > 0f) { inv.at += inv.rate; inv.frame = Time.frameCount; } else invokes.Remove(inv);
                var m = Messages.Find(inv.owner.GetType(), inv.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
                else Invoke(inv.owner, m, null);
            }
            Resume(c => c.frame < Time.frameCount && (c.kind == 0 || (c.kind == 1 && Time.time >= c.until - 1e-5f) || (c.kind == 2 && Time.unscaledTime >= c.until - 1e-5f)));
            OnFrame?.Invoke();
            Tick("LateUpdate");
            Resume(c => c.kind == 3);
            FlushDestroys();
            // What the new scene's Awake destroys is gone before any Start, as in Unity.
            if (pendingScene != null) { var s = pendingScene; pendingScene = null; DoLoad(s); FlushDestroys(); }
            Input.EndFrame();
        }

        static void FlushDestroys()
        {
            foreach (var d in pendingDestroy.ToArray())
                if (d.at <= Time.time + 1e-6f) { pendingDestroy.Remove(d); DestroyNow(d.obj); }
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.kind != 5 && ready(c)) c.Resume();
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var todo = behaviours.Where(b => b.awoken && !b.started && b.enabledField && !b.destroyed && b.gameObject.Live).ToList();
                if (todo.Count == 0) return;
                foreach (var b in todo)
                    if (!b.started && b.enabledField && !b.destroyed && b.gameObject.Live) { b.started = true; Messages.Call(b, "Start"); }
            }
        }

        static int OrderOf(MonoBehaviour b) => ExecutionOrder.TryGetValue(b.GetType(), out int o) ? o : 0;

        /// <summary>Keeps the behaviours in the Script Execution Order (then in load order), the order Start and the updates run in.</summary>
        internal static void AddBehaviour(MonoBehaviour b)
        {
            int i = behaviours.Count;
            while (i > 0 && OrderOf(behaviours[i - 1]) > OrderOf(b)) i--;
            behaviours.Insert(i, b);
        }

        static void Tick(string method)
        {
            foreach (var b in behaviours.ToArray())
                if (b.started && b.enabledField && !b.destroyed && b.gameObject.Live && Messages.Find(b.GetType(), method, 0) is MethodInfo m)
                    Invoke(b, m, null);
        }

        internal static object Invoke(object target, MethodInfo m, object arg)
        {
            try
            {
                var ps = m.GetParameters();
                return m.Invoke(target, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
            }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
            catch (ArgumentException e) { LogException(e); }
            return null;
        }

        internal static void LogException(Exception e)
        {
            Exceptions.Add(e);
            var frame = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            Write("[Exception] " + e.GetType().Name + ": " + e.Message + (frame != null ? " " + frame : ""));
        }

        internal static void Write(string line) { Log.Add(line); Console.Out.WriteLine(line); }

        /// <summary>Brings the life cycle of a GameObject hierarchy (or one behaviour) in line with its active/enabled state.</summary>
        internal static void Refresh(UnityEngine.Object o)
        {
            if (suspended) return;
            if (o is MonoBehaviour one) { Sync(one); return; }
            var g = o as GameObject;
            if (g == null || g.destroyed) return;
            foreach (var c in g.components.ToArray()) if (c is MonoBehaviour mb) Sync(mb);
            foreach (var k in g.tr.children.ToArray()) Refresh(k.go);
        }

        static void Sync(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.go == null) return;
            if (mb.go.Live && !mb.awoken) { mb.awoken = true; Messages.Call(mb, "Awake"); }
            if (mb.destroyed) return;
            bool on = mb.go.Live && mb.enabledField && mb.awoken;
            if (on && !mb.onEnabled) { mb.onEnabled = true; Messages.Call(mb, "OnEnable"); }
            else if (!on && mb.onEnabled) { mb.onEnabled = false; Messages.Call(mb, "OnDisable"); }
            if (!mb.go.activeInHierarchy) mb.StopAllCoroutines();
        }

        internal static void DestroyNow(UnityEngine.Object obj)
        {
            if (!obj) return;
            if (obj is GameObject g)
            {
                var all = g.Walk(true).ToList();
                var mbs = all.SelectMany(x => x.components.OfType<MonoBehaviour>()).ToList();
                foreach (var mb in mbs) if (mb.onEnabled && !mb.destroyed) { mb.onEnabled = false; Messages.Call(mb, "OnDisable"); }
                foreach (var mb in mbs) if (mb.awoken && !mb.destroyed) Messages.Call(mb, "OnDestroy");
                g.tr.parentT?.children.Remove(g.tr);
                g.tr.parentT = null;
                foreach (var x in all)
                {
                    x.destroyed = true; objects.Remove(x);
                    foreach (var c in x.components) Forget(c);
                }
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.onEnabled) { mb.onEnabled = false; Messages.Call(mb, "OnDisable"); }
                    if (mb.awoken) Messages.Call(mb, "OnDestroy");
                }
                c.go?.components.Remove(c);
                Forget(c);
            }
            else { obj.destroyed = true; assets.Remove(obj); }
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                foreach (var co in coroutines.ToArray()) if (co.owner == mb) co.Stop();
                invokes.RemoveAll(i => i.owner == mb);
            }
        }

        internal static IEnumerable<UnityEngine.Object> FindObjects(Type type, bool all)
        {
            var gos = objects.Where(g => !g.destroyed && (all || g.Live)).ToList();
            if (type.IsAssignableFrom(typeof(GameObject))) foreach (var g in gos) yield return g;
            foreach (var g in gos)
                foreach (var c in g.components)
                    if (type.IsInstanceOfType(c)) yield return c;
            if (all) foreach (var a in assets) if (!a.destroyed && type.IsInstanceOfType(a)) yield return a;
        }

        internal static UnityEngine.Object[] TypedArray(Type type, IEnumerable<UnityEngine.Object> items)
        {
            var l = items.ToList();
            var arr = Array.CreateInstance(type, l.Count);
            for (int i = 0; i < l.Count; i++) arr.SetValue(l[i], i);
            return (UnityEngine.Object[])arr;
        }

        static IEnumerable<MonoBehaviour> Receivers(GameObject g) => g != null && g.Live ? g.components.OfType<MonoBehaviour>().ToArray() : Enumerable.Empty<MonoBehaviour>();

        /// <summary>Clicks a UI Button (if interactable and active) or, for any other object, sends OnMouseDown, OnMouseUp and OnMouseUpAsButton.</summary>
        public static void Click(GameObject go)
        {
            if (!go || !go.Live) return;
            var button = go.components.FirstOrDefault(c => { for (var t = c.GetType(); t != null; t = t.BaseType) if (t.FullName == "UnityEngine.UI.Button") return true; return false; });
            if (button != null)
            {
                var t = button.GetType();
                bool interactable = (bool)(t.GetProperty("interactable")?.GetValue(button) ?? t.GetField("interactable")?.GetValue(button) ?? true);
                if (!interactable || !((Behaviour)button).enabledField) return;
                var ev = t.GetProperty("onClick")?.GetValue(button) ?? t.GetField("onClick")?.GetValue(button);
                try { ev?.GetType().GetMethod("Invoke", Type.EmptyTypes)?.Invoke(ev, null); }
                catch (TargetInvocationException e) { LogException(e.InnerException); }
                return;
            }
            // No collider or raycast is needed here: the mouse messages go straight to every
            // behaviour on the object. Unity sends them only to objects whose collider is under
            // the mouse.
            foreach (var m in new[] { "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton" })
                foreach (var mb in Receivers(go)) Messages.Call(mb, m);
        }
        public static void MouseEnter(GameObject go) { foreach (var mb in Receivers(go)) Messages.Call(mb, "OnMouseEnter"); }
        public static void MouseExit(GameObject go) { foreach (var mb in Receivers(go)) Messages.Call(mb, "OnMouseExit"); }
        /// <summary>Sends OnApplicationFocus(focus) to every active behaviour.</summary>
        public static void Focus(bool focus) { foreach (var mb in behaviours.ToArray()) if (!mb.destroyed && mb.go.Live) Messages.Call(mb, "OnApplicationFocus", focus, true); }

        // Input, as a player would give it; "down"/"up" flags hold for exactly the next frame.
        public static void PressKey(KeyCode key) => Input.Press(key);
        public static void ReleaseKey(KeyCode key) => Input.Release(key);
        public static void PressButton(string name) => Input.PressButton(name);
        public static void ReleaseButton(string name) => Input.ReleaseButton(name);
        public static void SetAxis(string name, float value) => Input.axes[name] = value;
        public static void Touch(Vector2 position, TouchPhase phase, int fingerId = -1) => Input.AddTouch(position, phase, fingerId);
        public static void ClearTouches() => Input.touchList.Clear();
        public static void SetMousePosition(Vector3 position) => Input.mousePos = position;
        public static void MouseButton(int button, bool down) { if (down) Input.Press(KeyCode.Mouse0 + button); else Input.Release(KeyCode.Mouse0 + button); }
        public static void SetAcceleration(Vector3 value) => Input.accel = value;
    }
}

namespace UnityEngine
{
    public static class Time
    {
        static float _timeScale = 1f;
        static double t, ut;
        public static float time => (float)t;
        static float dt;
        /// <summary>The frame's scaled step; inside FixedUpdate, fixedDeltaTime (as Unity does).</summary>
        public static float deltaTime => UnityHost.Engine.inFixed ? fixedDeltaTime : dt;
        public static float unscaledTime => (float)ut;
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Defaults to 1/60 s here, so at a time scale of 1 each frame runs exactly one
        /// FixedUpdate; Unity's default fixed step is 0.02 s.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = UnityHost.Engine.FrameTime;
        /// <summary>
        /// Always the same as time here. In Unity, fixedTime is the time the latest fixed step
        /// started, so during Update it can lag behind time.
        /// </summary>
        public static float fixedTime => time;
        /// <summary>
        /// No smoothing here: this is simply deltaTime. Unity averages the frame step over recent
        /// frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        /// <summary>
        /// Counts simulated unscaled time at 1/60 s per frame, not wall-clock time as in Unity. Two
        /// reads within one frame always give the same value.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get; private set; }
        public static float timeSinceLevelLoad => time - levelStart;
        internal static float levelStart;
        public static float timeScale { get => _timeScale; set => _timeScale = Math.Max(0f, value); }
        internal static void Reset() { t = ut = 0; dt = unscaledDeltaTime = levelStart = 0f; frameCount = 0; _timeScale = 1f; fixedDeltaTime = UnityHost.Engine.FrameTime; }
        internal static void BeginFrame()
        {
            frameCount++;
            // Every frame here lasts exactly 1/60 s of unscaled time. Unity measures the real time
            // that passed between frames.
            unscaledDeltaTime = UnityHost.Engine.FrameTime; ut += 1.0 / 60.0;
            dt = unscaledDeltaTime * _timeScale; t += _timeScale / 60.0;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6, JoystickButton7,
        JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15,
        JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19
    }

    /// <summary>Input as set through UnityHost.Engine: keys, buttons, axes, touches, mouse.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly HashSet<string> bHeld = new HashSet<string>(), bDown = new HashSet<string>(), bUp = new HashSet<string>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly List<Touch> touchList = new List<Touch>();
        internal static Vector3 mousePos, accel;

        internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); bHeld.Clear(); bDown.Clear(); bUp.Clear(); axes.Clear(); touchList.Clear(); mousePos = accel = Vector3.zero; }
        internal static void Press(KeyCode k) { if (held.Add(k)) down.Add(k); }
        internal static void Release(KeyCode k) { if (held.Remove(k)) up.Add(k); }
        internal static void PressButton(string b) { if (bHeld.Add(b)) bDown.Add(b); }
        internal static void ReleaseButton(string b) { if (bHeld.Remove(b)) bUp.Add(b); }
        internal static void AddTouch(Vector2 pos, TouchPhase phase, int finger)
        {
            if (phase == TouchPhase.Began)
            {
                int id = finger >= 0 ? finger : 0;
                while (finger < 0 && touchList.Any(t => t.fingerId == id)) id++;
                touchList.Add(new Touch { fingerId = id, position = pos, phase = phase, tapCount = 1, deltaTime = Time.unscaledDeltaTime });
                return;
            }
            int i = finger >= 0 ? touchList.FindIndex(t => t.fingerId == finger) : touchList.Count - 1;
            if (i < 0) return;
            var old = touchList[i];
            // tapCount is always 1 here. Unity counts quick successive taps with the same finger.
            touchList[i] = new Touch { fingerId = old.fingerId, position = pos, deltaPosition = pos - old.position, phase = phase, tapCount = 1, deltaTime = Time.unscaledDeltaTime };
        }
        internal static void EndFrame()
        {
            down.Clear(); up.Clear(); bDown.Clear(); bUp.Clear();
            touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touchList.Count; i++) { var t = touchList[i]; t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; touchList[i] = t; }
        }

        static KeyCode Parse(string name)
        {
            name = name.ToLowerInvariant();
            foreach (KeyCode k in Enum.GetValues(typeof(KeyCode))) if (KeyName(k) == name) return k;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
        static string KeyName(KeyCode k)
        {
            switch (k)
            {
                case KeyCode.UpArrow: return "up"; case KeyCode.DownArrow: return "down"; case KeyCode.LeftArrow: return "left"; case KeyCode.RightArrow: return "right";
                case KeyCode.Comma: return ","; case KeyCode.Period: return "."; case KeyCode.Minus: return "-"; case KeyCode.Slash: return "/";
                case KeyCode.LeftShift: return "left shift"; case KeyCode.RightShift: return "right shift"; case KeyCode.LeftControl: return "left ctrl";
                case KeyCode.RightControl: return "right ctrl"; case KeyCode.LeftAlt: return "left alt"; case KeyCode.RightAlt: return "right alt";
            }
            if (k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9) return (k - KeyCode.Alpha0).ToString();
            if (k >= KeyCode.Mouse0 && k <= KeyCode.Mouse6) return "mouse " + (k - KeyCode.Mouse0);
            if (k >= KeyCode.JoystickButton0) return "joystick button " + (k - KeyCode.JoystickButton0);
            return k.ToString().ToLowerInvariant();
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetKey(string name) => held.Contains(Parse(name));
        public static bool GetKeyDown(string name) => down.Contains(Parse(name));
        public static bool GetKeyUp(string name) => up.Contains(Parse(name));
        /// <summary>
        /// A button name that was never pressed reads false here. Unity throws an ArgumentException
        /// for a name not set up in the input settings.
        /// </summary>
        public static bool GetButton(string buttonName) => bHeld.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => bDown.Contains(buttonName);
        public static bool GetButtonUp(string buttonName) => bUp.Contains(buttonName);
        /// <summary>
        /// Returns exactly the value last set through SetAxis, with no smoothing or gravity, and 0
        /// for a name never set. Unity smooths keyboard axes and throws for an axis not set up in
        /// the input settings.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
        /// <summary>
        /// Any nonzero value becomes 1 or -1 here; for example, 0.3 gives 1. In Unity, a joystick's
        /// raw axis can be fractional.
        /// </summary>
        public static float GetAxisRaw(string axisName) { float v = GetAxis(axisName); return v > 0 ? 1f : v < 0 ? -1f : 0f; }
        public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => up.Contains(KeyCode.Mouse0 + button);
        public static Vector3 mousePosition => mousePos;
        public static Vector3 acceleration => accel;
        public static bool anyKey => held.Count > 0 || bHeld.Count > 0;
        public static bool anyKeyDown => down.Count > 0 || bDown.Count > 0;
        public static int touchCount => touchList.Count;
        public static Touch[] touches => touchList.ToArray();
        public static Touch GetTouch(int index) => touchList[index];
        /// <summary>
        /// Always true here, whatever the machine. Unity reports whether the device actually
        /// supports touch.
        /// </summary>
        public static bool touchSupported => true;
        /// <summary>
        /// Only stored: AddTouch never reads it, so turning it off here still lets several touches
        /// in at once.
        /// </summary>
        public static bool multiTouchEnabled { get; set; } = true;
    }

    public static class Debug
    {
        public static void Log(object message) => UnityHost.Engine.Write("[Log] " + Str(message));
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => UnityHost.Engine.Write("[Warning] " + Str(message));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => UnityHost.Engine.Write("[Error] " + Str(message));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => UnityHost.Engine.LogException(exception);
        public static void Break() { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static bool isDebugBuild => false;
        static string Str(object o) => o is Object u && !u ? "Null" : Convert.ToString(o, CultureInfo.InvariantCulture) ?? "Null";
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, tvOS = 31 }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek,
        Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian,
        SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hugarian = 18
    }

    public static class Application
    {
        public static string persistentDataPath => Environment.GetEnvironmentVariable("GAME_DATA_PATH") is string s && s.Length > 0 ? s
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "spear-game");
        /// <summary>
        /// The application's base directory here. In a Unity player this is the game's data folder.
        /// </summary>
        public static string dataPath => AppContext.BaseDirectory;
        public static string identifier => Environment.GetEnvironmentVariable("GAME_APP_IDENTIFIER") ?? "com.spear.game";
        /// <summary>
        /// Fixed here. Unity returns the version set in the player settings.
        /// </summary>
        public static string version => "1.0";
        /// <summary>
        /// Only stored: frames here always advance by 1/60 s, whatever this is set to.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static bool isMobilePlatform => false;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        /// <summary>The language of the device's locale (the one PreciseLocale reads: GAME_LOCALE, else this machine's).</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo c;
                try { c = CultureInfo.GetCultureInfo(PreciseLocale.GetLanguageID().Replace('_', '-')); }
                catch (CultureNotFoundException) { return SystemLanguage.Unknown; }
                if (c.TwoLetterISOLanguageName == "zh") return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                var n = (c.IsNeutralCulture ? c : c.Parent).EnglishName.Split(' ')[0];
                return Enum.TryParse(n, out SystemLanguage l) ? l : SystemLanguage.Unknown;
            }
        }
        /// <summary>
        /// Does not end the process here. It logs a line and sets QuitRequested, which makes Step
        /// run no further frames.
        /// </summary>
        public static void Quit() { UnityHost.Engine.QuitRequested = true; UnityHost.Engine.Write("Application.Quit"); }
        /// <summary>
        /// Only logs the URL here. Unity opens it in the system's browser.
        /// </summary>
        public static void OpenURL(string url) => UnityHost.Engine.Write("OpenURL " + url);
        public static void LoadLevel(string name) => SceneManager.LoadScene(name);
        public static void LoadLevel(int index) => SceneManager.LoadScene(index);
        public static int loadedLevel => SceneManager.GetActiveScene().buildIndex;
        public static string loadedLevelName => SceneManager.GetActiveScene().name;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public struct Scene
    {
        internal Scene(string name, int index) { this.name = name; buildIndex = index; }
        public string name { get; }
        public int buildIndex { get; }
        public bool isLoaded => name != null;
        public bool IsValid() => name != null;
        public static bool operator ==(Scene a, Scene b) => a.name == b.name;
        public static bool operator !=(Scene a, Scene b) => a.name != b.name;
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
    }
    public static class SceneManager
    {
        public static Scene GetActiveScene() => UnityHost.Engine.active;
        public static int sceneCountInBuildSettings => UnityHost.Engine.scenes.Count;
        /// <summary>Loads at the end of the frame, as Unity does.</summary>
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        /// <summary>
        /// The mode is ignored here, so Additive also replaces the current scene: DoLoad destroys
        /// the scene's root objects. In Unity, Additive loads alongside the open scenes.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => UnityHost.Engine.pendingScene = sceneName;
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex >= 0 && sceneBuildIndex < UnityHost.Engine.scenes.Count ? UnityHost.Engine.scenes[sceneBuildIndex].name : "#" + sceneBuildIndex);
        /// <summary>
        /// Nothing is moved here. A scene with no name marks the object's root as surviving scene
        /// loads, and any other scene clears that mark. Unity moves the object into the target
        /// scene.
        /// </summary>
        public static void MoveGameObjectToScene(GameObject go, Scene scene) { if (go) go.transform.root.gameObject.dontDestroy = scene.name == null; }
    }
}
