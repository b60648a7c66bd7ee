/// <summary>
/// Opens the linked door whenever the local player's collider, a direct child of a PlayerController
/// object, enters this trigger; each entry calls OpenDoor again.
/// </summary>
[System.Serializable]
public class DoorTrigger : UnityEngine.MonoBehaviour
{
    public DoorScript door = null;
    public DoorTrigger()
    {
    }
    public virtual void OnTriggerEnter(UnityEngine.Collider other)
    {
        var playerController = (other.transform.parent == null) ? null : ((PlayerController)other.transform.parent.GetComponent(typeof(PlayerController)));
        if (((bool)playerController) && (playerController.networkPlayerScript.isMine()))
        {
            door.OpenDoor();
        }
    }
    public virtual void Main()
    {
    }
}
