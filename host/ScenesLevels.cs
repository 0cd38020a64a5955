// The level scenes "Level_<id>": what each level's Unity scene held for its scripts (singletons, camera, HUD, player
// and spear, stage points with the stage and spawn managers, the background with its scenery and level manager,
// the end menu with pause and loading panels), with blank placeholder art. One builder, per-level parts in Levels.
using System;
using System.Collections.Generic;
using System.Reflection;
using Spine;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityHost;

static partial class Scenes
{
    /// <summary>
    /// Registers one scene per entry of LevelIds under the name "Level_" plus the id, for example
    /// "Level_3.2". Nothing is built at this point: the lambda builds the level only when the
    /// engine loads that scene.
    /// </summary>
    static partial void RegisterLevels()
    {
        foreach (var id in LevelScenes.LevelIds)
        {
            // Each lambda captures this local copy of the id, so "Level_2.1" builds level "2.1".
            string level = id;
            Engine.RegisterScene("Level_" + level, () => LevelScenes.BuildLevel(level));
        }
    }
}

/// <summary>The level scenes' builder and its parts (Prefabs.cs holds the enemy prefabs).</summary>
static partial class LevelScenes
{
    /// <summary>
    /// The thirteen levels that get a scene. Every id needs an entry in StageCount, because
    /// BuildLevel indexes it directly. The text before the dot is the episode: Background takes the
    /// first character, so "6.3" uses BackgroundManager6 and LevelManager_6x3.
    /// </summary>
    public static readonly string[] LevelIds = { "1.1", "1.2", "2.1", "2.2", "3.1", "3.2", "4.1", "4.2", "5.1", "5.2", "6.1", "6.2", "6.3" };

    // ------------------------------------------------------------------ layout

    /// <summary>Ground height of the stage points: players and walkers stand on it.</summary>
    const float FloorY = -200f;
    /// <summary>
    /// The default distance between two stage frames and the width of each stage's floor collider.
    /// Stage n is framed at x = (n - 1) · 2000, so stage 4 sits at 6000 unless CameraXOverrides
    /// moves it.
    /// </summary>
    const float StageWidth = 2000f;

    /// <summary>The level whose scene is being built (the layout and prefabs are its).</summary>
    static string buildLevel;

    /// <summary>Stages standing higher or lower than the rest, where a level manager lifts or drops the player
    /// (2.1 rides a lift 376.7 up into stage 4, 3.1 climbs a pyramid to 428, stands on its slope at 386 (where
    /// WurstZombie climbs to on stage 4) and comes down to -258, 3.2 lifts and teleports).</summary>
    static readonly Dictionary<string, Dictionary<int, float>> GroundOverrides = new Dictionary<string, Dictionary<int, float>>
    {
        { "2.1", new Dictionary<int, float> { { 4, FloorY + 376.7f } } },
        { "2.2", new Dictionary<int, float> { { 5, 1847f } } },   // the lift cabin (Lifts.ChangeScene22) climbs to 1847
        { "3.1", new Dictionary<int, float> { { 3, 428f }, { 4, 386f }, { 5, -258f }, { 6, -258f } } },
        { "3.2", new Dictionary<int, float> { { 4, 300f }, { 5, 900f }, { 6, 900f } } },
    };

    /// <summary>The stages where the player stands in the middle (enemies from both sides) or on the right
    /// (SpawnSystem.SetDefaultPlayerPlace); everywhere else he stands on the left.</summary>
    static readonly string[] MiddleStages = { "2.2_5", "3.1_3", "4.1_4", "4.2_2", "4.2_5", "4.2_6", "5.1_4", "5.2_2", "5.2_5", "5.2_6", "6.1_2", "6.1_5", "6.2_2", "6.2_5", "6.3_6" };
    /// <summary>
    /// Keys have the form level + "_" + stage, as PlayerPoint builds them. PlayerPoint checks
    /// MiddleStages first, so a key found in both lists would count as middle. LaserTurret also
    /// reads this list to decide which side its turret hangs on.
    /// </summary>
    static readonly string[] RightStages = { "4.1_5", "4.2_4", "5.1_3", "5.1_5", "5.2_1", "6.3_2" };

    /// <summary>Stages framed elsewhere than StageWidth apart: in 2.2 the floating ground carries the player from stage 2
    /// into stage 3 without a camera move; in 5.2 stage 2 stands where the walrus's slide (DasWalrus.EnablePath) lands, and
    /// stage 6 (the DJ train's phase 2, reached without a camera move) is framed as stage 5.</summary>
    static readonly Dictionary<string, Dictionary<int, float>> CameraXOverrides = new Dictionary<string, Dictionary<int, float>>
    {
        { "2.2", new Dictionary<int, float> { { 3, StageWidth } } },
        { "5.2", new Dictionary<int, float> { { 2, 2300f }, { 6, 4 * StageWidth } } },
    };

    /// <summary>
    /// Returns the level's override for this stage when there is one, and FloorY otherwise. For
    /// example 3.1 stage 5 gives -258, while 1.1 stage 2 gives -200. It reads buildLevel, so it
    /// only means something while BuildLevel is running. CameraPoint raises the frame by Ground -
    /// FloorY, so 2.1's stage 4 camera sits at y 376.7.
    /// </summary>
    static float Ground(int stage)
        => GroundOverrides.TryGetValue(buildLevel, out var o) && o.TryGetValue(stage, out var y) ? y : FloorY;

    /// <summary>Where stage n of the level is framed (its Camera n point).</summary>
    static Vector3 CameraPoint(int stage) => new Vector3(CameraX(stage), Ground(stage) - FloorY, -10f);

    /// <summary>
    /// Uses the override x when one exists, otherwise (stage - 1) · StageWidth. For 5.2 stage 6
    /// that is 8000, the same x as stage 5's default. For 2.2 stage 3 it is 2000, the same as stage
    /// 2.
    /// </summary>
    static float CameraX(int stage)
        => CameraXOverrides.TryGetValue(buildLevel, out var o) && o.TryGetValue(stage, out var x) ? x : (stage - 1) * StageWidth;

    /// <summary>Where the player stands on stage n: 380 left of the camera's centre, in the middle or 380 right of it.</summary>
    static Vector3 PlayerPoint(int stage)
    {
        // The same key format that MiddleStages and RightStages store, for example "4.1_5".
        string key = buildLevel + "_" + stage;
        // Picks the player's offset from the camera: middle stages get 0, right stages +380, every
        // other stage -380. Example: "4.1_5" is a right stage, so dx = 380 and the player stands
        // at 8000 + 380 = 8380. On "1.1_1" the player stands at -380.
        float dx = Array.IndexOf(MiddleStages, key) >= 0 ? 0f : Array.IndexOf(RightStages, key) >= 0 ? 380f : -380f;
        // The player's y is the stage's ground height itself, while the camera's y is only the
        // ground's offset from FloorY. So 3.1 stage 3 puts the player at y 428 and the camera at y
        // 628.
        return new Vector3(CameraX(stage) + dx, Ground(stage), 0f);
    }

    /// <summary>Stages a level's camera moves through (the last one is where the level ends).</summary>
    static readonly Dictionary<string, int> StageCount = new Dictionary<string, int>
    {
        { "1.1", 6 }, { "1.2", 6 }, { "2.1", 6 }, { "2.2", 6 }, { "3.1", 6 }, { "3.2", 6 }, { "4.1", 6 }, { "4.2", 7 },
        { "5.1", 7 }, { "5.2", 7 }, { "6.1", 6 }, { "6.2", 6 }, { "6.3", 9 },
    };

    // ------------------------------------------------------------------ the builder

    internal static void BuildLevel(string level)
    {
        // Static state that Ground, CameraX, PlayerPoint, LaserTurret and HarpoonGunAutomatic all
        // read. It has to be set before any of them is called, and each build overwrites it.
        buildLevel = level;
        // A level id that is missing from StageCount throws KeyNotFoundException here, before any
        // object is created.
        int stages = StageCount[level];
        // The managers go first, so the objects built after them can find them in the scene.
        Singletons();
        // The uGUI event system that the HUD's, pause menu's and end menu's buttons need in order
        // to receive clicks.
        Build.Root("EventSystem", typeof(EventSystem));
        // The camera must exist before Background runs. Scenery finds it through Camera.main, or
        // by the name "Main Camera", and hangs spawn areas, suns and moons under it.
        LevelCamera();
        Hud();
        // PM gets the "PowerupShop" text asset as its powerup shop data.
        Build.Root("PM", typeof(PM)).GetComponent<PM>().powerupShopJSON = Build.Text("PowerupShop");
        // AM reads the level objectives text and loads the ArtifactsData asset from Resources. The
        // cast to ArtifactsData leaves the field null if that asset is missing or has another
        // type.
        var am = Build.Root("AM", typeof(AM)).GetComponent<AM>();
        am.levelObjectivesJSON = Build.Text("LevelObjectives");
        am.artifactsData = Resources.Load("ArtifactsData") as ArtifactsData;
        // Inspector values for the achievement checks: the headshot combo window, the long-shot
        // distance of 800, the fade time and the fast-kill window.
        am.headshotComboTimeDifference = 2f; am.longshotDistance = 800f; am.achievementFadeTime = 1f; am.fastkillTimeDifference = 1f;
        PlayerRoot();
        // The enemy prefabs are built before StartPoints, because SpawnSystem.enemiesToSpawn
        // receives this array there.
        var enemies = EnemyPrefabs(level);
        // StartPoints has to run before Background and LevelParts: both reach the
        // "StartPointsAtStage" root by name through GameObject.Find (3.2's camera pivot, 1.2's
        // Boss5 point).
        StartPoints(level, stages, enemies);
        Background(level, stages);
        // The end menu holds three panels: pause, the loading card, and the results screen.
        EndMenuRoot();
        // The set pieces and bosses are placed with PlayerPoint and Ground, so this step still
        // depends on buildLevel being set.
        LevelParts(level);
        PowerParts();
    }

    /// <summary>The persistent managers every scene holds (the first copy survives; later copies remove themselves).</summary>
    static void Singletons()
    {
        // These roots are created again in every level scene; the summary above describes how the
        // copies resolve.
        Build.Root("GM", typeof(GM));
        Build.Root("ControllerManager", typeof(ControllerManager));
        Build.Root("PreloadingManager", typeof(PreloadingManager));
        var locals = Build.Root("S_Locals", typeof(S_Locals)).GetComponent<S_Locals>();
        locals.localsFile = Build.Text("Localization");
        // The twelve language keys pair by index with languageEnums below, so both arrays must
        // keep the same length and order. "spa" and "lat" both map to SystemLanguage.Spanish, and
        // "bra" maps to Portuguese.
        locals.languageKeys = new[] { "eng", "ger", "fre", "spa", "lat", "ita", "jpn", "kor", "bra", "rus", "chs", "cht" };
        locals.languageEnums = new[] { SystemLanguage.English, SystemLanguage.German, SystemLanguage.French, SystemLanguage.Spanish, SystemLanguage.Spanish,
            SystemLanguage.Italian, SystemLanguage.Japanese, SystemLanguage.Korean, SystemLanguage.Portuguese, SystemLanguage.Russian,
            SystemLanguage.ChineseSimplified, SystemLanguage.ChineseTraditional };
        // One object carries both the AudioManager and the MusicManager.
        Build.Root("AudioManager", typeof(AudioManager), typeof(MusicManager));
    }

    // ------------------------------------------------------------------ small helpers

    static GameObject Place(GameObject go, float x, float y, float z = 0f) { go.transform.localPosition = new Vector3(x, y, z); return go; }

