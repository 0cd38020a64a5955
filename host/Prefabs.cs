// The enemy prefabs the spawn tables name (src/Resources/CSVSpawns): one small function per kind, each the prefab's
// hierarchy, colliders, inspector values and the skeleton data (animation lengths and events) its script waits on.
// Every prefab carries StartPoints/<level>/<stage>[_L] for the stages of its level.
using System;
using System.Collections.Generic;
using System.Linq;
using Spine;
using Spine.Unity;
using UnityEngine;

static partial class Scenes
{
    static readonly string[] SkinNames = { "VikingMountains", "IceSea", "Sand", "VolcanoLand", "NeonCity", "LichtPlanet" };

    /// <summary>The prefab builders by the name the spawn tables use.</summary>
    static readonly Dictionary<string, Func<GameObject>> EnemyKinds = new Dictionary<string, Func<GameObject>>
    {
        { "WurstZombie", WurstZombiePrefab },
        { "Dwarf", DwarfPrefab },
        { "HipsterGiant", HipsterGiantPrefab },
        { "IceBaron", IceBaronPrefab },
    };

    /// <summary>Prefabs for every enemy the level's spawn tables (all four modes) name.</summary>
    static GameObject[] EnemyPrefabs(string level)
    {
        buildLevel = level;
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
        Skeleton(e, name, d =>
        {
            animations(d);
            foreach (var (slot, atts) in skinSlots)
                foreach (var skin in SkinNames) d.AddSkinAttachments(skin, slot, atts);
        }, "Enemy", 2);
        e.GetComponent<T>().speed = speed;
        Skeleton(Build.At(e, "Bones"), name + "Bones", d =>
        {
            foreach (var (slot, atts) in skinSlots)
                foreach (var skin in SkinNames) d.AddSkinAttachments(skin, slot, atts);
        }, "Enemy", 1);
        Box<PolygonCollider2D>(Place(Build.At(e, "HeadCollider"), 0f, height - width / 2f), width * 0.8f, width * 0.8f, "Enemy");
        Box<PolygonCollider2D>(Place(Build.At(e, "TorsoCollider"), 0f, (height - width) / 2f + 10f), width, height - width - 20f, "Enemy");
        Build.Inactive(Particles(Place(Build.At(e, "HeadshotBloodBone"), 0f, height - width / 2f), "BloodHead").gameObject);
        EnemyStartPoints(e, FloorY);
        return e;
    }

    /// <summary>The level whose scene is being built (its prefabs carry its start points).</summary>
    static string buildLevel;

    /// <summary>StartPoints/&lt;level&gt;/&lt;stage&gt; (from the right, walking left) and ..._L (from the left) just off screen,
    /// with path points 0..3 for fliers: down from the sky to the ground in front of the player.</summary>
    static void EnemyStartPoints(GameObject e, float y)
    {
        string level = buildLevel;
        for (int s = 1; s <= StageCount[level]; s++)
        {
            float cx = CameraPoint(s).x;
            var r = Build.At(e, "StartPoints/" + level + "/" + s);
            r.transform.position = new Vector3(cx + 620f, y, 0f);
            var l = Build.At(e, "StartPoints/" + level + "/" + s + "_L");
            l.transform.position = new Vector3(cx - 620f, y, 0f);
            for (int i = 0; i < 4; i++)
            {
                Build.At(r, i.ToString()).transform.position = new Vector3(cx + 620f - 300f * i, y + 300f - 100f * i, 0f);
                Build.At(l, i.ToString()).transform.position = new Vector3(cx - 620f + 300f * i, y + 300f - 100f * i, 0f);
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
}
