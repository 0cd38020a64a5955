// The boss fights' scene parts (issue 13): each boss's children, colliders at its weak points, the skeleton data whose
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
        var b = d.FindBone(name);
        if (b == null) { b = new BoneData(d.bones.Count, name, null); d.bones.Add(b); }
        b.x = x; b.y = y;
    }

    /// <summary>A child that follows a bone of the boss's skeleton and carries a collider (BulletCollision reads its tag,
    /// and sends the hit to the collider's parent).</summary>
    static GameObject BoneCollider(GameObject boss, SkeletonAnimation skel, string name, string bone, float w, float h, string tag, bool enabled = true)
    {
        var go = Build.At(boss, name, typeof(BoneFollower));
        var f = go.GetComponent<BoneFollower>();
        f.skeletonRenderer = skel; f.boneName = bone;
        Box<PolygonCollider2D>(go, w, h, tag).enabled = enabled;
        return go;
    }

    // ------------------------------------------------------------------ 1.2: the pinguin viking king

    static void VikingKingAnimations(SkeletonData d)
    {
        foreach (var leg in new[] { "l.leg", "r.leg" })
        {
            d.AddAnimation("walking " + leg + " start", 0.4f);
            d.AddAnimation("walking " + leg, 0.8f, (0.6f, "step", 0));
        }
        d.AddAnimation("standing", 1f);
        d.AddAnimation("showoff", 4f, (1f, "showoff talk", 0), (3f, "showoff hahaha", 0));
        d.AddAnimation("shooting energy", 1.5f, (0.8f, "power ball", 0));
        d.AddAnimation("hit belly", 0.8f, (0f, "hit belly start", 0));
        d.AddAnimation("hit helmet", 0.6f);
        d.AddAnimation("hit head", 0.6f);
        d.AddAnimation("boss death", 3f, (2f, "boss death ground hit", 0));
        d.AddAnimation("kill player 1", 2f);
        Bone(d, "head", 0f, 380f); Bone(d, "brain", 0f, 400f); Bone(d, "torso", 0f, 170f); Bone(d, "face", -40f, 330f);
        Bone(d, "bone15", -120f, 250f);
        d.AddSlot("helmet", "helmet", "helmet"); d.AddSlot("oksy", "oksy", "oksy");
    }

    static void PinguinVikingKingParts(GameObject boss)
    {
        var k = boss.GetComponent<PinguinVikingKing>();
        k.speed = 40f;
        k.helmetHits = 3; k.brainHits = 5; k.helmetHitsPlus = 4; k.brainHitsPlus = 6;
        k.helmetHitsRQ = 4; k.brainHitsRQ = 6; k.powerBallSpeedRQ = 350f;
        k.helmetHitsRQPlus = 5; k.brainHitsRQPlus = 7; k.powerBallSpeedRQPlus = 420f;
        var body = Skeleton(boss, "Boss", VikingKingAnimations, "Boss", 5);
        body.GetComponent<MeshRenderer>().enabled = false;
        Skeleton(Build.At(boss, "ArmAnimation"), "BossArm", VikingKingAnimations, "Boss", 6).GetComponent<MeshRenderer>().enabled = false;
        foreach (var n in new[] { "BodyDeathAnimation", "ArmDeathAnimation", "BodyKillAnimation", "ArmKillAnimation" })
        {
            Skeleton(Build.At(boss, n), n, VikingKingAnimations, "Boss", 5);
            Build.Inactive(Build.At(boss, n));
        }
        var helmet = BoneCollider(boss, body, "HelmetCollider", "head", 140f, 80f, "VikingKingHelmet");
        Skeleton(Build.At(helmet, "Helmet"), "VikingHelmet", d => d.AddSlot("overlay", "overlay", "overlay"), "Boss", 7);
        var brain = BoneCollider(boss, body, "BrainCollider", "brain", 120f, 60f, "VikingKingBrain", false);
        Skeleton(Build.At(brain, "Brain"), "VikingBrain", d => d.AddSlot("brain color", "brain color", "brain color"), "Boss", 7);
        Build.Inactive(Particles(brain, "Blood").gameObject);
        BoneCollider(boss, body, "ForeheadCollider", "face", 60f, 40f, "VikingKingBad", false);
        BoneCollider(boss, body, "ForeheadCollider0", "face", 60f, 30f, "VikingKingBad");
        BoneCollider(boss, body, "TorsoCollider", "torso", 220f, 260f, "VikingKingBad");
        foreach (var n in new[] { "GlassCollider1", "GlassCollider2", "NoseCollider", "FaceCollider" }) BoneCollider(boss, body, n, "face", 40f, 30f, "VikingKingBad");
        for (int i = 0; i < 4; i++) Place(Build.At(boss, "HelmetPoint" + i), -100f * i, 380f - 120f * i);
        foreach (var hand in new[] { "RightHand", "LeftHand" }) Build.Inactive(Particles(boss, hand + "/Blood").gameObject);
        for (int i = 1; i <= 3; i++)
            Skeleton(Place(Build.Root("Chandelier" + i), CameraPoint(5).x - 400f + 400f * i, Ground(5) + 550f), "Chandelier",
                d => { d.AddAnimation("moving", 1f); d.AddAnimation("still", 1f); }, "Background", 3);
        k.powerballPrefab = PowerBallPrefab();
    }

    // ------------------------------------------------------------------ 2.2: the sea serpent

    /// <summary>The serpent jumps out of the sea beside the player (who stands in the middle): from the left or the right
    /// point (mirrored), or high in the middle for its showoff. Its body is an arc of bone followers, tail (key 0) to head.</summary>
    static void SeaSerpentParts(GameObject boss)
    {
        var cam = CameraPoint(5);
        var s = boss.GetComponent<SeaSerpent>();
        s.afterAttackDelay = 1.5f; s.afterAttackDelayPlus = 1.2f; s.afterAttackDelayRQ = 1f; s.afterAttackDelayRQPlus = 0.8f;
        var skel = Skeleton(boss, "SeaSerpent", d =>
        {
            d.AddAnimation("high jump", 4f);
            d.AddAnimation("low jump", 2.5f);
            d.AddAnimation("attack", 3f, (1f, "collider on", 0), (2.5f, "collider off", 0));
            d.AddAnimation("attack rq", 2.4f, (0.8f, "collider on", 0), (2f, "collider off", 0));
            d.AddAnimation("escape", 1.5f);
            d.AddAnimation("death", 3f, (1f, "collider on", 0));
            d.AddAnimation("death loop", 2f);
            d.AddAnimation("after death", 2f);
            d.AddSlot("tail", "tail", "tail");
            for (int i = 1; i <= 10; i++) { d.AddSlot("body" + i, "body" + i, "body" + i); d.AddSlot("joint" + (i + 1), "joint" + (i + 1), "joint" + (i + 1)); }
            foreach (var w in new[] { "wing_far", "wing_close", "wing_far2", "wing_close2" }) d.AddSlot(w, w, w);
            for (int i = 0; i <= 12; i++)
            {
                float f = Mathf.Min(i, 11) / 11f;
                Bone(d, "body_" + i, -250f + 500f * f, 420f * Mathf.Sin(f * Mathf.PI * 0.85f) + (i == 12 ? -50f : 0f));
            }
            Bone(d, "jaws", 350f, 160f);
        }, "Boss", 5);
        boss.GetComponent<MeshRenderer>().enabled = false;
        for (int i = 0; i <= 12; i++)
        {
            string n = i == 0 ? "Tail" : i == 11 ? "HeadTop" : i == 12 ? "HeadBottom" : "Body_" + i;
            var seg = BoneCollider(boss, skel, n, "body_" + i, 70f, 70f, "SeaSerpent", false);
            if (i > 10) continue;
            foreach (var part in i == 0 ? new[] { "DetachedBody" } : new[] { "DetachedBody", "DetachedJoint" })
            {
                Build.Inactive(Build.At(seg, part, typeof(SpriteRenderer)));
                Build.Inactive(Build.At(seg, part + "Overlay", typeof(tk2dSprite), typeof(MeshRenderer)));
            }
        }
        var mouth = Build.At(boss, "MouthHitpoint", typeof(BoneFollower));
        mouth.GetComponent<BoneFollower>().skeletonRenderer = skel; mouth.GetComponent<BoneFollower>().boneName = "jaws";
        Box<BoxCollider2D>(mouth, 80f, 60f, "SeaSerpentMouth").enabled = false;
        var chicken = Build.At(boss, "ChickenBoneFollower", typeof(BoneFollower));
        chicken.GetComponent<BoneFollower>().skeletonRenderer = skel; chicken.GetComponent<BoneFollower>().boneName = "body_11";
        Build.At(chicken, "InstantiatePoint");
        Build.At(boss, "LowJumpLeft").transform.position = new Vector3(cam.x - 500f, Ground(5) - 80f, 0f);
        Build.At(boss, "LowJumpRight").transform.position = new Vector3(cam.x + 500f, Ground(5) - 80f, 0f);
        Build.At(boss, "LowJumpRight").transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        Build.At(boss, "HighJump").transform.position = new Vector3(cam.x + 250f, Ground(5) - 200f, 0f);
        s.minionPrefab = ChickenDragonPrefab();
        s.minionPrefab.name = "ChickenDragon_Minion";      // DeathCollider knows an enemy by its name up to the first '_'
    }

    // ------------------------------------------------------------------ 3.2: the ancient eye

    /// <summary>The eye hovers over its base, 600 in front of the player; it looks along its -x (the pupil, the good
    /// collider, on that side; the bad one behind). Two rings of blocking pieces turn around it. Its ray (EyeRay) runs from
    /// the pupil along the look and moves the Hit (a kill collider) to what it meets.</summary>
    static void AncientEyeParts(GameObject boss)
    {
        var a = boss.GetComponent<AncientEye>();
        a.healthStage = 1; a.releaseMissleTime = 10f; a.releaseMissleTimeAfterRay = 2f;
        a.eyeSpeed = 60f; a.ringSpeed1 = -90f; a.ringSpeed2 = 45f; a.raySpeed = -15f; a.changeHealthStageHits = 4; a.increaseParameter = 0.2f; a.healthHits = 12;
        a.eyeSpeedPlus = 70f; a.ringSpeed1Plus = -100f; a.ringSpeed2Plus = 50f; a.raySpeedPlus = -18f; a.changeHealthStageHitsPlus = 4; a.increaseParameterPlus = 0.2f; a.healthHitsPlus = 14;
        a.eyeSpeedRQ = 80f; a.ringSpeed1RQ = -110f; a.ringSpeed2RQ = 55f; a.raySpeedRQ = -20f; a.changeHealthStageHitsRQ = 5; a.increaseParameterRQ = 0.25f; a.healthHitsRQ = 15;
        a.eyeSpeedRQPlus = 90f; a.ringSpeed1RQPlus = -120f; a.ringSpeed2RQPlus = 60f; a.raySpeedRQPlus = -22f; a.changeHealthStageHitsRQPlus = 5; a.increaseParameterRQPlus = 0.25f; a.healthHitsRQPlus = 18;
        var eye = Place(Build.At(boss, "Eye"), 0f, 300f);
        Skeleton(eye, "AncientEyeEye", d =>
        {
            d.AddAnimation("before showoff", 1f); d.AddAnimation("showoff", 3f); d.AddAnimation("hit eye closed", 0.5f); d.AddAnimation("hit eye open", 0.5f);
            d.AddAnimation("eye open", 0.4f); d.AddAnimation("eye close", 0.4f); d.AddAnimation("fire laser", 1f, (0f, "fire laser", 0)); d.AddAnimation("death", 2f);
            d.AddSlot("ring1", "ring1", "ring1"); d.AddSlot("ring2", "ring2", "ring2");
        }, "Boss", 5);
        Box<PolygonCollider2D>(Place(Build.At(eye, "EyeColliderGood"), -55f, 0f), 50f, 90f, "AncientEye");
        Box<PolygonCollider2D>(Place(Build.At(eye, "EyeColliderBad"), 40f, 0f), 80f, 120f, "AncientEyeRing");
        Box<PolygonCollider2D>(Place(Build.At(eye, "EyeColliderGoodRay"), 0f, 0f), 100f, 100f, "AncientEye").enabled = false;
        Box<PolygonCollider2D>(Place(Build.At(eye, "EyeColliderBadRay"), 70f, 0f), 40f, 40f, "AncientEyeRing").enabled = false;
        var gun = Skeleton(Place(Build.At(eye, "EyeFollower/EyeGun"), 0f, 80f), "EyeGun", d => { d.AddAnimation("load", 0.3f); d.AddAnimation("fire", 0.3f); }, "Boss", 6);
        Place(Build.At(gun.gameObject, "MoveRocketPosition"), 60f, 0f);
        var start = Place(Build.At(eye, "RayStart"), -70f, 0f);
        foreach (var n in new[] { "LaserStartParticles", "LaserMiddleParticles" }) Build.Inactive(Particles(start, n).gameObject);
        Particles(start, "LaserStartParticles/LaserStartParticlesSubEmitter");
        Place(Build.At(eye, "RayDirection"), -200f, 0f);
        foreach (var (n, r, speed) in new[] { ("Ring1", 150f, 0), ("Ring2", 210f, 1) })
        {
            var ring = Place(Build.At(boss, n, typeof(SpriteRenderer)), 0f, 300f);
            for (int i = 0; i < 2; i++)                    // two pieces opposite each other; the rest of the ring is open
                Box<PolygonCollider2D>(Place(Build.At(ring, "Piece" + i), (i == 0 ? 1 : -1) * r, 0f), 40f, 40f, "AncientEyeRing");
        }
        Skeleton(Build.At(boss, "Base"), "EyeBase", d => { d.AddAnimation("open platform", 1.5f); d.AddAnimation("after open platform", 0.5f); }, "Boss", 4);
        for (int i = 1; i <= 3; i++) Place(Build.At(boss, "RocketPoints/" + i), -300f - 60f * i, 200f + 50f * (i % 2));
        var hit = Build.At(boss, "Hit");
        Build.Inactive(Particles(hit, "LaserEndParticles").gameObject);
        Box<BoxCollider2D>(Build.At(hit, "HitCollider"), 30f, 30f, "Laser");
        var ray = Build.At(boss, "Ray", typeof(LineRenderer), typeof(EyeRay));
        var er = ray.GetComponent<EyeRay>();
        er.laserHit = hit.transform; er.startPoint = start.transform; er.directionPoint = eye.transform.Find("RayDirection");
        Build.Inactive(ray);
        a.rocketPrefab = EyeRocketPrefab().GetComponent<EyeRocket>();
    }

    /// <summary>The eye's rocket: flies out to a rocket point, turns and falls on the player unless the spear hits it.</summary>
    static GameObject EyeRocketPrefab()
    {
        var r = Build.Prefab("EyeRocket", typeof(EyeRocket));
        Skeleton(r, "EyeRocket", d =>
        {
            d.AddAnimation("missile expand", 0.3f);
            foreach (var skin in SkinNames) d.AddSkinAttachments(skin, "rocket", "rocket");
        }, "Boss", 8);
        Box<PolygonCollider2D>(Build.At(r, "Collider"), 60f, 30f, "AncientEyeRocket");
        foreach (var n in new[] { "RocketSmoke", "RocketFire" }) Particles(r, n);
        foreach (var n in new[] { "Explosion", "SelfExplosion" }) Build.Inactive(Particles(r, n).gameObject);
        return r;
    }
}
