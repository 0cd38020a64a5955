// Enemy and hazard prefabs the spawn tables name beyond the walkers of host/Prefabs.cs: each the prefab's
// hierarchy, colliders, inspector values and the skeleton data (animation lengths and events) its script waits on.
using UnityEngine;

static partial class LevelScenes
{
    /// <summary>A lone fish (FishAlone type "alone"): each "walking" loop it hops `distance` towards its facing.</summary>
    static GameObject FishAlonePrefab()
    {
        var e = EnemyBody<FishAlone>("FishAlone", 0f, d => d.AddAnimation("walking", 0.5f), 70f, 30f);
        e.GetComponent<FishAlone>().distance = 30f;
        return e;
    }

    /// <summary>Stages where a fisher pinguin walks along the cliff above the hero with a fish in its bucket.</summary>
    static readonly string[] FisherStages = { "1.2_4", "5.2_1", "6.1_3" };

    /// <summary>A pinguin viking (its role comes from the stage): shield, spear or bucket, a random helmet and eyes,
    /// the fish it carries (FishPosition/FishAlone_F) and the deaths on a boat or off a wall.</summary>
    static GameObject PinguinVikingPrefab()
    {
        var e = EnemyBody<PinguinViking>("PinguinViking", 0f, d =>
        {
            foreach (var a in new[] { "walking", "walking 2" }) d.AddAnimation(a, 0.8f);
            d.AddAnimation("kill player 1", 1.5f);
            d.AddAnimation("kill player 2", 1.5f);
            foreach (var a in new[] { "headshot death wall", "body death wall", "headshot death boat", "body death boat" }) d.AddAnimation(a, 0.6f);
            d.AddAnimation("falling wall", 0.5f);
            d.AddAnimation("falling ground wall", 0.8f);
        }, 90f, 36f, ("helmet", new[] { "helmet 1", "helmet 2" }), ("eyes", new[] { "eyes 1" }), ("shield", new[] { "shield" }),
            ("weapon", new[] { "weapon skins/speer", "weapon skins/bucket" }), ("bone9", new[] { "bone9" }), ("bucket", new[] { "weapon skins/bucket" }));
        for (int s = 1; s <= StageCount[buildLevel]; s++)
            if (System.Array.IndexOf(FisherStages, buildLevel + "_" + s) >= 0)
                foreach (var side in new[] { "", "_L" })
                    e.transform.Find("StartPoints/" + buildLevel + "/" + s + side).position += new Vector3(0f, 260f, 0f);
        // An operator flies down over 5 s (1.5 s on 4.1_4) to stand behind the gun it mans.
        foreach (var gun in ManualHarpoonGuns)
            if (gun.stage.StartsWith(buildLevel + "_"))
            {
                float side = gun.name.EndsWith("_L") ? -1f : 1f;
                var at = HarpoonGunPoint(gun) + new Vector3(side * 60f, -40f, 0f);
                var start = e.transform.Find("StartPoints/" + gun.stage.Replace('_', '/') + (side < 0f ? "_L" : ""));
                start.position = at + new Vector3(side * 100f, 450f, 0f);
                start.Find("1").position = at + new Vector3(0f, 150f, 0f);
                start.Find("2").position = at + new Vector3(side * 100f, 300f, 0f);
                start.Find("3").position = at;
            }
        var fish = EnemyBody<FishAlone>("FishAlone", 0f, d => d.AddAnimation("walking", 0.5f), 70f, 30f);
        Object.DestroyImmediate(fish.transform.Find("StartPoints").gameObject);
        fish.name = "FishAlone_F";
        fish.transform.SetParent(Place(Build.At(e, "FishPosition"), 30f, 20f).transform, false);
        Build.Inactive(fish);
        return e;
    }

    /// <summary>The harpoon guns an operator pinguin mans (PinguinViking.EnableHarpoonGun finds them by name), by stage: the
    /// steady speed of HarpoonGun.ChooseVelocity (its third and later shots) and the height of the wall the gun stands on.</summary>
    static readonly (string stage, string name, float steady, float height)[] ManualHarpoonGuns =
    {
        ("1.2_3", "HarpoonGun", 123.5f, 260f), ("3.2_1", "HarpoonGun", 133.5f, 240f), ("3.2_3", "HarpoonGun2", 163.5f, 160f),
        ("4.1_2", "HarpoonGun", 95f, 400f), ("4.1_4", "HarpoonGun_R", 90f, 160f), ("4.1_4", "HarpoonGun_L", 93f, 160f),
    };

    /// <summary>Where a manned gun stands: its steady shot, dropping 5·x²/v² (HarpoonBullet, gravity 10), falls on the
    /// hero's harpoon collider (40 up), the slower first shots short of him; a gun named _L stands left of him, turned round.</summary>
    static Vector3 HarpoonGunPoint((string stage, string name, float steady, float height) gun)
    {
        int stage = int.Parse(gun.stage.Substring(4));
        float side = gun.name.EndsWith("_L") ? -1f : 1f;
        return new Vector3(PlayerPoint(stage).x + side * gun.steady * Mathf.Sqrt((gun.height - 40f) / 5f), Ground(stage) + gun.height, 0f);
    }

