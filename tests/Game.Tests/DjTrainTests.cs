// The DJ train of 5.2: fought from its stage through both phases and the DJ wurst to the end of the level.
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

public class DjTrainTests : GameTest
{
    /// <summary>Starts 5.2 at the train's stage, as a saved stage (or a revenge) does, past the objectives card.</summary>
    static DjTrain StartAtTrain(string mode = "normal")
    {
        StartLevel("5.2", 5, mode);
        return Find("DjTrain").GetComponent<DjTrain>();
    }

    /// <summary>The spear's angle (degrees up) whose parabola from the hero's hand passes through the target, led by
    /// the target's motion since the last frame; null when out of reach.</summary>
    static float? Needed(Transform target, Vector3 before)
    {
        var aim = HandToward(target.position.x);
        Vector3 at = target.position + (target.position - before) * 60f * (0.8f + Mathf.Abs(target.position.x - aim.x) / 1500f);
        float angle = AngleFrom(aim, at);
        return float.IsNaN(angle) ? (float?)null : angle;
    }

    /// <summary>A finger put down on the side of the target, dragged up or down and held while the aim is corrected
    /// each frame (the hero rides a tilting ramp or a conveyor), then lifted: one spear. False when out of reach.</summary>
    static bool ThrowAt(Transform target)
    {
        Vector3 before = target.position;
        Engine.Step();
        float? angle = Needed(target, before);
        if (angle == null) return false;
        bool left = target.position.x < GameObject.Find("Player").transform.position.x;
        var p = new Vector2(left ? 420 : 1500, 500);
        float drag = (angle.Value - SpearAngle()) / 0.125f;
        var flying = Object.FindObjectsOfType<BulletMovement>();
        Engine.Touch(p, TouchPhase.Began); Engine.Step();
        for (int i = 1; i <= 5; i++) { Engine.Touch(p - new Vector2(0, 8f * i), TouchPhase.Moved); Engine.Step(); }
        for (int i = 1; i <= 10; i++) { Engine.Touch(p + new Vector2(0, -40f + (drag + 40f) * i / 10f), TouchPhase.Moved); Engine.Step(); }
        for (int i = 0; i < 26; i++)
        {
            before = target.position;
            Engine.Touch(p + new Vector2(0, drag), TouchPhase.Moved); Engine.Step();
            if (target == null) return true;
            angle = Needed(target, before) ?? angle;
            drag += (angle.Value - SpearAngle()) / 0.125f * 0.3f;
        }
        Engine.Touch(p + new Vector2(0, drag), TouchPhase.Ended); Engine.Step();
        Transform spear = null;
        for (int i = 0; i < 30 && spear == null; i++, Engine.Step()) spear = Object.FindObjectsOfType<BulletMovement>().Except(flying).FirstOrDefault()?.transform;
        for (int i = 0; i < 90 && spear != null; i++)                // until it sticks, breaks or leaves
        {
            var at = spear.position;
            Engine.Step();
            if (spear != null && spear.position == at) break;
        }
        return true;
    }