    /// <summary>
    /// Shapes a 2D collider on go. It reuses a collider of type T that is already there or adds
    /// one, so a second call reshapes the collider instead of stacking another. By default the
    /// collider is a trigger, centred on (ox, oy).
    /// </summary>
    static T Box<T>(GameObject go, float w, float h, string tag = null, bool trigger = true, float ox = 0f, float oy = 0f) where T : Collider2D
    {
        var c = go.GetComponent<T>() ?? go.AddComponent<T>();
        c.isTrigger = trigger;
        c.offset = new Vector2(ox, oy);
        // A box gets w × h. A polygon gets the four corners of a w × h rectangle around the
        // offset: the shield's 160 × 200 gives (±80, ±100). A circle takes only w as its diameter
        // and ignores h.
        if (c is BoxCollider2D b) b.size = new Vector2(w, h);
        if (c is PolygonCollider2D p) p.points = new[] { new Vector2(-w / 2, -h / 2), new Vector2(w / 2, -h / 2), new Vector2(w / 2, h / 2), new Vector2(-w / 2, h / 2) };
        if (c is CircleCollider2D ci) ci.radius = w / 2;
        // The tag changes only when one is given; a null tag leaves the object's current tag in
        // place.
        if (tag != null) go.tag = tag;
        return c;
    }

    /// <summary>A Spine skeleton with its own data: the animations (length, events) the scripts wait on.</summary>
    static SkeletonAnimation Skeleton(GameObject go, string dataName, Action<SkeletonData> fill = null, string layer = null, int order = 0)
    {
        // Like Box, this reuses a SkeletonAnimation that is already there, so a second call on the
        // same object swaps its data asset.
        var skel = go.GetComponent<SkeletonAnimation>() ?? go.AddComponent<SkeletonAnimation>();
        // Each call creates a fresh SkeletonDataAsset in memory, named after dataName. Two objects
        // with the same dataName therefore still hold separate data.
        var asset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        asset.name = dataName;
        // fill receives the asset's SkeletonData and declares the animations (with lengths and
        // timed events), slots and skins the scripts look up. When fill is null, the skeleton has
        // no declared animations.
        fill?.Invoke(asset.GetSkeletonData(false));
        skel.skeletonDataAsset = asset;
        var r = go.GetComponent<MeshRenderer>() ?? go.AddComponent<MeshRenderer>();
        if (layer != null) r.sortingLayerName = layer;
        // The sorting layer changes only when a layer name is given, but the order is always
        // written. Without arguments that means layer unchanged and order 0.
        r.sortingOrder = order;
        return skel;
    }

    /// <summary>A UI object: it and every object on its path below root get a RectTransform, as uGUI objects have.</summary>
    static GameObject Ui(GameObject root, string path, params Type[] components)
    {
        // Walks every prefix of the path. "PlayerBar/SmallBar/Powerup 0" gives "PlayerBar", then
        // "PlayerBar/SmallBar", then the full path, each with a RectTransform. Parents are
        // therefore set up before their children.
        string sofar = null;
        foreach (var part in path.Split('/'))
        {
            sofar = sofar == null ? part : sofar + "/" + part;
            Build.At(root, sofar, typeof(RectTransform));
        }
        // The requested components go only on the last object of the path, which is the one
        // returned.
        return Build.At(root, path, components);
    }

    /// <summary>
    /// A uGUI Text at the path with the given starting text, empty by default. The Text component
    /// is returned, so callers that need the object take its gameObject.
    /// </summary>
    static Text Label(GameObject root, string path, string text = "")
    {
        var t = Ui(root, path, typeof(Text)).GetComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// Callers use the result directly, taking its gameObject to deactivate it.
    /// </summary>
    static ParticleSystem Particles(GameObject root, string path) => Build.Get<ParticleSystem>(root, path);

    /// <summary>An inspector value the class keeps private ([SerializeField]).</summary>
    static void SetSerialized(object target, string field, object value)
        => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

    /// <summary>
    /// A sprite over a whole 4 × 4 texture, pivoted at its centre. Only the texture's name tells
    /// two of these sprites apart, for example the "medal_gold" and "medal_silver" objective icons.
    /// </summary>
    static Sprite BlankSprite(string textureName)
    {
        // Texture2D(4, 4) uses Unity's default format. Its pixels are never written.
        var tex = new Texture2D(4, 4) { name = textureName };
        return Sprite.Create(tex, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
    }

    // ------------------------------------------------------------------ camera

    static GameObject LevelCamera()
    {
        // The level camera carries CameraScript, Record and five image effects. Every effect is
        // switched off right below, so the view starts unfiltered.
        var cam = Build.Root("Main Camera", typeof(Camera), typeof(CameraScript), typeof(Record),
            typeof(UnityStandardAssets.ImageEffects.MotionBlur), typeof(CameraFilterPack_Color_Noise), typeof(Aubergine.PP_LightWave), typeof(Aubergine.PP_Negative),
            typeof(CameraFilterPack_TV_Artefact));
        // The "MainCamera" tag is what makes Camera.main return this camera, and Scenery relies on
        // that lookup.
        cam.tag = "MainCamera";
        // An orthographic view. Its size is not set here; the off-screen collider spacing below is
        // based on the menu camera size.
        cam.GetComponent<Camera>().orthographic = true;
        cam.GetComponent<UnityStandardAssets.ImageEffects.MotionBlur>().enabled = false;
        cam.GetComponent<CameraFilterPack_Color_Noise>().enabled = false;
        cam.GetComponent<Aubergine.PP_LightWave>().enabled = false;
        cam.GetComponent<Aubergine.PP_Negative>().enabled = false;
        cam.GetComponent<CameraFilterPack_TV_Artefact>().enabled = false;
        // Starts on stage 1's frame. None of the ground overrides touches stage 1, so for every
        // level this is (0, 0, -10).
        cam.transform.position = CameraPoint(1);
        // Off-screen colliders just outside the 16:9 view at the menu camera size (295.5 high, 525 wide each way).
        Box<BoxCollider2D>(Place(Build.At(cam, "OffScreenColliders/LeftCollider"), -600f, 0f), 100f, 2000f, "OffScreen");
        // The right collider is 100 wide at x 600, so it spans 550 to 650, just past the view's
        // 525 half-width. The left one mirrors it from -650 to -550.
        Box<BoxCollider2D>(Place(Build.At(cam, "OffScreenColliders/RightCollider"), 600f, 0f), 100f, 2000f, "OffScreen");
        // The top collider spans y 650 to 750 and is 1400 wide (±700), so it also covers the
        // corners beyond the side colliders.
        Box<BoxCollider2D>(Place(Build.At(cam, "OffScreenColliders/TopCollider"), 0f, 700f), 1400f, 100f, "OffScreen");
        // The bottom collider spans y -390 to -330, just under the view's lower edge.
        Box<BoxCollider2D>(Place(Build.At(cam, "OffScreenColliders/BottomMissCollider"), 0f, -360f), 1400f, 60f, "OffScreen");
        // A point 400 above the camera's centre, which moves with the camera.
        Place(Build.At(cam, "OffScreenColliders/LichtReinSpawnPoint"), 0f, 400f);
        // LichtgodFace is deactivated first and then given its skeleton on the same path, so it
        // waits hidden. It sorts on the "HUD" layer.
        Build.Inactive(Build.At(cam, "LichtgodFace"));
        Skeleton(Build.At(cam, "LichtgodFace"), "LichtgodFace", null, "HUD");
        // The Ripple particles are a child of the camera and travel with it.
        Particles(cam, "Ripple");
        var black = Build.At(cam, "BlackScreen", typeof(tk2dSprite), typeof(MeshRenderer));
        // The black screen sits one unit in front of the camera along its view axis and starts
        // hidden.
        Place(black, 0f, 0f, 1f);
        Build.Inactive(black);
        // Where the boss name appears: 120 above the centre of the view.
        Place(Build.At(cam, "BossNamePosition"), 0f, 120f, 1f);
        return cam;
    }

    // ------------------------------------------------------------------ HUD

    static GameObject Hud()
    {
        // The HUD canvas. Its HUD component gets its power-up icons and the panels below.
        var hud = Build.Root("HUD", typeof(RectTransform), typeof(Canvas), typeof(HUD));
        var h = hud.GetComponent<HUD>();
        // Eleven blank icons, one for each HUD sprite field, each named after its power.
        h.multiplikation = BlankSprite("Multiplikation"); h.lichtDisk = BlankSprite("LichtDisk"); h.lichtHammer = BlankSprite("LichtHammer");
        h.lichtGun = BlankSprite("LichtGun"); h.lichtRay = BlankSprite("LichtRay"); h.lichtColumn = BlankSprite("LichtColumn");
        h.lichtRein = BlankSprite("LichtRein"); h.lichtOrb = BlankSprite("LichtOrb"); h.lichtPunkte = BlankSprite("LichtPunkte");
        h.superHeiss = BlankSprite("SuperHeiss"); h.lichtWall = BlankSprite("LichtWall");
        // Three power-up slots, "Powerup 0" to "Powerup 2". Each has an image, an overlay, a
        // blinking overlay and cooldown particles.
        for (int i = 0; i < 3; i++)
        {
            string p = "PlayerBar/SmallBar/Powerup " + i;
            Ui(hud, p, typeof(RectTransform), typeof(Image));
            Ui(hud, p + "/Overlay", typeof(RectTransform), typeof(Image));
            Ui(hud, p + "/OverlayBlink", typeof(RectTransform), typeof(Image));
            // Ui with no extra components just returns the slot object, which then gets the
            // CooldownParticles child.
            Particles(Ui(hud, p), "CooldownParticles");
        }
        // The score as seven digit labels, n0 to n6, each starting at "0".
        for (int i = 0; i < 7; i++) Label(hud, "PlayerBar/BigBar/Points/n" + i, "0");
        Label(hud, "PlayerBar/BigBar/Multi");
        // The same path as the Multi label, so the Animator joins that label's object.
        Ui(hud, "PlayerBar/BigBar/Multi", typeof(Animator));
        Label(hud, "PlayerBar/BigBar/X", "x");
        Ui(hud, "PlayerBar/PauseTouch", typeof(RectTransform), typeof(Image), typeof(Button), typeof(Animator));
        Label(hud, "PlayerBar/SensitivityTest/SensitivityValue");
        // The sensitivity test panel is deactivated only after its label exists, so it starts
        // hidden together with its child.
        Build.Inactive(Ui(hud, "PlayerBar/SensitivityTest"));
        Ui(hud, "Miss", typeof(RectTransform));
        Label(hud, "Miss/Name");
        // The miss banner is built with its Name label, then hidden.
        Build.Inactive(Ui(hud, "Miss"));
        Label(hud, "Prefabs/EnemyScore");
        Label(hud, "Prefabs/MultiScore");
        Label(hud, "Prefabs/MissScore", "miss");
        Label(hud, "Prefabs/Achievement/Name");
        Label(hud, "Prefabs/Achievement/Points");
        Label(hud, "Prefabs/Headshot/Name");
        // The "Prefabs" branch holds the score, multiplier, miss, achievement and headshot
        // templates. It is inactive, so the templates never show by themselves; the containers
        // below are where the HUD places them.
        Build.Inactive(Ui(hud, "Prefabs"));
        foreach (var c in new[] { "ScoreContainer", "MultiContainer", "AchievementContainer", "HeadshotContainer" }) Ui(hud, c, typeof(RectTransform));
        Ui(hud, "BossBar", typeof(RectTransform), typeof(Animator));
        Ui(hud, "BossBar/BarPanel/LifeBar", typeof(RectTransform), typeof(Image));
        Label(hud, "BossBar/BossName");
        // The boss bar (life bar and name) waits hidden for a boss fight.
        Build.Inactive(Ui(hud, "BossBar"));
        // The revenge panels: a tap (touch) or the pad's A / Stretch restarts the stage.
        var revenge = Ui(hud, "Revenge", typeof(RectTransform), typeof(Image), typeof(Button));
        // A tap on the touch panel calls HUD.OnClickRevenge.
        revenge.GetComponent<Button>().onClick.AddListener(h.OnClickRevenge);
        Label(hud, "Revenge/Text", "revenge");
        // The touch revenge panel starts hidden.
        Build.Inactive(revenge);
        Label(hud, "RevengeGamePad/Text", "revenge");
        // The pad revenge panel has text but no Button, and starts hidden like the touch panel.
        Build.Inactive(Ui(hud, "RevengeGamePad", typeof(RectTransform)));
        Build.Inactive(Ui(hud, "PauseBackground", typeof(RectTransform), typeof(Image)));
        // Label returns the Text, so its gameObject is what gets deactivated.
        Build.Inactive(Label(hud, "LichtBossKill").gameObject);
        return hud;
    }

    // ------------------------------------------------------------------ player and spear

    static void PlayerRoot()
    {
        // The player root, carrying the Player script.
        var player = Build.Root("Player", typeof(Player));
        // Stage 1's standing point. For "1.1" that is (-380, -200, 0).
        player.transform.position = PlayerPoint(1);
        // Player animations are declared by PlayerAnimations. Sorting order 10 on the "Player"
        // layer, with the spear at 11 and the shield at 12 drawn above it.
        Skeleton(player, "Player", PlayerAnimations, "Player", 10);
        // The scene starts the hero on "level start" (its inspector animation); its "speer on" event shows the spear.
        player.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "level start", false);

        // The spear sits under SpeerFollower, 20 right of and 40 above the player's origin.
        // SpeerAim on the aim skeleton uses the same offset.
        var speerGo = Build.At(player, "SpeerFollower/Speer", typeof(Speer));
        Place(speerGo, 20f, 40f);
        // The spear's skeleton has only "expand" (0.3 s) and "collapse" (0.2 s).
        Skeleton(speerGo, "Speer", d => { d.AddAnimation("expand", 0.3f); d.AddAnimation("collapse", 0.2f); }, "Player", 11);
        var speer = speerGo.GetComponent<Speer>();
        // Throw tuning read by Speer: fire rate, stretch thresholds, maximum and multiplied
        // velocity, gravity 10 and a trajectory preview of 12 points.
        speer.fireRate = 0.5f; speer.throwingTimescale = 1f; speer.releaseTime = 0.1f;
        speer.minStretchTimeRelease = 0.1f; speer.minStretchTimeTrajectory = 0.15f; speer.smoothnessParameter = 0.3f;
        speer.maxVelocity = 150f; speer.mltVelocity = 200f; speer.gravity = 10f; speer.trajectoryLength = 12;
        speer.lichtGunAccuracyError = 2f; speer.lichtGunBulletDelay = 0.1f;
        // The flying spear prefab, which Speer keeps as its bulletPrefab.
        speer.bulletPrefab = BulletPrefab();
        // A separate prefab with only a SpriteRenderer, used for each dot of the aiming
        // trajectory.
        var point = Build.Prefab("TrajectoryPoint", typeof(SpriteRenderer));
        speer.trajectoryPoint = point;

        var shield = Build.At(player, "Shield");
        // The shield's skeleton is built with its renderer off, so it stays invisible until a
        // script turns it on.
        Skeleton(shield, "Shield", null, "Player", 12).GetComponent<MeshRenderer>().enabled = false;
        // Shield collider: a 160 × 200 polygon, disabled at the start.
        Box<PolygonCollider2D>(shield, 160f, 200f).enabled = false;
        // The laser shield's collider is larger at 180 × 220 and is also disabled.
        Box<PolygonCollider2D>(Build.At(player, "Shield/LaserShield"), 180f, 220f).enabled = false;

        var aim = Build.At(player, "AimAnimation");
        // A separate aiming skeleton, "PlayerAim", with no declared animations.
        Skeleton(aim, "PlayerAim");
        Place(Build.At(player, "AimAnimation/SpeerFollower/SpeerAim"), 20f, 40f);
        Build.At(player, "TrajectoryStart");
        // The defence collider is 80 × 140 and raised 40, so it covers x -40 to 40 and y -30 to
        // 110 around the player's feet.
        Box<BoxCollider2D>(Build.At(player, "DefenceCollider"), 80f, 140f, null, true, 0f, 40f);

        // Kill colliders "<number>_<side>": 1 is the body (walkers), 2 the reach of giants, 3 walrus, 4 bullets and balls,
        // 5 sailors and barons, 6 harpoons, 7 dragons and the serpent, 8 the viking king, 9 fish and eyes, 10/11 balloon
        // lines, 15 lasers. Each number has a front (R) and back (L) half.
        int[] numbers = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 15 };
        foreach (int n in numbers)
        {
            // Half-widths of each kill pair: 60 for numbers 1, 4, 6, 8 and 15; 110 for 2 and 5;
            // 150 for 3, 7, 9, 10 and 11.
            float reach = n == 1 || n == 4 || n == 6 || n == 8 || n == 15 ? 60f : n == 2 || n == 5 ? 110f : 150f;
            // The front half is centred at reach / 2, so it spans 0 to reach in front of the
            // player (0 to 110 for number 2). The back half mirrors it behind. Both are 160 high
            // around y 40, covering -40 to 120.
            Box<BoxCollider2D>(Place(Build.At(player, "KillColliders/" + n + "_R", typeof(DeathCollider)), reach / 2f, 40f), reach, 160f);
            Box<BoxCollider2D>(Place(Build.At(player, "KillColliders/" + n + "_L", typeof(DeathCollider)), -reach / 2f, 40f), reach, 160f);
        }
        // Beyond the body collider an enemy is a near-death experience (flag only).
        foreach (var side in new[] { "R", "L" })
        {
            // Near-death colliders sit centred at ±110 and are 100 wide, so the right one spans 60
            // to 160, starting where the 60-wide body collider ends.
            var near = Build.At(player, "KillColliders/1_NearDeath" + side, typeof(DeathCollider));
            near.GetComponent<DeathCollider>().nearDeathCollider = true;
            Box<BoxCollider2D>(Place(near, side == "R" ? 110f : -110f, 40f), 100f, 160f);
        }
        // Death camera points, placed higher and further out for boss deaths and the Licht boss
        // death.
        Place(Build.At(player, "DeathCamera"), 60f, 60f);
        Place(Build.At(player, "DeathCameraBoss"), 100f, 100f);
        Place(Build.At(player, "DeathCameraLichtBoss"), 100f, 150f);
        // Six blood emitters, "BloodEmitters/1/Blood" to "BloodEmitters/6/Blood".
        for (int i = 1; i <= 6; i++) Particles(player, "BloodEmitters/" + i + "/Blood");
        // Deactivates every child of every emitter, that is each Blood particle object, while the
        // emitters themselves stay active.
        foreach (Transform e in Build.At(player, "BloodEmitters").transform)
            foreach (Transform p in e) p.gameObject.SetActive(false);
        Place(Build.At(player, "UpperTorso"), 0f, 60f);
        // The fish point sits 100 above the feet.
        Place(Build.At(player, "FishPosition"), 0f, 100f);   // where a dropped fish lands (PinguinViking.DropFish)
        var fish = Build.At(player, "Head/Fish");
        // A head-mounted "RedHead" skeleton that starts hidden.
        Skeleton(fish, "RedHead");
        Build.Inactive(fish);
        var alternate = Build.At(player, "AlternateAnimation");
        // The alternate skeleton has only "die boss 1" (2 s), which fires "emitter on" with value
        // 1 at 0.5 s. It uses the same layer and order as the main skeleton.
        Skeleton(alternate, "PlayerAlternate", d => d.AddAnimation("die boss 1", 2f, (0.5f, "emitter on", 1)), "Player", 10);
        // The alternate skeleton's blood particles and the skeleton itself both start hidden.
        Build.Inactive(Particles(alternate, "BloodEmitters/1/Blood").gameObject);
        Build.Inactive(alternate);
    }

