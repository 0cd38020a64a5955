// The LichtBoss fight of level 6.3: the lichtgod's flying head (stage 5), its walking body and the body's
// twin (stage 6) and the lichtgod himself with his shield and spears (stage 7), as the level scene file would hold
// them: the children, colliders at the weak points, rays, prefabs and the skeleton data whose lengths and events the
// fight waits on.
using Spine;
using Spine.Unity;
using UnityEngine;

static partial class LevelScenes
{
    /// <summary>Layer of the boss's own colliders: off the rays' mask (layers 0 and 4), so a ray passes its maker.</summary>
    const int BossLayer = 8;

    static GameObject AtWorld(GameObject parent, string path, float x, float y)
    {
        var go = Build.At(parent, path);
        go.transform.position = new Vector3(x, y, 0f);
        return go;
    }

    static Collider2D BossBox(GameObject go, float w, float h, string tag, float x = 0f, float y = 0f)
    {
        Place(go, x, y);
        go.layer = BossLayer;
        return Box<PolygonCollider2D>(go, w, h, tag);
    }

    /// <summary>A ray (EyeRay) from a start point along a direction point, moving its Hit (a kill collider) to what it meets.</summary>
    static void BossRay(GameObject root, string ray, string hit, Transform start, Transform direction)
    {
        var h = AtWorld(root, hit, start.position.x, 2000f);      // at rest high above the stages, out of the hero's way
        Build.Inactive(Particles(h, "LaserEndParticles").gameObject);
        var hc = Build.At(h, "HitCollider");
        hc.layer = BossLayer;
        Box<BoxCollider2D>(hc, 30f, 30f, "Laser");
        var r = Build.At(root, ray, typeof(LineRenderer), typeof(EyeRay));
        var er = r.GetComponent<EyeRay>();
        er.laserHit = h.transform; er.startPoint = start; er.directionPoint = direction;
        Build.Inactive(r);
    }

    static void LaserStart(GameObject parent, float x, float y)
    {
        var s = Place(Build.At(parent, "RayStart"), x, y);
        Build.Inactive(Particles(s, "LaserStartParticles").gameObject);
        Particles(s, "LaserStartParticles/LaserStartParticlesSubEmitter");
        Place(Build.At(parent, "RayDirection"), x - 100f, y);
    }

    static void LichtBossParts()
    {
        var boss = Place(Build.Root("LichtBoss", typeof(LichtBoss)), CameraPoint(5).x + 300f, Ground(5));
        var lb = boss.GetComponent<LichtBoss>();
        lb.hitsOverallPhase1 = 4; lb.hitsOverallPart1 = 2; lb.hitsOverallPart2 = 2; lb.hitsOverallPart3 = 1;
        lb.headLaserMovementTime = 5f; lb.headAdditionalLaserMovementTime = 4f; lb.timeBetweenSpeers = 1.5f; lb.timeShieldActivation = 3f;
        lb.hitsOverallPhase1Plus = 5; lb.hitsOverallPart1Plus = 2; lb.hitsOverallPart2Plus = 3; lb.hitsOverallPart3Plus = 2;
        lb.headLaserMovementTimePlus = 4.5f; lb.headAdditionalLaserMovementTimePlus = 3.5f; lb.timeBetweenSpeersPlus = 1.3f; lb.timeShieldActivationPlus = 2.5f;
        lb.hitsOverallPhase1RQ = 5; lb.hitsOverallPart1RQ = 3; lb.hitsOverallPart2RQ = 2; lb.hitsOverallPart3RQ = 2;
        lb.headLaserMovementTimeRQ = 4f; lb.headAdditionalLaserMovementTimeRQ = 3f; lb.powerballHeadSpeedRQ = 220f; lb.powerballBodySpeedRQ = 200f;
        lb.timeBetweenSpeersRQ = 1.2f; lb.timeShieldActivationRQ = 2.5f;
        lb.hitsOverallPhase1RQPlus = 6; lb.hitsOverallPart1RQPlus = 3; lb.hitsOverallPart2RQPlus = 3; lb.hitsOverallPart3RQPlus = 2;
        lb.headLaserMovementTimeRQPlus = 3.5f; lb.headAdditionalLaserMovementTimeRQPlus = 2.5f; lb.powerballHeadSpeedRQPlus = 260f; lb.powerballBodySpeedRQPlus = 240f;
        lb.timeBetweenSpeersRQPlus = 1f; lb.timeShieldActivationRQPlus = 2f;
        lb.powerballPrefab = PowerBallPrefab();
        LichtBossHeadParts(boss);
        LichtBossBodyParts(boss);
        LichtBossPlayerParts(boss);
        HeroEndgameAnimations(GameObject.Find("Player").GetComponent<SkeletonAnimation>().skeletonDataAsset.GetSkeletonData(false));
    }

