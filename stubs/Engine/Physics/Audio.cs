// Stand-in for UnityEngine's AudioSource, AudioClip, AudioListener, AudioReverbFilter and audio enums (headless player: playback state in game time, no sound).
using System;

namespace UnityEngine
{
    public enum AudioDataLoadState
    {
        Unloaded = 0,
        Loaded = 2
    }

    public enum AudioRolloffMode
    {
        Logarithmic = 0
    }

    public class AudioClip : Object
    {
        bool m_Loaded = true;

        // Length in seconds (placeholder clips last one second unless given a length).
        public float length { get; set; } = 1f;
        public bool preloadAudioData { get; set; } = true;

        public AudioDataLoadState loadState
        {
            get { return m_Loaded ? AudioDataLoadState.Loaded : AudioDataLoadState.Unloaded; }
        }

        public bool LoadAudioData()
        {
            m_Loaded = true;
            return true;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public class AudioReverbFilter : Behaviour
    {
    }

    // isPlaying is true from Play until Stop or until the clip's length has passed in game time
    // (scaled by pitch); a looping source plays until stopped.
    public class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        bool m_Playing;
        float m_Offset;
        float m_Started;

        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public float spatialBlend { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public bool playOnAwake { get; set; } = true;
        public AudioRolloffMode rolloffMode { get; set; }

        public AudioClip clip
        {
            get { return m_Clip; }
            set
            {
                if (!ReferenceEquals(value, m_Clip)) Stop();
                m_Clip = value;
            }
        }

        float Position()
        {
            return m_Offset + (Time.time - m_Started) * Math.Abs(pitch);
        }

        void Sync()
        {
            if (!m_Playing) return;
            if (m_Clip == null) { m_Playing = false; m_Offset = 0f; return; }
            if (!loop && Position() >= m_Clip.length)
            {
                m_Playing = false;
                m_Offset = 0f;
            }
        }

        public bool isPlaying
        {
            get { Sync(); return m_Playing; }
        }

        public float time
        {
            get
            {
                Sync();
                if (!m_Playing) return m_Offset;
                float pos = Position();
                if (m_Clip != null && m_Clip.length > 0f && loop) pos %= m_Clip.length;
                return pos;
            }
            set
            {
                m_Offset = value;
                m_Started = Time.time;
            }
        }

        public void Play()
        {
            Sync();
            if (m_Playing) m_Offset = 0f;
            m_Playing = m_Clip != null;
            m_Started = Time.time;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Offset = 0f;
        }

        // One-shots overlay the source's own playback and leave its state alone.
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
        }

        // A temporary object with a source playing the clip, removed when the clip ends.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            if (clip == null) return;
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = (AudioSource)go.AddComponent(typeof(AudioSource));
            source.clip = clip;
            source.volume = volume;
            source.spatialBlend = 1f;
            source.Play();
            Destroy(go, clip.length);
        }
    }
}
