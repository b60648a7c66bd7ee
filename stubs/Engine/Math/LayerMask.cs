// Stand-in for UnityEngine's LayerMask (headless player).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        int m_Mask;

        // The built-in layers plus the project layers the game asks for by name. "Self" is 9, the
        // layer the game puts the local player on; "GUI" is 19, the layer it checks preview models for.
        static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
        {
            { "Default", 0 },
            { "TransparentFX", 1 },
            { "Ignore Raycast", 2 },
            { "Water", 4 },
            { "UI", 5 },
            { "Self", 9 },
            { "GUI", 19 },
        };

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static int NameToLayer(string layerName)
        {
            int layer;
            if (layerName != null && s_Layers.TryGetValue(layerName, out layer)) return layer;
            return -1;
        }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }
    }
}
