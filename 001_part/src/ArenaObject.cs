/*
 * Registers scene placeholders that describe networked objects and asks the server to spawn them.
 * On Awake, an assigned localObject becomes a hidden template (originalObject) and setLocalObject
 * makes the working copy. The instance then joins the shared static list, and its networkID goes
 * into a registry that warns on a repeated ID. initialize() picks a controller script name from
 * the item behind spawnItemID or from the template. initialize(string) then filters by match
 * settings and game mode before sending a spawnObject RPC to the server. cleanUp resets the shared
 * list and registry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ArenaObject : MonoBehaviour
{
	public bool isStatic;

	public int networkID;

	public int spawnItemID = -1;

	public string tagName = string.Empty;

	public float respawnTime = -1f;

	public float autoDestructTime = -1f;

	public int health = -1;

	public int tier = -1;

	public int level = -1;

	public TeamType team = TeamType.None;

	public int defaultState;

	public bool nonteamMatches;

	public bool teamMatches = true;

	public bool infantryMatches = true;

	public bool vehicleMatches = true;

	public bool knifeMatches = true;

	public bool assaultMatches = true;

	public bool sniperMatches = true;

	public bool demoMatches = true;

	public int[] supportedGameModes;

	public SpawnableObject localObject;

	public SpawnableObject originalObject;

	public bool isInit;

	public bool isInstantiated;

	[NonSerialized]
	public static List<ArenaObject> list = new List<ArenaObject>();

	[NonSerialized]
	private static System.Collections.Hashtable networkIDs = new System.Collections.Hashtable();

	/// <summary>
	/// Replaces both shared collections with new empty ones, so placeholders registered earlier are
	/// no longer tracked or checked for duplicate IDs.
	/// </summary>
	public static void cleanUp()
	{
		list = new List<ArenaObject>();
		networkIDs = new System.Collections.Hashtable();
	}

	/// <summary>
	/// Unity calls Reset when the component is added or reset in the editor. It seeds networkID
	/// with the whole seconds elapsed since the fixed instant built on the next line, so two
	/// components reset within the same second get the same ID, which Awake then reports.
	/// </summary>
	public virtual void Reset()
	{
		DateTime dateTime = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);
		networkID = (int)(DateTime.UtcNow - dateTime).TotalSeconds;
	}

	public virtual void Awake()
	{
		// The authored child becomes the inactive template, carrying this placeholder's health as
		// maxHealth. Clearing localObject before calling setLocalObject stops it from destroying
		// the template, which is still referenced by localObject.
		if ((bool)localObject)
		{
			GameSettingsController.updateObjectQuality(localObject.gameObject);
			originalObject = localObject;
			originalObject.maxHealth = health;
            originalObject.gameObject.SetActive(false);
			localObject = null;
			setLocalObject();
		}
		list.Add(this);
		// Only the first placeholder with a given ID is recorded; later ones still join the list
		// but only log a warning.
		if (networkIDs.ContainsKey(networkID))
		{
			Debug.LogWarning("Duplicate networkID found for arena object: " + this.name + " (" + networkID + ")");
		}
		else
		{
			networkIDs[networkID] = true;
		}
	}

	/// <summary>
	/// Rejects the object in infantry-only mode when infantryMatches is off. Otherwise a non-empty
	/// supportedGameModes acts as a whitelist for ClientScript.gameType, e.g. {2,5} allows gameType
	/// 5 but not 3, and a null or empty array allows every mode.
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

	/// <summary>
	/// Nothing happens once isInit is set. If the item's download is not complete, the item's
	/// spawnable is placed here, linked back and the download is started, but isInit stays false,
	/// so a later call can reach the completed branch and send the spawn request.
	/// </summary>
	public virtual void initialize()
	{
		if (!isInit)
		{
			if (spawnItemID != -1)
			{
				ItemScript theItem = null;
				theItem = InventoryController.theInstance.masterItemList[spawnItemID];
				if (!theItem.getInventoryItem(spawnItemID).downloadItemCompleted)
				{
					if ((bool)localObject)
					{
						Destroy(localObject.gameObject);
					}
					SpawnableObject spawnableObject = null;
					spawnableObject = Instantiate(theItem.spawnable, this.transform.position, this.transform.rotation);
					// Only the generic spawnable and generic objective prefabs are registered
					// through addSpawnable.
					if (theItem.spawnable == InventoryController.theInstance.genericSpawnable || theItem.spawnable == InventoryController.theInstance.genericObjective)
					{
						SpawnableObject.addSpawnable(spawnableObject);
					}
					localObject = spawnableObject;
					spawnableObject.arenaObject = this;
					spawnableObject.itemID = spawnItemID;
					InventoryController.theInstance.downloadItem(theItem.getInventoryItem());
					LogMgr.LogWarning("Spawning item: " + spawnItemID);
				}
				else if ((bool)theItem.spawnable)
				{
					if (theItem.spawnable.controllerScriptName == string.Empty)
					{
						initialize(theItem.spawnable.getOperableScriptName());
					}
					else
					{
						initialize(theItem.spawnable.controllerScriptName);
					}
				}
			}
			else if ((bool)originalObject)
			{
				initialize(originalObject.controllerScriptName);
			}
			else
			{
				LogMgr.LogWarning("ArenaObject not setup properly: " + gameObject.name + " (" + networkID + ")");
			}
		}
	}

	/// <summary>
	/// Static placeholders reuse the template itself. Others replace any previous copy with a fresh
	/// clone at the template's pose under the same parent. With no template, localObject is left as
	/// it is.
	/// </summary>
	public virtual void setLocalObject()
	{
		GameObject gameObject = null;
		if ((bool)originalObject)
		{
			if (isStatic)
			{
				localObject = originalObject;
				return;
			}
			if ((bool)localObject)
			{
				Destroy(localObject.gameObject);
			}
			gameObject = Instantiate(originalObject.gameObject, originalObject.transform.position, originalObject.transform.rotation);
			gameObject.transform.parent = originalObject.transform.parent;
			localObject = (SpawnableObject)gameObject.GetComponent(typeof(SpawnableObject));
		}
	}

	/// <summary>
	/// isInit is set before the filter, so a rejected object is never re-evaluated and is only
	/// marked isInstantiated.
	/// </summary>
	public virtual void initialize(string controllerScriptName)
	{
		if (!isInit)
		{
			isInit = true;
			if (!checkAllowed())
			{
				isInstantiated = true;
				return;
			}
			bool isObjective = false;
			if ((bool)originalObject)
			{
				// True when the template's runtime type is ObjectiveObject or derives from it.
				isObjective = typeof(ObjectiveObject).IsAssignableFrom(originalObject.GetType());
				if (tagName == string.Empty)
				{
					tagName = originalObject.tagName;
				}
			}
			int num = (int)team;
			NetworkFunctions.network.RPC(GameNetworkCommand.spawnObject, RPCMode.Server, this.name, networkID, spawnItemID, tagName, respawnTime, autoDestructTime, health, num, defaultState, tier, level, this.transform.position, this.transform.rotation, controllerScriptName, true, isObjective);
			// Placeholders without a template remove themselves right after sending the request.
			if (!originalObject)
			{
				LogMgr.LogWarning("Initialized: " + this.name);
				destroy();
			}
		}
	}

	/// <summary>
	/// Walks the shared list backwards so RemoveAt does not shift entries still to be visited; the
	/// networkID stays in the registry.
	/// </summary>
	public virtual void destroy()
	{
		ArenaObject arenaObject = null;
		for (int num = list.Count - 1; num >= 0; num--)
		{
			arenaObject = list[num];
			if (arenaObject == this)
			{
				list.RemoveAt(num);
				Destroy(this.gameObject);
			}
		}
	}

	public virtual void Main()
	{
	}
}
