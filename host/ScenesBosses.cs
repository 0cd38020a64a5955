// The boss fights' scene parts: each boss's children, colliders at its weak points, the skeleton data whose
// animation lengths and events the fight waits on, and the set pieces it uses, as the level scene file would hold them.
using System;
using Spine;
using Spine.Unity;
using UnityEngine;

static partial class LevelScenes
{
    /// <summary>A bone of a blank skeleton placed where the art would have it (skeleton space).</summary>
    static void Bone(SkeletonData d, string name, float x, float y)
    {
        // A bone that already exists keeps its index and is only moved, so calling this twice with
        // one name never adds a duplicate. A new bone takes the next index and has no parent.
        var b = d.FindBone(name);
        if (b == null) { b = new BoneData(d.bones.Count, name, null); d.bones.Add(b); }
        b.x = x; b.y = y;
    }

    /// <summary>A child that follows a bone of the boss's skeleton and carries a collider (BulletCollision reads its tag,
    /// and sends the hit to the collider's parent).</summary>
    static GameObject BoneCollider(GameObject boss, SkeletonAnimation skel, string name, string bone, float w, float h, string tag, bool enabled = true)
    {
        // Build.At reuses a child that already exists, so calling this again with the same name
        // retargets the follower instead of adding a second one.
        var go = Build.At(boss, name, typeof(BoneFollower));
        var f = go.GetComponent<BoneFollower>();
        f.skeletonRenderer = skel; f.boneName = bone;
        // Box returns the collider. With enabled false, the weak point starts off until something
        // switches it on.
        Box<PolygonCollider2D>(go, w, h, tag).enabled = enabled;
        return go;
    }

    // ------------------------------------------------------------------ 1.2: the pinguin viking king

    static void VikingKingAnimations(SkeletonData d)
    {
        foreach (var leg in new[] { "l.leg", "r.leg" })
        {
            d.AddAnimation("walking " + leg + " start", 0.4f);
            // Each leg has a short start animation and a 0.8 s loop whose "step" event fires 0.6 s
            // in.
            d.AddAnimation("walking " + leg, 0.8f, (0.6f, "step", 0));
        }
        d.AddAnimation("standing", 1f);
        d.AddAnimation("showoff", 4f, (1f, "showoff talk", 0), (3f, "showoff hahaha", 0));
        d.AddAnimation("shooting energy", 1.5f, (0.8f, "power ball", 0));
        d.AddAnimation("hit belly", 0.8f, (0f, "hit belly start", 0));
        d.AddAnimation("hit helmet", 0.6f);
        d.AddAnimation("hit head", 0.6f);
        // The "boss death ground hit" event comes 2 s into the 3 s death animation.
        d.AddAnimation("boss death", 3f, (2f, "boss death ground hit", 0));
        d.AddAnimation("kill player 1", 2f);
        // The brain bone sits 20 above the head bone, and the face bone sits 40 to the left of
        // them and lower. The colliders added below follow these points.
        Bone(d, "head", 0f, 380f); Bone(d, "brain", 0f, 400f); Bone(d, "torso", 0f, 170f); Bone(d, "face", -40f, 330f);
        Bone(d, "bone15", -120f, 250f);
        d.AddSlot("helmet", "helmet", "helmet"); d.AddSlot("oksy", "oksy", "oksy");
    }

