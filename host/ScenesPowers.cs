// The ten Licht powers' scene parts a level holds: the prefabs the spear's inspector names (LichtRay, LichtColumn,
// LichtRein, LichtWall), the LichtHammer explosion the spear bullet drops, the god shield's kill on the player, and the
// localized texts of the power lesson (TutorialTouch). Blank placeholder art; sizes are what the scripts' moves imply.
using Spine.Unity;
using UnityEngine;

static partial class LevelScenes
{
    /// <summary>Called once the level's player and stage points exist.</summary>
    static void PowerParts()
    {
        var player = GameObject.Find("Player");
        var speer = player.transform.Find("SpeerFollower/Speer").GetComponent<Speer>();
        speer.lichtrayPrefab = LichtRayPrefab();
        speer.lichtcolumnPrefab = LichtColumnPrefab();
        speer.lichtreinPrefab = LichtReinPrefab();
        speer.lichtwallPrefab = LichtWallPrefab();
        speer.bulletPrefab.GetComponent<BulletCollision>().explosionPrefab = HammerExplosionPrefab();
        // LichtOrb: the god shield explodes what walks into it while its collider is on.
        Build.At(player, "Shield", typeof(LichtOrb), typeof(PowerUpCollision));
        // The lesson frame's texts are filled by the code (TutorialTouch.LearnNewPower), not from a key of their own.
        foreach (var t in new[] { "Frame/PowerName", "Frame/HowToUse" })
            Build.At(StartPointsAtStage(), "TutorialTouch/" + t, typeof(LocalizedText)).GetComponent<LocalizedText>().doNotUseLocals = true;
    }

    /// <summary>A power's light body: its trail and a trigger that explodes what it meets (PowerUpCollision).</summary>
    static GameObject PowerBody(string name, float w, float h, params System.Type[] components)
    {
        var p = Build.Prefab(name, components);
        Build.At(p, "", typeof(MeshRenderer), typeof(TrailRenderer), typeof(PowerUpCollision));
        Box<BoxCollider2D>(p, w, h);
        return p;
    }

    /// <summary>The ray shoots along the hero's facing from 75 above him, a screen and more (1200/1500/1800 in 0.5 s).</summary>
    static GameObject LichtRayPrefab()
    {
        var p = PowerBody("LichtRay", 120f, 160f, typeof(LichtRay));
        var r = p.GetComponent<LichtRay>();
        r.distance1 = 1200f; r.time1 = 0.5f; r.distance2 = 1500f; r.time2 = 0.5f; r.distance3 = 1800f; r.time3 = 0.5f;
        return p;
    }

    /// <summary>A column rises from under the screen's bottom through the whole height of the stage in its 3 s.</summary>
    static GameObject LichtColumnPrefab()
    {
        var p = PowerBody("LichtColumn", 120f, 300f, typeof(LichtColumn));
        p.GetComponent<LichtColumn>().speed = 600f;
        return p;
    }

    /// <summary>The licht rain: its particles (a bullet that never flies: BulletMovement off, lichtRein on) fall from the
    /// spawn point above the stage over the screen's width.</summary>
    static GameObject LichtReinPrefab()
    {
        var p = Build.Prefab("LichtRein");
        var particles = Build.At(p, "LichtReinParticles", typeof(ParticleSystem), typeof(BulletMovement), typeof(BulletCollision),
            typeof(PowerUpCollision), typeof(LichtReinCollisionSystem));
        var move = particles.GetComponent<BulletMovement>();
        move.lichtRein = true;
        move.enabled = false;
        particles.GetComponent<LichtReinCollisionSystem>().enabled = false;
        var shape = particles.GetComponent<ParticleSystem>().shape;
        shape.radius = 500f;
        var collision = particles.GetComponent<ParticleSystem>().collision;
        collision.enabled = true;
        Skeleton(particles, "LichtRein", null, "Bullet", 10).GetComponent<MeshRenderer>().enabled = false;
        Build.At(particles, "FrontCollider");
        Build.At(particles, "LichtReinParticlesSub", typeof(ParticleSystem));
        return p;
    }

    /// <summary>The wall: a watching eye whose ray drops to the ground in front of the hero ("start wall") and explodes
    /// what walks into it (its RayEndCollider, dropped 800 to the ground) until "wall end".</summary>
    static GameObject LichtWallPrefab()
    {
        var p = Build.Prefab("LichtWall", typeof(LichtWall));
        Box<BoxCollider2D>(p, 60f, 60f).enabled = false;
        Skeleton(p, "LichtWall", d =>
        {
            d.AddAnimation("wall start", 0.5f, (0.4f, "start wall", 0));
            d.AddAnimation("eye move", 1f);
            d.AddAnimation("wall loop", 1f);
            d.AddAnimation("wall end", 0.5f, (0.1f, "end wall", 0));
        }, "Player", 12);
        var end = Place(Build.At(p, "RayEndCollider", typeof(PowerUpCollision)), 0f, 800f);
        Box<BoxCollider2D>(end, 60f, 200f, null, true, 0f, 100f);
        end.layer = 2;                                   // "Ignore Raycast": the eye's ray looks through it to the ground
        var hit = Build.At(p, "RayHit");
        Particles(hit, "LaserEndParticles");
        var ray = Build.At(p, "Ray", typeof(LineRenderer), typeof(EyeRay));
        var eye = ray.GetComponent<EyeRay>();
        eye.enabled = false;
        eye.startPoint = Place(Build.At(p, "RayStart"), 0f, 400f).transform;
        Particles(eye.startPoint.gameObject, "LaserStartParticles");
        Particles(eye.startPoint.gameObject, "LaserStartParticles/LaserStartParticlesSubEmitter");
        eye.directionPoint = Place(Build.At(p, "RayDirection"), 0f, 300f).transform;
        eye.laserHit = hit.transform;
        return p;
    }

    /// <summary>The LichtHammer's blast: a circle grown by Explosion to 1800 (2600 at level 3) times its 0.2 size.</summary>
    static GameObject HammerExplosionPrefab()
    {
        var x = Build.Prefab("LichtHammerExplosion", typeof(Explosion), typeof(PowerUpCollision));
        Box<CircleCollider2D>(x, 0.2f, 0.2f);
        Build.Inactive(Particles(x, "ExplosionParticles").gameObject);
        Build.Inactive(Particles(x, "ExplosionParticlesSmall").gameObject);
        return x;
    }
}
