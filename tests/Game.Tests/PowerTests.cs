// The ten Licht powers: the power slots and their HUD, each power used in a level from the spear and seen
// to act, the first-play tutorial, the gamepad tutorial panels and the lesson of a newly bought power.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

public class PowerTests : GameTest
{
    static SlotFields Slot() => ((SavedData)Resources.Load("SavedData/NewSavedData")).slotFields;

    /// <summary>A player past the tutorial with these powers (name, level) bought, learned and equipped by their shop type.</summary>
    static void Equip(params (string name, int level)[] powers)
    {
        var slot = Slot();
        slot.slot = 1; slot.gender = "Male"; slot.tutorialCompleted = true;
        var shop = SimpleJSON.JSON.Parse(Resources.Load<TextAsset>("PowerupShop").text);
        foreach (var (name, level) in powers)
        {
            slot.powers.Add(new Power(name, level) { isLearned = true });
            string type = shop[name]["type"].Value;
            if (type == "attack") slot.equippedPowerAttack = name;
            else if (type == "uber") slot.equippedPowerUber = name;
            else slot.equippedPowerDefence = name;
        }
        if (!slot.powers.Exists(p => p.powerName == "Multiplikation")) slot.powers.Add(new Power("Multiplikation", 1) { isLearned = true });   // every hero has it
    }

    /// <summary>Loads the level past its objectives card and the hero's start.</summary>
    static void StartLevel(string level)
    {
        Load("Level_" + level);
        Engine.StepSeconds(0.5f);
        Engine.PressKey(KeyCode.Space); Engine.Step(); Engine.ReleaseKey(KeyCode.Space);
        Engine.StepSeconds(2f);
    }


    static Enemy[] Wave() => NewSpawnManager.NSM.enemiesTransform.GetComponentsInChildren<Enemy>(true);

    static float Fill(int slot) => Find("HUD/PlayerBar/SmallBar/Powerup " + slot + "/Overlay").GetComponent<Image>().fillAmount;

    static int Count<T>() where T : Object => Object.FindObjectsOfType<T>().Length;

    static Powerup Slot(int n) => PM.Instance.powerupData[n];