    static HarpoonBullet HarpoonBulletPrefab()
    {
        var h = Build.Prefab("HarpoonBullet", typeof(HarpoonBullet));
        Box<BoxCollider2D>(h, 60f, 10f, "Harpoon");
        foreach (var skin in new[] { "Sand", "VikingMountains", "VolcanoLand", "LichtPlanet" }) Build.At(h, skin, typeof(SpriteRenderer));
        Particles(h, "HarpoonDustParticles");
        Build.Inactive(Particles(h, "DestroyParticles").gameObject);
        return h.GetComponent<HarpoonBullet>();
    }

    /// <summary>Stages where a balloon with two steersmen flies in (from the left where the hero stands on the right).</summary>
    static readonly string[] BalloonStages = { "4.1_1", "4.1_5", "4.2_1", "6.1_1", "6.1_4", "6.1_5" };

    /// <summary>A balloon with two steersman pinguins: it flies in high, drops a boost (or a chicken) over the drop point,
    /// fires its laser at the hero when he is in reach (LaserTrigger, player collider 10) and stops (StopTrigger, 11).</summary>
    static GameObject BalloonPrefab()
    {
        var e = Build.Prefab("Balloon", typeof(Balloon));
        Skeleton(e, "Balloon", d =>
        {
            d.AddAnimation("before hatch open", 0.5f);
            d.AddAnimation("after hatch open", 0.5f);
            d.AddAnimation("before laser fire", 0.8f);
            d.AddAnimation("laser fire", 0.5f);
            foreach (var skin in SkinNames) d.AddSkinAttachments(skin, "balloon", "balloon");
        }, "Enemy", 2);
        var b = e.GetComponent<Balloon>();
        b.speed = 90f;
        b.upMovementCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        b.chickenPrefab = ChickenDragonPrefab();
        b.boostPrefab = BoostPrefab().GetComponent<Boost>();
        EnemyStartPoints(e);
        foreach (Transform level in e.transform.Find("StartPoints"))
            foreach (Transform point in level) point.position += new Vector3(0f, 330f, 0f);
        for (int i = 1; i <= 2; i++)
        {
            var pinguin = PinguinVikingPrefab();
            Object.DestroyImmediate(pinguin.transform.Find("StartPoints").gameObject);
            pinguin.name = "PinguinViking_" + i;
            pinguin.transform.SetParent(e.transform, false);
            Place(pinguin, i == 1 ? -35f : 35f, -60f);
        }
        Box<BoxCollider2D>(Place(Build.At(e, "BalloonCollider"), 0f, 90f), 140f, 60f);
        Box<BoxCollider2D>(Place(Build.At(e, "LaserTrigger"), -250f, -290f), 20f, 100f, "EnemyObstacleBalloon");
        Box<BoxCollider2D>(Place(Build.At(e, "StopTrigger"), -100f, -290f), 20f, 100f, "EnemyObstacleBalloonStop");
        Place(Build.At(e, "InstantiatePointChicken"), 0f, -80f);
        Place(Build.At(e, "InstantiatePointBoost"), 0f, -80f);
        Build.Inactive(Box<BoxCollider2D>(Place(Build.At(e, "Laser/Ray"), -100f, -220f), 200f, 400f, "Laser").gameObject);
        Build.Inactive(Particles(Place(Build.At(e, "Laser/Hit"), -100f, -330f), "LaserEndParticles").transform.parent.gameObject);
        Build.Inactive(Particles(Place(Build.At(e, "Laser/LaserHead/RayStart"), -60f, -50f), "LaserStartParticles").gameObject);
        Build.Inactive(Particles(e, "BalloonSmoke").gameObject);
        return e;
    }

    /// <summary>The boost a balloon drops: shut until it has opened, then it speeds up each enemy walking through it.</summary>
    static GameObject BoostPrefab()
    {
        var e = Build.Prefab("Boost", typeof(Boost));
        Skeleton(e, "Boost", d =>
        {
            foreach (var a in new[] { "powerup off", "powerup open", "powerup on", "powerup death" }) d.AddAnimation(a, 0.5f);
        }, "Enemy", 1);
        BonePieces(Skeleton(Build.At(e, "Bones"), "BoostBones", null, "Enemy", 1).gameObject, 70f);
        Box<PolygonCollider2D>(e, 70f, 70f, "Boost").enabled = false;
        Build.Inactive(Particles(e, "BoostParticles").gameObject);
        return e;
    }