    /// <summary>An enabled collider with the tag, if any (the nearest to the hero).</summary>
    static Transform Target(string tag)
    {
        float x = GameObject.Find("Player").transform.position.x;
        return Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && c.tag == tag)
            .OrderBy(c => Mathf.Abs(c.transform.position.x - x)).FirstOrDefault()?.transform;
    }

    /// <summary>Plays the fight until done. Phase 1: shoots a laser trigger first, teleports to the side a released ball
    /// comes from (it rolls away from there), else spears an open hitpoint. Phase 2: turns the conveyor back towards the
    /// middle before the side lasers reach the hero, else spears an open side hitpoint or a switch. Then the DJ wurst.</summary>
    static void Fight(DjTrain dj, System.Func<bool> done)
    {
        var tp = dj.GetComponent<Teleports>();
        for (int i = 0; i < 500 && !done(); i++)
        {
            var player = GameObject.Find("Player").transform;
            Assert.NotEqual(GM.States.death, GM.Instance.getState());
            Transform t = null;
            if (GM.Instance.getBossPhase() == 1)
            {
                var ball = Object.FindObjectsOfType<DjBall>().FirstOrDefault(b => b.isMoving
                    && (player.position.x - b.transform.position.x) * b.directionVector.x > 0f);
                Transform pad = tp.currentTeleport == 1 ? tp.teleport3?.transform : tp.teleport1?.transform;
                t = Target("DjLaserTrigger")
                    ?? (ball != null && pad != null && pad.gameObject.activeInHierarchy && pad.GetComponent<Collider2D>().enabled ? pad : null)
                    ?? Target("DjHitpoint");
            }
            else
            {
                float offset = player.position.x - dj.transform.position.x;
                bool outward = offset * dj.conveyorSpeed > 0f && Mathf.Abs(offset) > 15f;
                var shot = Object.FindObjectsOfType<PowerBall>().FirstOrDefault(b => b.enabled && Mathf.Abs(b.transform.position.x - player.position.x) > 250f)?.transform;
                t = (outward && Mathf.Abs(offset) > 60f ? Target("ConveyorHitpoint") : null) ?? Target("DjHitpoint")
                    ?? (outward ? Target("ConveyorHitpoint") : null) ?? shot ?? Target("DjSwitch")
                    ?? GameObject.Find("WurstZombie_DjTrain/HeadCollider")?.transform;
            }
            if (t == null || !ThrowAt(t)) Engine.StepSeconds(0.2f);
        }
    }

    [Fact]
    public void TheDjTrainLosesItsSpeakersThenItsBoothAndTheDjWurstDies()
    {
        var dj = StartAtTrain();
        var player = Find("Player").transform;
        Assert.Equal(1, GM.Instance.getBossPhase());            // a saved stage 5 starts the train in phase 1, bar full
        Assert.Equal(1f, BossBar());
        Assert.Equal("RampFollower", player.parent.name);      // the hero rides the ramp, on its left pad
        Assert.Equal(GM.PlayerPlaces.Left, GM.Instance.getPlayerPlace());
        Fight(dj, () => BossBar() < 1f);
        Assert.Equal(5f / 6f, BossBar(), 3);                  // a speaker hit: one of six
        Fight(dj, () => GM.Instance.getBossPhase() == 2);
        Assert.Equal(0f, BossBar(), 3);
        Assert.Equal(6, GM.Instance.getStageId());             // normal mode saves phase 2 as stage 6
        Assert.Equal("ConveyorPoint", player.parent.name);
        StepUntil(() => GM.Instance.getState() == GM.States.play, 20f);
        Assert.Equal(1f, BossBar(), 3);                        // refilled while the side lasers came in
        Assert.Equal(GM.PlayerPlaces.Middle, GM.Instance.getPlayerPlace());
        var end = Find("EndMenu").GetComponent<EndMenu>();
        Fight(dj, () => GameObject.Find("WurstZombie_DjTrain") != null);
        Assert.Equal(0f, BossBar(), 3);                        // four side hitpoints emptied it; the booth fell
        Assert.True(dj.transform.Find("DjBooth/Booth/BoothExplosion").gameObject.activeSelf);
        Assert.Equal(dj.transform.position.y, GameObject.Find("WurstZombie_DjTrain").transform.position.y, 1);   // fallen to the ramp, walking
        Fight(dj, () => end.enabled);
        Assert.True(GameObject.Find("WurstZombie_DjTrain").GetComponent<DjWurst>().isDead);
        Assert.True(end.enabled);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void DyingOnTheConveyorRestartsTheTrainInPhaseTwo()
    {
        var dj = StartAtTrain();
        Fight(dj, () => GM.Instance.getBossPhase() == 2);
        StepUntil(() => GM.Instance.getState() == GM.States.play, 20f);
        StepUntil(() => GM.Instance.getState() == GM.States.death, 30f);   // the conveyor carries him into a side laser
        Assert.Equal(GM.States.death, GM.Instance.getState());
        Engine.StepSeconds(1f);
        Click("HUD/Revenge");
        Engine.StepSeconds(1f);
        dj = Find("DjTrain").GetComponent<DjTrain>();         // the reloaded train starts as phase 2 left off:
        Assert.Equal(6, GM.Instance.getStageId());
        Assert.Equal(2, GM.Instance.getBossPhase());
        Assert.Equal("ConveyorPoint", Find("Player").transform.parent.name);
        Assert.Equal("DjSwitch", dj.transform.Find("DjBooth/Booth/Switch_L/HitpointFollower/HitpointCollider").tag);
        Assert.Equal(1f, BossBar(), 3);                        // the hero on the conveyor, the left switch open, four hits
        Fight(dj, () => BossBar() < 1f);
        Assert.Equal(0.75f, BossBar(), 3);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void InHardcoreTheTrainTakesEightSpeakerHitsAndStaysOnItsStage()
    {
        var dj = StartAtTrain("hardcore");
        Fight(dj, () => BossBar() < 1f);
        Assert.Equal(7f / 8f, BossBar(), 3);                  // the RQ set: eight speaker hits, faster balls
        var balls = Object.FindObjectsOfType<DjBall>();
        Assert.NotEmpty(balls);
        Assert.All(balls, b => Assert.Equal(0.4f, b.increaseSpeed));
        Fight(dj, () => GM.Instance.getBossPhase() == 2);
        Assert.Equal(5, GM.Instance.getStageId());             // hardcore keeps the boss stage through the phases
        Assert.Equal(5, dj.hitsOverall);
        Assert.Empty(Engine.Exceptions);
    }
}
