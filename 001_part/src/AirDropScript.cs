/*
 * Parachuted supply crate that falls toward a target point and can be picked up by the local
 * player. Awake detaches both parachutes, hides every crate model and removes the parachutes after
 * 12 s. setTarget (falling) or createPickup (already landed) stores the id and shows crateTypes[1]
 * for item 7 or crateTypes[0] otherwise. Update eases sideways toward the target while falling and
 * drags the parachutes along. A trigger hit by the local player sends a pickup RPC to the server,
 * and pickedup then tears everything down after 4 s.
 */
using UnityEngine;

[System.Serializable]
public class AirDropScript : MonoBehaviour {
    [System.NonSerialized]
    public int id;
    public Transform[] parachute;
    public GameObject[] crateTypes;
    CharacterController controller;
    Vector3 targetPoint;
    bool hasTarget;
    bool isPickedup;
 
    public virtual void Awake() {
        controller = GetComponent(typeof(CharacterController)) as CharacterController;
		// Detached so Update can place the parachutes in world space; the array needs at least two
		// entries.
		parachute[0].parent = null;
		parachute[1].parent = null;
		
		foreach(GameObject g in crateTypes)
		    g.SetActive(false);
		
		if(parachute[0])
		    Destroy(parachute[0].gameObject, 12);
		if(parachute[1])
		    Destroy(parachute[1].gameObject, 12);
    }
    
    public virtual void Update() {
		Vector3 moveLocation = new Vector3();
		if(hasTarget) {
		    // Lerp with t = 2·deltaTime minus the current position gives a step covering that
		    // fraction of the gap; at 60 fps each frame closes 1/30 of the remaining distance.
		    // Without a target the step stays zero.
		    moveLocation = Vector3.Lerp(transform.position, targetPoint, Time.deltaTime * 2);
		    moveLocation -= transform.position;
		}
		
		
        if(parachute[0] && parachute[1]) {
            // The parachute takes the same sideways step and falls 15 units per second; the second
            // one is snapped onto the first.
            parachute[0].position = new Vector3(parachute[0].position.x + moveLocation.x, parachute[0].position.y, parachute[0].position.z + moveLocation.z);
            parachute[0].position = new Vector3(parachute[0].position.x, parachute[0].position.y - (15 * Time.deltaTime), parachute[0].position.z);
            parachute[1].position = parachute[0].position;
        }
        if(controller)
            controller.Move(new Vector3(moveLocation.x, -15 * Time.deltaTime, moveLocation.z));
        else
            transform.position = new Vector3(transform.position.x, transform.position.y-4*Time.deltaTime, transform.position.z);
        
		if(!NetworkFunctions.network.isClient) {
			enabled = false;
			destructor();
			Destroy(gameObject);
		}
	}
	
	public virtual void OnControllerColliderHit(ControllerColliderHit hit) {
		if(hit.transform != transform) {
			// A downward hit counts as landing, so the parachutes go after 4 s instead of the 12 s
			// set in Awake.
			if(hit.moveDirection.y < 0) {
				if(parachute[0])
				    Destroy(parachute[0].gameObject, 4);
				if(parachute[1])
				    Destroy(parachute[1].gameObject, 4);
			}
		}
	}
	
	public virtual void OnTriggerEnter(Collider other) {
		// The flag stops repeated trigger entries from sending the RPC more than once.
		if(isPickedup)	return;

		Transform hit = other.transform;
		NetworkPlayerScript playerScript = null;
		if(hit.root)
			playerScript = hit.root.GetComponent(typeof(NetworkPlayerScript)) as NetworkPlayerScript;
		
		// Only the character owned by this client asks; the server handles the pickup.
		if(playerScript && playerScript.isMine()) {
			NetworkFunctions.network.RPC(GameNetworkCommand.PICK_REVIVE, RPCMode.Server, id, ClientScript.serverID);
			isPickedup = true;
		}
	}
	
	public virtual void destructor() {
	    if(parachute[0])
			Destroy(parachute[0].gameObject);
		if(parachute[1])
			Destroy(parachute[1].gameObject);
	}
	
	public virtual void setTarget(Vector3 v, int packageID, int itemID) {
	    id = packageID;
		targetPoint = v;
		hasTarget = true;
		
		if(itemID==7)
		    crateTypes[1].SetActive(true);
		else
		    crateTypes[0].SetActive(true);
	}
	
	public virtual void createPickup(int packageID, int itemID) {
	    id = packageID;

		if(itemID==7)
		    crateTypes[1].SetActive(true);
		else
		    crateTypes[0].SetActive(true);

		// A landed crate loses its parachutes at once and stops Update so it does not fall.
		destructor();
		enabled = false;
	}
	
	public virtual void pickedup() {
	    isPickedup = true;
        // Needs a CharacterController; Update is turned back on so the crate keeps moving until it
        // is destroyed 4 s later.
        controller.detectCollisions = false;
	    enabled = true;

		if(parachute[0])
			Destroy(parachute[0].gameObject, 4);
		if(parachute[1])
			Destroy(parachute[1].gameObject, 4);

		Destroy(gameObject, 4);
		// The collider is removed now so no more trigger hits arrive during those 4 s.
		Destroy((Collider)GetComponent(typeof(Collider)));
	}
}
