/// <summary>
/// Shows a timed sequence of localized instruction texts with icons, and plays a voice clip, after
/// the local player enters this trigger. OnTriggerEnter arms the timer, Update steps textNum
/// forward each displayTime seconds until the last entry, and OnGUI draws the current entry in a
/// box at the bottom of the screen. The group, text and instructTexture arrays are indexed together
/// by textNum.
/// </summary>
[System.Serializable]
public class DisplayMessage : UnityEngine.MonoBehaviour
{
    public string[] group = null;
    public string[] text = null;
    public UnityEngine.Texture[] instructTexture = null;
    /// <summary>
    /// textNum is not reset on entry, so a second entry resumes from the current index.
    /// </summary>
    public int textNum = default(int);
    public int audioNum = default(int);
    public bool displayMessage = default(bool);
    public int displayTime = default(int);
    /// <summary>
    /// Whole seconds of Time.time, truncated: entering at 10.7 with displayTime 4 gives (int)14.7 =
    /// 14.
    /// </summary>
    private int startTime = default(int);
    public UnityEngine.AudioSource instructAudio = null;
    [System.NonSerialized]
    public UnityEngine.GUIStyle guiStyle = null;
    public GUIStyle2 guiStyle2 = null;
    public DisplayMessage()
    {
    }
    public virtual void Awake()
    {
        // Awake builds the runtime style that OnGUI uses from the serializable guiStyle2.
        guiStyle = guiStyle2.GetGUIStyle();
    }
    public virtual void Start()
    {
        if (!(((bool)instructAudio)))
            instructAudio = ((UnityEngine.AudioSource)this.GetComponent(typeof(UnityEngine.AudioSource)));
    }
    public virtual void Update()
    {
        if (!displayMessage)
            return;
        if ((UnityEngine.Time.time) <= (startTime))
        {
            return;
        }
        // Example with three texts and displayTime 4 from time 14: at 14 or later textNum becomes
        // 1 and startTime 18; after 18 it becomes 2; after the next deadline, 2 + 1 is not below
        // 3, so the display turns off.
        if ((textNum + 1) < text.Length)
        {
            startTime = (int)((UnityEngine.Time.time) + (displayTime));
            textNum++;
            return;
        }
        displayMessage = false;
    }
    public virtual void OnTriggerEnter(UnityEngine.Collider other)
    {
        // The parent is searched here, not the root, so the collider must be a direct child of the
        // player; a collider at the hierarchy root yields none.
        var playerController = (other.transform.parent == null) ? null : ((PlayerController)other.transform.parent.GetComponent(typeof(PlayerController)));
        if (((bool)playerController) && (playerController.networkPlayerScript.isMine()))
        {
            startTime = (int)((UnityEngine.Time.time) + (displayTime));
            displayMessage = true;
        }
        // The clip is set for any entering collider, not only the local player, and it restarts
        // only when nothing is playing.
        if (((bool)instructAudio))
        {
            instructAudio.clip = BootcampAudioController.getAudioClip(audioNum);
            if (!instructAudio.isPlaying)
            {
                instructAudio.Play();
            }
        }
    }
    public virtual void OnGUI()
    {
        UnityEngine.GUI.skin = GameControllerScript.rcskin;
        LobbyController.updateGUISize(1440);
        // The box background is copied from the current skin on every pass before drawing.
        guiStyle.normal.background = UnityEngine.GUI.skin.box.normal.background;
        UnityEngine.GUI.backgroundColor = new UnityEngine.Color(0, 0, 0, (float)0.65f);
        // The box is 750x150, centred horizontally and flush with the bottom edge: at 1920 wide it
        // starts at x 585.
        if ((displayMessage) && (textNum > -1))
            UnityEngine.GUI.Box(new UnityEngine.Rect((UnityEngine.Screen.width) / 2 - 375, UnityEngine.Screen.height - 150, 750, 150), new UnityEngine.GUIContent(Language.getText((group)[textNum],(text)[textNum]), (instructTexture)[textNum]), guiStyle);
    }
    public virtual void Main()
    {
    }
}
