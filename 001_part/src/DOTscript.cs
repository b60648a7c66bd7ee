/*
 * Turns a trigger volume into a damage-over-time zone for the local player's character, or for an
 * operable whose driver is the local player. OnTriggerEnter deals an immediate hit, records the
 * target and sets canDamage and the timers. Update then deals dotDamage ticks and repeated full
 * hits until OnTriggerExit clears canDamage. begin sets the attacker to credit. The two sendDamage
 * overloads decide who is credited: a hazard zone reports "KillZone", otherwise the recorded
 * attacker.
 */
using UnityEngine;

[System.Serializable]
public class DOTscript : MonoBehaviour {
	
	public int damage = 5;
	public int dotDamage = 1;
	public float damageDur = 10;
	public float damageDelay = 1;
	public int attackerID = -1;
	public int teamID = -1;
	public int type = 0;
	
	public bool hazardZone = false;
	
	/// <summary>
	/// Next time a full hit may land again, set to damageDelay seconds after the last one.
	/// </summary>
	private float delayTime;
	/// <summary>
	/// End of the lingering dot phase; Update keeps pushing it forward while the target is inside.
	/// </summary>
	private float damageTime;
	
	private PlayerController playerTarget;
	private OperableController operableTarget;
	/// <summary>
	/// Next time a dotDamage tick may land, at fixed half-second steps.
	/// </summary>
	private float ticker;
	
	private bool canDamage = false;
	private bool playerEntered = false;
	
	public virtual void Awake () {
	
		init();
	}
	
	public virtual void init () {
	}
	
	/// <summary>
	/// Toggling the object off and on re-runs its enable cycle before the zone is armed for a new
	/// attacker.
	/// </summary>
	public virtual void begin (int attacker) {
		gameObject.SetActive(false);
		gameObject.SetActive(true);
		
		canDamage = false;
		
		attackerID = attacker;
	}
	
	public virtual void Update () {
		// Vehicle branch; team is still read from playerTarget, which OnTriggerEnter sets to the
		// driver.
		if(operableTarget){
			if(playerTarget.teamID!=teamID){
				// While damageTime lies ahead, dotDamage lands every 0.5 s; while inside,
				// damageTime is reset to damageDur from now. With damageDur 10 and dotDamage 1,
				// leaving at t=20 leaves ticks running to t=30: about 20 more points.
				if(!(damageTime<=Time.time)){
					if(ticker<Time.time){
						if(operableTarget)sendDamage(operableTarget, dotDamage);
						ticker = Time.time+.5f;
					}
				
					if(canDamage)damageTime = damageDur+Time.time;
				}
				
				// A full hit lands at most once per damageDelay, and only while the target is
				// inside.
				if(canDamage && !(delayTime>=Time.time)){
					if(operableTarget)sendDamage(operableTarget, damage);
					delayTime = damageDelay+Time.time;
				}
			}
			
			// In a hazard zone, a vehicle left without a driver stops being the target, so later
			// frames fall through to the player branch.
			if(hazardZone && playerTarget && operableTarget.getDriver()==null){
				operableTarget = null;
			}
		}else if(playerTarget && playerTarget.teamID!=teamID){
			if(!(damageTime<=Time.time)){
				if(ticker<Time.time){
					if(playerTarget)sendDamage(playerTarget, dotDamage);
					ticker = Time.time+.5f;
				}
				
				if(canDamage)damageTime = damageDur+Time.time;
			}
			
			if(canDamage && !(delayTime>=Time.time)){
				if(playerTarget)sendDamage(playerTarget, damage);
				delayTime = damageDelay+Time.time;
			}
		}
			
		// With no target left, the zone disarms until a new entry.
		if(playerTarget==null) canDamage = false;
		
	}
	