    /// <summary>
    /// Each tuple is (time in seconds, event name, int value). The times fall inside their
    /// animation, for example 0.8 s of 1.5 s for "level start".
    /// </summary>
    static void PlayerAnimations(SkeletonData d)
    {
        // "level start" lasts 1.5 s and fires "speer on" at 0.8 s, which is when the spear appears
        // at the start of a level.
        d.AddAnimation("level start", 1.5f, (0.8f, "speer on", 0));
        // Both throw animations last 0.35 s and fire "speer off" at 0.1 s. Both "new speer"
        // animations fire "speer on" at 0.1 s of 0.3 s.
        d.AddAnimation("throwing", 0.35f, (0.1f, "speer off", 0));
        d.AddAnimation("throwing high", 0.35f, (0.1f, "speer off", 0));
        d.AddAnimation("new speer", 0.3f, (0.1f, "speer on", 0));
        d.AddAnimation("new speer high", 0.3f, (0.1f, "speer on", 0));
        // The no-Licht sequence runs in three parts: before (0.4 s), loop (0.8 s), after (0.4 s).
        d.AddAnimation("before nolicht", 0.4f);
        d.AddAnimation("loop nolicht", 0.8f);
        d.AddAnimation("after nolicht", 0.4f);
        d.AddAnimation("before death", 0.3f);
        // Thirteen enemy-specific deaths, each 1.5 s long. Each fires "emitter on" twice: value 1
        // at 0.3 s and value 2 at 0.5 s.
        foreach (var die in new[] { "die wurst 1", "die giant 1", "die giant 2", "die shepard 1", "die shepard 2", "die ground 1", "die sailor 1",
                                    "die fish 1", "die sand walrus 1", "die harpoon 1", "die harpoon 2", "die serpent 1", "die powerball 1" })
            d.AddAnimation(die, 1.5f, (0.3f, "emitter on", 1), (0.5f, "emitter on", 2));
        // The running sequence is before (0.7 s), loop (0.6 s), after (0.7 s).
        d.AddAnimation("before running", 0.7f);
        d.AddAnimation("running", 0.6f);
        d.AddAnimation("after running", 0.7f);
    }

    /// <summary>The spear in flight: BulletMovement moves it, its FrontCollider's BulletCollider buffers hits for BulletCollision.</summary>
    static BulletMovement BulletPrefab()
    {
        // The bullet prefab carries movement, collision and a Rigidbody2D.
        var b = Build.Prefab("Bullet", typeof(BulletMovement), typeof(BulletCollision), typeof(Rigidbody2D));
        // Other code recognises the flying spear by its "Bullet" tag.
        b.tag = "Bullet";
        // Five collapse variants (0.3 s each) and "disintegrate" (0.5 s). The skeleton's renderer
        // starts off.
        Skeleton(b, "Bullet", d =>
        {
            foreach (var a in new[] { "collapse50", "collapse60", "collapse70", "collapse80", "collapse90" }) d.AddAnimation(a, 0.3f);
            d.AddAnimation("disintegrate", 0.5f);
        }, "Bullet", 10).GetComponent<MeshRenderer>().enabled = false;
        var bm = b.GetComponent<BulletMovement>();
        // The field points back at the prefab's own BulletMovement.
        bm.bulletPrefab = bm;
        Build.Inactive(Particles(b, "Trail").gameObject);
        // The hit collider sits 30 ahead of the spear's origin. At 24 × 6 it spans x 18 to 42.
        var front = Place(Build.At(b, "FrontCollider", typeof(BulletCollider)), 30f, 0f);
        Box<BoxCollider2D>(front, 24f, 6f);
        // Four particle effects hang on the front collider, all hidden until a hit.
        foreach (var p in new[] { "ObstacleParticles", "ExplosionParticles", "BloodFront", "MultiBOOMParticles" })
            Build.Inactive(Particles(front, p).gameObject);
        // Ten ahead of the front collider, which is x 40 on the spear.
        Place(Build.At(front, "LichtHammerExplosionPoint"), 10f, 0f);
        Build.Inactive(Particles(b, "DisintegrateParticles").gameObject);
        Build.Inactive(Build.At(b, "LichtHammerTrail", typeof(TrailRenderer)));
        // The blood start and end points span x -20 to 40 along the spear.
        Place(Build.At(b, "BloodPoints/BloodPointStart"), -20f, 0f);
        Place(Build.At(b, "BloodPoints/BloodPointEnd"), 40f, 0f);
        Build.Inactive(Particles(b, "BloodNew").gameObject);
        // The spear's top point at x 40, level with the blood end point.
        Place(Build.At(b, "TopTransform"), 40f, 0f);
        return bm;
    }

    // ------------------------------------------------------------------ stage points, stage and spawn managers

