// Stand-in for the third-party Amplify Color components (AmplifyColorEffect, AmplifyColorVolume, AmplifyColor.Quality) (headless player: they hold the colour-grading settings; no image is processed).
using UnityEngine;

namespace AmplifyColor
{
    public enum Quality
    {
        Mobile = 0,
        Standard = 1
    }
}

public class AmplifyColorEffect : MonoBehaviour
{
    public float BlendAmount;
    public Texture LutTexture;
    public Texture LutBlendTexture;
    public Texture MaskTexture;
    public AmplifyColor.Quality QualityLevel = AmplifyColor.Quality.Standard;
    public Transform TriggerVolumeProxy;
}

public class AmplifyColorVolume : MonoBehaviour
{
    public Texture LutTexture;
    public float EnterBlendTime = 1f;
}
