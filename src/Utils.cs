using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using InControl;
using SimpleJSON;
using Spine.Unity;
using TMPro;

/// <summary>
/// Shared helpers of the game: sounds (FMOD events "event:/SFX/&lt;name&gt;" and "event:/VO/&lt;name&gt;"),
/// level ids from the scene name ("Level_3.1" is level "3.1", episode "3"), the level's main
/// objects, objective texts, menu input, and small maths and object effects.
/// </summary>
public static class Utils
{
    // ---------------------------------------------------------------- Sound

    /// <summary>Looping sounds started by name and not yet stopped.</summary>
    public static Dictionary<string, FMOD.Studio.EventInstance> soundLoops = new Dictionary<string, FMOD.Studio.EventInstance>();
    /// <summary>Voice lines started by name that can be cut off.</summary>
    static Dictionary<string, FMOD.Studio.EventInstance> voiceLines = new Dictionary<string, FMOD.Studio.EventInstance>();

    static string SfxPath(string name) { return "event:/SFX/" + name; }
    static string VoPath(string name) { return "event:/VO/" + name; }

    public static void FSound(string name)
    {
        FMODUnity.RuntimeManager.PlayOneShot(SfxPath(name));
    }

    /// <summary>Starts the named loop; a loop of that name already running is replaced.</summary>
    public static void FSoundLoopStart(string name)
    {
        StartInstance(soundLoops, name, SfxPath(name));
    }