    static void StartPoints(string level, int stages, GameObject[] enemies)
    {
        // One root carries StageManager, SpawnSystem and NewSpawnManager, and holds every stage's
        // points as children.
        var sp = Build.Root("StartPointsAtStage", typeof(StageManager), typeof(SpawnSystem), typeof(NewSpawnManager));
        var sm = sp.GetComponent<StageManager>();
        // The stage manager's start-point root is the object it sits on.
        sm.startPointsAtStage = sp.transform;
        sm.stageNumberPrefab = StageNumberPrefab();
        sm.bossNamePrefab = BossNamePrefab();
        var ss = sp.GetComponent<SpawnSystem>();
        ss.enemiesToSpawn = enemies;
        // Each stage gets five points under a child named after the level. For "1.1" stage 2 that
        // is Camera2 (2000, 0, -10), Player2 (1620, -200, 0), LichtWall2 and LichtWall2_R at x
        // 1770, and LichtWall2_L at x 1470.
        for (int s = 1; s <= stages; s++)
        {
            Build.At(sp, level + "/Camera" + s).transform.position = CameraPoint(s);
            Build.At(sp, level + "/Player" + s).transform.position = PlayerPoint(s);
            // The plain LichtWall point and the _R point both stand 150 right of the player; _L
            // stands 150 left.
            Build.At(sp, level + "/LichtWall" + s).transform.position = PlayerPoint(s) + new Vector3(150f, 0f, 0f);
            Build.At(sp, level + "/LichtWall" + s + "_L").transform.position = PlayerPoint(s) + new Vector3(-150f, 0f, 0f);
            Build.At(sp, level + "/LichtWall" + s + "_R").transform.position = PlayerPoint(s) + new Vector3(150f, 0f, 0f);
        }
        // The tutorial is built under the same root, and SpawnSystem keeps its canvas.
        TutorialParts(sp, ss);
    }

    /// <summary>The first-play tutorial's objects (run by SpawnSystem and TutorialTouch).</summary>
    static void TutorialParts(GameObject sp, SpawnSystem ss)
    {
        // TutorialTouch's fingers and frame are skeletons. The frame also holds three TextMeshPro
        // texts, and the whole branch starts hidden.
        var touch = Build.At(sp, "TutorialTouch", typeof(TutorialTouch));
        foreach (var f in new[] { "FingerLeft/FingerLeftAnimation", "FingerRight/FingerRightAnimation", "Frame/TutorialFrameAnimation" })
            Skeleton(Build.At(touch, f), f.Split('/')[1]);
        foreach (var f in new[] { "Frame/PowerName", "Frame/HowToUse", "Frame/ConfirmationTap" }) Build.At(touch, f, typeof(TextMeshPro));
        Build.At(touch, "FingerLeftTapPlayerPower");
        Build.Inactive(touch);
        var totem = Build.At(sp, "TrispeerTotem");
        // The tutorial totem has a "start" and an "end" animation (1 s each) and starts hidden.
        Skeleton(totem, "TrispeerTotem", d => { d.AddAnimation("start", 1f); d.AddAnimation("end", 1f); }, "Enemy", 5);
        // Three 40 × 40 targets at local x 200, stacked at y -20, 60 and 140 (-100 + 80 · i), each
        // tagged "TutorialOffTarget".
        for (int i = 1; i <= 3; i++)
            Box<BoxCollider2D>(Place(Build.At(totem, "TotemFollower/Target" + i, typeof(TotemTargetTutorial)), 200f, -100f + 80f * i), 40f, 40f, "TutorialOffTarget");
        Build.Inactive(totem);
        var tutorial = Build.At(sp, "Tutorial", typeof(RectTransform), typeof(Canvas));
        // SpawnSystem gets the tutorial canvas's transform.
        ss.tutorial = tutorial.transform;
        var pad = Ui(tutorial, "TutorialGamePad", typeof(RectTransform), typeof(TutorialGamePad)).GetComponent<TutorialGamePad>();
        // The pad tutorial fades in over 0.5 s, and each step of its sequence takes 0.5 s.
        pad.m_FadeInDuration = 0.5f; pad.m_SequenceDuration = 0.5f;
        // Throw steps: background, two step images with texts, and one divider between them.
        // Trispeer below has three steps and two dividers.
        pad.m_ThrowSpeerBackground = Ui(pad.gameObject, "Throw", typeof(Image)).GetComponent<Image>();
        pad.m_ThrowStep1Image = Ui(pad.gameObject, "Throw/Step1", typeof(Image)).GetComponent<Image>(); pad.m_ThrowStep1Text = Label(pad.gameObject, "Throw/Step1Text");
        pad.m_ThrowSpeeDivider1 = Ui(pad.gameObject, "Throw/Divider1", typeof(Image)).GetComponent<Image>();
        pad.m_ThrowStep2Image = Ui(pad.gameObject, "Throw/Step2", typeof(Image)).GetComponent<Image>(); pad.m_ThrowStep2Text = Label(pad.gameObject, "Throw/Step2Text");
        pad.m_TrispeerBackground = Ui(pad.gameObject, "Trispeer", typeof(Image)).GetComponent<Image>();
        pad.m_TrispeerStep1Image = Ui(pad.gameObject, "Trispeer/Step1", typeof(Image)).GetComponent<Image>(); pad.m_TrispeerStep1Text = Label(pad.gameObject, "Trispeer/Step1Text");
        pad.m_TrispeerDivider1 = Ui(pad.gameObject, "Trispeer/Divider1", typeof(Image)).GetComponent<Image>();
        pad.m_TrispeerStep2Image = Ui(pad.gameObject, "Trispeer/Step2", typeof(Image)).GetComponent<Image>(); pad.m_TrispeerStep2Text = Label(pad.gameObject, "Trispeer/Step2Text");
        pad.m_TrispeerDivider2 = Ui(pad.gameObject, "Trispeer/Divider2", typeof(Image)).GetComponent<Image>();
        pad.m_TrispeerStep3Image = Ui(pad.gameObject, "Trispeer/Step3", typeof(Image)).GetComponent<Image>(); pad.m_TrispeerStep3Text = Label(pad.gameObject, "Trispeer/Step3Text");
        // Tutorial panels: each child is named "<label> <delay>" (SpawnSystem reads the delay from the name).
        foreach (var panel in new[] { "Aim + Shooting", "TrispeerNew", "End msg" })
        {
            // Each panel starts with two empty lines and is hidden after they exist.
            Label(tutorial, panel + "/Line 0");
            Label(tutorial, panel + "/Line 1");
            Build.Inactive(Ui(tutorial, panel, typeof(RectTransform)));
        }
        // The sensitivity tutorial has Left and Right buttons around an option label.
        foreach (var b in new[] { "Left", "Right" }) Ui(tutorial, "Sensitivity/Text 2/" + b, typeof(RectTransform), typeof(Button));
        Label(tutorial, "Sensitivity/Text 2/Option");
        Label(tutorial, "Sensitivity/Line 1");
        Build.Inactive(Ui(tutorial, "Sensitivity", typeof(RectTransform)));
        Ui(tutorial, "SensitivityDone/Next", typeof(RectTransform), typeof(Button));
        Build.Inactive(Ui(tutorial, "SensitivityDone", typeof(RectTransform)));
        // The "press space" prompt starts hidden.
        Label(tutorial, "Press space/Text", "press space");
        Build.Inactive(Ui(tutorial, "Press space", typeof(RectTransform)));
    }

    /// <summary>
    /// The stage-number prefab has a 3 s "number on" animation and two slots, "stage_number" and
    /// "stage_number_overlay".
    /// </summary>
    static GameObject StageNumberPrefab()
    {
        var p = Build.Prefab("StageNumber");
        Skeleton(p, "StageNumber", d =>
        {
            d.AddAnimation("number on", 3f);
            d.AddSlot("stage_number");
            d.AddSlot("stage_number_overlay");
        }, "HUD", 5);
        return p;
    }

    /// <summary>
    /// Six boss-name animations, "1 boss name" to "6 boss name", each 6 s long.
    /// </summary>
    static GameObject BossNamePrefab()
    {
        var p = Build.Prefab("BossName");
        Skeleton(p, "BossName", d =>
        {
            // Each one sounds three line effects at 0.5, 1 and 1.5 s, shows the description at 2 s
            // and hides it at 5 s.
            for (int e = 1; e <= 6; e++)
                d.AddAnimation(e + " boss name", 6f, (0.5f, "1 line sfx", 0), (1f, "2 line sfx", 0), (1.5f, "3 line sfx", 0),
                    (2f, "boss description appearing", 0), (5f, "boss description disappearing", 0));
        }, "HUD", 5);
        // The description text is a TextMeshPro child that starts hidden.
        Build.Inactive(Build.At(p, "BossDescription", typeof(TextMeshPro)));
        return p;
    }

    // ------------------------------------------------------------------ end menu, pause, loading