    static void PinguinVikingKingParts(GameObject boss)
    {
        var k = boss.GetComponent<PinguinVikingKing>();
        k.speed = 40f;
        // Helmet and brain hits per mode: 3/5 base, 4/6 Plus, 4/6 RQ and 5/7 RQPlus. The two RQ
        // modes also set the power ball's speed, 350 and 420.
        k.helmetHits = 3; k.brainHits = 5; k.helmetHitsPlus = 4; k.brainHitsPlus = 6;
        k.helmetHitsRQ = 4; k.brainHitsRQ = 6; k.powerBallSpeedRQ = 350f;
        k.helmetHitsRQPlus = 5; k.brainHitsRQPlus = 7; k.powerBallSpeedRQPlus = 420f;
        // The returned SkeletonAnimation is the one every BoneCollider below follows. Its mesh is
        // hidden on the next line, but its bones still place the colliders.
        var body = Skeleton(boss, "Boss", VikingKingAnimations, "Boss", 5);
        body.GetComponent<MeshRenderer>().enabled = false;
        Skeleton(Build.At(boss, "ArmAnimation"), "BossArm", VikingKingAnimations, "Boss", 6).GetComponent<MeshRenderer>().enabled = false;
        foreach (var n in new[] { "BodyDeathAnimation", "ArmDeathAnimation", "BodyKillAnimation", "ArmKillAnimation" })
        {
            // Build.At finds the child that Skeleton just built, so the next line switches off
            // that same skeleton object.
            Skeleton(Build.At(boss, n), n, VikingKingAnimations, "Boss", 5);
            Build.Inactive(Build.At(boss, n));
        }
        // The helmet collider starts on. The brain and the first forehead collider below start
        // off, while ForeheadCollider0 on the same face bone starts on.
        var helmet = BoneCollider(boss, body, "HelmetCollider", "head", 140f, 80f, "VikingKingHelmet");
        // The helmet skeleton is a child of the helmet collider, so both move with the head bone.
        Skeleton(Build.At(helmet, "Helmet"), "VikingHelmet", d => d.AddSlot("overlay", "overlay", "overlay"), "Boss", 7);
        var brain = BoneCollider(boss, body, "BrainCollider", "brain", 120f, 60f, "VikingKingBrain", false);
        Skeleton(Build.At(brain, "Brain"), "VikingBrain", d => d.AddSlot("brain color", "brain color", "brain color"), "Boss", 7);
        Build.Inactive(Particles(brain, "Blood").gameObject);
        BoneCollider(boss, body, "ForeheadCollider", "face", 60f, 40f, "VikingKingBad", false);
        BoneCollider(boss, body, "ForeheadCollider0", "face", 60f, 30f, "VikingKingBad");
        BoneCollider(boss, body, "TorsoCollider", "torso", 220f, 260f, "VikingKingBad");
        foreach (var n in new[] { "GlassCollider1", "GlassCollider2", "NoseCollider", "FaceCollider" }) BoneCollider(boss, body, n, "face", 40f, 30f, "VikingKingBad");
        // The four helmet points fall in a line down and to the left: (0,380), (-100,260),
        // (-200,140) and (-300,20).
        for (int i = 0; i < 4; i++) Place(Build.At(boss, "HelmetPoint" + i), -100f * i, 380f - 120f * i);
        foreach (var hand in new[] { "RightHand", "LeftHand" }) Build.Inactive(Particles(boss, hand + "/Blood").gameObject);
        // The chandeliers are scene roots rather than children of the boss. They sit at the fifth
        // stage's camera x plus 0, 400 and 800 (-400 + 400·i for i = 1..3), 550 above its ground.
        for (int i = 1; i <= 3; i++)
            Skeleton(Place(Build.Root("Chandelier" + i), CameraPoint(5).x - 400f + 400f * i, Ground(5) + 550f), "Chandelier",
                d => { d.AddAnimation("moving", 1f); d.AddAnimation("still", 1f); }, "Background", 3);
        k.powerballPrefab = PowerBallPrefab();
    }

    // ------------------------------------------------------------------ 2.2: the sea serpent

