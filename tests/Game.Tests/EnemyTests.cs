// Every enemy kind through the level scenes: it walks in on a stage that spawns it, reaches and kills the hero,
// and dies to the spear with its own death.
using System.Linq;
using UnityEngine;
using UnityHost;
using Xunit;

/// <summary>
/// Most tests run a level twice: first the enemy is left to reach and kill the hero, then after a
/// Restart it is killed with the spear. Each test ends by asserting that the engine collected no
/// exceptions.
/// </summary>
public class EnemyTests : GameTest
{

    /// <summary>Throws at the head of the enemy, leading it by the way it moves.</summary>
    static void AimAndThrow(Enemy e) => AimAndThrow(e.transform.Find("HeadCollider"));

    /// <summary>
    /// Leads the target by its motion. It measures one frame of movement, treats that as per-second
    /// velocity at 60 frames a second, and scales it by a flight time of 0.8 s plus 1 s per 1500
    /// units of distance. Unlike the shared AimAndThrow in GameTest, it does not check that the
    /// target is in front or within reach.
    /// </summary>
    static void AimAndThrow(Transform head, float above = 0f)
    {
        // The aim point is read before the frame is stepped, so both the lead factor and the
        // parabola start from where the hand was.
        var aim = GameObject.Find("Player/AimAnimation/SpeerFollower/SpeerAim").transform.position;
        Vector3 before = head.position;
        // One frame passes so that the head's displacement can be measured.
        Engine.Step();
        // Worked example: a head 750 units right of the hand that moved −2 in one frame has a
        // velocity of −120 per second and a lead factor of 0.8 + 0.5 = 1.3. The target is
        // therefore 156 units ahead of the head, raised by above.
        Vector3 target = head.position + (head.position - before) * 60f * (0.8f + (head.position.x - aim.x) / 1500f) + Vector3.up * above;
        // The drag is taken as 0.125 degrees of spear turn per pixel. A spear that needs 20° more
        // than it holds gets a 160-pixel drag upward.
        Throw((AngleFrom(aim, target) - SpearAngle()) / 0.125f);
        // Gives the released spear 0.3 s of flight before the caller checks for a kill or throws
        // again.
        Engine.StepSeconds(0.3f);
    }

    /// <summary>Clears the stage's own wave and sends in one enemy of the kind as the spawn pool does.</summary>
    static Enemy SendIn(string kind) => SendInObject(kind).GetComponent<Enemy>();

    /// <summary>
    /// With alone set to false, the current pool children stay, so an enemy can join a balloon or
    /// another wave.
    /// </summary>
    static GameObject SendInObject(string kind, bool alone = true)
    {
        var pool = NewSpawnManager.NSM.enemiesTransform.transform;
        // Object.Destroy only takes effect at the end of the frame, so the step below is what
        // actually empties the pool.
        if (alone) foreach (Transform t in pool) Object.Destroy(t.gameObject);
        Engine.Step();
        // First throws if no prefab in the spawn list has this exact name.
        var prefab = NewSpawnManager.NSM.enemiesToSpawn.First(p => p.name == kind);
        var e = Object.Instantiate(prefab);
        // The suffix matches pool number 90, which is set two lines down.
        e.name = kind + "_90";
        // SendMessage reaches every component with a SetSide method. "R" brings the enemy in from
        // the right, which is why tests expect x to fall.
        e.SendMessage("SetSide", "R");
        e.SendMessage("SetPoolNumber", 90);
        // The object is disabled, parented, then enabled again, so its enable callbacks run only
        // once it sits under the pool with its side and number set.
        e.SetActive(false);
        e.transform.parent = pool;
        e.SetActive(true);
        // One frame lets the new enemy start before the caller reads its position.
        Engine.Step();
        return e;
    }

    /// <summary>
    /// Each case gives the level, the prefab name, and the text its skeleton state must start with
    /// once it is speared.
    /// </summary>
    [Theory]
    [InlineData("1.1", "WurstZombie", "headshot death")] [InlineData("1.1", "Dwarf", "headshot death")]
    [InlineData("1.1", "HipsterGiant", "headshot death")] [InlineData("1.1", "IceBaron", "headshot death")]
    [InlineData("2.1", "ArmorGiant", "headshot death")] [InlineData("2.1", "SailorGiant", "headshot death")]
    [InlineData("4.1", "ChickenDragon", "headshot death")] [InlineData("4.1", "RedBaron", "headshot death")]
    [InlineData("5.1", "MechaSnake", "headshot death")] [InlineData("5.1", "ShepardDragon", "falling")]
    [InlineData("5.1", "SpinningEye", "falling")]
    public void EachWalkerWalksInKillsTheHeroAndDiesToTheSpear(string level, string kind, string death) => WalkKillDie(level, 1, kind, death);