    // ------------------------------------------------------------------ stage 5: the head

    /// <summary>The head hovers ahead of the hero (who stands left): its face (a "Ball" that shields it and kills
    /// when the charge reaches the hero) looks left; the hitpoint sits behind it and faces the hero only when the
    /// head is turned round (the reverse pass, the knock-back of the lichtcolumn). Its laser, aimed down by the head's turn,
    /// sweeps the ground toward the hero as the head moves to LaserHeadPosition, until the spear hits the laser's
    /// collider on its snout; the lichtdragon drops a trigger whose hit raises a lichtcolumn in the charge's way.</summary>
    static void LichtBossHeadParts(GameObject boss)
    {
        float g = Ground(5), cx = CameraPoint(5).x;
        AtWorld(boss, "StartHeadPosition", cx + 250f, g + 280f);
        AtWorld(boss, "EndHeadPosition", cx + 900f, g + 800f);
        AtWorld(boss, "LaserHeadPosition", cx - 50f, g + 280f);
        AtWorld(boss, "PowerBallHeadPosition", cx + 150f, g + 330f).transform.rotation = Quaternion.Euler(0f, 0f, -10f);
        AtWorld(boss, "ChargeHeadPosition", cx - 300f, g + 280f);
        AtWorld(boss, "ColumnAttackHeadPosition", cx, g - 300f);
        AtWorld(boss, "InstantiateTriggerPoint", cx - 250f, g + 420f);
        var dragon = AtWorld(boss, "LichtDragon", cx, g + 600f);
        Skeleton(Build.At(dragon, "Face"), "LichtDragonFace", d => { d.AddAnimation("lichtdragon open", 0.8f); d.AddAnimation("lichtdragon close", 0.8f); }, "Background", 3);
        Skeleton(Build.At(dragon, "Globe"), "LichtDragonGlobe", d => d.AddAnimation("trigger hit", 1f), "Background", 3);
        Skeleton(Build.At(dragon, "Ground"), "LichtDragonGround", d =>
        {
            foreach (var a in new[] { "lichtdragon ground trigger on", "lichtdragon ground trigger on loop", "lichtdragon ground trigger fire", "lichtdragon ground trigger off" }) d.AddAnimation(a, 0.8f);
        }, "Background", 3);

        var head = AtWorld(boss, "LichtBossHead", cx + 250f, g + 280f);
        head.AddComponent<LichtBossHead>().attackTime = 1.5f;
        Skeleton(head, "LichtBossHead", d =>
        {
            d.AddAnimation("head showoff", 4f, (1.5f, "showoff scream", 0));
            d.AddAnimation("second track licht loop", 1f);
            foreach (var a in new[] { "before powerball attack", "after powerball attack", "before laser attack", "after laser attack", "angry charge attack", "lichtcolumn hit", "after lichtcolumn hit", "head hit" })
                d.AddAnimation(a, 0.5f);
            foreach (var a in new[] { "powerball attack loop", "laser attack loop", "charge attack loop" }) d.AddAnimation(a, 1f);
            foreach (var skin in new[] { "MaleGod", "FemaleGod" }) d.AddSkinAttachments(skin, "face", "face");
        }, "Boss", 5).GetComponent<MeshRenderer>().enabled = false;
        BossBox(Build.At(head, "FaceCollider"), 60f, 260f, "Ball", -80f, -40f);
        BossBox(Build.At(head, "HitpointCollider"), 40f, 60f, "LichtBoss", 60f, -20f);
        BossBox(Build.At(head, "LaserColliderFollower/LaserCollider"), 50f, 50f, "Ball", -210f, 40f);
        Place(Build.At(head, "InstantiatePowerBall"), -150f, -60f);
        LaserStart(head, -120f, 75f);
        BossRay(boss, "RayHead", "HitHead", head.transform.Find("RayStart"), head.transform.Find("RayDirection"));
        Build.Inactive(head);

        SetSerialized(head.GetComponent<LichtBossHead>(), "triggerPrefab", TriggerPrefab());
        var column = Build.Prefab("LichtColumnAttack", typeof(LichtColumn), typeof(TrailRenderer), typeof(PowerUpCollision));
        column.GetComponent<LichtColumn>().speed = 400f;          // a beam rising in the charge's way
        Box<BoxCollider2D>(column, 150f, 600f, null, true, 0f, 300f);
        SetSerialized(head.GetComponent<LichtBossHead>(), "columnAttackPrefab", column);
    }