    /// <summary>A boat with two steersman pinguins (PinguinPosition1/2): it sails in on the water line; the hull stops spears.</summary>
    static GameObject BoatPrefab()
    {
        var e = Build.Prefab("Boat", typeof(Boat));
        Skeleton(e, "Boat", d => { foreach (var skin in SkinNames) d.AddSkinAttachments(skin, "boat", "boat"); }, "Enemy", 2);
        e.GetComponent<Boat>().speed = 70f;
        EnemyStartPoints(e);
        for (int i = 1; i <= 2; i++)
        {
            var pinguin = PinguinVikingPrefab();
            Object.DestroyImmediate(pinguin.transform.Find("StartPoints").gameObject);
            pinguin.name = "PinguinViking_" + i;
            pinguin.transform.SetParent(Place(Build.At(e, "PinguinPosition" + i), i == 1 ? -45f : 45f, 35f).transform, false);
        }
        Box<PolygonCollider2D>(Place(Build.At(e, "Hull"), 0f, 15f), 200f, 40f, "EnemyObstacleBoat");
        return e;
    }

    /// <summary>The set pieces a level's code waits on (called from LevelParts).</summary>
    static void EnemySetPieces(string level)
    {
        foreach (var gun in ManualHarpoonGuns)
            if (gun.stage.StartsWith(level + "_"))
            {
                var g = Build.Root(gun.name, typeof(HarpoonGun));
                g.transform.position = HarpoonGunPoint(gun);
                if (gun.name.EndsWith("_L")) g.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                Skeleton(g, "HarpoonGun", d => d.AddAnimation("shoot", 0.3f), "Enemy", 20);
                g.GetComponent<HarpoonGun>().harpoonbulletPrefab = HarpoonBulletPrefab();
            }
        // The drop point each balloon passes over (DropCollider), 450 in front of the hero on its stage.
        foreach (var stage in BalloonStages)
            if (stage.StartsWith(level + "_"))
            {
                int s = int.Parse(stage.Substring(4));
                float ahead = System.Array.IndexOf(RightStages, stage) >= 0 ? -450f : 450f;
                Box<BoxCollider2D>(Build.Root("DropPoint", typeof(DropCollider)), 40f, 1400f).transform.position = PlayerPoint(s) + new Vector3(ahead, 0f, 0f);
            }
        if (level == "5.1") DiscoBall(2);
        BackgroundSetPieces(level, GameObject.Find("Background"));
    }

    /// <summary>The disco ball hanging over a 5.1 stage: each disco cycle it opens and drops a boost (its "drop" event in
    /// "disco ball open") onto the floor in front of the hero, where the walkers of the stage's wave cross it.</summary>
    static void DiscoBall(int stage)
    {
        var ball = Place(Build.Root("DiscoBall", typeof(DiscoBall)), PlayerPoint(stage).x + 600f, Ground(stage) + 420f);
        Skeleton(ball, "DiscoBall", d =>
        {
            d.AddAnimation("disco ball disco on", 2f);
            d.AddAnimation("disco ball before open", 0.5f);
            d.AddAnimation("disco ball open", 0.6f, (0.4f, "drop", 0));
            d.AddAnimation("disco ball close", 0.5f);
            d.AddAnimation("disco ball after open", 0.5f);
        }, "Enemy", 15);
        var b = ball.GetComponent<DiscoBall>();
        b.levelStage = buildLevel + "_" + stage;
        b.boostPrefab = BoostPrefab().GetComponent<Boost>();
        Place(Build.At(ball, "BallFollower/InstantiatePoint"), 0f, -60f);
    }

    /// <summary>Background life that only animates: the sea serpent jumping out of the ice sea of 2.1 (Serpent sets its
    /// local height in the far sea plane) and the street lamps of the neon city (LampGlow in 5.1, the LampGlow_Test copy
    /// in 5.2), picked by their names "BigLamp"/"SmallLamp"; they start dark and light up after 5 and 6 seconds.</summary>
    static void BackgroundSetPieces(string level, GameObject bg)
    {
        if (level == "2.1")
            Skeleton(Place(Build.At(bg, "Plane 5/Serpent", typeof(Serpent)), 450f, -350f), "Serpent", d =>
            {
                d.AddAnimation("low jump", 2.5f);
                d.AddAnimation("high jump", 4f);
            }, "Background", 1);
        if (level == "5.1" || level == "5.2")
            for (int i = 1; i <= 3; i++)
                foreach (var lamp in new[] { "BigLamp", "SmallLamp" })
                    Skeleton(Place(Build.At(bg, "Level/Lamps/Lamp" + i + "/" + lamp, level == "5.1" ? typeof(LampGlow) : typeof(LampGlow_Test)),
                        (i - 1) * StageWidth + (lamp == "BigLamp" ? 250f : 450f), FloorY + (lamp == "BigLamp" ? 260f : 160f)), "Lamp", d =>
                    {
                        d.AddAnimation("lamp off", 1f);
                        d.AddAnimation("big lamp glow", 1.5f);
                        d.AddAnimation("small lamp working", 1f);
                    }, "Background", 3).state.SetAnimation(0, "lamp off", true);   // the inspector's starting animation: dark
    }
}
