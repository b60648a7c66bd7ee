// Stand-in for UnityEngine's ParticleSystem (+ EmissionModule, MinMaxCurve), ParticleEmitter, ParticleCollisionEvent and ParticlePhysicsExtensions (headless player: play state and settings, no particles).
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            float m_ConstantMax;

            public float constantMax { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
        }

        // A view onto its particle system's emission settings (writes go to the system).
        public struct EmissionModule
        {
            internal ParticleSystem m_System;

            public bool enabled
            {
                get { return m_System != null && m_System.m_EmissionEnabled; }
                set { if (m_System != null) m_System.m_EmissionEnabled = value; }
            }

            public MinMaxCurve rate
            {
                get { return m_System != null ? m_System.m_Rate : new MinMaxCurve(); }
                set { if (m_System != null) m_System.m_Rate = value; }
            }
        }

        internal bool m_EmissionEnabled = true;
        internal MinMaxCurve m_Rate;
        bool m_Playing;
        float m_Time;
        float m_Started;

        public ParticleSystem()
        {
            m_Rate.constantMax = 10f;
        }

        public float duration { get; set; } = 5f;
        public Color startColor { get; set; } = Color.white;

        public EmissionModule emission
        {
            get { EmissionModule e = new EmissionModule(); e.m_System = this; return e; }
        }

        public bool enableEmission
        {
            get { return m_EmissionEnabled; }
            set { m_EmissionEnabled = value; }
        }

        public float emissionRate
        {
            get { return m_Rate.constantMax; }
            set { m_Rate.constantMax = value; }
        }

        public bool isPlaying { get { return m_Playing; } }

        // Playback time within the (looping) duration.
        public float time
        {
            get
            {
                float t = m_Time + (m_Playing ? Time.time - m_Started : 0f);
                return duration > 0f ? t % duration : 0f;
            }
            set
            {
                m_Time = value;
                m_Started = Time.time;
            }
        }

        ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new ParticleSystem[] { this };
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps.m_Playing) continue;
                ps.m_Playing = true;
                ps.m_Started = Time.time;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_Playing = false;
                ps.m_Time = 0f;
            }
        }

        /// <summary>
        /// The body is empty because no particles exist here, whereas Unity removes the system's
        /// live particles.
        /// </summary>
        public void Clear(bool withChildren = true)
        {
        }

        // Moves the playback time on by t seconds.
        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                float now = ps.time;
                // Unlike Unity, which pauses the system after simulating, this stub leaves the
                // play state as it was.
                ps.m_Time = (restart ? 0f : now) + t;
                ps.m_Started = Time.time;
            }
        }
    }

    public class ParticleEmitter : Component
    {
        public bool emit { get; set; } = true;
    }

    public struct ParticleCollisionEvent
    {
        internal Vector3 m_Intersection;
        internal Vector3 m_Normal;

        public Vector3 intersection { get { return m_Intersection; } }
        public Vector3 normal { get { return m_Normal; } }
    }

    // No particles exist headless, so there are never collision events.
    public static class ParticlePhysicsExtensions
    {
        public static int GetSafeCollisionEventSize(this ParticleSystem ps)
        {
            return 0;
        }

        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, ParticleCollisionEvent[] collisionEvents)
        {
            return 0;
        }
    }
}
