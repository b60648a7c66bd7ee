// Stand-in for UnityEngine's Physics queries (headless player): ray, line, sphere and capsule casts and sphere overlaps against the enabled colliders of active objects.
using System;
using System.Collections.Generic;
using Headless;
using UnityEngine;

namespace UnityEngine
{
    public class Physics
    {
        internal const int IgnoreRaycastLayer = 1 << 2;
        internal const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        internal const int AllLayers = ~0;

        static Vector3 s_Gravity = new Vector3(0f, -9.81f, 0f);

        public static Vector3 gravity { get { return s_Gravity; } set { s_Gravity = value; } }
        public static int solverIterationCount { get; set; } = 6;

        // Collision and trigger contacts between the two colliders are skipped (queries still see both).
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            PhysicsWorld.SetIgnored(collider1, collider2, ignore);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo,
                                   float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return PhysicsWorld.Cast(origin, origin, 0f, direction, maxDistance, layerMask, out hitInfo);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction,
                                   float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return PhysicsWorld.Cast(origin, origin, 0f, direction, maxDistance, layerMask, out hit);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo,
                                   float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return PhysicsWorld.Cast(ray.origin, ray.origin, 0f, ray.direction, maxDistance, layerMask, out hitInfo);
        }

        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return PhysicsWorld.Cast(ray.origin, ray.origin, 0f, ray.direction, maxDistance, layerMask, out hit);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Linecast(start, end, out hit, layerMask);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
        {
            Vector3 d = end - start;
            return PhysicsWorld.Cast(start, start, 0f, d, d.magnitude, layerMask, out hitInfo);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo,
                                      float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return PhysicsWorld.Cast(origin, origin, radius, direction, maxDistance, layerMask, out hitInfo);
        }

        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo,
                                       float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return PhysicsWorld.Cast(point1, point2, radius, direction, maxDistance, layerMask, out hitInfo);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            List<Collider> result = new List<Collider>();
            PhysicsShape sphere = PhysicsShape.Sphere(position, radius);
            foreach (Collider c in PhysicsWorld.ActiveColliders())
            {
                if (!PhysicsWorld.InMask(c, layerMask)) continue;
                Vector3 p, q;
                if (PhysicsShape.Separation(sphere, c.GetShape(), out p, out q) <= 0f) result.Add(c);
            }
            return result.ToArray();
        }
    }
}

namespace Headless
{
    // The collider set and the sweeps shared by the queries, Rigidbody motion, CharacterController.Move and
    // the fixed-step contact pass.
    internal static class PhysicsWorld
    {
        const float SurfaceTolerance = 1e-4f;
        static readonly HashSet<long> s_Ignored = new HashSet<long>();

        static long PairKey(Collider a, Collider b)
        {
            long x = a.GetInstanceID(), y = b.GetInstanceID();
            if (x > y) { long t = x; x = y; y = t; }
            return (x << 32) ^ (y & 0xffffffffL);
        }

        internal static void SetIgnored(Collider a, Collider b, bool ignore)
        {
            if (a == null || b == null) return;
            if (ignore) s_Ignored.Add(PairKey(a, b)); else s_Ignored.Remove(PairKey(a, b));
        }

        internal static bool IsIgnored(Collider a, Collider b)
        {
            return s_Ignored.Count > 0 && s_Ignored.Contains(PairKey(a, b));
        }

        internal static void Clear()
        {
            s_Ignored.Clear();
        }

        // Enabled colliders on active objects.
        internal static List<Collider> ActiveColliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(Collider)))
            {
                Collider c = o as Collider;
                if (c != null && c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
            }
            return list;
        }

        internal static bool InMask(Collider c, int layerMask)
        {
            return ((1 << c.gameObject.layer) & layerMask) != 0;
        }

        // Sweeps a sphere (p0 == p1) or a capsule (p0..p1) of the radius along direction and reports the
        // nearest collider in the layer mask; radius 0 is a ray.
        internal static bool Cast(Vector3 p0, Vector3 p1, float radius, Vector3 direction, float maxDistance,
                                  int layerMask, out RaycastHit hitInfo)
        {
            PhysicsShape moving = (p0 - p1).sqrMagnitude < 1e-12f ? PhysicsShape.Sphere(p0, radius) : PhysicsShape.Capsule(p0, p1, radius);
            return Sweep(moving, direction, maxDistance, ActiveColliders(), c => InMask(c, layerMask), out hitInfo);
        }

        // Sweeps a shape along direction against candidate colliders accepted by the filter.
        internal static bool Sweep(PhysicsShape moving, Vector3 direction, float maxDistance, List<Collider> candidates,
                                   Func<Collider, bool> accept, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float len = direction.magnitude;
            if (len < 1e-9f || float.IsNaN(len)) return false;
            Vector3 d = direction / len;
            if (float.IsNaN(maxDistance) || maxDistance < 0f) return false;

            List<PhysicsShape> samples = new List<PhysicsShape>();
            moving.CastSamples(samples);

            bool found = false;
            float best = float.MaxValue;
            foreach (Collider c in candidates)
            {
                if (!accept(c)) continue;
                PhysicsShape target = c.GetShape();
                foreach (PhysicsShape s in samples)
                {
                    float t; Vector3 n;
                    if (!target.Raycast(s.a, d, Math.Min(maxDistance, best), s.radius, SurfaceTolerance, out t, out n)) continue;
                    if (t > best) continue;
                    // A start touching the surface counts only when moving into it.
                    if (t <= SurfaceTolerance && Vector3.Dot(n, d) > -1e-4f) continue;
                    best = t;
                    found = true;
                    hitInfo.m_Collider = c;
                    hitInfo.normal = n;
                    hitInfo.distance = t;
                    hitInfo.point = s.a + d * t - n * s.radius;
                }
            }
            return found;
        }
    }
}
