// Stand-in for the third-party SSAO Pro ambient-occlusion component (headless player: it holds its settings; no image is processed).
using UnityEngine;

public class SSAOPro : MonoBehaviour
{
    public enum SampleCount
    {
        Low = 1,
        Medium = 2
    }

    public SampleCount Samples = SampleCount.Medium;
    public float CutoffDistance = 150f;
}
