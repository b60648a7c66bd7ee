/*
 * Client-side air strike: a jet flies in along a line through the target and releases three guided
 * projectiles. OnNetworkAwake detaches root and sets it 600 units from the target on the owner's
 * side and 160 above the target, facing it. OnDeploy starts setTarget, enables movement and
 * removes phoneGO after 0.5 s. setTarget shows the team's jet, fires the three projectiles 0.15 s
 * apart, and destroys root and this object 7 s later; lifeTime also ends both.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AirstrikeScript : MonoBehaviour {
    public DeployableObject deployable;
    public ArtilleryGuidedAirstrike projectile;
    public GameObject phoneGO;
    public Transform root;
    public float lifeTime;
    public GameObject f16;
    public GameObject mig27;
    
    public virtual void Awake() {
		f16.SetActive(false);
		mig27.SetActive(false);
        // Update stays off until deployment so root does not move early.
        enabled = false;
    }
    
    public virtual void Update() {
        // root is detached, so it is moved directly at 150 units per second.
        root.Translate(0, 0, 150 * Time.deltaTime);
    }
    
    public virtual IEnumerator setTarget(Vector3 v, int playerID, int teamID) {
        yield return new WaitForSeconds(1);

        if(teamID == 0)
			f16.SetActive(true);
		else
			mig27.SetActive(true);
        root.gameObject.SetActive(true);
        enabled = true;
        
        yield return new WaitForSeconds(3);
        
        for(int i=0; i<3; i++) {
            ArtilleryGuidedAirstrike proj = Instantiate(projectile, root.position + new Vector3(0,-10,0), root.rotation);
			// The three aim points sit 4 units off the target on both axes: (4,4), (4,-4) and
			// (-4,4).
			if(i==0)
				proj.setTarget(v + new Vector3(4, 0, 4), playerID);
			else if(i==1)
				proj.setTarget(v + new Vector3(4, 0, -4), playerID);
			else if(i==2)
				proj.setTarget(v + new Vector3(-4, 0, 4), playerID);
			
			yield return new WaitForSeconds(0.15f);
        }
        
        yield return new WaitForSeconds(7);
        
        Destroy(root.gameObject);
        Destroy(gameObject);
    }

    /******************************************************************************************
     *                                      NETWORK
     *****************************************************************************************/
    public virtual void OnNetworkAwake(bool deployed) {    //tell clients to create these when they spawn in
        Vector3 theTarget = deployable.targetPosition;
        Player owner = ClientScript.players[deployable.ownerID];
        if(!owner.networkPlayerController)
            return;
        // Horizontal direction from target to owner; for an owner at (0,0,100) and target at the
        // origin this becomes (0,0,1), so root starts at (0,0,600).
        Vector3 ownerPos = owner.networkPlayerController.theCharacterTransform.position - theTarget;
        ownerPos.y = 0;
        ownerPos.Normalize();
        ownerPos = theTarget + ownerPos*600;
        
        root.parent = null;
        root.position = ownerPos;
	    root.rotation = Quaternion.identity;
        // root is still level with the target here, so LookAt gives a level heading that the
        // height change below keeps.
        root.LookAt(theTarget);
        root.position = new Vector3(root.position.x, theTarget.y+160, root.position.z);
        
		Destroy(root.gameObject, lifeTime);
		Destroy(gameObject, lifeTime);
    }
    
    public virtual IEnumerator OnDeploy() {
        Vector3 theTarget = deployable.targetPosition;
        Player owner = ClientScript.players[deployable.ownerID];
        if(!owner.networkPlayerController)
            yield break;
            
        StartCoroutine(setTarget(theTarget, deployable.ownerID, owner.teamID));
        // Movement starts here, so by the first launch (1 s + 3 s later) root has flown 600 units
        // and is about over the target.
        enabled = true;
        yield return new WaitForSeconds(0.5f);
        Destroy(phoneGO);
    }
    /******************************************************************************************
     *                                     END NETWORK
     *****************************************************************************************/
}
