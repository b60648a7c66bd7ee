// Stand-in for the engine's collision geometry (headless player): collider shapes in world space, ray casts and closest points.
using System;
using UnityEngine;

namespace Headless
{
    // A collider in world space as a convex core grown by a radius:
    // a sphere is a point core, a capsule (or character controller) a segment core, a box (and a mesh or
    // terrain collider, taken as its box) a box core with radius 0.
    internal enum ShapeKind { Point, Segment, Box }

    internal struct PhysicsShape
    {
        public ShapeKind kind;
        public Vector3 a;            // point, segment start, or box centre
        public Vector3 b;            // segment end
        public Quaternion rotation;  // box rotation
        public Vector3 half;         // box half extents (world units)
        public float radius;

        public Vector3 Center
        {
            get { return kind == ShapeKind.Segment ? (a + b) * 0.5f : a; }
        }

        public static PhysicsShape Sphere(Vector3 c, float r)
        {
            PhysicsShape s = new PhysicsShape();
            s.kind = ShapeKind.Point; s.a = c; s.b = c; s.radius = r; s.rotation = Quaternion.identity;
            return s;
        }

        public static PhysicsShape Capsule(Vector3 p0, Vector3 p1, float r)
        {
            PhysicsShape s = new PhysicsShape();
            s.kind = ShapeKind.Segment; s.a = p0; s.b = p1; s.radius = r; s.rotation = Quaternion.identity;
            return s;
        }

        public static PhysicsShape Box(Vector3 c, Quaternion rot, Vector3 halfExtents)
        {
            PhysicsShape s = new PhysicsShape();
            s.kind = ShapeKind.Box; s.a = c; s.b = c; s.rotation = rot; s.half = halfExtents; s.radius = 0f;
            return s;
        }

        // World-space axis-aligned bounds of the shape.
        public Bounds Bounds()
        {
            Vector3 ext;
            Vector3 center = Center;
            if (kind == ShapeKind.Box)
            {
                Vector3 ax = rotation * new Vector3(half.x, 0f, 0f);
                Vector3 ay = rotation * new Vector3(0f, half.y, 0f);
                Vector3 az = rotation * new Vector3(0f, 0f, half.z);
                ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                                  Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                                  Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            }
            else
            {
                Vector3 d = (b - a) * 0.5f;
                ext = new Vector3(Math.Abs(d.x) + radius, Math.Abs(d.y) + radius, Math.Abs(d.z) + radius);
            }
            return new Bounds(center, ext * 2f);
        }

        // Closest point of the core (without the radius) to p.
        public Vector3 CoreClosest(Vector3 p)
        {
            switch (kind)
            {
                case ShapeKind.Point:
                    return a;
                case ShapeKind.Segment:
                    return ClosestOnSegment(a, b, p);
                default:
                    Quaternion inv = Quaternion.Inverse(rotation);
                    Vector3 l = inv * (p - a);
                    l = new Vector3(Clamp(l.x, half.x), Clamp(l.y, half.y), Clamp(l.z, half.z));
                    return a + rotation * l;
            }
        }

        // Closest point of the whole shape to p (p itself when inside).
        public Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 c = CoreClosest(p);
            Vector3 d = p - c;
            float m = d.magnitude;
            if (m <= radius) return p;
            return c + d * (radius / m);
        }

        static float Clamp(float v, float h)
        {
            return v < -h ? -h : (v > h ? h : v);
        }

        public static Vector3 ClosestOnSegment(Vector3 p0, Vector3 p1, Vector3 p)
        {
            Vector3 d = p1 - p0;
            float len2 = d.sqrMagnitude;
            if (len2 < 1e-12f) return p0;
            float t = Vector3.Dot(p - p0, d) / len2;
            if (t < 0f) t = 0f; else if (t > 1f) t = 1f;
            return p0 + d * t;
        }

        // Distance between the surfaces of two shapes (negative or zero when they overlap), with the
        // closest core points. Alternating projection between the two convex cores.
        public static float Separation(PhysicsShape s1, PhysicsShape s2, out Vector3 core1, out Vector3 core2)
        {
            Vector3 q = s2.Center;
            Vector3 p = s1.CoreClosest(q);
            for (int i = 0; i < 32; i++)
            {
                Vector3 q2 = s2.CoreClosest(p);
                Vector3 p2 = s1.CoreClosest(q2);
                bool done = (q2 - q).sqrMagnitude < 1e-10f && (p2 - p).sqrMagnitude < 1e-10f;
                q = q2; p = p2;
                if (done) break;
            }
            core1 = p; core2 = q;
            return (p - q).magnitude - s1.radius - s2.radius;
        }

