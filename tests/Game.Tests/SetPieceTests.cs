// The set pieces and hazards through the level scenes: the automatic harpoon gun, the snake mech, the gate
// trigger, the lifts, the disco ball, the background's serpent and lamps and the neon city's beat.
using System.Linq;
using UnityEngine;
using UnityHost;
using Xunit;

public class SetPieceTests : GameTest
{
    static string Animation(GameObject go) => go.GetComponent<Spine.Unity.SkeletonAnimation>().state.ToString();

    /// <summary>Clears the wave (and what it still sends) until the stage move starts.</summary>
    static void MoveOn()
    {
        for (int n = 0; n < 10 && GM.Instance.getState() != GM.States.moveStage; n++) { ClearWave(); StepUntil(() => GM.Instance.getState() == GM.States.moveStage, 3); }
    }

    /// <summary>Throws along the spear's parabola through a still target in front of the hero.</summary>
    static void ThrowAt(Transform target)
    {
        float angle = AngleFrom(Find("Player/AimAnimation/SpeerFollower/SpeerAim").transform.position, target.position);
        Throw((angle - SpearAngle()) / 0.125f);
        Engine.StepSeconds(0.5f);
    }

    [Fact]
    public void TheAutomaticHarpoonGunsHarpoonKillsTheHeroAndTheGunHoldsTheStageUntilItsTriggerIsShot()
    {
        StartLevel("6.2");
        ClearWave();
        var gun = Find("HarpoonGunAutomatic").GetComponent<HarpoonGunAutomatic>();
        StepUntil(() => gun.harpoonsShot > 0, 10);
        Assert.True(gun.isShooting);
        Assert.NotNull(Object.FindObjectOfType<HarpoonBullet>());
        StepUntil(() => GM.Instance.getState() == GM.States.death, 15);
        Assert.Equal(GM.States.death, GM.Instance.getState());
        Assert.StartsWith("die harpoon", Animation(Find("Player")));
        Assert.NotNull(Find("Player/UpperTorso").GetComponentInChildren<HarpoonBullet>());   // stuck in the hero

        Restart();
        StartLevel("6.2");
        ClearWave();
        gun = Find("HarpoonGunAutomatic").GetComponent<HarpoonGunAutomatic>();
        StepUntil(() => Object.FindObjectOfType<TriggerUniversal>() != null, 5);
        var trigger = Object.FindObjectOfType<TriggerUniversal>();
        Engine.StepSeconds(0.5f);
        Engine.StepSeconds(4f);
        Assert.Equal(1, GM.Instance.getStageId());            // the wave is gone, but the open gun holds the stage
        Assert.Equal(GM.States.play, GM.Instance.getState());
        ThrowAt(trigger.transform);
        Assert.False(gun.isShooting);                        // the shot trigger closed the gun
        Assert.Equal("close", Animation(gun.gameObject));
        StepUntil(() => GM.Instance.getState() == GM.States.moveStage, 5);
        Assert.Equal(GM.States.moveStage, GM.Instance.getState());   // and lets the hero move on
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheSnakeMechWorksDropsABoostFromItsJawsAndStopsWhenItsTriggerIsShot()
    {
        StartLevel("3.2");
        SkipTo(2);
        var mech = Find("SnakeMech");
        Assert.Equal("start", Animation(mech));             // started as the stage begins
        StepUntil(() => Object.FindObjectOfType<Boost>() != null && Object.FindObjectOfType<Boost>().transform.parent == null, 15);
        var boost = Object.FindObjectOfType<Boost>();
        Engine.StepSeconds(1.5f);
        Assert.Equal("powerup on", Animation(boost.gameObject));   // fallen from the jaws to the floor and open
        Assert.True(boost.transform.position.y < mech.transform.position.y + 20f);
        Assert.Equal("working", Animation(mech));

        Restart();
        StartLevel("3.2");
        SkipTo(2);
        mech = Find("SnakeMech");
        StepUntil(() => Object.FindObjectOfType<TriggerUniversal>() != null, 10);
        ThrowAt(Object.FindObjectOfType<TriggerUniversal>().transform);
        StepUntil(() => Animation(mech) == "stop", 2);
        Assert.Equal("stop", Animation(mech));
        Assert.Equal("stop", Animation(mech.transform.Find("TriggerMech").gameObject));
        Engine.StepSeconds(5f);
        Assert.NotEqual("working", Animation(mech));
        Assert.NotNull(Object.FindObjectOfType<Boost>().transform.parent);   // the boost stays in the stopped jaws
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheLichtTriggerOfTheLastStageOpensTheSnakeGateAndEndsTheLevel()
    {
        StartLevel("3.1");
        SkipTo(5);
        MoveOn();                                             // the last wave: the hero runs on to the gate
        StepUntil(() => GameObject.Find("Background/Level/LichtTrigger") != null, 25);
        var gate = Find("Background/Level/SnakeGate");
        var end = Find("EndMenu").GetComponent<EndMenu>();
        Engine.StepSeconds(1f);
        Assert.Equal(GM.States.conditionalPlay, GM.Instance.getState());
        Assert.Equal("pulse", Animation(Find("Background/Level/LichtTrigger")));
        Engine.StepSeconds(3f);
        Assert.False(end.enabled);                            // no wave: the stage waits for the trigger
        ThrowAt(Find("Background/Level/LichtTrigger").transform);
        StepUntil(() => Animation(gate) == "start", 4);
        Assert.Equal("start", Animation(gate));               // the gate opens
        StepUntil(() => end.enabled, 12);
        Assert.True(end.enabled);                             // and the level ends
        Assert.True(GM.Instance.getShowoff());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheBackgroundSeaSerpentJumpsAndTheNeonCityLampsLightUp()
    {
        StartLevel("2.1");
        var serpent = Find("Background/Plane 5/Serpent");
        Assert.Equal("<none>", Animation(serpent));
        StepUntil(() => Animation(serpent) != "<none>", 6);   // five seconds after the level's start
        Assert.Contains(Animation(serpent), new[] { "low jump", "high jump" });
        Assert.Equal(Animation(serpent) == "low jump" ? -250f : -350f, serpent.transform.localPosition.y);   // out of the sea

        foreach (var level in new[] { "5.1", "5.2" })
        {
            Restart();
            StartLevel(level);
            var big = Find("Background/Level/Lamps/Lamp1/BigLamp");
            var small = Find("Background/Level/Lamps/Lamp1/SmallLamp");
            Assert.Equal("lamp off", Animation(big));
            StepUntil(() => Animation(big) != "lamp off", 6);
            Assert.Equal("big lamp glow", Animation(big));       // five seconds into the level
            Assert.Equal("lamp off", Animation(small));
            Engine.StepSeconds(1.1f);
            Assert.Equal("small lamp working", Animation(small));
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void TheNeonCitysNeonsChangeWithTheMusicsBeat()
    {
        StartLevel("5.1");
        var neon = Find("Background/Level/StandingNeons/Neon0").GetComponent<Spine.Unity.SkeletonAnimation>().skeleton.FindSlot("Standing_Neon");
        int beat = Utils.beatCount();
        Engine.StepSeconds(2f);
        Assert.Equal(beat + 4, Utils.beatCount());             // the music's steady 120 beats a minute
        string colour = neon.attachment.ToString();
        StepUntil(() => Utils.beatCount() == beat + 5, 1);
        Engine.Step();                                          // the background reads the count in its next Update
        Assert.NotEqual(colour, neon.attachment.ToString());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheDiscoBallDropsABoostThatSpeedsUpTheWalkerCrossingItAndHoldsTheStageUntilShot()
    {
        StartLevel("5.1");
        SkipTo(2);
        Assert.Null(Object.FindObjectOfType<Boost>());       // none dropped on the stage before
        var pool = NewSpawnManager.NSM.enemiesTransform.transform;
        var giant = Object.Instantiate(NewSpawnManager.NSM.enemiesToSpawn.First(p => p.name == "SailorGiant")).GetComponent<Enemy>();
        foreach (Transform t in pool) Object.Destroy(t.gameObject);   // the stage's wave is this one walker
        giant.name = "SailorGiant_90";
        giant.SendMessage("SetSide", "R");
        giant.SendMessage("SetPoolNumber", 90);
        giant.gameObject.SetActive(false);
        giant.transform.parent = pool;
        giant.gameObject.SetActive(true);
        StepUntil(() => Object.FindObjectOfType<Boost>() != null && Object.FindObjectOfType<Boost>().transform.parent == null, 10);
        var boost = Object.FindObjectOfType<Boost>();
        Engine.StepSeconds(1f);
        Assert.Equal("powerup on", Animation(boost.gameObject));
        Assert.True(boost.transform.position.y < Find("Player").transform.position.y + 20f);   // on the floor ahead of the hero
        StepUntil(() => giant.boosted, 20);
        Assert.True(giant.boosted);
        Assert.Equal(1.5f, giant.enemySkeleton.timeScale);
        ClearWave();
        Engine.StepSeconds(3f);
        Assert.Equal(GM.States.play, GM.Instance.getState());   // the walker is gone, but the boost holds the stage
        Assert.Single(Object.FindObjectsOfType<Boost>());     // and the ball drops no other while it is out
        ThrowAt(boost.transform);
        Assert.Equal("powerup death", Animation(boost.gameObject));
        StepUntil(() => GM.Instance.getState() == GM.States.moveStage, 5);
        Assert.Equal(GM.States.moveStage, GM.Instance.getState());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheLiftsOf21CloseOverTheHeroAndBringHimUpToTheFourthStage()
    {
        StartLevel("2.1");
        SkipTo(3);
        var down = Find("Background/Level/Lifts/LiftDown");
        var up = Find("Background/Level/Lifts/LiftUp");
        var player = Find("Player");
        MoveOn();                                             // the wave is cleared: the hero runs to the lift
        StepUntil(() => Animation(down) == "before open", 8);
        Assert.Equal("before open", Animation(down));
        StepUntil(() => Animation(down) == "close", 4);
        Assert.Equal("PlayerMoveStage", down.GetComponent<Renderer>().sortingLayerName);   // its doors shut in front of him
        StepUntil(() => Animation(up) == "rope", 2);
        Assert.Equal("rope", Animation(up));
        StepUntil(() => GM.Instance.getStageId() == 4 && GM.Instance.getState() == GM.States.play, 15);
        Assert.Equal(-200f + 376.7f, player.transform.position.y, 1);   // up on the fourth stage
        Assert.Equal("Background", up.GetComponent<Renderer>().sortingLayerName);
        Assert.Equal("Background", down.GetComponent<Renderer>().sortingLayerName);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheLiftCabinOf22CarriesTheHeroUpToTheSerpentsStage()
    {
        StartLevel("2.2");
        SkipTo(4);
        var player = Find("Player");
        var hero = player.GetComponent<Spine.Unity.SkeletonAnimation>().skeleton;
        var cabin = Find("Background/Level/Lifts/LiftMovement");
        MoveOn();
        StepUntil(() => cabin.transform.position.y > 800f, 20);
        Assert.Equal("Inside", player.transform.parent.name);   // riding in the cabin
        Assert.True(player.transform.position.y > 700f);
        Assert.True(hero.a > 0f && cabin.GetComponent<Spine.Unity.SkeletonAnimation>().skeleton.a > 0f);   // both faded in
        StepUntil(() => GM.Instance.getStageId() == 5, 20);
        Engine.StepSeconds(1f);
        Assert.Null(player.transform.parent);                 // stepped out at the top
        Assert.Equal(1847f, player.transform.position.y, 1);
        Assert.Equal(1f, hero.a);
        Assert.Equal(Find("StartPointsAtStage/2.2/Player5").transform.position.x, player.transform.position.x, 1);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheThreeHarpoonGunsOf63FireVolleysTillOneHitsAndTheLevelManagerOf32StartsItsGun()
    {
        StartLevel("6.3");
        ClearWave();
        var guns = Object.FindObjectsOfType<HarpoonGunAutomatic>();
        Assert.Equal(3, guns.Length);
        StepUntil(() => guns.All(g => g.harpoonsShot > 0), 10);
        Assert.Equal(3, Object.FindObjectsOfType<TriggerUniversal>().Length);   // each its own trigger
        int shots = 0;
        StepUntil(() => { shots = System.Math.Max(shots, guns.Sum(g => g.harpoonsShot)); return GM.Instance.getState() == GM.States.death; }, 15);
        Assert.Equal(GM.States.death, GM.Instance.getState());
        Assert.True(shots > 3);                               // the first volley fell short of him

        Restart();
        StartLevel("3.2");
        SkipTo(2);
        var gun = Find("HarpoonGunAutomatic").GetComponent<HarpoonGunAutomatic>();
        Engine.StepSeconds(6f);
        Assert.False(gun.isShooting);                         // not its stage yet
        MoveOn();
        StepUntil(() => gun.harpoonsShot > 0, 25);
        Assert.Equal(3, GM.Instance.getStageId());            // started by the level manager at the stage move
        Assert.NotNull(Object.FindObjectOfType<HarpoonBullet>());
        Assert.Empty(Engine.Exceptions);
    }
}
