// The enemy prefabs the spawn tables name (src/Resources/CSVSpawns): one small function per kind, each the prefab's
// hierarchy, colliders, inspector values and the skeleton data (animation lengths and events) its script waits on.
// Every prefab carries StartPoints/<level>/<stage>[_L] for the stages of its level.
using System;
using System.Collections.Generic;
using System.Linq;
using Spine;
using Spine.Unity;
using UnityEngine;

static partial class LevelScenes
{
    static readonly string[] SkinNames = { "VikingMountains", "IceSea", "Sand", "VolcanoLand", "NeonCity", "LichtPlanet" };

    /// <summary>The prefab builders by the name the spawn tables use.</summary>
    static readonly Dictionary<string, Func<GameObject>> EnemyKinds = new Dictionary<string, Func<GameObject>>
    {
        { "WurstZombie", WurstZombiePrefab },
        { "Dwarf", DwarfPrefab },
        { "HipsterGiant", HipsterGiantPrefab },
        { "IceBaron", IceBaronPrefab },
        { "ArmorGiant", ArmorGiantPrefab },
        { "SailorGiant", SailorGiantPrefab },
        { "RedBaron", RedBaronPrefab },
        { "DasWalrus", DasWalrusPrefab },
        { "ChickenDragon", ChickenDragonInSky },
        { "ShepardDragon", ShepardDragonPrefab },
        { "MechaSnake", MechaSnakePrefab },
        { "SpinningEye", SpinningEyePrefab },
        { "FishAlone", FishAlonePrefab },
        { "PinguinViking", PinguinVikingPrefab },
        { "Balloon", BalloonPrefab },
        { "Boat", BoatPrefab },
        { "RocketWalrus", RocketWalrusPrefab },
        { "DasWalrusSkater", DasWalrusSkaterPrefab },
        { "FlyingFish", FlyingFishPrefab },
    };

    /// <summary>Prefabs for every enemy the level's spawn tables (all four modes) name.</summary>
    static GameObject[] EnemyPrefabs(string level)
    {
        var names = new SortedSet<string>();
        foreach (var table in new[] { "normal", "normalPlus", "ragequit", "ragequitPlus" })
            foreach (var row in CSVReader.Read("CSVSpawns/" + table))
            {
                string rowLevel = ((float)row["Level"]).ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
                if (rowLevel == level) names.Add(row["Enemy"].ToString().Split('_')[0]);
            }
        var prefabs = new List<GameObject>();
        foreach (var n in names)
            if (EnemyKinds.TryGetValue(n, out var make)) prefabs.Add(make());
        return prefabs.ToArray();
    }

    // ------------------------------------------------------------------ shared parts

    /// <summary>The common body of a walking enemy: its script, skeleton (sorting layer "Enemy"), Bones skeleton,
    /// head and torso colliders, the headshot blood and the start points of every stage of the level.</summary>
    static GameObject EnemyBody<T>(string name, float speed, Action<SkeletonData> animations, float height = 120f, float width = 40f,
        params (string slot, string[] attachments)[] skinSlots) where T : Enemy
    {
        var e = Build.Prefab(name, typeof(T));
        e.tag = "Enemy";
        Skeleton(e, name, d =>
        {
            animations(d);
            foreach (var (slot, atts) in skinSlots)
                foreach (var skin in SkinNames) d.AddSkinAttachments(skin, slot, atts);
        }, "Enemy", 2);
        e.GetComponent<T>().speed = speed;
        BonePieces(Skeleton(Build.At(e, "Bones"), name + "Bones", d =>
        {
            foreach (var (slot, atts) in skinSlots)
                foreach (var skin in SkinNames) d.AddSkinAttachments(skin, slot, atts);
        }, "Enemy", 1).gameObject, height);
        Box<PolygonCollider2D>(Place(Build.At(e, "HeadCollider"), 0f, height - width / 2f), width * 0.8f, width * 0.8f, "Enemy");
        Box<PolygonCollider2D>(Place(Build.At(e, "TorsoCollider"), 0f, (height - width) / 2f + 10f), width, height - width - 20f, "Enemy");
        Build.Inactive(Particles(Place(Build.At(e, "HeadshotBloodBone"), 0f, height - width / 2f), "BloodHead").gameObject);
        EnemyStartPoints(e);
        return e;
    }

