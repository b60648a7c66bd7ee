/*
 * Runs one capture zone shared by a server and its clients: the server counts registered players
 * per team, moves blue and red progress toward completion once per second and publishes it through
 * the synced values slots, while each client predicts the same progress locally, tints indicators
 * and drives the HUD. Entry and exit of the local player are detected by Unity trigger callbacks
 * and turned into registerPlayer and unregisterPlayer calls, which feed the per-team counts the
 * server reads. State changes arriving from the objective base class repaint lights, resupply
 * points and HUD and play capture audio. Every instance adds itself to the static controlPoints
 * list in OnNetworkAwake and leaves it in OnDestroy, so evaluateAll only reaches points that have
 * woken up.
 */
using System;
using System.Collections;

[Serializable]
public class ControlPoint : ObjectiveObject
{
	/// <summary>
	/// First collider on this object's own GameObject, found in OnNetworkAwake; closeControlPoint
	/// and openControlPoint toggle it to stop or allow entry.
	/// </summary>
	private UnityEngine.Collider m_collider;

	/// <summary>
	/// Renderers recoloured white, blue or red to show ownership; indicatorLights is rebuilt in
	/// OnNetworkAwake to match this array index for index.
	/// </summary>
	public UnityEngine.Renderer[] teamIndicators;

	/// <summary>
	/// One slot per teamIndicators entry holding the Light on that renderer's GameObject, or null
	/// when it has none; every colour loop checks the index and null before use.
	/// </summary>
	public UnityEngine.Light[] indicatorLights;

	public string captureName;

	/// <summary>
	/// Each entry's localObject receives the controlling team as its state whenever OnNetworkAwake
	/// or OnStateChanged runs.
	/// </summary>
	public ArenaObject[] resupplyPoints;

	public ControllingTeam controllingTeam = ControllingTeam.Neutral;

	public UnityEngine.Texture2D hudTextureNeutral;

	public UnityEngine.Texture2D hudTextureTarget;

	public HUDObject hudObject;

	[NonSerialized]
	public static System.Collections.Generic.List<ControlPoint> controlPoints = new System.Collections.Generic.List<ControlPoint>();

	public bool kingOfTheHill;

	public bool allowOperable = true;

	public UnityEngine.Light theLight;

	/// <summary>
	/// Local progress counters in whole steps, raised or lowered by at most one per second through
	/// addPerSecond and subtractPerSecond and capped against
	/// ObjectiveBased_GameMode.completionTime; the server copies them to values[3] (blue) and
	/// values[4] (red).
	/// </summary>
	public int blueProgress;

	public int redProgress;

	public int[] regPlayers;

	/// <summary>
	/// Transform and PlayerController of the local player currently registered in this zone, set by
	/// OnTriggerEnter and cleared by playerExit.
	/// </summary>
	public UnityEngine.Transform thePlayer;

	private int theTeam = -1;

	private bool playerDead;

	public bool playerEntered;

	public bool activated;

	/// <summary>
	/// Time before which no progress step may happen; shared by adding and subtracting, so only one
	/// counter changes per second.
	/// </summary>
	private float tick;

	/// <summary>
	/// Earliest time the server may publish progress again, keeping syncs at least 2.5 seconds
	/// apart.
	/// </summary>
	private float nextSyncCheck;

	[NonSerialized]
	public static string PushModeObjectName = "PushMap_GameMode";

	[NonSerialized]
	public static string[] CountrolPointTags =  new string[]
		{
			"CapturePoint_A",
			"CapturePoint_B",
			"CapturePoint_C",
			"CapturePoint_D",
			"CapturePoint_E"
		};

	/// <summary>
	/// Enabled trigger collider whose bounds the client watches for growth; found lazily by
	/// findTrigger.
	/// </summary>
	private UnityEngine.Collider trigger;

	/// <summary>
	/// Squared length of the trigger's bounds size when first measured, used as the baseline for
	/// the growth check.
	/// </summary>
	private float originalSize;

	/// <summary>
	/// Time of the last growth check, so the check runs at most every two seconds; the counter
	/// counts oversized samples and is set to -1 to stop after reporting.
	/// </summary>
	private float controlPointHackTime;

	private int controlPointHackCounter;

	private PushMap_GameMode pushMapGameMode;

	/// <summary>
	/// Until this time the local player cannot re-enter on foot; playerDied sets it two seconds
	/// ahead.
	/// </summary>
	private float ignoreEntry = -10f;

	public PlayerController player;

	/// <summary>
	/// Restarts the zone evaluation for the given player on every registered point; the truthiness
	/// check skips entries whose Unity object has been destroyed but is still in the list.
	/// </summary>
	public static void evaluateAll(
		PlayerController p)
	{
		System.Collections.IEnumerator enumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(controlPoints);
		while (enumerator.MoveNext())
		{
			var item = (ControlPoint)Boo.Lang.Runtime.RuntimeServices.Coerce(enumerator.Current, typeof(ControlPoint));
			if (item)
			{
				item.StartCoroutine(item.evaluate(p));
				UnityScript.Lang.UnityRuntimeServices.Update(enumerator, item);
			}
		}
	}

	/// <summary>
	/// Forces a fresh enter or exit for a player already registered here: the player is released,
	/// the trigger is switched off and on across frames so Unity reports overlaps again, and after
	/// two more frames the result decides which handler runs. If player was set back to p during
	/// those frames OnTriggerEnter is called, otherwise OnTriggerExit unregisters it; a different p
	/// does nothing.
	/// </summary>
	public virtual System.Collections.IEnumerator evaluate(
		PlayerController p)
	{
		if (p == player)
		{
			playerEntered = false;
			playerExit();
			trigger.enabled = false;
			yield return null;
			yield return null;
			trigger.enabled = true;
			yield return null;
			yield return null;
			
			if (p == player)
			{
				OnTriggerEnter(p.theCharacter.controller);
			}
			else
			{
				OnTriggerExit(p.theCharacter.controller);
			}
		}
	}