    /// <summary>The serpent jumps out of the sea beside the player (who stands in the middle): from the left or the right
    /// point (mirrored), or high in the middle for its showoff. Its body is an arc of bone followers, tail (key 0) to head;
    /// its jaw attack's head lunges at the hero once the mouth's window has closed.</summary>
    static void SeaSerpentParts(GameObject boss)
    {
        var cam = CameraPoint(5);
        var s = boss.GetComponent<SeaSerpent>();
        // The wait after an attack gets shorter mode by mode: 1.5, 1.2, 1 and 0.8 s.
        s.afterAttackDelay = 1.5f; s.afterAttackDelayPlus = 1.2f; s.afterAttackDelayRQ = 1f; s.afterAttackDelayRQPlus = 0.8f;
        var skel = Skeleton(boss, "SeaSerpent", d =>
        {
            d.AddAnimation("high jump", 4f);
            d.AddAnimation("low jump", 2.5f);
            // The jaw window is open from 1 to 2.5 s of the 3 s attack, and from 0.8 to 2 s of the
            // 2.4 s "attack rq".
            d.AddAnimation("attack", 3f, (1f, "collider on", 0), (2.5f, "collider off", 0));
            d.AddAnimation("attack rq", 2.4f, (0.8f, "collider on", 0), (2f, "collider off", 0));
            d.AddAnimation("escape", 1.5f);
            d.AddAnimation("death", 3f, (1f, "collider on", 0));
            d.AddAnimation("death loop", 2f);
            d.AddAnimation("after death", 2f);
            d.AddSlot("tail", "tail", "tail");
            // This gives body1..body10 and joint2..joint11: each body slot has the joint one
            // number above it.
            for (int i = 1; i <= 10; i++) { d.AddSlot("body" + i, "body" + i, "body" + i); d.AddSlot("joint" + (i + 1), "joint" + (i + 1), "joint" + (i + 1)); }
            foreach (var w in new[] { "wing_far", "wing_close", "wing_far2", "wing_close2" }) d.AddSlot(w, w, w);
            for (int i = 0; i <= 12; i++)
            {
                // Min clamps i at 11, so body_11 and body_12 share the same x. With f = i/11, x
                // runs from -250 at the tail to 250, and y = 420·sin(0.85πf) rises to 420 near f ≈
                // 0.59 (between body_6 and body_7). At f = 1 it falls back to about 191 for
                // body_11, and to about 141 for body_12 after the extra -50.
                float f = Mathf.Min(i, 11) / 11f;
                Bone(d, "body_" + i, -250f + 500f * f, 420f * Mathf.Sin(f * Mathf.PI * 0.85f) + (i == 12 ? -50f : 0f));
            }
            Bone(d, "jaws", 350f, 160f);
            // The bite starts exactly when each attack's collider goes off: at 2.5 s the keys run
            // 2.5, 2.7, 2.9 (inside 3 s), and at 2 s they run 2.0, 2.2, 2.4, ending on that
            // animation's last frame. The head bones and jaws move by (200, -40) and come back.
            foreach (var (attack, bite) in new[] { ("attack", 2.5f), ("attack rq", 2f) })   // the jaws close on the hero beside the jump point
                foreach (var b in new[] { "body_11", "body_12", "jaws" }) d.AddBoneMotion(attack, b, (bite, 0f, 0f), (bite + 0.2f, 200f, -40f), (bite + 0.4f, 0f, 0f));
        }, "Boss", 5);
        // The serpent's own mesh is hidden. Only its bone followers and their pieces carry the
        // fight.
        boss.GetComponent<MeshRenderer>().enabled = false;
        for (int i = 0; i <= 12; i++)
        {
            // The thirteen followers are named Tail (body_0), Body_1..Body_10, HeadTop (body_11)
            // and HeadBottom (body_12). All of them start with their collider off.
            string n = i == 0 ? "Tail" : i == 11 ? "HeadTop" : i == 12 ? "HeadBottom" : "Body_" + i;
            var seg = BoneCollider(boss, skel, n, "body_" + i, 70f, 70f, "SeaSerpent", false);
            // The two head followers get no detached pieces, and the tail gets no joint because
            // the joint slots start at 2.
            if (i > 10) continue;
            foreach (var part in i == 0 ? new[] { "DetachedBody" } : new[] { "DetachedBody", "DetachedJoint" })
            {
                // Each detached piece comes twice, as a plain sprite and as a tk2d overlay, and
                // both start inactive.
                Build.Inactive(Build.At(seg, part, typeof(SpriteRenderer)));
                Build.Inactive(Build.At(seg, part + "Overlay", typeof(tk2dSprite), typeof(MeshRenderer)));
            }
        }
        var mouth = Build.At(boss, "MouthHitpoint", typeof(BoneFollower));
        mouth.GetComponent<BoneFollower>().skeletonRenderer = skel; mouth.GetComponent<BoneFollower>().boneName = "jaws";
        // The mouth's box starts off, like the body colliders.
        Box<BoxCollider2D>(mouth, 80f, 60f, "SeaSerpentMouth").enabled = false;
        var chicken = Build.At(boss, "ChickenBoneFollower", typeof(BoneFollower));
        chicken.GetComponent<BoneFollower>().skeletonRenderer = skel; chicken.GetComponent<BoneFollower>().boneName = "body_11";
        // InstantiatePoint rides on body_11 with the chicken follower.
        Build.At(chicken, "InstantiatePoint");
        // The two low jump points sit 500 to either side of the fifth stage's camera x, 80 below
        // its ground. The right one is turned 180° about y so that a jump from it is mirrored. The
        // high jump point is 250 right of the camera, 200 below the ground.
        Build.At(boss, "LowJumpLeft").transform.position = new Vector3(cam.x - 500f, Ground(5) - 80f, 0f);
        Build.At(boss, "LowJumpRight").transform.position = new Vector3(cam.x + 500f, Ground(5) - 80f, 0f);
        Build.At(boss, "LowJumpRight").transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        Build.At(boss, "HighJump").transform.position = new Vector3(cam.x + 250f, Ground(5) - 200f, 0f);
        // ChickenDragonPrefab is used rather than ChickenDragonInSky, so the minion is neither
        // parented to the camera nor switched off.
        s.minionPrefab = ChickenDragonPrefab();
        s.minionPrefab.name = "ChickenDragon_Minion";      // DeathCollider knows an enemy by its name up to the first '_'
    }