    /// <summary>The pieces a blown-up enemy falls apart into (Utils.BonesParticlesExplosion switches them on): head, torso
    /// and legs, each thrown up and to either side on its own parabola (RandomBoneMovement, angles in radians).</summary>
    static void BonePieces(GameObject bones, float height)
    {
        for (int i = 0; i < 3; i++)
        {
            var piece = Place(Build.At(bones, "Bone" + i, typeof(SpriteRenderer), typeof(RandomBoneMovement)), 0f, height * (2.5f - i) / 3f);
            var move = piece.GetComponent<RandomBoneMovement>();
            move.hitAngle = Mathf.PI / 2f; move.hitAngleVariation = 0.6f; move.hitVelocitiy = 60f; move.hitVelocitiyVariation = 15f; move.scaleModifier = 1f;
            Build.Inactive(piece);
        }
    }

    /// <summary>StartPoints/&lt;level&gt;/&lt;stage&gt; (from the right, walking left) and ..._L (from the left) just off screen,
    /// with path points 0..3 for fliers: down from the sky to the ground in front of the player.</summary>
    static void EnemyStartPoints(GameObject e)
    {
        string level = buildLevel;
        for (int s = 1; s <= StageCount[level]; s++)
        {
            float cx = CameraPoint(s).x, y = Ground(s), px = PlayerPoint(s).x;
            var r = Build.At(e, "StartPoints/" + level + "/" + s);
            r.transform.position = new Vector3(cx + 620f, y, 0f);
            var l = Build.At(e, "StartPoints/" + level + "/" + s + "_L");
            l.transform.position = new Vector3(cx - 620f, y, 0f);
            // Fliers come down in a curve from above their side to just in front of the player.
            for (int i = 0; i < 4; i++)
            {
                float f = i / 3f;
                Build.At(r, i.ToString()).transform.position = new Vector3(Mathf.Lerp(cx + 620f, px + 100f, f), y + 300f - 240f * f, 0f);
                Build.At(l, i.ToString()).transform.position = new Vector3(Mathf.Lerp(cx - 620f, px - 100f, f), y + 300f - 240f * f, 0f);
            }
        }
    }

    static void WalkerAnimations(SkeletonData d, float walk = 0.8f)
    {
        d.AddAnimation("walking", walk);
        d.AddAnimation("headshot death", 1.2f);
        d.AddAnimation("body death", 1.2f);
        d.AddAnimation("kill player 1", 1.5f);
    }

    // ------------------------------------------------------------------ kinds

    static GameObject WurstZombiePrefab() => EnemyBody<WurstZombie>("WurstZombie", 80f, d => WalkerAnimations(d), 120f, 40f,
        ("hair_hat", new[] { "hat 1", "hat 2", "hair 1" }), ("glasses", new[] { "glasses 1" }), ("mustache", new[] { "mustache 1" }));

    static GameObject DwarfPrefab()
    {
        var e = EnemyBody<Dwarf>("Dwarf", 0f, d => WalkerAnimations(d, 0.5f), 80f, 36f,
            ("glasses", new[] { "glasses 1" }), ("beard1", new[] { "beard 1", "beard 2" }), ("hat1", new[] { "hat 1" }));
        var dwarf = e.GetComponent<Dwarf>();
        // One step per walking loop: 40 units back along its facing in 0.5 s, 80 units a second.
        dwarf.walkingDistance = -40f;
        dwarf.walkingTime = 0.5f;
        dwarf.movementCurve = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
        Box<PolygonCollider2D>(Place(Build.At(e, "HatCollider"), 0f, 95f), 30f, 20f, "Enemy");
        return e;
    }

