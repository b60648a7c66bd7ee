// Stand-in for UnityEngine's Collider, SphereCollider, BoxCollider, CapsuleCollider, MeshCollider and TerrainCollider (headless player).
using System;
using Headless;

namespace UnityEngine
{
    public class Collider : Component
    {
        bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }

        // World-space axis-aligned bounds.
        public Bounds bounds { get { return GetShape().Bounds(); } }

        // The Rigidbody on this object or the nearest parent.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = (Rigidbody)t.GetComponent(typeof(Rigidbody));
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        // The collider's shape in world space.
        internal virtual PhysicsShape GetShape()
        {
            return PhysicsShape.Sphere(transform.position, 0f);
        }

        // Product of the local scales up the hierarchy (rotations between levels are not combined).
        internal static Vector3 LossyScale(Transform t)
        {
            Vector3 s = Vector3.one;
            for (; t != null; t = t.parent)
            {
                Vector3 l = t.localScale;
                s = new Vector3(s.x * l.x, s.y * l.y, s.z * l.z);
            }
            return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
        }

        // A box of the given local centre and size placed by the transform.
        internal PhysicsShape LocalBox(Vector3 center, Vector3 size)
        {
            Vector3 s = LossyScale(transform);
            Vector3 half = new Vector3(Math.Abs(size.x) * s.x, Math.Abs(size.y) * s.y, Math.Abs(size.z) * s.z) * 0.5f;
            return PhysicsShape.Box(transform.TransformPoint(center), transform.rotation, half);
        }

        // A capsule of the given local centre, height, radius and axis (0 x, 1 y, 2 z) placed by the transform.
        internal PhysicsShape LocalCapsule(Vector3 center, float height, float radius, int direction, Quaternion rotation)
        {
            Vector3 s = LossyScale(transform);
            float axisScale, radiusScale;
            Vector3 axis;
            if (direction == 0) { axis = Vector3.right; axisScale = s.x; radiusScale = Math.Max(s.y, s.z); }
            else if (direction == 2) { axis = Vector3.forward; axisScale = s.z; radiusScale = Math.Max(s.x, s.y); }
            else { axis = Vector3.up; axisScale = s.y; radiusScale = Math.Max(s.x, s.z); }
            float r = Math.Abs(radius) * radiusScale;
            float halfLine = Math.Max(0f, Math.Abs(height) * axisScale * 0.5f - r);
            Vector3 c = transform.TransformPoint(center);
            Vector3 w = (rotation * axis) * halfLine;
            return PhysicsShape.Capsule(c - w, c + w, r);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override PhysicsShape GetShape()
        {
            Vector3 s = LossyScale(transform);
            float scale = Math.Max(s.x, Math.Max(s.y, s.z));
            return PhysicsShape.Sphere(transform.TransformPoint(center), Math.Abs(radius) * scale);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override PhysicsShape GetShape()
        {
            return LocalBox(center, size);
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override PhysicsShape GetShape()
        {
            return LocalCapsule(center, height, radius, direction, transform.rotation);
        }
    }

    // Taken as the box of its mesh's bounds (a unit box when it has no mesh).
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
        public bool smoothSphereCollisions { get; set; }

        internal override PhysicsShape GetShape()
        {
            if (sharedMesh != null) return LocalBox(sharedMesh.bounds.center, sharedMesh.bounds.size);
            return LocalBox(Vector3.zero, Vector3.one);
        }
    }

    // Taken as a unit box placed by its transform (scale it to size the ground).
    public class TerrainCollider : Collider
    {
        internal override PhysicsShape GetShape()
        {
            return LocalBox(Vector3.zero, Vector3.one);
        }
    }
}
