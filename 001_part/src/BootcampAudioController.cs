/// <summary>
/// Publishes the inspector-assigned clips through a static array on Awake, so getAudioClip can look
/// up a clip by index from anywhere and logs the index on each lookup.
/// </summary>
[System.Serializable]
public class BootcampAudioController : UnityEngine.MonoBehaviour
{
    public UnityEngine.AudioClip[] bootcampAudio = null;
    [System.NonSerialized]
    public static UnityEngine.AudioClip[] audioIndex = null;
    public BootcampAudioController()
    {
    }
    public virtual void Awake()
    {
        audioIndex = bootcampAudio;
    }
    public static UnityEngine.AudioClip getAudioClip(int index)
    {
        LogMgr.Log(Boo.Lang.Runtime.RuntimeServices.op_Addition(index, string.Empty));
        return audioIndex[index];
    }
    public virtual void Main()
    {
    }
}
