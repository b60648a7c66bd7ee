/*
 * Downloads a JSON progression config, turns it into named collections of item IDs and per-level
 * coin and honor multiplier arrays, and answers lookups for the item at a level or the item that
 * follows a given one. Awake claims the static instance and calls LoadFile, which remembers the
 * URL and starts the _Load coroutine. _Load waits up to RetryDelay seconds, calls LoadFile again
 * on error or timeout until MaxRetries is used up, and otherwise hands the text to LoadFromJson.
 * LoadFromJson rebuilds every array and the item lookup and then sets init, which IsInit reports;
 * collections stays null until then.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class SpawnableProgressionManager : MonoBehaviour
{
	/// <summary>
	/// The one live manager; a second copy destroys itself in Awake, and the static entry points
	/// act only through this reference.
	/// </summary>
	private static SpawnableProgressionManager instance;
	/// <summary>
	/// Base address only: Awake appends "_v", CurrentVersion and ".txt", so with CurrentVersion 1
	/// the request ends in "_v1.txt".
	/// </summary>
	public string url = "http://api.cdn.example/misc/prConfig";
	public int CurrentVersion = 1;
	/// <summary>
	/// Replaced from the config's MaxUpgradeLevel on every load, and sets the length of both
	/// multiplier arrays.
	/// </summary>
	public static int MaxUpgradeLevel = 3;
	/// <summary>
	/// MaxRetries counts re-requests after the first attempt, and RetryDelay is the number of
	/// Time.time seconds each attempt may take.
	/// </summary>
	public static int MaxRetries = 3;
	public static int RetryDelay = 10;

	private ProgressionCollection[] collections;
	private int[] honorMultipliers;
	private int[] coinMultipliers;
	/// <summary>
	/// Maps an item ID to the name of its collection; if an ID appears in two collections, the
	/// later one wins.
	/// </summary>
	private Hashtable collectionLookup;

	private string lastURL;
	private bool init;
	/// <summary>
	/// Reset only in Awake, so the retry budget is shared by every later LoadFile and Update call.
	/// </summary>
	private int retries;


	public virtual void Awake()
	{
		if (instance)
		{
			LogMgr.Log("too many SDMs! Go away!");
			Destroy(gameObject);
			return;
		}

		instance = this;

		init = false;
		retries = 0;

		LoadFile(url + "_v" + CurrentVersion + ".txt");
	}

	public virtual void Init()
	{
		collections = null;
		honorMultipliers = null;
		coinMultipliers = null;

		System.GC.Collect();
	}

	//		INITALIZATION

	public virtual void LoadFromJson(string json)
	{
		Init();

		// The config must be a top-level object with the keys version, collections,
		// MaxUpgradeLevel, coinmultipliers and honormultipliers; the ContainsKey checks below only
		// log, and the lookups after them still index the keys.
		Dictionary<string, object> dict = MiniJSON2.Json.Deserialize(json) as Dictionary<string, object>;

		int version = Convert.ToInt32(dict["version"]);

		string message = null;

		List<object> jsonCollections = dict["collections"] as List<object>;

		Dictionary<string, object> jsonCollection = null;
		ProgressionCollection currentCollection = null;
		UnityScript.Lang.Array collectionItems = null;

		MaxUpgradeLevel = Convert.ToInt32(dict["MaxUpgradeLevel"]);
		honorMultipliers = new int[MaxUpgradeLevel];
		coinMultipliers = new int[MaxUpgradeLevel];

		collectionLookup = new Hashtable();

		if (!dict.ContainsKey("coinmultipliers"))
			LogMgr.Log("??");
		
		if (!dict.ContainsKey("honormultipliers"))
			LogMgr.Log("?? - 3");

		List<object> _coins = dict["coinmultipliers"] as List<object>;
		List<object> _honors = dict["honormultipliers"] as List<object>;

		// Both multiplier lists need at least MaxUpgradeLevel entries; with MaxUpgradeLevel 3,
		// indices 0 to 2 are read and any extra entries are ignored.
		int i = 0;
		for (; i < MaxUpgradeLevel; i++)
		{
			coinMultipliers[i] = Convert.ToInt32(_coins[i]);
			honorMultipliers[i] = Convert.ToInt32(_honors[i]);
		}

		collections = new ProgressionCollection[jsonCollections.Count];

		for (i = 0; i < jsonCollections.Count; i++)
		{
			jsonCollection = jsonCollections[i] as Dictionary<string, object>;

			currentCollection = new ProgressionCollection();
			currentCollection.name = (string)jsonCollection["name"];

			collectionItems = (UnityScript.Lang.Array)Boo.Lang.Runtime.RuntimeServices.Coerce(jsonCollection["items"], typeof(UnityScript.Lang.Array));
			currentCollection.items = new int[collectionItems.length];

			for (int j = 0; j < collectionItems.length; j++)
			{
				currentCollection.items[j] = Convert.ToInt32(collectionItems[j]);
				// Filled together with items, so _GetNextItem can find the collection of any
				// loaded ID.
				collectionLookup[currentCollection.items[j]] = currentCollection.name;
			}

			collections[i] = currentCollection;
		}

		// Set only after every collection is built, so IsInit first turns true once a whole config
		// has been parsed.
		init = true;
		LogMgr.Log("brought in " + jsonCollections.Count + " collection(s)!");
	}

	//		LOAD

	IEnumerator _Load(string url)
	{
		WWW www = new WWW(url);

		float startTime = Time.time;
		bool success = false;

		// Checks isDone once per frame and gives up after RetryDelay seconds; with RetryDelay 10,
		// a response slower than 10 s counts as a failure.
		while ((Time.time - startTime) < RetryDelay)
		{
			if (www.isDone)
			{
				success = true;
				break;
			}

			yield return null;
		}

		if (!string.IsNullOrEmpty(www.error))
		{
			if (retries < MaxRetries)
			{
				retries++;
				// A new coroutine takes over the retry, and this one ends at the yield break
				// below.
				LoadFile(url);
			}

			yield break;
		}

		if (!success)
		{
			if (retries < MaxRetries)
			{
				retries++;
				LoadFile(url);
			}

			yield break;
		}

		LoadFromJson(www.text);
	}

	//		GET ITEM
	//		returns a level-appropriate item
	//		in a provided collection

	object _GetItem(string collection, int level)
	{
		// Collections are matched by exact name; level is an index into items, so with three items
		// level 3 or higher returns null.
		for (int i = 0; i < collections.Length; i++)
		{
			if (collections[i].name == collection)
			{
				ProgressionCollection targetCollection = collections[i];

				if (level > (targetCollection.items.Length - 1))
					return null;

				return SpawnableDataManager.GetItem( targetCollection.items[level] );
			}
		}

		return null;
	}

	object _GetNextItem(int itemID)
	{
		/// go through every collection
		/// get the one that has the provided weapon
		/// return the next one
		
		for (int i = 0; i < collections.Length; i++)
		{
			// A missing ID reads as null from the Hashtable, so no collection name matches and the
			// method returns null.
			if (collections[i].name != (string)collectionLookup[itemID])
				continue;
			
			int Length = collections[i].items.Length;
		
			// The last item has no successor, and this check also keeps x + 1 below from running
			// past the end.
			if (collections[i].items[Length - 1] == itemID)
				return null;
		
			for (int x = 0; x < Length; x++)
			{
				if (collections[i].items[x] != itemID)
					continue;
				
				// With items [4, 7, 9] and itemID 7, this returns the item for ID 9.
				return SpawnableDataManager.GetItem( collections[i].items[x + 1] );
			}
		}

		return null;
	}

	//		PUBLICIZE

	public static bool IsInit()			{ return (instance) ? instance.init : false; }

	/// <summary>
	/// An empty url reuses the last URL; any other value replaces it. Nothing happens while no
	/// instance exists.
	/// </summary>
	public static void LoadFile(string url)
	{
		if (!instance)
			return;

		if (url == string.Empty)
			url = instance.lastURL;

		else
			instance.lastURL = url;

		instance.StartCoroutine( instance._Load(url) );
	}

	/// <summary>
	/// Restarts a download of the last URL without resetting retries.
	/// </summary>
	public static void Update()
	{
		if (instance.lastURL != string.Empty)
			instance.StartCoroutine( instance._Load(instance.lastURL) );
	}

	public static object GetItem(string collection, int level)
	{
		return (instance) ? instance._GetItem(collection, level) : null;
	}

	public static object GetNextItem(int itemID)
	{
		return (instance) ? instance._GetNextItem(itemID) : null;
	}
}
