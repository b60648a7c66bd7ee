/*
 * Downloads asset bundles by index from an inspector-set array and derives one smoothed
 * loading-bar value from all downloads. Every instance tracks its in-flight assets in one static
 * list. The public loadAsset overloads start a coroutine that builds the URL with getPath,
 * optionally waits for other downloads, and polls the request. On failure it retries through
 * reloadAsset with a growing delay. On success it stores the bundle, can pull out its first
 * GameObject, and sends OnAssetLoaded to the object's components. The static progress methods
 * depend on initDownloadProgress and finishedDownload, and cancelAllDownloads signals running
 * coroutines by setting progress to -1.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
[Serializable]
public partial class DynamicAssets : MonoBehaviour
{
    /// <summary>
    /// Assigned by GameAssetScript.Awake from its own field; nothing in this class sets it.
    /// </summary>
    [NonSerialized]
    public static DynamicAssets gameAssets;
    /// <summary>
    /// Set in Awake by an instance flagged isMapAsset; if several exist, the last to wake is kept.
    /// </summary>
    [NonSerialized]
    public static DynamicAssets maps;
    /// <summary>
    /// Shared by every instance and recreated in each Awake; an asset is added at most once,
    /// guarded by Contains.
    /// </summary>
    [NonSerialized]
    public static System.Collections.Generic.List<DynamicAsset> loadingAsset;
    [NonSerialized]
    private static float simulatedProgress;
    /// <summary>
    /// Last value returned by getDownloadProgress, used as the base of each smoothing step.
    /// </summary>
    [NonSerialized]
    private static float lastProgress;
    /// <summary>
    /// Set by initDownloadProgress and cleared by finishedDownload; getDownloadProgress returns 0
    /// while this is false and lastProgress is below 1.
    /// </summary>
    [NonSerialized]
    private static bool downloadStarted;
    /// <summary>
    /// getDownloadProgress shows a timed ramp for the first 5 seconds after this moment.
    /// </summary>
    [NonSerialized]
    private static float lastActivity = -10f;
    public bool isMapAsset;
    /// <summary>
    /// May contain the tokens %shared/ and %platform/, which getPath replaces with paths from
    /// DynamicAssetController.
    /// </summary>
    public string assetPath = string.Empty;
    public string namePrefix = string.Empty;
    public DynamicAsset[] dynamicAssets;
    /// <summary>
    /// cancelAllDownloads does nothing unless this is set.
    /// </summary>
    public bool cancelDownloadOnDisconnect;
    public UnityEngine.ThreadPriority priority = UnityEngine.ThreadPriority.Low;
    /// <summary>
    /// Separate records used when the suffix names a basecamp or bootcamp variant.
    /// </summary>
    private DynamicAsset baseCampAsset;
    private DynamicAsset bootCampAsset;

    public static bool IsDownloading()
    {
        return DynamicAssets.loadingAsset.Count > 0;
    }
    public virtual void Awake()
    {
        DynamicAssets.loadingAsset = new System.Collections.Generic.List<DynamicAsset>();
        if (this.isMapAsset)
        {
            DynamicAssets.maps = this;
            // For example, "maps/arenas/" becomes "maps/arenas_2/".
            this.assetPath = this.assetPath.Replace("arenas/", "arenas_2/");
        }
    }

    public virtual void loadAsset(int id)
    {
        // Uses the versioned cache unless the controller is set to local assets.
        StartCoroutine(this.loadAsset(id, string.Empty, !DynamicAssetController.theInstance.useLocalAssets, string.Empty));
    }

    public virtual void loadAsset(int id, string path, string suffix)
    {
        StartCoroutine(this.loadAsset(id, path, !DynamicAssetController.theInstance.useLocalAssets, suffix));
    }

    /// <summary>
    /// Builds the URL as base path, expanded assetPath, optional subfolder, lower-cased asset path
    /// without ".unity3d", suffix, then ".unity3d". For example, path "Maps/Desert.unity3d" with
    /// subfolder "hd" and suffix "_low" ends in "hd/maps/desert_low.unity3d".
    /// </summary>
    public virtual string getPath(int id, string path, string suffix)
    {
        DynamicAsset asset = this.dynamicAssets[id];
        if (!(string.IsNullOrEmpty(path)) && path != string.Empty)
        {
            return DynamicAssetController.getBasePath() + this.assetPath.Replace("%shared/", DynamicAssetController.theInstance.sharedPath).Replace("%platform/", DynamicAssetController.platformPath)
                 + path + "/" + asset.path.ToLower().Replace(".unity3d", string.Empty) + suffix + ".unity3d";
        }
        else
        {
            return DynamicAssetController.getBasePath() + this.assetPath.Replace("%shared/", DynamicAssetController.theInstance.sharedPath).Replace("%platform/", DynamicAssetController.platformPath) + asset.path.ToLower().Replace(".unity3d", string.Empty) + suffix + ".unity3d";
        }
    }

    /// <summary>
    /// Runs one download for the asset at id, with useCache choosing between the versioned cache
    /// and a plain request.
    /// </summary>
    private System.Collections.IEnumerator loadAsset(int id, string path, bool useCache, string suffix)
    {
        {
            float lastProgress = 0;
            float time = -1;
            DynamicAsset asset = null;
            string url = null;
            if (id > UnityScript.Lang.Extensions.get_length(this.dynamicAssets) - 1)
            {
                LogMgr.LogWarning(LogCategory.All, "Invalid Asset ID: " + id);
                yield break;
            }

            // A variant suffix uses a copy holding the same name, path and version, and writes
            // that copy into the array slot. Later loads of that id, with any suffix, then start
            // from the copy.
            if (suffix == "basecamp" || suffix == "basecamp_low")
            {
                asset = this.baseCampAsset;
                if (asset == null)
                {
                    asset = new DynamicAsset();
                    asset.name = this.dynamicAssets[id].name;
                    asset.path = this.dynamicAssets[id].path;
                    asset.version = this.dynamicAssets[id].version;
                    this.baseCampAsset = asset;
                }

                this.dynamicAssets[id] = asset;
            }
            else if (suffix == "bootcamp" || suffix == "bootcamp_low")
            {
                asset = this.bootCampAsset;
                if (asset == null)
                {
                    asset = new DynamicAsset();
                    asset.name = this.dynamicAssets[id].name;
                    asset.path = this.dynamicAssets[id].path;
                    asset.version = this.dynamicAssets[id].version;
                    this.bootCampAsset = asset;
                }

                this.dynamicAssets[id] = asset;
            }
            else
            {
                asset = this.dynamicAssets[id];
            }

            asset.namePrefix = this.namePrefix;
            // If a GameObject is already loaded, the load counts as complete and GameAssetScript
            // is called directly instead of through SendMessage.
            if ((bool)(asset.gameObject))
            {
                asset.progress = 1;
                GameAssetScript script = (GameAssetScript)this.GetComponent(typeof(GameAssetScript));
                if (script != null)
                {
                    script.OnAssetLoaded(id);
                }

                yield break;
            }

            if (asset.progress > 0 || (bool)(asset.asset))
            {
                // A second request for an asset still in flight adds an entry to the shared list
                // only if none is there yet, and returns. The running coroutine removes that entry.
                if (!(asset.progress >= 1f))
                {
                    if (!DynamicAssets.loadingAsset.Contains(asset)) DynamicAssets.loadingAsset.Add(asset);
                    LogMgr.LogWarning(LogCategory.All, "Asset already downloading: " + asset.name + " (" + Mathf.Floor(asset.progress * 100) + ")");
                    yield break;
                }

                // A bundle that already finished loading is marked in flight again, and arenas are
                // unloaded. The coroutine then waits 4 seconds before downloading afresh.
                asset.progress = 0.001f;
                ClientScript.theInstance.unloadArenas();
                yield return new WaitForSeconds(4f);
            }

            // A small non-zero value makes a second request for this asset treat it as in flight.
            asset.progress = 0.001f;
            if (DynamicAssetController.theInstance.reduceConcurrentDownloads)
            {
                float startTime = Time.time;
                // Waits at most 60 seconds for other downloads. After that it gives up, drops the
                // entry a second request may have added and resets progress to 0 rather than start
                // a concurrent download.
                while (DynamicAssetController.IsDownloading() && DynamicAssets.IsDownloading() && Time.time - startTime <= 60f)
                {
                    yield return null;
                }

                if (!(Time.time - startTime <= 60f))
                {
                    this.removeFromDownloads(asset);
                    asset.progress = 0;
                    yield break;
                }
            }

            WWW www = null;
            url = this.getPath(id, path, suffix);
            LogMgr.Log("Downloading: " + url);
            if (useCache)
            {
                // The version passed to the cache is the asset's version plus a global offset, so
                // changing the offset changes the cache version of every asset.
                www = WWW.LoadFromCacheOrDownload(url, asset.version + DynamicAssetController.s_versionOffset);
            }
            else
            {
                www = new WWW(url);
            }

            www.threadPriority = UnityEngine.ThreadPriority.Normal;
            if (!DynamicAssets.loadingAsset.Contains(asset)) DynamicAssets.loadingAsset.Add(asset);
            float progress = 0f;
            float wait = Time.time;
            while (!(www.isDone))
            {
                // -1 comes from cancelAllDownloads; the loop notices it within one 0.25 second
                // poll and resets the asset to 0.
                if (asset.progress == -1)
                {
                    this.removeFromDownloads(asset);
                    asset.asset = null;
                    asset.progress = 0;
                    www.Dispose();
                    www = null;
                    LogMgr.LogWarning(LogCategory.All, "Cancelled Download");
                    yield break;
                }

                yield return new WaitForSeconds(0.25f);
                // While the reported progress is below 0.1, progress creeps by 0.005 per second,
                // so 4 seconds adds 0.02, capped at 0.9. Once the reported value is 0.1 or more,
                // progress is the larger of the two, so the shown value does not drop.
                if (www.progress >= 0.1f)
                {
                    progress = Mathf.Max(progress, www.progress);
                }
                else
                {
                    progress += 0.005f * (Time.time - wait);
                    if (progress > 0.9f)
                    {
                        progress = 0.9f;
                    }

                    wait = Time.time;
                }

                // This check keeps a cancel set during the wait from being overwritten before the
                // next loop check.
                if (asset.progress != -1) asset.progress = progress;
                // time is -1 on the first pass, so the first pass only records a baseline. After
                // that, unchanged progress below 0.92 logs a stall at most once every 20 seconds,
                // because time is reset on each warning.
                if (time != -1 && lastProgress == progress)
                {
                    if (!www.isDone && !(progress >= 0.92f) && !(Time.time <= time + 20f))
                    {
                        time = Time.time;
                        LogMgr.LogWarning(LogCategory.All, "The download stalled for: " + asset.name);
                    }
                }
                else
                {
                    lastProgress = progress;
                    time = Time.time;
                }
            }

            // The entry is removed before the result is checked, so a failed or finished asset no
            // longer counts in the progress average.
            this.removeFromDownloads(asset);
            // If another run already stored a bundle, this run ends without using its own
            // download.
            if ((bool)(asset.asset))
            {
                yield break;
            }

            // On failure the attempts count grows and the retry waits 2 seconds times that count,
            // so 2, 4, 6 seconds and so on, before starting a new download through reloadAsset.
            if ((www == null || !string.IsNullOrEmpty(www.error) || www.assetBundle == null))
            {
                if ((www != null))
                {
                    LogMgr.LogWarning(www.error + ": " + url);
                }

                asset.attempts = asset.attempts + 1;
                asset.asset = null;
                asset.progress = 0;
                yield return new WaitForSeconds(2f * asset.attempts);
                this.reloadAsset(id, path, suffix);
                if (!(www == null))
                {
                    www.Dispose();
                    www = null;
                }

                yield break;
            }

            asset.progress = 1;
            asset.asset = www.assetBundle;
            // Loads every GameObject from the bundle and keeps the first one. Background loading
            // is polled every 0.5 seconds.
            if (asset.autoLoad)
            {
                UnityEngine.Object[] objectTable = null;
                if (DynamicAssetController.theInstance.loadInBackground)
                {
                    AssetBundleRequest objectRequest = asset.asset.LoadAllAssetsAsync(typeof(GameObject));
                    objectRequest.priority = 2;
                    while (!(objectRequest.isDone))
                    {
                        yield return new WaitForSeconds(0.5f);
                    }

                    objectTable = objectRequest.allAssets;
                }
                else
                {
                    objectTable = asset.asset.LoadAllAssets(typeof(GameObject));
                }

                foreach (UnityEngine.Object o in objectTable)
                {
                    if (typeof(GameObject).IsAssignableFrom(o.GetType()))
                    {
                        asset.gameObject = (GameObject)o;
                        break;
                    }
                }
            }

            // Goes by name to every component on this GameObject that has OnAssetLoaded, such as
            // GameAssetScript or RCMusicScript.
            this.SendMessage("OnAssetLoaded", id, SendMessageOptions.DontRequireReceiver);
            if (asset.autoLoad && (asset.unload))
            {
                // Unload(false) frees the bundle but keeps objects already loaded from it, such as
                // gameObject.
                asset.asset.Unload(false);
            }

            if (!(www == null))
            {
                www.Dispose();
                www = null;
            }

            yield break;
        }
    }

    /// <summary>
    /// The first retry, with attempts at 1, reads through the cache. Later retries make plain
    /// requests that bypass it.
    /// </summary>
    private void reloadAsset(int id, string path, string suffix)
    {
        LogMgr.LogWarning(LogCategory.All, "Redownloading Asset: " + getURL(id));
        if (this.dynamicAssets[id].attempts == 1)
        {
            StartCoroutine(this.loadAsset(id, path, true, suffix));
        }
        else
        {
            StartCoroutine(this.loadAsset(id, path, false, suffix));
        }
    }

    /// <summary>
    /// Removes only the first match, which is enough because entries are added only when absent.
    /// </summary>
    private void removeFromDownloads(DynamicAsset d)
    {
        {
            for (int i = 0; i < DynamicAssets.loadingAsset.Count; i++)
            {
                if (DynamicAssets.loadingAsset[i] == d)
                {
                    DynamicAssets.loadingAsset.RemoveAt(i);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Base path plus the raw asset path, without assetPath expansion or suffix; used here only in
    /// the retry log.
    /// </summary>
    public virtual string getURL(int id)
    {
        return DynamicAssetController.getBasePath() + this.dynamicAssets[id].path;
    }
    #region DownloadProgress
    /// <summary>
    /// Resets the progress state and leaves downloadStarted false, so getDownloadProgress returns 0
    /// until initDownloadProgress runs.
    /// </summary>
    public static void init()
    {
        lastActivity = Time.time;
        lastProgress = 0;
        simulatedProgress = 0;
        downloadStarted = false;
    }

    /// <summary>
    /// Meant to be polled once per frame because it scales by Time.deltaTime. For 5 seconds after
    /// lastActivity it ramps linearly from 0 to 0.15. After that it blends the listed assets'
    /// average progress with the simulated value, and never lets the result fall below
    /// lastProgress.
    /// </summary>
    public static float getDownloadProgress()
    {
        if (lastProgress >= 1f || downloadStarted)
        {
            if (Time.time - lastActivity >= 5)
            {
                if (DynamicAssets.loadingAsset.Count == 0)
                {
                    // With nothing listed it eases toward 1, taking the larger of a lerp step and
                    // 0.2 per second. For example, from 0.5 with deltaTime 0.02 the lerp gives
                    // 0.505 and the linear step 0.504, so 0.505 is kept.
                    lastProgress = Mathf.Min(1f, Mathf.Max(Mathf.Lerp(lastProgress, 1f, 0.5f * UnityEngine.Time.deltaTime), lastProgress + 0.2f * UnityEngine.Time.deltaTime));
                    return lastProgress;
                }
                else
                {
                    float progress = 0f;
                    int i = 0;
                    {
                        System.Collections.IEnumerator iterator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(DynamicAssets.loadingAsset);
                        while (iterator.MoveNext())
                        {
                            System.Object thing = iterator.Current;
                            DynamicAsset asset = (DynamicAsset)(thing is DynamicAsset ? thing : RuntimeServices.Coerce(thing, typeof(DynamicAsset)));
                            // Cancelled assets are left out of the average. An asset at 0 counts
                            // in the divisor but adds nothing, and values above 1 count as 1. For
                            // example, entries at 0.4, 2 and -1 give (0.4 + 1) / 2 = 0.7.
                            if ((asset.progress != -1))
                            {
                                if (asset.progress > 0 && asset.progress <= 1)
                                {
                                    progress += asset.progress;
                                    UnityScript.Lang.UnityRuntimeServices.Update(iterator, asset);
                                }
                                else if (asset.progress > 1)
                                {
                                    progress += 1;
                                }

                                i += 1;
                            }
                        }
                    }

                    if ((i > 0))
                    {
                        progress /= i;
                    }
                    else
                    {
                        progress = 0;
                    }

                    // The simulated value creeps by 0.002 per second, up to 0.3, while downloads
                    // are incomplete.
                    if (i == 0 || progress < 1f)
                    {
                        simulatedProgress += Time.deltaTime * 0.002f;
                        if (simulatedProgress > 0.3f)
                        {
                            simulatedProgress = 0.3f;
                        }
                    }

                    if (!(progress < 1f))
                    {
                        // When every listed asset is complete, the value eases toward 1 by at
                        // least 0.05 per second.
                        progress = Mathf.Min(1f, Mathf.Max(Mathf.Lerp(lastProgress, 1f, 0.5f * UnityEngine.Time.deltaTime), lastProgress + 0.05f * UnityEngine.Time.deltaTime));
                        lastProgress = progress;
                        return lastProgress;
                    }
                    else
                    {
                        // The value moves a 0.5 × deltaTime share of the gap toward the largest of
                        // the simulated, previous and averaged values, so it cannot decrease.
                        progress = Mathf.Lerp(lastProgress, Mathf.Max(simulatedProgress, lastProgress, progress), 0.5f * UnityEngine.Time.deltaTime);
                        lastProgress = progress;
                        return lastProgress;
                    }
                }
            }
            else
            {
                // For example, 2 seconds after lastActivity this gives 0.06.
                simulatedProgress = ((Time.time - lastActivity) / 5f) * 0.15f;
                lastProgress = simulatedProgress;
                return simulatedProgress;
            }
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Starts a tracked loading phase and resets the smoothing. Listed assets already at 1 become
    /// 2, which the average counts as complete and getMostCompletedDownload skips.
    /// </summary>
    public static void initDownloadProgress()
    {
        downloadStarted = true;
        lastActivity = Time.time;
        lastProgress = 0;
        simulatedProgress = 0;
        {
            System.Collections.IEnumerator iterator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(DynamicAssets.loadingAsset);
            while (iterator.MoveNext())
            {
                System.Object thing = iterator.Current;
                DynamicAsset asset = null;
                asset = (DynamicAsset)(thing is DynamicAsset ? thing : RuntimeServices.Coerce(thing, typeof(DynamicAsset)));
                if (asset.progress == 1)
                {
                    asset.progress = 2;
                    UnityScript.Lang.UnityRuntimeServices.Update(iterator, asset);
                }
            }
        }
    }

    /// <summary>
    /// After this, getDownloadProgress returns 0 unless lastProgress has reached 1.
    /// </summary>
    public static void finishedDownload()
    {
        downloadStarted = false;
    }

    /// <summary>
    /// Returns the localized prefix plus the name of the furthest unfinished download that has no
    /// bundle yet. Ties keep the earlier entry, and the result is empty when none qualifies.
    /// </summary>
    public static string getMostCompletedDownload()
    {
        if (DynamicAssets.loadingAsset.Count > 0)
        {
            float mostCompleted = -1;
            DynamicAsset download = null;
            {
                System.Collections.IEnumerator iterator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(DynamicAssets.loadingAsset);
                while (iterator.MoveNext())
                {
                    System.Object thing = iterator.Current;
                    DynamicAsset asset = null;
                    asset = (DynamicAsset)(thing is DynamicAsset ? thing : RuntimeServices.Coerce(thing, typeof(DynamicAsset)));
                    if (asset.progress > mostCompleted && asset.progress < 1f && !(asset.asset))
                    {
                        mostCompleted = asset.progress;
                        UnityScript.Lang.UnityRuntimeServices.Update(iterator, asset);
                        download = asset;
                        UnityScript.Lang.UnityRuntimeServices.Update(iterator, asset);
                    }
                }
            }

            if (download == null)
            {
                return string.Empty;
            }
            else
            {
                return Language.getText("HUD", download.namePrefix) + download.name;
            }
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Affects only this instance's array and marks every asset below 1 as -1, including ones not
    /// yet started. A running download stops at its next poll, and a later loadAsset starts over
    /// because -1 is not above 0.
    /// </summary>
    public virtual void cancelAllDownloads()
    {
        if (!cancelDownloadOnDisconnect) return;
        lastProgress = 0;
        simulatedProgress = 0;
        {
            DynamicAsset[] assets = dynamicAssets;
            int count = assets.Length;
            for (int index = 0; index < count; index++)
            {
                DynamicAsset up = assets[index];
                if (up.progress < 1)
                {
                    up.progress = -1;
                }
            }
        }
    }

    #endregion
    public virtual void Main()
    {
    }
}
