/*
 * Runs a bomb site objective for the local client. OnTriggerEnter and OnTriggerExit record whether
 * the local player stands in the site, and Update turns a held "Perform Action" key into timed
 * planting or defusing. Progress is shared through the ObjectiveObject's numeric state, which the
 * log strings name as 0 rest, 1 arming, 2 planted, 3 defusing, 4 defused and 5 exploded.
 * OnStateChanged and OnNetworkAwake map that state to which site objects are shown, and
 * OnStateChanged also plays the announcements. canPlant and playerID are only set by the trigger
 * handlers, so Update does nothing until the local player has entered.
 */
using UnityEngine;

[System.Serializable]
public class DetonationSiteScript : MonoBehaviour
{
	/// <summary>
	/// When true, only the player whose id equals SearchAndDestroy_GameMode.bombCarrier can plant.
	/// When false, any member of the attacking team can plant, as long as
	/// GameModeController.objectivesActive is below 1.
	/// </summary>
	public bool needBombCarrier = true;
	
	/// <summary>
	/// Seconds the action key must be held, both to plant and to defuse.
	/// </summary>
	public float plantDelay = 2;

	public ObjectiveObject objective;

	public GameObject explosionEffects;
	public GameObject detonationSite;
	public GameObject plantingSite;

	public AudioClip[] targetDestroyed;
	public AudioClip[] plantingAudio;

	public AudioSource callOutAudio;

	/// <summary>
	/// -1 means no local player is in the site. Otherwise it holds the id of the player who
	/// entered, which is compared against bombCarrier.
	/// </summary>
	private int playerID = -1;
	
	/// <summary>
	/// Despite its name, this holds the deadline of the current plant or defuse hold, set to
	/// Time.time plus plantDelay.
	/// </summary>
	private float plantStart;

	private bool canPlant;
	private bool isPlanting;
	private bool isDefusing;
	private bool isPlanted;
	private bool playerEntered;

	/// <summary>
	/// Makes sure the reset to state 0 is sent only once per interrupted plant. OnStateChanged
	/// clears it whenever the state becomes non-zero.
	/// </summary>
	private bool sendStateOnce;

	public void Start ()
	{
		// Replaces any Inspector-assigned references with the components found on this same
		// object.
		callOutAudio = (AudioSource)transform.GetComponent(typeof(AudioSource));
		objective = (ObjectiveObject)transform.GetComponent(typeof(ObjectiveObject));

		canPlant = false;
	}

