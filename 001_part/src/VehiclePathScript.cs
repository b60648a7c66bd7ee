/*
 * Runs a timed vehicle course. When the vehicle that last entered the trigger is driven by the
 * local player, the first checkpoint and arrow appear and a countdown to startTime begins.
 * CheckpointPassed adds time and moves the active checkpoint forward. The vehicle takes 100000
 * damage when the countdown expires or when an idle check finds it without a driver, and the track
 * is then hidden. OnGUI shows the remaining time.
 */
using UnityEngine;

[System.Serializable]
public class VehiclePathScript : MonoBehaviour {

    public Collider[] checkpoints;
    public MeshRenderer[] guidedArrows;
    public int countDownTimer = 30;
    /// <summary>
    /// Deadline in whole seconds of Time.time, truncated to int.
    /// </summary>
    public int startTime;
    public int idleTime = 5;
    int nextIdleCheck;
    bool startCountDown;
    public OperableController isVehicle;
    PlayerController isMine;
    [System.NonSerialized]
    public GUIStyle guiStyle;
    public GUIStyle2 guiStyle2;

    public virtual void Awake() {
        guiStyle = guiStyle2.GetGUIStyle();
    }

    public virtual void Start() {
        // Checkpoint colliders stay off until a local driver starts the course.
        foreach (Collider col in checkpoints) col.enabled = false;
    }

    public virtual void Update() {
        if (startCountDown) {
            if (Time.time > startTime) DestroyVehicle();
            // Every idleTime seconds, the driver is rechecked, and an empty vehicle is destroyed.
            if (Time.time > nextIdleCheck) {
                isMine = isVehicle.getDriver();
                nextIdleCheck = (int)(Time.time + idleTime);
                if (isMine == null || !isVehicle) DestroyVehicle();
            }
        }
        if (isVehicle) isMine = isVehicle.getDriver();
        if (isMine && isMine.networkPlayerScript.isMine()) {
            if (!startCountDown) {
                checkpoints[0].enabled = true;
                ((Renderer)checkpoints[0].GetComponent(typeof(Renderer))).enabled = true;
                guidedArrows[0].enabled = true;
                // Set only on the first local-driver frame. For example, at Time.time 12.7 with
                // countDownTimer 30 it becomes 42.
                startTime = (int)(Time.time + countDownTimer);
            }
            startCountDown = true;
        }
    }

    public virtual void DestroyVehicle() {
        if (isVehicle) isVehicle.applyDamage(100000, "Killzone", ClientScript.serverID, 1);
        TurnOffTrack();
        startCountDown = false;
    }

    /// <summary>
    /// plusTime extends the deadline, so startTime 42 with plusTime 10 becomes 52. The next
    /// checkpoint and arrow are shown unless num was the last one.
    /// </summary>
    public virtual void CheckpointPassed(int num, int plusTime) {
        startTime += plusTime;
        checkpoints[num].enabled = false;
        ((Renderer)checkpoints[num].GetComponent(typeof(Renderer))).enabled = false;
        guidedArrows[num].enabled = false;
        if (num + 1 < checkpoints.Length) {
            checkpoints[num + 1].enabled = true;
            ((Renderer)checkpoints[num + 1].GetComponent(typeof(Renderer))).enabled = true;
            guidedArrows[num + 1].enabled = true;
        }
    }

    public virtual void TurnOffTrack() {
        foreach (Collider t in checkpoints) {
            t.enabled = false;
            ((Renderer)t.gameObject.GetComponent(typeof(Renderer))).enabled = false;
        }
        foreach (MeshRenderer t in guidedArrows) t.enabled = false;
    }

    public virtual void OnTriggerEnter(Collider other) {
        OperableController opt = (OperableController)other.transform.root.GetComponent(typeof(OperableController));
        // Records the last vehicle to enter and ignores anything else.
        if (opt) isVehicle = opt;
    }

    public virtual void OnGUI() {
        // Remaining time is split into minutes and seconds. With 95.4 seconds left this gives "01"
        // and "35".
        string minutes = Mathf.Floor((startTime - Time.time) / 60).ToString("00");
        string seconds = ((startTime - Time.time) % 60).ToString("00");
        if (startCountDown) GUI.Box(new Rect(Screen.width / 2 - 150, 203, 300, 50), minutes + ":" + seconds + " until self destruct.", guiStyle);
    }

    public virtual void Main() {
    }
}
