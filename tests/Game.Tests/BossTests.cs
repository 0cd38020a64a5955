// The boss fights: each boss fought from its stage to its death with the spear, through the host's level scenes.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

public class BossTests : GameTest
{
    /// <summary>A finger put down on the hero's right (or left) side, dragged up (aims higher) and held, then lifted: one spear.</summary>
    static void Throw(float dragUp, bool left = false, float hold = 0.7f)
    {
        var p = new Vector2(left ? 420 : 1500, 500);
        Engine.Touch(p, TouchPhase.Began); Engine.Step();
        for (int i = 1; i <= 5; i++) { Engine.Touch(p - new Vector2(0, 8f * i), TouchPhase.Moved); Engine.Step(); }   // a stretch even when the aim is right
        for (int i = 1; i <= 10; i++) { Engine.Touch(p + new Vector2(0, -40f + (dragUp + 40f) * i / 10f), TouchPhase.Moved); Engine.Step(); }
        Engine.StepSeconds(hold - 16 / 60f);
        Engine.Touch(p + new Vector2(0, dragUp), TouchPhase.Ended); Engine.Step();
    }

    /// <summary>Throws along the spear's parabola through the target's centre (leading it by its motion), on the side it
    /// is; false when out of reach (or, asked to wait for it, while it moves).</summary>
    static bool ThrowAt(Transform target, bool still = false)
    {
        bool left = target.position.x < GameObject.Find("Player").transform.position.x;
        var aim = HandToward(target.position.x);
        Vector3 before = target.position;
        Engine.Step();
        if (still && target != null && target.position != before) return false;   // wait until it stands still
        Vector3 at = target.position + (target.position - before) * 60f * (0.8f + Mathf.Abs(target.position.x - aim.x) / 1500f);
        float angle = AngleFrom(aim, at);
        if (float.IsNaN(angle)) return false;
        Throw((angle - SpearAngle()) / 0.125f, left);
        Engine.StepSeconds(still ? 0.2f : 0.6f);
        return true;
    }

    [Fact]
    public void ThePinguinVikingKingLosesHisHelmetThenDiesOfHitsToTheBrain()
    {
        StartLevel("1.2", 5);
        var king = Find("Boss").GetComponent<PinguinVikingKing>();
        Assert.True(king.enabled);
        Assert.True(GM.Instance.getBossRevenge());
        Assert.Equal(1f, BossBar());
        Find("HUD/BossBar");                               // the boss bar is up from the start of a revenge
        Engine.StepSeconds(5f);
        var helmet = king.transform.Find("HelmetCollider");
        for (int i = 0; i < 40 && king.transform.Find("HelmetCollider") != null; i++)
            ThrowAt(helmet);
        Assert.Equal(0, king.helmetHits);                  // three on the helmet knock it off: 3 of the 8 hits
        Assert.Equal(0.625f, BossBar(), 3);
        var brain = king.transform.Find("BrainCollider");
        for (int i = 0; i < 40 && !king.isDead; i++)
            ThrowAt(brain);
        Assert.True(king.isDead);
        Assert.Equal(0f, BossBar(), 3);
        Engine.StepSeconds(8f);
        Assert.True(Find("EndMenu").GetComponent<EndMenu>().enabled);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void InHardcoreTheKingTakesTenHitsAndShootsFaster()
    {
        StartLevel("1.2", 5, "hardcore");
        var king = Find("Boss").GetComponent<PinguinVikingKing>();
        Engine.StepSeconds(5f);
        ThrowAt(king.transform.Find("HelmetCollider"));
        Assert.Equal(3, king.helmetHits);                  // the RQ set: 4 helmet and 6 brain hits, a tenth of the bar each
        Assert.Equal(6, king.brainHits);
        Assert.Equal(0.9f, BossBar(), 3);
        var ball = UnityEngine.Object.FindObjectsOfType<PowerBall>();
        Assert.NotEmpty(ball);
        Assert.All(ball, b => Assert.Equal(350f, b.speed));
    }

    /// <summary>The nearest enabled collider with the tag on either side of the hero, if any.</summary>
    static Transform Target(string tag, float closest = 150f)
    {
        float x = GameObject.Find("Player").transform.position.x;
        return UnityEngine.Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && c.tag == tag && Mathf.Abs(c.transform.position.x - x) > closest)
            .OrderBy(c => Mathf.Abs(c.transform.position.x - x)).FirstOrDefault()?.transform;
    }