	public void Update ()
	{
		// Inactive means nothing is planted yet, so this branch handles planting. The Activated
		// branch further down handles defusing.
		if (objective.objectiveState == ObjectiveState.Inactive)
		{
			if (canPlant) {
				if (needBombCarrier)
				{
					if (SearchAndDestroy_GameMode.bombCarrier == playerID)
					{
						if (InputMapper.GetKeyDown ("Perform Action"))
						{
							// Example: with plantDelay 2 and the key pressed at Time.time 10,
							// plantStart is 12. Planting completes on the first frame after 12 in
							// which the key is still held.
							plantStart = Time.time + plantDelay;
							isPlanting = true;
							isPlanted = false;
							
							objective.setState (1);
						}
						
						// Progress needs the objective in state 1, isPlanting set, and the key
						// still down. Releasing the key early falls through to the else-if below.
						if (objective.state == 1 && isPlanting && InputMapper.GetKey ("Perform Action")) {
							if (plantStart < Time.time) {
								isPlanting = false;
								isPlanted = true;
								
								objective.setState (2);
								objective.activateObjective ();
							} else {
								// ^0 is replaced by the seconds left, rounded up, so 1.2 s
								// remaining shows as 2.
								GameControllerScript.printMessage(Language.getText("Game Mode", "Planting...^0").Replace ("^0", Mathf.Ceil(plantStart - Time.time).ToString ()), Color.red);
							}
						}
						else if (!isPlanted && objective.state != 0 && !sendStateOnce) {
							// A plant that ended before completion sends state 0 just once, not
							// once per frame.
							sendStateOnce = true;
							
							isPlanting = false;
							
							objective.setState (0);
						}
					}
				} else {
					// Without a carrier requirement, only the attacking team may plant, and only
					// while no objective is already active.
					if (ClientScript.theInstance.getAttackingTeam () == ClientScript.teamID && GameModeController.objectivesActive < 1) {
						
						if (InputMapper.GetKeyDown ("Perform Action"))
						{
							plantStart = Time.time + plantDelay;
							isPlanting = true;
							isPlanted = false;
							
							objective.setState (1);
						}
						
						if (objective.state == 1 && isPlanting && InputMapper.GetKey ("Perform Action")) {
							if (plantStart < Time.time) {
								isPlanting = false;
								isPlanted = true;
								
								objective.setState (2);
								objective.activateObjective ();
							} else {
								GameControllerScript.printMessage(Language.getText("Game Mode", "Planting...^0").Replace ("^0", Mathf.Ceil(plantStart - Time.time).ToString ()), Color.red);
							}
						}
						else if (isPlanting && !isPlanted && objective.state != 0 && !sendStateOnce) {
							sendStateOnce = true;
							
							isPlanting = false;
							
							objective.setState (0);
						}
					}
				}
			}
		} else if (objective.objectiveState == ObjectiveState.Activated && ClientScript.theInstance.getDefendingTeam () == ClientScript.teamID && canPlant )
		{
			if (InputMapper.GetKeyDown ("Perform Action"))
			{
				// plantStart is reused here as the defuse deadline.
				plantStart = Time.time + plantDelay;
				isDefusing = true;
				
				objective.setState (3);
			} else if (InputMapper.GetKeyUp ("Perform Action"))
			{
				// Releasing the key stops the defuse. Pressing again restarts the full plantDelay.
				isDefusing = false;
			}
			
			if ( InputMapper.GetKey("Perform Action") && isDefusing ) {
				if (plantStart < Time.time)
				{
					isDefusing = false;
					
					objective.setState (4);
					objective.cancelObjective ();
					
				} else
				{
					GameControllerScript.printMessage(Language.getText("Game Mode", "Defusing...^0").Replace ("^0", Mathf.Ceil(plantStart - Time.time).ToString ()), Color.red);
				}
			}
		}
	}

	/// <summary>
	/// Clears presence and the planted flag only. isPlanting, isDefusing and the objective state
	/// are left as they are.
	/// </summary>
	public void resetSite ()
	{
		canPlant = false;
		playerID = -1;
		isPlanted = false;
	}
	
	public void OnNetworkAwake ()
	{
		// Rebuilds the visuals from the current state without playing the audio that
		// OnStateChanged plays. States 2 to 4 only log and leave the objects unchanged.
		if (objective.state == 0)
		{
			LogMgr.Log ("Site at rest");
			
			explosionEffects.SetActive (false);
			detonationSite.SetActive (true);
			plantingSite.SetActive (false);
		}
		if (objective.state == 1)
		{
			LogMgr.Log ("Bomb Being Armed");
			
			explosionEffects.SetActive (false);
			detonationSite.SetActive (false);
			plantingSite.SetActive (true);	
		}
		if (objective.state == 2)
		{
			LogMgr.Log ("Bomb Planted");
		}
		if (objective.state == 3)LogMgr.Log ("Bomb being defused");
		if (objective.state == 4)	LogMgr.Log ("Bomb defused");
		if (objective.state == 5)
		{
			LogMgr.Log ("Bomb exploded");
			
			explosionEffects.SetActive (true);
			detonationSite.SetActive (false);
			plantingSite.SetActive (false);
		}
	}
	public void OnStateChanged ()
	{
		// Any non-zero state re-arms the one-time reset used in Update.
		if (objective.state != 0)	sendStateOnce = false;
		
		if (objective.state == 0)
		{
			LogMgr.Log ("Site at rest");
			
			explosionEffects.SetActive (false);
			detonationSite.SetActive (true);
			plantingSite.SetActive (false);
		}
		if (objective.state == 1)
		{
			// The second argument to GlobalAudio.play is 1 for team 1 and 0 for every other team.
			// The same split is used for each announcement below.
			if (ClientScript.teamID == 1)
			{
				GlobalAudio.play(12, 1);
			} else
			{
				GlobalAudio.play(12, 0);
			}
			
			LogMgr.Log ("Bomb Being Armed");
			
			explosionEffects.SetActive (false);
			detonationSite.SetActive (false);
			plantingSite.SetActive (true);	
		}
		if (objective.state == 2)
		{
			if (ClientScript.teamID == 1)
			{
				GlobalAudio.play(14, 1);
			} else
			{
				GlobalAudio.play(14, 0);
			}
			LogMgr.Log ("Bomb Planted");
		}
		if (objective.state == 3)LogMgr.Log ("Bomb being defused");
		if (objective.state == 4)
		{
			LogMgr.Log ("Bomb defused");
			if (ClientScript.teamID == 1)
			{
				GlobalAudio.play(15, 1);
			} else
			{
				GlobalAudio.play(15, 0);
			}
		}
		if (objective.state == 5)
		{
			LogMgr.Log ("Bomb exploded");
			if (ClientScript.teamID == 1)
			{
				GlobalAudio.play(13, 1);
			} else
			{
				GlobalAudio.play(13, 0);
			}
			
			explosionEffects.SetActive (true);
			detonationSite.SetActive (false);
			plantingSite.SetActive (false);
		}
	}
	public void OnObjectiveActivated ()
	{
	}
	public void OnObjectiveCompleted ()
	{
		// Completion moves the site to state 5, which shows the explosion, and clears canPlant so
		// no more input is handled.
		objective.setState (5);
		canPlant = false;
	}

