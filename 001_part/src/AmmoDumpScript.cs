/*
 * Runs a supply depot trigger that refills the local player's ammo, either on foot or in a vehicle
 * they drive. OnTriggerEnter records the entering local player (and their vehicle) in shared
 * fields, sets canGrab and calls reloadAmmo. reloadAmmo checks team ownership and a five-second
 * cooldown, then asks the server over RPC to refill. OnNetworkAwake and OnStateChanged map the
 * networked spawnable state onto controllingTeam and the HUD marker, which is what reloadAmmo's
 * team check reads.
 */
using UnityEngine;

[System.Serializable]
public class AmmoDumpScript : MonoBehaviour {
	/// <summary>
	/// Selects which visitors can grab ammo: Infantry for players on foot, Vehicle for driven
	/// vehicles, All for both.
	/// </summary>
	public RefillType ammoType;
	public bool instantRefill;
	/// <summary>
	/// Time.time after which the next refill may be requested; reloadAmmo sets it.
	/// </summary>
	private float nextReload;
	/// <summary>
	/// Set only on trigger entry by a matching local visitor and cleared on their exit; reloadAmmo
	/// does nothing while it is false.
	/// </summary>
	private bool canGrab;
	private OperableController operable;
	private PlayerController player;
	public SpawnableObject spawnable;
	public ControllingTeam controllingTeam = ControllingTeam.Neutral;
	public HUDObject hudObject;
	public AudioClip reloadAudio;
	private AudioSource theAudio;
	
	/// <summary>
	/// Clears the HUD marker letter so the depot's marker shows no letter.
	/// </summary>
	public virtual void Awake () {
		hudObject.letter = string.Empty;
	}
	
	public virtual void Start () {
		// Reuses an existing AudioSource or adds one, so theAudio is set before reloadAmmo plays
		// it.
		if (!gameObject.GetComponent(typeof(AudioSource))) {
			theAudio = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
		} else {
			theAudio = (AudioSource)gameObject.GetComponent(typeof(AudioSource));
		}
		// Full 3D blend makes the reload sound come from the depot's position.
		theAudio.spatialBlend = 1f;
		// Depots that serve infantry or everyone use shared clip 1 and vehicle-only depots use
		// clip 0; reloadAudio keeps its Inspector value for any other type.
		if (ammoType == RefillType.Infantry || ammoType == RefillType.All) {
			reloadAudio = SharedAssetManager.audioClips[1];
		} else if (ammoType == RefillType.Vehicle) {
			reloadAudio = SharedAssetManager.audioClips[0];
		}
		theAudio.clip = reloadAudio;
	}
	
	public virtual void reloadAmmo () {
		if (canGrab && player) {
			// Team 0 passes on a Team1 depot, team 1 on a Team2 depot, and any player passes when
			// the depot is Neutral; everyone else gets the enemy message.
			if ((player.networkPlayerScript.teamID == 0 && controllingTeam == ControllingTeam.Team1) || (player.networkPlayerScript.teamID == 1 && controllingTeam == ControllingTeam.Team2 || controllingTeam == ControllingTeam.Neutral)) {
				// Cooldown gate: a refill at Time.time 10 sets nextReload to 15, so requests
				// before then are ignored.
				if (nextReload < Time.time) {
					// A player with no operable is on foot and gets the foot refill, identified by
					// this client's server ID.
					if (player.operable == null) {
						if (ammoType == RefillType.Infantry || ammoType == RefillType.All) {
							NetworkFunctions.network.RPC(GameNetworkCommand.RefilAmmoFoot, RPCMode.Server, new object[] {ClientScript.serverID});
						}
					}
					if (!(player.operable == null)) {
						if (ammoType == RefillType.Vehicle || ammoType == RefillType.All) {
							// Reads the operable field stored by OnTriggerEnter, not
							// player.operable. Returning here also skips the sound and leaves the
							// cooldown unchanged.
							if (operable.dontRefillAmmo) {
								return;
							}
							NetworkFunctions.network.RPC(GameNetworkCommand.RefilAmmoVehicle, RPCMode.Server, new object[] {operable.spawnable.id});
						}
					}
					// Sound and cooldown follow any passing request, even when neither refill
					// branch matched the ammo type.
					theAudio.Play();
					nextReload = Time.time + 5;
				}
			} else {
				GameControllerScript.printMessage(Language.getText("Messages", "Supply depot controlled by enemy"), Color.red);
			}
		}
	}
	
