// Stand-in for UnityEngine's Rigidbody (headless player): a state bag whose velocity the fixed step integrates into its transform.
using System;
using Headless;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        Vector3 m_Velocity;
        Vector3 m_AngularVelocity;
        bool m_Sleeping;

        // Velocity the body had when this fixed step's contacts were resolved (for Collision.relativeVelocity).
        [NonSerialized] internal Vector3 m_ContactVelocity;
        [NonSerialized] internal int m_ContactStep = -1;

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; m_Sleeping = false; }
        }

        public Vector3 angularVelocity
        {
            get { return m_AngularVelocity; }
            set { m_AngularVelocity = value; m_Sleeping = false; }
        }

        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool freezeRotation { get; set; }
        public bool detectCollisions { get; set; } = true;
        public Vector3 centerOfMass { get; set; }
        /// <summary>
        /// These settings are stored only. Every move in Integrate is swept whatever the detection
        /// mode, and the transform jumps once per step with no interpolation between steps.
        /// </summary>
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }

        public void Sleep() { m_Sleeping = true; }
        public void WakeUp() { m_Sleeping = false; }
        public bool IsSleeping() { return m_Sleeping; }

        // Change in velocity for a force of the mode over one fixed step.
        Vector3 DeltaV(Vector3 force, ForceMode mode)
        {
            float m = mass > 0f ? mass : 1f;
            if (mode == ForceMode.Impulse) return force / m;
            return force * (PhysicsDriver.StepTime / m);
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            velocity = m_Velocity + DeltaV(force, mode);
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddForce(new Vector3(x, y, z), mode);
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            AddForce(transform.rotation * force, mode);
        }

        public void AddRelativeForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddRelativeForce(new Vector3(x, y, z), mode);
        }

        // Torque changes angular velocity as if the inertia were the mass on every axis.
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            angularVelocity = m_AngularVelocity + DeltaV(torque, mode);
        }

        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddTorque(new Vector3(x, y, z), mode);
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            AddTorque(transform.rotation * torque, mode);
        }

        public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddRelativeTorque(new Vector3(x, y, z), mode);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        // Force along the line from the explosion (lowered by upwardsModifier) to the centre of mass,
        // falling off linearly to nothing at the radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius,
                                      float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 center = worldCenterOfMass;
            float dist = (center - explosionPosition).magnitude;
            float falloff = 1f;
            if (explosionRadius > 0f)
            {
                if (dist > explosionRadius) return;
                falloff = 1f - dist / explosionRadius;
            }
            Vector3 from = explosionPosition - new Vector3(0f, upwardsModifier, 0f);
            Vector3 dir = center - from;
            dir = dir.sqrMagnitude > 1e-12f ? dir.normalized : Vector3.up;
            AddForce(dir * (explosionForce * falloff), mode);
        }

        public Vector3 GetPointVelocity(Vector3 worldPoint)
        {
            return m_Velocity + Vector3.Cross(m_AngularVelocity, worldPoint - worldCenterOfMass);
        }

        // One fixed step of plain motion: gravity and drag, then a sweep of the body's solid colliders;
        // on a hit the body stops at the surface and loses the velocity into it (with Coulomb friction).
        internal void Integrate(float dt, System.Collections.Generic.List<Collider> world, int step)
        {
            // A body sleeps only after an explicit Sleep call. Unity also puts bodies to sleep on
            // its own once their motion falls below the sleep threshold, so here they keep
            // integrating gravity and keep their Stay messages.
            if (isKinematic || m_Sleeping || dt <= 0f) return;
            Vector3 v = m_Velocity;
            if (useGravity) v += Physics.gravity * dt;
            if (drag > 0f) v *= Math.Max(0f, 1f - drag * dt);
            m_ContactVelocity = v;
            m_ContactStep = step;

            Vector3 move = v * dt;
            float dist = move.magnitude;
            if (dist > 1e-9f && detectCollisions)
            {
                RaycastHit hit;
                if (PhysicsDriver.SweepBody(this, move, dist, world, out hit))
                {
                    // Only this body reacts to the hit: the collider it strikes gets no push and
                    // no change of velocity. Unity would pass momentum to a non-kinematic body
                    // that is struck.
                    move = move * (Math.Max(0f, hit.distance - PhysicsDriver.Skin) / dist);
                    Vector3 n = hit.normal;
                    float vn = Vector3.Dot(v, n);
                    if (vn < 0f)
                    {
                        Vector3 vt = v - n * vn;
                        float tangential = vt.magnitude;
                        float reduce = PhysicsDriver.Friction * -vn;
                        vt = tangential > reduce ? vt * ((tangential - reduce) / tangential) : Vector3.zero;
                        v = vt;
                        m_AngularVelocity *= tangential > 1e-6f ? vt.magnitude / tangential : 0f;
                    }
                }
            }
            m_Velocity = v;
            transform.position = transform.position + move;

            // Rotation is applied without any sweep, so a turning body can swing its colliders
            // into others. Unity's solver would push them apart.
            if (!freezeRotation)
            {
                Vector3 w = m_AngularVelocity;
                if (angularDrag > 0f) w *= Math.Max(0f, 1f - angularDrag * dt);
                m_AngularVelocity = w;
                float speed = w.magnitude;
                if (speed > 1e-6f)
                    transform.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, w / speed) * transform.rotation;
            }
        }
    }
}
