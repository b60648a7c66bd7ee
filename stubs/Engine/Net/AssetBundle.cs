// Stand-in for UnityEngine's AssetBundle, AssetBundleRequest, Caching and Resources (headless player).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // A downloaded bundle holds no real assets here: each asset asked for is a blank placeholder of the
    // requested type (a GameObject, a 1x1 Texture2D, ...), named after the bundle or the requested name,
    // unless the host registered the bundle's contents (Headless.BundleContents): then its GameObject,
    // or a component of it, is the prefab built once for this bundle.
    // Like assets, placeholder GameObjects outlive scene loads; Unload(true) destroys them.
    public sealed class AssetBundle : Object
    {
        private readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        private bool unloaded;

        internal AssetBundle(string bundleName)
        {
            name = bundleName;
        }

        /// <summary>
        /// Gives at most one asset: the placeholder or registered prefab for the bundle's own name.
        /// It gives an empty array after Unload or when no placeholder of that type can be built.
        /// Unity instead returns every asset of that type the bundle holds.
        /// </summary>
        public Object[] LoadAllAssets(Type type)
        {
            Object asset = unloaded ? null : Placeholder(name, type);
            return asset != null ? new Object[] { asset } : new Object[0];
        }

        /// <summary>
        /// The request is already finished when it is returned, whereas in Unity the load runs over
        /// later frames.
        /// </summary>
        public AssetBundleRequest LoadAllAssetsAsync(Type type)
        {
            return new AssetBundleRequest(LoadAllAssets(type));
        }

        /// <summary>
        /// Any name yields an asset here, a new GameObject under that name unless it is the
        /// bundle's own name with registered contents, while Unity returns null for a name the
        /// bundle does not hold.
        /// </summary>
        public Object LoadAsset(string name)
        {
            return unloaded ? null : Placeholder(name, typeof(Object));
        }

        /// <summary>
        /// Lists only the bundle's own name, not the names of the assets in it as Unity does.
        /// </summary>
        public string[] GetAllAssetNames()
        {
            return unloaded ? new string[0] : new string[] { name };
        }

        // A stand-in bundle carries no scenes.
        public string[] GetAllScenePaths()
        {
            return new string[0];
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloaded)
            {
                return;
            }
            unloaded = true;
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in loaded.Values)
                {
                    if (asset != null)
                    {
                        Destroy(asset is Component ? ((Component)asset).gameObject : asset);
                    }
                }
            }
            loaded.Clear();
            DestroyImmediate(this);
        }

        private Object Placeholder(string assetName, Type type)
        {
            if (type == null)
            {
                type = typeof(Object);
            }
            string key = type.FullName + "|" + assetName;
            Object asset;
            if (loaded.TryGetValue(key, out asset) && asset != null)
            {
                return asset;
            }
            Func<GameObject> build = Headless.BundleContents.Find(name);
            if (build != null && assetName == name && (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
            {
                GameObject prefab = Contents(build);
                return type == typeof(Object) || type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
            }
            asset = MakePlaceholder(assetName, type);
            if (asset != null)
            {
                loaded[key] = asset;
            }
            return asset;
        }

        private GameObject Contents(Func<GameObject> build)
        {
            Object prefab;
            if (!loaded.TryGetValue("|contents", out prefab) || prefab == null)
            {
                GameObject built = build();
                DontDestroyOnLoad(built.transform.root.gameObject);
                loaded["|contents"] = prefab = built;
            }
            return (GameObject)prefab;
        }

        private static Object MakePlaceholder(string assetName, Type type)
        {
            if (type == typeof(Object) || type == typeof(GameObject))
            {
                GameObject prefab = new GameObject(assetName);
                DontDestroyOnLoad(prefab);
                return prefab;
            }
            if (type.IsAssignableFrom(typeof(Texture2D)))
            {
                Texture2D texture = new Texture2D(1, 1);
                texture.name = assetName;
                return texture;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject holder = new GameObject(assetName);
                DontDestroyOnLoad(holder);
                Component component = holder.GetComponent(type);
                return component != null ? component : holder.AddComponent(type);
            }
            if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                Object asset = (Object)Activator.CreateInstance(type, true);
                asset.name = assetName;
                return asset;
            }
            return null;
        }
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        private readonly Object[] assets;

        internal AssetBundleRequest(Object[] assets)
        {
            this.assets = assets;
            // Marked done at once, so callers never wait on it; a Unity request starts out
            // unfinished.
            isDone = true;
        }

        public Object[] allAssets
        {
            get { return assets; }
        }
    }

    // Bundles fetched with WWW.LoadFromCacheOrDownload are remembered by URL and version. The cache
    // has no licence: Authorize refuses, as every licence check here does.
    public sealed class Caching
    {
        private static readonly HashSet<string> versions = new HashSet<string>();

        private Caching()
        {
        }

        public static bool IsVersionCached(string url, int version)
        {
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }
            lock (versions)
            {
                return versions.Contains(Key(url, version));
            }
        }

        public static bool Authorize(string name, string domain, long size, string signature)
        {
            return false;
        }

        /// <summary>
        /// Only forgets the recorded URL and version keys and always reports success, while Unity
        /// deletes cached files and can return false.
        /// </summary>
        public static bool CleanCache()
        {
            lock (versions)
            {
                versions.Clear();
            }
            return true;
        }

        internal static string Key(string url, int version)
        {
            string where = Headless.HttpUrl.IsFile(url) ? url : Headless.HttpUrl.Map(url);
            return where + "#" + version;
        }

        internal static void Add(string key)
        {
            lock (versions)
            {
                versions.Add(key);
            }
        }
    }

    public sealed class Resources
    {
        private Resources()
        {
        }

        // Nothing is held that could be unloaded; the operation is done at once.
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation operation = new AsyncOperation();
            operation.isDone = true;
            return operation;
        }
    }
}
