// Stand-in for UnityEngine's Animator, AnimatorStateInfo, RuntimeAnimatorController and AnimatorOverrideController (headless player: parameters and layer weights only; no state machine runs).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        Dictionary<string, AnimationClip> m_Overrides = new Dictionary<string, AnimationClip>();

        public AnimationClip this[string name]
        {
            get { AnimationClip c; return name != null && m_Overrides.TryGetValue(name, out c) ? c : null; }
            set { if (name != null) m_Overrides[name] = value; }
        }
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;

        // True when the state's layer-qualified name is the one given.
        public bool IsName(string name)
        {
            return m_Name != null && m_Name == name;
        }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
        HashSet<string> m_Triggers = new HashSet<string>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        // A stable hash of the name (FNV-1a over its characters).
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                if (name != null)
                    foreach (char ch in name) { h ^= ch; h *= 16777619; }
                return (int)h;
            }
        }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }

        public float GetFloat(string name)
        {
            float v;
            return m_Floats.TryGetValue(name, out v) ? v : 0f;
        }

        public void SetTrigger(string name) { m_Triggers.Add(name); }

        // Layer 0 weighs 1 unless set; other layers 0.
        public void SetLayerWeight(int layerIndex, float weight) { m_LayerWeights[layerIndex] = weight; }

        public float GetLayerWeight(int layerIndex)
        {
            float w;
            return m_LayerWeights.TryGetValue(layerIndex, out w) ? w : (layerIndex == 0 ? 1f : 0f);
        }

        // Without a running state machine no layer is in a named state.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }
    }
}
