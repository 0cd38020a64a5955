// The game's start: registers the scenes, loads the first one and runs frames, driven by typed commands (stdin or a file).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityHost;

public static class Program
{
    const string Help = "commands: step N | sec S | key <KeyCode> | hold <KeyCode> | release <KeyCode> | click <path> | touch x y | drag x1 y1 x2 y2 seconds | axis name value | button name | load <scene> | scene | find <path> | tree [path] | quit";

    static int Main(string[] args)
    {
        // With the invariant culture, float.Parse reads "0.5" the same way on any machine, and the
        // positions printed by find use a dot whatever the system locale is.
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        Scenes.RegisterAll();
        // The arguments: a scene to start in (default "Menu") and/or a file of commands (default: standard input).
        string script = args.FirstOrDefault(System.IO.File.Exists);
        // Commands come from a file only when an argument names an existing file. Otherwise they
        // come from the console, and the loop below stops at the end of that input.
        var input = script != null ? new System.IO.StreamReader(script) : Console.In;
        // The start scene is the first argument that is not the command file, so the two arguments
        // may come in either order. With neither given, the game starts in "Menu".
        Start(args.FirstOrDefault(a => a != script) ?? "Menu");
        string line;
        // The loop also ends when the game itself asks to quit. The "quit" command instead returns
        // from Main at once.
        while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
        {
            var w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            // The rest is everything after the command word, with inner spaces kept, so paths and
            // scene names may contain spaces: "click Canvas/Play Button" gives "Canvas/Play
            // Button".
            string rest = line.Trim().Substring(w[0].Length).Trim();
            // A missing word (IndexOutOfRangeException), a bad number (FormatException) or an
            // unknown key name (ArgumentException from Enum.Parse) is reported as a bad command
            // and the loop goes on. Any other exception leaves Main.
            try
            {
                switch (w[0])
                {
                    case "quit": return 0;
                    // "step" alone runs one step; "step 30" runs thirty.
                    case "step": Engine.Step(w.Length > 1 ? int.Parse(w[1]) : 1); break;
                    case "sec": Engine.StepSeconds(float.Parse(w[1])); break;
                    // The press and the release each get their own step, so the game sees the key
                    // down on one frame and up on the next. "hold" and "release" split the two
                    // halves, so a key can stay down across later commands.
                    case "key": Engine.PressKey(Key(w[1])); Engine.Step(); Engine.ReleaseKey(Key(w[1])); Engine.Step(); break;
                    case "hold": Engine.PressKey(Key(w[1])); Engine.Step(); break;
                    case "release": Engine.ReleaseKey(Key(w[1])); Engine.Step(); break;
                    case "click":
                        var target = GameObject.Find(rest);
                        if (target == null) Console.WriteLine("not found: " + rest); else Engine.Click(target);
                        Engine.Step(); break;
                    case "touch":
                        var p = new Vector2(float.Parse(w[1]), float.Parse(w[2]));
                        Engine.Touch(p, TouchPhase.Began); Engine.Step(); Engine.Touch(p, TouchPhase.Ended); Engine.Step(); break;
                    case "drag":
                        var from = new Vector2(float.Parse(w[1]), float.Parse(w[2]));
                        var to = new Vector2(float.Parse(w[3]), float.Parse(w[4]));
                        // Drag time is turned into frames at 60 a second, with at least 2. For
                        // "drag 0 0 100 0 0.5" that is 30 frames: Began at the start point, 29
                        // Moved touches that reach the end point exactly on the last one, then
                        // Ended. That makes 31 steps in all.
                        int frames = Math.Max(2, (int)(float.Parse(w[5]) * 60));
                        Engine.Touch(from, TouchPhase.Began); Engine.Step();
                        for (int i = 1; i < frames; i++) { Engine.Touch(Vector2.Lerp(from, to, i / (float)(frames - 1)), TouchPhase.Moved); Engine.Step(); }
                        Engine.Touch(to, TouchPhase.Ended); Engine.Step(); break;
                    case "axis": Engine.SetAxis(w[1], float.Parse(w[2])); Engine.Step(); break;
                    case "button": Engine.PressButton(rest); Engine.Step(); Engine.ReleaseButton(rest); Engine.Step(); break;
                    case "load": ChangeScene(rest); break;
                    case "scene": Console.WriteLine("scene " + SceneManager.GetActiveScene().name); break;
                    case "find": Find(rest); break;
                    case "tree":
                        if (rest.Length == 0) foreach (var r in Engine.SceneRoots()) Tree(r.transform, 0);
                        else if (GameObject.Find(rest) is GameObject g) Tree(g.transform, 0);
                        else Console.WriteLine("not found: " + rest);
                        break;
                    default: Console.WriteLine(Help); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            { Console.WriteLine("bad command: " + line + " (" + e.Message + ")"); }
        }
        return 0;
    }

    /// <summary>The game starts in its first scene, the Menu (its managers, the saves, the licence check); another
    /// scene to start in is then reached from there as the player goes: a level through the Map.</summary>
    public static void Start(string scene)
    {
        // The Menu always loads first and gets one step. "Level_…" then goes Menu, Map, level;
        // "Map" goes Menu, Map; "Menu" stops here.
        Engine.LoadScene("Menu");
        Engine.Step();
        if (scene.StartsWith("Level_")) ChangeScene("Map");
        if (scene != "Menu") ChangeScene(scene);
    }

    /// <summary>Changes scene as the game does, through the scene's Loading overlay, and runs until the new scene has started.</summary>
    public static void ChangeScene(string scene)
    {
        // The scene change goes through the current scene's Loading object, so the scene being
        // left must have one.
        var loading = UnityEngine.Object.FindObjectOfType<Loading>();
        loading.LoadScene(scene);
        // Unity's == makes a destroyed object compare equal to null, so this waits until the old
        // overlay is gone, but for no more than 600 steps. One more step follows either way.
        for (int i = 0; i < 600 && loading != null; i++) Engine.Step();
        Engine.Step();
    }

    /// <summary>
    /// The match ignores case, so "space" and "Space" both give KeyCode.Space. An unknown name
    /// throws an ArgumentException, which the command loop reports.
    /// </summary>
    static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);

    /// <summary>The text shown by a Text, TextMesh or TextMeshPro component, if the object has one.</summary>
    static string TextOf(GameObject g)
    {
        foreach (var c in g.GetComponents<Component>())
        {
            var t = c.GetType();
            // A public instance property named "text" is tried first, then a public field. Only a
            // string value counts, and the first component in order that has one wins.
            var v = t.GetProperty("text", BindingFlags.Public | BindingFlags.Instance)?.GetValue(c) ?? t.GetField("text", BindingFlags.Public | BindingFlags.Instance)?.GetValue(c);
            if (v is string s) return s;
        }
        return null;
    }

    static void Find(string path)
    {
        var g = GameObject.Find(path);
        // GameObject.Find sees only active objects, so an inactive one reads as not found.
        if (g == null) { Console.WriteLine("not found (or inactive): " + path); return; }
        var text = TextOf(g);
        var spine = g.GetComponent<Spine.Unity.SkeletonAnimation>();
        Console.WriteLine(path + ": active at " + g.transform.position + (text != null ? " text \"" + text + "\"" : "")
            + (spine != null ? " animation \"" + spine.state + "\"" : ""));
    }

    static void Tree(Transform t, int depth)
    {
        // An inactive object is skipped together with its whole subtree. Children print two spaces
        // deeper than their parent.
        if (!t.gameObject.activeSelf) return;
        var text = TextOf(t.gameObject);
        Console.WriteLine(new string(' ', depth * 2) + t.name + (text != null ? " \"" + text + "\"" : ""));
        foreach (Transform k in t) Tree(k, depth + 1);
    }
}
