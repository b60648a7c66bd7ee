/*
 * Flies a team-coloured jet past a target point to drop a supply crate, and only keeps running on
 * a network client. OnDeploy looks up the owner, shows a HUD message and starts the setTarget
 * coroutine. setTarget shows the jet model, places this object behind and above the target, spawns
 * an AirDropScript crate partway through the run, and later hides the jet. OnNetworkAwake instead
 * puts a landed crate straight at the target. The spawned crate is kept in drop, which pickedup
 * forwards to and OnDestroy removes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AirDropJetScript : MonoBehaviour {
    public DeployableObject deployable;
    public AirDropScript airDrop;
    public GameObject f16;
    public GameObject mig27;
    AirDropScript drop;
    AudioSource m_audio;
 
    public virtual void Awake() {
		f16.SetActive(false);
		mig27.SetActive(false);

		// The jet stays silent until setTarget turns its audio on.
		m_audio = GetComponent(typeof(AudioSource)) as AudioSource;
		if(m_audio)
			m_audio.enabled = false;
    }
    
    public virtual void Update() {
        // Moves 150 units per second along its local forward axis, which setTarget has pointed at
        // the target.
        transform.Translate(0, 0, 150 * Time.deltaTime);
        
        // Any instance that is not on a network client disables itself and is destroyed on its
        // first Update.
        if(!NetworkFunctions.network.isClient) {
            enabled = false;
            Destroy(gameObject);
        }
    }
    
    /// <summary>
    /// drop is only assigned by setTarget after its 3.5 s wait or by OnNetworkAwake.
    /// </summary>
    public virtual void pickedup() {
        drop.pickedup();
    }
    
    public virtual IEnumerator setTarget(Vector3 v, int teamID, int packageID, int itemType) {
		if(m_audio)
			m_audio.enabled = true;

        if(teamID == 0)
			f16.SetActive(true);
		else
			mig27.SetActive(true);
        
		transform.position = v;
        if(teamID == 0) {
            // Team 0 flies at camera yaw minus 90 and other teams at plus 90, so the two sides
            // come from opposite directions; the Translate is local, placing the jet 150 up and
            // 600 back along that heading.
            transform.eulerAngles = new Vector3(0, CameraControllerScript.theInstance.transform.eulerAngles.y - 90, 0);
            transform.Translate(0, 150, -600);
        }
        else {
            transform.eulerAngles = new Vector3(0, CameraControllerScript.theInstance.transform.eulerAngles.y + 90, 0);
            transform.Translate(0, 150, -600);
        }
            
        enabled = true;
        
        // At 150 units per second the jet covers 525 of its 600-unit approach in 3.5 s, so the
        // crate appears 75 units short of the target and its own drift carries it the rest.
        yield return new WaitForSeconds(3.5f);
        
        drop = Instantiate(airDrop, transform.position + new Vector3(0,-25,0), Quaternion.identity);
        drop.setTarget(v, packageID, itemType);
        GameSettingsController.updateObjectQuality(drop.gameObject);
        
        yield return new WaitForSeconds(7);
        
        deactivate();
    }
    
    public virtual void deactivate() {
        enabled = false;
        // Only the children (the jet models) are hidden; this object and its drop reference stay
        // alive.
        setActiveChildren(gameObject, false);
    }
    
    public virtual void setActiveChildren(GameObject g, bool a) {
        foreach(Transform t in g.transform) {
            t.gameObject.SetActive(a);
        }
    }
    
    public virtual void OnDestroy() {
        if(drop)
            Destroy(drop.gameObject);
    }

    /******************************************************************************************
     *                                      NETWORK
     *****************************************************************************************/
    public virtual void OnNetworkAwake(bool deployed) {    //tell clients to create these when they spawn in
        // When deployed is false the crate is made already landed at the target; item type 9 picks
        // crateTypes[0].
        if(!deployed) {
            drop = Instantiate(airDrop, deployable.targetPosition, Quaternion.identity);
            drop.createPickup(deployable.id, 9);
            deactivate();
        }
        
        gameObject.SetActive(true);
    }
    
    public virtual void OnDeploy() {
        Vector3 theTarget = deployable.targetPosition;
        Player owner = ClientScript.players[deployable.ownerID];
        // Without an owner controller nothing is flown or dropped.
        if(!owner.networkPlayerController)
            return;
            
        ClientScript.theInstance.specialMessage(Language.getText("HUD", "New airdrop arrived!"));
        
        StartCoroutine(setTarget(theTarget, owner.teamID, deployable.id, 9));
    }
    /******************************************************************************************
     *                                     END NETWORK
     *****************************************************************************************/
}