	public override void OnDestroy()
	{
		// Must leave the static registry here, or evaluateAll would keep touching a destroyed
		// point.
		controlPoints.Remove(this);
		
		if (hudObject)
		{
			UnityEngine.Object.Destroy(hudObject.gameObject);
		}
	}

	public override void OnUpdate()
	{
		// Servers compute progress; clients only predict and display it, then run the trigger size
		// check below.
		if (NetworkFunctions.network.isServer)
		{
			networkUpdate();
		}
		else if (NetworkFunctions.network.isClient)
		{
			clientUpdate();
			
			{
				if (trigger != null)
				{
					// Every two seconds compares the trigger's squared bounds size with the
					// baseline; a sample over 1.25 times the baseline raises the counter, and the
					// sixth such sample reports once and sets the counter to -1 so no further
					// reports follow. Samples need not be consecutive, since normal sizes do not
					// reset the counter.
					if (trigger.gameObject.activeInHierarchy &&
						UnityEngine.Time.time - controlPointHackTime > 2.0f)
					{
						controlPointHackTime = UnityEngine.Time.time;
						if (originalSize == 0)
						{
							originalSize = trigger.bounds.size.sqrMagnitude;
						}
						if (originalSize > 0)
						{
							if (controlPointHackCounter >= 0)
							{
								if (trigger.bounds.size.sqrMagnitude > (originalSize * 1.25f))
								{
									controlPointHackCounter++;
									if (controlPointHackCounter > 5)
									{
										controlPointHackCounter = -1;
										MSConnectionClientSide.theInstance.kickAntiHack(DataPointType.ControlPointHack);
									}
								}
							}
						}
					}
				}
				else
				{
					findTrigger();
				}
			}
		}
	}

	private UnityEngine.Collider[] colliders;
	/// <summary>
	/// Picks the first enabled trigger among the colliders gathered in OnNetworkAwake and records
	/// its baseline size; nothing changes when the array is null or empty, so OnUpdate keeps
	/// retrying.
	/// </summary>
	public virtual void findTrigger()
	{
		UnityEngine.Collider c = null;
		if (colliders != null && colliders.Length > 0)
		{
			System.Collections.IEnumerator enumerator = colliders.GetEnumerator();
			while (enumerator.MoveNext())
			{
				c = (UnityEngine.Collider)enumerator.Current;
				if (c != null && c.enabled && c.isTrigger)
				{
					trigger = c;
					originalSize = trigger.bounds.size.sqrMagnitude;
					break;
				}
			}
		}
	}

	public virtual void networkUpdate()
	{
		if (NetworkFunctions.network.isServer)
		{
			// In push mode the point's tag decides which thresholds apply; in other modes the team
			// with more registered players first drains the other side's progress and only then
			// builds its own, and equal counts change nothing.
			if (ServerScript.gameSessions[0].gameMode.objectName == PushModeObjectName)
			{
				string tag = tagName;

				if (tag == CountrolPointTags[0])
				{
					serverPushControl(0, 1);
				}
				else if (tag == CountrolPointTags[1])
				{
					serverPushControl(1, 2);
				}
				else if (tag == CountrolPointTags[2])
				{
					serverPushControl(2, 3);
				}
				else if (tag == CountrolPointTags[3])
				{
					serverPushControl(3, 4);
				}
				else if (tag == CountrolPointTags[4])
				{
					serverPushControl(4, 5);
				}
			}
			else if (getRegistrationCount(0) > getRegistrationCount(1))
			{
				if (redProgress > 0)
				{
					subtractPerSecond(4);
				}
				else if (blueProgress < ObjectiveBased_GameMode.completionTime)
				{
					addPerSecond(3);
				}
				syncProgress();
			}
			else if (getRegistrationCount(1) > getRegistrationCount(0))
			{
				if (blueProgress > 0)
				{
					subtractPerSecond(3);
				}
				else if (redProgress < ObjectiveBased_GameMode.completionTime)
				{
					addPerSecond(4);
				}
				syncProgress();
			}

			// Activation needs full progress, at least one registered player of that team and the
			// team not already holding the point; the first registered player is passed as the
			// activator. Once activated, the objective is cancelled when the owner's progress
			// falls to 2 or less while the other team is inside.
			if (objectiveState != ObjectiveState.Activated)
			{
				if(state != (int)State.Team2 && redProgress >= ObjectiveBased_GameMode.completionTime && getRegistrationCount (1) > 0)
				{
					activateObjective(getRegistrationList(1)[0]);
					NetworkFunctions.theInstance.logToClient("Red Activate on Server");
					LogMgr.Log("Red Activate on Server");
				}
				else if(state != (int)State.Team1 && blueProgress >= ObjectiveBased_GameMode.completionTime && getRegistrationCount (0) > 0)
				{
					activateObjective(getRegistrationList(0)[0]);
					NetworkFunctions.theInstance.logToClient("Blue Activate on Server");
					LogMgr.Log("Blue Activate on Server");
				}
			}
			else if(objectiveState == ObjectiveState.Activated)
			{
				if(state == (int)State.Team2 && redProgress <= 2 && getRegistrationCount(0) > 0)
				{
					cancelObjective(getRegistrationList(0)[0]);
					NetworkFunctions.theInstance.logToClient("Cancel on Server");
					LogMgr.Log("Cancel on Server");
				}
				else if(state == (int)State.Team1 && blueProgress <= 2 && getRegistrationCount(1) > 0)
				{
					cancelObjective(getRegistrationList(1)[0]);
					NetworkFunctions.theInstance.logToClient("Cancel on Server");
					LogMgr.Log("Cancel on Server");
				}
			}
		}
	}

