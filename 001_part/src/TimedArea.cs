/*
 * Runs a timed area for the local player. On entry, timers start, and after exitTime seconds the
 * barrier becomes a trigger and animObject plays. Instruction text advances one part every
 * instructCycle seconds, and voiceClips play one after another. Leaving the area, on foot or as
 * the local driver of a vehicle, stops the audio and resets the arrows and clip index.
 * guidingArrows entries 0, 1 and 2 are switched on and off as these stages advance. OnGUI draws
 * the current instruction and texture until the last part is reached.
 */
using UnityEngine;

[System.Serializable]
public class TimedArea : MonoBehaviour {

    public Animation animObject;
    public AudioSource instructAudio;
    public AudioClip[] voiceClips;
    /// <summary>
    /// Time when the current clip ends; the next clip is not started before then.
    /// </summary>
    float clipPlayTime;
    int clipNum;
    bool playAudio;
    public Collider barrier;
    public Renderer[] guidingArrows;
    public float exitTime = 5;
    /// <summary>
    /// Audio cannot restart until 5 seconds after the last exit.
    /// </summary>
    float audioStopTime;
    float enterTime;
    bool hasEntered;
    bool gateOpen;
    public float instructCycle = 10;
    /// <summary>
    /// Time at which the instruction text moves to the next part.
    /// </summary>
    [System.NonSerialized]
    public float nextInstructCycle;
    int part;
    bool instructComplete;
    public bool matchAudio;
    public string[] instructions;
    public Texture[] instructTexture;
    [System.NonSerialized]
    public GUIStyle guiStyle;
    public GUIStyle2 guiStyle2;

    public virtual void Awake() {
        guiStyle = guiStyle2.GetGUIStyle();
    }

    public virtual void Start() {
        instructAudio = (AudioSource)GetComponent(typeof(AudioSource));
        // The barrier stays solid until the gate opens in Update.
        if (barrier) barrier.isTrigger = false;
        // ClampForever keeps the animation on its last frame after it plays.
        if (animObject) animObject.clip.wrapMode = WrapMode.ClampForever;
        if (matchAudio) {
            // With matchAudio, the cycle length becomes the clip's length. This indexes
            // voiceClips, so the array needs at least one entry.
            if (voiceClips[clipNum]) instructCycle = voiceClips[clipNum].length;
            else instructCycle = instructCycle;
        }
    }

    public virtual void Update() {
        // The gate opens once, exitTime seconds after entry. For example, with enterTime 12 and
        // exitTime 5 it opens on the first frame after 17. gateOpen is never reset here.
        if (hasEntered && !gateOpen && !((Time.time - enterTime) <= exitTime)) {
            if (barrier) barrier.isTrigger = true;
            if (animObject) animObject.Play();
            gateOpen = true;
            if (guidingArrows.Length > 0) {
                if (guidingArrows[1]) guidingArrows[1].enabled = false;
                if (guidingArrows[2]) guidingArrows[2].enabled = true;
            }
        }
        // Each cycle advances part until the last instruction. With three instructions, part goes
        // 0 to 1 to 2, and the next cycle sets instructComplete, which hides the GUI box. With
        // matchAudio, the cycle length follows voiceClips[clipNum], the audio index, not part.
        if (hasEntered && !instructComplete && !(Time.time <= nextInstructCycle)) {
            if (part + 1 < instructions.Length) {
                if (matchAudio) {
                    if (voiceClips[clipNum]) instructCycle = voiceClips[clipNum].length;
                    else instructCycle = instructCycle;
                }
                nextInstructCycle = Time.time + instructCycle;
                part += 1;
            }
            else instructComplete = true;
        }
        // Audio runs only while the player is inside, there are clips, and the 5-second lockout
        // after an exit has passed.
        if (voiceClips.Length > 0 && !(Time.time <= audioStopTime) && hasEntered) {
            // Each clip starts only after the previous one's length has elapsed, and null entries
            // are skipped. After the last clip, playAudio is false and clipNum is 0, so the
            // sequence plays once per entry.
            if (playAudio && !(Time.time <= clipPlayTime)) {
                if (voiceClips[clipNum] != null) {
                    instructAudio.clip = voiceClips[clipNum];
                    if (!instructAudio.isPlaying) instructAudio.Play();
                    clipPlayTime = Time.time + voiceClips[clipNum].length;
                    clipNum += 1;
                }
                else clipNum += 1;
                if (clipNum >= voiceClips.Length) {
                    playAudio = false;
                    clipNum = 0;
                }
            }
        }
    }

    public virtual void OnTriggerEnter(Collider other) {
        PlayerController player = (PlayerController)other.transform.root.GetComponent(typeof(PlayerController));
        if (player && player.networkPlayerScript.isMine()) {
            // Re-entering restarts the gate timer and the instruction cycle.
            enterTime = Time.time;
            hasEntered = true;
            if (!playAudio) playAudio = true;
            nextInstructCycle = Time.time + instructCycle;
            if (guidingArrows.Length > 0) {
                if (guidingArrows[0]) guidingArrows[0].enabled = false;
                if (guidingArrows[1]) guidingArrows[1].enabled = true;
            }
        }
    }

    public virtual void OnTriggerExit(Collider other) {
        PlayerController player = (PlayerController)other.transform.root.GetComponent(typeof(PlayerController));
        if (player && player.networkPlayerScript.isMine()) {
            if (guidingArrows.Length > 0) {
                if (guidingArrows[0]) guidingArrows[0].enabled = false;
                if (guidingArrows[1]) guidingArrows[1].enabled = false;
                if (guidingArrows[2]) guidingArrows[2].enabled = false;
            }
            hasEntered = false;
            playAudio = false;
            instructAudio.Stop();
            // Starts the 5-second lockout that Update checks.
            audioStopTime = Time.time + 5;
            clipNum = 0;
            part = 0;
        }
        // A vehicle leaving resets the audio and arrows only when its driver is the local player.
        // Unlike the on-foot exit, part keeps its value.
        OperableController opt = (OperableController)other.transform.root.GetComponent(typeof(OperableController));
        if (opt) {
            PlayerController driver = opt.getDriver();
            if (driver && driver.networkPlayerScript.isMine()) {
                if (guidingArrows.Length > 0) {
                    if (guidingArrows[0]) guidingArrows[0].enabled = false;
                    if (guidingArrows[1]) guidingArrows[1].enabled = false;
                    if (guidingArrows[2]) guidingArrows[2].enabled = false;
                }
                hasEntered = false;
                playAudio = false;
                instructAudio.Stop();
                audioStopTime = Time.time + 5;
                clipNum = 0;
            }
        }
    }

    public virtual void OnGUI() {
        // Alpha is forced to 1 so the box is fully opaque regardless of earlier GUI colour
        // changes.
        GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,1);
        if (hasEntered && !instructComplete) {
            // A 750x150 box, centred horizontally and 175 pixels above the bottom edge. The text
            // comes from Language, and instructTexture needs an entry for every index of
            // instructions.
            GUI.Box(new Rect(Screen.width / 2 - 375, Screen.height - 175, 750, 150), new GUIContent(Language.getText("Instructions",instructions[part]), instructTexture[part]), guiStyle);
        }
    }

    public virtual void Main() {

    }
}
