// Stand-in for UnityEngine's CharacterController (headless player): an upright capsule that Move() sweeps against solid colliders.
using System;
using System.Collections.Generic;
using Headless;

namespace UnityEngine
{
    public class CharacterController : Collider
    {
        bool m_Grounded;
        Vector3 m_Velocity;

        public Vector3 center { get; set; }
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;
        public float slopeLimit { get; set; } = 45f;
        /// <summary>
        /// Move never reads stepOffset, so unlike Unity the controller does not step up onto ledges
        /// lower than this height.
        /// </summary>
        public float stepOffset { get; set; } = 0.3f;
        public bool detectCollisions { get; set; } = true;

        public bool isGrounded { get { return m_Grounded; } }
        public Vector3 velocity { get { return m_Velocity; } }

        internal override PhysicsShape GetShape()
        {
            return LocalCapsule(center, height, radius, 1, Quaternion.identity);
        }

        // Moves by motion: first the horizontal part, sliding along what it runs into (walkable slopes are
        // followed, steeper faces stop it and set Sides), then the vertical part, which stops on the ground
        // (Below, isGrounded) or under a ceiling (Above). OnControllerColliderHit is sent for each hit.
        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 start = transform.position;
            CollisionFlags flags = CollisionFlags.None;
            List<ControllerColliderHit> hits = new List<ControllerColliderHit>();
            List<Collider> world = PhysicsWorld.ActiveColliders();
            float walkable = (float)Math.Cos(slopeLimit * Mathf.Deg2Rad);
            Vector3 moveDir = motion.sqrMagnitude > 1e-12f ? motion.normalized : Vector3.zero;

            Vector3 remaining = new Vector3(motion.x, 0f, motion.z);
            for (int i = 0; i < 4 && remaining.sqrMagnitude > 1e-12f; i++)
            {
                RaycastHit hit;
                float len = remaining.magnitude;
                if (!SweepSolid(remaining, len, world, out hit))
                {
                    transform.position = transform.position + remaining;
                    break;
                }
                float moved = Math.Max(0f, hit.distance - PhysicsDriver.Skin);
                transform.position = transform.position + remaining * (moved / len);
                hits.Add(MakeHit(hit, moveDir, motion.magnitude));
                Vector3 n = hit.normal;
                remaining = remaining * ((len - moved) / len);
                remaining = remaining - n * Vector3.Dot(remaining, n);
                if (n.y < walkable)
                {
                    flags |= CollisionFlags.Sides;
                    if (remaining.y > 0f) remaining.y = 0f;
                }
            }

            if (Math.Abs(motion.y) > 1e-9f)
            {
                Vector3 vertical = new Vector3(0f, motion.y, 0f);
                RaycastHit hit;
                if (SweepSolid(vertical, Math.Abs(motion.y), world, out hit))
                {
                    float moved = Math.Max(0f, hit.distance - PhysicsDriver.Skin);
                    transform.position = transform.position + vertical * (moved / Math.Abs(motion.y));
                    flags |= motion.y < 0f ? CollisionFlags.Below : CollisionFlags.Above;
                    hits.Add(MakeHit(hit, moveDir, motion.magnitude));
                }
                else
                {
                    transform.position = transform.position + vertical;
                }
            }

            m_Grounded = (flags & CollisionFlags.Below) != 0;
            float dt = Time.deltaTime;
            m_Velocity = dt > 0f ? (transform.position - start) / dt : Vector3.zero;

            foreach (ControllerColliderHit h in hits)
                gameObject.SendMessage("OnControllerColliderHit", h, SendMessageOptions.DontRequireReceiver);
            return flags;
        }

        ControllerColliderHit MakeHit(RaycastHit hit, Vector3 moveDir, float moveLength)
        {
            ControllerColliderHit h = new ControllerColliderHit();
            h.m_Controller = this;
            h.m_Collider = hit.collider;
            h.m_Point = hit.point;
            h.m_Normal = hit.normal;
            h.m_MoveDirection = moveDir;
            h.m_MoveLength = moveLength;
            return h;
        }

        // Solid colliders: not triggers, not this controller's own object or children, not ignored,
        // and not a body or controller with detectCollisions off.
        bool SweepSolid(Vector3 move, float dist, List<Collider> world, out RaycastHit hit)
        {
            Transform mine = transform;
            return PhysicsWorld.Sweep(GetShape(), move, dist, world, c =>
            {
                if (c == null || c == this || c.isTrigger) return false;
                for (Transform t = c.transform; t != null; t = t.parent)
                    if (t == mine) return false;
                if (PhysicsWorld.IsIgnored(this, c)) return false;
                CharacterController other = c as CharacterController;
                if (other != null && !other.detectCollisions) return false;
                Rigidbody rb = c.attachedRigidbody;
                return rb == null || rb.detectCollisions;
            }, out hit);
        }
    }
}
