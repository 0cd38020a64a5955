// The DJ train of 5.2: the boss fight's scene part as the level scene file would hold it. The engine car
// carries a ramp (EngineMaster's "bone", which the fight tilts) with the hero's two teleport pads at its ends, the
// fall points of the claws' balls and the conveyor of phase 2; the DJ booth above it holds the DJ wurst, the big
// hitpoints (phase 1), the side hitpoints and their switches (phase 2), two laser turrets and their laser triggers;
// two side turrets, two cannons and four claws stand beside it. Positions are relative to the train, which stands
// under the stage 5 camera with the ramp at the hero's ground.
using Spine;
using Spine.Unity;
using UnityEngine;

static partial class LevelScenes
{
    /// <summary>A skeleton with the given one-shot animations (name, length) and no events.</summary>
    static SkeletonAnimation DjSkeleton(GameObject go, string dataName, int order, params (string name, float length)[] animations)
        => Skeleton(go, dataName, d => { foreach (var (n, l) in animations) d.AddAnimation(n, l); }, "Boss", order);

    /// <summary>A booth hitpoint or switch: its skeleton, HitpointState and the collider the spear hits
    /// (HitpointFollower/HitpointCollider, tagged "Ball" while closed; the fight retags it to open it).</summary>
    static GameObject DjHitpoint(GameObject booth, string name, float x, float y, string kind, bool bass)
    {
        var h = Place(Build.At(booth, name, typeof(HitpointState)), x, y);
        DjSkeleton(h, "Dj" + kind, 7, (kind + " expand", 0.3f), (kind + " on loop", 1f), (kind + " on loop track 2", 1f), (kind + " hit", 0.4f),
            (kind + " collapse", 0.3f), (kind + " death", 1.5f), (kind + " after death", 1f));
        h.GetComponent<HitpointState>().isDisabled = true;
        Box<PolygonCollider2D>(Build.At(h, "HitpointFollower/HitpointCollider"), 70f, 70f, "Ball");
        Particles(h, "HitpointFollower/HitParticles");
        Particles(h, "SmokeParticles");
        if (bass) for (int i = 1; i <= 3; i++) Particles(h, "BassParticles" + i);
        return h;
    }

    /// <summary>A laser trigger or the conveyor's arrow: a skeleton with its collider at TriggerFollower/TriggerCollider. A laser
    /// trigger keeps its tag and is off until shown; the arrow's collider is on and untagged until phase 2 tags it (a scene
    /// started in phase 2 only retags it).</summary>
    static void DjTrigger<T>(GameObject parent, string name, float x, float y, string tag) where T : Collider2D
    {
        var t = Place(Build.At(parent, name), x, y);
        DjSkeleton(t, "DjTrigger", 8, ("trigger expand", 0.3f), ("trigger loop", 1f), ("trigger collapse", 0.3f), ("trigger hit", 0.4f),
            ("trigger hit L", 0.4f), ("trigger hit R", 0.4f));
        Box<T>(Build.At(t, "TriggerFollower/TriggerCollider"), 60f, 60f, tag).enabled = tag == null;
    }

    /// <summary>A laser turret of the train, with a Ray of the given length (TurretRay).</summary>
    static LaserTurret DjTurret(GameObject parent, string name, float x, float y, string stage, float begin, float start, float end, float length)
    {
        var t = Place(Build.At(parent, name, typeof(LaserTurret)), x, y);
        var skel = Skeleton(t, name, d =>
        {
            d.AddAnimation("before fire", 0.5f); d.AddAnimation("fire", 1f); d.AddAnimation("after fire", 0.5f);
            d.AddAnimation("small laser collapse", 0.5f);
            Bone(d, "bone2", 0f, 0f);
        }, "Boss", 9);
        TurretNeons(skel, 2);
        var lt = t.GetComponent<LaserTurret>();
        lt.levelStage = stage;
        lt.beginRotation = begin; lt.startRotation = start; lt.endRotation = end; lt.rotationTime = 5f;
        lt.delayFirst = 0f; lt.delayNext = 0f; lt.delayFirstRQ = 0f; lt.delayNextRQ = 0f;
        TurretRay(t, skel, length);
        return lt;
    }