    // ------------------------------------------------------------------ stage 6: the body and its twin

    /// <summary>The body walks in from the right toward the hero in the middle; the twin it splits off mirrors it on
    /// the left. Its chest holds two switches (hit both within their 5 s to open the hatch, the weak point, for 4 s);
    /// its head carries the laser (aimed level at rest, turned down toward the hero by the fight), the powerball mouth
    /// and the laser's hit collider; its missile arm fires the rockets; its front kills on contact.</summary>
    static void LichtBossBodyParts(GameObject boss)
    {
        float g = Ground(6), cx = CameraPoint(6).x;
        AtWorld(boss, "StartBodyPosition", cx + 850f, g + 50f);
        var body = AtWorld(boss, "LichtBossBody", cx + 850f, g + 50f);
        body.AddComponent<LichtBossBody>();
        var skel = Skeleton(body, "LichtBossBody", d =>
        {
            d.AddAnimation("before body showoff", 1f);
            d.AddAnimation("body showoff", 5f, (2f, "smoke particles", 0));
            d.AddAnimation("lichtboss death", 6f, (1f, "smoke particles", 0), (2f, "boss blood 1", 0), (3f, "boss blood 2", 0), (5f, "screenshake now", 0));
            d.AddAnimation("hover loop", 1f);
            foreach (var s in new[] { "up", "bottom" })
            {
                d.AddAnimation(s + " trigger loop", 1f);
                d.AddAnimation(s + " trigger hit", 0.3f); d.AddAnimation(s + " trigger open", 0.3f); d.AddAnimation(s + " trigger close", 0.3f);
            }
            d.AddAnimation("chest hitpoint open", 0.3f); d.AddAnimation("chest hitpoint open loop", 1f); d.AddAnimation("chest hitpoint close", 0.3f);
            d.AddAnimation("body walking", 3f); d.AddAnimation("body chest trigger hit", 0.5f); d.AddAnimation("body kill player", 2f);
            d.AddAnimation("head fire powerball start", 0.5f); d.AddAnimation("head fire powerball loop", 1f); d.AddAnimation("head fire powerball stop", 0.5f);
            d.AddAnimation("head laser tirgger open", 0.5f); d.AddAnimation("head laser tirgger open loop", 1f); d.AddAnimation("head laser tirgger close", 0.5f);
            d.AddAnimation("before missile fire", 1f); d.AddAnimation("missile fire", 0.5f); d.AddAnimation("after missile fire", 1f);
            Bone(d, "head", -20f, 370f); Bone(d, "neck", -10f, 320f); Bone(d, "arm", -100f, 250f); Bone(d, "missile_arm", -130f, 300f);
            d.FindBone("missile_arm").rotation = -28.12f;
            foreach (var s in new[] { "top_shell_1", "top_shell_2", "top_shell_3", "bottom_shell_1", "bottom_shell_2", "bottom_shell_3", "top_trigger", "bottom_trigger" })
                d.AddSlot(s, s, s, s + "_off");
            d.AddSlot("clone top", null, "top_shell_clone"); d.AddSlot("clone bottom", null, "bottom_shell_clone");
            foreach (var skin in new[] { "MaleGod", "FemaleGod" }) d.AddSkinAttachments(skin, "top_shell_1", "top_shell_1");
        }, "Boss", 10);
        var chest = Place(Build.At(body, "Chest"), -30f, 220f);
        BossBox(Build.At(chest, "Switch1"), 60f, 60f, "LichtBossSwitch", -70f, 80f);
        BossBox(Build.At(chest, "Switch2"), 60f, 60f, "LichtBossSwitch", -70f, -80f);
        BossBox(Build.At(chest, "Hatch"), 60f, 90f, "Ball", -30f, 0f);
        BossBox(Build.At(body, "HandCollider"), 100f, 240f, "LichtBossBody", -60f, 120f);
        GameObject Follower(string name, string bone)
        {
            var f = Build.At(body, name, typeof(BoneFollower));
            f.GetComponent<BoneFollower>().skeletonRenderer = skel; f.GetComponent<BoneFollower>().boneName = bone;
            Place(f, BoneSetupPosition(bone).x, BoneSetupPosition(bone).y);
            return f;
        }
        Vector2 BoneSetupPosition(string bone) { var b = skel.skeletonDataAsset.GetSkeletonData(false).FindBone(bone); return new Vector2(b.x, b.y); }
        var hf = Follower("HeadFollower", "head");
        Place(Build.At(hf, "InstantiatePowerBall"), -80f, -20f);
        LaserStart(hf, -60f, 0f);
        Build.Inactive(Particles(hf, "SmokeParticles").gameObject);
        BossBox(Build.At(Follower("LaserFollower", "head"), "LaserCollider"), 50f, 50f, "Ball", -40f, 60f);
        Particles(Follower("NeckFollower", "neck"), "BloodParticles");
        Particles(Follower("ArmFollower", "arm"), "BloodParticles");
        var arm = Follower("MissileArmFollower", "missile_arm");
        Place(Build.At(arm, "RocketPoint"), 60f, 0f);
        Place(Build.At(arm, "TargetPoint"), 60f, 0f);
        BossRay(boss, "RayBody", "HitBody", hf.transform.Find("RayStart"), hf.transform.Find("RayDirection"));
        BossRay(boss, "RayClone", "HitClone", hf.transform.Find("RayStart"), hf.transform.Find("RayDirection"));
        body.GetComponent<LichtBossBody>().rocketPrefab = EyeRocketPrefab().GetComponent<EyeRocket>();
        Build.Inactive(body);
    }

