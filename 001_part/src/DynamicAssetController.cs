/*
 * Downloads, caches and unloads content fetched at runtime: asset bundles for inventory items, and
 * images or thumbnails that arrive either as texture bundles or as plain image files. Callers
 * queue requests through loadItem, downloadImage and downloadThumb. Each frame, Update can move
 * the front entry of each queue into a coroutine, with counters capping how many run at once and
 * activeDownloadPaths keeping a path from being fetched twice at the same time. Finished items are
 * reported to InventoryController and recorded in per-kind loaded lists. On a timer, Update starts
 * unload passes that pick unused entries, watch them for a grace period, release them and then
 * request a Resources.UnloadUnusedAssets sweep. One instance is kept through Awake, and the static
 * helpers read it, so Awake must run before they are called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

/// <summary>
/// Receives the id that travelled with the request and the loaded texture; the loaders in this
/// class call it only after a texture was obtained.
/// </summary>
public delegate void TextureCallback(int id, Texture texture);

/// <summary>
/// Unity component kept as a single instance. Inspector fields set the base URL, mirrors, slot
/// counts and the list sizes above which unload passes begin.
/// </summary>
[Serializable]
public class DynamicAssetController : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake; later copies destroy their own GameObject. The static helpers read
	/// it directly.
	/// </summary>
	[NonSerialized]
	public static DynamicAssetController theInstance;

	/// <summary>
	/// Root URL for every built download URL. Awake seeds it from baseURL, each timed Update tick
	/// replaces it with a random mirror, and secure mode rewrites it to https.
	/// </summary>
	[NonSerialized]
	public static string s_baseURL;

	[NonSerialized]
	public static string platformPath;

	[NonSerialized]
	public static bool isWebPlayer;

	/// <summary>
	/// Added to every caller-supplied version before it reaches the cache. A different offset
	/// therefore makes the cache treat entries stored under the old number as missing.
	/// </summary>
	[NonSerialized]
	public static int s_versionOffset;

	/// <summary>
	/// Pacing gate shared by all non-HD item downloads: each waits until Time.time passes it, then
	/// pushes it forward.
	/// </summary>
	[NonSerialized]
	public static float lastItemLoadedTime;

	[NonSerialized]
	public int currentMirror;

	/// <summary>
	/// Path segment placed between the base URL and downloadPath in every built URL; Awake resets
	/// it to the same value.
	/// </summary>
	[NonSerialized]
	public string sharedPath;

	public bool useLocalAssets;

	public bool loadInBackground;

	/// <summary>
	/// When set, Update starts no new download while DynamicAssets.IsDownloading reports activity.
	/// </summary>
	public bool reduceConcurrentDownloads;

	public int versionOffset;

	public string baseURL;

	/// <summary>
	/// Candidate base URLs. When the array is non-empty, one is picked at random on each timed
	/// Update tick, replacing baseURL.
	/// </summary>
	public string[] mirrors;

	/// <summary>
	/// Unload thresholds: a pass over a list starts only when that list holds more entries than its
	/// minimum.
	/// </summary>
	public int minLoadedItems;

	public int minLoadedGears;

	public int minLoadedSpawnables;

	public int minLoadedOperables;

	public int minLoadedTextures;

	/// <summary>
	/// Concurrency caps for item, image and thumbnail downloads. On a network client with no menu
	/// and no vehicle spawn GUI open, the item and image caps drop to at most one.
	/// </summary>
	public int downloadSlots;

	public int downloadImageSlots;

	public int downloadThumbSlots;

	public string downloadPath;

	public string downloadTexturePath;

	/// <summary>
	/// Running download counts. Each is incremented when its coroutine is started and decremented
	/// inside the coroutine once retries are over.
	/// </summary>
	public int downloadCount;

	public int downloadImageCount;

	public int downloadThumbCount;

	/// <summary>
	/// Suffix appended by getDownloadPath. Awake sets it to .data on WebGL; on other platforms it
	/// stays empty.
	/// </summary>
	[NonSerialized]
	public static string assetExtension = string.Empty;

	private bool mirrorsLoaded;

	private bool isSecureMode;

	/// <summary>
	/// Set by finished unload coroutines to ask for a Resources.UnloadUnusedAssets sweep.
	/// unloadingAssets stops a second sweep from starting while one is running.
	/// </summary>
	private bool unloadAssets;

	private bool unloadingAssets;

	/// <summary>
	/// Pending requests, taken from the front by Update one entry per queue per frame.
	/// </summary>
	private List<DownloadQueue> downloadQueue;

	private List<DownloadQueue> downloadImageQueue;

	private List<DownloadQueue> downloadThumbQueue;

	/// <summary>
	/// Paths that failed for good (a 404, four failed attempts, or an item bundle with no usable
	/// object). Most entry points skip paths listed here.
	/// </summary>
	private Dictionary<string, bool> failedDownloads;

	/// <summary>
	/// Next Time.time at which the mirror switch and unload checks in Update run again.
	/// </summary>
	private float updateTime;

	/// <summary>
	/// Items with loaded bundles, split by kind so each list is trimmed against its own minimum.
	/// </summary>
	private List<InventoryItem> loadedItems;

	private List<InventoryItem> loadedGears;

	private List<InventoryItem> loadedSpawnables;

	private List<InventoryItem> loadedOperables;

	/// <summary>
	/// Gear textures kept for reuse by getTexture and trimmed by unloadTexture passes.
	/// </summary>
	private List<LoadedTexture> loadedTextures;

	/// <summary>
	/// Textures loaded from image bundles and searched by getImage; Update does not trim this list.
	/// </summary>
	private List<LoadedTexture> loadedImages;

	/// <summary>
	/// Paths with a download in progress. Each coroutine that adds a path removes it on its exit
	/// routes; while a path is listed, Update drops queued entries for it and the waiters delay.
	/// </summary>
	private List<string> activeDownloadPaths;

	/// <summary>
	/// Limits requests for an unused-asset sweep to one every 20 seconds.
	/// </summary>
	private float lastUnloadUsedTimer;

	/// <summary>
	/// Inspector defaults. Unity replaces serialized values with the ones saved in the scene after
	/// construction.
	/// </summary>
	public DynamicAssetController()
	{
		sharedPath = "_shared/";
		minLoadedItems = 10;
		minLoadedGears = 10;
		minLoadedSpawnables = 10;
		minLoadedOperables = 10;
		minLoadedTextures = 60;
		downloadSlots = 2;
		downloadImageSlots = 3;
		downloadThumbSlots = 3;
		downloadPath = string.Empty;
		downloadTexturePath = string.Empty;
	}

	/// <summary>
	/// True when any of the three download counters is above zero.
	/// </summary>
	public static bool IsDownloading()
	{
		bool downloading = theInstance.downloadCount > 0;
		if (!downloading)
		{
			downloading = theInstance.downloadImageCount > 0;
		}
		if (!downloading)
		{
			downloading = theInstance.downloadThumbCount > 0;
		}
		return downloading;
	}

	public static bool IsSecurePath()
	{
		return false;
	}

	public static string GetSecureURL(string str)
	{
		string secureURL = str;
		secureURL = secureURL.Replace("http://api.cdn.studio.example", "https://api_cdn.studio.example");
		secureURL = secureURL.Replace("http://api2.cdn.studio.example", "https://api2_cdn.studio.example");
		return secureURL.Replace("http://", "https://");
	}

	/// <summary>
	/// Keeps one instance alive across scene loads and creates every list and queue. Members that
	/// touch these collections fail if called before this runs.
	/// </summary>
	public virtual void Awake()
	{
		if ((bool)theInstance)
		{
			UnityEngine.Object.Destroy(gameObject);
			return;
		}
		theInstance = this;
		UnityEngine.Object.DontDestroyOnLoad(gameObject);
		s_baseURL = baseURL;
		s_versionOffset = versionOffset;
		loadedItems = new List<InventoryItem>();
		loadedGears = new List<InventoryItem>();
		loadedSpawnables = new List<InventoryItem>();
		loadedOperables = new List<InventoryItem>();
		loadedTextures = new List<LoadedTexture>();
		loadedImages = new List<LoadedTexture>();
		downloadQueue = new List<DownloadQueue>();
		downloadImageQueue = new List<DownloadQueue>();
		downloadThumbQueue = new List<DownloadQueue>();
		activeDownloadPaths = new List<string>();
		failedDownloads = new Dictionary<string, bool>();
		// On a server the component is disabled, so Update never drains the queues.
		if ((bool)NetworkFunctions.network && NetworkFunctions.network.isServer)
		{
			base.enabled = false;
		}
		if (Application.platform == RuntimePlatform.WebGLPlayer)
		{
			assetExtension = ".data";
		}
		sharedPath = "_shared/";
		platformPath = sharedPath;
	}

	/// <summary>
	/// On the web player, authorizes the shared cache for one of two sites, chosen by the build's
	/// login platform, with a 5 GiB quota (5368709120 = 5 × 1073741824 bytes). If authorization
	/// fails, it falls back to secure mode.
	/// </summary>
	public virtual void Start()
	{
		if (Application.isWebPlayer)
		{
			string domainName = "gamestudio";
			string baseURL = null;
			long quota = 5368709120L;
			string secure = null;
			if (BuildTargetController.theInstance.platform == LoginMode.Solvovex)
			{
				baseURL = "http://portal.example/";
				secure = "<PORTAL_CACHE_SIGNATURE>";
			}
			else
			{
				baseURL = "http://studio.example/";
				secure = "<STUDIO_CACHE_SIGNATURE>";
			}
			if (Caching.Authorize(domainName, baseURL, quota, secure))
			{
				LogMgr.Log(RuntimeServices.op_Addition("Authorized Successful: ", baseURL));
			}
			else
			{
				LogMgr.LogError("Cache failed to authorize!");
				setSecureMode();
			}
		}
	}

	/// <summary>
	/// Sets isSecureMode whether or not the cache authorization succeeds, then converts the current
	/// base URL. Update repeats the conversion after every mirror switch.
	/// </summary>
	public virtual void setSecureMode()
	{
		string domainName = "gamestudio";
		long quota = 5368709120L;
		if (Caching.Authorize(domainName, "http://secure-cdn.example", quota, "<SECURE_CACHE_SIGNATURE>"))
		{
			LogMgr.Log(RuntimeServices.op_Addition("Authorized Successful: ", "http://secure-cdn.example"));
		}
		else
		{
			LogMgr.LogError("SSL Cache failed to authorize!");
		}
		isSecureMode = true;
		updateSecureURL();
	}

	public virtual void updateSecureURL()
	{
		s_baseURL = GetSecureURL(s_baseURL);
	}

	public virtual void loadMirrors()
	{
		mirrorsLoaded = true;
	}

	/// <summary>
	/// Every frame, first runs a timed block that switches mirrors and starts unload passes (every
	/// 10 s with no menu open, otherwise every 5 s). Then each queue may start one download if its
	/// counter is below its cap.
	/// </summary>
	public virtual void Update()
	{
		DynamicAssetController dynamicAssetController = this;
		if ((bool)NetworkFunctions.network && NetworkFunctions.network.isServer)
		{
			base.enabled = false;
			return;
		}
		if (!(Time.time <= updateTime))
		{
			if (mirrors.Length > 0)
			{
				baseURL = mirrors[UnityEngine.Random.Range(0, mirrors.Length)];
				s_baseURL = baseURL;
				if (isSecureMode)
				{
					updateSecureURL();
				}
			}
			// The next tick time is set before the unload passes start, so the passes started here
			// are not repeated for 5–10 seconds.
			if (NavMenuViewController.getMenuState() == MenuState.None)
			{
				updateTime = Time.time + 10f;
			}
			else
			{
				updateTime = Time.time + 5f;
			}
			if (loadedItems.Count > minLoadedItems)
			{
				StartCoroutine(unloadItem(loadedItems, false));
			}
			if (loadedGears.Count > minLoadedGears)
			{
				StartCoroutine(unloadItem(loadedGears, false));
			}
			if (loadedSpawnables.Count > minLoadedSpawnables)
			{
				StartCoroutine(unloadSpawnable(loadedSpawnables, false));
			}
			// Operables use the spawnable check, so a spawned object still in the scene keeps them
			// loaded.
			if (loadedOperables.Count > minLoadedOperables)
			{
				StartCoroutine(unloadSpawnable(loadedOperables, false));
			}
			if (loadedTextures.Count > minLoadedTextures)
			{
				StartCoroutine(unloadTexture(loadedTextures, false));
			}
			if (unloadAssets && !unloadingAssets)
			{
				StartCoroutine(unloadUnusedAssets());
			}
		}
		if (reduceConcurrentDownloads && DynamicAssets.IsDownloading())
		{
			return;
		}
		int slotLimit = 0;
		if ((bool)NetworkFunctions.network && NetworkFunctions.network.isClient)
		{
			slotLimit = ((NavMenuViewController.getMenuState() != MenuState.None || VehicleSpawnGUI.theInstance.IsOpen()) ? downloadSlots : Mathf.Min(downloadSlots, 1));
		}
		else
		{
			slotLimit = downloadSlots;
		}
		// An entry with itemID -1, or whose path is already downloading, is removed from the queue
		// and not put back; a later request has to queue it again.
		if (downloadCount < slotLimit && downloadQueue.Count > 0)
		{
			DownloadQueue nextItemDownload = this.downloadQueue[0];
			this.downloadQueue.RemoveAt(0);
			if (nextItemDownload.itemID != -1 && !dynamicAssetController.isActiveDownloadPath(nextItemDownload.path))
			{
				downloadCount++;
				activeDownloadPaths.Add(nextItemDownload.path);
				StartCoroutine(dynamicAssetController.downloadItemFromQueue(nextItemDownload.itemID, nextItemDownload.path, nextItemDownload.version, nextItemDownload.isHD));
			}
		}
		if ((bool)NetworkFunctions.network && NetworkFunctions.network.isClient)
		{
			slotLimit = ((NavMenuViewController.getMenuState() != MenuState.None || VehicleSpawnGUI.theInstance.IsOpen()) ? downloadImageSlots : Mathf.Min(downloadImageSlots, 1));
		}
		else
		{
			slotLimit = downloadImageSlots;
		}
		if (downloadImageCount < slotLimit && downloadImageQueue.Count > 0)
		{
			DownloadQueue nextImageDownload = downloadImageQueue[0];
			downloadImageQueue.RemoveAt(0);
			if (nextImageDownload.gearID != -1 && !dynamicAssetController.isActiveDownloadPath(nextImageDownload.path))
			{
				downloadImageCount++;
				activeDownloadPaths.Add(nextImageDownload.path);
				StartCoroutine(downloadImageFromQueue(nextImageDownload.gearID, nextImageDownload.path, nextImageDownload.version, nextImageDownload.manualManage, (TextureCallback)RuntimeServices.Coerce(nextImageDownload.callback, typeof(TextureCallback))));
			}
		}
		// Thumbnails use their full cap in every menu state. Instead of being dropped, a busy path
		// is handed to a waiter that checks again later.
		if (downloadThumbCount < downloadThumbSlots && downloadThumbQueue.Count > 0)
		{
			DownloadQueue q = downloadThumbQueue[0];
			downloadThumbQueue.RemoveAt(0);
			StartCoroutine(WaitForThumbDownload(q));
		}
	}

	/// <summary>
	/// Checks once a second for up to 10 seconds until no other download holds the path, then
	/// claims it and counts the slot. If the path stays busy for the whole period, the request ends
	/// with no download and no callback.
	/// </summary>
	private IEnumerator WaitForThumbDownload(DownloadQueue q)
	{
		float maxWait = Time.time + 10f;
		while (Time.time < maxWait)
		{
			yield return new WaitForSeconds(1f);
			if (isActiveDownloadPath(q.path))
			{
				continue;
			}
			// A version of -1 marks an unversioned thumbnail, which is fetched with plain WWW and
			// skips the cache.
			if (q.version != -1)
			{
				downloadThumbCount++;
				activeDownloadPaths.Add(q.path);
				StartCoroutine(downloadImageFromQueue(-1, q.path, q.version, q.manualManage, (TextureCallback)RuntimeServices.Coerce(q.callback, typeof(TextureCallback))));
				yield break;
			}
			downloadThumbCount++;
			activeDownloadPaths.Add(q.path);
			StartCoroutine(downloadImageFromQueue(-1, q.path, (TextureCallback)RuntimeServices.Coerce(q.callback, typeof(TextureCallback))));
			break;
		}
	}

	/// <summary>
	/// Linear search for an exact string match, so paths that differ in case or spacing count as
	/// different downloads.
	/// </summary>
	private bool isActiveDownloadPath(string path)
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(activeDownloadPaths);
		while (enumerator.MoveNext())
		{
			string activePath = (string)RuntimeServices.Coerce(enumerator.Current, typeof(string));
			if (path == activePath)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Removes only the first match. Removing a path that is not listed does nothing, which is why
	/// the coroutines can call this more than once on the same path.
	/// </summary>
	private void removeActiveDownloadPath(string path)
	{
		for (int i = 0; i < activeDownloadPaths.Count; i++)
		{
			if (path == activeDownloadPaths[i])
			{
				activeDownloadPaths.RemoveAt(i);
				break;
			}
		}
	}

	/// <summary>
	/// With useLocalAssets, returns a file URL to a SharedData folder next to the build. On macOS
	/// dataPath points inside the app bundle's Contents folder, so it goes up two levels:
	/// /Games/App.app/Contents/../.. resolves to /Games.
	/// </summary>
	public static string getBasePath()
	{
		if (theInstance.useLocalAssets)
		{
			string localRoot = Application.dataPath;
			localRoot = ((Application.platform != RuntimePlatform.OSXPlayer) ? RuntimeServices.op_Addition(localRoot, "/..") : RuntimeServices.op_Addition(localRoot, "/../.."));
			return RuntimeServices.op_Addition(RuntimeServices.op_Addition("file://", localRoot), "/SharedData/");
		}
		return s_baseURL;
	}

	/// <summary>
	/// Builds the download URL for an item bundle; gear returns null. Tracks, operables, skins and
	/// cosmetics go under spawnables/, or under spawnables_low/ with a _low.spn file when low
	/// spawnables are allowed and quality is 0 or the platform is WebGL. Every other item goes
	/// under weapons_low/ with a _low.bin file.
	/// </summary>
	public static string getDownloadPath(InventoryItem item)
	{
		string assetPath = string.Empty;
		// An explicit item path takes priority over the name-based default.
		if (!string.IsNullOrEmpty(item.path) && item.path != string.Empty)
		{
			assetPath = item.path;
		}
		if (item.isGear())
		{
			return null;
		}
		if (item.itemType == ItemType.Track || item.isOperable() || item.itemType == ItemType.Skin || item.itemType == ItemType.Cosmetic)
		{
			if (assetPath == string.Empty)
			{
				assetPath = RuntimeServices.op_Addition(item.objectName, ".spn");
			}
			if (InventoryController.theInstance.allowLowSpawnables && (GameSettingsController.qualitySetting == 0 || Application.platform == RuntimePlatform.WebGLPlayer))
			{
				assetPath = RuntimeServices.op_Addition("spawnables_low/", assetPath.Replace(".spn", "_low.spn"));
			}
			else
			{
				assetPath = RuntimeServices.op_Addition("spawnables/", assetPath);
			}
		}
		else
		{
			if (assetPath == string.Empty)
			{
				// Example: objectName "Big Gun" gives "Big Gun.bin", then "weapons_low/Big
				// Gun_low.bin", which the return line lowercases and underscores to
				// weapons_low/big_gun_low.bin.
				assetPath = RuntimeServices.op_Addition(item.objectName, ".bin");
			}
			assetPath = RuntimeServices.op_Addition("weapons_low/", assetPath.Replace(".bin", "_low.bin"));
		}
		// Spaces become underscores before escaping, the + that escaping produces becomes %20, and
		// escaped slashes (%2f) are turned back into / so folder separators survive.
		return RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(s_baseURL, theInstance.sharedPath), theInstance.downloadPath), WWW.EscapeURL(assetPath.ToLower().Replace(" ", "_")).Replace("+", "%20").Replace("%2f", "/")), assetExtension);
	}

	/// <summary>
	/// Takes the last path segment and removes the final extension: "a/b/c.unity3d" ends in
	/// "c.unity3d", its extension is "unity3d", so the result is "c". A path with no dot comes back
	/// as its last segment.
	/// </summary>
	public static string getName(string path)
	{
		string[] pathSegments = path.Split("/"[0]);
		string[] dotParts = path.Split("."[0]);
		return pathSegments[pathSegments.Length - 1].Replace(RuntimeServices.op_Addition(".", dotParts[dotParts.Length - 1]), string.Empty);
	}

	public virtual void loadItem(int id, string path, int version)
	{
		loadItem(id, path, version, false);
	}

	/// <summary>
	/// HD requests skip the queue and the slot cap and start at once. Other requests are queued,
	/// with items already in the cache placed ahead of every uncached entry.
	/// </summary>
	public virtual void loadItem(int id, string path, int version, bool isHD)
	{
		DynamicAssetController dynamicAssetController = this;
		if (failedDownloads.ContainsKey(path))
		{
			return;
		}
		// An invalid version is only logged; the request still goes ahead with -1 plus the offset.
		if (version == -1)
		{
			LogMgr.LogWarning(RuntimeServices.op_Addition("Invalid version number: ", path));
		}
		if (isHD)
		{
			if (id != -1 && !dynamicAssetController.isActiveDownloadPath(path))
			{
				downloadCount++;
				activeDownloadPaths.Add(path);
				StartCoroutine(dynamicAssetController.downloadItemFromQueue(id, path, version + s_versionOffset, isHD));
			}
			return;
		}
		int priority = 0;
		// Each cached entry is inserted before the first entry with priority 0, so cached entries
		// keep their arrival order among themselves. Example: queue [c1, u1, u2] plus new cached
		// c2 becomes [c1, c2, u1, u2]. The id must be a valid itemList index.
		if (Caching.IsVersionCached(getDownloadPath(InventoryController.itemList[id]), version + s_versionOffset))
		{
			priority = 1;
			for (int i = 0; i < downloadQueue.Count; i++)
			{
				if (downloadQueue[i].priority < 1)
				{
					downloadQueue.Insert(i, new DownloadQueue(path, version + s_versionOffset, id, -1, null, isHD, priority));
					return;
				}
			}
		}
		downloadQueue.Add(new DownloadQueue(path, version + s_versionOffset, id, -1, null, isHD, priority));
	}

	public virtual void downloadImageOnce(string thePath, int version, TextureCallback callback)
	{
		if (!failedDownloads.ContainsKey(thePath))
		{
			downloadImageQueue.Add(new DownloadQueue(thePath, version + s_versionOffset, true, callback));
		}
	}

	public virtual void downloadImage(string thePath, TextureCallback callback)
	{
		if (!failedDownloads.ContainsKey(thePath))
		{
			downloadImageQueue.Add(new DownloadQueue(thePath, -1, -1, -1, callback));
		}
	}

	public virtual void downloadImage(string thePath, int version, TextureCallback callback)
	{
		if (!failedDownloads.ContainsKey(thePath))
		{
			downloadImageQueue.Add(new DownloadQueue(thePath, version + s_versionOffset, -1, -1, callback));
		}
	}

	/// <summary>
	/// An unversioned thumbnail is later fetched by the waiter with plain WWW, outside the cache.
	/// </summary>
	public virtual void downloadThumb(string thePath, TextureCallback callback)
	{
		if (!failedDownloads.ContainsKey(thePath))
		{
			downloadThumbQueue.Add(new DownloadQueue(thePath, -1, -1, -1, callback));
		}
	}

	public virtual void downloadThumb(string thePath, int version, TextureCallback callback)
	{
		downloadThumbQueue.Add(new DownloadQueue(thePath, version + s_versionOffset, -1, -1, callback));
	}

	/// <summary>
	/// Waits up to 15 seconds, in 0.25 s steps, for another download of the same path to finish,
	/// then claims the path and runs the cache loader. It changes no slot counter, so Update's caps
	/// do not limit these downloads.
	/// </summary>
	public virtual IEnumerator downloadGear(string path, int id, int version, TextureCallback callback)
	{
		if (failedDownloads.ContainsKey(path))
		{
			yield break;
		}
		float start = Time.time;
		while (isActiveDownloadPath(path))
		{
			if (Time.time - start > 15f)
			{
				yield break;
			}
			yield return new WaitForSeconds(0.25f);
		}
		activeDownloadPaths.Add(path);
		yield return StartCoroutine(downloadGearFromCache(path, id, version + s_versionOffset, callback));
	}

	/// <summary>
	/// Returns a texture already in loadedTextures when one is found. Otherwise it downloads
	/// through the cache: for a .unity3d bundle it takes the first Texture asset and, when id is
	/// not -1, keeps it in loadedTextures; for a plain image it decodes into a compressed DXT1
	/// texture with mipmaps.
	/// </summary>
	public virtual IEnumerator downloadGearFromCache(string path, int id, int version, TextureCallback callback)
	{
		Texture texture = null;
		// The loaded-texture lookup only runs when there is a callback to receive the result and a
		// real id.
		if (callback != null && id != -1)
		{
			texture = getTexture(path);
		}
		if ((bool)texture)
		{
			removeActiveDownloadPath(path);
			callback(id, texture);
			yield break;
		}
		WWW www = WWW.LoadFromCacheOrDownload(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(s_baseURL, sharedPath), downloadPath), WWW.EscapeURL(path.ToLower().Replace(" ", "_")).Replace("+", "%20").Replace("%2f", "/")), version);
		www.threadPriority = ThreadPriority.Low;
		yield return www;
		// The length check keeps Substring in range; only the .unity3d suffix selects the bundle
		// branch.
		if (path.Length > 8 && path.Substring(path.Length - 8, 8) == ".unity3d")
		{
			if (string.IsNullOrEmpty(www.error))
			{
				AssetBundle assetBundle = www.assetBundle;
				if (!assetBundle)
				{
					removeActiveDownloadPath(path);
					if (www != null)
					{
						www.Dispose();
						www = null;
					}
					LogMgr.LogWarning(RuntimeServices.op_Addition("Failed download: ", path));
					yield break;
				}
				object[] assets = null;
				object mainAsset = null;
				// Background loading checks the async request every half second instead of
				// blocking the frame.
				if (loadInBackground)
				{
					AssetBundleRequest assetRequest = assetBundle.LoadAllAssetsAsync(typeof(Texture));
					assetRequest.priority = 0;
					while (!assetRequest.isDone)
					{
						yield return new WaitForSeconds(0.5f);
					}
					assets = assetRequest.allAssets;
				}
				else
				{
					assets = assetBundle.LoadAllAssets(typeof(Texture));
				}
				object[] loadedAssets = assets;
				int i = 0;
				for (int assetCount = loadedAssets.Length; i < assetCount; i++)
				{
					if (typeof(Texture).IsAssignableFrom(loadedAssets[i].GetType()))
					{
						mainAsset = loadedAssets[i];
						break;
					}
				}
				if (!RuntimeServices.EqualityOperator(mainAsset, null))
				{
					texture = mainAsset as Texture;
					if (id != -1)
					{
						loadedTextures.Add(new LoadedTexture(RuntimeServices.op_Addition(downloadPath, path), texture, assetBundle, false));
					}
					removeActiveDownloadPath(path);
					if (callback != null)
					{
						callback(id, texture);
					}
				}
			}
		}
		else
		{
			removeActiveDownloadPath(path);
			if (!string.IsNullOrEmpty(www.error) || !www.texture)
			{
				if (www != null)
				{
					www.Dispose();
					www = null;
				}
				LogMgr.LogWarning(RuntimeServices.op_Addition("Failed download: ", path));
				yield break;
			}
			LogMgr.Log(RuntimeServices.op_Addition("callback for: ", path));
			// The 1×1 size is only a starting point; LoadImageIntoTexture resizes the texture to
			// the downloaded image.
			Texture2D image = new Texture2D(1, 1, TextureFormat.DXT1, true);
			www.LoadImageIntoTexture(image);
			image.Compress(true);
			if (callback != null)
			{
				callback(id, image);
			}
		}
		removeActiveDownloadPath(path);
		if (www != null)
		{
			www.Dispose();
			www = null;
		}
	}

	/// <summary>
	/// Loader without caching: plain WWW, up to four attempts 5 s apart. An id of -1 means the
	/// thumbnail counter is released; any other id releases the image counter.
	/// </summary>
	private IEnumerator downloadImageFromQueue(int id, string path, TextureCallback callback)
	{
		if ((bool)NetworkFunctions.network && NetworkFunctions.network.isServer)
		{
			yield break;
		}
		Texture texture = null;
		if (callback != null)
		{
			texture = getImage(path);
			if ((bool)texture)
			{
				removeActiveDownloadPath(path);
				if (id != -1)
				{
					downloadImageCount--;
				}
				else
				{
					downloadThumbCount--;
				}
				callback(id, texture);
				yield break;
			}
		}
		// A path ending in / names a folder, and with no callback nobody would receive the result.
		// Both cases end at once but still release the path and the slot.
		if (path.Substring(path.Length - 1, 1) == "/" || callback == null)
		{
			removeActiveDownloadPath(path);
			if (id != -1)
			{
				downloadImageCount--;
			}
			else
			{
				downloadThumbCount--;
			}
			yield break;
		}
		WWW www = null;
		AssetBundle assetBundle = null;
		int attempt = 0;
		// On success the loop breaks. After the fourth failure (attempt + 1 == 4) the path is
		// marked failed. A 404 marks it failed immediately. Any other error disposes the request
		// and waits 5 s before retrying.
		while (attempt < 4)
		{
			www = new WWW(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(s_baseURL, sharedPath), downloadPath), WWW.EscapeURL(path.ToLower().Replace(" ", "_")).Replace("+", "%20").Replace("%2f", "/")));
			www.threadPriority = ThreadPriority.Low;
			yield return www;
			if (www != null && string.IsNullOrEmpty(www.error))
			{
				break;
			}
			if (attempt + 1 == 4)
			{
				failedDownloads[path] = true;
				break;
			}
			if (www != null)
			{
				if (!string.IsNullOrEmpty(www.error) && www.error.Contains("404 Not Found"))
				{
					failedDownloads[path] = true;
					break;
				}
				www.Dispose();
				www = null;
			}
			yield return new WaitForSeconds(5f);
			attempt++;
		}
		// The slot is released here, before bundle extraction, so the next queued download can
		// start while this one still loads assets.
		if (id != -1)
		{
			downloadImageCount--;
		}
		else
		{
			downloadThumbCount--;
		}
		if (path.Length > 8 && path.Substring(path.Length - 8, 8) == ".unity3d")
		{
			if (string.IsNullOrEmpty(www.error))
			{
				assetBundle = www.assetBundle;
			}
			object mainAsset = null;
			if ((bool)assetBundle)
			{
				object[] assets = null;
				if (loadInBackground)
				{
					AssetBundleRequest assetRequest = assetBundle.LoadAllAssetsAsync(typeof(Texture));
					assetRequest.priority = 0;
					while (!assetRequest.isDone)
					{
						yield return new WaitForSeconds(0.5f);
					}
					assets = assetRequest.allAssets;
				}
				else
				{
					assets = assetBundle.LoadAllAssets(typeof(Texture));
				}
				int i = 0;
				object[] loadedAssets = assets;
				int assetCount = loadedAssets.Length;
				while (i < assetCount)
				{
					if (typeof(Texture).IsAssignableFrom(loadedAssets[i].GetType()))
					{
						mainAsset = loadedAssets[i];
						break;
					}
					i++;
				}
			}
			if (www == null || !assetBundle || RuntimeServices.EqualityOperator(mainAsset, null))
			{
				LogMgr.LogWarning(LogCategory.Download, RuntimeServices.op_Addition("Failed download: ", path));
				removeActiveDownloadPath(path);
				yield break;
			}
			texture = mainAsset as Texture;
			loadedImages.Add(new LoadedTexture(RuntimeServices.op_Addition(downloadPath, path), texture, assetBundle, true));
			removeActiveDownloadPath(path);
			if (callback != null)
			{
				callback(id, texture);
			}
			// Unloading with false frees the bundle's own data but keeps the extracted texture
			// that was handed to the callback.
			if ((bool)assetBundle)
			{
				assetBundle.Unload(false);
			}
		}
		else
		{
			removeActiveDownloadPath(path);
			if (www == null || !string.IsNullOrEmpty(www.error) || !www.texture)
			{
				LogMgr.LogWarning(LogCategory.Download, RuntimeServices.op_Addition("Failed download: ", path));
				yield break;
			}
			if (callback != null)
			{
				// Mipmaps are built only when id is not -1, so thumbnails and other id -1 images
				// get none.
				Texture2D image = new Texture2D(1, 1, TextureFormat.DXT1, id != -1);
				www.LoadImageIntoTexture(image);
				image.Compress(true);
				callback(id, image);
			}
		}
		removeActiveDownloadPath(path);
		if (!RuntimeServices.EqualityOperator(www, null))
		{
			www.Dispose();
			www = null;
		}
	}

	/// <summary>
	/// Same flow as the overload above, but the fetch goes through the cache with the given
	/// version, and manualManage keeps the texture out of loadedImages.
	/// </summary>
	private IEnumerator downloadImageFromQueue(int id, string path, int version, bool manualManage, TextureCallback callback)
	{
		if ((bool)NetworkFunctions.network && NetworkFunctions.network.isServer)
		{
			yield break;
		}
		Texture texture = null;
		if (callback != null)
		{
			texture = getImage(path);
			if ((bool)texture)
			{
				removeActiveDownloadPath(path);
				if (id != -1)
				{
					downloadImageCount--;
				}
				else
				{
					downloadThumbCount--;
				}
				callback(id, texture);
				yield break;
			}
		}
		if (path.Substring(path.Length - 1, 1) == "/" || callback == null)
		{
			removeActiveDownloadPath(path);
			if (id != -1)
			{
				downloadImageCount--;
			}
			else
			{
				downloadThumbCount--;
			}
			yield break;
		}
		WWW www = null;
		AssetBundle assetBundle = null;
		int count = 0;
		while (count < 4)
		{
			www = WWW.LoadFromCacheOrDownload(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(s_baseURL, sharedPath), downloadPath), WWW.EscapeURL(path.ToLower().Replace(" ", "_")).Replace("+", "%20").Replace("%2f", "/")), version);
			www.threadPriority = ThreadPriority.Low;
			yield return www;
			if (www != null && string.IsNullOrEmpty(www.error))
			{
				break;
			}
			if (count + 1 == 4)
			{
				failedDownloads[path] = true;
				break;
			}
			if (www != null)
			{
				if (!string.IsNullOrEmpty(www.error) && www.error.Contains("404 Not Found"))
				{
					failedDownloads[path] = true;
					break;
				}
				www.Dispose();
				www = null;
			}
			yield return new WaitForSeconds(5f);
			count++;
		}
		if (id != -1)
		{
			downloadImageCount--;
		}
		else
		{
			downloadThumbCount--;
		}
		if (path.Length > 8 && path.Substring(path.Length - 8, 8) == ".unity3d")
		{
			if (string.IsNullOrEmpty(www.error))
			{
				assetBundle = www.assetBundle;
			}
			object mainAsset = null;
			if ((bool)assetBundle)
			{
				object[] assets = null;
				if (loadInBackground)
				{
					AssetBundleRequest assetRequest = assetBundle.LoadAllAssetsAsync(typeof(Texture));
					assetRequest.priority = 0;
					while (!assetRequest.isDone)
					{
						yield return new WaitForSeconds(0.5f);
					}
					assets = assetRequest.allAssets;
				}
				else
				{
					assets = assetBundle.LoadAllAssets(typeof(Texture));
				}
				int i = 0;
				object[] loadedAssets = assets;
				int assetCount = loadedAssets.Length;
				while (i < assetCount)
				{
					if (typeof(Texture).IsAssignableFrom(loadedAssets[i].GetType()))
					{
						mainAsset = loadedAssets[i];
						break;
					}
					i++;
				}
			}
			if (www == null || !assetBundle || RuntimeServices.EqualityOperator(mainAsset, null))
			{
				LogMgr.LogWarning(LogCategory.Download, RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Failed download (", www.error), "): "), s_baseURL), sharedPath), downloadPath), path.ToLower()));
				removeActiveDownloadPath(path);
				yield break;
			}
			texture = mainAsset as Texture;
			if (!manualManage)
			{
				loadedImages.Add(new LoadedTexture(RuntimeServices.op_Addition(downloadPath, path), texture, assetBundle, true));
			}
			removeActiveDownloadPath(path);
			if (callback != null)
			{
				callback(id, texture);
			}
			if ((bool)assetBundle)
			{
				assetBundle.Unload(false);
			}
		}
		else
		{
			removeActiveDownloadPath(path);
			if (!string.IsNullOrEmpty(www.error) || !www.texture)
			{
				LogMgr.LogWarning(LogCategory.Download, RuntimeServices.op_Addition("Failed download: ", path));
				yield break;
			}
			LogMgr.Log(RuntimeServices.op_Addition("callback for: ", path));
			if (callback != null)
			{
				Texture2D image = new Texture2D(1, 1, TextureFormat.DXT1, id != -1);
				www.LoadImageIntoTexture(image);
				image.Compress(true);
				callback(id, image);
			}
		}
		removeActiveDownloadPath(path);
		if (!RuntimeServices.EqualityOperator(www, null))
		{
			www.Dispose();
		}
	}

	/// <summary>
	/// Downloads an item bundle in up to four attempts while showing progress on the inventory
	/// item. Non-HD items wait on lastItemLoadedTime. The coroutine then picks a GameObject that
	/// has ItemScript and reports it to InventoryController.
	/// </summary>
	private IEnumerator downloadItemFromQueue(int id, string path, int version, bool isHD)
	{
		// Folder paths and id -1 release the path and the item slot immediately.
		if (path.Substring(path.Length - 1, 1) == "/" || id == -1)
		{
			removeActiveDownloadPath(path);
			downloadCount--;
			yield break;
		}
		WWW www = null;
		AssetBundle assetBundle = null;
		float startTime = Time.time;
		float progress = 0f;
		bool timedOut = false;
		int count = 0;
		while (count < 4)
		{
			www = WWW.LoadFromCacheOrDownload(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(s_baseURL, sharedPath), downloadPath), WWW.EscapeURL(path.ToLower().Replace(" ", "_")).Replace("+", "%20").Replace("%2f", "/")), version);
			www.threadPriority = ThreadPriority.Low;
			float start = Time.time;
			float lastProgress = www.progress;
			// A cached bundle's progress goes straight from 0 to 1; an uncached one is checked
			// every 0.5 s.
			if (Caching.IsVersionCached(getDownloadPath(InventoryController.itemList[id]), version))
			{
				InventoryController.itemList[id].progress = 0f;
				yield return www;
				InventoryController.itemList[id].progress = 1f;
			}
			else
			{
				while (!www.isDone)
				{
					yield return new WaitForSeconds(0.5f);
					// While real progress is below 5%, a display value grows by 0.1 per elapsed
					// second and stops at 0.9. Example: after 3 s with no real progress it reads
					// 0.3.
					if (www.progress < 0.05f)
					{
						progress += 0.1f * (Time.time - startTime);
						if (!(progress <= 0.9f))
						{
							progress = 0.9f;
						}
						startTime = Time.time;
					}
					else
					{
						progress = Mathf.Max(progress, www.progress);
					}
					if (lastProgress == progress)
					{
						if (!www.isDone && !(progress >= 0.92f) && !(Time.time - start <= 10f))
						{
							start = Time.time;
							LogMgr.LogWarning(LogCategory.Download, RuntimeServices.op_Addition("The download stalled for item: ", id));
						}
					}
					else
					{
						start = Time.time;
						lastProgress = www.progress;
						InventoryController.itemList[id].progress = lastProgress;
					}
				}
			}
			// HD downloads skip the pacing gate. Others wait for it, then push it forward 0.5 s
			// for cached bundles, 2 s with no menu open, and 1 s otherwise.
			if (!isHD)
			{
				while (Time.time < lastItemLoadedTime)
				{
					yield return new WaitForSeconds(0.25f);
				}
				if (Caching.IsVersionCached(getDownloadPath(InventoryController.itemList[id]), version))
				{
					lastItemLoadedTime = Time.time + 0.5f;
				}
				else if (NavMenuViewController.getMenuState() == MenuState.None)
				{
					lastItemLoadedTime = Time.time + 2f;
				}
				else
				{
					lastItemLoadedTime = Time.time + 1f;
				}
			}
			if (www != null && string.IsNullOrEmpty(www.error))
			{
				assetBundle = www.assetBundle;
			}
			if ((bool)assetBundle)
			{
				break;
			}
			// timedOut means the failure is permanent: four failed attempts, a 404, or below, a
			// bundle with no ItemScript object.
			if (count + 1 == 4)
			{
				timedOut = true;
				break;
			}
			if (!RuntimeServices.EqualityOperator(www, null))
			{
				if (!string.IsNullOrEmpty(www.error) && www.error.Contains("404 Not Found"))
				{
					timedOut = true;
					break;
				}
				www.Dispose();
				www = null;
			}
			yield return new WaitForSeconds(5f);
			count++;
		}
		// The item slot is released before extraction, so queued downloads can proceed while the
		// assets load.
		downloadCount--;
		GameObject mainAsset = null;
		if ((bool)assetBundle)
		{
			object[] assets = null;
			if (loadInBackground)
			{
				AssetBundleRequest assetRequest = assetBundle.LoadAllAssetsAsync(typeof(GameObject));
				assetRequest.priority = 0;
				while (!assetRequest.isDone)
				{
					yield return new WaitForSeconds(0.5f);
				}
				assets = assetRequest.allAssets;
				int i = 0;
				object[] loadedAssets = assets;
				int assetCount = loadedAssets.Length;
				while (i < assetCount)
				{
					if ((bool)(ItemScript)((GameObject)RuntimeServices.Coerce(loadedAssets[i], typeof(GameObject))).GetComponent(typeof(ItemScript)))
					{
						mainAsset = (GameObject)RuntimeServices.Coerce(loadedAssets[i], typeof(GameObject));
						break;
					}
					i++;
				}
			}
			// If the async scan found nothing, or loading is synchronous, every asset is loaded by
			// name. Because the loop does not break, the last GameObject with ItemScript is the
			// one kept.
			if (mainAsset == null)
			{
				object loadedAsset = null;
				string[] allAssetNames = assetBundle.GetAllAssetNames();
				for (count = 0; count < allAssetNames.Length; count++)
				{
					loadedAsset = assetBundle.LoadAsset(allAssetNames[count]);
					if (RuntimeServices.EqualityOperator(loadedAsset.GetType(), typeof(GameObject)) && (bool)(ItemScript)(loadedAsset as GameObject).GetComponent(typeof(ItemScript)))
					{
						mainAsset = loadedAsset as GameObject;
					}
				}
			}
			if (mainAsset == null)
			{
				timedOut = true;
				LogMgr.LogError(RuntimeServices.op_Addition("Please rebuild assetBundle: ", path));
			}
		}
		if (timedOut)
		{
			failedDownloads[path] = true;
		}
		// Any failure resets progress, unloads the bundle and disposes the request.
		// finishedDownloadingItem hears about the failure only when timedOut is false.
		if (www == null || !string.IsNullOrEmpty(www.error) || !assetBundle || mainAsset == null)
		{
			if (www != null && !string.IsNullOrEmpty(www.error))
			{
				LogMgr.LogWarning(LogCategory.Download, RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(www.error, ": "), s_baseURL), sharedPath), downloadPath), path.ToLower()), ", Attempts: "), count));
			}
			else
			{
				LogMgr.LogWarning(LogCategory.Download, RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Failed download: ", s_baseURL), sharedPath), downloadPath), path.ToLower()), ", Attempts: "), count));
			}
			removeActiveDownloadPath(path);
			InventoryController.itemList[id].progress = 0;
			if (!timedOut)
			{
				InventoryController.theInstance.finishedDownloadingItem(id, null, null, isHD);
			}
			if ((bool)assetBundle)
			{
				assetBundle.Unload(false);
			}
			if (www != null)
			{
				www.Dispose();
			}
			yield break;
		}
		removeActiveDownloadPath(path);
		InventoryController.itemList[id].progress = 1f;
		// Non-HD bundles are added to the loaded lists and so can be unloaded later; HD bundles go
		// on to InventoryController without being listed here.
		if (assetBundle != null && !isHD)
		{
			loadItem(id, assetBundle);
		}
		InventoryController.theInstance.finishedDownloadingItem(id, mainAsset, assetBundle, isHD);
		if (www != null)
		{
			www.Dispose();
		}
		// Leaves at least 0.25 s before the next non-HD item may continue.
		lastItemLoadedTime = Mathf.Max(lastItemLoadedTime, Time.time + 0.25f);
	}

	/// <summary>
	/// Linear search of loadedTextures by key, after turning spaces in the requested path into
	/// underscores.
	/// </summary>
	private Texture getTexture(string path)
	{
		string textureKey = path.Replace(" ", "_");
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(loadedTextures);
		while (enumerator.MoveNext())
		{
			LoadedTexture loadedTexture = (LoadedTexture)RuntimeServices.Coerce(enumerator.Current, typeof(LoadedTexture));
			if (loadedTexture.key == textureKey)
			{
				return loadedTexture.getTexture();
			}
		}
		return null;
	}

	/// <summary>
	/// Same lookup as getTexture, but over loadedImages.
	/// </summary>
	private Texture getImage(string path)
	{
		string textureKey = path.Replace(" ", "_");
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(loadedImages);
		while (enumerator.MoveNext())
		{
			LoadedTexture loadedTexture = (LoadedTexture)RuntimeServices.Coerce(enumerator.Current, typeof(LoadedTexture));
			if (loadedTexture.key == textureKey)
			{
				return loadedTexture.getTexture();
			}
		}
		return null;
	}

	/// <summary>
	/// Adds the bundle to the item's bundle list and files the item by kind: tracks and skins with
	/// spawnables, operables on their own, everything else with items. Setting lastEquipped marks
	/// the item as recently used, which the unload grace check compares against.
	/// </summary>
	public virtual void loadItem(int id, AssetBundle asset)
	{
		InventoryItem inventoryItem = InventoryController.itemList[id];
		if (inventoryItem.assetBundles == null)
		{
			inventoryItem.assetBundles = new List<AssetBundle>();
		}
		inventoryItem.assetBundles.Add(asset);
		if (inventoryItem.itemType == ItemType.Track || inventoryItem.itemType == ItemType.Skin)
		{
			loadedSpawnables.Add(inventoryItem);
		}
		else if (inventoryItem.isOperable())
		{
			loadedOperables.Add(inventoryItem);
		}
		else
		{
			loadedItems.Add(inventoryItem);
		}
		inventoryItem.lastEquipped = Time.time;
	}

	public virtual void loadGear(int id)
	{
		loadedGears.Add(InventoryController.itemList[id]);
		InventoryController.itemList[id].lastEquipped = Time.time;
	}

	/// <summary>
	/// Checks one entry per frame and collects up to four unused textures. An entry is skipped if
	/// it is pinned or was checked within the last 8–11 s; otherwise it is checked again and its
	/// next check is scheduled, or reset to 0 when unused.
	/// </summary>
	public virtual IEnumerator unloadTexture(List<LoadedTexture> textures, bool timeOut)
	{
		int itemsUnloaded = default(int);
		int[] itemsToRemove = new int[4];
		int i = 0;
		while (i < textures.Count)
		{
			LoadedTexture loadedTexture = textures[i];
			bool isInUse = false;
			if (loadedTexture.dontUnload)
			{
				isInUse = true;
			}
			else if (loadedTexture.nextUnloadCheck >= Time.time)
			{
				isInUse = true;
			}
			else
			{
				loadedTexture.nextUnloadCheck = Time.time + UnityEngine.Random.Range(8f, 11f);
				isInUse = isTextureActive(loadedTexture.texture);
				if (!isInUse)
				{
					loadedTexture.nextUnloadCheck = 0;
				}
			}
			if (!isInUse)
			{
				itemsToRemove[itemsUnloaded] = i;
				itemsUnloaded++;
				if (itemsUnloaded == 4)
				{
					break;
				}
			}
			yield return null;
			int nextIndex = i + 1;
			i = nextIndex;
		}
		// Removals start from the highest index. Each started coroutine removes its entry before
		// its first yield, so the lower indices still point at the right entries. Example: with
		// picks 2 and 5, index 5 is removed first and index 2 is unchanged.
		for (i = itemsUnloaded - 1; i >= 0; i--)
		{
			StartCoroutine(unloadTexture(itemsToRemove[i], textures, timeOut));
		}
	}

	/// <summary>
	/// Takes the entry out of the list at once, then checks it every 10 s for 20 s, or 60 s with
	/// timeOut. If it was accessed or becomes active again, it goes back to the list and the
	/// coroutine ends. Otherwise its asset is unloaded and an unused-asset sweep may be requested.
	/// </summary>
	public virtual IEnumerator unloadTexture(int index, List<LoadedTexture> textures, bool timeOut)
	{
		LoadedTexture tex = null;
		if (index != -1)
		{
			tex = textures[index];
			textures.RemoveAt(index);
			if (tex != null)
			{
				float lastSeen = tex.lastAccessed;
				float timeOutTime = default(float);
				timeOutTime = ((!timeOut) ? (Time.time + 20f) : (Time.time + 60f));
				while (Time.time < timeOutTime)
				{
					yield return new WaitForSeconds(10f);
					if (!(Mathf.Abs(tex.lastAccessed - lastSeen) >= 1f) && !isTextureActive(tex.texture))
					{
						continue;
					}
					textures.Add(tex);
					yield break;
				}
				tex.unloadAsset();
			}
		}
		if (!(Time.time <= lastUnloadUsedTimer))
		{
			lastUnloadUsedTimer = Time.time + 20f;
			unloadAssets = true;
		}
	}

	/// <summary>
	/// A texture counts as active when a loaded gear item uses it or LocalCharacter reports it in
	/// use.
	/// </summary>
	public virtual bool isTextureActive(Texture tex)
	{
		for (int i = 0; i < loadedGears.Count; i++)
		{
			InventoryItem inventoryItem = loadedGears[i];
			if (inventoryItem.gear != null && inventoryItem.gear.hasTexture(tex))
			{
				return true;
			}
		}
		return LocalCharacter.isTextureActive(tex);
	}

	/// <summary>
	/// Same scan as the unloadItem pass, but an item counts as in use when a spawned object for it
	/// is loaded, any player has it equipped, or it is shown in the 3D preview.
	/// </summary>
	public virtual IEnumerator unloadSpawnable(List<InventoryItem> items, bool timeOut)
	{
		int itemsUnloaded = default(int);
		int[] itemsToRemove = new int[4];
		int i = 0;
		while (i < items.Count)
		{
			InventoryItem item = items[i];
			bool isInUse = false;
			if (item.dontUnload)
			{
				isInUse = true;
			}
			else if (item.nextUnloadCheck >= Time.time)
			{
				isInUse = true;
			}
			else
			{
				item.nextUnloadCheck = Time.time + UnityEngine.Random.Range(8f, 11f);
				bool stillNeeded = SpawnableObject.isLoaded(item.id);
				if (!stillNeeded)
				{
					stillNeeded = InventoryController.isEquippedByAnyPlayer(item.id);
				}
				if (!stillNeeded)
				{
					stillNeeded = Item3DPreview.getItemPreview() == item.id;
				}
				isInUse = stillNeeded;
				if (!isInUse)
				{
					item.nextUnloadCheck = 0;
				}
			}
			if (!isInUse)
			{
				itemsToRemove[itemsUnloaded] = i;
				itemsUnloaded++;
				if (itemsUnloaded == 4)
				{
					break;
				}
			}
			yield return null;
			int nextIndex = i + 1;
			i = nextIndex;
		}
		for (i = itemsUnloaded - 1; i >= 0; i--)
		{
			// The spawnable list is released through the same unloadItem path, with isSpawnable
			// passed as true.
			StartCoroutine(unloadItem(itemsToRemove[i], items, timeOut, true));
		}
	}

	/// <summary>
	/// Collects up to four items that are not previewed, not equipped by any player and not
	/// equipped by any character, checking one entry per frame.
	/// </summary>
	public virtual IEnumerator unloadItem(List<InventoryItem> items, bool timeOut)
	{
		int itemsUnloaded = default(int);
		int[] itemsToRemove = new int[4];
		int i = 0;
		while (i < items.Count)
		{
			InventoryItem item = items[i];
			bool isInUse = false;
			if (item.dontUnload)
			{
				isInUse = true;
			}
			else if (item.nextUnloadCheck >= Time.time)
			{
				isInUse = true;
			}
			else
			{
				item.nextUnloadCheck = Time.time + UnityEngine.Random.Range(8f, 11f);
				bool stillNeeded = Item3DPreview.getItemPreview() == item.id;
				if (!stillNeeded)
				{
					stillNeeded = InventoryController.isEquippedByAnyPlayer(item.id);
				}
				if (!stillNeeded)
				{
					stillNeeded = LocalCharacter.isEquippedByAnyCharacter(item.id);
				}
				isInUse = stillNeeded;
				if (!isInUse)
				{
					item.nextUnloadCheck = 0;
				}
			}
			if (!isInUse)
			{
				itemsToRemove[itemsUnloaded] = i;
				itemsUnloaded++;
				if (itemsUnloaded == 4)
				{
					break;
				}
			}
			yield return null;
			int nextIndex = i + 1;
			i = nextIndex;
		}
		for (i = itemsUnloaded - 1; i >= 0; i--)
		{
			StartCoroutine(unloadItem(itemsToRemove[i], items, timeOut, false));
		}
	}

	/// <summary>
	/// Removes the item, then every 5 s for 10 s, or 25 s with timeOut, checks whether it was used
	/// again (lastEquipped moved by more than 1 s), is still spawned or equipped, or is previewed.
	/// If so, it goes back to the list.
	/// </summary>
	public virtual IEnumerator unloadItem(int index, List<InventoryItem> items, bool timeOut, bool isSpawnable)
	{
		InventoryItem item = null;
		if (index != -1)
		{
			item = items[index];
			items.RemoveAt(index);
			if (item != null)
			{
				float lastEquipped = item.lastEquipped;
				float timeOutTime = default(float);
				timeOutTime = ((!timeOut) ? (Time.time + 10f) : (Time.time + 25f));
				while (Time.time < timeOutTime)
				{
					yield return new WaitForSeconds(5f);
					if (Mathf.Abs(item.lastEquipped - lastEquipped) > 1f || (isSpawnable && SpawnableObject.isLoaded(item.id)) || (!isSpawnable && (InventoryController.isEquippedByAnyPlayer(item.id) || LocalCharacter.isEquippedByAnyCharacter(item.id))) || Item3DPreview.getItemPreview() == item.id)
					{
						items.Add(item);
						yield break;
					}
				}
				// Clearing both download flags lets a later request download the item again. The
				// master entry is pointed at the placeholder weapon for its weapon type and at the
				// generic spawnable before the asset is unloaded.
				item.downloadItemStarted = false;
				item.downloadItemCompleted = false;
				InventoryController.theInstance.masterItemList[item.id].weapon = InventoryController.theInstance.placeHolderWeapons[item.weaponType].weapon;
				InventoryController.theInstance.masterItemList[item.id].spawnable = InventoryController.theInstance.genericSpawnable;
				item.unloadAsset();
			}
		}
		// An unused-asset sweep is requested at most once every 20 seconds.
		if (!(Time.time <= lastUnloadUsedTimer))
		{
			lastUnloadUsedTimer = Time.time + 20f;
			unloadAssets = true;
		}
	}

	/// <summary>
	/// Clears the request flag before the sweep so that requests arriving during it are noticed. If
	/// one arrived, it waits 3 s before allowing another sweep, so two sweeps never run back to
	/// back.
	/// </summary>
	public virtual IEnumerator unloadUnusedAssets()
	{
		unloadAssets = false;
		unloadingAssets = true;
		AsyncOperation asyn = Resources.UnloadUnusedAssets();
		asyn.priority = 0;
		while (!asyn.isDone)
		{
			yield return new WaitForSeconds(0.5f);
		}
		if (unloadAssets)
		{
			yield return new WaitForSeconds(3f);
		}
		unloadingAssets = false;
	}
}