    // ------------------------------------------------------------------ 3.2: the ancient eye

    /// <summary>The eye hovers over its base, 600 in front of the player; it looks along its -x (the pupil, the good
    /// collider, on that side; the bad one behind). Two rings of blocking pieces turn around it. Its ray (EyeRay) runs from
    /// the pupil along the look and moves the Hit (a kill collider) to what it meets, the eye's own colliders being off its
    /// mask; the eye hovers high enough that the ray's sweep, down the ground toward the player, ends on him.</summary>
    static void AncientEyeParts(GameObject boss)
    {
        var a = boss.GetComponent<AncientEye>();
        // From mode to mode the eye, the rings and the ray get faster and the hit counts rise: 12,
        // 14, 15 and 18 health hits. The two ring speeds always have opposite signs.
        a.healthStage = 1; a.releaseMissleTime = 10f; a.releaseMissleTimeAfterRay = 2f;
        a.eyeSpeed = 60f; a.ringSpeed1 = -90f; a.ringSpeed2 = 45f; a.raySpeed = -15f; a.changeHealthStageHits = 4; a.increaseParameter = 0.2f; a.healthHits = 12;
        a.eyeSpeedPlus = 70f; a.ringSpeed1Plus = -100f; a.ringSpeed2Plus = 50f; a.raySpeedPlus = -18f; a.changeHealthStageHitsPlus = 4; a.increaseParameterPlus = 0.2f; a.healthHitsPlus = 14;
        a.eyeSpeedRQ = 80f; a.ringSpeed1RQ = -110f; a.ringSpeed2RQ = 55f; a.raySpeedRQ = -20f; a.changeHealthStageHitsRQ = 5; a.increaseParameterRQ = 0.25f; a.healthHitsRQ = 15;
        a.eyeSpeedRQPlus = 90f; a.ringSpeed1RQPlus = -120f; a.ringSpeed2RQPlus = 60f; a.raySpeedRQPlus = -22f; a.changeHealthStageHitsRQPlus = 5; a.increaseParameterRQPlus = 0.25f; a.healthHitsRQPlus = 18;
        var eye = Place(Build.At(boss, "Eye"), 0f, 330f);
        Skeleton(eye, "AncientEyeEye", d =>
        {
            d.AddAnimation("before showoff", 1f); d.AddAnimation("showoff", 3f); d.AddAnimation("hit eye closed", 0.5f); d.AddAnimation("hit eye open", 0.5f);
            d.AddAnimation("eye open", 0.4f); d.AddAnimation("eye close", 0.4f); d.AddAnimation("fire laser", 1f, (0f, "fire laser", 0)); d.AddAnimation("death", 2f);
            d.AddSlot("ring1", "ring1", "ring1"); d.AddSlot("ring2", "ring2", "ring2");
        }, "Boss", 5);
        // The good collider sits 55 toward -x, the side the eye looks along. The bad one sits 40
        // behind it. The two Ray variants start off.
        BossBox(Build.At(eye, "EyeColliderGood"), 50f, 90f, "AncientEye", -55f, 0f);
        BossBox(Build.At(eye, "EyeColliderBad"), 80f, 120f, "AncientEyeRing", 40f, 0f);
        BossBox(Build.At(eye, "EyeColliderGoodRay"), 100f, 100f, "AncientEye").enabled = false;
        BossBox(Build.At(eye, "EyeColliderBadRay"), 40f, 40f, "AncientEyeRing", 70f, 0f).enabled = false;
        // The gun sits 80 above the eye, and the rocket's move position is 60 further along its x.
        var gun = Skeleton(Place(Build.At(eye, "EyeFollower/EyeGun"), 0f, 80f), "EyeGun", d => { d.AddAnimation("load", 0.3f); d.AddAnimation("fire", 0.3f); }, "Boss", 6);
        Place(Build.At(gun.gameObject, "MoveRocketPosition"), 60f, 0f);
        // RayStart sits 70 along -x and RayDirection sits 200 along -x, so the line from one to
        // the other points the way the eye looks.
        var start = Place(Build.At(eye, "RayStart"), -70f, 0f);
        foreach (var n in new[] { "LaserStartParticles", "LaserMiddleParticles" }) Build.Inactive(Particles(start, n).gameObject);
        // Build.At finds the LaserStartParticles made just above, so the sub-emitter is nested
        // under it and starts under an inactive parent.
        Particles(start, "LaserStartParticles/LaserStartParticlesSubEmitter");
        Place(Build.At(eye, "RayDirection"), -200f, 0f);
        foreach (var (n, r, speed) in new[] { ("Ring1", 150f, 0), ("Ring2", 210f, 1) })
        {
            var ring = Place(Build.At(boss, n, typeof(SpriteRenderer)), 0f, 330f);
            // Each ring has its pieces at +r and -r on x: (±150, 0) for Ring1 and (±210, 0) for
            // Ring2.
            for (int i = 0; i < 2; i++)                    // two pieces opposite each other; the rest of the ring is open
                BossBox(Build.At(ring, "Piece" + i), 40f, 40f, "AncientEyeRing", (i == 0 ? 1 : -1) * r, 0f);
        }
        Skeleton(Build.At(boss, "Base"), "EyeBase", d => { d.AddAnimation("open platform", 1.5f); d.AddAnimation("after open platform", 0.5f); }, "Boss", 4);
        // The rocket points step left behind the eye's look side, at (-360,250), (-420,200) and
        // (-480,250), because i % 2 alternates the height.
        for (int i = 1; i <= 3; i++) Place(Build.At(boss, "RocketPoints/" + i), -300f - 60f * i, 200f + 50f * (i % 2));
        BossRay(boss, "Ray", "Hit", start.transform, eye.transform.Find("RayDirection"));
        a.rocketPrefab = EyeRocketPrefab().GetComponent<EyeRocket>();
    }

