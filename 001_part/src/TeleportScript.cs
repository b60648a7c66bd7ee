using UnityEngine;

[System.Serializable]
public class TeleportScript : MonoBehaviour {
    public Transform destination;

    /// <summary>
    /// Moves the character and sets only its yaw from the destination; pitch is reset to 0.
    /// </summary>
    public virtual void teleportPlayer(PlayerController player) {
        player.theCharacter.setPosition(destination.position);
        player.theCharacter.setCameraRotaton(destination.rotation.eulerAngles.y, 0);
    }

    public virtual void OnTriggerEnter(Collider other) {
        // The player is the entering collider's parent; a collider at the hierarchy root yields none.
        PlayerController player = (other.transform.parent == null) ? null : (PlayerController)other.transform.parent.GetComponent(typeof(PlayerController));
        if (player && player.networkPlayerScript.isMine()) teleportPlayer(player);
    }

    public virtual void Main() {

    }
}
