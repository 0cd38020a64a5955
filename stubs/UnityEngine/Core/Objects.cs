// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, RectTransform, coroutine yields):
// registry with Unity null semantics, hierarchy, life cycle, messages, Instantiate by field copy. Driven by UnityHost.Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityHost;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        internal bool destroyed;
        string _name = "";
        public HideFlags hideFlags;

        public Object() { if (!(this is Component) && !(this is GameObject)) Engine.assets.Add(this); }
        public virtual string name { get => _name; set => _name = value; }
        public int GetInstanceID() => id;
        public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => id;
        static bool IsNull(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, true, null, null);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Clone(original, parent, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, true, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, true, position, rotation);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (obj) Engine.pendingDestroy.Add((obj, Time.time + Math.Max(0f, t))); }
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        /// <summary>
        /// The allowDestroyingAssets flag is ignored, so both overloads go to Engine.DestroyNow the
        /// same way. Unity refuses to destroy an asset unless this flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Engine.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (!go) return;
            if (go.tr.parentT != null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            else go.dontDestroy = true;
        }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Engine.FindObjects(type, false).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindObjects(typeof(T), false).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) => Engine.TypedArray(type, Engine.FindObjects(type, false));
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool activeSelfField = true, dontDestroy, isPrefab;
        string _tag = "Untagged";
        /// <summary>
        /// This is a plain field in this stub, so any int is kept. Unity only accepts layers 0 to
        /// 31 and logs an error for other values.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, typeof(Transform), false) { }
        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform), false)
        { foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t); }
        internal GameObject(string name, Type transformType, bool prefab)
        {
            this.name = name; isPrefab = prefab;
            tr = (Transform)Activator.CreateInstance(transformType, true);
            tr.go = this; components.Add(tr);
            Engine.objects.Add(this);
        }

        public GameObject gameObject => this;
        public Transform transform => tr;
        /// <summary>
        /// Any string is accepted in this stub, and null becomes "Untagged". Unity only takes tags
        /// defined in the project and reports an error for an undefined tag.
        /// </summary>
        public string tag { get => _tag; set => _tag = value ?? "Untagged"; }
        /// <summary>
        /// This is a plain string comparison, so an undefined tag simply gives false. Unity also
        /// logs an error when the tag is not defined.
        /// </summary>
        public bool CompareTag(string t) => _tag == t;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => activeSelfField && (tr.parentT == null || tr.parentT.go.activeInHierarchy);
        internal bool InPrefab => tr.root.go.isPrefab;
        internal bool Live => !destroyed && activeInHierarchy && !InPrefab;
        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            activeSelfField = value;
            Engine.Refresh(this);
        }
        [Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(tr is RectTransform)) tr.ReplaceWith(new RectTransform());
                return tr;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this; components.Add(c);
            if (c is MonoBehaviour mb) Engine.AddBehaviour(mb);
            c.OnAdded();
            if (c is MonoBehaviour) Engine.Refresh(c);
            return c;
        }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type || c.GetType().FullName == type);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(type.IsInstanceOfType).ToArray();
        internal IEnumerable<GameObject> Walk(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var k in tr.children.ToArray()) foreach (var g in k.go.Walk(includeInactive)) yield return g;
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => Walk(includeInactive).SelectMany(g => g.components.OfType<T>()).FirstOrDefault();
        public Component GetComponentInChildren(Type type) => Walk(false).SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Walk(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Walk(includeInactive).SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();
        public T GetComponentInParent<T>() { for (var t = tr; t != null; t = t.parentT) if (t.go.activeInHierarchy) { var c = t.go.GetComponent<T>(); if (c != null) return c; } return default; }
        public Component GetComponentInParent(Type type) { for (var t = tr; t != null; t = t.parentT) if (t.go.activeInHierarchy) { var c = t.go.GetComponent(type); if (c != null) return c; } return null; }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { var l = new List<T>(); for (var t = tr; t != null; t = t.parentT) if (includeInactive || t.go.activeInHierarchy) l.AddRange(t.go.GetComponents<T>()); return l.ToArray(); }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Messages.Send(new[] { this }, methodName, value, options);
        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => Messages.Send(Walk(false).ToList(), methodName, parameter, options);
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        { var l = new List<GameObject>(); for (var t = tr; t != null; t = t.parentT) l.Add(t.go); Messages.Send(l, methodName, value, options); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) => SendMessageUpwards(methodName, null, options);

        static IEnumerable<GameObject> SceneActive => Engine.objects.ToArray().Where(g => g.Live);
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.IndexOf('/') < 0) return SceneActive.FirstOrDefault(g => g.name == name);
            bool rooted = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            string rest = string.Join("/", parts.Skip(1));
            foreach (var g in SceneActive)
            {
                if (g.name != parts[0] || (rooted && g.tr.parentT != null)) continue;
                var t = parts.Length == 1 ? g.tr : g.tr.Find(rest);
                if (t != null && t.go.Live) return t.go;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) => SceneActive.FirstOrDefault(g => g._tag == tag);
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => SceneActive.Where(g => g._tag == tag).ToArray();
    }

    public class Component : Object
    {
        internal GameObject go;
        internal virtual void OnAdded() { }
        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string tag) => go.CompareTag(tag);
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public Component GetComponent(string type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public Component[] GetComponents(Type type) => go.GetComponents(type);
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type) => go.GetComponentInChildren(type);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => go.GetComponentsInChildren(type, includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public Component GetComponentInParent(Type type) => go.GetComponentInParent(type);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => go.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);
        public void BroadcastMessage(string methodName) => go.BroadcastMessage(methodName);
        public void BroadcastMessage(string methodName, object parameter) => go.BroadcastMessage(methodName, parameter);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => go.BroadcastMessage(methodName, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => go.BroadcastMessage(methodName, parameter, options);
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessageUpwards(methodName, value, options);
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;
        public bool enabled
        {
            get => enabledField;
            set { if (enabledField == value) return; enabledField = value; OnEnabledChanged(); }
        }
        internal virtual void OnEnabledChanged() { }
        public bool isActiveAndEnabled => enabledField && go != null && go.Live;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnabled;
        internal override void OnEnabledChanged() => Engine.Refresh(this);
        public bool useGUILayout { get; set; } = true;

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.Find(GetType(), methodName, value != null ? 1 : 0);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var it = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
            return Coroutine.Start(this, it, methodName);
        }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in Engine.coroutines.ToArray()) if (c.owner == this && c.root == routine) c.Stop(); }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.Stop(); }
        public void StopCoroutine(string methodName) { foreach (var c in Engine.coroutines.ToArray()) if (c.owner == this && c.methodName == methodName) c.Stop(); }
        public void StopAllCoroutines() { foreach (var c in Engine.coroutines.ToArray()) if (c.owner == this) c.Stop(); }

        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.time + time, frame = Time.frameCount, rate = -1f });
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.time + time, frame = Time.frameCount, rate = repeatRate });
        public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        public bool IsInvoking() => Engine.invokes.Any(i => i.owner == this);
        public bool IsInvoking(string methodName) => Engine.invokes.Any(i => i.owner == this && i.method == methodName);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;
        protected Transform() { }

        internal void ReplaceWith(Transform n)
        {
            n.go = go; n.lp = lp; n.lr = lr; n.ls = ls; n.parentT = parentT; n.children.AddRange(children);
            foreach (var k in children) k.parentT = n;
            if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = n;
            go.components[go.components.IndexOf(this)] = n; go.tr = n;
            children.Clear(); parentT = null; destroyed = true;
        }

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this || (p != null && p.IsChildOf(this))) return;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var s = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(ws.x, s.x), Div(ws.y, s.y), Div(ws.z, s.z));
            }
            Engine.Refresh(go);
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;
        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentT) if (t == p) return true; return false; }
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (var part in name.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t.children.FirstOrDefault(c => c.go.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string name) => Find(name);
        public int GetSiblingIndex() => parentT == null ? 0 : parentT.children.IndexOf(this);
        public void SetSiblingIndex(int i) { if (parentT == null) return; var l = parentT.children; l.Remove(this); l.Insert(Math.Max(0, Math.Min(i, l.Count)), this); }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void DetachChildren() { foreach (var c in children.ToArray()) c.SetParent(null); }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => parentT == null ? lp : parentT.TransformPoint(lp);
            set => lp = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentT == null ? lr : parentT.rotation * lr;
            set => lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);
        public Vector3 right { get => rotation * Vector3.right; set => rotation = FromTo(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = FromTo(Vector3.up, value); }
        /// <summary>
        /// This is read-only in this stub. In Unity, assigning forward turns the transform to look
        /// along the given vector.
        /// </summary>
        public Vector3 forward => rotation * Vector3.forward;
        static Quaternion FromTo(Vector3 a, Vector3 b)
        {
            var ax = Vector3.Cross(a, b); float ang = Vector3.Angle(a, b);
            return ax.sqrMagnitude < 1e-12f ? (ang > 90f ? Quaternion.AngleAxis(180f, Vector3.forward) : Quaternion.identity) : Quaternion.AngleAxis(ang, ax);
        }
        /// <summary>
        /// The point is scaled by lossyScale, rotated by the world rotation and offset by the
        /// position. Unity multiplies the full TRS matrices of the parent chain instead, so results
        /// differ where a rotated parent has non-uniform scale, because the shear is lost here.
        /// InverseTransformPoint has the same limit.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(rotation) * (p - position); var s = lossyScale;
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public void Translate(Vector3 t) => Translate(t, Space.Self);
        public void Translate(Vector3 t, Space relativeTo) => position += relativeTo == Space.World ? t : TransformDirection(t);
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
        public void Translate(Vector3 t, Transform relativeTo) => position += relativeTo ? relativeTo.TransformDirection(t) : t;
        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) lr = lr * q; else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
        public void Rotate(Vector3 axis, float angle, Space relativeTo) { if (relativeTo == Space.Self) axis = TransformDirection(axis); rotation = Quaternion.AngleAxis(angle, axis) * rotation; }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        { var q = Quaternion.AngleAxis(angle, axis); position = point + q * (position - point); rotation = q * rotation; }
    }

    public class RectTransform : Transform
    {
        internal Vector2 _anchoredPosition, _sizeDelta = new Vector2(100, 100), _pivot = new Vector2(0.5f, 0.5f), _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f);
        public RectTransform() { }
        /// <summary>
        /// The value is copied straight into localPosition x and y. In Unity, localPosition also
        /// depends on the anchors, the pivot and the parent rect, so the two match only in special
        /// layouts.
        /// </summary>
        public Vector2 anchoredPosition { get => _anchoredPosition; set { _anchoredPosition = value; lp = new Vector3(value.x, value.y, lp.z); } }
        public Vector3 anchoredPosition3D { get => new Vector3(_anchoredPosition.x, _anchoredPosition.y, lp.z); set { anchoredPosition = value; lp.z = value.z; } }
        public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }
        public Vector2 pivot { get => _pivot; set => _pivot = value; }
        public Vector2 anchorMin { get => _anchorMin; set => _anchorMin = value; }
        public Vector2 anchorMax { get => _anchorMax; set => _anchorMax = value; }
        /// <summary>
        /// The size here is sizeDelta alone. In Unity it is sizeDelta plus the parent rect size
        /// times (anchorMax − anchorMin), so stretched anchors give a different rect in this stub.
        /// For example, with sizeDelta (100, 100) and pivot (0.5, 0.5), this stub gives a rect from
        /// (-50, -50) with size 100 × 100, whatever the anchors are.
        /// </summary>
        public Rect rect => new Rect(-_pivot.x * _sizeDelta.x, -_pivot.y * _sizeDelta.y, _sizeDelta.x, _sizeDelta.y);
        public Vector2 offsetMin
        {
            get => _anchoredPosition - Vector2.Scale(_sizeDelta, _pivot);
            set { var d = value - offsetMin; _sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - _pivot); }
        }
        public Vector2 offsetMax
        {
            get => _anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot);
            set { var d = value - offsetMax; _sizeDelta += d; anchoredPosition += Vector2.Scale(d, _pivot); }
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    /// <summary>
    /// In Unity this class derives from CustomYieldInstruction and exposes waitTime. Here it is a
    /// plain YieldInstruction that Coroutine.Resume handles as a special case, so code that treats
    /// it as an IEnumerator will not compile against this stub.
    /// </summary>
    public class WaitForSecondsRealtime : YieldInstruction { internal float seconds; public WaitForSecondsRealtime(float time) { seconds = time; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    /// <summary>A running coroutine: a stack of nested enumerators owned by a MonoBehaviour.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        // what it waits for: 0 next frame, 1 scaled time, 2 real time, 3 end of frame, 4 fixed step, 5 another coroutine
        internal int kind; internal float until; internal int frame, fixedStep; internal Coroutine waitFor;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner.gameObject.Live)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, root = routine, methodName = name };
            c.stack.Push(routine);
            Engine.coroutines.Add(c);
            c.Resume();
            return c;
        }
        internal void Stop()
        {
            if (done) return;
            done = true; Engine.coroutines.Remove(this);
            foreach (var w in waiters.ToArray()) if (!w.done) w.Resume();
        }
        internal void Resume()
        {
            while (!done)
            {
                if (!owner || !owner.gameObject.Live) { Stop(); return; }
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Engine.LogException(e); Stop(); return; }
                if (done) return;
                if (!more) { stack.Pop(); if (stack.Count == 0) { Stop(); return; } continue; }
                var y = top.Current;
                frame = Time.frameCount;
                switch (y)
                {
                    case WaitForSeconds w: kind = 1; until = Time.time + w.seconds; return;
                    case WaitForSecondsRealtime w: kind = 2; until = Time.unscaledTime + w.seconds; return;
                    case WaitForEndOfFrame _: kind = 3; return;
                    case WaitForFixedUpdate _: kind = 4; fixedStep = Engine.fixedStep + (Engine.inFixed ? 0 : 1); return;
                    case Coroutine c: if (c.done) continue; kind = 5; waitFor = c; c.waiters.Add(this); return;
                    case IEnumerator e: stack.Push(e); continue;
                    default: kind = 0; return;
                }
            }
        }
    }

    /// <summary>Instantiate: copies a GameObject hierarchy and its components field by field, remapping references inside the copy.</summary>
    static class Cloner
    {
        static readonly object Skip = new object();
        static readonly Assembly stubs = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, original is ScriptableObject, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            bool wasSuspended = Engine.suspended; Engine.suspended = true;
            var pairs = new List<(Component, Component)>();
            GameObject root;
            try
            {
                root = CloneGo(srcGo, map, pairs);
                foreach (var (s, d) in pairs) CopyFields(s, d, s is MonoBehaviour, map);
                root.name = srcGo.name + "(Clone)";
                if (pos.HasValue) { root.tr.SetParent(parent, false); root.tr.position = pos.Value; root.tr.rotation = rot.Value; }
                else if (parent != null)
                {
                    root.tr.SetParent(parent, false);
                    if (worldStays) { root.tr.position = srcGo.tr.position; root.tr.rotation = srcGo.tr.rotation; }
                }
                else { root.tr.lp = srcGo.tr.position; root.tr.lr = srcGo.tr.rotation; }
            }
            finally { Engine.suspended = wasSuspended; }
            Engine.Refresh(root);
            return (Object)map[original];
        }

        static GameObject CloneGo(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name, src.tr.GetType(), false) { layer = src.layer, tag = src.tag, activeSelfField = src.activeSelfField, hideFlags = src.hideFlags };
            map[src] = g; map[src.tr] = g.tr;
            g.tr.lp = src.tr.lp; g.tr.lr = src.tr.lr; g.tr.ls = src.tr.ls;
            if (src.tr is RectTransform) pairs.Add((src.tr, g.tr));
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g; g.components.Add(n); map[c] = n; pairs.Add((c, n));
                if (c is Behaviour b) ((Behaviour)n).enabledField = b.enabledField;
                if (n is MonoBehaviour mb) Engine.AddBehaviour(mb);
            }
            foreach (var k in src.tr.children)
            {
                var kc = CloneGo(k.go, map, pairs);
                kc.tr.parentT = g.tr; g.tr.children.Add(kc.tr);
            }
            return g;
        }

        static bool IsBase(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject);

        static void CopyFields(object src, object dst, bool serializedRules, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(object) && !IsBase(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (serializedRules ? !SerialRules.IsSerialized(f) : f.IsNotSerialized) continue;
                    var v = Copy(f.GetValue(src), serializedRules, map);
                    if (v != Skip) f.SetValue(dst, v);
                }
        }

        static object Copy(object v, bool serializedRules, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (v is Delegate d)
            {
                if (serializedRules) return Skip;
                Delegate r = null;
                foreach (var x in d.GetInvocationList())
                    r = Delegate.Combine(r, x.Target != null && map.TryGetValue(x.Target, out var nt) ? Delegate.CreateDelegate(d.GetType(), nt, x.Method) : x);
                return r;
            }
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length); map[v] = na;
                for (int i = 0; i < a.Length; i++) { var e = Copy(a.GetValue(i), serializedRules, map); na.SetValue(e == Skip ? null : e, i); }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t); map[v] = nl;
                foreach (var e in (IList)v) { var c = Copy(e, serializedRules, map); nl.Add(c == Skip ? null : c); }
                return nl;
            }
            if (serializedRules && !SerialRules.IsSerializableType(t)) return Skip;
            if (v is IDictionary dict && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var nd = (IDictionary)Activator.CreateInstance(t); map[v] = nd;
                foreach (DictionaryEntry e in dict) nd[Copy(e.Key, false, map)] = Copy(e.Value, false, map);
                return nd;
            }
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return v;
            bool rules = serializedRules && t.Assembly != stubs;
            var n = rules && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            map[v] = n;
            CopyFields(v, n, rules, map);
            return n;
        }
    }

    /// <summary>SendMessage and the engine's magic methods, found by reflection (private and inherited, the most derived first).</summary>
    static class Messages
    {
        static readonly Dictionary<(Type, string, int, Type), MethodInfo> cache = new Dictionary<(Type, string, int, Type), MethodInfo>();

        /// <summary>Method named <paramref name="name"/> with 0 or 1 parameter, preferring <paramref name="argc"/> parameters (of a type that takes <paramref name="argType"/>).</summary>
        internal static MethodInfo Find(Type type, string name, int argc, Type argType = null)
        {
            var key = (type, name, argc, argType);
            if (cache.TryGetValue(key, out var m)) return m;
            MethodInfo best = null; int bestScore = -1;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object) && bestScore < 2; t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    var ps = mi.GetParameters();
                    if (ps.Length > 1) continue;
                    int score = ps.Length != argc ? 0 : argc == 0 || argType == null || ps[0].ParameterType.IsAssignableFrom(argType) ? 2 : 1;
                    if (score > bestScore) { best = mi; bestScore = score; }
                }
            return cache[key] = best;
        }

        internal static bool Call(MonoBehaviour mb, string name, object arg = null, bool hasArg = false)
        {
            var m = Find(mb.GetType(), name, hasArg ? 1 : 0, arg?.GetType());
            if (m == null) return false;
            object ret = Engine.Invoke(mb, m, arg);
            if (ret is IEnumerator it && mb.gameObject.Live) Coroutine.Start(mb, it, null);
            return true;
        }

        internal static void Send(IList<GameObject> targets, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var g in targets)
            {
                if (!g.activeInHierarchy || g.destroyed) continue;
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                    if (!mb.destroyed && Call(mb, name, value, value != null)) received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver && targets.Count > 0)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }
    }
}