	/// <summary>
	/// Push-mode server step that only lets a team work on this point once the game mode's progress
	/// for that team has reached it. Blue needs PushMap_GameMode.blueProgress of at least blue; red
	/// needs PushMap_GameMode.redProgress of at least controlPoints minus red, so for the third tag
	/// (2, 3) with five points blue needs 2 and red needs 5 minus 3 = 2.
	/// </summary>
	public virtual void serverPushControl(int blue, int red)
	{
		if (getRegistrationCount(0) > getRegistrationCount(1))
		{
			// check if blue team is past this capture point
			if (PushMap_GameMode.blueProgress >= blue)
			{
				// blue capturing point
				if (redProgress > 0)
				{
					subtractPerSecond(4);
				}
				else if (blueProgress < ObjectiveBased_GameMode.completionTime)
				{
					addPerSecond(3);
				}
				syncProgress();
			}
		}
		else if (getRegistrationCount(1) > getRegistrationCount(0))
		{
			// check if red team is past this capture point
			if (PushMap_GameMode.redProgress >= (PushMap_GameMode.controlPoints - red))
			{
				// red capturing point
				if (blueProgress > 0)
				{
					subtractPerSecond(3);
				}
				else if (redProgress < ObjectiveBased_GameMode.completionTime)
				{
					addPerSecond(4);
				}
				syncProgress();
			}
		}
	}

	/// <summary>
	/// Client prediction that mirrors networkUpdate: it advances the same local counters and tints
	/// each indicator from white toward the team colour by progress over completionTime, which
	/// Color.Lerp clamps to the range 0 to 1. The HUD is updated only while someone is registered
	/// and one side leads.
	/// </summary>
	public virtual void clientUpdate()
	{
		if (getRegistrationCount(0) > 0 || getRegistrationCount(1) > 0)
		{
			if (hudObject != null)
			{
				if (redProgress > blueProgress)
				{
					hudObject.curTeam = ControllingTeam.Team2;
					hudObject.SetProgress(redProgress / ObjectiveBased_GameMode.completionTime);
				}
				else if (blueProgress > redProgress)
				{
					hudObject.curTeam = ControllingTeam.Team1;
					hudObject.SetProgress(blueProgress / ObjectiveBased_GameMode.completionTime);
				}
			}
		}

		if (GameControllerScript.gameModeController.gameMode.objectName == PushModeObjectName)
		{
			string tag = tagName;
			
			if (tag == CountrolPointTags [0]) {
				clientPushControl(0, 1);
			} else if (tag == CountrolPointTags [1]) {
				clientPushControl(1, 2);
			} else if (tag == CountrolPointTags [2]) {
				clientPushControl(2, 3);
			} else if (tag == CountrolPointTags [3]) {
				clientPushControl(3, 4);
			} else if (tag == CountrolPointTags [4]) {
				clientPushControl(4, 5);
			}
		}
		else
		{
			// The two majority checks are separate ifs but cannot both hold, so at most one team
			// advances per frame.
			if (getRegistrationCount(0) > getRegistrationCount(1))
			{
				if (redProgress > 0)
				{
					subtractPerSecond(4);
					int i;
					for (i = (teamIndicators.Length - 1); i >= 0; i--)
					{
						teamIndicators[i].material.color = UnityEngine.Color.Lerp(UnityEngine.Color.white, UnityEngine.Color.red, redProgress / ObjectiveBased_GameMode.completionTime);
						if (i < indicatorLights.Length && indicatorLights[i] != null)
						{
							indicatorLights[i].color = teamIndicators[i].material.color;
						}
					}
				}
				else if (blueProgress < ObjectiveBased_GameMode.completionTime)
				{
					addPerSecond(3);
					int j;
					for (j = (teamIndicators.Length - 1); j >= 0; j--)
					{
						teamIndicators[j].material.color = UnityEngine.Color.Lerp(UnityEngine.Color.white, UnityEngine.Color.blue, blueProgress / ObjectiveBased_GameMode.completionTime);
						if (j < indicatorLights.Length && indicatorLights[j] != null)
						{
							indicatorLights[j].color = teamIndicators[j].material.color;
						}
					}
				}
			}
			if (getRegistrationCount(1) > getRegistrationCount(0))
			{
				if (blueProgress > 0)
				{
					subtractPerSecond(3);
					int k;
					for (k = (teamIndicators.Length - 1); k >= 0; k--)
					{
						teamIndicators[k].material.color = UnityEngine.Color.Lerp(UnityEngine.Color.white, UnityEngine.Color.blue, blueProgress / ObjectiveBased_GameMode.completionTime);
						if (k < indicatorLights.Length && indicatorLights[k] != null)
						{
							indicatorLights[k].color = teamIndicators[k].material.color;
						}
					}
				}
				else if (redProgress < ObjectiveBased_GameMode.completionTime)
				{
					addPerSecond(4);
					int l;
					for (l = (teamIndicators.Length - 1); l >= 0; l--)
					{
						teamIndicators[l].material.color = UnityEngine.Color.Lerp(UnityEngine.Color.white, UnityEngine.Color.red, redProgress / ObjectiveBased_GameMode.completionTime);
						if (l < indicatorLights.Length && indicatorLights[l] != null)
						{
							indicatorLights[l].color = teamIndicators[l].material.color;
						}
					}
				}
			}
		}

		// Releases the local player when it operates something while operables are not allowed, or
		// operates anything that is not a vehicle; && binds tighter than ||, so each clause is
		// evaluated on its own.
		if (player && player.networkPlayerScript.isMine())
		{
			if (!allowOperable && player.operable || player.operable && !(VehicleController)player.operable.gameObject.GetComponent(typeof(VehicleController)))
			{
				playerExit(player);
			}
		}
	}

