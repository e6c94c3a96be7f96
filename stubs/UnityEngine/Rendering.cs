// Stand-in for Unity's cameras, physics colliders, renderers and other scene components. Nothing
// is drawn: art is a blank placeholder.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Engine.Raycast(ray, out hitInfo);
    }

    public class Collider : Component
    {
        public bool isTrigger { get; set; }
        internal virtual (Vector3 min, Vector3 max) Bounds => (transform.position, transform.position);

        internal bool Overlaps(Collider other)
        {
            var (a0, a1) = Bounds;
            var (b0, b1) = other.Bounds;
            return a0.x < b1.x && b0.x < a1.x && a0.y < b1.y && b0.y < a1.y && a0.z < b1.z && b0.z < a1.z;
        }

        internal bool Intersect(Ray ray, out float distance)
        {
            var (min, max) = Bounds;
            float near = 0, far = float.MaxValue;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            distance = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) { return false; }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far) { return false; }
            }
            distance = near;
            return true;
        }
    }

    /// <summary>A box around the transform's position; size is in world units.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        internal override (Vector3 min, Vector3 max) Bounds => (transform.position - size / 2, transform.position + size / 2);
    }

    /// <summary>Looks along +z from its position; perspective or orthographic.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5;

        public static Camera main
        {
            get
            {
                foreach (var go in Engine.LiveObjects())
                {
                    var camera = go.GetComponent<Camera>();
                    if (go.tag == "MainCamera" && camera != null && camera.enabled) { return camera; }
                }
                return null;
            }
        }

        float HalfHeight(float depth) => orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Math.PI / 360);
        static float Aspect => (float)Screen.width / Screen.height;

        public Ray ScreenPointToRay(Vector3 position)
        {
            float nx = position.x / Screen.width * 2 - 1, ny = position.y / Screen.height * 2 - 1;
            if (orthographic)
            {
                var origin = transform.position + new Vector3(nx * orthographicSize * Aspect, ny * orthographicSize, 0);
                return new Ray(origin, new Vector3(0, 0, 1));
            }
            var direction = new Vector3(nx * HalfHeight(1) * Aspect, ny * HalfHeight(1), 1);
            float length = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y + 1);
            return new Ray(transform.position, direction / length);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = position - transform.position;
            float half = HalfHeight(local.z);
            return new Vector3((local.x / (half * Aspect) + 1) / 2 * Screen.width, (local.y / half + 1) / 2 * Screen.height, local.z);
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// A shader of any name is made on request and never null, whereas Unity gives null for a
        /// shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Shader shader { get; set; }

        public Material(Shader shader) { this.shader = shader; name = shader.name; }

        public Material(Material source) : this(source.shader)
        {
            name = source.name;
            foreach (var pair in source.colors) { colors[pair.Key] = pair.Value; }
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.clear;
        public void SetColor(string name, Color value) => colors[name] = value;
    }

    public class Renderer : Component
    {
        Material[] slots = new Material[0];
        bool ownsFirst;

        public bool enabled { get; set; } = true;

        /// <summary>Returns a copy of the slots array; assign it back to change them.</summary>
        public Material[] materials { get => (Material[])slots.Clone(); set => slots = (Material[])value.Clone(); }

        /// <summary>The renderer's own instance of its first material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!ownsFirst) { slots[0] = new Material(slots[0]); ownsFirst = true; }
                return slots[0];
            }
        }
    }

    public class ParticleSystem : Component
    {
        public int maxParticles { get; set; } = 1000;
        public Color startColor { get; set; }
        /// <summary>
        /// Emit only writes a log line and makes no particles, whereas Unity spawns that many
        /// particles in the system.
        /// </summary>
        public void Emit(int count) => Debug.Log("Particles: emit " + count);
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
    }

    public class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1;
    }

    public class RectOffset
    {
        public int left { get; set; }
    }
}
