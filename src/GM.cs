using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game manager: the run's shared state (game state, mode, stage, scores, multiplier, powers in use,
/// boss flags, player place, settings) and the registry of the level's main objects.
/// Persistent singleton: the first one survives scene loads (a level reload keeps the stage and
/// scores); Loading destroys it when a level is left, so the next scene starts with a fresh one.
/// </summary>
public class GM : MonoBehaviour
{
    public enum States { play, conditionalPlay, death, beforeDeath, moveStage, menu }
    // The normal run is the story mode: both names are the one mode the save calls "normal".
    public enum Modes { normal, hardcore, story = normal }
    public enum PlayerPlaces { Left, Middle, Right }

    /// <summary>Levels that end with a boss; their stages from BossStartStage on are the boss fight.</summary>
    static readonly List<string> bossLevels = new List<string> { "1.2", "2.2", "3.2", "4.2", "5.2", "6.3" };
    const int BossStartStage = 5;

    /// <summary>Menu camera size at 16:9; narrower screens widen it so the same width stays in view.</summary>
    const float BaseCameraSize = 295.5f;

    private static GM _instance;

    public static GM Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GM>();
                if (_instance == null)
                {
                    _instance = new GameObject("GM").AddComponent<GM>();
                }
            }
            return _instance;
        }
    }

    States state = States.menu;
    bool paused;
    Modes mode = Modes.normal;
    int stageId = 1;
    int levelScore;
    int stageScore;
    float multiplikator = 1f;
    bool superHeiss;
    int lichtPunkte = 1;
    int activeObstacles;
    bool boostOnStage;
    bool harpoonGunOperator;
    bool harpoonGunOperator2;
    int bossPhase;
    bool bossRevenge;
    bool showoff;
    bool tutorial;
    PlayerPlaces playerPlace = PlayerPlaces.Left;
    bool highParticlePhysics;
    float sfxVolume = 100f;
    float musicVolume = 100f;
    readonly Dictionary<string, float> sensitivities = new Dictionary<string, float>();
    Dictionary<string, GameObject> mainObjects;

    void Awake()
    {
        if (_instance == null || _instance == this)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
            InitializeSensitivity();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>Wider than 2:1 (phones of the iPhone X kind): levels frame their cameras for it.</summary>
    public bool IsAspectX
    {
        get { return (float)Screen.width / Screen.height >= 2f; }
    }

    // ---- State ----
    public States getState() { return state; }
    public void setState(string newState) { state = (States)Enum.Parse(typeof(States), newState); }
    public void setPause(bool pause) { paused = pause; }
    public bool isPaused() { return paused; }

    // ---- Mode ("normal", "hardcore", "story" as saved in the slot) ----
    public Modes getMode() { return mode; }
    public void setMode(string newMode) { mode = (Modes)Enum.Parse(typeof(Modes), newMode); }

    // ---- Stage ----
    public int getStageId() { return stageId; }
    public void setStageId(int id) { stageId = id; }
    public void increaseStageId() { stageId++; }

    public bool isBossStage()
    {
        return bossLevels.Contains(Utils.CurrentLevel()) && stageId >= BossStartStage;
    }

    /// <summary>The player stands in the middle, with enemies coming from both sides.</summary>
    public bool isTwosidedStage() { return playerPlace == PlayerPlaces.Middle; }

    /// <summary>The ground under the camera is water (an object tagged "Water" spans the camera's x).</summary>
    public bool isWaterStage()
    {
        float x = Camera.main.transform.position.x;
        foreach (GameObject water in GameObject.FindGameObjectsWithTag("Water"))
        {
            Collider2D area = water.GetComponent<Collider2D>();
            if (area != null && area.bounds.min.x <= x && x <= area.bounds.max.x)
            {
                return true;
            }
        }
        return false;
    }

    // ---- Score ----
    public int getLevelScore() { return levelScore; }
    public int getStageScore() { return stageScore; }
    public void changeLevelScore(int points) { levelScore += points; }
    public void changeStageScore(int points) { stageScore += points; }
    public void resetLevelScore() { levelScore = 0; }
    public void resetStageScore() { stageScore = 0; }

    // ---- Multiplier ----
    public float getMultiplikator() { return multiplikator; }
    public void setMultiplikator(float value) { multiplikator = value; }
    public void increaseMultiplikator(float amount) { multiplikator += amount; }

    // ---- Powers in use ----
    public bool getSuperHeiss() { return superHeiss; }
    public void onSuperHeiss() { superHeiss = true; }
    public void offSuperHeiss() { superHeiss = false; }

    /// <summary>1 when LichtPunkte is off; 2 or 3 while it runs (its level), raising the multiplier cap.</summary>
    public int getLichtPunkte() { return lichtPunkte; }
    public void setLichtPunkte(int value) { lichtPunkte = value; }
    public void offLichtPunkte() { lichtPunkte = 1; }

    // ---- Obstacles and boost on the stage (spawning waits until none is active) ----
    public void increaseActiveObstacles() { activeObstacles++; }
    public void decreaseActiveObstacles() { activeObstacles--; }
    public int getActiveObstacles() { return activeObstacles; }
    public void resetActiveObstacles() { activeObstacles = 0; }
    public void setBoostOnStage() { boostOnStage = true; }
    public void unsetBoostOnStage() { boostOnStage = false; }
    public bool isBoostOnStage() { return boostOnStage; }

    // ---- Harpoon gun operators (right gun, left gun) ----
    public bool getHarpoonGunOperator() { return harpoonGunOperator; }
    public void setHarpoonGunOperator() { harpoonGunOperator = true; }
    public void unsetHarpoonGunOperator() { harpoonGunOperator = false; }
    public bool getHarpoonGunOperator2() { return harpoonGunOperator2; }
    public void setHarpoonGunOperator2() { harpoonGunOperator2 = true; }
    public void unsetHarpoonGunOperator2() { harpoonGunOperator2 = false; }

    // ---- Bosses ----
    public int getBossPhase() { return bossPhase; }
    public void setBossPhase(int phase) { bossPhase = phase; }
    public bool getBossRevenge() { return bossRevenge; }
    public void setBossRevenge(bool revenge) { bossRevenge = revenge; }
    public void startShowoff() { showoff = true; }
    public void stopShowoff() { showoff = false; }
    public bool getShowoff() { return showoff; }

    // ---- Tutorial ----
    public void startTutorial() { tutorial = true; }
    public void stopTutorial() { tutorial = false; }
    public bool getTutorial() { return tutorial; }

    // ---- Player ----
    public PlayerPlaces getPlayerPlace() { return playerPlace; }
    public void setPlayerPlace(PlayerPlaces place) { playerPlace = place; }

    /// <summary>Sensitivity saved under "&lt;device&gt;Sensitivity&lt;axis&gt;" (device mobile|mouse|pad, axis X|Y); 0 when never saved.</summary>
    public float getSensitivity(string device, string axis)
    {
        float value;
        sensitivities.TryGetValue(device + "Sensitivity" + axis, out value);
        return value;
    }

    /// <summary>Reads the saved sensitivities again (after the settings wrote them).</summary>
    public void InitializeSensitivity()
    {
        sensitivities.Clear();
        foreach (string device in new[] { "mobile", "mouse", "pad" })
        {
            foreach (string axis in new[] { "X", "Y" })
            {
                string key = device + "Sensitivity" + axis;
                sensitivities[key] = PlayerPrefs.GetFloat(key);
            }
        }
    }

    // ---- Settings ----
    /// <summary>Volume 0..100 (the settings' percent), applied to the effects and voice buses.</summary>
    public void setSfxVolume(float volume)
    {
        sfxVolume = volume;
        FMODUnity.RuntimeManager.GetBus("bus:/SFX").setVolume(volume / 100f);
        FMODUnity.RuntimeManager.GetBus("bus:/VO").setVolume(volume / 100f);
    }

    /// <summary>Volume 0..100 (the settings' percent), applied to the music bus.</summary>
    public void setMusicVolume(float volume)
    {
        musicVolume = volume;
        FMODUnity.RuntimeManager.GetBus("bus:/Music").setVolume(volume / 100f);
    }

    public float getMusicVolume() { return musicVolume; }

    public bool getHighParticlePhysics() { return highParticlePhysics; }
    public void setHighParticlePhysics(bool high) { highParticlePhysics = high; }

    /// <summary>Orthographic size for the menu cameras: BaseCameraSize at 16:9 or wider, larger on narrower screens.</summary>
    public float getCameraSize()
    {
        float aspect = (float)Screen.width / Screen.height;
        return BaseCameraSize * Mathf.Max(1f, (16f / 9f) / aspect);
    }

    // ---- Main objects of the level, registered by their owners ----
    public void InitializeMainObjects()
    {
        mainObjects = new Dictionary<string, GameObject>
        {
            { "Audio", null },
            { "Background", null },
            { "StartPointsAtStage", null },
            { "EndMenu", null },
            { "Player", null },
            { "Speer", null }
        };
    }

    public bool ContainsKeyMainObject(string key)
    {
        return mainObjects != null && mainObjects.ContainsKey(key);
    }

    public GameObject getMainObject(string key)
    {
        if (mainObjects == null)
        {
            InitializeMainObjects();
        }
        return mainObjects[key];
    }

    public void setMainObject(string key, GameObject mainObject)
    {
        if (mainObjects == null)
        {
            InitializeMainObjects();
        }
        mainObjects[key] = mainObject;
    }
}