    static GameObject HipsterGiantPrefab() => EnemyBody<HipsterGiant>("HipsterGiant", 50f, d =>
    {
        WalkerAnimations(d, 1.2f);
        d.AddAnimation("body hit", 0.6f);
    }, 200f, 60f, ("beard", new[] { "beard 1" }), ("glasses", new[] { "glasses 1" }));

    static GameObject IceBaronPrefab()
    {
        var e = EnemyBody<IceBaron>("IceBaron", 60f, d =>
        {
            WalkerAnimations(d, 1.5f);
            d.AddAnimation("shooting", 1.5f, (0.4f, "power create", 0), (1.1f, "power shot", 0));
            d.AddAnimation("idle", 1f);
            d.AddAnimation("shield hit", 0.5f);
        }, 130f, 40f, ("beard", new[] { "beard 1" }), ("hair_hat", new[] { "hat 1", "hair 1" }), ("brow", new[] { "brow 1" }), ("mustache", new[] { "mustache 1" }));
        Place(Build.At(e, "StaffFollower/PowerballPosition"), -40f, 140f);
        e.GetComponent<IceBaron>().iceballPrefab = PowerBallPrefab();
        return e;
    }

    static void GiantAnimations(SkeletonData d)
    {
        WalkerAnimations(d, 1.2f);
        d.AddAnimation("body hit", 0.6f);
        d.AddAnimation("armor hit 1", 0.4f);
        d.AddAnimation("armor hit 2", 0.4f);
    }

    /// <summary>A shield held in front (the enemy walks towards its local -x).</summary>
    static void Shield(GameObject e, string name, float x, float y, float w, float h)
        => Box<PolygonCollider2D>(Place(Build.At(e, name), x, y), w, h, "Enemy");

    static GameObject ArmorGiantPrefab()
    {
        var e = EnemyBody<ArmorGiant>("ArmorGiant", 45f, GiantAnimations, 200f, 60f,
            ("beard", new[] { "beard 1" }), ("glasses", new[] { "glasses 1" }), ("hair", new[] { "hair 1", "hair 2" }));
        Shield(e, "ShieldCollider", -45f, 70f, 20f, 110f);
        return e;
    }

    static GameObject SailorGiantPrefab() => EnemyBody<SailorGiant>("SailorGiant", 50f, GiantAnimations, 200f, 60f,
        ("beard", new[] { "beard 1" }), ("glasses", new[] { "glasses 1" }));

    static GameObject RedBaronPrefab()
    {
        var e = EnemyBody<RedBaron>("RedBaron", 60f, d =>
        {
            WalkerAnimations(d, 1.5f);
            d.AddAnimation("standing 1", 1f);
            d.AddAnimation("standing 2", 1f);
            d.AddAnimation("shield hit", 0.5f);
        }, 130f, 40f, ("hair", new[] { "hair 1" }), ("brow", new[] { "brow 1" }), ("mustache", new[] { "mustache 1" }), ("beard", new[] { "beard 1" }));
        Shield(e, "ShieldCollider", -30f, 45f, 16f, 70f);
        return e;
    }

    /// <summary>Where DasWalrus starts its slide on the stages that give it one (its walrusPathStart); the path's first point is 122 below.</summary>
    static readonly Dictionary<string, Vector3> WalrusPathStarts = new Dictionary<string, Vector3>
    {
        { "2.1_3", new Vector3(4260f, 241f, 0f) }, { "2.2_4", new Vector3(6174f, 241f, 0f) }, { "5.2_2", new Vector3(3326f, 302f, 0f) },
    };

    static GameObject DasWalrusPrefab() => OnSlideLedges(EnemyBody<DasWalrus>("DasWalrus", 0f, d =>
    {
        d.AddAnimation("walking", 1.167f);
        d.AddAnimation("before slide", 1.167f);
        d.AddAnimation("slide", 0.5f);
        d.AddAnimation("jump", 0.5f);
        d.AddAnimation("air", 1f);
        WalrusDeaths(d);
    }, 90f, 50f));

