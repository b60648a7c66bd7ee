/*
 * Runs one boot camp training range. EnteredRange shows and arms the targets, starts the smoke and
 * the first guiding arrow, and turns on the voice queue, which Update then plays clip by clip.
 * curPoints is public and never increased in this class; once it reaches pointsToWin, Update opens
 * the exit, disarms and heals the targets, swaps the arrows and starts the completion audio once.
 * ExitRange silences the instructions, and after displayTime seconds Update hides the targets,
 * arrows and smoke. OnGUI draws prompts and a progress bar from the same flags, and the GameObject
 * names "_GrenadeRange" and "_ObstacleCourse" switch on extra steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class ShootingRange : MonoBehaviour {

    /// <summary>
    /// Reset to 0 in Start and again on completion, and compared with pointsToWin every frame.
    /// </summary>
    [System.NonSerialized]
    public int curPoints = 0;
    /// <summary>
    /// Index into InventoryController.itemList of the item that Start downloads for players who
    /// have not finished boot camp.
    /// </summary>
    public int wepID = 11;

    /// <summary>
    /// Cleared here only on completion; OnGUI uses it to choose between the "walk to a booth"
    /// prompt and the progress bar.
    /// </summary>
    public bool canScore;

    public bool infantry;
    public bool vehicle;

    public OperableController isVehicle;
    public PlayerController isInfantry;

    /// <summary>
    /// Completion happens on the first frame where curPoints &gt;= pointsToWin; it is also the
    /// denominator of the progress bar's fill.
    /// </summary>
    public int pointsToWin;

    public DoorScript entrance;
    public DoorScript exit;

    public AudioSource instructAudio;
    /// <summary>
    /// Ids passed to BootcampAudioController.getAudioClip, played in order starting from index
    /// clipNum.
    /// </summary>
    public int[] voiceClips;

    /// <summary>
    /// Time.time at which the current voice clip ends, so the next clip may start.
    /// </summary>
    float clipPlayTime = 0;
    float clipPlayTimeB = 0;

    /// <summary>
    /// ExitRange sets this 5 seconds ahead, and voice playback waits until then even after
    /// re-entry.
    /// </summary>
    float audioStopTime = 0;

    /// <summary>
    /// Index of the next voice clip; it goes back to 0 after the last clip so a later entry replays
    /// the whole list.
    /// </summary>
    int clipNum = 0;
    bool playAudio = false;
    /// <summary>
    /// Keeps the completion coroutine from being started again on later frames.
    /// </summary>
    bool audioComplete = false;

    public AudioClip completionSFX;
    public int completionAudio;

    public GameObject targets;
    [System.NonSerialized]
    public MeshRenderer[] targetMeshes;
    [System.NonSerialized]
    public Collider[] targetCols;

    /// <summary>
    /// Index 0 is shown while the range is in progress and index 1 after it is completed, so at
    /// least two entries are needed.
    /// </summary>
    public Renderer[] guidingArrows;

    public ParticleSystem particleSmoke;

    /// <summary>
    /// Seconds after ExitRange before Update hides the targets, arrows and smoke.
    /// </summary>
    public float displayTime = 30;
    float exitTime = 0;
    bool leftArea = false;
    bool areaComplete = false;
    bool hasEntered = false;

    public float instructCycle = 10;
    [System.NonSerialized]
    public float nextInstructCycle = 0;

    /// <summary>
    /// Current instruction page; OnGUI indexes both instructMessage and instructImage with it.
    /// </summary>
    int part = 0;

    /// <summary>
    /// True only during ShowReminder's 12 second window.
    /// </summary>
    bool displayReminder = false;

    public string[] instructMessage;

    public Texture[] instructImage;

    bool roomOpen = true;

    [System.NonSerialized]
    public GUIStyle guiStyle;
    [System.NonSerialized]
    public GUIStyle scoreGUIStyle;
    public GUIStyle2 guiStyle2;
    public GUIStyle2 scoreGUIStyle2;

	public void Awake()
	{
		// Awake runs before Start, so these styles exist by the time Start sets wordWrap on them.
		guiStyle = guiStyle2.GetGUIStyle();
		scoreGUIStyle = scoreGUIStyle2.GetGUIStyle();
	}

	// Use this for initialization
	public void Start () {
		// Replaces any inspector-assigned source with the AudioSource on this GameObject.
		instructAudio = (AudioSource)GetComponent(typeof(AudioSource));
        if (particleSmoke)
            particleSmoke.Stop(true);
        curPoints = 0;
        // The true argument also collects targets under inactive children.
        targetMeshes = targets.GetComponentsInChildren<MeshRenderer>(true);
        targetCols = targets.GetComponentsInChildren<Collider>(true);

        guiStyle.wordWrap = true;

        scoreGUIStyle.wordWrap = true;

        // Targets stay invisible until EnteredRange; only their renderers are hidden here, and the
        // colliders are left as they are.
        foreach (MeshRenderer target in targetMeshes)
            target.enabled = false;

        if (!ClientScript.hasCompletedBootCamp())
            InventoryController.theInstance.downloadItem(InventoryController.itemList[wepID]);
	}

	// Update is called once per frame
	public void Update () {

        // The areaComplete flag makes this block run once; after that the point comparison no
        // longer matters.
        if (curPoints >= pointsToWin && !areaComplete)
        {
            OpenExit();
            guidingArrows[0].enabled = false;
            guidingArrows[1].enabled = true;
            canScore = false;
            curPoints = 0;
            // Disabling the colliders stops further hits, and any TargetScript is restored to full
            // health.
            foreach (Collider col in targetCols)
            {
                col.enabled = false;
                TargetScript tar = col.GetComponent<TargetScript>();
                if (tar)
                    tar.healthPoints = tar.maxHealth;
            }

            areaComplete = true;

            // This name check compares against "_ObstacleCourse", the same name ExitRange checks.
            if (transform.name == "_ObstacleCourse" && InventoryController.getItemCount(9) < 1) StartCoroutine( LevelUp() );


        }

        // Starts PlayRangeCompleteAudio on the first frame after completion; audioComplete stops
        // it being started every frame.
        if (areaComplete && !audioComplete)
        {
            StartCoroutine( PlayRangeCompleteAudio() );
            audioComplete = true;
        }

        // Every instructCycle seconds the page advances and wraps, for example 0→1→2→0 with three
        // messages.
        if (displayReminder)
        {
            if (Time.time > nextInstructCycle)
            {
                nextInstructCycle = Time.time + instructCycle;
                part++;

                if (part == instructMessage.Length)
                    part = 0;
            }
        }

      

        // Voice playback runs only while the player is in the range and the 5 second silence after
        // ExitRange has passed.
        if (Time.time > audioStopTime && !leftArea)
        {
            if (playAudio == true)
            {
                // When the current clip has run its length, the next clip is loaded. For example,
                // clips of 4 s and 6 s started at time 10 play at 10 and 14, and the queue
                // finishes at 20.
                if (Time.time > clipPlayTime)
                {
                    // On the grenade range, players without item 9 get a server BC_DROPITEMS
                    // request with argument 0, and the current slot becomes item 9's slot, or 19
                    // if it has none.
                    if (transform.name == "_GrenadeRange")
                    {
                        if (InventoryController.getItemCount(9) < 1)
                            NetworkFunctions.network.RPC(GameNetworkCommand.BC_DROPITEMS, RPCMode.Server, ClientScript.serverID, 0); 

                        GameSettingsController.currentSlot = InventoryController.getItemSlot(9);
                        if (GameSettingsController.currentSlot == -1)
                            GameSettingsController.currentSlot = 19;
                    }
                

                    instructAudio.clip = BootcampAudioController.getAudioClip(voiceClips[clipNum]);

                    if(!instructAudio.isPlaying)
                        instructAudio.Play();

                    // Uses the full clip length, so the next clip waits until this one would end.
                    clipPlayTime = Time.time + (BootcampAudioController.getAudioClip(voiceClips[clipNum]).length);

                    clipNum++;
                }

                if (clipNum >= voiceClips.Length)
                {
                    playAudio = false;
                    clipNum = 0;
                }
            }
        }

        // Once displayTime has passed, this teardown repeats every frame until EnteredRange clears
        // leftArea.
        if (leftArea)
        {
            if (Time.time > exitTime)
            {
                guidingArrows[1].enabled = false;
                
                if (particleSmoke)
                    particleSmoke.Stop(true);

                guidingArrows[0].enabled = false;

                foreach (MeshRenderer target in targetMeshes)
                    target.enabled = false;

                foreach (Collider col in targetCols)
                {
                    col.enabled = false;
                    TargetScript tar = col.GetComponent<TargetScript>();
                    if (tar)
                        tar.healthPoints = tar.maxHealth;
                }
            }
        }
	}

    /// <summary>
    /// Stops the voice queue, plays completionSFX, waits its length, then plays the completionAudio
    /// clip; with no completionSFX, nothing more is played.
    /// </summary>
    public IEnumerator PlayRangeCompleteAudio()
    {
        instructAudio.Stop();
        playAudio = false;

        if (completionSFX)
        {
            instructAudio.clip = completionSFX;

            if (!instructAudio.isPlaying)
                instructAudio.Play();

            yield return new WaitForSeconds(completionSFX.length);

            instructAudio.clip = BootcampAudioController.getAudioClip(completionAudio);

            if(!instructAudio.isPlaying)
                instructAudio.Play();
        }
    }

    /// <summary>
    /// After 2 seconds, sends the server a BC_DROPITEMS request with argument 1.
    /// </summary>
    public IEnumerator LevelUp()
    {
        yield return new WaitForSeconds(2);

        NetworkFunctions.network.RPC(GameNetworkCommand.BC_DROPITEMS, RPCMode.Server, ClientScript.serverID, 1);
    }

    /// <summary>
    /// After 1 second, notifies BaseCampController; DontRequireReceiver means no error is raised if
    /// nothing handles the message.
    /// </summary>
    public IEnumerator EndTraining()
    {
        yield return new WaitForSeconds(1);
        BaseCampController.theInstance.SendMessage("showCompleteBasicTraining", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Restarts the instruction pages at 0 and shows them for 12 seconds, with Update paging and
    /// OnGUI drawing them.
    /// </summary>
    public IEnumerator ShowReminder()
    {
        part = 0;

        nextInstructCycle = Time.time + instructCycle;
      

        displayReminder = true;

        yield return new WaitForSeconds(12);

        displayReminder = false;

    }
   

    /// <summary>
    /// Closes both doors, skipping any that are not assigned.
    /// </summary>
    public void LockRoom()
    {
        if (exit)
            exit.CloseDoor();

        if (entrance)
            entrance.CloseDoor();
    }

    /// <summary>
    /// Besides opening both doors, clears the entrance's lockBehind flag.
    /// </summary>
    public void OpenRoom()
    {
        if (exit)
            exit.OpenDoor();

        if (entrance)
        {
            entrance.OpenDoor();
            entrance.lockBehind = false;
        }
    }

    public void OpenExit()
    {
        if (exit)
            exit.OpenDoor();
    }

    /// <summary>
    /// Schedules the teardown displayTime seconds ahead, silences instructions for 5 seconds, and
    /// on the obstacle course starts EndTraining.
    /// </summary>
    public void ExitRange()
    {
        exitTime = Time.time + displayTime;
        leftArea = true;

        playAudio = false;
        instructAudio.Stop();
        audioStopTime = Time.time + 5;
        hasEntered = false;

        if (transform.name == "_ObstacleCourse")
            StartCoroutine( EndTraining() );
    }

    /// <summary>
    /// Reveals and arms every target, starts the voice queue from clipNum, and turns off the
    /// entrance's DoorScript component.
    /// </summary>
    public void EnteredRange()
    {
        foreach (MeshRenderer target in targetMeshes)
                target.enabled = true;

        foreach (Collider col in targetCols)
            col.enabled = true;

        // Logs the id of the first equipped item, if there is one.
        if (InventoryController.equipedItems[0] != null)
            LogMgr.Log(InventoryController.equipedItems[0].id + string.Empty);

        if (transform.name == "_GrenadeRange")
            NetworkFunctions.network.RPC(GameNetworkCommand.BC_DROPITEMS, RPCMode.Server, ClientScript.serverID, 0);
        
        guidingArrows[0].enabled = true;
        if (particleSmoke)
            particleSmoke.Play(true);

        hasEntered = true;
        playAudio = true;
        leftArea = false;
        entrance.enabled = false;
    }

    public void  OnGUI ()
    {
        GUI.skin = GameControllerScript.rcskin;
        LobbyController.updateGUISize(1440);
        Color guiColor = GUI.color;
        guiColor.a = 1;
        GUI.color = guiColor;
        GUI.depth = 0;

        guiStyle.normal.background = GUI.skin.box.normal.background;
        GUI.backgroundColor = new Color(0, 0, 0, 0.65f);

        // Progress bar size is 300 by 30 at the 1440 reference width, scaled by scaleRatio.
        int maxWidth = (int)(300 * LobbyController.scaleRatio);
        int barHeight = (int)(30 * LobbyController.scaleRatio);

        // Nothing is drawn after ExitRange, including the completion message.
        if (!leftArea)
        {
            if (gameObject.name == "_GrenadeRange")
            {
                if (hasEntered) if (!areaComplete && !canScore) GUI.Box(new Rect((Screen.width / 2) - 375, Screen.height - 175, 750, 150), new GUIContent(Language.getText("Shooting Range", "This is grenade training. Walk to a booth to begin training.")), guiStyle);


                if (hasEntered) if (!areaComplete && canScore)
                {
                    GUI.backgroundColor = Color.white;
                    GUI.color = new Color(0, 0, 0, 0.5f);
                    GUI.Box(new Rect(Screen.width * 0.5f - maxWidth * 0.5f, 50 * LobbyController.scaleRatio, maxWidth, barHeight), string.Empty);

                    GUI.color = new Color(1, 1, 1, 0.9f);
                    // Fill width is maxWidth * curPoints / pointsToWin, capped at maxWidth; with
                    // maxWidth 300 and 4 of 10 points it is 120.
                    GUI.Box(new Rect(Screen.width * 0.5f - maxWidth * 0.5f, 50 * LobbyController.scaleRatio, Mathf.Min(maxWidth, (maxWidth * 1f * curPoints) / pointsToWin), barHeight), string.Empty);

                    GUI.backgroundColor = new Color(0, 0, 0, 0.65f);
                    GUI.Box(new Rect((Screen.width / 2) - 375, Screen.height - 175, 750, 150), new GUIContent(Language.getText("Shooting Range", "Press G to throw a grenade. Toss a grenade into a sandpit to continue."), instructImage[0]), guiStyle);



                }
            }

            else
            {
                if (hasEntered) if (!areaComplete && !canScore)
                    GUI.Box(new Rect((Screen.width / 2) - 375, Screen.height - 175, 750, 150), Language.getText("Shooting Range", "Walk to a booth to begin training."), guiStyle);


                if (hasEntered) if (!areaComplete && canScore)
                {
                    
                    GUI.backgroundColor = Color.white;
                    GUI.color = new Color(0, 0, 0, 0.5f);
                    GUI.Box(new Rect(Screen.width * 0.5f - maxWidth * 0.5f, 50 * LobbyController.scaleRatio, maxWidth, barHeight), string.Empty);

                    GUI.color = new Color(1, 1, 1, 0.9f);
                    GUI.Box(new Rect(Screen.width * 0.5f - maxWidth * 0.5f, 50 * LobbyController.scaleRatio, Mathf.Min(maxWidth, (maxWidth * 1f * curPoints) / pointsToWin), barHeight), string.Empty);

                    GUI.backgroundColor = new Color(0, 0, 0, 0.65f);

                    // While a reminder is showing, the current instruction page and image replace
                    // the default prompt.
                    if(displayReminder)
                        GUI.Box(new Rect((Screen.width / 2) - 375, Screen.height - 175, 750, 150), new GUIContent(Language.getText("Instructions", instructMessage[part]), instructImage[part]), guiStyle);
                    else
                        GUI.Box(new Rect((Screen.width / 2) - 375, Screen.height - 175, 750, 150), Language.getText("Shooting Range", "Shoot the targets to gain points and continue."), guiStyle);
                    

                }
            }

            // Shown on every range once it is completed, while the player is still inside.
            if (areaComplete)
                GUI.Box(new Rect((Screen.width / 2) - 375, Screen.height - 175, 750, 150), Language.getText("Shooting Range", "Congratulations on completing this training.\nProceed to next area to continue."), guiStyle);
        }
    }
}
