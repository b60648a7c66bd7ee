/*
 * Handles a medicine pickup that a locally owned player uses up by walking into its trigger. On
 * touch it writes the player's id into value slot 0 and moves the object to state 1. State 0
 * enables the collider and state 1 disables it, both on network wake and on every state change, so
 * a used pickup cannot be touched again. Using it plays the injection animation and swaps the box
 * model for a syringe held at the first-person right gun.
 */
using UnityEngine;

[System.Serializable]
public class AddTimePickup : SpawnableObject {

	public PlayerController player;
	public bool playerEntered;
	
	private Collider m_collider;
	
	public GameObject syringe;
	public GameObject healthBox;
	public AnimationClip injectionAnimation;
	
	public override void Awake()
	{
		m_collider = GetComponent(typeof(Collider)) as Collider;
	}
	
	public override void OnNetworkAwake()
	{	
		if(state == 0)
		{	
			m_collider.enabled = true;
		}
		if(state == 1)
		{	
			m_collider.enabled = false;
		}
	}
	
	public virtual void OnStateChanged()
	{
		if(state == 0)
		{	
			m_collider.enabled = true;
		}
		if(state == 1)
		{	
			m_collider.enabled = false;
		}
	}
	
	public virtual void OnTriggerEnter(Collider other)
	{		
		PlayerController theCharacter = null;
		theCharacter = RCUtils.findPlayerControllerParent(other.transform);
		
		// Leaving the game clears playerEntered, so the guard below does not block a later touch.
		if(ClientScript.playerIsInGame() == false)
		{
			playerEntered = false;
			return;
		}
		if(theCharacter && theCharacter.networkPlayerScript.isMine()) {
			if(playerEntered) return;
			player = theCharacter;
			
			// Value slot 0 carries the id of the player who used the pickup, for whatever reads
			// the object once its state is 1.
			setValue(0, theCharacter.networkPlayerScript.playerID);
			
			GameControllerScript.printMessage( Language.getText("Game Mode", "Picked up medicine"), Color.green );
			LogMgr.Log(other.name+" picked up time");
			ownerID = theCharacter.networkPlayerScript.playerID;
			playConsumeAnimation(theCharacter, injectionAnimation, "injection", true, false);

			setState(1);
			playerEntered = true;
		}
	}
	
	public virtual void OnDeath()
	{
		LogMgr.Log("Survivor Pickup OnDeath");
		
		// Only clients remove the object. The syringe stays until the injection clip has played
		// through.
		if(NetworkFunctions.network.isServer == true)
		{
			return;
		}
		
		Destroy(gameObject);
		Destroy(syringe, injectionAnimation.length);
	}
	
	public override void OnDestroy()
	{
		LogMgr.Log("OnDestroy");
	}
	
	public virtual void playConsumeAnimation(PlayerController p, AnimationClip a, string name, bool hideWeapon, bool ignoreFirstPerson) {
		p.theCharacter.theAnimationController.StartCoroutine(p.theCharacter.theAnimationController.playCustomAnimation(p, injectionAnimation, "injection", hideWeapon, ignoreFirstPerson));
		healthBox.SetActive(false);
		syringe.SetActive(true);
		syringe.transform.parent = FirstPersonScript.theInstance.rightGun;
		syringe.transform.position = FirstPersonScript.theInstance.rightGun.position;
		syringe.transform.rotation = FirstPersonScript.theInstance.rightGun.rotation;
	}
	
}