    /// <summary>
    /// DasWalrus is tested on stage 3 of 2.1 instead of stage 1.
    /// </summary>
    [Fact]
    public void DasWalrusSlidesAtTheHeroOnItsStage() => WalkKillDie("2.1", 3, "DasWalrus", "headshot death normal");

    /// <summary>
    /// A stage above the current one is reached by clearing waves through SkipTo. Stage 1 is
    /// already the current stage, so that loop does nothing for it.
    /// </summary>
    void WalkKillDie(string level, int stage, string kind, string death)
    {
        StartLevel(level);
        SkipTo(stage);
        var e = SendIn(kind);
        float x0 = e.transform.position.x;
        Engine.StepSeconds(2f);
        // A drop of more than 20 units in 2 s shows it moving left toward the hero.
        Assert.True(e.transform.position.x < x0 - 20f, kind + " walks in");
        // StepUntil returns quietly after 60 s (3600 frames), so the state is asserted separately.
        StepUntil(() => GM.Instance.getState() == GM.States.death, 60);
        Assert.Equal(GM.States.death, GM.Instance.getState());
        Assert.True(e.isKilling);
        // The hero's state text must start with the animation the enemy's kill plays on him.
        Assert.StartsWith("before death", GameObject.Find("Player").GetComponent<Spine.Unity.SkeletonAnimation>().state.ToString());

        // Restart resets the engine and scene registry but keeps the same data folder.
        Restart();
        StartLevel(level);
        SkipTo(stage);
        e = SendIn(kind);
        // Waiting until the enemy is within 800 units ahead of the hero keeps the throw distance
        // in range for the lead formula.
        StepUntil(() => e.transform.position.x - GameObject.Find("Player").transform.position.x <= 800f, 30);
        // Up to three throws, 0.7 s apart, stopping as soon as one kills.
        for (int i = 0; i < 3 && !e.isDead; i++) { AimAndThrow(e); Engine.StepSeconds(0.7f); }
        Assert.True(e.isDead, kind + " dies");
        Assert.StartsWith(death, e.enemySkeleton.state.ToString());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ALoneFishHopsInBitesTheHerosHeadAndRidesTheSpearWhenHit()
    {
        StartLevel("2.2");
        SkipTo(2);
        var e = SendIn("FishAlone");
        float x0 = e.transform.position.x;
        Engine.StepSeconds(2f);
        Assert.True(e.transform.position.x < x0 - 50f);
        StepUntil(() => GM.Instance.getState() == GM.States.death, 60);
        Assert.Equal(GM.States.death, GM.Instance.getState());
        // Unity's overloaded == reports a destroyed object as null.
        Assert.True(e == null);                             // the fish is gone from the ground: it sits on the hero's head
        Assert.NotNull(GameObject.Find("Player/Head/Fish"));

        Restart();
        StartLevel("2.2");
        SkipTo(2);
        e = SendIn("FishAlone");
        StepUntil(() => e.transform.position.x - GameObject.Find("Player").transform.position.x <= 800f, 30);
        for (int i = 0; i < 3 && !e.isDead; i++) { AimAndThrow(e); Engine.StepSeconds(0.7f); }
        Assert.True(e.isDead);
        // The skewered fish is parented to the flying spear, which carries the BulletMovement.
        Assert.NotNull(e.transform.parent.GetComponent<BulletMovement>());   // skewered, it flies on with the spear
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AFisherPinguinDropsItsFishOnTheHeroOrFallsOffTheCliffWhenHit()
    {
        StartLevel("1.2");
        SkipTo(4);
        // The cast fails if the spawned object's Enemy component is not a PinguinViking.
        var e = (PinguinViking)SendIn("PinguinViking");
        float x0 = e.transform.position.x;
        Engine.StepSeconds(1f);
        Assert.Equal("fisherPinguin", e.type);
        Assert.True(e.transform.position.x < x0 - 150f);
        StepUntil(() => GM.Instance.getState() == GM.States.death, 20);
        Assert.Equal(GM.States.death, GM.Instance.getState());
        Assert.NotNull(GameObject.Find("Player/Head/Fish"));     // the dropped fish landed on the hero's head

        Restart();
        StartLevel("1.2");
        SkipTo(4);
        e = (PinguinViking)SendIn("PinguinViking");
        Engine.StepSeconds(1f);
        for (int i = 0; i < 3 && !e.isDead; i++) { AimAndThrow(e); Engine.StepSeconds(0.7f); }
        // Two extra seconds let the shot pinguin finish falling before its pose and height are
        // checked.
        Engine.StepSeconds(2f);
        Assert.True(e.isDead);
        Assert.Equal("falling ground wall", e.enemySkeleton.state.ToString());   // shot off the cliff, it lies on the floor
        // Ending no more than 20 above the hero's height puts it down on the lower floor.
        Assert.True(e.transform.position.y < GameObject.Find("Player").transform.position.y + 20f);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ABalloonDropsABoostAndLasersTheHeroUnlessBothRidersAreShot()
    {
        StartLevel("4.1");
        var balloon = SendInObject("Balloon");
        float x0 = balloon.transform.position.x;
        // The boost is the first sign that the balloon has reached its drop point; the wait gives
        // up after 10 s.
        StepUntil(() => Object.FindObjectOfType<Boost>() != null, 10);
        Assert.True(balloon.transform.position.x < x0 - 300f);       // it flew in to the drop point
        var boost = Object.FindObjectOfType<Boost>();
        Engine.StepSeconds(1f);
        Assert.Equal("powerup on", boost.GetComponent<Spine.Unity.SkeletonAnimation>().state.ToString());   // fallen and open
        StepUntil(() => GM.Instance.getState() == GM.States.death, 10);
        Assert.True(balloon.transform.Find("Laser/Ray").gameObject.activeSelf);
        Assert.Equal(GM.States.death, GM.Instance.getState());      // the ray reached the hero

        Restart();
        StartLevel("4.1");
        balloon = SendInObject("Balloon");
        Engine.StepSeconds(3f);
        // Without true, GetComponentsInChildren skips inactive riders. The final check passes true
        // so that riders deactivated after dying are counted too.
        foreach (var rider in balloon.GetComponentsInChildren<PinguinViking>())
            for (int i = 0; i < 3 && !rider.isDead; i++) { AimAndThrow(rider); Engine.StepSeconds(0.3f); }
        Engine.StepSeconds(3f);
        Assert.True(balloon.transform.Find("BalloonSmoke").gameObject.activeSelf);   // empty, it flies off smoking
        Assert.All(balloon.GetComponentsInChildren<PinguinViking>(true), p => Assert.True(p.isDead));
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// The first rider is shot before the drop and the second after it, so the boost is on the
    /// ground with no one left to fire the laser.
    /// </summary>
    [Fact]
    public void ABoostSpeedsUpTheWalkerThatCrossesIt()
    {
        StartLevel("4.1");
        var balloon = SendInObject("Balloon");
        // The riders are collected before any is shot, while both are still active.
        var riders = balloon.GetComponentsInChildren<PinguinViking>();
        Engine.StepSeconds(3f);
        for (int i = 0; i < 3 && !riders[0].isDead; i++) { AimAndThrow(riders[0]); Engine.StepSeconds(0.3f); }
        StepUntil(() => Object.FindObjectOfType<Boost>() != null, 10);
        for (int i = 0; i < 3 && !riders[1].isDead; i++) { AimAndThrow(riders[1]); Engine.StepSeconds(0.3f); }
        // alone is false so the balloon and its boost stay while the giant comes in.
        var giant = SendInObject("HipsterGiant", false).GetComponent<Enemy>();
        Assert.True(riders.All(r => r.isDead));
        // Crossing x = 60 is taken as having passed over the boost.
        StepUntil(() => giant.transform.position.x < 60f, 15);
        Assert.True(giant.boosted);
        Assert.Equal(75f, giant.speed);                     // half as fast again as its 50
        // The skeleton's time scale goes up with the speed, matching the 1.5 factor.
        Assert.Equal(1.5f, giant.enemySkeleton.timeScale);
        StepUntil(() => GM.Instance.getState() == GM.States.death, 10);
        Assert.True(giant.isKilling);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ABoatSailsInItsSteersmenKillTheHeroAndItSinksWhenBothAreShot()
    {
        StartLevel("1.2");
        SkipTo(2);
        var boat = SendInObject("Boat");
        float x0 = boat.transform.position.x;
        Engine.StepSeconds(2f);
        Assert.True(boat.transform.position.x < x0 - 100f);
        StepUntil(() => GM.Instance.getState() == GM.States.death, 30);
        // riders[0] is the first PinguinViking in hierarchy order, which the next asserts treat as
        // the front steersman.
        var riders = boat.GetComponentsInChildren<PinguinViking>();
        Assert.Equal(GM.States.death, GM.Instance.getState());
        Assert.Equal("steersman", riders[0].type);
        Assert.Equal("kill player 1", riders[0].enemySkeleton.state.ToString());   // the front steersman spears the hero

        Restart();
        StartLevel("1.2");
        SkipTo(2);
        boat = SendInObject("Boat");
        riders = boat.GetComponentsInChildren<PinguinViking>();
        StepUntil(() => boat.transform.position.x - GameObject.Find("Player").transform.position.x <= 800f, 30);
        foreach (var rider in riders)
            for (int i = 0; i < 3 && !rider.isDead; i++) { AimAndThrow(rider); Engine.StepSeconds(0.3f); }
        // The height is taken after both riders are shot, so only the drop over the next 4 s is
        // measured.
        float y = boat.transform.position.y;
        Engine.StepSeconds(4f);
        Assert.True(riders.All(r => r.isDead));
        Assert.Equal(2, boat.GetComponent<Boat>().killedPinguins);
        Assert.True(boat.transform.position.y < y);       // it sinks
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ALaserTurretSweepsToTheHeroUntilItsTriggerIsShot()
    {
        StartLevel("4.1");
        SkipTo(3);
        // The turret is part of the stage scene, not spawned from the pool.
        var turret = GameObject.Find("LaserTurret");
        // The destroys take effect at the end of the frame, inside the StepUntil steps.
        foreach (Transform t in NewSpawnManager.NSM.enemiesTransform.transform) Object.Destroy(t.gameObject);
        StepUntil(() => GM.Instance.getState() == GM.States.death, 15);
        Assert.True(turret.transform.Find("Ray").gameObject.activeSelf);
        Assert.Equal(GM.States.death, GM.Instance.getState());    // the sweep reached the hero

        Restart();
        StartLevel("4.1");
        SkipTo(3);
        turret = GameObject.Find("LaserTurret");
        foreach (Transform t in NewSpawnManager.NSM.enemiesTransform.transform) Object.Destroy(t.gameObject);
        // The trigger only appears some time into the stage, so the test waits up to 5 s for it.
        StepUntil(() => Object.FindObjectOfType<TriggerUniversal>() != null, 5);
        var trigger = Object.FindObjectOfType<TriggerUniversal>();
        AimAndThrow(trigger.transform);
        Engine.StepSeconds(1f);
        Assert.False(turret.transform.Find("Ray").gameObject.activeSelf);   // the shot trigger switched the laser off
        Engine.StepSeconds(4f);
        // Four seconds later the shot trigger itself has been destroyed.
        Assert.True(trigger == null);
        Assert.Equal(GM.States.play, GM.Instance.getState());              // past the time the sweep killed him
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AnIceBaronFiresAPowerBallThatTakesTheLicht()
    {
        StartLevel("1.1");
        // SendIn clears the opening wave of 1.1 so only the baron can act.
        var baron = SendIn("IceBaron");
        var speer = GameObject.Find("Player/SpeerFollower/Speer").GetComponent<Speer>();
        // The ball is found before it is fired, so the wait also requires it to be enabled.
        StepUntil(() => Object.FindObjectOfType<PowerBall>() != null && Object.FindObjectOfType<PowerBall>().enabled, 10);
        var ball = Object.FindObjectOfType<PowerBall>();
        Assert.Equal("shooting", baron.enemySkeleton.state.ToString());
        Assert.Null(ball.transform.parent);                 // fired off the staff
        // noLicht is a flag on the hero's spear component.
        StepUntil(() => speer.noLicht, 8);
        Assert.True(speer.noLicht);                         // normal mode: the ball costs the licht, not the life
        Assert.Equal(GM.States.play, GM.Instance.getState());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AnOperatorPinguinMansTheHarpoonGunWhoseHarpoonsKillTheHeroUntilTheOperatorIsSpeared()
    {
        // Stage 3 is entered directly as a saved stage rather than through SkipTo.
        StartLevel("1.2", 3);
        var (op, gun) = OperatorAlone();
        // The operator has to reach the gun before it starts shooting.
        StepUntil(() => gun.isShooting, 10);
        Assert.True(Vector3.Distance(op.transform.position, gun.transform.position) < 100f);   // flown in to stand at the gun
        StepUntil(() => GM.Instance.getState() == GM.States.death, 20);
        Assert.Equal(GM.States.death, GM.Instance.getState());
        Assert.StartsWith("die harpoon", Find("Player").GetComponent<Spine.Unity.SkeletonAnimation>().state.ToString());

        Restart();
        StartLevel("1.2", 3);
        (op, gun) = OperatorAlone();
        StepUntil(() => gun.harpoonsShot > 0, 15);
        Assert.NotNull(Object.FindObjectOfType<HarpoonBullet>());
        // The operator is speared only after the first harpoon is out, so the check below sees the
        // count drop back to 0.
        for (int i = 0; i < 3 && !op.isDead; i++) { AimAndThrow(op); Engine.StepSeconds(0.3f); }
        Assert.True(op.isDead);
        Assert.False(gun.isShooting);                       // a shot operator leaves the gun
        Assert.Equal(0, gun.harpoonsShot);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// Destroys every non-pinguin child of the pool. It returns the pool's first PinguinViking,
    /// inactive ones included, together with the scene's HarpoonGun, which Find asserts exists.
    /// </summary>
    static (PinguinViking, HarpoonGun) OperatorAlone()
    {
        foreach (Transform t in NewSpawnManager.NSM.enemiesTransform.transform)
            if (t.GetComponent<PinguinViking>() == null) Object.Destroy(t.gameObject);
        return (NewSpawnManager.NSM.enemiesTransform.GetComponentInChildren<PinguinViking>(true), Find("HarpoonGun").GetComponent<HarpoonGun>());
    }

    [Fact]
    public void ARocketWalrusStepsInAndItsRocketKillsTheHeroUnlessTheWalrusIsSpeared()
    {
        StartLevel("5.1");
        var e = SendIn("RocketWalrus");
        float x0 = e.transform.position.x;
        StepUntil(() => Object.FindObjectOfType<EyeRocket>() != null, 10);
        var rocket = Object.FindObjectOfType<EyeRocket>();
        Assert.True(e.transform.position.x < x0 - 100f);               // two steps in, then the cannon fires
        Assert.Equal("cannon fire", e.enemySkeleton.state.ToString());
        StepUntil(() => GM.Instance.getState() == GM.States.death, 10);
        Assert.Equal(GM.States.death, GM.Instance.getState());
        Assert.True(rocket == null);                                   // it dived into the hero and blew up
        // The rocket is what kills the hero, not the walrus reaching him.
        Assert.False(e.isKilling);

        Restart();
        StartLevel("5.1");
        e = SendIn("RocketWalrus");
        // The walrus is speared while its cannon is still opening, before any rocket exists.
        StepUntil(() => e.enemySkeleton.state.ToString() == "cannon open", 10);
        for (int i = 0; i < 3 && !e.isDead; i++) { AimAndThrow(e); Engine.StepSeconds(0.7f); }
        Assert.True(e.isDead);
        Assert.StartsWith("headshot death normal", e.enemySkeleton.state.ToString());
        Engine.StepSeconds(3f);
        Assert.Null(Object.FindObjectOfType<EyeRocket>());             // shot while opening the cannon, it fires nothing
        Assert.Equal(GM.States.play, GM.Instance.getState());
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// The second argument is the skeleton state expected 2 s in: a slide on 5.1 stage 2, walking
    /// on 3.1 stage 4.
    /// </summary>
    [Theory]
    [InlineData("5.1", 2, "before slide")] [InlineData("3.1", 4, "walking")]
    public void ASkaterWalrusSlidesOrPushesItselfAtTheHeroAndDiesToTheSpear(string level, int stage, string move)
    {
        StartLevel(level);
        SkipTo(stage);
        var e = SendIn("DasWalrusSkater");
        float x0 = e.transform.position.x;
        Engine.StepSeconds(2f);
        Assert.True(e.transform.position.x < x0 - 20f);
        Assert.Equal(move, e.enemySkeleton.state.ToString());
        StepUntil(() => GM.Instance.getState() == GM.States.death, 30);
        Assert.Equal(GM.States.death, GM.Instance.getState());
        Assert.True(e.isKilling);
        Assert.Equal("die sand walrus 1", Find("Player").GetComponent<Spine.Unity.SkeletonAnimation>().state.ToString());

        Restart();
        StartLevel(level);
        SkipTo(stage);
        e = SendIn("DasWalrusSkater");
        StepUntil(() => e.transform.position.x - Find("Player").transform.position.x <= 800f, 30);
        for (int i = 0; i < 3 && !e.isDead; i++) { AimAndThrow(e); Engine.StepSeconds(0.7f); }
        Assert.True(e.isDead);
        // A skater that is speared dies with its slide variant of the headshot.
        Assert.StartsWith("headshot death slide", e.enemySkeleton.state.ToString());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AFlyingFishSkimsInOnItsWaterStageKillsTheHeroAndDiesToTheSpear() => WalkKillDie("2.2", 2, "FlyingFish", "headshot death");

    [Fact]
    public void SpearedRocketsBlowUpInTheAirAndTheWalrusWalksOnWithItsTwoRocketsSpent()
    {
        StartLevel("5.1");
        var e = SendIn("RocketWalrus");
        // Both rockets are shot down in turn, each after a second of flight.
        for (int n = 0; n < 2; n++)
        {
            StepUntil(() => Object.FindObjectOfType<EyeRocket>() != null, 15);
            var rocket = Object.FindObjectOfType<EyeRocket>();
            Engine.StepSeconds(1f);                                    // up at its turning point
            // The throw aims at the rocket's Collider child, not at a HeadCollider.
            AimAndThrow(rocket.transform.Find("Collider"));
            Engine.StepSeconds(0.5f);
            Assert.True(rocket == null, "rocket " + n + " shot down");
            Assert.Equal(GM.States.play, GM.Instance.getState());
        }
        bool third = false;
        // |= latches the flag, so a rocket that appears and vanishes between checks is still
        // counted. The wait also ends when the hero dies.
        StepUntil(() => (third |= Object.FindObjectOfType<EyeRocket>() != null) || GM.Instance.getState() == GM.States.death, 30);
        Assert.False(third);                                           // no third rocket
        Assert.True(e.isKilling);                                      // it walked up to the hero itself
        Assert.Equal("kill player", e.enemySkeleton.state.ToString());
        Assert.Equal("die sand walrus 1", Find("Player").GetComponent<Spine.Unity.SkeletonAnimation>().state.ToString());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ASkaterWalrusThatSlidesOverTheDiscoBallsBoostIsBoostedThoughItHasNoWalkingSpeed()
    {
        StartLevel("5.1");
        SkipTo(2);
        var e = SendIn("DasWalrusSkater");
        // Waits up to 20 s for the skater to reach the boost on stage 2.
        StepUntil(() => e.boosted, 20);
        Assert.True(e.boosted);
        Assert.Equal(1.5f, e.enemySkeleton.timeScale);
        Assert.Equal("slide, boost overlay", e.enemySkeleton.state.ToString());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheChickensOf41Stage5DropOverTheirStageAndReachTheHero()
    {
        StartLevel("4.1", 5);
        // With no chicken present, ?. yields null and the comparison is false, so the wait keeps
        // stepping.
        StepUntil(() => Object.FindObjectOfType<ChickenDragon>()?.state == "walking", 5);
        var chicken = Object.FindObjectOfType<ChickenDragon>();
        // Within 525 units of the camera's x is taken as being on screen.
        Assert.True(Mathf.Abs(chicken.transform.position.x - Camera.main.transform.position.x) < 525f);   // landed in view
        StepUntil(() => GM.Instance.getState() == GM.States.death, 15);
        Assert.Equal(GM.States.death, GM.Instance.getState());
        Assert.Contains(Object.FindObjectsOfType<ChickenDragon>(), c => c.isKilling);
        Assert.Empty(Engine.Exceptions);
    }

    [Theory]
    [InlineData("3.1", 4, "WurstZombie")] [InlineData("2.1", 3, "DasWalrus")] [InlineData("5.2", 2, "DasWalrus")]
    public void AWalkerOnTheGroundItsCodeNamesKillsTheUnmovingHeroWithoutAJump(string level, int stage, string kind)
    {
        StartLevel(level, stage);
        var e = SendIn(kind);
        float y = e.transform.position.y, rise = 0f;
        // Each frame records the largest one-frame rise before updating y, so a single jump of 40
        // or more fails the test even if the walker lands again.
        StepUntil(() => { rise = Mathf.Max(rise, e.transform.position.y - y); y = e.transform.position.y; return GM.Instance.getState() == GM.States.death; }, 30);
        Assert.Equal(GM.States.death, GM.Instance.getState());
        Assert.True(e.isKilling);
        Assert.True(rise < 40f, kind + " jumps up " + rise + " in a frame");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EachOfThe18PinguinStagesSpawnsItsPinguinInItsRole()
    {
        // The role strings are compared with PinguinViking.type.
        string steersman = "steersman", op = "harpoonGunOperator", fisher = "fisherPinguin";
        var roles = new[] { ("1.2_2", steersman), ("1.2_3", op), ("1.2_4", fisher), ("2.1_5", steersman), ("2.2_2", steersman), ("2.2_3", steersman),
            ("3.2_1", op), ("3.2_3", op), ("4.1_1", steersman), ("4.1_2", op), ("4.1_4", op), ("4.1_5", steersman), ("4.2_1", steersman),
            ("5.2_1", fisher), ("6.1_1", steersman), ("6.1_3", fisher), ("6.1_4", steersman), ("6.1_5", steersman) };
        // Each entry is "level_stage". Characters 0–2 give the level and the text from index 4
        // gives the stage number; "4.1_5" becomes level "4.1" at stage 5.
        foreach (var (stage, role) in roles)
        {
            // Each stage gets a fresh run, so pinguins from the previous entry cannot match.
            Restart();
            StartLevel(stage.Substring(0, 3), int.Parse(stage.Substring(4)));
            // An operator mans its gun; the others come in with their boat, balloon or fish.
            StepUntil(() => Object.FindObjectsOfType<PinguinViking>().Any(p => p.type == role && (role != op || p.associatedHarpoonGun != null)), 8);
            // For an operator the gun must already be shooting, not just assigned.
            Assert.True(Object.FindObjectsOfType<PinguinViking>().Any(p => p.type == role && (role != op || p.associatedHarpoonGun.isShooting)), stage + " " + role);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void ABlownUpMechaSnakesBonesFlyOnTheirParabolas()
    {
        StartLevel("5.1");
        var snake = SendIn("MechaSnake");
        Transform tank = snake.transform.Find("ExplosionCollider"), bones = snake.transform.Find("Bones");
        // Up to four tries, each waiting for the tank collider to be enabled and within 700 units,
        // then up to 1.5 s for the bones to come loose.
        for (int i = 0; i < 4 && !snake.isDead; i++)
        {
            StepUntil(() => tank.GetComponent<Collider2D>().enabled && tank.position.x - Find("Player").transform.position.x < 700f, 20);
            // The above argument lifts the aim point 12 units.
            AimAndThrow(tank, 12f);                         // into its open top, over the head
            StepUntil(() => bones.parent == null, 1.5f);
        }
        Assert.Null(bones.parent);                          // the tank blew up and the snake fell apart
        Engine.StepSeconds(0.5f);
        var pieces = bones.GetComponentsInChildren<RandomBoneMovement>();
        Assert.NotEmpty(pieces);
        foreach (var b in pieces)
        {
            // dx is measured as start minus current position, the same sign convention the
            // parabola check uses.
            float dx = b.startPointX - b.transform.position.x;
            Assert.True(Mathf.Abs(dx) > 10f);               // thrown off to the side
            // Each piece must lie on y = startY + angleTan·dx + motion_b·dx², to one decimal
            // place. With angleTan 1, motion_b −0.01 and dx 20, that gives startY + 20 − 4 =
            // startY + 16.
            Assert.Equal(b.startPointY + b.angleTan * dx + b.motion_b * dx * dx, b.transform.position.y, 1);
        }
        Assert.Empty(Engine.Exceptions);
    }
}