	/// <summary>
	/// Client copy of serverPushControl with the same team thresholds, additionally tinting
	/// indicators and their lights toward the team colour as progress changes.
	/// </summary>
	public virtual void clientPushControl(int blue, int red)
	{
		if (getRegistrationCount(0) > getRegistrationCount(1))
		{
			// check if blue team is past this capture point
			if (PushMap_GameMode.blueProgress >= blue)
			{
				// blue capturing point
				if (redProgress > 0)
				{
					subtractPerSecond(4);
					int i;
					for (i = (teamIndicators.Length - 1); i >= 0; i--)
					{
						teamIndicators[i].material.color = UnityEngine.Color.Lerp(UnityEngine.Color.white, UnityEngine.Color.red, redProgress / ObjectiveBased_GameMode.completionTime);
						if (i < indicatorLights.Length && indicatorLights[i] != null)
						{
							indicatorLights[i].color = teamIndicators[i].material.color;
						}
					}
				}
				else if (blueProgress < ObjectiveBased_GameMode.completionTime)
				{
					addPerSecond(3);
					int j;
					for (j = (teamIndicators.Length - 1); j >= 0; j--)
					{
						teamIndicators[j].material.color = UnityEngine.Color.Lerp(UnityEngine.Color.white, UnityEngine.Color.blue, blueProgress / ObjectiveBased_GameMode.completionTime);
						if (j < indicatorLights.Length && indicatorLights[j] != null)
						{
							indicatorLights[j].color = teamIndicators[j].material.color;
						}
					}
				}
			}
		}
		else if (getRegistrationCount(1) > getRegistrationCount(0))
		{
			// check if red team is past this capture point
			if (PushMap_GameMode.redProgress >= (PushMap_GameMode.controlPoints - red))
			{
				// red capturing point
				if (blueProgress > 0)
				{
					subtractPerSecond(3);
					int k;
					for (k = (teamIndicators.Length - 1); k >= 0; k--)
					{
						teamIndicators[k].material.color = UnityEngine.Color.Lerp(UnityEngine.Color.white, UnityEngine.Color.blue, blueProgress / ObjectiveBased_GameMode.completionTime);
						if (k < indicatorLights.Length && indicatorLights[k] != null)
						{
							indicatorLights[k].color = teamIndicators[k].material.color;
						}
					}
				}
				else if (redProgress < ObjectiveBased_GameMode.completionTime)
				{
					addPerSecond(4);
					int l;
					for (l = (teamIndicators.Length - 1); l >= 0; l--)
					{
						teamIndicators[l].material.color = UnityEngine.Color.Lerp(UnityEngine.Color.white, UnityEngine.Color.red, redProgress / ObjectiveBased_GameMode.completionTime);
						if (l < indicatorLights.Length && indicatorLights[l] != null)
						{
							indicatorLights[l].color = teamIndicators[l].material.color;
						}
					}
				}
			}
		}
	}

	public override void OnNetworkAwake()
	{
		// Gathers colliders including inactive children so findTrigger can still locate the
		// trigger later.
		colliders = gameObject.GetComponentsInChildren<UnityEngine.Collider>(true);
		
		// Replaces any assigned lights with the Light found on each indicator, keeping both arrays
		// the same length.
		indicatorLights = new UnityEngine.Light[teamIndicators.Length];
		int i;
		for (i = (teamIndicators.Length - 1); i >= 0; i--)
		{
			indicatorLights[i] = teamIndicators[i].gameObject.GetComponent<UnityEngine.Light>();
		}
		m_collider = (UnityEngine.Collider)gameObject.GetComponent(typeof(UnityEngine.Collider));
		controlPoints.Add(this);
		getControllingTeam();
		
		// Marks the point ready so OnEnable will refresh visuals on later re-enables.
		activated = true;
		if (hudObject)
		{
			LogMgr.LogWarning("OnNetworkAwake");
			// Shows whichever synced progress is larger; equal values leave the HUD unchanged.
			if (values[4] > values[3])
			{
				hudObject.curTeam = ControllingTeam.Team2;
				hudObject.SyncProgress(values[4] / ObjectiveBased_GameMode.completionTime);
				hudObject.SetProgress(values[4] / ObjectiveBased_GameMode.completionTime);
			}
			else if (values[3] > values[4])
			{
				hudObject.curTeam = ControllingTeam.Team1;
				hudObject.SyncProgress(values[3] / ObjectiveBased_GameMode.completionTime);
				hudObject.SetProgress(values[3] / ObjectiveBased_GameMode.completionTime);
			}
		}
		
		SpawnableObject sObj = null;

		foreach (ArenaObject ao in resupplyPoints)
		{
			if (ao && ao.localObject)
			{
				sObj = ao.localObject;
				sObj.setState((int)getControllingTeam());
			}
			else
			{
				LogMgr.LogWarning("Missing localObject in resupplyPoints");
			}
		}
		
		// Only a neutral point copies synced progress into the local counters; held points set
		// only the owner's counter, and only on clients.
		if (state == (int)State.Neutral)
		{
			redProgress = values[4];
			blueProgress = values[3];
			int m;
			for (m = (teamIndicators.Length - 1); m >= 0; m--)
			{
				teamIndicators[m].material.color = UnityEngine.Color.white;
				if (m < indicatorLights.Length && indicatorLights[m] != null)
				{
					indicatorLights[m].color = UnityEngine.Color.white;
				}
			}
			LogMgr.Log("Neutral State");
		}
		
		if (state == (int)State.Capturing)
		{
			LogMgr.Log("Capturing");
		}
		
		if (state == (int)State.Converting)
		{
			LogMgr.Log("Converting");
		}
		
		if (state == (int)State.Contested)
		{
			LogMgr.Log("Contested");
		}
		
		if (state == (int)State.Team1)
		{
			hudObject.curTeam = ControllingTeam.Team1;
			hudObject.SyncProgress(values[3] / ObjectiveBased_GameMode.completionTime);
			hudObject.SetProgress(values[3] / ObjectiveBased_GameMode.completionTime);
			
			if (NetworkFunctions.network.isClient)
			{
				blueProgress = values[3];
				LogMgr.Log("Blue progress set to " + values[3]);
			}
			int d;
			for (d = (teamIndicators.Length - 1); d >= 0; d--)
			{
				teamIndicators[d].material.color = UnityEngine.Color.blue;
				if (d < indicatorLights.Length && indicatorLights[d] != null)
				{
					indicatorLights[d].color = UnityEngine.Color.blue;
				}
			}
			LogMgr.Log("Held by Blue");
		}
		
		if (state == (int)State.Team2)
		{
			hudObject.curTeam = ControllingTeam.Team2;
			hudObject.SyncProgress(values[4] / ObjectiveBased_GameMode.completionTime);
			hudObject.SetProgress(values[4] / ObjectiveBased_GameMode.completionTime);
			
			if (NetworkFunctions.network.isClient)
			{
				redProgress = values[4];
				LogMgr.Log("Red progress set to " + values[4]);
			}
			int r;
			for (r = (teamIndicators.Length - 1); r >= 0; r--)
			{
				teamIndicators[r].material.color = UnityEngine.Color.red;
				if (r < indicatorLights.Length && indicatorLights[r] != null)
				{
					indicatorLights[r].color = UnityEngine.Color.red;
				}
			}
			LogMgr.Log("Held by Red");
		}
	}

