// Stand-in for Unity's renderers, particle systems and render assets (Renderer, SpriteRenderer, MeshRenderer,
// MeshFilter, LineRenderer, TrailRenderer, ParticleSystem, Material, Shader, Texture, Sprite, Font, Mesh)
// (engine not available here): data holders that keep what is set; nothing is drawn. A renderer is visible
// when its bounds lie in the view of an enabled camera that draws its layer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        Material _material;

        public Material sharedMaterial { get => _material; set => _material = value; }

        /// <summary>The renderer's own material, made on first use.</summary>
        public Material material
        {
            get => _material ?? (_material = new Material(Shader.Find("Sprites/Default")));
            set => _material = value;
        }

        /// <summary>World bounds: a point at the object's position unless the renderer knows its shape.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return false;
                Bounds b = bounds;
                foreach (var cam in Object.FindObjectsOfType<Camera>())
                    if (cam.Sees(b, gameObject.layer)) return true;
                return false;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = new Color(1f, 1f, 1f, 1f);
        public bool flipX, flipY;

        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                Bounds local = sprite.bounds;
                Vector3 c = local.center, e = local.extents;
                var corners = new List<Vector2> { new Vector2(c.x - e.x, c.y - e.y), new Vector2(c.x + e.x, c.y + e.y),
                                                  new Vector2(c.x - e.x, c.y + e.y), new Vector2(c.x + e.x, c.y - e.y) };
                return Space2D.Of(transform, corners, Vector2.zero);
            }
        }
    }

    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, Math.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        /// <summary>The filter's mesh, made on first use.</summary>
        public Mesh mesh
        {
            get => sharedMesh ?? (sharedMesh = new Mesh());
            set => sharedMesh = value;
        }
    }

    public sealed class Mesh : Object
    {
        Vector2[] _uv = new Vector2[0];

        /// <summary>A copy of the texture coordinates, as Unity hands them out.</summary>
        public Vector2[] uv
        {
            get => (Vector2[])_uv.Clone();
            set => _uv = value == null ? new Vector2[0] : (Vector2[])value.Clone();
        }
    }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        bool playing, paused;
        float time;
        bool collisionEnabled;
        float shapeRadius = 1f;
        public int maxParticles = 1000;
        public float emissionRate = 10f;

        public bool isPlaying => playing;
        public bool isPaused => paused;

        public struct CollisionModule
        {
            internal ParticleSystem system;
            public bool enabled { get => system.collisionEnabled; set => system.collisionEnabled = value; }
        }

        public struct ShapeModule
        {
            internal ParticleSystem system;
            public float radius { get => system.shapeRadius; set => system.shapeRadius = value; }
        }

        public CollisionModule collision => new CollisionModule { system = this };
        public ShapeModule shape => new ShapeModule { system = this };

        IEnumerable<ParticleSystem> Systems(bool withChildren) =>
            withChildren ? (IEnumerable<ParticleSystem>)GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (var p in Systems(withChildren)) { p.playing = true; p.paused = false; }
        }

        public void Stop() => Stop(true);
        public void Stop(bool withChildren)
        {
            foreach (var p in Systems(withChildren)) { p.playing = false; p.paused = false; p.time = 0f; }
        }

        /// <summary>True while this system (or a child one) has been started and not stopped; particles are not simulated.</summary>
        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren)
        {
            foreach (var p in Systems(withChildren)) if (p.playing || p.paused) return true;
            return false;
        }

        /// <summary>Fast-forwards by t seconds (from 0 when restart) and leaves the system paused, as Unity does.</summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (var p in Systems(withChildren))
            {
                p.time = restart ? t : p.time + t;
                p.playing = false;
                p.paused = true;
            }
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = new Color(1f, 1f, 1f, 1f);

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; name = source.name; }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        /// <summary>Every shader compiles here.</summary>
        public bool isSupported => true;

        /// <summary>The shader of that name (the same instance for the same name).</summary>
        public static Shader Find(string name)
        {
            if (!found.TryGetValue(name, out var s) || s == null) found[name] = s = new Shader { name = name };
            return s;
        }

        public static void WarmupAllShaders() { }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; } // in pixels from the rect's corner
        public float pixelsPerUnit { get; private set; }

        /// <summary>Local bounds in world units, around the pivot.</summary>
        public Bounds bounds => new Bounds(
            new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f),
            new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));

        /// <summary>A sprite over a part of a texture; pivot is relative (0..1) as in Unity.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }
}