    [Fact]
    public void PowerSlotsComeFromTheSaveAndTheShopAndShowTheirCooldownsOnTheHud()
    {
        Equip(("Multiplikation", 2), ("LichtRay", 1), ("LichtOrb", 1));
        StartLevel("1.1");
        Assert.Equal(new[] { "Multiplikation:7", "LichtRay:30", "LichtOrb:25" }, PM.Instance.powerupData.Values.Select(p => p.name + ":" + p.cooldown));
        var hud = Find("HUD").GetComponent<HUD>();
        Assert.Same(hud.lichtRay, Find("HUD/PlayerBar/SmallBar/Powerup 1").GetComponent<Image>().sprite);
        var wave = Wave();
        StepUntil(() => wave[0].gameObject.activeSelf && wave[0].transform.position.x < 400f, 10);
        Throw(60f); Engine.StepSeconds(0.15f);
        Press(KeyCode.A);                                   // the attack slot: the spear in flight splits in three
        Assert.Equal(1f, Fill(0));
        StepUntil(() => wave[1].gameObject.activeSelf, 5);
        Press(KeyCode.S);                                   // the uber slot: the ray sweeps the stage
        Engine.StepSeconds(0.7f);
        Assert.True(wave[0].isDead && wave[1].isDead);
        Assert.Equal("cooldown", Slot(1).state);
        Press(KeyCode.S);                                   // cooling down: nothing comes out
        Assert.Null(GameObject.Find("LichtRay"));
        Engine.StepSeconds(6.3f);
        Assert.Equal(0.77f, Fill(1), 1);                  // 7 of the ray's 30 s gone, the overlay shrinks with them
        Assert.Equal("ready", Slot(0).state);             // the attack's 7 s are over: its slot flashes ready
        Assert.Equal(0f, Fill(0));
        Assert.True(Find("HUD/PlayerBar/SmallBar/Powerup 0/CooldownParticles").GetComponent<ParticleSystem>().isPlaying);
        Press(KeyCode.D);                                   // the defence slot: a 5 s shield, then its 25 s cooldown
        Assert.Equal("usage", Slot(2).state);
        Assert.Equal(0f, Fill(2));
        var blink = Find("HUD/PlayerBar/SmallBar/Powerup 2/OverlayBlink").GetComponent<Image>();
        Engine.StepSeconds(0.2f);
        Assert.Equal(1f, blink.color.a, 2);               // lit while the shield lasts
        Engine.StepSeconds(4.9f);
        Assert.Equal("cooldown", Slot(2).state);
        Assert.Equal(1f, Fill(2), 1);
        Assert.Equal(0f, blink.color.a, 2);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>Powers that strike enemies: used (after a throw for the spear powers) when the first walker is near
    /// enough, each kills it for 100 (PowerUpCollision / the spear) and goes into its cooldown when its effect ends.</summary>
    [Theory]
    [InlineData("Multiplikation", 1, KeyCode.A, 400f)]
    [InlineData("LichtHammer", 3, KeyCode.A, 400f)]
    [InlineData("LichtGun", 3, KeyCode.A, 400f)]
    [InlineData("LichtRay", 1, KeyCode.S, 400f)]
    [InlineData("LichtColumn", 3, KeyCode.S, 180f)]
    [InlineData("LichtOrb", 1, KeyCode.D, -150f)]
    [InlineData("LichtWall", 1, KeyCode.D, 0f)]
    public void APowerUsedInALevelKillsTheNextWalkerAndEndsOnTime(string power, int level, KeyCode key, float whenAt)
    {
        Equip((power, level));
        StartLevel("1.1");
        var first = Wave()[0];
        StepUntil(() => first.gameObject.activeSelf && first.transform.position.x < whenAt, 20);
        if (power == "Multiplikation" || power == "LichtHammer") { Throw(60f); Engine.StepSeconds(0.15f); }
        Press(key);
        int slot = key == KeyCode.A ? 0 : key == KeyCode.S ? 1 : 2;
        Assert.NotEqual("ready", Slot(slot).state);
        if (power == "Multiplikation") Assert.Equal(3, Count<BulletMovement>());        // the spear split in three
        if (power == "LichtHammer") Assert.True(Object.FindObjectOfType<BulletMovement>().lichtHammer);
        StepUntil(() => first == null || first.isDead, 6);
        Assert.True(first == null || first.isDead, power + " did not kill");
        Assert.True(GM.Instance.getStageScore() >= 100);
        float duration = Slot(slot).duration;              // 0 for the action powers
        Engine.StepSeconds(Mathf.Max(duration, 3f) + 0.5f);   // a column lives 3 s
        Assert.Equal("cooldown", Slot(slot).state);
        Assert.Null(GameObject.Find("LichtRay"));
        Assert.Null(GameObject.Find("LichtColumn"));
        Assert.False(Find("Player/Shield").GetComponent<PolygonCollider2D>().enabled);
        int spears = Count<BulletMovement>();
        Engine.StepSeconds(0.5f);
        Assert.True(Count<BulletMovement>() <= spears);     // the gun has stopped
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>The powers that change time or the score rules: SuperHeiss slows the game to a third for a quarter of its
    /// shop duration, LichtPunkte raises the multiplier's cap for its duration, LichtRein slows the game to a tenth
    /// while its rain falls. Each gives everything back at its end.</summary>
    [Theory]
    [InlineData("SuperHeiss", KeyCode.D)]
    [InlineData("LichtPunkte", KeyCode.D)]
    [InlineData("LichtRein", KeyCode.S)]
    public void ATimedPowerChangesTheGameAndGivesItBackAtItsEnd(string power, KeyCode key)
    {
        Equip((power, 1));
        StartLevel("1.1");
        Press(key);
        var blur = Camera.main.GetComponent<UnityStandardAssets.ImageEffects.MotionBlur>();
        if (power == "SuperHeiss")
        {
            Assert.True(GM.Instance.getSuperHeiss());
            Assert.Equal(1f / 3f, Time.timeScale, 3);
            Assert.True(blur.enabled);
            Engine.StepSeconds(1.5f * 3f + 0.1f);           // 6 s / 4 of game time at a third of the speed
            Assert.False(GM.Instance.getSuperHeiss());
            Assert.False(blur.enabled);
        }
        else if (power == "LichtPunkte")
        {
            Assert.Equal(2, GM.Instance.getLichtPunkte());
            Engine.StepSeconds(6.1f);
            Assert.Equal(1, GM.Instance.getLichtPunkte());
            Assert.Equal("cooldown", Slot(2).state);
        }
        else
        {
            Assert.Equal(0.1f, Time.timeScale, 3);
            Assert.NotNull(GameObject.Find("LichtRein/LichtReinParticles"));
            Engine.StepSeconds(1f);
            Assert.NotNull(GameObject.Find("LichtRein"));
            Engine.StepSeconds(5f);
            Assert.Null(GameObject.Find("LichtRein"));      // the rain is gone after its 5 s
        }
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheLichtRainKillsTheWalkersUnderIt()
    {
        Equip(("LichtRein", 1));
        StartLevel("1.1");
        var first = Wave()[0];
        StepUntil(() => first.gameObject.activeSelf && first.enemySkeleton != null && first.transform.position.x < Camera.main.transform.position.x + 400f, 20);
        Press(KeyCode.S);
        Engine.StepSeconds(6f);
        Assert.True(first.isDead);
        Assert.True(GM.Instance.getStageScore() >= 100);
    }

    /// <summary>A power bought in the shop starts unlearned: the next level holds its start for the lesson (name, how to
    /// use it, the fingers' gesture), a tap closes it and the stage starts with the power learned.</summary>
    [Fact]
    public void ABoughtPowerIsTaughtAtTheNextLevelAndATapClosesTheLesson()
    {
        Equip(("LichtRay", 1));
        Slot().powers[0].isLearned = false;
        StartLevel("1.1");
        Assert.Equal(GM.States.moveStage, GM.Instance.getState());
        Assert.True(GM.Instance.getTutorial());
        Assert.Equal("Licht Ray", Find("StartPointsAtStage/TutorialTouch/Frame/PowerName").GetComponent<TMPro.TextMeshPro>().text);
        Assert.Equal("swipe right", Find("StartPointsAtStage/TutorialTouch/FingerLeft/FingerLeftAnimation").GetComponent<Spine.Unity.SkeletonAnimation>().state.GetCurrent(0).ToString());
        Assert.True(Slot().powers[0].isLearned);
        Assert.Equal(0, Count<Enemy>());                    // no walker while the lesson runs
        var tap = GameObject.Find("StartPointsAtStage/TutorialTouch/Frame").transform.Find("ConfirmationTap").gameObject;
        StepUntil(() => tap.activeSelf, 5);                // "tap to proceed" comes last
        Engine.Touch(new Vector2(900, 500), TouchPhase.Began); Engine.Step();
        Engine.Touch(new Vector2(900, 500), TouchPhase.Ended); Engine.Step();
        Engine.StepSeconds(1.6f);
        Assert.False(GM.Instance.getTutorial());
        Assert.Equal(GM.States.play, GM.Instance.getState());
        Assert.Null(GameObject.Find("StartPointsAtStage/TutorialTouch"));
        Assert.NotNull(Camera.main.transform.Find("StageNumber(Clone)"));
        Engine.StepSeconds(1.5f);
        Assert.True(Wave()[0].gameObject.activeSelf);      // the stage's first walker comes
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>Throws a full-strength spear (150, gravity 10) on the parabola through the target's centre.</summary>
    static void ThrowAt(Vector3 target)
    {
        var aim = Find("Player/AimAnimation/SpeerFollower/SpeerAim").transform.position;
        Throw((AngleFrom(aim, target) - SpearAngle()) / 0.125f);
    }

    static string Tag(int target) => Find("StartPointsAtStage/TrispeerTotem/TotemFollower/Target" + target).tag;

    static Vector3 Target(int n) => Find("StartPointsAtStage/TrispeerTotem/TotemFollower/Target" + n).transform.position;

    /// <summary>A first play (a new slot: Multiplikation only, tutorial not done) loads the level into the tutorial.</summary>
    static void StartFirstPlay()
    {
        var slot = Slot();
        slot.SlotReset(1);
        slot.slot = 1; slot.gender = "Male";
        Load("Level_1.1");
        Engine.StepSeconds(0.5f);
        Press(KeyCode.Space);
    }

    [Fact]
    public void TheFirstPlayTeachesTheTotemTargetsTheTripleSpearAndTheSensitivityThenStartsTheStage()
    {
        StartFirstPlay();
        StepUntil(() => GameObject.Find("StartPointsAtStage/TrispeerTotem") != null && Tag(1) == "TutorialTarget", 8);    // the totem rises, its first target lights
        Assert.True(GM.Instance.getTutorial());
        Assert.NotNull(GameObject.Find("StartPointsAtStage/Tutorial/Aim + Shooting"));
        Assert.Equal("TutorialTarget", Tag(1));
        Assert.Equal(0, Count<Enemy>());                   // no walkers during the tutorial
        Press(KeyCode.Space);                                // no skip before the triple spear
        Assert.True(GM.Instance.getTutorial());
        ThrowAt(Target(2)); Engine.StepSeconds(1.5f);      // out of order: the second target is not lit yet
        Assert.Equal("TutorialTarget", Tag(1));
        for (int t = 1; t <= 3; t++)
        {
            ThrowAt(Target(t)); Engine.StepSeconds(1.5f);
            if (t < 3) Assert.Equal("TutorialTarget", Tag(t + 1));
        }
        Assert.NotNull(GameObject.Find("StartPointsAtStage/Tutorial/TrispeerNew"));
        Engine.StepSeconds(1f);
        Assert.Equal(new[] { "TutorialTarget", "TutorialTarget", "TutorialTarget" }, new[] { Tag(1), Tag(2), Tag(3) });
        ThrowAt(Target(2)); Engine.Step(8);
        Press(KeyCode.A);                                    // the triple spear hits the lit totem
        Assert.Equal(3, Object.FindObjectsOfType<BulletMovement>().Count(b => b.state == "flight"));
        Engine.StepSeconds(1.5f);
        Assert.True(SpawnSystem.SS.skipEnabled);
        Assert.NotNull(GameObject.Find("StartPointsAtStage/Tutorial/Sensitivity"));
        Click("StartPointsAtStage/Tutorial/Sensitivity/Text 2/Right");
        Assert.Equal((ControllerManager.Instance.GetSensitivityTouch()).ToString("F1"), Find("StartPointsAtStage/Tutorial/Sensitivity/Text 2/Option").GetComponent<Text>().text);
        Engine.StepSeconds(4.5f);
        Click("StartPointsAtStage/Tutorial/SensitivityDone/Next");
        Engine.StepSeconds(1.5f);
        Assert.NotNull(GameObject.Find("StartPointsAtStage/Tutorial/End msg"));
        Engine.StepSeconds(3.2f);
        Press(KeyCode.Space);                                // the end message may be skipped after 3 s
        Assert.False(GM.Instance.getTutorial());
        Assert.Null(GameObject.Find("StartPointsAtStage/TrispeerTotem"));
        Assert.Equal(0, GM.Instance.getStageScore());
        Assert.Equal("Multiplikation", PM.Instance.powerupData[0].name);   // the slot from the save again
        Engine.StepSeconds(1.5f);
        var first = Wave()[0];
        Assert.True(first.gameObject.activeSelf);           // the first stage begins
        Engine.StepSeconds(1.5f);                           // (and is not started a second time when the end message would have ended)
        Assert.Same(first, Wave()[0]);
        Assert.Single(Camera.main.GetComponentsInChildren<Spine.Unity.SkeletonAnimation>(), x => x.name.StartsWith("StageNumber"));
        Assert.Empty(Engine.Exceptions);

        ClearWave();                                        // the second stage saves the slot: tutorial done, its power learned
        StepUntil(() => GM.Instance.getStageId() == 2, 25);
        Restart();
        Load("Menu");
        var saved = ((SavedData)Resources.Load("SavedData/NewSavedData1")).slotFields;
        Assert.True(saved.tutorialCompleted && saved.powers.Single().isLearned);
        ((SavedData)Resources.Load("SavedData/NewSavedData")).slotFields = saved;
        StartLevel("1.1");
        Assert.False(GM.Instance.getTutorial());            // no lesson for the power the tutorial taught
        Assert.Equal(GM.States.play, GM.Instance.getState());
    }

    /// <summary>On a pad: the stick turns the aim (2.5 degrees a frame at sensitivity 5), A held and released throws.</summary>
    static void PadThrowAt(Vector3 target)
    {
        var aim = Find("Player/AimAnimation/SpeerFollower/SpeerAim").transform.position;
        float turn = AngleFrom(aim, target) - SpearAngle();
        Engine.PressKey(KeyCode.JoystickButton0); Engine.Step();
        for (; Mathf.Abs(turn) > 0.01f; turn -= Mathf.Clamp(turn, -2.5f, 2.5f)) { Engine.SetAxis("Vertical", Mathf.Clamp(turn / 2.5f, -1f, 1f)); Engine.Step(); }
        Engine.SetAxis("Vertical", 0f);
        Engine.StepSeconds(0.7f);
        Engine.ReleaseKey(KeyCode.JoystickButton0); Engine.Step();
    }

    static Color PanelColor(string path) => Find("StartPointsAtStage/Tutorial/TutorialGamePad/" + path).GetComponent<Image>().color;

    [Fact]
    public void OnAPadTheTutorialShowsItsPanelsAndSkipsTheSensitivityScreen()
    {
        PlayerPrefs.SetString("controller", "GAMEPAD");
        PlayerPrefs.SetFloat("padSensitivityY", 5f);
        StartFirstPlay();
        Engine.StepSeconds(4f);
        Assert.Null(GameObject.Find("StartPointsAtStage/Tutorial/Aim + Shooting"));     // no touch panel on a pad
        Assert.Equal(1f, PanelColor("Throw/Step1").a, 1);                                     // the throw panel fades in step by step
        Assert.True(PanelColor("Throw/Step2").a < 1f);
        StepUntil(() => GameObject.Find("StartPointsAtStage/TrispeerTotem") != null && Tag(1) == "TutorialTarget", 8);
        for (int t = 1; t <= 3; t++) { PadThrowAt(Target(t)); Engine.StepSeconds(1.5f); }
        Assert.Null(GameObject.Find("StartPointsAtStage/Tutorial/TutorialGamePad/Throw"));  // faded out after the second target
        Engine.StepSeconds(6f);                            // the triple spear panel's seven fades
        Assert.Equal(1f, PanelColor("Trispeer/Step3").a, 2);
        PadThrowAt(Target(2)); Engine.Step(8);
        Press(KeyCode.JoystickButton2);                      // X: the triple spear
        Engine.StepSeconds(2.5f);
        Assert.Null(GameObject.Find("StartPointsAtStage/Tutorial/TutorialGamePad/Trispeer"));
        Assert.Null(GameObject.Find("StartPointsAtStage/Tutorial/Sensitivity"));
        Assert.NotNull(GameObject.Find("StartPointsAtStage/Tutorial/End msg"));
        Engine.StepSeconds(5f);
        Assert.False(GM.Instance.getTutorial());
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>A stage cleared gives every cooling power back; a revenge keeps the slots (and, as nothing in src/ calls
    /// PM.SavePowerupDurationStage, gives them back ready).</summary>
    [Fact]
    public void PowersComeBackAfterAStageAndStayAfterARevenge()
    {
        Equip(("LichtWall", 3));
        StartLevel("1.1");
        var wave = Wave();
        StepUntil(() => wave[0].gameObject.activeSelf && wave[0].transform.position.x < -100f, 20);
        Press(KeyCode.D);                                    // a 9 s wall takes the whole first wave
        StepUntil(() => GM.Instance.getStageId() == 2, 25);
        Assert.Equal(2, GM.Instance.getStageId());
        Engine.StepSeconds(1f);
        Assert.Equal("ready", Slot(2).state);              // its 21 s cooldown is cut short by the stage's end
        Assert.Equal(0f, Fill(2));

        Press(KeyCode.D);
        StepUntil(() => GM.Instance.getState() == GM.States.death, 30);
        Engine.StepSeconds(1f);
        Click("HUD/Revenge");
        Engine.StepSeconds(1f);
        Assert.Equal("LichtWall", Slot(2).name);           // the slot is kept over the stage's restart
        Assert.Equal("ready", Slot(2).state);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>Besides a/s/d: on a pad X, Y and B use the attack, uber and defence slots; on touch two fingers use the
    /// attack, a fast swipe up the LichtColumn, a tap on the hero the defence.</summary>
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void PadButtonsAndTouchGesturesUseTheirSlots(bool pad)
    {
        if (pad) PlayerPrefs.SetString("controller", "GAMEPAD");
        Equip(("LichtGun", 1), ("LichtColumn", 1), ("LichtPunkte", 1));
        StartLevel("1.1");
        if (pad) Press(KeyCode.JoystickButton2);
        else
        {
            Engine.Touch(new Vector2(1500, 500), TouchPhase.Began, 0); Engine.Step();
            Engine.Touch(new Vector2(1600, 500), TouchPhase.Began, 1); Engine.Step();
            Engine.Touch(new Vector2(1500, 500), TouchPhase.Ended, 0); Engine.Touch(new Vector2(1600, 500), TouchPhase.Ended, 1); Engine.Step();
        }
        Assert.Equal("usage", Slot(0).state);              // the gun fires
        Engine.StepSeconds(2.5f);
        if (pad) Press(KeyCode.JoystickButton3);
        else
        {
            var p = new Vector2(1500, 200);
            Engine.Touch(p, TouchPhase.Began); Engine.Step();
            for (int i = 1; i <= 8; i++) { Engine.Touch(p + new Vector2(0, 40 * i), TouchPhase.Moved); Engine.Step(); }
            Engine.Touch(p + new Vector2(0, 320), TouchPhase.Ended); Engine.Step();
        }
        Assert.Equal("cooldown", Slot(1).state);
        Engine.Step(2);
        Assert.NotNull(GameObject.Find("LichtColumn"));
        if (pad) Press(KeyCode.JoystickButton1);
        else
        {
            Vector2 hero = Camera.main.WorldToScreenPoint(Find("Player/DefenceCollider").GetComponent<Collider2D>().bounds.center);
            Engine.Touch(hero, TouchPhase.Began); Engine.Step();
            Engine.Touch(hero, TouchPhase.Ended); Engine.Step();
        }
        Assert.Equal(2, GM.Instance.getLichtPunkte());
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>At a boss the powers are off: a death there and its revenge leave every slot disabled (no cooldown runs).</summary>
    [Fact]
    public void OnABossStageARevengeSwitchesThePowersOff()
    {
        Equip(("LichtRay", 1), ("LichtWall", 1));
        var slot = Slot();
        slot.stageData.levelName = "1.2"; slot.stageData.stageNumber = 5; slot.stageData.isPlus = false;
        StartLevel("1.2");                                 // a saved stage: the viking king's
        Assert.True(GM.Instance.isBossStage());
        StepUntil(() => GM.Instance.getState() == GM.States.death, 60);
        Engine.StepSeconds(1f);
        Click("HUD/Revenge");
        Engine.StepSeconds(1f);
        Assert.Equal("disabled", Slot(1).state);
        Assert.Equal("disabled", Slot(2).state);
        Engine.StepSeconds(2f);
        Assert.Equal(1f, Fill(2));                         // the overlay stays full
        Press(KeyCode.S);
        Assert.Null(GameObject.Find("LichtRay"));
    }
}