	public void OnTriggerEnter ( Collider other ) {
		// Trigger colliders on other objects are ignored, so only solid colliders count as
		// entering.
		if (other.isTrigger)
			return;
		
		PlayerController currentPlayer = null;
		currentPlayer = RCUtils.findPlayerControllerParent (other.transform);
		
		// If the local client is not in the game, an entering player is treated as exiting, which
		// clears the site state.
		if (!ClientScript.playerIsInGame () && currentPlayer) {
			playerEntered = false;
			playerExit (currentPlayer);
		} else if (currentPlayer && currentPlayer.networkPlayerScript.isMine())
		{
			// Stops a second collider of the same player from registering again.
			if (playerEntered)
				return;

			// These checks only decide which prompt is shown. Registration and canPlant below
			// happen for any local player.
			if (objective.objectiveState != ObjectiveState.Activated)
			{
				if (needBombCarrier)
				{
					if (SearchAndDestroy_GameMode.bombCarrier == currentPlayer.networkPlayerScript.playerID) {
						GameControllerScript.printMessage(Language.getText("Game Mode", "Hold 'E' to Plant Bomb"), Color.red);
					}
				} else
				{
					if (GameModeController.objectivesActive < 1 && ClientScript.theInstance.getAttackingTeam () == ClientScript.teamID) {
						GameControllerScript.printMessage(Language.getText("Game Mode", "Hold 'E' to Plant Bomb"), Color.red);
					}
				}
			} else if (objective.objectiveState == ObjectiveState.Activated && ClientScript.theInstance.getAttackingTeam () != ClientScript.teamID) {
				GameControllerScript.printMessage(Language.getText("Game Mode", "Hold 'E' to Defuse Bomb"), Color.red);
			}
			
			objective.registerPlayer(currentPlayer.networkPlayerScript.playerID);
			playerID = currentPlayer.networkPlayerScript.playerID;
			
			canPlant = true;
			playerEntered = true;
		}
	}
	
	public void OnTriggerExit ( Collider other ) {
		if (other.isTrigger)
			return;
		
		PlayerController currentPlayer = RCUtils.findPlayerControllerParent (other.transform);
		
		// Only the local player's exit clears the site.
		if (currentPlayer && currentPlayer.networkPlayerScript.isMine())
			playerExit (currentPlayer);
	}
	
	public void playerExit ( PlayerController player) {
		playerID = -1;

		canPlant = false;
		
		if (objective && objective != null)	objective.unregisterPlayer(player.networkPlayerScript.playerID);

		playerEntered = false;

		// Leaving mid-plant resets the objective to 0. Leaving mid-defuse only clears canPlant,
		// which also stops the defuse branch in Update.
		if (isPlanting) {
			isPlanting = false;
			
			objective.setState (0);
		}
	}
}
