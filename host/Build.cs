// What the Unity editor does when it lays out a scene: named objects at paths, with their components,
// blank placeholder art and the TextAssets from src/Resources. The scene builders in Scenes*.cs use it.
using System;
using UnityEngine;
using UnityHost;

static class Build
{
    /// <summary>The object at "Root/child/child" under a new or given root, made where missing, with these components added.</summary>
    public static GameObject At(GameObject root, string path, params Type[] components)
    {
        Transform t = root.transform;
        if (!string.IsNullOrEmpty(path))
            foreach (var part in path.Split('/'))
            {
                var child = t.Find(part);
                if (child == null)
                {
                    var go = new GameObject(part);
                    go.transform.SetParent(t, false);
                    child = go.transform;
                }
                t = child;
            }
        foreach (var c in components)
            if (t.gameObject.GetComponent(c) == null) t.gameObject.AddComponent(c);
        return t.gameObject;
    }

    /// <summary>A root object of the scene.</summary>
    public static GameObject Root(string name, params Type[] components) => At(new GameObject(name), "", components);

    /// <summary>A prefab: kept out of the scene until Instantiate copies it.</summary>
    public static GameObject Prefab(string name, params Type[] components) => At(Engine.CreatePrefab(name), "", components);

    public static T Get<T>(GameObject root, string path = "") where T : Component
        => (T)At(root, path, typeof(T)).GetComponent(typeof(T));

    /// <summary>A text file of src/Resources, as the inspector would assign it.</summary>
    public static TextAsset Text(string resourcePath) => Resources.Load<TextAsset>(resourcePath);

    /// <summary>Sets the same components on several children of one parent.</summary>
    public static void All(GameObject root, string[] paths, params Type[] components)
    {
        foreach (var p in paths) At(root, p, components);
    }

    public static GameObject Inactive(GameObject go) { go.SetActive(false); return go; }
}