    static void EndMenuRoot()
    {
        // The end menu canvas holds the pause panel, the loading card and the results screen.
        var em = Build.Root("EndMenu", typeof(RectTransform), typeof(Canvas), typeof(EndMenu));
        var end = em.GetComponent<EndMenu>();
        end.enabled = false; // HUD.EndCoroutine turns it on at the end of the level
        // A straight line from (0, 0) to (1, 1), so shown text follows elapsed time one to one.
        end.textShowTween = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        // Succeeded objectives show green and failed ones red.
        end.objectiveSuccededColor = Color.green;
        end.objectiveFailedColor = Color.red;

        // Pause panel
        var pause = Ui(em, "Pause", typeof(RectTransform), typeof(Pause));
        // The Main Menu, Reload and Resume buttons each have an image, a Button and a label with
        // their own name.
        foreach (var b in new[] { "Main Menu", "Reload", "Resume" })
        {
            Ui(pause, "Background/Frame/" + b, typeof(RectTransform), typeof(Image), typeof(Button));
            Label(pause, "Background/Frame/" + b + "/Text", b);
        }
        // The Reload label alone also gets a LocalizedText.
        Ui(pause, "Background/Frame/Reload/Text", typeof(LocalizedText));
        // The mobile controls panel has a SensitivityY row with Button, Left and Right, an
        // Animator and an option label.
        var controls = Ui(pause, "Background/Frame/Controls", typeof(RectTransform), typeof(ControlsMobile));
        foreach (var b in new[] { "Button", "Left", "Right" }) Ui(controls, "SensitivityY/" + b, typeof(RectTransform), typeof(Image), typeof(Button));
        Ui(controls, "SensitivityY", typeof(Animator));
        Label(controls, "SensitivityY/Option");
        // Three objective labels inside the pause frame.
        for (int i = 1; i <= 3; i++) Label(pause, "Background/Frame/Objectives/" + i + "/Text");
        // The pause background is deactivated after its children are built, so the whole frame
        // starts hidden. The back prompt below starts hidden the same way.
        Build.Inactive(Ui(pause, "Background", typeof(RectTransform), typeof(Image)));
        Ui(pause, "PromptBack/Back", typeof(RectTransform), typeof(Image), typeof(Button));
        Ui(pause, "PromptBack/BackGamePad", typeof(RectTransform), typeof(Image));
        Build.Inactive(Ui(pause, "PromptBack", typeof(RectTransform)));

        // Loading panel (the objectives card of a level's first load)
        var loading = Ui(em, "Loading", typeof(RectTransform), typeof(Loading));
        // Loading reads the same "LevelObjectives" text asset that AM got.
        loading.GetComponent<Loading>().levelObjectivesJSON = Build.Text("LevelObjectives");
        // The load panel carries an Animator and starts hidden.
        var panel = Ui(loading, "LoadPanel", typeof(RectTransform), typeof(Image), typeof(Animator));
        Ui(panel, "LoadingAnimation", typeof(RectTransform));
        Label(panel, "LoadingText", "loading");
        Ui(panel, "LoadingTextAnimation/Text", typeof(RectTransform), typeof(TextMeshProUGUI));
        Label(panel, "LoadingTitle", "objectives");
        Ui(panel, "LoadingLevelName", typeof(RectTransform), typeof(TextMeshProUGUI));
        // Index 0 is empty, so objective i gets medals[i]: 1 gold, 2 silver, 3 bronze.
        string[] medals = { null, "medal_gold", "medal_silver", "medal_bronze" };
        for (int i = 1; i <= 3; i++)
        {
            // Each objective icon gets a blank sprite named after its medal.
            Ui(panel, "Objectives/" + i, typeof(RectTransform), typeof(Image)).GetComponent<Image>().sprite = BlankSprite(medals[i]);
            Label(panel, "Objectives/" + i + "/Text");
        }
        Label(panel, "PressPromptTouch", "tap to start");
        Label(panel, "PressPromptGamePad", "press to start");
        // Both start prompts start hidden inside a panel that is itself hidden.
        Build.Inactive(Ui(panel, "PressPromptTouch"));
        Build.Inactive(Ui(panel, "PressPromptGamePad"));
        Build.Inactive(panel);

        // Results screen
        var bg = Ui(em, "End/Background", typeof(RectTransform), typeof(Image));
        // The results screen has a main panel, the level panel, and a stats panel with its own
        // Animator.
        Ui(bg, "MainPanel", typeof(RectTransform), typeof(Image), typeof(Animator));
        Label(bg, "LevelPanel/LevelCompleted", "level completed");
        Label(bg, "LevelPanel/LevelName");
        Ui(bg, "StatsPanel", typeof(RectTransform), typeof(Image), typeof(Animator));
        var stats = Ui(bg, "Stats", typeof(RectTransform));
        // Six statistics, each with a label, a value label and its own RectTransform object.
        foreach (var s in new[] { "Accuracy", "Time", "Headshots", "Deaths", "AvgMulti", "StyleRatio" })
        {
            Label(stats, s + "/Label", s);
            // Sets LocalizedText's private "localsKey" field by reflection, for example to
            // "txt_statAccuracy".
            SetSerialized(Build.Get<LocalizedText>(stats, s + "/Label"), "localsKey", "txt_stat" + s);
            // With doNotUseLocals set, the stat label keeps the text it was given.
            Build.Get<LocalizedText>(stats, s + "/Label").doNotUseLocals = true;
            Label(stats, s + "/Value");
            Ui(stats, s, typeof(RectTransform));
        }
        Label(stats, "LabelMiddle");
        // The middle label also skips localisation.
        Build.Get<LocalizedText>(stats, "LabelMiddle").doNotUseLocals = true;
        Label(stats, "ValueMiddle");
        Label(bg, "Achievement");
        // The artifact panel holds three artifact slots plus a middle slot and name.
        var art = Ui(bg, "ArtifactPanel", typeof(RectTransform), typeof(Image), typeof(Animator));
        for (int i = 1; i <= 3; i++)
        {
            Ui(art, "Artifact" + i, typeof(RectTransform), typeof(Image));
            Label(art, "Artifact" + i + "/Name");
            Build.Inactive(Build.At(art, "Artifact" + i));        // shown one per artifact found
        }
        Ui(art, "ArtifactMiddle", typeof(RectTransform));
        Ui(art, "ArtifactMiddleName", typeof(RectTransform));
        Ui(bg, "ArtifactPanelFront", typeof(RectTransform));
        // Three medal images under "Medals".
        for (int i = 1; i <= 3; i++) Ui(bg, "Medals/" + i, typeof(RectTransform), typeof(Image));
        Ui(bg, "Medals", typeof(RectTransform));
        // Three objective labels, each with its own Animator, plus an "All" animator.
        foreach (var o in new[] { "1", "2", "3" }) { Label(bg, "Objectives/" + o); Ui(bg, "Objectives/" + o, typeof(Animator)); }
        Ui(bg, "Objectives/All", typeof(RectTransform), typeof(Animator));
        Ui(bg, "Objectives", typeof(RectTransform));
        // Seven end-screen digits, n0 to n6, each starting at "0" and carrying EndScreenPoints.
        for (int i = 0; i < 7; i++) { Label(bg, "Points/n" + i, "0"); Ui(bg, "Points/n" + i, typeof(EndScreenPoints)); }
        Ui(bg, "Points", typeof(RectTransform));
        Label(bg, "Highscore", "new highscore");
        // Four opinion labels, 0 to 3.
        for (int i = 0; i <= 3; i++) Label(bg, "Opinions/" + i, "opinion " + i);
        Ui(bg, "Opinions", typeof(RectTransform));
        foreach (var b in new[] { "RestartButton", "MapButton" })
        {
            // The restart and map buttons. Only "MapButton" reads "map"; the other reads
            // "restart".
            Ui(bg, b, typeof(RectTransform), typeof(Image), typeof(Button));
            Label(bg, b + "/Text", b == "MapButton" ? "map" : "restart");
        }
    }
}

static partial class LevelScenes
{
    // ------------------------------------------------------------------ background, scenery and level manager

    /// <summary>The background root: the episode's BackgroundManagerN and the level's LevelManager_NxM (both receive the
    /// stage messages sent to the "Background" main object), its parallax planes, the floor and the scenery the managers use.</summary>
    static GameObject Background(string level, int stages)
    {
        // The first character of the id, so "3.2" gives "3".
        string episode = level.Substring(0, 1);
        // The manager types are found by name in the assembly of BackgroundManager and
        // LevelManager: "3.2" gives BackgroundManager3 and LevelManager_3x2.
        var bmType = typeof(BackgroundManager).Assembly.GetType("BackgroundManager" + episode);
        var lmType = typeof(LevelManager).Assembly.GetType("LevelManager_" + level.Replace('.', 'x'));
        var bg = Build.Root("Background", bmType, lmType);
        var planes = new List<ParallaxPlane>();
        // Three parallax planes moving at 0.9, 0.6 and 0.3 of the camera's motion.
        foreach (var (name, px, py) in new[] { ("Plane 8", 0.9f, 0.9f), ("Plane 5", 0.6f, 0.6f), ("Plane 2", 0.3f, 0.3f) })
            planes.Add(new ParallaxPlane { plane = Build.At(bg, name, typeof(SpriteRenderer)), percentageX = px, percentageY = py });
        // GetComponent<BackgroundManager> reaches the episode's manager here, so each
        // BackgroundManagerN must derive from BackgroundManager.
        bg.GetComponent<BackgroundManager>().parallaxPlanes = planes.ToArray();
        // The ground of every stage (spears that hit it are misses).
        for (int s = 1; s <= stages; s++)
        {
            // One solid floor per stage, centred under that stage's camera x.
            var floor = Build.At(bg, "Floor/Ground" + s);
            // A 100-high box centred 55 below the ground spans Ground - 105 to Ground - 5, so its
            // top lies 5 under the standing line.
            floor.transform.position = new Vector3(CameraPoint(s).x, Ground(s) - 55f, 0f);
            // Each floor is 2000 wide. Stage 1's is 4000, reaching from x -2000 to 2000 around the
            // first frame. These colliders are not triggers.
            Box<BoxCollider2D>(floor, StageWidth + (s == 1 ? 2000f : 0f), 100f, "Floor", false);
        }
        Scenery(level, episode, bg);
        return bg;
    }