	/// <summary>
	/// Reacts to a synced state change: resupply points follow the new controlling team and, when a
	/// team takes the point, its counter is pinned to completionTime and the other zeroed so local
	/// prediction starts from the captured state.
	/// </summary>
	public virtual void OnStateChanged()
	{
		getControllingTeam();
		LogMgr.Log("State Changed: " + state);
		if (hudObject)
		{
			if (values[4] > values[3])
			{
				hudObject.curTeam = ControllingTeam.Team2;
				hudObject.SetProgress(values[4] / ObjectiveBased_GameMode.completionTime);
			}
			else if (values[3] > values[4])
			{
				hudObject.curTeam = ControllingTeam.Team1;
				hudObject.SetProgress(values[3] / ObjectiveBased_GameMode.completionTime);
			}
		}
		
		SpawnableObject sObj = null;
		foreach (ArenaObject ao in resupplyPoints)
		{
			if (ao && ao.localObject)
			{
				sObj = ao.localObject;
				sObj.setState((int)getControllingTeam());
			}
			else
			{
				LogMgr.LogWarning("Missing localObject in resupplyPoints");
			}
		}
		
		if (state == (int)State.Neutral)
		{
			LogMgr.Log("Neutral State");
			int i;
			for (i = (teamIndicators.Length - 1); i >= 0; i--)
			{
				teamIndicators[i].material.color = UnityEngine.Color.white;
				if (i < indicatorLights.Length && indicatorLights[i] != null)
				{
					indicatorLights[i].color = UnityEngine.Color.white;
				}
			}
		}
		
		if (state == (int)State.Capturing)
		{
			LogMgr.Log("Capturing");
		}
		
		if (state == (int)State.Converting)
		{
			LogMgr.Log("Converting");
		}
		
		if (state == (int)State.Contested)
		{
			LogMgr.Log("Contested");
		}
		
		if (state == (int)State.Team1)
		{
			LogMgr.Log("Held by Blue");
			blueProgress = (int)ObjectiveBased_GameMode.completionTime;
			redProgress = 0;
			// Capture audio plays only for the local player's team; the first argument is chosen
			// by captureName, 2 to 6 for Alpha through Echo and 0 for any other name, and the
			// second is the team index.
			if (ClientScript.teamID == 0)
			{
				if (captureName == "Alpha")
				{
					GlobalAudio.play(2, 0);
				}
				else if (captureName == "Bravo")
				{
					GlobalAudio.play(3, 0);
				}
				else if (captureName == "Charlie")
				{
					GlobalAudio.play(4, 0);
				}
				else if (captureName == "Delta")
				{
					GlobalAudio.play(5, 0);
				}
				else if (captureName == "Echo")
				{
					GlobalAudio.play(6, 0);
				}
				else
				{
					GlobalAudio.play(0, 0);
				}
			}
			int k;
			for (k = (teamIndicators.Length - 1); k >= 0; k--)
			{
				teamIndicators[k].material.color = UnityEngine.Color.blue;
				if (k < indicatorLights.Length && indicatorLights[k] != null)
				{
					indicatorLights[k].color = UnityEngine.Color.blue;
				}
			}
			if (hudObject)
			{
				hudObject.SetProgress(1f);
				hudObject.curTeam = ControllingTeam.Team1;
			}
		}
		
		if (state == (int)State.Team2)
		{
			redProgress = (int)ObjectiveBased_GameMode.completionTime;
			blueProgress = 0;
			if (ClientScript.teamID == 1)
			{
				if (captureName == "Alpha")
				{
					GlobalAudio.play(2, 1);
				}
				else if (captureName == "Bravo")
				{
					GlobalAudio.play(3, 1);
				}
				else if (captureName == "Charlie")
				{
					GlobalAudio.play(4, 1);
				}
				else if (captureName == "Delta")
				{
					GlobalAudio.play(5, 1);
				}
				else if (captureName == "Echo")
				{
					GlobalAudio.play(6, 1);
				}
				else
				{
					GlobalAudio.play(0, 1);
				}
			}
			int j;
			for (j = (teamIndicators.Length - 1); j >= 0; j--)
			{
				teamIndicators[j].material.color = UnityEngine.Color.red;
				if (j < indicatorLights.Length && indicatorLights[j] != null)
				{
					indicatorLights[j].color = UnityEngine.Color.red;
				}
			}
			if (hudObject)
			{
				hudObject.SetProgress(1f);
				hudObject.curTeam = ControllingTeam.Team2;
			}
		}
	}

