// The LichtBoss fight of level 6.3: the lichtgod's head, his body and its twin, and the lichtgod himself,
// fought with the spear from the boss stage to the end of the game, through the host's level scene.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

public class LichtBossTests : GameTest
{
    /// <summary>Starts 6.3 at its boss stage (or a later one), as a saved stage (or a revenge) does, past the objectives card.</summary>
    static void StartAtBoss(string mode = "normal", bool plus = false, int stage = 5)
    {
        godSpears.Clear(); rocketsSeen.Clear();
        var slot = ((SavedData)Resources.Load("SavedData/NewSavedData")).slotFields;
        slot.lichtgodGender = "MaleGod"; slot.lichtgodGenderPlus = "FemaleGod";
        StartLevel("6.3", stage, mode, plus);
    }

    static Vector3 Hand() => GameObject.Find("Player/AimAnimation/SpeerFollower/SpeerAim").transform.position;
    static float HeroX() => GameObject.Find("Player").transform.position.x;

    /// <summary>The angle (degrees up) of the spear's parabola from the hero's hand through the point, on its side.</summary>
    static float AngleTo(Vector3 at, out bool left)
    {
        left = at.x < HeroX();
        return AngleFrom(HandToward(at.x), at);
    }

    /// <summary>A finger put down on the hero's right (or left) side, dragged up to turn the spear to the angle and held.</summary>
    static Vector2 Aim(float angle, bool left)
    {
        var p = new Vector2(left ? 420 : 1500, 500);
        float dragUp = (angle - SpearAngle()) / 0.125f;
        Engine.Touch(p, TouchPhase.Began); Engine.Step();
        for (int i = 1; i <= 5; i++) { Engine.Touch(p - new Vector2(0, 8f * i), TouchPhase.Moved); Engine.Step(); }
        for (int i = 1; i <= 10; i++) { Engine.Touch(p + new Vector2(0, -40f + (dragUp + 40f) * i / 10f), TouchPhase.Moved); Engine.Step(); }
        Engine.StepSeconds(0.7f - 16 / 60f);                 // the hold that gives the spear its full speed
        return p + new Vector2(0, dragUp);
    }

    static void Release(Vector2 finger) { Engine.Touch(finger, TouchPhase.Ended); Engine.Step(); Engine.StepSeconds(0.55f); }

    /// <summary>Throws through the target, leading it by its motion (not by a slow bob); false when out of reach or, asked
    /// to wait for it, while it jumps or hops.</summary>
    static bool ThrowAt(Transform target, bool still = false, float? atX = null)
    {
        Vector3 before = target.position;
        Engine.Step();
        if (target == null || (still && Mathf.Abs(target.position.y - before.y) > 1f)) return false;
        Vector3 v = target.position - before;
        if (Mathf.Abs(v.y) < 2f) v.y = 0f;
        var at = target.position + v * 60f * (0.8f + Mathf.Abs(target.position.x - Hand().x) / 1500f);
        if (atX != null) at = new Vector3(atX.Value, target.position.y, 0f);
        float angle = AngleTo(at, out bool left);
        if (float.IsNaN(angle)) return false;
        Release(Aim(angle, left));
        return true;
    }

