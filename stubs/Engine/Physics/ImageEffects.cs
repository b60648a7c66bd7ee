// Stand-in for the standard assets' UnityStandardAssets.ImageEffects camera effects (headless player: components holding the settings the game sets; no image is processed).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>
    /// Unlike the standard assets' Fisheye, which has strengthX and strengthY settings, this one is
    /// an empty component.
    /// </summary>
    public class Fisheye : MonoBehaviour
    {
    }

    public class DepthOfField : MonoBehaviour
    {
        public float focalLength = 10f;
    }

    public class Tonemapping : MonoBehaviour
    {
        public enum TonemapperType
        {
            UserCurve = 2,
            Photographic = 5
        }

        public TonemapperType type = TonemapperType.Photographic;
        public float exposureAdjustment = 1.5f;
        public AnimationCurve remapCurve;
    }

    public class SunShafts : MonoBehaviour
    {
    }

    public class Antialiasing : MonoBehaviour
    {
    }

    public class Blur : MonoBehaviour
    {
        public int iterations = 3;
        public float blurSpread = 0.6f;
    }

    public class NoiseAndGrain : MonoBehaviour
    {
    }

    public class GlobalFog : MonoBehaviour
    {
    }

    public class Bloom : MonoBehaviour
    {
        public float bloomThreshold = 0.5f;
    }
}