    /// <summary>On a slide stage the walrus walks in on the ledge its slide starts from, nine steps of 40 right of the start.</summary>
    static GameObject OnSlideLedges(GameObject e)
    {
        foreach (var slide in WalrusPathStarts)
            if (slide.Key.StartsWith(buildLevel + "_"))
                e.transform.Find("StartPoints/" + slide.Key.Replace('_', '/')).position = slide.Value + new Vector3(360f, -122f, 0f);
        return e;
    }

    /// <summary>Chickens fall out of the sky where they are made (ChickenDragon never takes a start point): the one the spawn
    /// tables copy hangs, switched off and facing left, under the level camera, so that each falls over the middle of the
    /// stage the camera frames when its wave is made.</summary>
    static GameObject ChickenDragonInSky()
    {
        var e = Build.Inactive(ChickenDragonPrefab());
        e.transform.SetParent(Camera.main.transform, false);
        return Place(e, 0f, 250f, 10f);
    }

    static GameObject ChickenDragonPrefab()
    {
        var e = EnemyBody<ChickenDragon>("ChickenDragon", 70f, d =>
        {
            WalkerAnimations(d, 0.6f);
            d.AddAnimation("before air", 0.3f);
            d.AddAnimation("air", 0.5f);
            d.AddAnimation("landing", 0.4f);
            d.AddAnimation("kill player", 1.5f);
        }, 100f, 40f);
        Build.Inactive(Box<PolygonCollider2D>(Place(Build.At(e, "FishCollider"), 0f, 50f), 60f, 60f, "Enemy").gameObject);
        e.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        return e;
    }

    static GameObject ShepardDragonPrefab() => EnemyBody<ShepardDragon>("ShepardDragon", 0f, d =>
    {
        d.AddAnimation("walking", 0.8f);
        d.AddAnimation("headshot hit", 0.5f);
        d.AddAnimation("body hit", 0.5f);
        d.AddAnimation("falling", 0.5f);
        d.AddAnimation("falling ground", 0.8f);
        d.AddAnimation("kill player 1", 1.5f);
    }, 110f, 44f);

    static GameObject MechaSnakePrefab()
    {
        var e = EnemyBody<MechaSnake>("MechaSnake", 0f, d =>
        {
            d.AddAnimation("walking", 0.8f);
            d.AddAnimation("walking right", 0.8f, (0f, "move", 0));
            d.AddAnimation("walking left", 0.8f, (0f, "move", 0));
            d.AddAnimation("standing", 2.5f, (0.2f, "open tank", 0), (2.3f, "close tank", 0));
            d.AddAnimation("rest", 1f);
            d.AddAnimation("headshot death", 1.2f);
            d.AddAnimation("explode", 0.8f);
            d.AddAnimation("kill player", 1.5f);
        }, 110f, 40f);
        Shield(e, "ShieldCollider", -40f, 40f, 16f, 60f);
        Shield(e, "ShieldCollider2", -20f, 125f, 30f, 12f);   // the helmet over the head (the head is open in front)
        Shield(e, "ShieldCollider3", 30f, 60f, 16f, 60f);
        var tank = Place(Build.At(e, "ExplosionCollider"), 25f, 100f);   // on its back, open at the top behind the head
        Box<PolygonCollider2D>(tank, 30f, 30f, "Enemy").enabled = false;
        Build.Inactive(Particles(tank, "TankParticles").gameObject);
        e.GetComponent<MechaSnake>().explosionPrefab = ExplosionPrefab();
        return e;
    }

    /// <summary>An explosion: its circle grows (by scale) and particles play.</summary>
    static GameObject ExplosionPrefab()
    {
        var x = Build.Prefab("Explosion", typeof(Explosion));
        Box<CircleCollider2D>(x, 0.1f, 0.1f, "Explosion");
        Build.Inactive(Particles(x, "ExplosionParticles").gameObject);
        Build.Inactive(Particles(x, "ExplosionParticlesSmall").gameObject);
        return x;
    }