    /// <summary>The DJ train (level 5.2, stages 5 and 6): the root holds DjTrain and the Teleports of the ramp.</summary>
    static void DjTrainParts()
    {
        var root = Place(Build.Root("DjTrain", typeof(DjTrain), typeof(Teleports)), PlayerPoint(5).x, Ground(5));
        var dj = root.GetComponent<DjTrain>();
        dj.shootCannonFirst = 2f; dj.shootCannonNext = 6f;
        dj.increaseBallSpeed = 0.3f; dj.hitsOverallPhase1 = 6; dj.hitsOverallPhase2 = 4; dj.speedMultiplierPhase2 = 1.1f; dj.conveyorSpeed = 30f;
        dj.increaseBallSpeedPlus = 0.35f; dj.hitsOverallPhase1Plus = 7; dj.hitsOverallPhase2Plus = 5; dj.speedMultiplierPhase2Plus = 1.15f; dj.conveyorSpeedPlus = 35f;
        dj.increaseBallSpeedRQ = 0.4f; dj.hitsOverallPhase1RQ = 8; dj.hitsOverallPhase2RQ = 5; dj.speedMultiplierPhase2RQ = 1.2f; dj.conveyorSpeedRQ = 40f;
        dj.increaseBallSpeedRQPlus = 0.45f; dj.hitsOverallPhase1RQPlus = 9; dj.hitsOverallPhase2RQPlus = 6; dj.speedMultiplierPhase2RQPlus = 1.2f; dj.conveyorSpeedRQPlus = 45f;

        // The engine and its ramp: RampFollower rides the tilting "bone"; the pads 380 out (the portals float over the
        // hero's head), the balls' fall points under the claws, the comparison point left of them all (a ball rolls
        // along the ramp away from its own side, so the hero dodges it on the pad of that side).
        var engine = Build.At(root, "EngineMaster");
        var engineSkel = Skeleton(engine, "DjEngine", d => Bone(d, "bone", 0f, 0f), "Boss", 4);
        var ramp = Build.At(engine, "RampFollower", typeof(BoneFollower));
        ramp.GetComponent<BoneFollower>().skeletonRenderer = engineSkel; ramp.GetComponent<BoneFollower>().boneName = "bone";
        foreach (var (side, n, x) in new[] { ("L", 1, -380f), ("R", 3, 380f) })
        {
            var pad = Place(Build.At(ramp, "TeleportPoint_" + side + "/TeleportTrigger" + n), 0f, 170f);
            Place(pad.transform.parent.gameObject, x, 0f);
            Skeleton(pad, "Teleport", d => { foreach (var a in new[] { "start long", "loop on", "start short", "teleport off", "hit short" }) d.AddAnimation(a, 0.5f); }, "Boss", 4);
            Box<BoxCollider2D>(pad, 80f, 60f, "Teleport").enabled = false;
            Build.Inactive(pad);
        }
        var conveyor = Build.At(ramp, "ConveyorPoint");
        foreach (var (n, x) in new[] { ("ConveyorBelt_L", -150f), ("ConveyorBelt_R", 150f) })
            Build.Inactive(Place(Build.At(conveyor, n, typeof(SpriteRenderer)), x, -10f));
        foreach (var (n, x) in new[] { ("BallFallPoint_L1", -230f), ("BallFallPoint_L2", -170f), ("BallFallPoint_R1", 230f), ("BallFallPoint_R2", 170f), ("BallComparisonPoint", -700f) })
            Place(Build.At(ramp, n), x, 0f);
        DjTrigger<CircleCollider2D>(engine, "LaserTriggerDown", 0f, 90f, "DjLaserTrigger");
        Place(Build.At(engine, "ConveyorPointEnd"), 400f, 0f);
        Place(Build.At(engine, "WurstZombieEndPhasePosition"), 0f, 0f);

        // The booth: neon, hitpoints, switches, the phase 1 turrets and triggers, the DJ wurst.
        var boothRoot = Place(Build.At(root, "DjBooth", typeof(NeonAttachmentManager)), 0f, 400f);
        Skeleton(boothRoot, "DjBooth", d =>
        {
            d.AddAnimation("before booth showoff", 1f); d.AddAnimation("booth showoff", 4.5f); d.AddAnimation("booth death", 2.5f);
            for (int i = 1; i <= 4; i++) d.AddSlot("neon" + i, "neon" + i + "_red", "neon" + i + "_red", "neon" + i + "_green", "neon" + i + "_blue");
        }, "Boss", 5);
        boothRoot.GetComponent<NeonAttachmentManager>().isBooth = true;
        var booth = Build.At(boothRoot, "Booth");
        DjHitpoint(booth, "Hitpoint_L", -140f, 40f, "big hitpoint", true);
        DjHitpoint(booth, "Hitpoint_R", 140f, 40f, "big hitpoint", true);
        DjHitpoint(booth, "Hitpoint_L_Side", -480f, -100f, "side hitpoint", false);
        DjHitpoint(booth, "Hitpoint_R_Side", 480f, -100f, "side hitpoint", false);
        DjHitpoint(booth, "Switch_L", -450f, -20f, "small hitpoint", false);
        DjHitpoint(booth, "Switch_R", 450f, -20f, "small hitpoint", false);
        // The phase 1 lasers sweep from straight down to the pad on their side (and the hero on it).
        DjTurret(booth, "LaserTurret_L", -120f, 200f, "5.2_5", -90f, -90f, Mathf.Atan2(-600f, -260f) * Mathf.Rad2Deg, 700f);
        DjTurret(booth, "LaserTurret_R", 120f, 200f, "5.2_5", -90f, -90f, Mathf.Atan2(-600f, 260f) * Mathf.Rad2Deg, 700f);
        DjTrigger<CircleCollider2D>(booth, "LaserTriggerUp", 0f, -100f, "DjLaserTrigger");
        DjTrigger<PolygonCollider2D>(booth, "LaserTriggerArrow", -400f, -200f, null);
        Particles(booth, "GlassParticles");
        Build.Inactive(Particles(booth, "BoothExplosion").gameObject);
        DjWurstParts(Place(Build.At(booth, "DjWurst"), 0f, 60f));

        // The phase 2 side turrets: straight-down lasers that DjTurretMovement carries 460 towards the middle and back.
        foreach (var (n, x, dir) in new[] { ("LaserTurret_L2", -660f, 1f), ("LaserTurret_R2", 660f, -1f) })
        {
            var t = DjTurret(root, n, x, 560f, "5.2_6", -90f, -90f, -90f, 820f).gameObject;
            var m = t.AddComponent<DjTurretMovement>();
            m.speed = 80f; m.direction = dir; m.enabled = false;
            t.AddComponent<NeonAttachmentManager>().isLaser = true;
        }

        // Claws (1 upper, 2 lower) over the fall points; the fight slides them in from 675 further out.
        foreach (var (n, x, y) in new[] { ("Claw_R1", 230f, 460f), ("Claw_R2", 170f, 330f), ("Claw_L1", -230f, 460f), ("Claw_L2", -170f, 330f) })
        {
            var claw = Place(Build.At(root, n, typeof(NeonAttachmentManager)), x, y);
            Skeleton(claw, "DjClaw", d =>
            {
                d.AddAnimation("claw open", 0.4f); d.AddAnimation("claw close", 0.4f);
                for (int i = 1; i <= 3; i++) d.AddSlot("Neon" + i, "Neon" + i + "_red", "Neon" + i + "_red", "Neon" + i + "_green", "Neon" + i + "_blue");
            }, "Boss", 6);
            claw.GetComponent<NeonAttachmentManager>().isClaw = true;
            Place(Build.At(claw, "InstantiatePoint"), 0f, -60f);
        }

        // Cannons: each shot makes a power ball ("power create") and fires it at the hero ("power shot").
        foreach (var (n, x) in new[] { ("Cannon_L", -480f), ("Cannon_R", 480f) })
        {
            var c = Place(Build.At(root, n), x, 320f);
            Skeleton(c, "DjCannon", d =>
            {
                d.AddAnimation("cannon expand", 0.5f); d.AddAnimation("cannon shoot", 1f, (0.3f, "power create", 0), (0.8f, "power shot", 0));
                d.AddAnimation("cannon collapse", 0.5f);
            }, "Boss", 6);
            Place(Build.At(c, "CannonFollower/InstantiatePoint"), 0f, -40f);
        }

        var ball = Build.Prefab("DjBall", typeof(DjBall), typeof(SpriteRenderer));
        Box<CircleCollider2D>(ball, 80f, 80f, "Ball", true, 0f, 40f);
        dj.ballPrefab = ball;
        dj.powerballPrefab = PowerBallPrefab();
        var tparts = Build.Prefab("TeleportParticles");
        Particles(tparts, "");
        root.GetComponent<Teleports>().teleportParticlesPrefab = tparts;
    }