    // ------------------------------------------------------------------ stage 7: the lichtgod

    /// <summary>The lichtgod stands at the right edge of the last stage and throws his three spears up and over at the
    /// hero, who stands at the stage's left edge, where they come down. Three of them speared out of the air drop the
    /// shield (a "Ball") and show the kill collider; the kill runs the hero to PlayerKillPosition, which the camera's
    /// last point (Camera8) frames.</summary>
    static void LichtBossPlayerParts(GameObject boss)
    {
        float g = Ground(7), cx = CameraPoint(7).x;
        var points = GameObject.Find("StartPointsAtStage").transform.Find(buildLevel);
        points.Find("Player7").position = new Vector3(cx - 470f, g, 0f);
        points.Find("Camera8").position = new Vector3(cx + 250f, CameraPoint(7).y, -10f);
        var lp = AtWorld(boss, "LichtBossPlayer", cx + 520f, g - 5f);
        lp.transform.rotation = Quaternion.Euler(0f, 180f, 0f);          // faces the hero
        lp.AddComponent<LichtBossPlayer>();
        Skeleton(lp, "LichtBossPlayer", d =>
        {
            d.AddAnimation("endgame lichtgod showoff", 6.3f, (1f, "teleport particles on", 0));
            d.AddAnimation("new speer high", 0.3f); d.AddAnimation("throwing high", 0.35f);
            d.AddAnimation("before nolicht", 0.4f); d.AddAnimation("loop nolicht", 1f); d.AddAnimation("after nolicht", 0.4f);
            d.AddAnimation("endgame lichtgod final hit", 1f, (0.2f, "emitter on", 1));
            d.AddAnimation("endgame lichtgod before final kill loop", 1f);
            d.AddAnimation("endgame lichtgod final kill", 3f, (1f, "emitter on", 2), (2f, "emitter on", 3));
        }, "Boss", 10).GetComponent<MeshRenderer>().enabled = false;
        var speer = Place(Build.At(lp, "SpeerFollower/Speer"), 20f, 0f);
        Skeleton(speer, "LichtBossSpeer", d => d.AddAnimation("expand", 0.3f), "Boss", 11).GetComponent<MeshRenderer>().enabled = false;
        var shield = Build.At(lp, "Shield");
        Skeleton(shield, "GodShield", d => { d.AddAnimation("god shield on", 0.5f); d.AddAnimation("god shield loop", 1f); d.AddAnimation("god shield off", 0.5f); }, "Boss", 12);
        BossBox(shield, 200f, 300f, "Ball", 0f, 130f).enabled = false;
        Build.Inactive(Build.At(lp, "KillCollider"));
        BossBox(Build.At(lp, "KillCollider"), 100f, 220f, "LichtBossPlayer", 0f, 115f);
        var showoff = Build.At(lp, "LichtBossBodyShowoff");
        Skeleton(showoff, "LichtBossBodyShowoff", d => d.AddAnimation("lichtboss showoff death", 6f), "Boss", 9).GetComponent<MeshRenderer>().enabled = false;
        for (int i = 1; i <= 3; i++) Build.Inactive(Particles(lp, "BloodEmitters/" + i + "/Blood").gameObject);
        Particles(lp, "TeleportParticles");
        Place(Build.At(lp, "PlayerKillPosition"), 150f, 5f);

        var b = Build.Prefab("BulletLichtBoss", typeof(BulletMovement), typeof(SkeletonAnimation));
        b.tag = "BulletLichtBoss"; b.layer = BossLayer;
        Skeleton(b, "BulletLichtBoss", null, "Boss", 11).GetComponent<MeshRenderer>().enabled = false;
        Box<BoxCollider2D>(b, 60f, 16f);
        b.GetComponent<BulletMovement>().lichtBossBullet = true;
        Build.Inactive(Particles(b, "Trail").gameObject);
        lp.GetComponent<LichtBossPlayer>().bulletPrefab = b.GetComponent<BulletMovement>();
    }

    /// <summary>The hero's animations of the end: the run into the castle and the final kill, frozen at each of its
    /// three "kill" events until the player strikes.</summary>
    static void HeroEndgameAnimations(SkeletonData d)
    {
        d.AddAnimation("before running idle", 0.7f);
        d.AddAnimation("after running idle", 0.7f);
        d.AddAnimation("before death lichtboss", 0.5f);
        d.AddAnimation("endgame player final kill", 4f, (1f, "kill 1", 0), (2f, "kill 2", 0), (3f, "kill 3", 0));
        d.AddAnimation("cutscene end", 2f);
    }
}