    /// <summary>The nearest enabled collider with the tag, if any.</summary>
    static Transform Target(string tag)
        => Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && c.gameObject.activeInHierarchy && c.tag == tag && Mathf.Abs(c.transform.position.x - HeroX()) > 100f)
            .OrderBy(c => Mathf.Abs(c.transform.position.x - HeroX())).FirstOrDefault()?.transform;

    static readonly Dictionary<EyeRocket, float> rocketsSeen = new Dictionary<EyeRocket, float>();

    /// <summary>One move of the head and body phases: a powerball close to the hero, a rocket hovering before its dive,
    /// a weak point that shows (the head's hitpoint when the head is turned round, the body's opened hatch), any other
    /// powerball, the dragon's trigger once the head charges (the lichtcolumn rises in its way), a laser's collider,
    /// the body's switches.</summary>
    static void FightStep()
    {
        if (GM.Instance.getState() != GM.States.play) { Engine.StepSeconds(0.1f); return; }
        var head = GameObject.Find("LichtBoss/LichtBossHead");
        var hit = Target("LichtBoss");
        if (hit != null && hit.parent.name == "LichtBossHead" && Mathf.Abs(Mathf.DeltaAngle(hit.parent.eulerAngles.z, 180f)) > 30f) hit = null;
        var ball = Target("PowerBall");
        var near = ball != null && Mathf.Abs(ball.position.x - HeroX()) < 450f ? ball : null;
        foreach (var r in Object.FindObjectsOfType<EyeRocket>()) if (!rocketsSeen.ContainsKey(r)) rocketsSeen[r] = Time.time;
        var rockets = Object.FindObjectsOfType<EyeRocket>().Where(r => Time.time - rocketsSeen[r] > 1.4f).Select(r => r.transform.Find("Collider"))
            .Where(c => c.GetComponent<Collider2D>().enabled).Select(c => (c, at: c.position)).ToList();
        Transform rocket = null;
        if (rockets.Count > 0)
        {
            Engine.Step();
            rocket = rockets.Where(r => r.c != null && r.c.position == r.at).OrderBy(r => Mathf.Abs(r.at.x - HeroX())).Select(r => r.c).FirstOrDefault();
        }
        float start = GameObject.Find("LichtBoss/StartHeadPosition").transform.position.x;
        var trigger = head != null && head.transform.position.x > start - 5f ? null : Target("Trigger");   // once the head charges
        var t = near ?? rocket ?? hit ?? ball ?? trigger ?? Target("LichtBossLaser") ?? Target("LichtBossSwitch");
        float? atX = null;                                  // the reversing head slows to a stop back at its start
        if (t != null && t == hit && head != null && head.GetComponent<LichtBossHead>().lastAttack == "reverse")
            atX = start + t.position.x - head.transform.position.x;
        if (t == null || !ThrowAt(t, t.name == "HitpointCollider", atX)) Engine.StepSeconds(0.05f);
    }

    /// <summary>The lichtgod's three throws of a round (LichtBossPlayer.ThrowingRoutine: aim and speed).</summary>
    static readonly Vector2[] GodAims = { new Vector2(-0.8f, 1f), new Vector2(-1f, 0.7f), new Vector2(-1f, 0.4f) };
    static readonly float[] GodSpeeds = { 109.2f, 110f, 129f };
    static readonly HashSet<BulletMovement> godSpears = new HashSet<BulletMovement>();

    /// <summary>Where the lichtgod's k-th spear of a round passes x (its parabola from his hand).</summary>
    static Vector3 GodSpearAt(int k, float x)
    {
        var s = GameObject.Find("LichtBoss/LichtBossPlayer/SpeerFollower/Speer").transform.position;
        var d = GodAims[k].normalized;
        float a = (90f - Mathf.Atan2(d.x, d.y) * Mathf.Rad2Deg) * Mathf.Deg2Rad, cos = Mathf.Cos(a), cx = x - s.x;
        return new Vector3(x, s.y + Mathf.Tan(a) * cx - 10f / (2f * GodSpeeds[k] * GodSpeeds[k] * cos * cos) * cx * cx, 0f);
    }

    /// <summary>One move against the lichtgod: with his shield down, his kill collider; else a spear held aimed at where
    /// his next spear will pass ahead of the hero, let go when both will reach that point together.</summary>
    static void FightLichtgod(float ahead = 300f)
    {
        GameObject Kill() => GameObject.Find("LichtBoss/LichtBossPlayer/KillCollider");
        if (Kill() != null) { if (!ThrowAt(Kill().transform)) Engine.StepSeconds(0.05f); return; }
        var at = GodSpearAt(godSpears.Count % 3, HeroX() + ahead);
        float angle = AngleTo(at, out _);
        var finger = Aim(angle, false);
        float flight = (at.x - Hand().x) / (1500f * Mathf.Cos(angle * Mathf.Deg2Rad)) + 0.07f;
        for (int f = 0; f < 600 && GM.Instance.getState() == GM.States.play && Kill() == null; f++)
        {
            var god = Object.FindObjectsOfType<BulletMovement>().FirstOrDefault(b => b.lichtBossBullet && b.state == "flight" && !godSpears.Contains(b));
            if (god != null && ((at.x - god.StartPointX) / (god.velocity * god.angleCos) - god.t) / 10f <= flight) { godSpears.Add(god); break; }
            Engine.Step();
        }
        Engine.Touch(finger, TouchPhase.Ended); Engine.Step(2);        // the next spear is held at once
    }

    /// <summary>Spears the lichtgod's three spears out of the air and him, and strikes the hero's three kills: the game ends.</summary>
    static void KillTheLichtgod(Transform god)
    {
        var prompt = GameObject.Find("HUD").transform.Find("LichtBossKill").gameObject;
        for (int i = 0; i < 200 && GM.Instance.getState() == GM.States.play; i++) FightLichtgod();
        Assert.Equal(3, godSpears.Count);                      // three spears out of the air dropped his shield
        Assert.Equal(GM.States.moveStage, GM.Instance.getState());
        Assert.StartsWith("endgame lichtgod", god.GetComponent<Spine.Unity.SkeletonAnimation>().state.GetCurrent(0).ToString());   // hit: his final hit, then the loop before the kill
        var end = Find("EndMenu").GetComponent<EndMenu>();
        for (int presses = 0; presses < 3; presses++)
        {
            StepUntil(() => prompt.activeSelf, 15f);
            Assert.True(prompt.activeSelf);                     // the hero's kill freezes until the player strikes
            Press(KeyCode.JoystickButton0);
            Assert.False(prompt.activeSelf);
        }
        StepUntil(() => end.enabled, 10f);
        Assert.True(end.enabled);
    }

    [Fact]
    public void ARevengeOnTheLichtgodsStageBringsHimBackWithHisShieldAndSpears()
    {
        StartAtBoss(stage: 7);
        StepUntil(() => GM.Instance.getState() == GM.States.death, 15f);
        Assert.Equal(GM.States.death, GM.Instance.getState());       // his spears come down on a hero who stands still
        Engine.StepSeconds(1f);
        Click("HUD/Revenge");
        Engine.Step();
        Assert.Equal(7, GM.Instance.getStageId());
        var god = Find("LichtBoss/LichtBossPlayer").transform;
        Assert.True(god.Find("Shield").GetComponent<Collider2D>().enabled);
        var speer = Find("Player/SpeerFollower/Speer").GetComponent<Speer>();
        StepUntil(() => !speer.levelStartAnimation, 3f);              // the hero's level start, while the lichtgod throws his first spear
        FightLichtgod(100f);                                          // met close to the hero
        KillTheLichtgod(god);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheLichtgodLosesHisHeadHisBodyAndHisShieldAndTheGameEnds()
    {
        StartAtBoss();
        var boss = Find("LichtBoss").GetComponent<LichtBoss>();
        var head = boss.transform.Find("LichtBossHead");
        Assert.True(head.gameObject.activeSelf);                // a saved boss stage starts the head's attacks at once
        Assert.Equal(4, boss.hitsOverallMax);
        Assert.Equal(1f, BossBar());
        for (int i = 0; i < 1500 && GM.Instance.getStageId() == 5; i++)
        {
            Assert.NotEqual(GM.States.death, GM.Instance.getState());
            FightStep();
        }
        Assert.True(head == null);                              // the last hit sends it off and destroys it
        Assert.Equal(6, GM.Instance.getStageId());             // after the run to the body and its showoff
        Assert.Equal(1f, BossBar(), 3);                        // refilled by the showoff's smoke
        Assert.Equal(5, boss.hitsOverallBody);
        var body = boss.transform.Find("LichtBossBody");
        for (int i = 0; i < 1500 && boss.hitsOverallBody > 3; i++)
        {
            Assert.NotEqual(GM.States.death, GM.Instance.getState());
            FightStep();
        }
        StepUntil(() => GameObject.Find("LichtBoss/LichtBossBody(Clone)") != null, 3f);
        var twin = Find("LichtBoss/LichtBossBody(Clone)");     // two hits split off the twin, which takes the switches
        Assert.True(twin.transform.Find("Chest/Switch1").gameObject.activeSelf);
        Assert.False(body.Find("Chest/Switch1").gameObject.activeSelf);
        var skeleton = body.GetComponent<Spine.Unity.SkeletonAnimation>().skeleton;   // and the body shows both its triggers off
        Assert.Equal("bottom_trigger_off", skeleton.FindSlot("bottom_trigger").attachment?.ToString());
        Assert.Null(skeleton.FindSlot("top_trigger").attachment);
        for (int i = 0; i < 1500 && boss.hitsOverallBody > 0; i++)
        {
            Assert.NotEqual(GM.States.death, GM.Instance.getState());
            FightStep();
        }
        Assert.Equal(0f, BossBar(), 3);
        var bodyState = body.GetComponent<Spine.Unity.SkeletonAnimation>().state;
        StepUntil(() => bodyState.GetCurrent(0)?.ToString() == "lichtboss death", 3f);
        Assert.Equal("lichtboss death", bodyState.GetCurrent(0).ToString());
        StepUntil(() => GM.Instance.getStageId() == 7, 30f);    // 8 s of dying, then the run to the lichtgod and his showoff
        Assert.Equal(GM.States.play, GM.Instance.getState());
        var god = boss.transform.Find("LichtBossPlayer");
        Assert.True(god.GetComponent<MeshRenderer>().enabled);  // shown by his showoff
        KillTheLichtgod(god);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheHeadsLaserSweepsToAHeroWhoDoesNotStopItAndBurnsHim()
    {
        StartAtBoss();
        var hit = Find("LichtBoss/HitHead").transform;
        var ray = hit.parent.Find("RayHead").gameObject;
        StepUntil(() => ray.activeSelf, 3f);                          // the first attack: the head turns down and fires
        Engine.StepSeconds(0.2f);
        float first = hit.position.x;
        StepUntil(() => GM.Instance.getState() == GM.States.death, 8f);
        Assert.Equal(GM.States.death, GM.Instance.getState());
        Assert.True(first - hit.position.x > 100f);               // the beam's end came along the ground to the hero
        Assert.Equal("die powerball 1", Find("Player").GetComponent<Spine.Unity.SkeletonAnimation>().state.GetCurrent(0).ToString());
        Engine.StepSeconds(3f);
        Assert.True(Find("HUD/Revenge").activeSelf);
    }

    [Theory]
    [InlineData("normal", true, 5, 4.5f, 150f)]      // Plus: more hits, a faster laser; the balls keep the prefab's speed outside hardcore
    [InlineData("hardcore", false, 5, 4f, 220f)]     // RQ: the head's balls fly at the RQ speed
    [InlineData("hardcore", true, 6, 3.5f, 260f)]    // RQ Plus: its own counts and speeds
    public void TheHeadTakesTheHitsAndShootsTheBallsOfItsMode(string mode, bool plus, int hits, float laserTime, float ballSpeed)
    {
        StartAtBoss(mode, plus);
        var boss = Find("LichtBoss").GetComponent<LichtBoss>();
        Assert.Equal(hits, boss.hitsOverallMax);              // the mode's set replaces the normal one before the fight starts
        Assert.Equal(laserTime, boss.headLaserMovementTime);
        PowerBall ball = null;
        for (int i = 0; i < 600 && (ball == null || BossBar() == 1f); i++)
        {
            Assert.NotEqual(GM.States.death, GM.Instance.getState());
            FightStep();
            ball = ball ?? Object.FindObjectOfType<PowerBall>();
        }
        Assert.Equal(1f - 1f / hits, BossBar(), 3);            // one hit on the knocked-back head's hitpoint
        Assert.Equal(ballSpeed, ball.speed);
        Assert.Empty(Engine.Exceptions);
    }
}
