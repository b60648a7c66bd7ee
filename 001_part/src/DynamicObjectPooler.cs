/*
 * Keeps one scene-wide set of object pools in static fields: player characters, player ragdolls,
 * operable vehicles keyed by item ID, and their destroyed variants keyed by prefab. Awake claims
 * the single instance and creates the dictionaries, so it must run before any Init or Spawn call.
 * The Init methods build pools parented under that instance's transform. Each Spawn method takes
 * an object from a pool, moves it to the given position and rotation, and calls OnSpawn on it. The
 * operable spawners fall back to plain instantiation when no pool exists for the request.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable] 
public class DynamicObjectPooler : MonoBehaviour  
{
    [System.NonSerialized]
    private static DynamicObjectPooler instance;
    
    [System.NonSerialized]
    private static ObjectPool playerPool;
    
    [System.NonSerialized]
    private static ObjectPool playerRagdollPool;
    
    [System.NonSerialized]
    private static System.Collections.Generic.Dictionary<int, ObjectPool> vehiclePool;
    
    [System.NonSerialized]
    private static System.Collections.Generic.Dictionary<VehicleExplosionScript, ObjectPool> vehicleDestroyedPool;
    
    public virtual void Awake()
    {
        // A second pooler destroys itself before touching the statics, so the dictionaries and
        // pools of the first one survive.
        if(instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        vehiclePool = new System.Collections.Generic.Dictionary<int, ObjectPool>();
        vehicleDestroyedPool = new System.Collections.Generic.Dictionary<VehicleExplosionScript, ObjectPool>();
        
        // The dictionaries are created first because these messages may lead to pool setup that
        // writes into them. Slots 0 and 1 are announced again only if they already hold a
        // GameObject.
        if(DynamicAssets.gameAssets != null)
        {
            if(DynamicAssets.gameAssets.dynamicAssets[0].gameObject != null)
            {
                DynamicAssets.gameAssets.SendMessage("OnAssetLoaded", 0);
            }
            
            if(DynamicAssets.gameAssets.dynamicAssets[1].gameObject != null)
            {
                DynamicAssets.gameAssets.SendMessage("OnAssetLoaded", 1);
            }
            
        }
    }

    /// <summary>
    /// Requires sp to carry an OperableController. Calling again with the same id replaces that
    /// id's pool.
    /// </summary>
    public static void InitOperablePools(int id, SpawnableObject sp)
    {
        OperableController operable = null;
        System.Type t = null;
        VehicleExplosionScript destroyed = null;
        operable = (OperableController)sp.GetComponent(typeof(OperableController));
        vehiclePool[id] = new ObjectPool(2, sp, instance.transform, true, 1f);
        // The destroyed prefab is chosen by exact runtime type, so a subclass of these three
        // controllers leaves destroyed null and gets no destroyed pool.
        t = operable.operableBehavior.GetType();
            
        if(t == typeof(VehicleController))
        {
            destroyed = (((object) (operable.operableBehavior)) as VehicleController).destroyedVehicle;
        }
            
        else if(t == typeof(HelicopterController))
        {
            destroyed = (((object) (operable.operableBehavior)) as HelicopterController).destroyedHelicopter;
        }
            
        else if(t == typeof(AircraftController))
        {
            destroyed = (((object) (operable.operableBehavior)) as AircraftController).destroyedAircraft;
        }

        if(destroyed != null)
        {
            // Keyed by the destroyed prefab itself, so operables sharing one destroyed prefab
            // share one entry, and the last call replaces it.
            vehicleDestroyedPool[destroyed] = new ObjectPool(2, destroyed, instance.transform, true, 1f);
        }

        LogMgr.Log(LogCategory.PREFAB, "VehiclePool initialized: " + id);
    }

    /// <summary>
    /// Only the first call builds the pools; later calls return at once even with a different
    /// player or flag.
    /// </summary>
    public static void InitPlayerPool(PlayerController player, bool destroyChildren)
    {
        if(playerPool != null)
        {
            return;
        }

        // This local shadows the static singleton field, which is why the pool parent below is
        // written as DynamicObjectPooler.instance.
        IRecyclable instance = null;

        if(destroyChildren)
        {
            // With destroyChildren, a deactivated clone of the character prefab has all of its
            // children removed and becomes the pool's template. Otherwise the prefab itself is
            // pooled.
            instance = Instantiate(player.characterPrefab);
            instance.gameObject.SetActive(false);
            
            Transform child = null;
            // Walks from the last child to the first, so the indices still to be visited stay
            // valid while each child is destroyed.
            for(int i = instance.transform.childCount - 1; i >= 0; i--)
            {
                child = instance.transform.GetChild(i);
                Destroy(child.gameObject);
            }

            playerPool = new ObjectPool(1, instance, DynamicObjectPooler.instance.transform, true, 0.1f);
        }
        else
        {
            instance = player.characterPrefab;
            playerPool = new ObjectPool(1, instance, DynamicObjectPooler.instance.transform, true, 1f);
        }
        
        // The ragdoll pool exists only when the player has a deadReplacement; SpawnPlayerRagdoll
        // depends on it.
        if(player.deadReplacement != null)
        {
            playerRagdollPool = new ObjectPool(1, player.deadReplacement, DynamicObjectPooler.instance.transform, true, 1f);
        }

        LogMgr.Log(LogCategory.PREFAB, "PlayerPool initialized");
        Resources.UnloadUnusedAssets();
    }

    
    public static CharacterControllerScript SpawnPlayer()
    {
        return SpawnPlayer(Vector3.zero, Quaternion.identity);
    }

    /// <summary>
    /// Requires InitPlayerPool to have run, since playerPool is used without a null check. The
    /// result is unparented, activated, and only then told OnSpawn.
    /// </summary>
    public static CharacterControllerScript SpawnPlayer(Vector3 position, Quaternion rotation)
    {
        IRecyclable instance = null;
        instance = playerPool.GetNew();
        
        // This is Unity's null check on a Component, which also catches a destroyed
        // object and not only a null reference.
        if(instance == null)
        {
            Debug.LogError("Failed to Spawn Player!");
            return null;
        }

        instance.transform.position = position;
        instance.transform.rotation = rotation;
        // Clears the pool's parent so the spawned object moves freely in world space.
        instance.transform.SetParent(null); //spawn without a parent
        instance.gameObject.SetActive(true);
        instance.OnSpawn();
        return (CharacterControllerScript)instance;
    }

    /// <summary>
    /// The ragdoll is placed and given destroyTime as startTime, but unlike the other spawners it
    /// is neither unparented nor activated here.
    /// </summary>
    public static DeadReplacement SpawnPlayerRagdoll(Vector3 position, Quaternion rotation, float destroyTime)
    {
        DeadReplacement instance = null;
        // The as-cast turns a pooled object of another type into null, which reaches the error
        // branch.
        instance = playerRagdollPool.GetNew() as DeadReplacement;
        
        if(instance == null)
        {
            Debug.LogError("Failed to Spawn Player Ragdoll!");
            return null;
        }

        instance.transform.position = position;
        instance.transform.rotation = rotation;
        instance.startTime = destroyTime;
        instance.OnSpawn();
        return instance;
    }
    
    /// <summary>
    /// When item.id has no pool, a fresh unpooled copy of item.spawnable is created. It skips the
    /// unparenting, activation and OnSpawn steps of the pooled path.
    /// </summary>
    public static SpawnableObject SpawnOperable(ItemScript item, Vector3 position, Quaternion rotation)
    {
        if(!vehiclePool.ContainsKey(item.id))
        {
            SpawnableObject so = Instantiate(item.spawnable);
            so.transform.position = position;
            so.transform.rotation = rotation;
            
            return so;
        }

        IRecyclable instance = vehiclePool[item.id].GetNext();

        if(instance == null)
        {
            Debug.LogError("Failed to Spawn Operable!");
            return null;
        }

        instance.transform.position = position;
        instance.transform.rotation = rotation;
        instance.transform.SetParent(null); //spawn without a parent
        instance.gameObject.SetActive(true);
        instance.OnSpawn(); 

        return (instance as SpawnableObject);
    }


    /// <summary>
    /// Both paths pass the object to InventoryController.setObjectQuality before placing it. On the
    /// pooled path it is also unparented, activated and given OnSpawn.
    /// </summary>
    public static VehicleExplosionScript SpawnOperableDestroyed(
        VehicleExplosionScript destroyed, Vector3 position, Quaternion rotation)
    {
        if(!vehicleDestroyedPool.ContainsKey(destroyed))
        {
            VehicleExplosionScript dst = Instantiate(destroyed);
            InventoryController.theInstance.setObjectQuality(dst.gameObject);
            dst.transform.position = position;
            dst.transform.rotation = rotation;
            return dst;
        }

        IRecyclable instance = vehicleDestroyedPool[destroyed].GetNext();
        InventoryController.theInstance.setObjectQuality(instance.gameObject);

        instance.transform.position = position;
        instance.transform.rotation = rotation;
        instance.transform.SetParent(null); //spawn without a parent
        instance.gameObject.SetActive(true);
        instance.OnSpawn();
        return (instance as VehicleExplosionScript);
    }
}
