using System;
using System.Collections.Generic;

/// <summary>
/// Callbacks waiting on a key (an item id), each called once with the value that arrives for it.
/// </summary>
public class ObserverList<T>
{
	private Dictionary<int, List<Action<T>>> observers;

	public ObserverList(int capacity)
	{
		observers = new Dictionary<int, List<Action<T>>>(capacity);
	}

	public virtual bool ContainsObservers(int key)
	{
		List<Action<T>> list;
		return observers.TryGetValue(key, out list) && list.Count > 0;
	}

	public virtual void CallObservers(int key, T arg)
	{
		List<Action<T>> list;
		if (!observers.TryGetValue(key, out list))
		{
			return;
		}
		// A copy, so an observer that registers again for the same key is kept for the next value.
		foreach (Action<T> observer in list.ToArray())
		{
			observer(arg);
		}
	}

	public virtual void ClearObservers(int key)
	{
		observers.Remove(key);
	}
}