    static GameObject SpinningEyePrefab()
    {
        var e = EnemyBody<SpinningEye>("SpinningEye", 0f, d =>
        {
            d.AddAnimation("walking", 0.6f);
            d.AddAnimation("headshot hit", 0.5f);
            d.AddAnimation("falling", 0.5f);
            d.AddAnimation("falling ground", 0.8f);
            d.AddAnimation("kill player", 1.5f);
        }, 80f, 50f);
        var eye = e.GetComponent<SpinningEye>();
        eye.rotationSpeed = 360f;
        eye.fallingCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        UnityEngine.Object.DestroyImmediate(e.transform.Find("TorsoCollider").gameObject);
        Shield(e, "ShieldCollider2", 0f, 85f, 70f, 10f);
        Shield(e, "ShieldCollider3", 0f, 5f, 70f, 10f);
        return e;
    }

    /// <summary>The barons' ball: it flies at the player; one particle set per episode skin.</summary>
    static GameObject PowerBallPrefab()
    {
        var p = Build.Prefab("PowerBall", typeof(PowerBall));
        p.GetComponent<PowerBall>().speed = 150f;
        Box<CircleCollider2D>(p, 150f, 150f, "PowerBall");
        foreach (var skin in SkinNames)
        {
            Particles(p, skin + "/PowerBallParticles");
            Build.Inactive(Build.At(p, skin));
        }
        return p;
    }

    // ------------------------------------------------------------------ walruses with a cannon or skates, flying fish

    static void WalrusDeaths(SkeletonData d)
    {
        d.AddAnimation("kill player", 1.5f);
        foreach (var a in new[] { "headshot death normal", "headshot death air", "headshot death slide", "body death normal", "body death air", "body death slide" }) d.AddAnimation(a, 1.2f);
    }

    /// <summary>The rocket walrus steps 60 units per walking loop; every third loop it opens the cannon on its back and
    /// fires an eye rocket ("fire cannon"), two in all. The rocket flies up to a point above and ahead of it, then dives at the hero.</summary>
    static GameObject RocketWalrusPrefab()
    {
        var e = EnemyBody<DasWalrusRocket>("RocketWalrus", 0f, d =>
        {
            d.AddAnimation("walking", 1.167f);
            d.AddAnimation("cannon open", 0.5f);
            d.AddAnimation("cannon fire", 1f, (0.2f, "fire cannon", 0));
            d.AddAnimation("cannon close", 0.5f);
            WalrusDeaths(d);
        }, 90f, 50f);
        var w = e.GetComponent<DasWalrusRocket>();
        w.movementDistance = 60f; w.walkingCannonChange = 3; w.maxInstantiatedRockets = 2;
        w.rocketPrefab = EyeRocketPrefab().GetComponent<EyeRocket>();
        Place(Build.At(e, "CannonFollower/MissilePosition"), 10f, 100f);
        Place(Build.At(e, "RocketTargetPosition"), -200f, 380f);
        return e;
    }

    /// <summary>The skater walrus slides in on its slide stages ("before slide" twice, then "slide") and elsewhere walks,
    /// pushing itself on ("push") once a loop.</summary>
    static GameObject DasWalrusSkaterPrefab() => EnemyBody<DasWalrusSkater>("DasWalrusSkater", 0f, d =>
    {
        d.AddAnimation("walking", 1.333f, (0.1f, "push", 0));
        d.AddAnimation("before slide", 1.167f);
        d.AddAnimation("slide", 0.5f);
        WalrusDeaths(d);
    }, 90f, 50f);

    /// <summary>A fish skimming the water in a straight line at hip height; it keeps no bones of its own (never shown).</summary>
    static GameObject FlyingFishPrefab()
    {
        var e = EnemyBody<FlyingFish>("FlyingFish", 120f, d => WalkerAnimations(d, 0.6f), 70f, 40f, ("bucket", new[] { "bucket" }));
        Build.Inactive(e.transform.Find("Bones").gameObject);
        return e;
    }
}