	public virtual void OnTriggerEnter(Collider other) {
		Transform newTransform = other.transform;
		if(newTransform.root)newTransform = newTransform.root;
		// A hit on any child collider resolves to the owning player, so every limb counts as that
		// player.
		PlayerController playerController = RCUtils.findPlayerControllerParent(other.transform);
		if(playerController){
			newTransform = playerController.transform;
			if(newTransform==null)return;
			
			// Damage is applied only by the client that owns the player; other clients only show
			// the burn effect for type 10.
			if(playerController.networkPlayerScript.isMine()){
				// An entry while already armed, such as a second collider of the same body, is
				// ignored.
				if(canDamage)return;
				
				if(hazardZone){
					// Hazard zones hit only other teams. Same-team players are still recorded, but
					// Update checks team and skips them.
					if(playerController.teamID!=teamID){
						GameControllerScript.printMessage(Language.getText("Messages", "Entered Restricted Area"), Color.red);
						sendDamage(playerController, damage);
					}
				}else{
					if(canDamage)return;
				
					sendDamage(playerController, damage);
				}
				
				playerTarget = playerController;
				damageTime = damageDur+Time.time;
				delayTime = damageDelay+Time.time;
				
				canDamage = true;
			}else if(type==10){
				playerController.theCharacter.OnBurnPlayer();
			}
		
			return;
		}
		
		if(newTransform){
			// The operable is looked up on the root of the collider's hierarchy; its local driver
			// is then treated as the target.
			OperableController operable = newTransform.GetComponent<OperableController>();
			if(operable){
				PlayerController driver = operable.getDriver();
				if(driver && driver.networkPlayerScript.isMine()){
					if(canDamage)return;
				
					if(hazardZone){
						if(driver.teamID!=teamID){
							GameControllerScript.printMessage(Language.getText("Messages", "Entered Restricted Area"), Color.red);
							sendDamage(operable, damage);
						}
					}else{
						if(canDamage)return;
				
						sendDamage(operable, damage);
					}
						
					playerTarget = driver;
					operableTarget = operable;
					
					damageTime = damageDur+Time.time;
					delayTime = damageDelay+Time.time;
				
					canDamage = true;
				}
				
				return;
			}
		}
	}
	
	public virtual void OnTriggerExit(Collider other) {
		Transform newTransform = other.transform;
		if(newTransform.root)newTransform = newTransform.root;
		
		PlayerController playerController = RCUtils.findPlayerControllerParent(other.transform);
		if(playerController){
			newTransform = playerController.transform;
			if(newTransform==null)return;
			
			// Only the recorded target leaving disarms the zone; other players leaving change
			// nothing.
			if(playerTarget && newTransform==playerTarget.transform)canDamage = false;
			return;
		}
		
		if(newTransform){
			OperableController operable = newTransform.GetComponent<OperableController>();
			if(operable){
				PlayerController driver = operable.getDriver();
				if(driver && driver.networkPlayerScript.isMine())canDamage = false;
				return;
			}
		}
	}
	
	public virtual void sendDamage(PlayerController player, int aDamage){
		if(player==null)return;
		// Hazard damage is credited to the victim's own ID under "KillZone" with type -2.
		// Otherwise damage is sent only when begin supplied an attacker ID of 0 or more.
		if(hazardZone){
			player.applyPlayerDamage(aDamage, "KillZone", player.networkPlayerScript.playerID, -2);
		}else if(attackerID>-1){
			LogMgr.Log("<color=blue>Apply Damage over Time</color>");
			Player aPlayer = ClientScript.players[attackerID];
			player.applyPlayerDamage(aDamage, "", attackerID, type);
		}
	}
	
	public virtual void sendDamage(OperableController operable, int aDamage){
		if(operable==null)return;
		// Vehicle damage is scaled by ten, so a damage of 5 becomes 50.
		aDamage = aDamage * 10;
		if(hazardZone){
			operable.applyDamage(aDamage, "KillZone", ClientScript.serverID, -2);
		}else if(attackerID>=0){
			Player aPlayer = ClientScript.players[attackerID];
			PlayerController driver = operable.getDriver();
			operable.applyDamage(aDamage, "", attackerID, type);
		}
	}
}