    /// <summary>The head of a living chicken dragon of the serpent's near the hero, if any.</summary>
    static Transform Chicken() => UnityEngine.Object.FindObjectsOfType<ChickenDragon>()
        .FirstOrDefault(c => !c.isDead && c.transform.Find("HeadCollider").gameObject.activeSelf && Mathf.Abs(c.transform.position.x - 8000f) < 600f)?.transform.Find("HeadCollider");

    [Fact]
    public void TheSeaSerpentLosesASegmentAHitAndDiesBittenInTheMouth()
    {
        StartLevel("2.2", 5);
        var serpent = Find("SeaSerpent").GetComponent<SeaSerpent>();
        Assert.True(serpent.enabled);
        for (int i = 0; i < 400 && Find("EndMenu").GetComponent<EndMenu>().enabled == false; i++)
        {
            Assert.NotEqual(GM.States.death, GM.Instance.getState());
            var t = Chicken() ?? Target("SeaSerpentMouth") ?? Target("SeaSerpent");
            if (t == null || !ThrowAt(t)) Engine.StepSeconds(0.2f);
        }
        Assert.True(serpent.isDead);
        Assert.Equal(0f, BossBar(), 3);
        Assert.Null(serpent.transform.Find("Tail"));      // the hits peeled the body off from the tail
        Assert.True(Find("EndMenu").GetComponent<EndMenu>().enabled);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheSerpentsJawsBiteAHeroWhoLeavesItAloneAndARevengeGoesOn()
    {
        StartLevel("2.2", 5);
        var serpent = Find("SeaSerpent").GetComponent<Spine.Unity.SkeletonAnimation>().state;
        for (int i = 0; i < 100 && serpent.ToString() != "attack"; i++)   // only its chickens speared
        {
            var chicken = Chicken();
            if (chicken == null || !ThrowAt(chicken)) Engine.StepSeconds(0.2f);
        }
        Assert.Equal("attack", serpent.ToString());
        StepUntil(() => GM.Instance.getState() == GM.States.death, 4f);
        Assert.Equal("die serpent 1", Find("Player").GetComponent<Spine.Unity.SkeletonAnimation>().state.ToString());
        Engine.StepSeconds(1f);
        Click("HUD/Revenge");
        serpent = Find("SeaSerpent").GetComponent<Spine.Unity.SkeletonAnimation>().state;
        StepUntil(() => serpent.ToString() != "<none>", 5f);
        Assert.Contains(serpent.ToString(), new[] { "low jump", "attack" });   // the reloaded stage's serpent attacks again
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>Fights the eye until done: it spears a rocket that hovers before its dive, else the pupil.</summary>
    static void FightEye(System.Func<bool> done)
    {
        for (int i = 0; i < 400 && !done(); i++)
        {
            Assert.NotEqual(GM.States.death, GM.Instance.getState());
            var rocket = Target("AncientEyeRocket", 60f);
            var t = rocket ?? Target("AncientEye");
            if (t == null || !ThrowAt(t, rocket != null)) Engine.StepSeconds(rocket != null ? 0.05f : 0.2f);
        }
    }

    [Fact]
    public void TheEyesRayReachesAHeroWhoDoesNotStopItAndKillsHim()
    {
        StartLevel("3.2", 5);
        var eye = Find("AncientEye").GetComponent<AncientEye>();
        FightEye(() => eye.healthHits == 8);                  // four hits in the pupil turn the eye to its ray
        var ray = eye.transform.Find("Ray").gameObject;
        StepUntil(() => ray.activeSelf, 5f);
        Assert.True(ray.activeSelf);
        StepUntil(() => GM.Instance.getState() == GM.States.death, 10f);
        Assert.Equal(GM.States.death, GM.Instance.getState());
        Assert.True(Mathf.Abs(eye.transform.Find("Hit").position.x - Find("Player").transform.position.x) < 100f);   // its end swept along the ground to him
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheAncientEyeIsHitInThePupilThroughItsRingsAndStoppedInItsRay()
    {
        StartLevel("3.2", 5);
        var eye = Find("AncientEye").GetComponent<AncientEye>();
        Assert.True(eye.enabled);
        var end = Find("EndMenu").GetComponent<EndMenu>();
        FightEye(() => eye.bossDead);
        Assert.True(eye.bossDead);
        Assert.Equal(0f, BossBar(), 3);
        Engine.StepSeconds(8f);
        Assert.True(end.enabled);
        Assert.Empty(Engine.Exceptions);
    }
    /// <summary>The pad n if it is shown and can be speared.</summary>
    static Transform Pad(Teleports tp, int n)
    {
        var t = n == 1 ? tp.teleport1 : n == 2 ? tp.teleport2 : tp.teleport3;
        return t.activeInHierarchy && t.GetComponent<BoxCollider2D>().enabled ? t.transform : null;
    }

    /// <summary>Fights the golem until done: it spears its hitpoints, and spears another pad when a fist rises over the
    /// hero's pad or the mouth (or the angry laser) aims at the middle one; in phase 2 it fights from a side pad.</summary>
    static void FightGolem(Golem golem, System.Func<bool> done)
    {
        var head = golem.transform.Find("Head").GetComponent<Spine.Unity.SkeletonAnimation>();
        var tp = golem.teleports;
        bool Danger(int n)
        {
            string a = head.state.GetCurrent(0)?.ToString() ?? "";
            return n == 2 ? a == "before fire down" || a == "fire down loop" || a == "before fire angry"
                : golem.transform.Find(n == 1 ? "HandLeft/HandColliderBadDown" : "HandRight/HandColliderBadDown").GetComponent<Collider2D>().enabled;
        }
        for (int i = 0; i < 600 && !done(); i++)
        {
            Assert.NotEqual(GM.States.death, GM.Instance.getState());
            int cur = tp.currentTeleport;
            Transform t = null;
            if (Danger(cur) || (GM.Instance.getBossPhase() == 2 && cur == 2))
                t = new[] { 1, 3, 2 }.Where(n => n != cur && !Danger(n)).Select(n => Pad(tp, n)).FirstOrDefault(p => p != null);
            else t = Target("GolemHand");
            if (t == null || !ThrowAt(t)) Engine.StepSeconds(0.2f);
        }
    }

    [Fact]
    public void TheGolemLosesFistsAndLaserHeadsThenDiesOfHitsBetweenItsEyes()
    {
        StartLevel("4.2", 5);
        var golem = Find("Golem").GetComponent<Golem>();
        Assert.True(golem.enabled);
        bool Dead() => GM.Instance.getBossPhase() == 2 && GM.Instance.getState() == GM.States.moveStage;   // its killing hit
        FightGolem(golem, Dead);
        Assert.True(Dead());
        Assert.Equal(6, GM.Instance.getStageId());        // phase 2 is saved as stage 6 in normal mode
        Assert.Equal(0f, BossBar(), 3);
        Engine.StepSeconds(10f);
        Assert.True(Find("EndMenu").GetComponent<EndMenu>().enabled);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void InHardcoreTheGolemTakesThirteenHits()
    {
        StartLevel("4.2", 5, "hardcore");
        var golem = Find("Golem").GetComponent<Golem>();
        FightGolem(golem, () => BossBar() < 1f);
        Assert.Equal(12f / 13f, BossBar(), 3);            // the RQ set: 4 + 4 fist hits and 5 head hits
        Assert.Empty(Engine.Exceptions);
    }
}