    public static void FSoundLoopStop(string name)
    {
        StopInstance(soundLoops, name, FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    public static void FVO(string name)
    {
        FMODUnity.RuntimeManager.PlayOneShot(VoPath(name));
    }

    /// <summary>Starts a voice line that FVOStop can cut off.</summary>
    public static void FVOStart(string name)
    {
        StartInstance(voiceLines, name, VoPath(name));
    }

    public static void FVOStop(string name)
    {
        StopInstance(voiceLines, name, FMOD.Studio.STOP_MODE.IMMEDIATE);
    }

    static void StartInstance(Dictionary<string, FMOD.Studio.EventInstance> running, string name, string path)
    {
        StopInstance(running, name, FMOD.Studio.STOP_MODE.IMMEDIATE);
        FMOD.Studio.EventInstance instance = FMODUnity.RuntimeManager.CreateInstance(path);
        instance.start();
        running[name] = instance;
    }

    static void StopInstance(Dictionary<string, FMOD.Studio.EventInstance> running, string name, FMOD.Studio.STOP_MODE mode)
    {
        FMOD.Studio.EventInstance instance;
        if (running.TryGetValue(name, out instance))
        {
            instance.stop(mode);
            instance.release();
            running.Remove(name);
        }
    }

    /// <summary>Beats of the music playing now (counted by the MusicManager); 0 without music.</summary>
    public static int beatCount()
    {
        MusicManager music = MusicManager.Instance;
        return music == null ? 0 : music.beatCount;
    }

    // ---------------------------------------------------------------- Levels

    /// <summary>Every level id in play order.</summary>
    public static readonly List<string> levels = new List<string>
    {
        "1.1", "1.2", "2.1", "2.2", "3.1", "3.2", "4.1", "4.2", "5.1", "5.2", "6.1", "6.2", "6.3"
    };

    static readonly List<string> bossLevels = new List<string> { "1.2", "2.2", "3.2", "4.2", "5.2", "6.3" };

    /// <summary>Skin (and particle set) of each episode's world.</summary>
    static readonly Dictionary<string, string> episodeSkins = new Dictionary<string, string>
    {
        { "1", "VikingMountains" },
        { "2", "IceSea" },
        { "3", "Sand" },
        { "4", "VolcanoLand" },
        { "5", "NeonCity" },
        { "6", "LichtPlanet" }
    };

    /// <summary>The level id of the active scene ("Level_1.2" gives "1.2"); other scenes give their own name.</summary>
    public static string CurrentLevel()
    {
        string sceneName = SceneManager.GetActiveScene().name;
        return sceneName.StartsWith("Level_") ? sceneName.Substring("Level_".Length) : sceneName;
    }

    /// <summary>Level and stage, e.g. "3.1_2".</summary>
    public static string CurrentLevelStage()
    {
        return CurrentLevel() + "_" + GM.Instance.getStageId();
    }

    /// <summary>The episode (world) of the level: its first character, "1".."6".</summary>
    public static string CurrentEpisode()
    {
        return CurrentLevel().Substring(0, 1);
    }

    /// <summary>The level after the given one; empty after the last level.</summary>
    public static string NextLevel(string level)
    {
        int index = levels.IndexOf(level);
        return index + 1 < levels.Count ? levels[index + 1] : string.Empty;
    }

    public static bool IsBossLevel()
    {
        return bossLevels.Contains(CurrentLevel());
    }

    public static string SkinName(string episode)
    {
        string skin;
        return episodeSkins.TryGetValue(episode, out skin) ? skin : "default";
    }

    /// <summary>
    /// Whether a saved stage may be resumed: it belongs to the level being played, in the same
    /// progression (plus or not), and lies past the first stage.
    /// </summary>
    public static bool LoadStageDataCondition(string levelName, int stage, bool plus)
    {
        return levelName == CurrentLevel() && plus == PM.Instance.isPlus() && stage > 1;
    }

    // ---------------------------------------------------------------- Main objects of the level

    public static GameObject Player()
    {
        GameObject player = GM.Instance.getMainObject("Player");
        if (player == null)
        {
            player = UnityEngine.Object.FindObjectOfType<Player>().gameObject;
            GM.Instance.setMainObject("Player", player);
        }
        return player;
    }

    public static GameObject Speer()
    {
        GameObject speer = GM.Instance.getMainObject("Speer");
        if (speer == null)
        {
            speer = UnityEngine.Object.FindObjectOfType<Speer>().gameObject;
            GM.Instance.setMainObject("Speer", speer);
        }
        return speer;
    }

    public static GameObject Background() { return GM.Instance.getMainObject("Background"); }
    public static GameObject StartPointsAtStage() { return GM.Instance.getMainObject("StartPointsAtStage"); }
    public static GameObject EndMenu() { return GM.Instance.getMainObject("EndMenu"); }

    // ---------------------------------------------------------------- Objectives and texts

    /// <summary>
    /// Key of objective n (2 silver, 3 gold) inside a level's entry of the objectives JSON, for the
    /// mode and progression: "2_normal", "3_normalPlus", "2_ragequit", "3_ragequitPlus"...
    /// </summary>
    public static string GetObjectiveType(string n, bool hardcore, bool plus)
    {
        return n + "_" + (hardcore ? "ragequit" : "normal") + (plus ? "Plus" : string.Empty);
    }

    /// <summary>Text of objective n (1 bronze, 2 silver, 3 gold) of the current level.</summary>
    public static string GetObjectiveName(int n, bool hardcore, bool plus)
    {
        if (n == 1)
        {
            return GetBronzeObjectiveLocal(CurrentLevel());
        }
        JSONNode objective = AM.Instance.levelObjectivesData[CurrentLevel()][GetObjectiveType(n.ToString(), hardcore, plus)];
        return GetSilverGoldObjectiveLocal(objective.Value);
    }

    /// <summary>
    /// Text of an objective string of the JSON ("Accuracy&gt;80", "Misses&lt;10", "DeathsStage5=0",
    /// "Killed_Laser", "NoPowersAll"...): the localised "obj_&lt;Name&gt;" with "_min" for &gt;,
    /// "_max" for &lt; and "_eq" for =, its "{0}" replaced by the value (a time as m:ss).
    /// </summary>
    public static string GetSilverGoldObjectiveLocal(string objective)
    {
        string name = objective;
        string value = string.Empty;
        string suffix = string.Empty;
        char[] signs = { '>', '<', '=' };
        string[] suffixes = { "_min", "_max", "_eq" };
        for (int i = 0; i < signs.Length; i++)
        {
            if (objective.IndexOf(signs[i]) >= 0)
            {
                name = objective.Split(signs[i])[0];
                value = objective.Split(signs[i])[1];
                suffix = suffixes[i];
                break;
            }
        }
        if (name == "Time" && value != string.Empty)
        {
            value = TimeToString(TimeSpan.FromSeconds(float.Parse(value, CultureInfo.InvariantCulture)));
        }
        string text = S_Locals.instance.GetCurrentLanguageString("obj_" + name.Replace(" ", string.Empty) + suffix);
        return text.Replace("{0}", value);
    }

    /// <summary>The bronze objective is finishing the level: "obj_bronzeBoss" (defeat the boss) or "obj_bronze".</summary>
    public static string GetBronzeObjectiveLocal(string levelKey)
    {
        return S_Locals.instance.GetCurrentLanguageString(bossLevels.Contains(levelKey) ? "obj_bronzeBoss" : "obj_bronze");
    }

    /// <summary>
    /// Localised name of a style achievement: "3x Headshot Combo" gives "3x " + "cmb_headshot";
    /// the others read "cmb_" + the name in lower case without spaces ("Fast Kill" gives "cmb_fastkill").
    /// </summary>
    public static string LocalizedCombo(string achievementName)
    {
        string[] words = achievementName.Split(' ');
        if (words.Length == 3 && words[1] == "Headshot" && words[2] == "Combo")
        {
            return words[0] + " " + S_Locals.instance.GetCurrentLanguageString("cmb_headshot");
        }
        return S_Locals.instance.GetCurrentLanguageString("cmb_" + achievementName.Replace(" ", string.Empty).ToLowerInvariant());
    }

    /// <summary>Minutes and seconds, "mm:ss" (minutes go on past 59).</summary>
    public static string TimeToString(TimeSpan time)
    {
        return ((int)time.TotalMinutes).ToString("D2") + ":" + time.Seconds.ToString("D2");
    }

    /// <summary>Level of the named power in the saved list; 0 when it is not owned.</summary>
    public static int GetPowerLevel(string powerName, List<Power> powers)
    {
        Power power = powers.Find(p => p.powerName == powerName);
        return power == null ? 0 : power.powerLevel;
    }

    public static string RandomString(int length)
    {
        const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        char[] result = new char[length];
        for (int i = 0; i < length; i++)
        {
            result[i] = chars[UnityEngine.Random.Range(0, chars.Length)];
        }
        return new string(result);
    }

    public static string ReverseString(string text)
    {
        char[] chars = text.ToCharArray();
        Array.Reverse(chars);
        return new string(chars);
    }

    // ---------------------------------------------------------------- Input and menus

    const float StickDeadZone = 0.2f;

    /// <summary>A key, mouse button or touch began this frame (the pad is AnyKeyPad).</summary>
    public static bool AnyKeyKeyboard()
    {
        return Input.anyKeyDown || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began);
    }

    public static bool AnyKeyPad()
    {
        return InputManager.ActiveDevice.AnyButtonWasPressed;
    }

    /// <summary>A key or pad button was released, or a touch ended, this frame.</summary>
    public static bool AnyKeyUp()
    {
        foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
        {
            if (Input.GetKeyUp(key))
            {
                return true;
            }
        }
        foreach (Touch touch in Input.touches)
        {
            if (touch.phase == TouchPhase.Ended)
            {
                return true;
            }
        }
        return InputManager.ActiveDevice.AnyButtonWasReleased;
    }

    public static bool MenuUp()
    {
        InputDevice pad = InputManager.ActiveDevice;
        return Input.GetKeyDown(KeyCode.UpArrow) || pad.DPadUp.WasPressed || pad.LeftStickUp.WasPressed;
    }

    public static bool MenuDown()
    {
        InputDevice pad = InputManager.ActiveDevice;
        return Input.GetKeyDown(KeyCode.DownArrow) || pad.DPadDown.WasPressed || pad.LeftStickDown.WasPressed;
    }

    public static bool MenuLeft()
    {
        InputDevice pad = InputManager.ActiveDevice;
        return Input.GetKeyDown(KeyCode.LeftArrow) || pad.DPadLeft.WasPressed || pad.LeftStickLeft.WasPressed;
    }

    public static bool MenuRight()
    {
        InputDevice pad = InputManager.ActiveDevice;
        return Input.GetKeyDown(KeyCode.RightArrow) || pad.DPadRight.WasPressed || pad.LeftStickRight.WasPressed;
    }

    /// <summary>How far a direction must be pushed to count as pressed (0.5 in menus, 0 in play).</summary>
    public static void SetStateThresholdValue(float threshold)
    {
        InputDevice pad = InputManager.ActiveDevice;
        pad.DPadUp.StateThreshold = threshold;
        pad.DPadDown.StateThreshold = threshold;
        pad.DPadLeft.StateThreshold = threshold;
        pad.DPadRight.StateThreshold = threshold;
        pad.LeftStickUp.StateThreshold = threshold;
        pad.LeftStickDown.StateThreshold = threshold;
        pad.LeftStickLeft.StateThreshold = threshold;
        pad.LeftStickRight.StateThreshold = threshold;
    }

    public static void SetDeadzoneValue()
    {
        InputDevice pad = InputManager.ActiveDevice;
        pad.LeftStickX.LowerDeadZone = StickDeadZone;
        pad.LeftStickY.LowerDeadZone = StickDeadZone;
    }

    /// <summary>Selects the option afresh, so it shows as selected even if it already was.</summary>
    public static void SelectOption(EventSystem eventSystem, GameObject option)
    {
        eventSystem.SetSelectedGameObject(null);
        eventSystem.SetSelectedGameObject(option);
    }

    /// <summary>Pad input navigates the UI through the event system; touch and mouse do not.</summary>
    public static void ActivateEventSystem(bool isPad, EventSystem eventSystem)
    {
        eventSystem.sendNavigationEvents = isPad;
    }

    /// <summary>Switches the menus to the new input: navigation by pad, or none with the selection cleared.</summary>
    public static void InputSystemChange(bool isPad, EventSystem eventSystem)
    {
        ActivateEventSystem(isPad, eventSystem);
        if (!isPad)
        {
            eventSystem.SetSelectedGameObject(null);
        }
    }

    /// <summary>The menu's back prompt: its child "PromptBack", holding "Back" (touch button) and "BackGamePad".</summary>
    public static Transform GetPromptBack(Transform menu)
    {
        return menu.Find("PromptBack");
    }

    /// <summary>Shows the back prompt in the style of the input in use.</summary>
    public static void ActivatePromptBack(Transform menu)
    {
        Transform prompt = GetPromptBack(menu);
        bool pad = ControllerManager.Instance.getPad();
        prompt.gameObject.SetActive(true);
        prompt.Find("Back").gameObject.SetActive(!pad);
        prompt.Find("BackGamePad").gameObject.SetActive(pad);
    }

    public static void DeactivatePromptBack(Transform menu)
    {
        GetPromptBack(menu).gameObject.SetActive(false);
    }

    // ---------------------------------------------------------------- Lists and maths

    /// <summary>Wraps any index into 0..count-1 (-1 gives the last, count gives the first).</summary>
    public static int NextInListRotating(int index, int count)
    {
        return ((index % count) + count) % count;
    }

    public static int FindObjectInStringList(string item, List<string> list)
    {
        return list.IndexOf(item);
    }

    /// <summary>The angle in degrees brought into 0..360.</summary>
    public static float NormalizedRotation(float angle)
    {
        return ((angle % 360f) + 360f) % 360f;
    }

    /// <summary>Z rotation in degrees that points from "from" towards the target.</summary>
    public static float RotateToTarget(Vector3 target, Vector3 from)
    {
        return Mathf.Atan2(target.y - from.y, target.x - from.x) * Mathf.Rad2Deg;
    }

    /// <summary>A random point in the area: a box centred on its position, as large as its scale (z kept).</summary>
    public static Vector3 RandomPosition(Transform area)
    {
        Vector3 center = area.position;
        Vector3 size = area.lossyScale;
        return new Vector3(
            center.x + UnityEngine.Random.Range(-size.x / 2f, size.x / 2f),
            center.y + UnityEngine.Random.Range(-size.y / 2f, size.y / 2f),
            center.z);
    }

    /// <summary>
    /// The ground under the camera: the top of the "Floor"-tagged collider nearest the camera's x
    /// (one under it if any), at the camera's x.
    /// </summary>
    public static Vector3 FindFloor()
    {
        float x = Camera.main.transform.position.x;
        Collider2D floor = null;
        float floorDistance = float.MaxValue;
        foreach (GameObject candidate in GameObject.FindGameObjectsWithTag("Floor"))
        {
            Collider2D collider = candidate.GetComponent<Collider2D>();
            if (collider == null)
            {
                continue;
            }
            Bounds bounds = collider.bounds;
            float distance = Mathf.Max(0f, Mathf.Abs(x - bounds.center.x) - bounds.extents.x);
            if (distance < floorDistance)
            {
                floor = collider;
                floorDistance = distance;
            }
        }
        if (floor == null)
        {
            throw new InvalidOperationException("No collider tagged Floor in the scene.");
        }
        return new Vector3(x, floor.bounds.max.y, floor.transform.position.z);
    }

    /// <summary>World position of a bone of the object's skeleton.</summary>
    public static Vector3 BonePosition(GameObject skeletonObject, string boneName)
    {
        Spine.Bone bone = skeletonObject.GetComponent<SkeletonAnimation>().skeleton.FindBone(boneName);
        return skeletonObject.transform.TransformPoint(new Vector3(bone.WorldX, bone.WorldY, 0f));
    }

    public static Color RGBAColor(int r, int g, int b, int a)
    {
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }

    static float lastReadyTime = float.MinValue;

    /// <summary>True at most once per delay seconds (game time).</summary>
    public static bool Ready(float delay)
    {
        if (Time.time - lastReadyTime >= delay)
        {
            lastReadyTime = Time.time;
            return true;
        }
        return false;
    }

    // ---------------------------------------------------------------- Objects and effects

    /// <summary>Turns every child on and starts the particle systems among them (blood emitters).</summary>
    public static void ActivateChildren(Transform parent)
    {
        foreach (Transform child in parent)
        {
            child.gameObject.SetActive(true);
            ParticleSystem particles = child.GetComponent<ParticleSystem>();
            if (particles != null)
            {
                particles.Play();
            }
        }
    }

    public static void DisableAllColliders(GameObject target)
    {
        foreach (Collider2D collider in target.GetComponentsInChildren<Collider2D>())
        {
            collider.enabled = false;
        }
    }

    /// <summary>Turns off the enemy's own colliders, leaving those of other enemies it carries (a held fish).</summary>
    public static void DisableEnemyColliders(GameObject enemy)
    {
        foreach (Collider2D collider in enemy.GetComponents<Collider2D>())
        {
            collider.enabled = false;
        }
        foreach (Transform child in enemy.transform)
        {
            if (child.GetComponent<Opponent>() == null)
            {
                DisableEnemyColliders(child.gameObject);
            }
        }
    }

    public static void ChangeLayersRecursively(Transform target, string layerName)
    {
        target.gameObject.layer = LayerMask.NameToLayer(layerName);
        foreach (Transform child in target)
        {
            ChangeLayersRecursively(child, layerName);
        }
    }

    /// <summary>Shakes the object sideways by up to amount for time seconds; a shake already running is not restarted.</summary>
    public static void ObjectShake(GameObject target, float amount, float time)
    {
        if (LeanTween.isTweening(target))
        {
            return;
        }
        LeanTween.moveLocalX(target, target.transform.localPosition.x + amount, time).setEase(LeanTweenType.easeShake);
    }

    /// <summary>
    /// The enemy falls apart into its bones: its "Bones" child is detached (it outlives the enemy),
    /// turned on with its particle systems playing, and removed after a few seconds.
    /// </summary>
    public static void BonesParticlesExplosion(Transform enemy)
    {
        Transform bones = enemy.Find("Bones");
        bones.parent = null;
        bones.gameObject.SetActive(true);
        ActivateChildren(bones);
        UnityEngine.Object.Destroy(bones.gameObject, 5f);
    }

    /// <summary>Fades the alpha of every text on the object and its children from "from" to "to".</summary>
    public static void TextMeshFade(GameObject target, float from, float to, float time)
    {
        List<Action<float>> setters = new List<Action<float>>();
        foreach (Text text in target.GetComponentsInChildren<Text>())
        {
            Text t = text;
            setters.Add(a => t.color = new Color(t.color.r, t.color.g, t.color.b, a));
        }
        foreach (TextMeshProUGUI text in target.GetComponentsInChildren<TextMeshProUGUI>())
        {
            TextMeshProUGUI t = text;
            setters.Add(a => t.color = new Color(t.color.r, t.color.g, t.color.b, a));
        }
        foreach (TextMeshPro text in target.GetComponentsInChildren<TextMeshPro>())
        {
            TextMeshPro t = text;
            setters.Add(a => t.color = new Color(t.color.r, t.color.g, t.color.b, a));
        }
        LeanTween.value(target, a => setters.ForEach(set => set(a)), from, to, time);
    }

    /// <summary>Fades the alpha of the object's own TextMeshPro from "from" to "to".</summary>
    public static void TextMeshFadeBasic(GameObject target, float from, float to, float time)
    {
        TextMeshPro text = target.GetComponent<TextMeshPro>();
        LeanTween.value(target, a => text.color = new Color(text.color.r, text.color.g, text.color.b, a), from, to, time);
    }
}
