/*
 * Runs a checkpoint tutorial for the local player. Start waits until
 * GameControllerScript.thePlayerController exists, then StartTraining marks entry. Update plays
 * the intro clip and passes checkpoint 1 when that clip is nearly over. Checkpoint 1 passes when
 * lookTarget is centred on screen, 2 when a TargetHit message arrives, 3 on iron sight and 4 on
 * Reload, and at 5 the door opens. part follows checkpointNum and indexes voiceClips, instructions
 * and instructTexture from 0 to 5. Leaving the trigger passes checkpoint 6, which ends the area.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TrainingArea : MonoBehaviour {

    public DoorScript door;
    public Transform lookTarget;
    public GameObject shootTarget;
    public GameObject doorMaster;
    public MeshRenderer lookIndicator;
    public Transform[] arrowPos;
    Camera cam;
    PlayerController player;
    public AudioSource instructAudio;
    /// <summary>
    /// These are ids passed to BootcampAudioController.getAudioClip, indexed by part.
    /// </summary>
    public int[] voiceClips;
    public Collider[] barriers;
    Collider col;
    bool endArea;
    public static bool isReady;
    /// <summary>
    /// Keeps the skip-training message from being sent more than once.
    /// </summary>
    bool messageReady = true;
    bool startTraining;
    bool hasEntered;
    float enterTimer;
    public float enterDelay;
    [System.NonSerialized]
    public GUIStyle guiStyle;
    public GUIStyle2 guiStyle2;
    float exitTimer;
    int checkPointNum;
    public bool startInstruct;
    public string[] instructions;
    public Texture[] instructTexture;
    float clipPlayTime;
    int clipNum;
    bool playAudio;
    int part;

    public virtual void Awake() {
        guiStyle = guiStyle2.GetGUIStyle();
    }

    /// <summary>
    /// Runs as a coroutine so it can yield each frame until the player controller exists.
    /// </summary>
    public virtual IEnumerator Start() {
        col = (Collider)GetComponent(typeof(Collider));
        cam = Camera.main;
        checkPointNum = 0;
        instructAudio = (AudioSource)GetComponent(typeof(AudioSource));
        // All barriers start enabled. Barrier 1 is disabled at checkpoint 5.
        foreach (Collider col in barriers) {
            if (col != null) col.enabled = true;
        }
        while (GameControllerScript.thePlayerController == null) yield return null;
        StartTraining(GameControllerScript.thePlayerController);
        // enterDelay is taken from the length of audio clip 0.
        enterDelay = BootcampAudioController.getAudioClip(0).length;
        guiStyle.wordWrap = true;
        lookIndicator.transform.parent.position = arrowPos[0].position;
    }

    public virtual void Update() {
        // Camera.main is retried each frame, and nothing else runs until it is found.
        if (!cam) cam = Camera.main;
        else if (!endArea) {
            if (hasEntered && !startTraining) {
                // Plays the part 0 clip once and records its start time in clipPlayTime.
                if (playAudio) {
                    if (voiceClips[part] != null) instructAudio.clip = BootcampAudioController.getAudioClip(voiceClips[part]);
                    if (!instructAudio.isPlaying) {
                        instructAudio.Play();
                        playAudio = false;
                        clipPlayTime = Time.time;
                    }
                }
                // A positive clipPlayTime means the clip has started. Checkpoint 1 passes 0.05
                // seconds before the clip ends, so an 8-second clip started at 3 passes it at
                // 10.95.
                if (!(clipPlayTime <= 0) && !(Time.time - clipPlayTime < instructAudio.clip.length - 0.05f)) {
                    PassCheckPoint(1);
                    startTraining = true;
                }
            }
            if (startTraining) {
                if (checkPointNum == 1) {
                    Vector3 view = cam.WorldToViewportPoint(lookTarget.position);
                    lookIndicator.enabled = true;
                    // lookTarget must be within 0.03 of the viewport centre on both axes. For
                    // example, a view of (0.50, 0.51) passes.
                    if (0.47f < view.x && view.x < 0.53f && 0.47f < view.y && view.y < 0.53f) PassCheckPoint(2);
                }
                if (checkPointNum == 3 && player.isIronSight()) PassCheckPoint(4);
                if (checkPointNum == 4 && InputMapper.GetKeyDown("Reload")) PassCheckPoint(5);
                if (checkPointNum == 5) {
                    // This runs every frame while at checkpoint 5.
                    barriers[1].enabled = false;
                    door.OpenDoor();
                    // The maximum step Time.time/2 is measured from arrowPos[0] each frame. Once
                    // it exceeds the distance, the indicator sits at arrowPos[1]. With a distance
                    // of 4, that happens from Time.time 8.
                    lookIndicator.transform.parent.position = Vector3.MoveTowards(arrowPos[0].position, arrowPos[1].position, Time.time / 2);
                }
            }
        }
    }

    public virtual void PassCheckPoint(int num) {
        // Checkpoint 6 ends the area. endArea stops Update's checks and the GUI, and disabling the
        // collider stops further triggers.
        if (num == 6) {
            endArea = true;
            lookIndicator.enabled = false;
            col.enabled = false;
        }
        else {
            // part equals the checkpoint, so checkpoint N shows instructions[N] and plays
            // voiceClips[N].
            checkPointNum = num;
            part = num;
            playAudio = true;
            PlayAudio();
        }
    }

    public virtual void PlayAudio() {
        if (playAudio) {
            if (voiceClips[part] != null) instructAudio.clip = BootcampAudioController.getAudioClip(voiceClips[part]);
            else return;
            if (!instructAudio.isPlaying) instructAudio.Play();
            playAudio = false;
        }
    }

    public virtual void TargetHit() {
        // Reached by TargetHit sent upward from a TargetScript. It only advances while at
        // checkpoint 2.
        if (checkPointNum == 2) PassCheckPoint(3);
    }

    public virtual void StartTraining(PlayerController isPlayer) {
        if (isPlayer != null) {
            enterTimer = Time.time + (enterDelay - 1);
            hasEntered = true;
            playAudio = true;
            player = isPlayer;
            if (messageReady) {
                // Sent once, on the first StartTraining with a player.
                BaseCampController.theInstance.SendMessage("showSkipBasicTraining", SendMessageOptions.DontRequireReceiver);
                messageReady = false;
            }
        }
    }

    public virtual void OnTriggerExit(Collider other) {
        // The player is the leaving collider's parent; a collider at the hierarchy root yields none.
        PlayerController player = (other.transform.parent == null) ? null : (PlayerController)other.transform.parent.GetComponent(typeof(PlayerController));
        // Only the local player leaving ends the area.
        if(player && player.networkPlayerScript.isMine()) {
            startTraining = false;
            hasEntered = false;
            PassCheckPoint(6);
        }
    }

    public virtual void OnGUI() {
        GUI.skin = GameControllerScript.rcskin;
        LobbyController.updateGUISize(1440);
        GUI.depth = 0;
        if (hasEntered && !endArea) {
            guiStyle.normal.background = GUI.skin.box.normal.background;
            GUI.backgroundColor = new Color(0, 0, 0, 0.65f);
            // A 700x200 box, centred horizontally at the bottom of the screen. Its background is
            // copied from the skin's box.
            GUI.Box(new Rect(Screen.width / 2 - 350, Screen.height - 200, 700, 200), new GUIContent(Language.getText("Instructions",instructions[part]), instructTexture[part]), guiStyle);
        }
    }

    public virtual void Main() {
    }
}
