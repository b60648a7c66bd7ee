// Stand-in for the engine's physics step (headless player): rigidbody motion and trigger/collision enter/stay/exit messages from overlaps, once per fixed step.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Headless
{
    public static class PhysicsDriver
    {
        internal const float Skin = 0.005f;          // gap left when a sweep stops at a surface
        internal const float ContactOffset = 0.01f;  // colliders this close count as touching
        internal const float Friction = 0.6f;

        struct Pair
        {
            public Collider a;
            public Collider b;
            public bool trigger;
        }

        static Dictionary<long, Pair> s_Pairs = new Dictionary<long, Pair>();
        static Dictionary<Collider, Rigidbody> s_Attached = new Dictionary<Collider, Rigidbody>();
        static int s_Step;

        // Length of one fixed step in seconds.
        internal static float StepTime
        {
            get { float dt = Time.fixedDeltaTime; return dt > 0f ? dt : 0.02f; }
        }

        // Forgets the contacts and ignored pairs and puts the physics, quality and audio settings back
        // to their defaults (for EngineLoop.Reset).
        public static void Reset()
        {
            s_Pairs.Clear();
            s_Attached.Clear();
            PhysicsWorld.Clear();
            s_Step = 0;
            Physics.gravity = new Vector3(0f, -9.81f, 0f);
            Physics.solverIterationCount = 6;
            QualitySettings.SetQualityLevel((int)QualityLevel.Fantastic);
            AudioListener.volume = 1f;
            RenderSettings.fog = false;
        }

        // Moves the non-kinematic rigidbodies by one fixed step, then sends OnTriggerEnter/Stay/Exit and
        // OnCollisionEnter/Stay/Exit for the pairs of colliders that started, kept or stopped touching.
        public static void FixedStep()
        {
            s_Step++;
            float dt = StepTime;
            List<Collider> world = PhysicsWorld.ActiveColliders();
            s_Attached.Clear();
            foreach (Collider c in world) s_Attached[c] = c.attachedRigidbody;

            foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(Rigidbody)))
            {
                Rigidbody rb = o as Rigidbody;
                if (rb == null || !rb.gameObject.activeInHierarchy) continue;
                // Bodies move one after another in the order FindObjectsOfType returns them, each
                // sweeping against the others where they stand at that moment. Unity solves all
                // contacts of a step together, so stacks and bodies pushing on each other can
                // settle differently here.
                rb.Integrate(dt, world, s_Step);
            }

            Dictionary<long, Pair> current = FindPairs(world);
            List<KeyValuePair<string, Pair>> messages = new List<KeyValuePair<string, Pair>>();
            foreach (KeyValuePair<long, Pair> kv in current)
            {
                Pair old;
                bool had = s_Pairs.TryGetValue(kv.Key, out old) && old.trigger == kv.Value.trigger;
                // A pair that keeps touching gets Stay on every step, even when its bodies are
                // asleep. Unity sends no collision stay events for sleeping rigidbodies.
                messages.Add(new KeyValuePair<string, Pair>(Name(kv.Value.trigger, had ? "Stay" : "Enter"), kv.Value));
            }
            foreach (KeyValuePair<long, Pair> kv in s_Pairs)
            {
                Pair now;
                if (current.TryGetValue(kv.Key, out now) && now.trigger == kv.Value.trigger) continue;
                // Destroyed, disabled or deactivated colliders get no exit message.
                if (!Live(kv.Value.a) || !Live(kv.Value.b)) continue;
                messages.Add(new KeyValuePair<string, Pair>(Name(kv.Value.trigger, "Exit"), kv.Value));
            }
            s_Pairs = current;

            foreach (KeyValuePair<string, Pair> m in messages)
            {
                Pair p = m.Value;
                if (p.trigger)
                {
                    Deliver(p.a, m.Key, p.b);
                    Deliver(p.b, m.Key, p.a);
                }
                else
                {
                    // Each Collision here carries exactly one contact point, built by
                    // MakeCollision from the closest points of the two shapes. Unity may report
                    // several contacts for one touching pair.
                    Deliver(p.a, m.Key, MakeCollision(p.a, p.b));
                    Deliver(p.b, m.Key, MakeCollision(p.b, p.a));
                }
            }
        }

        static string Name(bool trigger, string phase)
        {
            return (trigger ? "OnTrigger" : "OnCollision") + phase;
        }

        static bool Live(Collider c)
        {
            return c != null && c.enabled && c.gameObject.activeInHierarchy;
        }

        static Rigidbody Attached(Collider c)
        {
            Rigidbody rb;
            if (s_Attached.TryGetValue(c, out rb)) return rb;
            rb = c.attachedRigidbody;
            s_Attached[c] = rb;
            return rb;
        }

        // False for colliders whose body or controller has detectCollisions off.
        static bool Detects(Collider c)
        {
            Rigidbody rb = Attached(c);
            if (rb != null && !rb.detectCollisions) return false;
            CharacterController cc = c as CharacterController;
            return cc == null || cc.detectCollisions;
        }

        static long Key(Collider a, Collider b)
        {
            long x = a.GetInstanceID(), y = b.GetInstanceID();
            if (x > y) { long t = x; x = y; y = t; }
            return (x << 32) ^ (y & 0xffffffffL);
        }

        // Pairs that touch: at least one side has a rigidbody or is a character controller; trigger pairs when
        // either is a trigger, collision pairs when neither is and one side has a non-kinematic rigidbody.
        static Dictionary<long, Pair> FindPairs(List<Collider> world)
        {
            Dictionary<long, Pair> pairs = new Dictionary<long, Pair>();
            List<Collider> list = new List<Collider>();
            foreach (Collider c in world) if (c != null && Detects(c)) list.Add(c);
            int n = list.Count;
            PhysicsShape[] shapes = new PhysicsShape[n];
            Bounds[] bounds = new Bounds[n];
            bool[] dynamic = new bool[n];
            for (int i = 0; i < n; i++)
            {
                shapes[i] = list[i].GetShape();
                bounds[i] = shapes[i].Bounds();
                dynamic[i] = Attached(list[i]) != null || list[i] is CharacterController;
            }
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    if (!dynamic[i] && !dynamic[j]) continue;
                    Collider a = list[i], b = list[j];
                    if (a.gameObject == b.gameObject) continue;
                    Rigidbody ra = Attached(a), rb = Attached(b);
                    if (ra != null && ra == rb) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !((ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic))) continue;
                    if (PhysicsWorld.IsIgnored(a, b)) continue;
                    float margin = trigger ? 0f : ContactOffset;
                    if (!Near(bounds[i], bounds[j], margin)) continue;
                    Vector3 p, q;
                    if (PhysicsShape.Separation(shapes[i], shapes[j], out p, out q) > margin) continue;
                    Pair pair = new Pair();
                    pair.a = a; pair.b = b; pair.trigger = trigger;
                    pairs[Key(a, b)] = pair;
                }
            }
            return pairs;
        }

        static bool Near(Bounds x, Bounds y, float margin)
        {
            Vector3 xl = x.min, xh = x.max, yl = y.min, yh = y.max;
            return xl.x <= yh.x + margin && xh.x + margin >= yl.x
                && xl.y <= yh.y + margin && xh.y + margin >= yl.y
                && xl.z <= yh.z + margin && xh.z + margin >= yl.z;
        }

        // The message goes to the collider's object and, when it differs, to its rigidbody's object.
        static void Deliver(Collider self, string message, object arg)
        {
            if (self == null) return;
            GameObject go = self.gameObject;
            Rigidbody rb = Attached(self);
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (rb != null && rb.gameObject != go && rb.gameObject != null)
                rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        static Vector3 ContactVelocity(Rigidbody rb)
        {
            if (rb == null) return Vector3.zero;
            return rb.m_ContactStep == s_Step ? rb.m_ContactVelocity : rb.velocity;
        }

        // What `self` is told about touching `other`.
        static Collision MakeCollision(Collider self, Collider other)
        {
            Collision col = new Collision();
            col.m_Collider = other;
            if (self == null || other == null) return col;
            col.m_RelativeVelocity = ContactVelocity(Attached(self)) - ContactVelocity(Attached(other));
            PhysicsShape s = self.GetShape(), o = other.GetShape();
            Vector3 p, q;
            float sep = PhysicsShape.Separation(s, o, out p, out q);
            Vector3 n = p - q;
            if (n.sqrMagnitude < 1e-12f) n = s.Center - o.Center;
            n = n.sqrMagnitude > 1e-12f ? n.normalized : Vector3.up;
            ContactPoint cp = new ContactPoint();
            cp.m_Point = ((p - n * s.radius) + (q + n * o.radius)) * 0.5f;
            cp.m_Normal = n;
            cp.m_ThisCollider = self;
            cp.m_OtherCollider = other;
            cp.m_Separation = sep;
            col.m_Contacts = new ContactPoint[] { cp };
            return col;
        }

        // Sweeps the body's solid colliders along move and reports the nearest solid collider in the way.
        internal static bool SweepBody(Rigidbody body, Vector3 move, float dist, List<Collider> world, out RaycastHit hit)
        {
            hit = new RaycastHit();
            bool found = false;
            float best = float.MaxValue;
            foreach (Collider own in world)
            {
                if (own == null || own.isTrigger || Attached(own) != body) continue;
                RaycastHit h;
                Collider self = own;
                bool any = PhysicsWorld.Sweep(self.GetShape(), move, dist, world,
                    c => c != null && !c.isTrigger && Attached(c) != body && Detects(c) && !PhysicsWorld.IsIgnored(self, c),
                    out h);
                if (any && h.distance < best)
                {
                    best = h.distance;
                    hit = h;
                    found = true;
                }
            }
            return found;
        }
    }
}
