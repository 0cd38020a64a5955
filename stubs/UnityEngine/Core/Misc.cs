// Stand-in for Unity's small engine services (PlayerPrefs, Resources, ScriptableObject, TextAsset, JsonUtility, attributes and enums):
// PlayerPrefs in a file under persistentDataPath, Resources from a folder, JSON through System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using UnityHost;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum Space { World, Self }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    public sealed class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    public sealed class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute() { height = 8; } public SpaceAttribute(float height) { this.height = height; } }
    /// <summary>
    /// Both numbers are dropped in this stub, while Unity keeps them in the minLines and maxLines
    /// fields; the constructor without arguments sets both to 3 there.
    /// </summary>
    public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    /// <summary>
    /// The line count is dropped in this stub, while Unity keeps it in the lines field; the
    /// constructor without arguments gives 3 there.
    /// </summary>
    public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    /// <summary>
    /// The menu name and order are dropped in this stub, while Unity exposes them as componentMenu
    /// and componentOrder.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    /// <summary>
    /// The item name is dropped in this stub, while Unity keeps it in menuItem and also offers
    /// constructors with a validate flag and a priority.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
        public static ScriptableObject CreateInstance(string className) => SerialRules.FindType(className) is Type t ? CreateInstance(t) : null;
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes, string name) { data = bytes; this.name = name; }
        public string text { get { var s = Encoding.UTF8.GetString(data); return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s; } }
        public byte[] bytes => data;
        public override string ToString() => text;
    }

    /// <summary>Key/value store kept in a JSON file in Application.persistentDataPath (written on every change).</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> prefs;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        internal static void ResetCache() => prefs = null;
        static Dictionary<string, JsonElement> P
        {
            get
            {
                if (prefs == null)
                    prefs = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
                return prefs;
            }
        }
        static void Set(string key, object value) { P[key] = JsonSerializer.SerializeToElement(value); Save(); }
        public static void SetInt(string key, int value) => Set(key, new Dictionary<string, int> { ["i"] = value });
        public static void SetFloat(string key, float value) => Set(key, new Dictionary<string, float> { ["f"] = value });
        public static void SetString(string key, string value) => Set(key, new Dictionary<string, string> { ["s"] = value ?? "" });
        static bool TryGet(string key, string kind, out JsonElement v) { v = default; return P.TryGetValue(key, out var e) && e.TryGetProperty(kind, out v); }
        public static int GetInt(string key, int defaultValue = 0) => TryGet(key, "i", out var v) ? v.GetInt32() : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => TryGet(key, "f", out var v) ? v.GetSingle() : defaultValue;
        public static string GetString(string key, string defaultValue = "") => TryGet(key, "s", out var v) ? v.GetString() : defaultValue;
        public static bool HasKey(string key) => P.ContainsKey(key);
        public static void DeleteKey(string key) { if (P.Remove(key)) Save(); }
        public static void DeleteAll() { P.Clear(); Save(); }
        public static void Save()
        {
            if (prefs == null) return;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
        }
    }

    /// <summary>Loads from the Resources folder: text files become TextAssets, .asset JSON files become ScriptableObjects; one instance per path.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] textExt = { ".txt", ".xml", ".json", ".csv", ".bytes" };
        internal static void ResetCache() => cache.Clear();
        static string Root => Environment.GetEnvironmentVariable("GAME_RESOURCES_PATH") is string s && s.Length > 0 ? s : Path.Combine(AppContext.BaseDirectory, "Resources");
        /// <summary>
        /// Only files with one of the text extensions or with .asset are looked up, and a .asset
        /// file must be JSON with a "$type" property. A prefab, texture, audio clip or other asset
        /// path therefore gives null in this stub, where Unity would return that asset.
        /// </summary>
        public static Object Load(string path)
        {
            if (cache.TryGetValue(path, out var o) && o) return o;
            string b = Path.Combine(Root, path);
            o = null;
            foreach (var ext in textExt)
                if (File.Exists(b + ext)) { o = new TextAsset(File.ReadAllBytes(b + ext), Path.GetFileName(path)); break; }
            if (o == null && File.Exists(b + ".asset"))
            {
                using var doc = JsonDocument.Parse(File.ReadAllText(b + ".asset"));
                var type = SerialRules.FindType(doc.RootElement.GetProperty("$type").GetString());
                if (type != null)
                {
                    o = (Object)Activator.CreateInstance(type, true);
                    SerialRules.Fill(o, type, doc.RootElement);
                    o.name = Path.GetFileName(path);
                }
            }
            if (o != null) cache[path] = o;
            return o;
        }
        public static T Load<T>(string path) where T : Object => Load(path) as T;
        /// <summary>
        /// The type only filters the one object that Load(path) found. If text and .asset files
        /// share a path, the text file wins, and a request for the other type gives null; Unity
        /// would pick the asset of the requested type.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance) => Load(path) is Object o && systemTypeInstance.IsInstanceOfType(o) ? o : null;
        public static Object[] FindObjectsOfTypeAll(Type type) => Engine.TypedArray(type, Engine.FindObjects(type, true));
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.FindObjects(typeof(T), true).Cast<T>().ToArray();
        /// <summary>
        /// This has an empty body and returns void in this stub, while Unity frees assets that
        /// nothing references and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
        /// <summary>
        /// This has an empty body in this stub, so the asset stays loaded and cached; Unity unloads
        /// it from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            SerialRules.Write(sb, obj, prettyPrint, 0);
            return sb.ToString();
        }
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            var o = SerialRules.New(type);
            using var doc = JsonDocument.Parse(json);
            SerialRules.Fill(o, type, doc.RootElement);
            return o;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            using var doc = JsonDocument.Parse(json);
            SerialRules.Fill(objectToOverwrite, objectToOverwrite.GetType(), doc.RootElement);
        }
    }

    /// <summary>Unity's serialization rules: public or [SerializeField] instance fields of serializable types.</summary>
    static class SerialRules
    {
        /// <summary>A new object as Unity's serializer makes it: through its parameterless constructor, else with no constructor run.</summary>
        internal static object New(Type t) => t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        internal static Type FindType(string name) =>
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
            ?? AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                .FirstOrDefault(t => t.Name == name);

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializableType(f.FieldType);

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            if (t.IsGenericTypeDefinition || t.IsAbstract || t.IsInterface) return false;
            return t.IsValueType && t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject) && t != typeof(MonoBehaviour); t = t.BaseType) chain.Insert(0, t);
            return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)).Where(IsSerialized);
        }

        internal static void Fill(object target, Type type, JsonElement e)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            foreach (var f in Fields(type))
                if (e.TryGetProperty(f.Name, out var v)) f.SetValue(target, Read(v, f.FieldType, f.GetValue(target)));
        }

        static object Read(JsonElement v, Type t, object existing)
        {
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Null ? null : v.GetRawText();
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt64());
            if (t.IsPrimitive) return v.ValueKind == JsonValueKind.Number ? Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture) : existing;
            if (typeof(Object).IsAssignableFrom(t)) return existing;
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = v.ValueKind == JsonValueKind.Array ? v.EnumerateArray().Select(x => Read(x, et, null)).ToList() : new List<object>();
                if (t.IsArray) { var a = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
                var l = (IList)Activator.CreateInstance(t); foreach (var i in items) l.Add(i); return l;
            }
            if (v.ValueKind != JsonValueKind.Object) return existing;
            var o = existing ?? New(t);
            Fill(o, t, v);
            return o;
        }

        static void Quote(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (var ch in s)
                switch (ch)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default: if (ch < ' ') sb.Append("\\u").Append(((int)ch).ToString("x4")); else sb.Append(ch); break;
                }
            sb.Append('"');
        }

        internal static void Write(StringBuilder sb, object o, bool pretty, int depth)
        {
            switch (o)
            {
                case null: sb.Append("null"); return;
                case string s: Quote(sb, s); return;
                case bool b: sb.Append(b ? "true" : "false"); return;
                case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); return;
                case double d: sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); return;
                case Enum en: sb.Append(Convert.ToInt64(en)); return;
                case Object u: sb.Append("{\"instanceID\":").Append(u ? u.GetInstanceID() : 0).Append('}'); return;
                case IList list:
                    sb.Append('[');
                    for (int i = 0; i < list.Count; i++) { if (i > 0) sb.Append(','); Write(sb, list[i], pretty, depth + 1); }
                    sb.Append(']'); return;
            }
            if (o.GetType().IsPrimitive) { sb.Append(Convert.ToString(o, CultureInfo.InvariantCulture)); return; }
            sb.Append('{');
            bool first = true;
            foreach (var f in Fields(o.GetType()))
            {
                if (!first) sb.Append(',');
                first = false;
                if (pretty) sb.Append('\n').Append(' ', 4 * (depth + 1));
                sb.Append('"').Append(f.Name).Append("\":");
                if (pretty) sb.Append(' ');
                var val = f.GetValue(o);
                if (val == null && !typeof(Object).IsAssignableFrom(f.FieldType))
                    val = f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : f.FieldType == typeof(string) ? "" : SerialRules.New(f.FieldType);
                Write(sb, val, pretty, depth + 1);
            }
            if (pretty && !first) sb.Append('\n').Append(' ', 4 * depth);
            sb.Append('}');
        }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public string oldName { get; }
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
    }
}