    /// <summary>The eye's rocket: flies out to a rocket point, turns and falls on the player unless the spear hits it.</summary>
    static GameObject EyeRocketPrefab()
    {
        var r = Build.Prefab("EyeRocket", typeof(EyeRocket));
        Skeleton(r, "EyeRocket", d =>
        {
            d.AddAnimation("missile expand", 0.3f);
            // The rocket gets one attachment per episode skin, the same list the enemies use.
            foreach (var skin in SkinNames) d.AddSkinAttachments(skin, "rocket", "rocket");
        }, "Boss", 8);
        Box<PolygonCollider2D>(Build.At(r, "Collider"), 60f, 30f, "AncientEyeRocket");
        foreach (var n in new[] { "RocketSmoke", "RocketFire" }) Particles(r, n);
        // The smoke and fire particles start on, while both explosions start off.
        foreach (var n in new[] { "Explosion", "SelfExplosion" }) Build.Inactive(Particles(r, n).gameObject);
        return r;
    }
}

static partial class LevelScenes
{
    // ------------------------------------------------------------------ 4.2: the golem

    /// <summary>The golem stands over the middle of three teleport pads (the player on the middle one): its head high in
    /// the middle with a laser head on each side and two laser eyes, its fists over the side pads. The hero moves
    /// between the pads by spearing them (Teleports).</summary>
    static void GolemParts(GameObject boss)
    {
        // Every head, hand and pad offset below is measured from the boss placed here, at the
        // fifth stage's player x on its ground.
        var p = PlayerPoint(5);
        float g = Ground(5);
        Place(boss, p.x, g);
        var k = boss.GetComponent<Golem>();
        // Each mode has its own values. The two RQ modes also allow simultaneous attacks, and
        // their attack times start shorter: 4, 3.6, 3.4 and 3 s.
        k.attackTime = 4f; k.attackTimeDecrease = 0.05f; k.changeRatio = 2f; k.hitsFistLeft = 3; k.hitsFistRight = 3; k.hitsHead = 4;
        k.hitsOverallPhase2 = 6; k.attackTimePhase2 = 1.5f; k.attackTimeDecreasePhase2 = 0.1f;
        k.discoRotationSpeed = 60f; k.discoRotationSpeedIncrease = 20f; k.discoRotationTime = 4f;
        k.attackTimePlus = 3.6f; k.attackTimeDecreasePlus = 0.05f; k.hitsFistLeftPlus = 4; k.hitsFistRightPlus = 4; k.hitsHeadPlus = 4;
        k.hitsOverallPhase2Plus = 7; k.discoRotationSpeedPlus = 70f; k.discoRotationSpeedIncreasePlus = 20f; k.discoRotationTimePlus = 4.5f;
        k.allowSimultaneousAttackRQ = true; k.attackTimeRQ = 3.4f; k.attackTimeDecreaseRQ = 0.06f; k.hitsFistLeftRQ = 4; k.hitsFistRightRQ = 4; k.hitsHeadRQ = 5;
        k.hitsOverallPhase2RQ = 8; k.discoRotationSpeedRQ = 80f; k.discoRotationSpeedIncreaseRQ = 25f; k.discoRotationTimeRQ = 5f;
        k.allowSimultaneousAttackRQPlus = true; k.attackTimeRQPlus = 3f; k.attackTimeDecreaseRQPlus = 0.06f; k.hitsFistLeftRQPlus = 5; k.hitsFistRightRQPlus = 5; k.hitsHeadRQPlus = 5;
        k.hitsOverallPhase2RQPlus = 9; k.discoRotationSpeedRQPlus = 90f; k.discoRotationSpeedIncreaseRQPlus = 25f; k.discoRotationTimeRQPlus = 5.5f;
        var head = Place(Build.At(boss, "Head"), 0f, 520f);
        Skeleton(head, "GolemHead", d =>
        {
            // The voice-over event fires 1 s into the 6 s showoff.
            d.AddAnimation("showoff start", 6f, (1f, "4 boss showoff vo", 0));
            d.AddAnimation("before fire down", 0.5f); d.AddAnimation("fire down loop", 1f); d.AddAnimation("fire down final", 0.3f); d.AddAnimation("after fire down", 0.5f);
            foreach (var s in new[] { "left", "right" })
            {
                // A side hitpoint activates 2 s into its 2.5 s wind-up and deactivates when its
                // "after fire" animation starts.
                d.AddAnimation("before fire " + s + " phase 1", 2.5f, (2f, "hitpoint activate", 0));
                d.AddAnimation("before fire " + s + " phase 1 loop", 1f);
                d.AddAnimation("after fire " + s + " phase 1", 0.8f, (0f, "hitpoint deactivate", 0));
            }
            foreach (var s in new[] { "l", "r" }) { d.AddAnimation("hitpoint " + s + " profile", 0.5f); d.AddAnimation("hitpoint hit " + s + " profile", 0.4f); }
            d.AddAnimation("close eyes", 1f); d.AddAnimation("before fire angry", 2f); d.AddAnimation("hitpoint hit front", 0.4f); d.AddAnimation("showoff phase 2", 2.5f);
            foreach (var s in new[] { "outside", "rotation", "inside" }) { d.AddAnimation("before fire two " + s, 1f); d.AddAnimation("after fire two " + s, 1f); }
            d.AddAnimation("fire two directions loop", 1f); d.AddAnimation("shield off", 0.3f); d.AddAnimation("hitpoint front", 0.5f); d.AddAnimation("shield on", 0.3f);
            d.AddAnimation("golem death", 4f);
            // The profile bones at ±220 line up with the laser heads below, and the eye bones at
            // (±60, 40) line up with the laser eyes.
            Bone(d, "Profile L", -220f, 0f); Bone(d, "Profile R", 220f, 0f); Bone(d, "l eye", -60f, 40f); Bone(d, "r eye", 60f, 40f);
            foreach (var s in new[] { "Face_Front_L", "Face_Front_R", "Jaw", "L_Brow", "R_Brow", "Top_Hitpoint_Overlay" }) d.AddSlot(s, s, s);
            d.AddSlot("Shield_Back", null, "Shield_Back"); d.AddSlot("Back", "Back", "Back", "Broken_Back");
        }, "Boss", 5).GetComponent<MeshRenderer>().enabled = false;
        foreach (var (n, x) in new[] { ("LaserLeft", -220f), ("LaserRight", 220f) })
        {
            var l = Place(Build.At(head, n), x, 0f);
            Box<PolygonCollider2D>(Build.At(l, "LaserHead/HeadColliderGood"), 90f, 90f, "GolemHandBad").enabled = false;
            // The bad collider is pushed a quarter of the head's offset back toward the middle:
            // +55 for the left head at -220, and -55 for the right one. Both colliders carry the
            // GolemHandBad tag and start off.
            Box<PolygonCollider2D>(Place(Build.At(l, "LaserHead/HeadColliderBad"), -x / 4f, 40f), 40f, 60f, "GolemHandBad").enabled = false;
            Build.Inactive(Particles(l, "LaserHead/RayStart/LaserStartParticles").gameObject);
            Build.Inactive(Build.At(l, "Ray", typeof(LineRenderer)));
            Build.Inactive(Particles(l, "Hit/LaserEndParticles").gameObject);
            Build.Inactive(Build.At(l, "Hit"));
        }
        foreach (var (n, x) in new[] { ("LaserEyeLeft", -60f), ("LaserEyeRight", 60f) })
        {
            var l = Place(Build.At(head, n), x, 40f);
            Build.Inactive(Particles(l, "LaserEye/RayStart/LaserStartParticles").gameObject);
            Build.Inactive(Build.At(l, "Ray", typeof(LineRenderer)));
            // This collider starts enabled, but its Hit parent is switched off two lines below, so
            // it can only kill once Hit is activated.
            Box<BoxCollider2D>(Build.At(l, "Hit/HitCollider"), 30f, 30f, "Laser");
            Build.Inactive(Particles(l, "Hit/LaserEndParticles").gameObject);
            Build.Inactive(Build.At(l, "Hit"));
        }
        // The phase-two collider starts off.
        Box<PolygonCollider2D>(Build.At(head, "ColliderPhase2"), 160f, 160f, "GolemHandBad").enabled = false;
        Place(Build.At(head, "HitPosition"), 0f, -120f);
        foreach (var (n, x) in new[] { ("HandLeft", -450f), ("HandRight", 450f) })
        {
            var hand = Place(Build.At(boss, n), x, 380f);
            Skeleton(hand, "GolemHand", d =>
            {
                d.AddAnimation("before hitpoint", 0.3f, (0.25f, "hand hitpoint start", 0)); d.AddAnimation("hitpoint loop", 0.5f);
                d.AddAnimation("after hitpoint", 0.3f, (0f, "hand hitpoint end", 0)); d.AddAnimation("hand explosion", 1f); d.AddAnimation("hand destroyed", 0.5f);
            }, "Boss", 6).GetComponent<MeshRenderer>().enabled = false;
            var hc = Build.At(hand, "HandCollider");
            Box<PolygonCollider2D>(hc, 110f, 100f, "GolemHand").enabled = false;
            Build.Inactive(Particles(hc, "SelfExplosion").gameObject);
            Box<PolygonCollider2D>(Place(Build.At(hand, "HandColliderBadDown"), 0f, -65f), 120f, 20f, "GolemHandBad").enabled = false;
            // The upright bad collider sits 70 toward the outer side of each hand: -70 on the left
            // and +70 on the right.
            Box<PolygonCollider2D>(Place(Build.At(hand, "HandColliderBadUp"), Mathf.Sign(x) * 70f, 0f), 20f, 100f, "GolemHandBad").enabled = false;
        }
        // Only the left fist has these two points: 60 above the boss for the hit, 600 above it
        // raised.
        Place(Build.At(boss, "FistLeftHit"), -450f, 60f);
        Place(Build.At(boss, "FistLeftUp"), -450f, 600f);
        var tp = Place(Build.Root("Teleports", typeof(Teleports)), p.x, g);
        for (int i = 1; i <= 3; i++)
        {
            // The pads sit at -450, 0 and 450 from the player's point, which puts the side pads
            // under the hands at ±450. Each pad starts inactive with its collider off.
            var t = Place(Build.At(tp, "TeleportTrigger" + i), 450f * (i - 2), 30f);
            Skeleton(t, "Teleport", d => { foreach (var a in new[] { "start long", "loop on", "start short", "teleport off", "hit short" }) d.AddAnimation(a, 0.5f); }, "Enemy", 4);
            Box<BoxCollider2D>(t, 80f, 60f, "Teleport").enabled = false;
            Build.Inactive(t);
        }
        var tparts = Build.Prefab("TeleportParticles");
        Particles(tparts, "");
        tp.GetComponent<Teleports>().teleportParticlesPrefab = tparts;
        k.teleports = tp.GetComponent<Teleports>();
        k.teleports.currentTeleport = 2;        // the pads as the inspector holds them (the golem's Start shows them first)
        // The three pad fields refer to the scene objects built above, found by name under the
        // Teleports root.
        k.teleports.teleport1 = tp.transform.Find("TeleportTrigger1").gameObject; k.teleports.teleport2 = tp.transform.Find("TeleportTrigger2").gameObject;
        k.teleports.teleport3 = tp.transform.Find("TeleportTrigger3").gameObject;
        // The mouth shot prefab waits at the player's x, 440 above the ground, with a 60 by 120
        // "Laser" box.
        var shot = Place(Build.Prefab("GolemMouthShot", typeof(SpriteRenderer)), p.x, g + 440f);
        Box<BoxCollider2D>(shot, 60f, 120f, "Laser");
        k.mouthShotPrefab = shot;
        var ex = Build.Prefab("GolemExplosion");
        Particles(ex, "");
        // The explosion prefab holds its particles at its own root, like TeleportParticles.
        k.explosionParticlesPrefab = ex;
        // The middle laser kills through the hero's middle laser collider (LaserAttackMiddle).
        Box<BoxCollider2D>(Place(Build.At(GameObject.Find("Player"), "KillColliders/15_M", typeof(DeathCollider)), 0f, 40f), 60f, 160f);
    }
}
