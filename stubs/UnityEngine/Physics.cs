// Stand-in for the Unity engine's physics, kept plain: colliders are axis-aligned boxes, rays and
// sphere casts return the nearest hit, a CharacterController stops at solid colliders, and
// OnTriggerEnter is sent when a trigger starts to overlap a CharacterController.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 size => extents * 2f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        /// <summary>
        /// Strict comparisons count boxes that only touch as apart, while Unity's Bounds.Intersects
        /// counts touching faces as intersecting.
        /// </summary>
        public bool Intersects(Bounds b) =>
            Math.Abs(center.x - b.center.x) < extents.x + b.extents.x &&
            Math.Abs(center.y - b.center.y) < extents.y + b.extents.y &&
            Math.Abs(center.z - b.center.z) < extents.z + b.extents.z;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
        public Transform transform => collider?.transform;
    }

    public struct LayerMask
    {
        int mask;
        public int value { get => mask; set => mask = value; }
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int m) => new LayerMask { mask = m };
        public static int NameToLayer(string layerName) => Array.IndexOf(Engine.layers, layerName);
    }

    public abstract class Collider : Behaviour
    {
        public bool isTrigger;
        public abstract Bounds bounds { get; }
        internal bool Usable => enabled && !destroyed && go.activeInHierarchy;

        /// <summary>World box of a local box: scaled, turned, and wrapped in an axis-aligned box.</summary>
        internal Bounds World(Vector3 localCenter, Vector3 localSize)
        {
            Transform t = go.tr;
            Vector3 e = Vector3.Scale(localSize, t.lossyScale) * 0.5f;
            e = new Vector3(Math.Abs(e.x), Math.Abs(e.y), Math.Abs(e.z));
            Quaternion r = t.rotation;
            Vector3 ax = r * Vector3.right, ay = r * Vector3.up, az = r * Vector3.forward;
            var ext = new Vector3(
                Math.Abs(ax.x) * e.x + Math.Abs(ay.x) * e.y + Math.Abs(az.x) * e.z,
                Math.Abs(ax.y) * e.x + Math.Abs(ay.y) * e.y + Math.Abs(az.y) * e.z,
                Math.Abs(ax.z) * e.x + Math.Abs(ay.z) * e.y + Math.Abs(az.z) * e.z);
            return new Bounds { center = t.TransformPoint(localCenter), extents = ext };
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds => World(center, size);
    }

    public class CharacterController : Collider
    {
        public float height = 2f;
        public float radius = 0.5f;
        public Vector3 center;
        [NonSerialized] Vector3 velocityField;

        public Vector3 velocity => velocityField;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.Scale(go.tr.lossyScale, new Vector3(1, 1, 1));
                float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.z)), h = Math.Max(height * Math.Abs(s.y), 2 * r);
                return new Bounds(go.tr.TransformPoint(center), new Vector3(2 * r, h, 2 * r));
            }
        }

        /// <summary>Moves by the motion one axis at a time, stopping at the face of each solid
        /// collider in the way.</summary>
        public void Move(Vector3 motion)
        {
            Transform t = go.tr;
            Vector3 start = t.position;
            foreach (int axis in new[] { 1, 0, 2 })
            {
                float d = motion[axis];
                if (d == 0) continue;
                Bounds b = bounds;
                float allowed = d;
                foreach (Collider c in Engine.colliders)
                {
                    // Other CharacterControllers never block movement in this stub, though in
                    // Unity character controllers collide with each other. Move also returns
                    // nothing, where Unity returns CollisionFlags.
                    if (c == this || c.isTrigger || c is CharacterController || !c.Usable) continue;
                    Bounds o = c.bounds;
                    bool overlapOthers = true;
                    for (int k = 0; k < 3; k++)
                        if (k != axis && Math.Abs(b.center[k] - o.center[k]) >= b.extents[k] + o.extents[k] - 1e-4f) overlapOthers = false;
                    if (!overlapOthers) continue;
                    if (d > 0 && o.min[axis] >= b.max[axis] - 1e-4f) allowed = Math.Min(allowed, Math.Max(0, o.min[axis] - b.max[axis]));
                    if (d < 0 && o.max[axis] <= b.min[axis] + 1e-4f) allowed = Math.Max(allowed, Math.Min(0, o.max[axis] - b.min[axis]));
                }
                Vector3 p = t.position;
                p[axis] += allowed;
                t.position = p;
            }
            velocityField = Time.deltaTime > 0 ? (t.position - start) / Time.deltaTime : Vector3.zero;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Clear() => touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) =>
            Cast(origin, 0, direction, out _, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) =>
            Cast(origin, 0, direction, out _, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) =>
            Cast(origin, 0, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Cast(origin, 0, direction, out hitInfo, maxDistance, layerMask);
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance) =>
            Cast(origin, radius, direction, out hitInfo, maxDistance, DefaultRaycastLayers);

        /// <summary>Nearest box along the ray (grown by the radius for a sphere). Boxes that
        /// already hold the start are passed over, as the engine's queries do.</summary>
        static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default;
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            float best = float.PositiveInfinity;
            foreach (Collider c in Engine.colliders)
            {
                if (!c.Usable || (layerMask & (1 << c.go.layer)) == 0) continue;
                Bounds b = c.bounds;
                // For a sphere cast, each box grows by the radius along every axis, so its corners
                // reach farther than a real sphere sweep would, unlike Unity's exact sphere test.
                Vector3 min = b.min - Vector3.one * radius, max = b.max + Vector3.one * radius;
                float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
                int enterAxis = 0;
                bool miss = false;
                for (int k = 0; k < 3 && !miss; k++)
                {
                    if (Math.Abs(dir[k]) < 1e-8f)
                    {
                        if (origin[k] <= min[k] || origin[k] >= max[k]) miss = true;
                        continue;
                    }
                    float t1 = (min[k] - origin[k]) / dir[k], t2 = (max[k] - origin[k]) / dir[k];
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > tmin) { tmin = t1; enterAxis = k; }
                    if (t2 < tmax) tmax = t2;
                }
                if (miss || tmin < 0 || tmin > tmax || tmin > maxDistance || tmin >= best) continue;
                best = tmin;
                Vector3 n = Vector3.zero;
                n[enterAxis] = dir[enterAxis] > 0 ? -1 : 1;
                Vector3 centre = origin + dir * tmin;
                hit = new RaycastHit { collider = c, point = centre - n * radius };
            }
            return hit.collider is not null;
        }

        /// <summary>After each fixed step: OnTriggerEnter to both sides of each trigger that
        /// started to overlap a CharacterController.</summary>
        internal static void Triggers()
        {
            var now = new HashSet<(Collider, Collider)>();
            foreach (Collider cc in Engine.colliders.ToArray())
            {
                if (cc is not CharacterController || !cc.Usable) continue;
                foreach (Collider t in Engine.colliders.ToArray())
                {
                    if (!t.isTrigger || t.go == cc.go || !t.Usable || !t.bounds.Intersects(cc.bounds)) continue;
                    now.Add((cc, t));
                    if (touching.Contains((cc, t))) continue;
                    // Only OnTriggerEnter is sent here: there is no OnTriggerStay or
                    // OnTriggerExit, unlike Unity. A pair that stops overlapping just drops out of
                    // touching, so overlapping again sends Enter again.
                    foreach (MonoBehaviour mb in t.go.GetComponents<MonoBehaviour>())
                        if (!mb.destroyed) Engine.Call(mb, "OnTriggerEnter", cc);
                    foreach (MonoBehaviour mb in cc.go.GetComponents<MonoBehaviour>())
                        if (!mb.destroyed) Engine.Call(mb, "OnTriggerEnter", t);
                }
            }
            touching = now;
        }
    }
}