	public override void OnEnable()
	{
		base.OnEnable();
		// Skips the refresh on the server and before OnNetworkAwake or after completion or reset,
		// when activated is false.
		if (!activated || NetworkFunctions.network.isServer)
		{
			return;
		}
		LogMgr.Log("Object Enabled");
		getControllingTeam();
		if (hudObject)
		{
			if (values[4] > values[3])
			{
				hudObject.curTeam = ControllingTeam.Team2;
				hudObject.SyncProgress(values[4] / ObjectiveBased_GameMode.completionTime);
				hudObject.SetProgress(values[4] / ObjectiveBased_GameMode.completionTime);
			}
			else if (values[3] > values[4])
			{
				hudObject.curTeam = ControllingTeam.Team1;
				hudObject.SyncProgress(values[3] / ObjectiveBased_GameMode.completionTime);
				hudObject.SetProgress(values[3] / ObjectiveBased_GameMode.completionTime);
			}
		}
		
		if (state == (int)State.Neutral)
		{
			redProgress = values[4];
			blueProgress = values[3];
			int i;
			for (i = (teamIndicators.Length - 1); i >= 0; i--)
			{
				teamIndicators[i].material.color = UnityEngine.Color.white;
				if (i < indicatorLights.Length && indicatorLights[i] != null)
				{
					indicatorLights[i].color = UnityEngine.Color.white;
				}
			}
			LogMgr.Log("Neutral State");
		}
		
		if (state == (int)State.Capturing)
		{
			LogMgr.Log("Capturing");
		}
		
		if (state == (int)State.Converting)
		{
			LogMgr.Log("Converting");
		}
		
		if (state == (int)State.Contested)
		{
			LogMgr.Log("Contested");
		}
		
		if (state == (int)State.Team1)
		{
			hudObject.curTeam = ControllingTeam.Team1;
			hudObject.SyncProgress(values[3] / ObjectiveBased_GameMode.completionTime);
			hudObject.SetProgress(values[3] / ObjectiveBased_GameMode.completionTime);
			if (NetworkFunctions.network.isClient)
			{
				blueProgress = values[3];
				LogMgr.Log("Blue progress set to " + values[3]);
			}
			int j;
			for (j = (teamIndicators.Length - 1); j >= 0; j--)
			{
				teamIndicators[j].material.color = UnityEngine.Color.blue;
				if (j < indicatorLights.Length && indicatorLights[j] != null)
				{
					indicatorLights[j].color = UnityEngine.Color.blue;
				}
			}
			LogMgr.Log("Held by Blue");
		}
		
		if (state == (int)State.Team2)
		{
			hudObject.curTeam = ControllingTeam.Team2;
			hudObject.SyncProgress(values[4] / ObjectiveBased_GameMode.completionTime);
			hudObject.SetProgress(values[4] / ObjectiveBased_GameMode.completionTime);
			if (NetworkFunctions.network.isClient)
			{
				redProgress = values[4];
				LogMgr.Log("Red progress set to " + values[4]);
			}
			int k;
			for (k = (teamIndicators.Length - 1); k >= 0; k--)
			{
				teamIndicators[k].material.color = UnityEngine.Color.red;
				if (k < indicatorLights.Length && indicatorLights[k] != null)
				{
					indicatorLights[k].color = UnityEngine.Color.red;
				}
			}
			LogMgr.Log("Held by Red");
		}
	}

	/// <summary>
	/// Called for each player registration; only the local player's own registration updates
	/// values[0] and values[1] with the team counts, shows the entry message and plays entry audio,
	/// and only when its team does not already hold the point. The audio index is 7 to 11 for Alpha
	/// through Echo and 1 otherwise.
	/// </summary>
	public virtual void OnPlayerRegistered(
		int playerID)
	{
		LogMgr.Log(string.Concat(new object[]
							{
								playerID,
								" entered ",
								"Blue Team: ",
								getRegistrationCount(0),
								"Red Team: ",
								getRegistrationCount(1)
							}));
		if (ClientScript.playerID == playerID)
		{
			setValue(0, getRegistrationCount(0));
			setValue(1, getRegistrationCount(1));
			GameControllerScript.printMessage(Language.getText("Game Mode", "Entering capture zone"), UnityEngine.Color.red);
			if (ClientScript.teamID == 1 && state != (int)State.Team2)
			{
				if (captureName == "Alpha")
				{
					GlobalAudio.play(7, 1);
				}
				else if (captureName == "Bravo")
				{
					GlobalAudio.play(8, 1);
				}
				else if (captureName == "Charlie")
				{
					GlobalAudio.play(9, 1);
				}
				else if (captureName == "Delta")
				{
					GlobalAudio.play(10, 1);
				}
				else if (captureName == "Echo")
				{
					GlobalAudio.play(11, 1);
				}
				else
				{
					GlobalAudio.play(1, 1);
				}
			}
			else if (ClientScript.teamID == 0 && state != (int)State.Team1)
			{
				if (captureName == "Alpha")
				{
					GlobalAudio.play(7, 0);
				}
				else if (captureName == "Bravo")
				{
					GlobalAudio.play(8, 0);
				}
				else if (captureName == "Charlie")
				{
					GlobalAudio.play(9, 0);
				}
				else if (captureName == "Delta")
				{
					GlobalAudio.play(10, 0);
				}
				else if (captureName == "Echo")
				{
					GlobalAudio.play(11, 0);
				}
				else
				{
					GlobalAudio.play(1, 0);
				}
			}
		}
		
		// HUD head counts are refreshed for every player, not just the local one.
		if (hudObject)
		{
			hudObject.team1Count = getRegistrationCount(0);
			hudObject.team2Count = getRegistrationCount(1);
		}
	}

	public virtual void OnPlayerUnregistered(
		int playerID)
	{
		LogMgr.Log(string.Concat(new object[]
							{
								playerID,
								" unregistered ",
								" Blue Team: ",
								getRegistrationCount(0),
								" Red Team: ",
								getRegistrationCount(1)
							}));
		if (ClientScript.playerID == playerID)
		{
			setValue(0, getRegistrationCount(0));
			setValue(1, getRegistrationCount(1));
			GameControllerScript.printMessage(Language.getText("Game Mode", "Exiting capture zone"), UnityEngine.Color.red);
		}
		
		if (hudObject)
		{
			hudObject.team1Count = getRegistrationCount(0);
			hudObject.team2Count = getRegistrationCount(1);
		}
	}

	/// <summary>
	/// Zeroes both registration count slots and the HUD counts so a cleared zone shows nobody
	/// inside.
	/// </summary>
	public override void OnPlayerRegistrationCleared()
	{
		LogMgr.Log(string.Concat(new object[]
							{
								"Registration Cleared. Blue Team: ",
								getRegistrationCount(0),
								" Red Team : ",
								getRegistrationCount(1)
							}));
		setValue(0, 0);
		setValue(1, 0);
		if (hudObject)
		{
			hudObject.team1Count = 0;
			hudObject.team2Count = 0;
		}
	}

