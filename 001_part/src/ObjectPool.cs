using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of copies of one IRecyclable prefab, kept inactive under a parent transform. Spawned
/// copies are handed back by IRecyclable.Despawn (OnDespawn); a copy rests reuseDelay seconds in
/// the pool before it is handed out again, so effects still running on it from its last life
/// (delayed destroys of attached weapons, pending Invokes) finish first.
/// </summary>
public class ObjectPool
{
	private IRecyclable prefab;
	private Transform parent;
	private bool canGrow;
	private float reuseDelay;

	// Copies in the pool, oldest despawn first, with the time each came back.
	private LinkedList<IRecyclable> available = new LinkedList<IRecyclable>();
	private Dictionary<IRecyclable, float> returnTimes = new Dictionary<IRecyclable, float>();
	// Copies handed out, oldest first.
	private LinkedList<IRecyclable> spawned = new LinkedList<IRecyclable>();

	/// <summary>
	/// Makes size copies at once. With canGrow, GetNext makes a new copy when none is ready; without
	/// it, GetNext reuses the copy that has been out longest.
	/// </summary>
	public ObjectPool(int size, IRecyclable prefab, Transform parent, bool canGrow, float reuseDelay)
	{
		this.prefab = prefab;
		this.parent = parent;
		this.canGrow = canGrow;
		this.reuseDelay = reuseDelay;
		for (int i = 0; i < size; i++)
		{
			IRecyclable r = CreateCopy();
			if (r != null)
			{
				available.AddLast(r);
				returnTimes[r] = -1000f;
			}
		}
	}

	/// <summary>
	/// A ready copy, or a newly made one when none is ready. Null only if the prefab is gone.
	/// </summary>
	public virtual IRecyclable GetNew()
	{
		IRecyclable r = TakeReady();
		if (r == null)
		{
			r = CreateCopy();
		}
		return HandOut(r);
	}

	/// <summary>
	/// A ready copy; when none is ready, a new one if the pool may grow, otherwise the copy that has
	/// been out longest, despawned first.
	/// </summary>
	public virtual IRecyclable GetNext()
	{
		IRecyclable r = TakeReady();
		if (r == null)
		{
			if (canGrow || spawned.Count == 0)
			{
				r = CreateCopy();
			}
			else
			{
				IRecyclable oldest = spawned.First.Value;
				oldest.Despawn();
				available.Remove(oldest);
				returnTimes.Remove(oldest);
				r = oldest;
			}
		}
		return HandOut(r);
	}

	/// <summary>
	/// Called by IRecyclable.Despawn after the copy was deactivated and restored.
	/// </summary>
	public virtual void OnDespawn(IRecyclable r)
	{
		if (r == null)
		{
			return;
		}
		spawned.Remove(r);
		SetChild(r.transform);
		if (!available.Contains(r))
		{
			available.AddLast(r);
		}
		returnTimes[r] = Time.time;
	}

	/// <summary>
	/// Keeps a transform under the pool's parent (used for the inactive parts a copy purges).
	/// </summary>
	public virtual void SetChild(Transform t)
	{
		if (t != null && parent != null)
		{
			t.SetParent(parent);
		}
	}

	private IRecyclable TakeReady()
	{
		LinkedListNode<IRecyclable> node = available.First;
		while (node != null)
		{
			LinkedListNode<IRecyclable> next = node.Next;
			IRecyclable r = node.Value;
			if (r == null)
			{
				// Destroyed while pooled (a scene change, for one).
				available.Remove(node);
				returnTimes.Remove(r);
			}
			else if (Time.time - returnTimes[r] >= reuseDelay)
			{
				available.Remove(node);
				returnTimes.Remove(r);
				return r;
			}
			node = next;
		}
		return null;
	}

	private IRecyclable HandOut(IRecyclable r)
	{
		if (r == null)
		{
			return null;
		}
		spawned.Remove(r);
		spawned.AddLast(r);
		r.IsSpawned = true;
		return r;
	}

	private IRecyclable CreateCopy()
	{
		if (prefab == null)
		{
			return null;
		}
		IRecyclable r = Object.Instantiate(prefab);
        r.gameObject.SetActive(false);
		SetChild(r.transform);
		r.SetPool(this);
		// Init may be a coroutine; the copy is inactive, so it is stepped through here.
		System.Collections.IEnumerator init = r.Init();
		while (init != null && init.MoveNext())
		{
		}
		r.IsSpawned = false;
		return r;
	}
}