        // Ray against the shape grown by `grow`. Hits at t in [-tolerance, maxDistance] that enter the shape
        // count (a start on the surface moving inwards hits at 0; a start inside does not hit).
        public bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, float grow, float tolerance,
                            out float t, out Vector3 normal)
        {
            float r = radius + grow;
            t = 0f; normal = Vector3.up;
            switch (kind)
            {
                case ShapeKind.Point:
                    return RaySphere(origin, dir, a, r, maxDistance, tolerance, out t, out normal);
                case ShapeKind.Segment:
                    return RayCapsule(origin, dir, a, b, r, maxDistance, tolerance, out t, out normal);
                default:
                    return RayBox(origin, dir, a, rotation, half + new Vector3(r, r, r), maxDistance, tolerance, out t, out normal);
            }
        }

        static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, float maxDist, float tol,
                              out float t, out Vector3 n)
        {
            t = 0f; n = Vector3.up;
            Vector3 m = o - c;
            float bq = Vector3.Dot(m, d);
            float cq = m.sqrMagnitude - r * r;
            float disc = bq * bq - cq;
            if (disc < 0f) return false;
            float enter = -bq - (float)Math.Sqrt(disc);
            if (enter < -tol || enter > maxDist) return false;
            // A start inside the sphere (deeper than the tolerance) is no hit.
            if (cq < 0f && enter < -tol) return false;
            if (bq >= 0f && cq > 0f) return false;
            t = enter < 0f ? 0f : enter;
            Vector3 p = o + d * enter;
            n = (p - c).sqrMagnitude > 1e-12f ? (p - c).normalized : -d;
            return true;
        }

        static bool RayCapsule(Vector3 o, Vector3 d, Vector3 p0, Vector3 p1, float r, float maxDist, float tol,
                               out float t, out Vector3 n)
        {
            t = float.MaxValue; n = Vector3.up;
            bool any = false;
            // A start inside the capsule (deeper than the tolerance) is no hit.
            if ((o - ClosestOnSegment(p0, p1, o)).magnitude < r - tol) { t = 0f; return false; }
            Vector3 axis = p1 - p0;
            float len = axis.magnitude;
            if (len > 1e-6f)
            {
                Vector3 u = axis / len;
                // Cylinder body: work in the plane perpendicular to the axis.
                Vector3 m = o - p0;
                Vector3 dp = d - u * Vector3.Dot(d, u);
                Vector3 mp = m - u * Vector3.Dot(m, u);
                float A = dp.sqrMagnitude;
                float B = Vector3.Dot(mp, dp);
                float C = mp.sqrMagnitude - r * r;
                if (A > 1e-12f)
                {
                    float disc = B * B - A * C;
                    if (disc >= 0f)
                    {
                        float enter = (-B - (float)Math.Sqrt(disc)) / A;
                        if (enter >= -tol && enter <= maxDist && !(C < 0f && enter < -tol) && !(B >= 0f && C > 0f))
                        {
                            Vector3 p = o + d * enter;
                            float s = Vector3.Dot(p - p0, u);
                            if (s >= 0f && s <= len)
                            {
                                Vector3 radial = (p - p0) - u * s;
                                t = enter < 0f ? 0f : enter;
                                n = radial.sqrMagnitude > 1e-12f ? radial.normalized : -d;
                                any = true;
                            }
                        }
                    }
                }
            }
            float ts; Vector3 ns;
            if (RaySphere(o, d, p0, r, maxDist, tol, out ts, out ns) && ts < t) { t = ts; n = ns; any = true; }
            if (RaySphere(o, d, p1, r, maxDist, tol, out ts, out ns) && ts < t) { t = ts; n = ns; any = true; }
            if (!any) t = 0f;
            return any;
        }

        static bool RayBox(Vector3 o, Vector3 d, Vector3 c, Quaternion rot, Vector3 h, float maxDist, float tol,
                           out float t, out Vector3 n)
        {
            t = 0f; n = Vector3.up;
            Quaternion inv = Quaternion.Inverse(rot);
            Vector3 lo = inv * (o - c);
            Vector3 ld = inv * d;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1; float sign = 1f;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? lo.x : (i == 1 ? lo.y : lo.z);
                float di = i == 0 ? ld.x : (i == 1 ? ld.y : ld.z);
                float hi = i == 0 ? h.x : (i == 1 ? h.y : h.z);
                if (Math.Abs(di) < 1e-9f)
                {
                    if (oi < -hi || oi > hi) return false;
                    continue;
                }
                float t1 = (-hi - oi) / di;
                float t2 = (hi - oi) / di;
                float s = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1f; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (axis < 0) return false;           // start inside on every axis
            if (tmin < -tol || tmin > maxDist) return false;
            if (tmax < 0f) return false;
            t = tmin < 0f ? 0f : tmin;
            Vector3 ln = axis == 0 ? new Vector3(sign, 0f, 0f) : (axis == 1 ? new Vector3(0f, sign, 0f) : new Vector3(0f, 0f, sign));
            // sign: the face entered is the one facing against the ray
            if (Vector3.Dot(ln, ld) > 0f) ln = -ln;
            n = rot * ln;
            return true;
        }

        // Sample spheres that stand for this shape when it is swept (cast) along a direction.
        public void CastSamples(System.Collections.Generic.List<PhysicsShape> samples)
        {
            switch (kind)
            {
                case ShapeKind.Point:
                    samples.Add(this);
                    break;
                case ShapeKind.Segment:
                {
                    float len = (b - a).magnitude;
                    int n = Math.Max(2, Math.Min(16, (int)Math.Ceiling(len / Math.Max(radius, 0.05f)) + 1));
                    for (int i = 0; i < n; i++)
                        samples.Add(Sphere(Vector3.Lerp(a, b, i / (float)(n - 1)), radius));
                    break;
                }
                default:
                {
                    float inner = Math.Min(half.x, Math.Min(half.y, half.z));
                    samples.Add(Sphere(a, inner));
                    for (int i = 0; i < 8; i++)
                    {
                        Vector3 l = new Vector3((i & 1) != 0 ? half.x : -half.x,
                                                (i & 2) != 0 ? half.y : -half.y,
                                                (i & 4) != 0 ? half.z : -half.z);
                        samples.Add(Sphere(a + rotation * l, 0f));
                    }
                    break;
                }
            }
        }

        public PhysicsShape Moved(Vector3 delta)
        {
            PhysicsShape s = this;
            s.a += delta; s.b += delta;
            return s;
        }
    }
}
