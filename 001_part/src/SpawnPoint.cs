/*
 * Collects spawn markers placed in a scene into shared static lists and hands out spawn transforms
 * by index and team. Each marker that passes checkAllowed registers itself in Awake, and the first
 * Start to run sorts the registrations with SpawnPointSorter and expands each marker into one or
 * more transforms in the list for its team. getSpawnPoint then picks a list by map, round-based
 * mode and team, and wraps the index into it. cleanUp empties every list and clears the init flag
 * so that the next scene can build them again.
 */
using UnityEngine;
using System;
using System.Collections;
using Hashtable = System.Collections.Hashtable;
using Boo.Lang;
using UnityScript.Lang;
[System.Serializable]
public class SpawnPoint : UnityEngine.MonoBehaviour
{
	[System.NonSerialized]
	public static UnityScript.Lang.Array spawnPoints = new UnityScript.Lang.Array();
	
	[System.NonSerialized]
	public static UnityScript.Lang.Array spawnPoints_Blue = new UnityScript.Lang.Array();
	
	[System.NonSerialized]
	public static UnityScript.Lang.Array spawnPoints_Red = new UnityScript.Lang.Array();
	
	[System.NonSerialized]
	public static UnityScript.Lang.Array spawnPoints_Attacker = new UnityScript.Lang.Array();
	
	[System.NonSerialized]
	public static UnityScript.Lang.Array spawnPoints_Defender = new UnityScript.Lang.Array();
	
	public int priority;
	
	public TeamType team;
	
	public int levelStart = -1;
	
	public int levelEnd = -1;
	
	public bool infantryMatches = true;
	
	public bool vehicleMatches = true;
	
	public bool knifeMatches = true;
	
	public bool assaultMatches = true;
	
	public bool sniperMatches = true;
	
	public bool demoMatches = true;
	
	public int[] supportedGameModes;
	
	[System.NonSerialized]
	private static UnityScript.Lang.Array m_spawnPoints = new UnityScript.Lang.Array();
	
	[System.NonSerialized]
	private static bool isInit;
	
	private float spawnRadius = 1.8f;
	
	[System.NonSerialized]
	private static int[] spawnCountAIPlayer;
	
	[System.NonSerialized]
	private static int networkID = 1;
	
	/// <summary>
	/// A negative spawnIndex first tries the dynamic object stored at -spawnIndex. Other indices
	/// wrap with modulo: index 7 over 3 transforms gives entry 1. The method returns null when
	/// there is no game mode controller, or when no branch below matches the team.
	/// </summary>
	public static UnityEngine.Transform getSpawnPoint(int spawnIndex, int teamID)
	{
		UnityEngine.Transform result;
		if (!(bool)GameControllerScript.gameModeController)
		{
			result = null;
		}
		else
		{
			if (spawnIndex < 0)
			{
				LogMgr.Log(Boo.Lang.Runtime.RuntimeServices.op_Addition("Mobile spawn point: ", -spawnIndex));
				DynamicObject trans = ClientScript.dynamicObjects[-spawnIndex];
				if (trans != null)
				{
					return trans.spawnable.transform;
				}
				// With no dynamic object in that slot, the positive index is used as an ordinary
				// index into the lists below.
				spawnIndex = -spawnIndex;
			}
			UnityEngine.Transform spawnPoint = null;
			if (ClientScript.mapID == 14)
			{
				spawnPoint = (spawnPoints[spawnIndex % spawnPoints.length] as UnityEngine.Transform);
			}
			else if (GameControllerScript.gameModeController.gameMode.rounds > 0)
			{
				if (ClientScript.teamCount == 0)
				{
					spawnPoint = (spawnPoints[spawnIndex % spawnPoints.length] as UnityEngine.Transform);
				}
				else if (teamID == ClientScript.theInstance.getAttackingTeam())
				{
					spawnPoint = (spawnPoints_Attacker[spawnIndex % spawnPoints_Attacker.length] as UnityEngine.Transform);
				}
				else if (teamID == ClientScript.theInstance.getDefendingTeam())
				{
					spawnPoint = (spawnPoints_Defender[spawnIndex % spawnPoints_Defender.length] as UnityEngine.Transform);
				}
			}
			else if (ClientScript.teamCount == 0)
			{
				spawnPoint = (spawnPoints[spawnIndex % spawnPoints.length] as UnityEngine.Transform);
			}
			else if (teamID == 0)
			{
				spawnPoint = (spawnPoints_Blue[spawnIndex % spawnPoints_Blue.length] as UnityEngine.Transform);
			}
			else if (teamID == 1)
			{
				spawnPoint = (spawnPoints_Red[spawnIndex % spawnPoints_Red.length] as UnityEngine.Transform);
			}
			result = spawnPoint;
		}
		return result;
	}
	
	/// <summary>
	/// The arrays are replaced with new ones, and isInit is reset so that the next Start rebuilds
	/// the lists.
	/// </summary>
	public static void cleanUp()
	{
		spawnPoints_Blue = new UnityScript.Lang.Array();
		spawnPoints_Red = new UnityScript.Lang.Array();
		spawnPoints_Attacker = new UnityScript.Lang.Array();
		spawnPoints_Defender = new UnityScript.Lang.Array();
		spawnPoints = new UnityScript.Lang.Array();
		m_spawnPoints = new UnityScript.Lang.Array();
		isInit = false;
	}
	
	/// <summary>
	/// The object is activated before the check, so even markers that are not allowed still get a
	/// Start call, which deactivates them.
	/// </summary>
	public virtual void Awake()
	{
		this.gameObject.SetActive(true);
		if (!checkAllowed())
		{
			return;
		}
		m_spawnPoints.Add(this);
		spawnCountAIPlayer = new int[2];
	}
	