    /// <summary>The DJ wurst at his desk: a wurst zombie (DjWurst) that plays music until the booth falls, then walks at
    /// the hero; his head and torso colliders come on when he starts walking.</summary>
    static void DjWurstParts(GameObject w)
    {
        w.AddComponent<DjWurst>();
        Skeleton(w, "DjWurst", d =>
        {
            WalkerAnimations(d);
            d.AddAnimation("wurst playing music", 2f); d.AddAnimation("wurst playing music 2", 2f);
            d.AddAnimation("wurst showoff", 3f); d.AddAnimation("wurst angry", 0.8f);
        }, "Enemy", 4);
        var wurst = w.GetComponent<DjWurst>();
        wurst.speed = 60f;
        wurst.enabled = false;
        BonePieces(Skeleton(Build.At(w, "Bones"), "DjWurstBones", null, "Enemy", 3).gameObject, 120f);
        Build.Inactive(Box<PolygonCollider2D>(Place(Build.At(w, "HeadCollider"), 0f, 100f), 32f, 32f, "Enemy").gameObject);
        Build.Inactive(Box<PolygonCollider2D>(Place(Build.At(w, "TorsoCollider"), 0f, 50f), 40f, 60f, "Enemy").gameObject);
        Build.Inactive(Particles(Place(Build.At(w, "HeadshotBloodBone"), 0f, 100f), "BloodHead").gameObject);
    }
}
