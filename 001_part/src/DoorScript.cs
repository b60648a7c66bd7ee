/// <summary>
/// Controls a gate whose single clip, Fence_Open, plays forward to close it and in reverse to open
/// it, and whose collider becomes a trigger while open and solid while closed. DoorTrigger calls
/// OpenDoor. The first time the local player leaves this collider, the door can close behind them,
/// hide its arrow and notify ancestors that the range was entered or left.
/// </summary>
[System.Serializable]
public class DoorScript : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Defaults to true, so a door closes behind the player unless it is turned off.
    /// </summary>
    public bool lockBehind = default(bool);
    public bool doorOpen = default(bool);
    public UnityEngine.Animation doorAnim = null;
    public UnityEngine.MeshRenderer arrow = null;
    public bool entrance = default(bool);
    private UnityEngine.Collider myCollider = null;
    /// <summary>
    /// Never cleared, so the exit handling runs once per door.
    /// </summary>
    private bool passedThrough = default(bool);
    public DoorScript()
    {
        lockBehind = true;
    }
    public virtual void Start()
    {
        myCollider = ((UnityEngine.Collider)this.GetComponent(typeof(UnityEngine.Collider)));
        if (((bool)doorAnim))
        {
            doorAnim.wrapMode = UnityEngine.WrapMode.Once;
            // A closed door plays the clip forward from the start; an open one plays it reversed
            // from the end, the same as OpenDoor.
            if (!(doorOpen))
                doorAnim.Play("Fence_Open");
            else
                {
                doorAnim["Fence_Open"].normalizedTime = 1;
                doorAnim["Fence_Open"].speed = -1f;
                doorAnim.Play("Fence_Open");
            }
        }
    }
    public virtual void OpenDoor()
    {
        // OpenDoor and CloseDoor animate only on a real state change, but they always set the
        // collider and the flag.
        if (((bool)doorAnim) && !(doorOpen))
        {
            doorAnim["Fence_Open"].normalizedTime = 1;
            doorAnim["Fence_Open"].speed = -1f;
            doorAnim.Play("Fence_Open");
        }
        myCollider.isTrigger = true;
        doorOpen = true;
    }
    public virtual void CloseDoor()
    {
        if (((bool)doorAnim) && (doorOpen))
        {
            doorAnim["Fence_Open"].normalizedTime = 0;
            doorAnim["Fence_Open"].speed = 1f;
            doorAnim.Play("Fence_Open");
        }
        myCollider.isTrigger = false;
        doorOpen = false;
    }
    public virtual void OnTriggerExit(UnityEngine.Collider other)
    {
        var playerController = (other.transform.parent == null) ? null : ((PlayerController)other.transform.parent.GetComponent(typeof(PlayerController)));
        // Only the local player's first exit counts, and the collider must be a direct child of
        // the PlayerController object.
        if (((bool)playerController) && (playerController.networkPlayerScript.isMine()) && !(passedThrough))
        {
            if ((lockBehind))
                CloseDoor();
            if (((bool)arrow))
                arrow.enabled = false;
            passedThrough = true;
            // entrance picks which of the two message names goes up the hierarchy, and no receiver
            // is required.
            if (entrance)
                this.SendMessageUpwards("EnteredRange", null, UnityEngine.SendMessageOptions.DontRequireReceiver);
            else this.SendMessageUpwards("ExitRange", null, UnityEngine.SendMessageOptions.DontRequireReceiver);
        }
    }
    public virtual void Main()
    {
    }
}