	/// <summary>
	/// Only the server converts activation into ownership, choosing state 5 when red leads and 4
	/// when blue leads; equal progress leaves the state unchanged.
	/// </summary>
	public virtual void OnObjectiveActivated()
	{
		if (NetworkFunctions.network.isServer)
		{
			if (redProgress > blueProgress)
			{
				LogMgr.Log("State 5");
				setState(5);
			}
			else if (blueProgress > redProgress)
			{
				LogMgr.Log("State 4");
				setState(4);
			}
		}
	}

	public virtual void OnObjectiveCancelled()
	{
	}

	/// <summary>
	/// Returns the point to a blank neutral start: references and registration flags cleared, count
	/// and progress slots 0, 1, 3 and 4 zeroed, state 0, HUD neutral and indicators white.
	/// </summary>
	public virtual void OnObjectiveCompleted()
	{
		LogMgr.Log(string.Concat("Control point Completed", id));
		HUDController.HideProgress();
		activated = false;
		player = null;
		thePlayer = null;
		theTeam = -1;
		playerEntered = false;
		setValue(0, 0);
		setValue(1, 0);
		setValue(3, 0);
		setValue(4, 0);
		blueProgress = 0;
		redProgress = 0;
		setState(0);
		if (hudObject)
	    {
			LogMgr.Log("Reset Hud Object");
			hudObject.SyncProgress(0f);
			hudObject.SetProgress(0f);
			hudObject.curTeam = ControllingTeam.Neutral;
		}
		int i;
		for (i = (teamIndicators.Length - 1); i >= 0; i--)
		{
			teamIndicators[i].material.color = UnityEngine.Color.white;
			if (i < indicatorLights.Length && indicatorLights[i] != null)
			{
				indicatorLights[i].color = UnityEngine.Color.white;
			}
		}
	}

	public virtual void OnObjectiveRestarted()
	{
		LogMgr.Log("Control point reset. State is: " + state);
	}

	public virtual void OnTriggerEnter(
		UnityEngine.Collider other)
	{
		// Other triggers and the two named body colliders are ignored so a character registers
		// through its main collider only.
		if (other.isTrigger || other.name == "Chest_Collision_10" || other.name == "Head_Collision_9")
		{
			return;
		}
		PlayerController element = null;
		element = RCUtils.findPlayerControllerParent(other.transform);
		if (element)
		{
			// A player who is not in the game is pushed out instead of registered.
			if (!ClientScript.playerIsInGame())
			{
				playerEntered = false;
				playerExit(element);
			}
			else if (element.networkPlayerScript.isMine())
			{
				// Only the local client registers its own player, once per stay, and not during
				// the ignoreEntry window after death.
				if (playerEntered || UnityEngine.Time.time < ignoreEntry)
				{
					return;
				}
				LogMgr.Log(LogCategory.GameMode, string.Concat(new object[]
									{
										other.name,
										" entered"
									}));
				player = element;
				registerPlayer(element.networkPlayerScript.playerID);
				thePlayer = element.transform;
				playerEntered = true;
				HUDController.ShowProgress(hudObject);
				theTeam = element.networkPlayerScript.teamID;
			}
		}
		else if (allowOperable)
		{
			OperableController component = (OperableController)other.transform.root.GetComponent(typeof(OperableController));
			VehicleController vehicleController;
			if (component)
			{
				vehicleController = (VehicleController)component.gameObject.GetComponent(typeof(VehicleController));
				if (vehicleController)
				{
					element = component.getLocalPlayer();
					if (element)
					{
						if (playerEntered)
						{
							return;
						}
						LogMgr.Log(LogCategory.GameMode, string.Concat(new object[]
											{
												other.name,
												" entered"
											}));
						player = element;
						registerPlayer(element.networkPlayerScript.playerID);
						thePlayer = element.transform;
						playerEntered = true;
						HUDController.ShowProgress(hudObject);
						theTeam = element.networkPlayerScript.teamID;
					}
				}
			}
		}
	}

	public virtual void OnTriggerExit(
		UnityEngine.Collider other)
	{
		// Uses the same filters as OnTriggerEnter so enter and exit events pair up for the same
		// colliders.
		if (other.isTrigger || other.name == "Chest_Collision_10" || other.name == "Head_Collision_9")
		{
			return;
		}
		PlayerController playerController = null;
		playerController = RCUtils.findPlayerControllerParent(other.transform);
		if (playerController)
		{
			if (playerController.networkPlayerScript.isMine())
			{
				playerExit(playerController);
			}
		}
		else if (allowOperable)
		{
			OperableController component = (OperableController)other.transform.root.GetComponent(typeof(OperableController));
			VehicleController vehicleController;
			if (component)
			{
				vehicleController = (VehicleController)component.gameObject.GetComponent(typeof(VehicleController));
				if (vehicleController)
				{
					playerController = component.getLocalPlayer();
					if (playerController)
					{
						LogMgr.Log(LogCategory.GameMode, string.Concat(new object[]
											{
												other.name,
												" exited"
											}));
						playerExit(playerController);
					}
				}
			}
		}
	}