	public virtual void OnNetworkAwake () {
		// State 0 is neutral with an empty progress bar; states 1 and 2 give Team1 or Team2 a full
		// bar. Any other state keeps the previous team.
		if (spawnable.state == 0) {
			if (hudObject) {
				hudObject.progress = 0;
			}
			controllingTeam = ControllingTeam.Neutral;
		}
		if (spawnable.state == 1) {
			if (hudObject) {
				hudObject.progress = 1;
			}
			controllingTeam = ControllingTeam.Team1;
		}
		if (spawnable.state == 2) {
			if (hudObject) {
				hudObject.progress = 1;
			}
			controllingTeam = ControllingTeam.Team2;
		}
		if (hudObject) {
			hudObject.curTeam = controllingTeam;
		}
	}
	
	/// <summary>
	/// Repeats the OnNetworkAwake mapping so later state changes update the team and the HUD marker
	/// the same way.
	/// </summary>
	public virtual void OnStateChanged () {
		if (spawnable.state == 0) {
			if (hudObject) {
				hudObject.progress = 0;
			}
			controllingTeam = ControllingTeam.Neutral;
		}
		if (spawnable.state == 1) {
			if (hudObject) {
				hudObject.progress = 1;
			}
			controllingTeam = ControllingTeam.Team1;
		}
		if (spawnable.state == 2) {
			if (hudObject) {
				hudObject.progress = 1;
			}
			controllingTeam = ControllingTeam.Team2;
		}
		if (hudObject) {
			hudObject.curTeam = controllingTeam;
		}
	}
	
	public virtual void OnTriggerEnter (Collider other) {
		// The vehicle lookup uses the collider's root transform, while the player search starts
		// from the collider itself.
		Transform root = other.transform;
		if ((bool)root.root) {
			root = root.root;
		}
		PlayerController playerController = RCUtils.findPlayerControllerParent(other.transform);
		OperableController vehicle = (OperableController)root.GetComponent(typeof(OperableController));
		// Only the local player counts. The on-foot case is tested first, so a collider with a
		// player controller parent never reaches the vehicle branch.
		if (playerController && playerController.networkPlayerScript.isMine()) {
			player = playerController;
			if (ammoType == RefillType.Infantry || ammoType == RefillType.All) {
				canGrab = true;
				reloadAmmo();
			}
		} else if (vehicle) {
			PlayerController driver = vehicle.getDriver();
			// A vehicle counts only when its driver is the local player; both are stored so
			// reloadAmmo can use them.
			if (driver && driver.networkPlayerScript.isMine()) {
				operable = vehicle;
				player = driver;
				if (ammoType == RefillType.Vehicle || ammoType == RefillType.All) {
					canGrab = true;
					reloadAmmo();
				}
			}
		}
	}
	
	public virtual void OnTriggerExit (Collider other) {
		Transform root = other.transform;
		if ((bool)(root.root)) {
			root = root.root;
		}
		PlayerController playerController = RCUtils.findPlayerControllerParent(other.transform);
		OperableController vehicle = (OperableController)root.GetComponent(typeof(OperableController));
		// When the local player on foot leaves, grabbing stops and the stored player is dropped.
		if (playerController && playerController.networkPlayerScript.isMine()) {
			canGrab = false;
			player = null;
		} else if (vehicle) {
			operable = vehicle;
			player = null;
			PlayerController driver = vehicle.getDriver();
			if (driver && driver.networkPlayerScript.isMine()) {
				canGrab = false;
			}
		}
	}
}