	/// <summary>
	/// Every marker hides itself, but only the first Start after init or cleanUp builds the lists.
	/// That build relies on Unity running every Awake in the scene before any Start.
	/// </summary>
	public virtual void Start()
	{
		this.gameObject.SetActive(false);
		if (SpawnPoint.isInit || m_spawnPoints == null)
		{
			return;
		}
		SpawnPoint.isInit = true;
		// Sorting fixes the order of the transforms in each list, and so which transform a given
		// spawn index returns.
		SpawnPoint[] sortedArray = m_spawnPoints.ToBuiltin(typeof(SpawnPoint)) as SpawnPoint[];
		System.Array.Sort(sortedArray, new SpawnPointSorter());
		m_spawnPoints = new UnityScript.Lang.Array(sortedArray);
		System.Collections.IEnumerator enumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(m_spawnPoints);
		while (enumerator.MoveNext())
		{
			object item = enumerator.Current;
			if (!(item is SpawnPoint))
			{
				item = Boo.Lang.Runtime.RuntimeServices.Coerce(item, typeof(SpawnPoint));
			}
			SpawnPoint point = (SpawnPoint)item;
			generateSpawnPoints(point);
			UnityScript.Lang.UnityRuntimeServices.Update(enumerator, point);
		}
	}
	
	/// <summary>
	/// A null or empty supportedGameModes allows every game type. Of the match flags, only
	/// infantryMatches is checked here, and only while infantryOnly is set.
	/// </summary>
	public virtual bool checkAllowed()
	{
		if (ClientScript.infantryOnly && !infantryMatches)
		{
			return false;
		}
		if (supportedGameModes != null && supportedGameModes.Length > 0)
		{
			for (int i = 0; i < supportedGameModes.Length; i++)
			{
				if (supportedGameModes[i] == ClientScript.gameType)
				{
					return true;
				}
			}
			return false;
		}
		return true;
	}
	
	public virtual void generateSpawnPoints(SpawnPoint sp)
	{
		UnityEngine.Transform point = sp.transform;
		UnityScript.Lang.Array points = null;
		// Map 14 puts every marker in the shared list, which matches the list getSpawnPoint reads
		// for that map.
		if (ClientScript.mapID == 14)
		{
			points = SpawnPoint.spawnPoints;
		}
		else if (sp.team == TeamType.Blue)
		{
			points = SpawnPoint.spawnPoints_Blue;
		}
		else if (sp.team == TeamType.Red)
		{
			points = SpawnPoint.spawnPoints_Red;
		}
		else if (sp.team == TeamType.Attacker)
		{
			points = SpawnPoint.spawnPoints_Attacker;
		}
		else if (sp.team == TeamType.Defender)
		{
			points = SpawnPoint.spawnPoints_Defender;
		}
		else
		{
			points = SpawnPoint.spawnPoints;
		}
		UnityEngine.SphereCollider coll = (UnityEngine.SphereCollider)sp.GetComponent(typeof(UnityEngine.SphereCollider));
		if (!(bool)coll)
		{
			// Without a SphereCollider the marker's own transform is the only spawn position it
			// adds.
			points.Add(point);
		}
		else
		{
			UnityEngine.Vector3 vec = default(UnityEngine.Vector3);
			// Worked example: radius 5 gives max = 2, so there are 25 grid offsets 1.8 apart.
			// maxDist is 4.7, so offsets must have a squared length below 22.09. The four corners
			// (±3.6, ±3.6), at 25.92, are dropped, which leaves 21 points.
			float maxDist = coll.radius - 0.3f;
			int i = 0;
			int j = 0;
			int max = (int)(coll.radius / spawnRadius);
			UnityEngine.GameObject sphere = null;
			for (i = -max; i <= max; i++)
			{
				for (j = -max; j <= max; j++)
				{
					vec = new UnityEngine.Vector3(i * spawnRadius, 0, j * spawnRadius);
					if (vec.sqrMagnitude >= maxDist * maxDist)
					{
						continue;
					}
					sphere = new UnityEngine.GameObject("SpawnPoint");
					sphere.transform.position = point.position + vec;
					sphere.transform.rotation = point.rotation;
					// Parenting keeps the generated points attached to the marker's transform.
					sphere.transform.parent = point;
					points.Add(sphere.transform);
					// In AI test mode a server RPC adds an AI player at the new point, until
					// networkID passes spawnLimitAIPlayer. Markers that are neither Blue nor Red
					// count as team 0.
					if (ClientScript.theInstance.testWithAIPlayer && networkID <= ClientScript.theInstance.spawnLimitAIPlayer)
					{
						int aiTeamID = default(int);
						if (sp.team == TeamType.Blue)
						{
							aiTeamID = 0;
						}
						else if (sp.team == TeamType.Red)
						{
							aiTeamID = 1;
						}
						else
						{
							aiTeamID = 0;
						}
						// Each team gets at most half the limit, rounded up: a limit of 5 allows 3
						// per team.
						if (spawnCountAIPlayer[aiTeamID] >= Mathf.Ceil(ClientScript.theInstance.spawnLimitAIPlayer / 2f))
						{
							// This skips only the AI request, because the point was already added
							// above.
							continue;
						}
						NetworkFunctions.network.RPC(GameNetworkCommand.ADD_PLAYER, RPCMode.Server, new object[] {"AI " + networkID, networkID, -1, System.String.Empty, 10f, -1f, 100, aiTeamID, 0, 0, 10, sphere.transform.position, sphere.transform.rotation, "AIPlayer", true, false});
						spawnCountAIPlayer[aiTeamID] = spawnCountAIPlayer[aiTeamID] + 1;
						networkID++;
					}
				}
			}
		}
	}
}
