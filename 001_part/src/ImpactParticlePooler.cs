using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools the bullet-impact and explosion effects of a match. The prefabs are set on the scene's
/// instance, indexed by BulletParticleType and ExplosiveParticleType; explosions have a cheaper
/// set for the lowest quality level. Custom prefabs named by a projectile get a pool of their own
/// on first use. With no instance (the dedicated server) nothing is shown.
/// </summary>
[System.Serializable]
public class ImpactParticlePooler : MonoBehaviour
{
	[System.NonSerialized]
	public static ImpactParticlePooler theInstance;

	public BulletParticle[] bulletParticles;
	public ExplosionController[] explosionParticles;
	public ExplosionController[] explosionParticlesHigh;

	[System.NonSerialized]
	private static int poolSize = 10;
	[System.NonSerialized]
	private static ObjectPool[] bulletPools;
	[System.NonSerialized]
	private static ObjectPool[] explosionPools;
	[System.NonSerialized]
	private static ObjectPool[] explosionPoolsHigh;
	[System.NonSerialized]
	private static Dictionary<GameObject, ObjectPool> customPools;

	public virtual void Awake()
	{
		if ((bool)theInstance && theInstance != this)
		{
			Destroy(gameObject);
			return;
		}
		theInstance = this;
	}

	public virtual void OnDestroy()
	{
		if (theInstance == this)
		{
			theInstance = null;
			bulletPools = null;
			explosionPools = null;
			explosionPoolsHigh = null;
			customPools = null;
		}
	}

	/// <summary>
	/// Builds size copies of every effect. Servers show no effects and build nothing.
	/// </summary>
	public static void InitPools(int size)
	{
		poolSize = size;
		customPools = new Dictionary<GameObject, ObjectPool>();
		if (!theInstance || NetworkFunctions.network == null || NetworkFunctions.network.isServer)
		{
			return;
		}
		bulletPools = MakePools(theInstance.bulletParticles, size);
		explosionPools = MakePools(theInstance.explosionParticles, size);
		explosionPoolsHigh = MakePools(theInstance.explosionParticlesHigh, size);
	}

	public static GameObject CreateParticle(BulletParticleType type, Vector3 position, Quaternion rotation)
	{
		return Spawn(bulletPools, (int)type, position, rotation);
	}

	/// <summary>
	/// The high-quality set is used when asked for and present; otherwise the standard one.
	/// </summary>
	public static GameObject CreateExplosionParticle(ExplosiveParticleType type, bool highQuality, Vector3 position, Quaternion rotation)
	{
		if (highQuality && explosionPoolsHigh != null && (int)type >= 0 && (int)type < explosionPoolsHigh.Length && explosionPoolsHigh[(int)type] != null)
		{
			return Spawn(explosionPoolsHigh, (int)type, position, rotation);
		}
		return Spawn(explosionPools, (int)type, position, rotation);
	}

	/// <summary>
	/// Pools a prefab that carries an IRecyclable (a BulletParticle or an ExplosionController);
	/// any other prefab is instantiated and left to destroy itself.
	/// </summary>
	public static GameObject CreateCustomParticle(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		if (!prefab || !theInstance)
		{
			return null;
		}
		if (customPools == null)
		{
			customPools = new Dictionary<GameObject, ObjectPool>();
		}
		ObjectPool pool;
		if (!customPools.TryGetValue(prefab, out pool))
		{
			IRecyclable recyclable = prefab.GetComponent<IRecyclable>();
			pool = (recyclable != null) ? new ObjectPool(poolSize, recyclable, theInstance.transform, true, 0f) : null;
			customPools[prefab] = pool;
		}
		if (pool == null)
		{
			return Instantiate(prefab, position, rotation);
		}
		return Place(pool.GetNext(), position, rotation);
	}

	private static ObjectPool[] MakePools(IRecyclable[] prefabs, int size)
	{
		if (prefabs == null)
		{
			return new ObjectPool[0];
		}
		ObjectPool[] pools = new ObjectPool[prefabs.Length];
		for (int i = 0; i < prefabs.Length; i++)
		{
			if ((bool)prefabs[i])
			{
				pools[i] = new ObjectPool(size, prefabs[i], theInstance.transform, true, 0f);
			}
		}
		return pools;
	}

	private static GameObject Spawn(ObjectPool[] pools, int index, Vector3 position, Quaternion rotation)
	{
		if (pools == null || index < 0 || index >= pools.Length || pools[index] == null)
		{
			return null;
		}
		return Place(pools[index].GetNext(), position, rotation);
	}

	private static GameObject Place(IRecyclable r, Vector3 position, Quaternion rotation)
	{
		if (!r)
		{
			return null;
		}
		Transform t = r.transform;
		t.position = position;
		t.rotation = rotation;
		r.gameObject.SetActive(true);
		r.OnSpawn();
		return r.gameObject;
	}
}
