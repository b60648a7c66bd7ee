// Stand-in for UnityEngine's legacy Animation, AnimationState, AnimationClip and their enums (headless player: states advance in game time, nothing is posed).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2,
        ClampForever = 8
    }

    public enum QueueMode
    {
        CompleteOthers = 0,
        PlayNow = 2
    }

    public enum AnimationBlendMode
    {
        Blend = 0,
        Additive = 1
    }

    public enum AnimationCullingType
    {
        AlwaysAnimate = 0,
        BasedOnRenderers = 1
    }

    public class AnimationClip : Object
    {
        // Length in seconds (placeholder clips last one second unless given a length).
        public float length { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
    }

    // One clip's playback in an Animation: time advances by speed while enabled; a Once (or Default)
    // state stops and rewinds at its end, ClampForever holds at the end, Loop wraps.
    public class AnimationState : TrackedReference
    {
        internal Animation m_Owner;
        internal AnimationClip m_Clip;
        internal string m_Name;
        internal bool m_Enabled;
        internal float m_Time;
        internal float m_Weight;
        internal float m_Speed = 1f;
        internal int m_Layer;
        internal WrapMode m_WrapMode;
        internal AnimationBlendMode m_BlendMode;
        internal List<Transform> m_Mixing = new List<Transform>();

        void Sync()
        {
            if (m_Owner != null) m_Owner.Sync();
        }

        public string name { get { return m_Name; } set { m_Name = value; } }
        public AnimationClip clip { get { return m_Clip; } }
        public float length { get { return m_Clip != null ? m_Clip.length : 0f; } }

        public bool enabled
        {
            get { Sync(); return m_Enabled; }
            set { Sync(); m_Enabled = value; }
        }

        public float weight
        {
            get { Sync(); return m_Weight; }
            set { Sync(); m_Weight = value; }
        }

        public float speed
        {
            get { return m_Speed; }
            set { Sync(); m_Speed = value; }
        }

        public float normalizedSpeed
        {
            get { return length > 0f ? m_Speed / length : 0f; }
            set { Sync(); m_Speed = value * length; }
        }

        public float time
        {
            get { Sync(); return m_Time; }
            set { Sync(); m_Time = value; }
        }

        public float normalizedTime
        {
            get { Sync(); return length > 0f ? m_Time / length : 0f; }
            set { Sync(); m_Time = value * length; }
        }

        public int layer { get { return m_Layer; } set { m_Layer = value; } }
        public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
        public AnimationBlendMode blendMode { get { return m_BlendMode; } set { m_BlendMode = value; } }

        public void AddMixingTransform(Transform mix, bool recursive = true)
        {
            // The recursive argument is ignored and the transform is only recorded, whereas in
            // Unity a mixing transform limits the state to animating that transform, and its
            // children too when recursive is true.
            if (mix != null && !m_Mixing.Contains(mix)) m_Mixing.Add(mix);
        }

        internal WrapMode EffectiveWrap
        {
            get
            {
                if (m_WrapMode != WrapMode.Default) return m_WrapMode;
                if (m_Owner != null && m_Owner.wrapMode != WrapMode.Default) return m_Owner.wrapMode;
                if (m_Clip != null && m_Clip.wrapMode != WrapMode.Default) return m_Clip.wrapMode;
                return WrapMode.Once;
            }
        }

        internal void Advance(float dt)
        {
            if (!m_Enabled || dt <= 0f) return;
            m_Time += dt * m_Speed;
            float len = length;
            switch (EffectiveWrap)
            {
                case WrapMode.Loop:
                    if (len > 0f) { m_Time %= len; if (m_Time < 0f) m_Time += len; }
                    break;
                case WrapMode.ClampForever:
                    if (m_Time > len) m_Time = len;
                    if (m_Time < 0f) m_Time = 0f;
                    break;
                default:
                    if ((m_Speed >= 0f && m_Time >= len) || (m_Speed < 0f && m_Time <= 0f))
                    {
                        m_Enabled = false;
                        m_Time = 0f;
                    }
                    break;
            }
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> m_States = new List<AnimationState>();
        List<AnimationState> m_Queued = new List<AnimationState>();
        AnimationClip m_Clip;
        float m_LastSync = float.NaN;

        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public AnimationCullingType cullingType { get; set; }

        // The default clip; it has a state under its own name.
        public AnimationClip clip
        {
            get { return m_Clip; }
            set
            {
                m_Clip = value;
                if (value != null && Find(value.name) == null) AddClip(value, value.name);
            }
        }

        public AnimationState this[string name]
        {
            get { return Find(name); }
        }

        AnimationState Find(string name)
        {
            foreach (AnimationState s in m_States)
                if (s.m_Name == name) return s;
            return null;
        }

        // Brings every state up to the current game time, then starts queued states whose layer is free.
        internal void Sync()
        {
            float now = Time.time;
            if (float.IsNaN(m_LastSync)) m_LastSync = now;
            float dt = now - m_LastSync;
            m_LastSync = now;
            if (dt > 0f)
                foreach (AnimationState s in m_States) s.Advance(dt);
            for (int i = 0; i < m_Queued.Count; i++)
            {
                AnimationState q = m_Queued[i];
                if (!LayerBusy(q.m_Layer, q))
                {
                    m_Queued.RemoveAt(i--);
                    Start(q);
                }
            }
        }

        bool LayerBusy(int layer, AnimationState except)
        {
            foreach (AnimationState s in m_States)
                if (s != except && s.m_Layer == layer && s.m_Enabled) return true;
            return false;
        }

        void StopLayer(int layer, AnimationState except)
        {
            foreach (AnimationState s in m_States)
            {
                if (s == except || s.m_Layer != layer) continue;
                s.m_Enabled = false;
                s.m_Time = 0f;
                s.m_Weight = 0f;
            }
        }

        void Start(AnimationState s)
        {
            StopLayer(s.m_Layer, s);
            s.m_Enabled = true;
            s.m_Weight = 1f;
        }

        public bool Play()
        {
            return m_Clip != null && Play(m_Clip.name);
        }

        public bool Play(string animation)
        {
            Sync();
            AnimationState s = Find(animation);
            if (s == null) return false;
            Start(s);
            return true;
        }

        public void CrossFade(string animation, float fadeLength = 0.3f)
        {
            // fadeLength is ignored here: the state jumps to full weight and the others in its
            // layer stop at once, whereas Unity fades them over fadeLength seconds.
            Play(animation);
        }

        public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f)
        {
            Sync();
            AnimationState s = Find(animation);
            if (s == null) return;
            if (targetWeight > 0f) s.m_Enabled = true;
            // The weight is set at once, whereas Unity moves it towards targetWeight over
            // fadeLength seconds.
            s.m_Weight = targetWeight;
        }

        // PlayNow starts the state at once; CompleteOthers starts it when the others in its layer have stopped.
        public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers)
        {
            Sync();
            AnimationState s = Find(animation);
            if (s == null) return null;
            // Unlike Unity, which queues a new duplicate state of the clip, this stub starts or
            // queues the named state itself and returns it, and fadeLength is ignored.
            if (queue == QueueMode.PlayNow || !LayerBusy(s.m_Layer, s)) Start(s);
            else if (!m_Queued.Contains(s)) m_Queued.Add(s);
            return s;
        }

        public void Stop()
        {
            Sync();
            m_Queued.Clear();
            foreach (AnimationState s in m_States)
            {
                s.m_Enabled = false;
                s.m_Time = 0f;
                s.m_Weight = 0f;
            }
        }

        public bool IsPlaying(string name)
        {
            Sync();
            AnimationState s = Find(name);
            return s != null && s.m_Enabled;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null || newName == null) return;
            Sync();
            AnimationState s = Find(newName);
            if (s == null)
            {
                s = new AnimationState();
                s.m_Owner = this;
                s.m_Name = newName;
                m_States.Add(s);
            }
            s.m_Clip = clip;
        }

        // The state is taken out of the animation and stops.
        public void RemoveClip(string clipName)
        {
            AnimationState s = Find(clipName);
            if (s == null) return;
            m_States.Remove(s);
            m_Queued.Remove(s);
            s.m_Enabled = false;
            s.m_Owner = null;
        }

        public IEnumerator GetEnumerator()
        {
            Sync();
            return new List<AnimationState>(m_States).GetEnumerator();
        }
    }
}