    static void Scenery(string level, string episode, GameObject bg)
    {
        // The camera built earlier by LevelCamera. Camera.main needs its tag, and the name lookup
        // covers the case where Camera.main returns nothing.
        var cam = Camera.main != null ? Camera.main.gameObject : GameObject.Find("Main Camera");
        // Each episode fills its own BackgroundManagerN and places its scenery. Inside an episode,
        // per-level branches test the level id.
        switch (episode)
        {
            case "1":
                {
                    var bm = bg.GetComponent<BackgroundManager1>();
                    // Episode 1 has four cloud prefabs and a star prefab, spawned inside the two
                    // areas below.
                    bm.cloudPrefabs = CloudPrefabs(4);
                    bm.starPrefab = StarPrefab();
                    Area(bg, "CloudSpawnArea", 0f, 150f, 1000f, 200f);
                    Area(bg, "StarSpawnArea", 0f, 150f, 1000f, 300f);
                    Build.At(bg, "Plane 8/Clouds");
                    // The stratus starts at y 220 on plane 5, at the same spot as its start point.
                    var stratus = Place(Build.At(bg, "Plane 5/Stratus", typeof(SpriteRenderer), typeof(StratusMovement)), 0f, 220f);
                    stratus.GetComponent<StratusMovement>().movementSpeed = 5f;
                    stratus.GetComponent<StratusMovement>().startPosition = Place(Build.At(bg, "Plane 5/StratusStart"), 0f, 220f).transform;
                    if (level == "1.2")
                    {
                        // In 1.2 the castle gate stands at x 8300 (4 · 2000 + 300), 100 above the
                        // floor.
                        Place(Build.At(bg, "Level/Castle/gate", typeof(SpriteRenderer)), 4 * StageWidth + 300f, FloorY + 100f);
                        float x = StageWidth + 500f;
                        // Four bridge pieces, 150 apart, at x 2500, 2650, 2800 and 2950 on the
                        // floor line.
                        foreach (var b in new[] { "bridge2", "bridge3", "bridge4", "bridge8" }) { Place(Build.At(bg, "Level/Bridge/" + b, typeof(SpriteRenderer)), x, FloorY); x += 150f; }
                        // All four sea strips lie at y -350, 150 under the floor.
                        foreach (var sea in new[] { "FarSeaFar", "FarSeaClose", "CloseSeaFar", "CloseSeaClose" }) Place(Build.At(bg, "Seas/" + sea, typeof(SpriteRenderer)), 0f, FloorY - 150f);
                    }
                    break;
                }
            case "2":
                {
                    var bm = bg.GetComponent<BackgroundManager2>();
                    // Episode 2 also gets a BackgroundObjectsManager.
                    bg.AddComponent<BackgroundObjectsManager>();
                    bm.starPrefab = StarPrefab();
                    bm.iceFloes = new IceFloe[3];
                    // Three ice-floe prefabs, "IceFloe0" to "IceFloe2".
                    for (int i = 0; i < 3; i++) bm.iceFloes[i] = Build.Prefab("IceFloe" + i, typeof(SpriteRenderer), typeof(IceFloe)).GetComponent<IceFloe>();
                    // Floes move faster the closer they are (5, 10, 15), and the close lane holds
                    // one fewer (3 instead of 4).
                    bm.iceFloeFarSpeed = 5f; bm.iceFloeMiddleSpeed = 10f; bm.iceFloeCloseSpeed = 15f;
                    bm.iceFloeFarDensity = 4; bm.iceFloeMiddleDensity = 4; bm.iceFloeCloseDensity = 3;
                    Area(bg, "StarSpawnArea", 0f, 200f, 1200f, 300f);
                    // Three 20-high ice lanes at y -150, -200 and -260, from far to close.
                    foreach (var (lane, y) in new[] { ("LaneFar", -150f), ("LaneMiddle", -200f), ("LaneClose", -260f) }) Area(bg, "SeaIceArea/" + lane, 0f, y, 1000f, 20f);
                    bm.fog = Build.At(bg, "Fog", typeof(SpriteRenderer));
                    bm.sortingChange = Build.At(bg, "SortingChange");
                    // Icebergs step back and up: 600 at the floor, 900 at +50, 1200 at +100.
                    bm.closeIceBerg = Place(Build.At(bg, "IceBergs/Close", typeof(SpriteRenderer)), 600f, FloorY);
                    bm.middleIceBerg = Place(Build.At(bg, "IceBergs/Middle", typeof(SpriteRenderer)), 900f, FloorY + 50f);
                    bm.farIceBerg = Place(Build.At(bg, "IceBergs/Far", typeof(SpriteRenderer)), 1200f, FloorY + 100f);
                    bm.seaWave1 = Place(Build.At(bg, "Sea/Wave1", typeof(SpriteRenderer)), 0f, FloorY - 80f);
                    bm.seaWave2 = Place(Build.At(bg, "Sea/Wave2", typeof(SpriteRenderer)), 0f, FloorY - 120f);
                    var snow = Place(Build.At(bg, "Plane 8/Snow", typeof(SnowParticleMovement)), 0f, 300f);
                    snow.GetComponent<SnowParticleMovement>().movementTime = 4f;
                    // The shore on plane 2 is a blank sprite stretched three times wide.
                    var shore = Build.At(bg, "Plane 2/Shore", typeof(SpriteRenderer), typeof(SpriteRepeat));
                    shore.GetComponent<SpriteRenderer>().sprite = BlankSprite("shore");
                    shore.transform.localScale = new Vector3(3f, 1f, 1f);
                    // The lift sits at x 4772 in 2.1. Any other episode-2 level, which means 2.2,
                    // puts it at 6875.
                    var lifts = Place(Build.At(bg, "Level/Lifts", typeof(Lifts)), level == "2.1" ? 4772f : 6875f, FloorY);
                    foreach (var part in new[] { "LiftUp", "LiftDown", "LiftMovement" })
                        Skeleton(Build.At(lifts, part), part, d => { foreach (var an in new[] { "before open", "open", "close", "rope", "lift up", "lift down" }) d.AddAnimation(an, 1f); }, "Background", 2);
                    Build.At(lifts, "LiftMovement/Inside");
                    // Raises the upper lift by the stage's height above the floor: 376.7 for 2.1
                    // (stage 4), and 1847 - (-200) = 2047 for 2.2 (stage 5).
                    Place(lifts.transform.Find("LiftUp").gameObject, 0f, Ground(level == "2.1" ? 4 : 5) - FloorY);   // the upper lift, where the ride ends
                    var mountain = Build.At(bg, "Level/Mountain", typeof(SpriteRenderer));
                    lifts.GetComponent<Lifts>().mountain = mountain;
                    // The floating ground sits 20 under the floor, at x 7186 in 2.1 and 2300 in
                    // 2.2. Its Animator starts off.
                    var ground = Place(Build.At(bg, "Level/FloatingGround", typeof(SpriteRenderer), typeof(Animator)), level == "2.1" ? 7186f : 2300f, FloorY - 20f);
                    ground.GetComponent<Animator>().enabled = false;
                    if (level == "2.1")
                    {
                        // Both level managers get the same lifts and floating ground, but only
                        // 2.2's also gets the sky, the sun and pivot points.
                        var lm = bg.GetComponent<LevelManager_2x1>();
                        lm.lifts = lifts; lm.floatingGround = ground;
                    }
                    else
                    {
                        var lm = bg.GetComponent<LevelManager_2x2>();
                        lm.lifts = lifts; lm.floatingGround = ground;
                        lm.sky = Build.At(bg, "Plane 8/Sky", typeof(SpriteRenderer), typeof(tk2dSprite));
                        // Camera_4 sits at (6875, 0, -10), the lift's x. Camera_5 is the same x
                        // raised to stage 5's frame height, 2047.
                        Build.At(bg, "PivotalPoints/Camera_4").transform.position = new Vector3(6875f, 0f, -10f);
                        Build.At(bg, "PivotalPoints/Camera_5").transform.position = new Vector3(6875f, CameraPoint(5).y, -10f);
                        lm.sun = Build.At(bg, "Plane 8/Sun", typeof(SpriteRenderer), typeof(Sun));
                        Build.At(bg, "High sky", typeof(MeshRenderer), typeof(tk2dSprite));
                    }
                    break;
                }
            case "3":
                {
                    var bm = bg.GetComponent<BackgroundManager3>();
                    bm.clouds = CloudPrefabs(3);
                    Build.At(bg, "CloudsArea");
                    // Episode 3 and later hang the cloud area under the camera, so clouds spawn
                    // relative to the view.
                    Area(cam, "CloudSpawnArea", 0f, 150f, 1000f, 200f);
                    // The sun travels from (-300, 200) to (300, 100) relative to the camera, at z
                    // 50. Both sun skeletons start at the start point.
                    Place(Build.At(cam, "StartSunPosition"), -300f, 200f, 50f);
                    Place(Build.At(cam, "EndSunPosition"), 300f, 100f, 50f);
                    Place(Build.At(cam, "Suns"), -300f, 200f, 50f);
                    Skeleton(Build.At(cam, "Suns/Sun"), "Sun", null, "Background", 1);
                    Skeleton(Build.At(cam, "Suns/Sun 1"), "Sun1", null, "Background", 1);
                    Build.At(bg, "Suns");
                    // One animation set shared by the five pyramids, the bridge and the statue.
                    Action<SkeletonData> pyramid = d => { d.AddAnimation("beforestart", 0.5f); d.AddAnimation("start", 1f); d.AddAnimation("pulse", 1f); d.AddAnimation("start2", 1f); };
                    // Each piece stands at y 0 (FloorY + 200), with its skeleton named after the
                    // object.
                    SkeletonAnimation Piece(string name, float x) => Skeleton(Place(Build.At(bg, "Level/" + name), x, FloorY + 200f), name, pyramid, "Background", 2);
                    // The pyramids stand 2000 apart, from x 500 to 8500. The bridge is at 3000 and
                    // the statue at 3500.
                    bm.pyramidLicht1 = Piece("PyramidLicht1", 500f); bm.pyramidLicht2 = Piece("PyramidLicht2", 2500f); bm.pyramidLicht3 = Piece("PyramidLicht3", 4500f);
                    bm.pyramidLicht4 = Piece("PyramidLicht4", 6500f); bm.pyramidLicht5 = Piece("PyramidLicht5", 8500f);
                    bm.lichtBridge = Piece("LichtBridge", 3000f); bm.lichtStatue = Piece("LichtStatue", 3500f);
                    Action<SkeletonData> lift = d => { foreach (var an in new[] { "before open", "open", "close", "rope" }) d.AddAnimation(an, 1f); };
                    // In 3.1, stage 3 is a middle stage, so PlayerPoint(3).x is 4000: LiftDown
                    // goes to x 4800, y 428, and LiftUp to x 5400 on stage 4's ground, 386. In 3.2
                    // the player stands at 3620, giving 4420 and 5020.
                    bm.liftDown = Skeleton(Place(Build.At(bg, "Level/LiftDown"), PlayerPoint(3).x + 800f, Ground(3)), "LiftDown", lift, "Background", 2);
                    bm.liftUp = Skeleton(Place(Build.At(bg, "Level/LiftUp"), PlayerPoint(3).x + 1400f, Ground(4)), "LiftUp", lift, "Background", 2);
                    // The teleporter stands 600 right of stage 4's camera (x 6600).
                    bm.teleporter = Skeleton(Place(Build.At(bg, "Level/Teleporter"), CameraPoint(4).x + 600f, Ground(4)), "Teleporter", d =>
                    {
                        // The teleporter's events: "emitter start" at 0.2 s; "teleport landed" at
                        // 0.3 s and "emitter stop" at 0.8 s of the end animation.
                        d.AddAnimation("start teleporter", 1f, (0.2f, "emitter start", 0));
                        d.AddAnimation("teleport air", 1f);
                        d.AddAnimation("end teleporter", 1f, (0.3f, "teleport landed", 0), (0.8f, "emitter stop", 0));
                    }, "Background", 2);
                    Build.Inactive(Particles(bm.teleporter.gameObject, "Teleporter Particles").gameObject);
                    Place(Build.At(bg, "Ground/Teleport"), CameraPoint(4).x + 600f, Ground(4));
                    // In 3.1 the Licht trigger floats at x 9970 (9620 + 350), 150 above stage 6's
                    // ground of -258, so at y -108.
                    var trigger = Place(Build.At(bg, "Level/LichtTrigger", typeof(GateTrigger)), PlayerPoint(6).x + 350f, Ground(6) + 150f);
                    Skeleton(trigger, "LichtTrigger", d => { d.AddAnimation("start", 0.5f); d.AddAnimation("pulse", 1f); d.AddAnimation("hit", 0.5f); }, "Enemy", 5);
                    Box<PolygonCollider2D>(trigger, 60f, 60f, "Trigger");
                    Particles(trigger, "DestroyParticles");
                    // The snake gate stands 600 right of the stage 6 player and is wired into the
                    // trigger's GateTrigger.
                    trigger.GetComponent<GateTrigger>().snakeGate = Skeleton(Place(Build.At(bg, "Level/SnakeGate"), PlayerPoint(6).x + 600f, Ground(6)), "SnakeGate",
                        d => { d.AddAnimation("start", 1f); d.AddAnimation("close", 1f); }, "Background", 2);
                    // Both the trigger and its gate wiring exist from the start, but the trigger
                    // starts hidden, and the background manager keeps it.
                    Build.Inactive(trigger);
                    bm.lichtTrigger = trigger;
                    if (level == "3.2")
                    {
                        Build.At(bg, "High sky", typeof(MeshRenderer), typeof(tk2dSprite));
                        // For stages 1 to 3 of 3.2: _1 lies 800 right of the player, and _2 lies
                        // 1400 right of him on the next stage's ground. For k = 3 that ground is
                        // 300.
                        var pivots = Build.At(bg, "PlayerPivotPoints");
                        for (int k = 1; k <= 3; k++)
                        {
                            Build.At(pivots, k + "_1").transform.position = PlayerPoint(k) + new Vector3(800f, 0f, 0f);
                            Build.At(pivots, k + "_2").transform.position = new Vector3(PlayerPoint(k).x + 1400f, Ground(k + 1), 0f);
                        }
                        // Added under "StartPointsAtStage/3.2", which is found by name, so
                        // StartPoints must already have run. It lies 1000 right of stage 4's
                        // frame.
                        Build.At(StartPointsAtStage(), "3.2/CameraPivot_4-5_1").transform.position = CameraPoint(4) + new Vector3(1000f, 0f, 0f);
                    }
                    break;
                }
            case "4":
                {
                    var bm = bg.GetComponent<BackgroundManager4>();
                    bm.clouds = CloudPrefabs(3);
                    Build.At(bg, "CloudsArea");
                    Area(cam, "CloudSpawnArea", 0f, 150f, 1000f, 200f);
                    // Tubes have two extend animations. Force fields start, work and stop, once
                    // for variant 1 and once for variant 2, six animations in all.
                    Action<SkeletonData> tube = d => { d.AddAnimation("tube extend", 1f); d.AddAnimation("small tube extend", 1f); };
                    Action<SkeletonData> field = d => { foreach (var n in new[] { "1", "2" }) { d.AddAnimation("start forcefield" + n, 1f); d.AddAnimation("working forcefield" + n, 1f); d.AddAnimation("stop forcefield" + n, 1f); } };
                    // Travel tubes stand 200 before the 2nd, 3rd and 4th multiples of 2000: x
                    // 3800, 5800 and 7800.
                    bm.travelTube1 = Skeleton(Place(Build.At(bg, "Level/TravelTube1"), 2 * StageWidth - 200f, FloorY), "TravelTube1", tube, "Background", 2);
                    bm.travelTube2 = Skeleton(Place(Build.At(bg, "Level/TravelTube2"), 3 * StageWidth - 200f, FloorY), "TravelTube2", tube, "Background", 2);
                    bm.travelTube3 = Skeleton(Place(Build.At(bg, "Level/TravelTube3"), 4 * StageWidth - 200f, FloorY), "TravelTube3", tube, "Background", 2);
                    SkeletonAnimation Field(string name, float x)
                    {
                        var f = Skeleton(Place(Build.At(bg, "Level/" + name), x, FloorY), name, field, "Background", 2);
                        // Each field gets a hidden 40 × 600 "Obstacle" collider child, which
                        // blocks spears once it is shown.
                        Build.Inactive(Box<BoxCollider2D>(Build.At(f.gameObject, "Collider"), 40f, 600f, "Obstacle").gameObject);
                        return f;
                    }
                    // The fields stand at x 5400 and 6600 (set 1) and 4600 and 6600 (set 2).
                    bm.forceField1_1 = Field("ForceField1_1", 3 * StageWidth - 600f); bm.forceField1_2 = Field("ForceField1_2", 3 * StageWidth + 600f);
                    bm.forceField2_1 = Field("ForceField2_1", 2 * StageWidth + 600f); bm.forceField2_2 = Field("ForceField2_2", 3 * StageWidth + 600f);
                    var mirror = Build.At(bg, "Plane 8/Planet", typeof(MeshFilter), typeof(MeshRenderer), typeof(SphereMirror));
                    // Gives the planet mesh the four UV corners (0,0), (1,0), (1,1) and (0,1).
                    mirror.GetComponent<MeshFilter>().mesh.uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(1f, 1f), new Vector2(0f, 1f) };
                    Build.At(bg, "Sky", typeof(MeshRenderer), typeof(tk2dSprite));
                    if (level == "4.2")
                    {
                        // In 4.2, floor particle colliders 3 to 5 exist but start hidden.
                        for (int i = 3; i <= 5; i++) Build.Inactive(Build.At(bg, "Floor/ParticleCollider" + i));
                        var pivots = Build.At(bg, "PlayerPivotPoints");
                        // Each pivot is a shifted copy of a stage's player and camera point. For
                        // example, "Player_4.4_b" is PlayerPoint(3) + 1400 = 3620 + 1400 = 5020.
                        foreach (var (name, stage, dx) in new[] { ("4.3", 2, 800f), ("4.4", 3, 600f), ("4.4_b", 3, 1400f), ("4.5", 4, 800f) })
                        {
                            Build.At(pivots, "Player_" + name).transform.position = PlayerPoint(stage) + new Vector3(dx, 0f, 0f);
                            Build.At(pivots, "Camera_" + name).transform.position = CameraPoint(stage) + new Vector3(dx, 0f, 0f);
                        }
                    }
                    break;
                }
            case "5":
                {
                    var bm = bg.GetComponent<BackgroundManager5>();
                    // The comet speed is negative, unlike the gate speed.
                    bm.gateSpeed = 50f; bm.cometSpeed = -300f;
                    // Neon rows: each has count skeletons 700 apart, 50 above the screen line
                    // (FloorY + 250). Disco pods appear only in 5.1 and slide neons only in 5.2.
                    NeonRow(bg, "Level/StandingNeons", 4, "Standing_Neon", new[] { "neon_1", "neon_2", "neon_3" });
                    NeonRow(bg, "Level/NeonSets", 2, null, null);
                    NeonRow(bg, "Level/LongNeons", 3, "neon_long", new[] { "long_1", "long_2", "long_3" });
                    NeonRow(bg, "Level/LaserStraightLights", 2, "Light_Color", new[] { "light_red", "light_green", "light_blue" });
                    NeonRow(bg, "Level/LaserMovingLights", 2, "Light_Color", new[] { "light_red", "light_green", "light_blue" });
                    if (level == "5.1") NeonRow(bg, "Level/DiscoPods", 3, "Pod Color", new[] { "pod_red", "pod_green", "pod_blue" });
                    if (level == "5.2") NeonRow(bg, "Level/SlideNeons", 8, "Short_Light", new[] { "Short_Light_Green", "Short_Light_Blue", "Short_Light_Yellow", "Short_Light_Red" });
                    Place(Build.At(bg, "Level/Comet", typeof(SpriteRenderer)), 3000f, 300f);
                    Area(bg, "Level/CometPositionY", 0f, 300f, 10f, 100f);
                    // Sets the billboard's private "addressed" field to its Screen child.
                    var anim = Place(Build.At(bg, "Level/Billboard", typeof(AnimationEventMessaging)), 1000f, 100f);
                    SetSerialized(anim.GetComponent<AnimationEventMessaging>(), "addressed", Build.At(bg, "Level/Billboard/Screen"));
                    // 5.1 gets three train bridges and 5.2 four, 400 before each multiple of 2000:
                    // 1600, 3600, 5600 and 7600.
                    int bridges = level == "5.1" ? 3 : 4;
                    for (int i = 1; i <= bridges; i++)
                        Skeleton(Place(Build.At(bg, "TrainBridges/TrainBridge" + i), i * StageWidth - 400f, FloorY), "TrainBridge", d => d.AddAnimation("open", 1f), "Background", 2);
                    var pivots = Build.At(bg, "PivotalPoints");
                    // Player pivots 1 to 7 and camera pivots 3 to 6 each lie 900 right of their
                    // stage's point.
                    for (int k = 1; k <= 7; k++) Build.At(pivots, "Player_" + k).transform.position = PlayerPoint(k) + new Vector3(900f, 0f, 0f);
                    for (int k = 3; k <= 6; k++) Build.At(pivots, "Camera_" + k).transform.position = CameraPoint(k) + new Vector3(900f, 0f, 0f);
                    if (level == "5.1")
                    {
                        // In 5.1 the train lift stands at x 7700. Its single animation, "lift
                        // moving", lasts 4 s.
                        var lift = Place(Build.At(bg, "Level/TrainLift"), 4 * StageWidth - 300f, FloorY);
                        Skeleton(lift, "TrainLift", d => d.AddAnimation("lift moving", 4f), "Background", 2);
                        Build.At(lift, "PlayerPosition");
                    }
                    break;
                }
            case "6":
                {
                    var bm = bg.GetComponent<BackgroundManager6>();
                    bm.starPrefab = StarPrefab();
                    bm.clouds = CloudPrefabs(3);
                    Area(bg, "StarSpawnArea", 0f, 200f, 1200f, 300f);
                    Area(cam, "CloudSpawnArea", 0f, 150f, 1000f, 200f);
                    Build.At(bg, "Stars"); Build.At(bg, "Clouds");
                    // Moons cross from x -400 to 400 at height 150 relative to the camera, at z
                    // 50.
                    Place(Build.At(cam, "MoonsStartPosition"), -400f, 150f, 50f);
                    Place(Build.At(cam, "MoonsEndPosition"), 400f, 150f, 50f);
                    Place(Build.At(cam, "Moons"), -400f, 150f, 50f);
                    Place(Build.At(cam, "Moons/Moon", typeof(SpriteRenderer), typeof(Moon)), 0f, 0f);
                    if (level == "6.1")
                    {
                        // In 6.1, sixteen bridge pieces 120 apart, from x 6120 to 7920.
                        for (int i = 1; i <= 16; i++) Place(Build.At(bg, "Ground/Bridges/" + i, typeof(SpriteRenderer)), 3 * StageWidth + i * 120f, FloorY);
                        Place(Build.At(bg, "Ground/SeaFar", typeof(SpriteRenderer)), 0f, FloorY - 100f);
                        Place(Build.At(bg, "Ground/SeaClose", typeof(SpriteRenderer)), 0f, FloorY - 150f);
                    }
                    if (level == "6.2")
                    {
                        // In 6.2, five face walls share one skeleton name. Their "wall face" slot
                        // has no default attachment and three wall faces to choose from.
                        foreach (var w in new[] { "Room1/Wall1", "Room1/Wall2", "Room2/Wall3", "Room2/Wall4", "Room2/Wall5" })
                            Skeleton(Build.At(bg, "Level/" + w), "FaceWall", d => { d.AddAnimation("wall rising", 0.5f); d.AddAnimation("wall dropping", 0.5f); d.AddSlot("wall face", null, "3_wall", "4_wall", "5_wall"); }, "Background", 2);
                        // The turbo lift stands at x 4600. Its "PlayerPosition" child marks where
                        // the player rides.
                        var lift = Place(Build.At(bg, "Level/TurboLift"), 2 * StageWidth + 600f, FloorY);
                        Skeleton(lift, "TurboLift", d => d.AddAnimation("turbo lift expand", 3f), "Background", 2);
                        Build.At(lift, "PlayerPosition");
                    }
                    var pivots = Build.At(bg, "PivotalPoints");
                    // Episode 6 has player and camera pivots for stages 1 to 3, each 900 right of
                    // the stage points.
                    for (int k = 1; k <= 3; k++)
                    {
                        Build.At(pivots, "Player_" + k).transform.position = PlayerPoint(k) + new Vector3(900f, 0f, 0f);
                        Build.At(pivots, "Camera_" + k).transform.position = CameraPoint(k) + new Vector3(900f, 0f, 0f);
                    }
                    break;
                }
        }
        // The level managers of the later episodes keep a reference to their sky's suns/moons.
        var manager = bg.GetComponent<LevelManager>();
        // Looks for a public instance field named "suns" on the level manager's actual type. When
        // there is none, the null-conditional call is skipped along with its argument, so "Plane
        // 8/Suns" is only created for managers that have the field.
        manager.GetType().GetField("suns")?.SetValue(manager, Build.At(bg, "Plane 8/Suns"));
    }

    /// <summary>
    /// Finds the stage-point root by name. It returns null until StartPoints has built it.
    /// </summary>
    static GameObject StartPointsAtStage() => GameObject.Find("StartPointsAtStage");

    /// <summary>
    /// n cloud prefabs, "Cloud0" to "Cloud{n-1}", each with a mesh renderer and Cloud.
    /// </summary>
    static Cloud[] CloudPrefabs(int n)
    {
        var clouds = new Cloud[n];
        for (int i = 0; i < n; i++) clouds[i] = Build.Prefab("Cloud" + i, typeof(MeshRenderer), typeof(Cloud)).GetComponent<Cloud>();
        return clouds;
    }

    /// <summary>
    /// Each call makes a new "Star" prefab.
    /// </summary>
    static GameObject StarPrefab() => Build.Prefab("Star", typeof(MeshRenderer), typeof(Star));

    /// <summary>A row of neon skeletons: each slot shows its first attachment and the default skin has them all.</summary>
    static void NeonRow(GameObject bg, string path, int count, string slot, string[] attachments)
    {
        // A row root. Its neons are named "Neon0" upwards.
        var row = Build.At(bg, path);
        for (int i = 0; i < count; i++)
            Skeleton(Place(Build.At(row, "Neon" + i), i * 700f, FloorY + 250f), path.Replace('/', '_'), d =>
            {
                // All six neon animations are declared on every neon, whatever its kind.
                foreach (var an in new[] { "standing neon working", "neon set active", "long neon working", "straight", "moving", "short neon working" }) d.AddAnimation(an, 1f);
                // Neon i starts on attachments[i % length]. With four standing neons and three
                // colours, neon 3 starts on "neon_1" again.
                if (slot != null) d.AddSlot(slot, attachments[i % attachments.Length], attachments);
                else
                    for (int arm = 1; arm <= 5; arm++)
                    {
                        // Neon sets (null slot) get five arm slots, "Neon_Set_Arm_1" to "_5", each
                        // defaulting to Red with Red, Green, Blue and Yellow available.
                        string arms = "Neon_Set_Arm_" + arm;
                        d.AddSlot(arms, arms + "_Red", arms + "_Red", arms + "_Green", arms + "_Blue", arms + "_Yellow");
                    }
            }, "Background", 2);
    }

    /// <summary>A spawn area: Utils.RandomPosition picks inside its position and scale.</summary>
    static GameObject Area(GameObject root, string path, float x, float y, float w, float h)
    {
        // Position and scale together describe the area: x and y give its centre, and the scale
        // carries width and height, for example 1000 × 200 for a cloud area.
        var a = Place(Build.At(root, path), x, y);
        a.transform.localScale = new Vector3(w, h, 1f);
        return a;
    }

    // ------------------------------------------------------------------ per-level parts (set pieces, bosses)

    /// <summary>The set pieces the level managers start by name at a stage move (laser turrets, the snake mech, the
    /// automatic harpoon gun) and the bosses their intros enable. The boss fights themselves are built by the boss
    /// scene parts: here a boss is its named object with its script switched off, or only the named object
    /// where the script runs from the level start (DjTrain, LichtBoss).</summary>
    static void LevelParts(string level)
    {
        // Runs for every level before the per-level cases below.
        EnemySetPieces(level);
        switch (level)
        {
            case "1.2":
                // 1.2's Boss5 point sits under the stage-point root at x 8220 (stage 5 player 7620
                // + 600). The disabled Viking king gets the same x.
                Build.At(StartPointsAtStage(), "Boss5").transform.position = PlayerPoint(5) + new Vector3(600f, 0f, 0f);
                PinguinVikingKingParts(DisabledBoss<PinguinVikingKing>("Boss", 5));
                break;
            // 2.2's stage 5 is a middle stage on the 1847 lift ground, so the serpent stands at
            // (8600, 1847).
            case "2.2": SeaSerpentParts(DisabledBoss<SeaSerpent>("SeaSerpent", 5)); break;
            case "3.2":
                SnakeMech(2);
                HarpoonGunAutomatic(3);
                AncientEyeParts(DisabledBoss<AncientEye>("AncientEye", 5));
                break;
            case "4.1": LaserTurret("LaserTurret", 3); break;
            case "4.2":
                LaserTurret("LaserTurretCeiling_R", 3);
                GolemParts(DisabledBoss<Golem>("Golem", 5));
                break;
            case "5.1": LaserTurret("LaserTurret", 4); break;
            case "5.2":
                LaserTurret("LaserTurret", 4);
                DjTrainParts();
                break;
            case "6.1":
                // 6.1 gets one turret on each side of stage 2, forced to -1 and +1.
                LaserTurret("LaserTurret_L", 2, -1);
                LaserTurret("LaserTurret_R", 2, 1);
                break;
            case "6.2": HarpoonGunAutomatic(1); break;
            case "6.3":
                // Three automatic harpoon guns, numbered 1 to 3, all on 6.3's stage 1.
                for (int n = 1; n <= 3; n++) HarpoonGunAutomatic(1, n);
                LaserTurret("LaserTurret", 2);
                LichtBossParts();
                break;
        }
    }

    /// <summary>
    /// The boss root stands 600 right of the stage's player on its ground. Its script is switched
    /// off, and its skeleton shares the object's name on the "Enemy" layer at order 5.
    /// </summary>
    static GameObject DisabledBoss<T>(string name, int stage) where T : MonoBehaviour
    {
        var boss = Place(Build.Root(name, typeof(T)), PlayerPoint(stage).x + 600f, Ground(stage));
        boss.GetComponent<T>().enabled = false;
        Skeleton(boss, name, null, "Enemy", 5);
        return boss;
    }

    /// <summary>The target the player shoots to stop a hazard (TriggerUniversal tells its source "TriggerHit").</summary>
    static GameObject TriggerPrefab()
    {
        // Each call makes a new trigger prefab, so every turret, mech and gun gets its own.
        var t = Build.Prefab("Trigger", typeof(TriggerUniversal));
        Skeleton(t, "Trigger", d => { d.AddAnimation("start", 0.5f); d.AddAnimation("pulse", 1f); d.AddAnimation("hit", 0.5f); d.AddAnimation("end", 0.5f); }, "Enemy", 20);
        // A 50 × 50 "Trigger" target that the player's spear must hit.
        Box<PolygonCollider2D>(t, 50f, 50f, "Trigger");
        Particles(t, "DestroyParticles");
        return t;
    }

    /// <summary>A laser turret above the stage: its Ray follows the turret's "bone2" (the laser head the script turns)
    /// and sweeps from straight down to the player; a trigger in front of the player stops it.</summary>
    static void LaserTurret(string name, int stage, int side = 0)
    {
        var p = PlayerPoint(stage);
        // With side 0 the turret hangs on the side the player faces: -1 on right stages, +1
        // otherwise. On 4.1 stage 3 that is +1, so the turret sits at 3620 + 680 = 4300, 550 above
        // the ground (y 350).
        if (side == 0) side = Array.IndexOf(RightStages, buildLevel + "_" + stage) >= 0 ? -1 : 1;   // the turret hangs ahead of the hero
        var t = Place(Build.Root(name, typeof(LaserTurret)), p.x + side * 680f, Ground(stage) + 550f);
        var skel = Skeleton(t, name, d =>
        {
            d.AddAnimation("before fire", 0.5f); d.AddAnimation("fire", 1f); d.AddAnimation("after fire", 0.5f); d.AddAnimation("hand on", 0.5f);
        }, "Enemy", 20);
        var lt = t.GetComponent<LaserTurret>();
        lt.levelStage = buildLevel + "_" + stage;
        // The angle from the turret to the player's x, 50 above his feet. For side +1, atan2(-500,
        // -680) is about -143.7°, so the sweep starts at -93.7°. For side -1 it ends at about
        // -36.3° and starts at -86.3°.
        float toPlayer = Mathf.Atan2(-500f, -side * 680f) * Mathf.Rad2Deg;
        lt.endRotation = toPlayer; lt.startRotation = toPlayer + side * 50f; lt.beginRotation = -90f; lt.rotationTime = 8f;
        // Firing delays: 2 s before the first shot and 6 s between shots. The RQ pair is shorter,
        // at 1 s and 4 s.
        lt.delayFirst = 2f; lt.delayNext = 6f; lt.delayFirstRQ = 1f; lt.delayNextRQ = 4f;
        lt.triggerPrefab = TriggerPrefab();
        // A 1000-long ray reaches past the player, who is about 844 away (√(680² + 500²)).
        TurretRay(t, skel, 1000f);
        // The trigger appears 330 towards the player and 400 below the turret, about halfway
        // between them and 150 above the ground.
        Place(Build.At(t, "InstantiateTriggerPoint"), -side * 330f, -400f);
        // Only episode 5 turrets get neon lights and a trigger platform.
        if (buildLevel[0] == '5')
        {
            TurretNeons(skel, 7);
            Skeleton(Build.At(t, "LaserTurretTriggerPlatform"), "LaserTurretTriggerPlatform", d =>
            {
                // Six platform slots, "Trigger_Neon" and then "Trigger_Neon2" to "Trigger_Neon6",
                // each defaulting to red.
                for (int i = 1; i <= 6; i++) { string slot = "Trigger_Neon" + (i == 1 ? "" : i.ToString()); d.AddSlot(slot, slot + "_Red", slot + "_Red", slot + "_Green", slot + "_Blue"); }
            }, "Enemy", 19);
        }
    }

    /// <summary>A neon city turret's lights: the slots "Turret_Neon", "Turret_Neon2", … red, with their colours in the
    /// turret's "NeonCity" skin, which its inspector sets.</summary>
    static void TurretNeons(SkeletonAnimation skel, int count)
    {
        // Slot names run "Turret_Neon", "Turret_Neon2", and so on up to count.
        for (int i = 1; i <= count; i++)
        {
            string slot = "Turret_Neon" + (i == 1 ? "" : i.ToString());
            // Each slot's red, green and blue attachments are added to the "NeonCity" skin of the
            // skeleton's shared data.
            skel.skeleton.Data.AddSkinAttachments("NeonCity", slot, slot + "_Red", slot + "_Green", slot + "_Blue");
            skel.skeleton.Data.AddSlot(slot, slot + "_Red");
        }
        // The skin is applied after all slots exist, so every slot can resolve its attachments.
        skel.skeleton.SetSkin("NeonCity");
    }

    /// <summary>A turret's Ray, off until it fires: it follows the laser head ("bone2") with a kill collider of the given length.</summary>
    static void TurretRay(GameObject t, SkeletonAnimation skel, float length)
    {
        // The ray follows "bone2" through a BoneFollower on the turret's skeleton.
        var ray = Build.At(t, "Ray", typeof(BoneFollower));
        var follow = ray.GetComponent<BoneFollower>();
        follow.skeletonRenderer = skel; follow.boneName = "bone2";
        // The offset of length / 2 makes the 12-high box start at the follower's origin and run
        // length along its x axis, from 0 to 1000 for a turret.
        Box<BoxCollider2D>(ray, length, 12f, "Laser", true, length / 2f, 0f);
        Build.Inactive(ray);
        // Laser hit and start particles exist but start hidden, like the ray.
        Build.Inactive(Particles(t, "Hit/LaserEndParticles").gameObject);
        Build.Inactive(Particles(t, "LaserHead/RayStart/LaserStartParticles").gameObject);
    }

    /// <summary>The snake mech of 3.2_2: it works, drops a boost from its jaws and is stopped by a trigger.</summary>
    static void SnakeMech(int stage)
    {
        // In 3.2 the mech stands 420 right of stage 2's camera (x 2420) on the floor.
        var m = Place(Build.Root("SnakeMech", typeof(SnakeMech)), CameraPoint(stage).x + 420f, Ground(stage));
        Skeleton(m, "SnakeMech", d =>
        {
            // "shooting" fires the "drop" event at 0.5 s.
            d.AddAnimation("start", 1f); d.AddAnimation("working", 2f); d.AddAnimation("shooting", 1f, (0.5f, "drop", 0)); d.AddAnimation("stop", 1f);
        }, "Enemy", 20);
        var sm = m.GetComponent<SnakeMech>();
        sm.triggerPrefab = TriggerPrefab();
        // The trigger mech sits at (-100, 200) on the mech. SnakeMech keeps its skeleton.
        sm.triggerMechSkeleton = Skeleton(Place(Build.At(m, "TriggerMech"), -100f, 200f), "TriggerMech", d => { d.AddAnimation("work", 1f); d.AddAnimation("stop", 1f); }, "Enemy", 19);
        // Boosts appear at the jaws point, and the stop trigger appears at (-150, 250).
        Place(Build.At(m, "JawsFollower/InstantiatePoint"), -80f, 150f);
        Place(Build.At(m, "InstantiateTriggerPoint"), -150f, 250f);
        sm.boostPrefab = BoostPrefab().GetComponent<Boost>();
    }

    /// <summary>The automatic harpoon gun: it opens, aims and shoots harpoons at the player until its trigger is hit.
    /// It stands where its steady shot (HarpoonGun.ChooseVelocity's third speed) falls on the hero's harpoon collider
    /// (40 up), the faster first shots flying over him; the three of 6.3 (numberOn6_3 1..3) stand one above another.</summary>
    static void HarpoonGunAutomatic(int stage, int numberOn6_3 = 0)
    {
        // A single gun stands 250 up. 6.3's guns 1 to 3 stand at 250, 350 and 450.
        float height = 250f + 100f * Mathf.Max(0, numberOn6_3 - 1);
        // The steady speed is 120 in 3.2 and 85 in 6.2. Any other level takes 90, 97 or 104 from
        // numberOn6_3, so it must pass 1 to 3.
        float steady = buildLevel == "3.2" ? 120f : buildLevel == "6.2" ? 85f : new[] { 90f, 97f, 104f }[numberOn6_3 - 1];
        // Setting the drop 5x²/v² equal to height - 40 gives x = v·√((h - 40) / 5). In 3.2: 120 ·
        // √42 ≈ 778. For 6.3's gun 3: 104 · √82 ≈ 942.
        float reach = steady * Mathf.Sqrt((height - 40f) / 5f);   // the harpoon drops 5·x²/v² (HarpoonBullet, gravity 10)
        // Single guns are named "HarpoonGunAutomatic"; 6.3's carry their number, for example
        // "HarpoonGunAutomatic2".
        var g = Place(Build.Root("HarpoonGunAutomatic" + (numberOn6_3 > 0 ? numberOn6_3.ToString() : ""), typeof(HarpoonGunAutomatic)),
            PlayerPoint(stage).x + reach, Ground(stage) + height);
        // The gun starts unrotated.
        g.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
        Skeleton(g, "HarpoonGun", d => { d.AddAnimation("open", 0.5f); d.AddAnimation("close", 0.5f); d.AddAnimation("shoot", 0.3f); }, "Enemy", 20);
        var gun = g.GetComponent<HarpoonGunAutomatic>();
        gun.numberOn6_3 = numberOn6_3;
        // Same delays as the laser turret: 2 s first and 6 s next, with the shorter RQ pair of 1 s
        // and 4 s.
        gun.delayFirst = 2f; gun.delayNext = 6f; gun.delayFirstRQ = 1f; gun.delayNextRQ = 4f;
        gun.triggerPrefab = TriggerPrefab();
        // The stop trigger appears 250 left of and 120 below the gun.
        Place(Build.At(g, "InstantiateTriggerPoint"), -250f, -120f);
        gun.harpoonbulletPrefab = HarpoonBulletPrefab();
    }
}
