// Stand-in for UnityEngine's QualitySettings, QualityLevel, RenderSettings, DynamicGI, LODGroup, Terrain, CullingGroup and Rendering.ReflectionProbeUsage (headless player: settings and state only).
using System;

namespace UnityEngine.Rendering
{
    public enum ReflectionProbeUsage
    {
        Off = 0,
        BlendProbes = 1
    }
}

namespace UnityEngine
{
    // The six standard quality levels, by index.
    public enum QualityLevel
    {
        Fastest = 0,
        Fast = 1,
        Simple = 2,
        Good = 3,
        Beautiful = 4,
        Fantastic = 5
    }

    public sealed class QualitySettings
    {
        const int LevelCount = 6;
        static int s_Level = (int)QualityLevel.Fantastic;

        public static int GetQualityLevel() { return s_Level; }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            // Only the index changes, clamped to 0 through 5, and applyExpensiveChanges is
            // ignored. shadowDistance, shadowCascades and antiAliasing keep their values. Unity
            // instead loads the chosen level's own settings for these.
            s_Level = Math.Max(0, Math.Min(LevelCount - 1, index));
        }

        public static QualityLevel currentLevel
        {
            get { return (QualityLevel)s_Level; }
            set { SetQualityLevel((int)value); }
        }

        public static void IncreaseLevel(bool applyExpensiveChanges = false) { SetQualityLevel(s_Level + 1); }
        public static void DecreaseLevel(bool applyExpensiveChanges = false) { SetQualityLevel(s_Level - 1); }

        public static float shadowDistance { get; set; } = 150f;
        public static int shadowCascades { get; set; } = 4;
        public static int antiAliasing { get; set; }
    }

    public sealed class RenderSettings
    {
        public static bool fog { get; set; }
    }

    public sealed class DynamicGI
    {
        public static float updateThreshold { get; set; } = 1f;
    }

    public class LODGroup : Component
    {
        bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int lodCount { get; set; } = 1;

        // The level shown from now on (-1 goes back to choosing by distance).
        internal int forcedLevel = -1;

        public void ForceLOD(int index) { forcedLevel = index; }
    }

    public class Terrain : Behaviour
    {
        public float heightmapPixelError = 5f;
        public float detailObjectDistance = 80f;
        public float treeDistance = 5000f;
        public bool castShadows = true;

        // The first enabled terrain on an active object.
        public static Terrain activeTerrain
        {
            get
            {
                foreach (Object o in FindObjectsOfType(typeof(Terrain)))
                {
                    Terrain t = o as Terrain;
                    if (t != null && t.enabled) return t;
                }
                return null;
            }
        }
    }

    public struct CullingGroupEvent
    {
        internal int m_Index;
        internal bool m_IsVisible;
        internal bool m_WasVisible;
        internal int m_CurrentDistance;
        internal int m_PreviousDistance;

        public bool isVisible { get { return m_IsVisible; } }
        public bool wasVisible { get { return m_WasVisible; } }
        public int currentDistance { get { return m_CurrentDistance; } }
        public int previousDistance { get { return m_PreviousDistance; } }
    }

    // Holds its spheres, distance bands and camera; no visibility events are raised headless.
    public class CullingGroup : IDisposable
    {
        public delegate void StateChanged(CullingGroupEvent sphere);

        BoundingSphere[] m_Spheres;
        float[] m_Distances;
        int m_Count;

        public bool enabled { get; set; } = true;
        public Camera targetCamera { get; set; }
        public StateChanged onStateChanged { get; set; }

        public void SetBoundingSpheres(BoundingSphere[] array) { m_Spheres = array; }
        public void SetBoundingSphereCount(int count) { m_Count = count; }
        public void SetBoundingDistances(float[] distances) { m_Distances = distances; }

        /// <summary>
        /// Dispose only drops the references, and the group keeps working afterwards: the setters
        /// still store values and nothing throws.
        /// </summary>
        public void Dispose()
        {
            m_Spheres = null;
            m_Distances = null;
            onStateChanged = null;
            targetCamera = null;
        }
    }
}