	/// <summary>
	/// Locks the point for its owner: the owner's local progress is set to completionTime, clients
	/// switch the HUD to the neutral texture and after an optional delay of t seconds show it full,
	/// and the server writes the matching synced slot. A neutral point skips that part. Clients
	/// then disable the collider, release the local player and deactivate every child object.
	/// </summary>
	public virtual IEnumerator closeControlPoint(int t)
	{
        if (getControllingTeam() == ControllingTeam.Team1)
        {
            blueProgress = (int)ObjectiveBased_GameMode.completionTime;
            if (NetworkFunctions.network.isClient)
            {
                hudObject.primaryTexture = hudTextureNeutral;
                hudObject.minimapTex = hudTextureNeutral;
                if (t > 0)
                {
                    yield return new UnityEngine.WaitForSeconds(t);
                }
                hudObject.SyncProgress(1f);
                hudObject.SetProgress(1f);
            }
            else if (NetworkFunctions.network.isServer)
            {
                setValue(3, (int)ObjectiveBased_GameMode.completionTime);
            }
        }
        else if (getControllingTeam() == ControllingTeam.Team2)
        {
            redProgress = (int)ObjectiveBased_GameMode.completionTime;
            if (NetworkFunctions.network.isClient)
            {
                hudObject.primaryTexture = hudTextureNeutral;
                hudObject.minimapTex = hudTextureNeutral;
                if (t > 0)
                {
                    yield return new UnityEngine.WaitForSeconds(t);
                }
                hudObject.SyncProgress(1f);
                hudObject.SetProgress(1f);
            }
            else if (NetworkFunctions.network.isServer)
            {
                setValue(4, (int)ObjectiveBased_GameMode.completionTime);
            }
        }
        if (NetworkFunctions.network.isClient)
        {
            m_collider.enabled = false;
            if (player && player.networkPlayerScript.isMine())
            {
                playerExit(player);
            }
            int count = transform.childCount;
            int i = 0;
            while (i < count)
            {
                transform.GetChild(i).gameObject.SetActive(false);
                i++;
            }
        }
        LogMgr.Log(LogCategory.GameMode, string.Concat(new object[]
							{
								tagName,
								" has been closed"
							}));
    }

	/// <summary>
	/// Undoes closeControlPoint by re-enabling the collider and all children; the target texture is
	/// used only while either push progress is still below 1.
	/// </summary>
	public virtual void openControlPoint()
	{
		m_collider.enabled = true;
		int childCount = transform.childCount;
		int i = 0;
		while (i < childCount)
		{
			transform.GetChild(i).gameObject.SetActive(true);
			i++;
		}
		if (PushMap_GameMode.redProgress < 1 || PushMap_GameMode.blueProgress < 1)
		{
			hudObject.primaryTexture = hudTextureTarget;
			hudObject.minimapTex = hudTextureTarget;
		}
		LogMgr.Log(LogCategory.GameMode, string.Concat(new object[]
							{
								tagName,
								" has been opened"
							}));
	}

	/// <summary>
	/// A null player is ignored; for the local player the two-second re-entry block is set before
	/// the exit.
	/// </summary>
	public virtual void playerDied(
		PlayerController player)
	{
		if (player == null)
		{
			return;
		}
		if (player.networkPlayerScript.isMine())
		{
			ignoreEntry = UnityEngine.Time.time + 2f;
		}
		playerExit(player);
	}

	/// <summary>
	/// Only the local player's exit unregisters it, matching OnTriggerEnter where only the local
	/// player registers.
	/// </summary>
	public virtual void playerExit(
		PlayerController player)
	{
		if (player == null)
		{
			return;
		}
		if (player.networkPlayerScript.isMine())
		{
			LogMgr.Log(LogCategory.GameMode, string.Concat(new object[]
								{
									"Player Exited: ",
									player.gameObject.name
								}));
			unregisterPlayer(player.networkPlayerScript.playerID);
			playerEntered = false;
			playerExit();
		}
	}

	/// <summary>
	/// Clears the held player without unregistering; callers that need unregistration use the
	/// overload taking a PlayerController.
	/// </summary>
	public virtual void playerExit()
	{
		thePlayer = null;
		player = null;
		theTeam = -2;
        if (NetworkFunctions.network.isClient)
        {
            HUDController.HideProgress();
        }
	}

	/// <summary>
	/// Clears references and flags but leaves progress, synced values and state as they are, unlike
	/// OnObjectiveCompleted.
	/// </summary>
	public virtual void reset()
	{
		activated = false;
		if (NetworkFunctions.network.isServer)
		{
			player = null;
		}
		player = null;
		thePlayer = null;
		theTeam = -1;
		playerEntered = false;
		LogMgr.Log("Control point reset. State is: " + state);
	}

	/// <summary>
	/// Server-only publish of both counters into values[3] and values[4], at most once per 2.5
	/// seconds; clients predict in between.
	/// </summary>
	public virtual void syncProgress()
	{
        if (NetworkFunctions.network.isServer)
        {
            if (nextSyncCheck < UnityEngine.Time.time)
            {
                setValue(3, blueProgress);
                setValue(4, redProgress);
                nextSyncCheck = UnityEngine.Time.time + 2.5f;
            }
        }
    }

	/// <summary>
	/// Index 3 raises blue and 4 raises red by one step; any other index changes nothing but still
	/// starts the one-second wait.
	/// </summary>
	public virtual void addPerSecond(int index)
	{
		if (tick < UnityEngine.Time.time)
		{
			switch (index)
			{
				case 3:
					blueProgress++;
					break;

				case 4:
					redProgress++;
					break;
			}
			tick = UnityEngine.Time.time + 1f;
		}
	}

	/// <summary>
	/// Mirror of addPerSecond that lowers a counter; both share tick, so a drain and a gain can
	/// never land in the same second.
	/// </summary>
	public virtual void subtractPerSecond(int index)
	{
		if (tick < UnityEngine.Time.time)
		{
			switch (index)
			{
				case 3:
					blueProgress--;
					break;

				case 4:
					redProgress--;
					break;
			}
			tick = UnityEngine.Time.time + 1f;
		}
	}

	/// <summary>
	/// Maps Neutral, Team1 and Team2 states onto ControllingTeam and stores it in controllingTeam;
	/// any other state returns the enum's zero value and leaves the field as it was.
	/// </summary>
	public virtual ControllingTeam getControllingTeam()
	{
		ControllingTeam result = default(ControllingTeam);
		if (state == (int)State.Neutral)
		{
			controllingTeam = ControllingTeam.Neutral;
			result = ControllingTeam.Neutral;
		}
		else if (state == (int)State.Team1)
		{
			controllingTeam = ControllingTeam.Team1;
			result = ControllingTeam.Team1;
		}
		else if (state == (int)State.Team2)
		{
			controllingTeam = ControllingTeam.Team2;
			result = ControllingTeam.Team2;
		}
		return result;
	}
}
