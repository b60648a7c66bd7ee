using System.Collections;

/// <summary>
/// Orders spawn points by priority, highest first, so the points that a round hands out first
/// (the server counts spawn indexes up from 0) are the preferred ones.
/// </summary>
public class SpawnPointSorter : IComparer
{
	public virtual int Compare(object a, object b)
	{
		return ((SpawnPoint)b).priority.CompareTo(((SpawnPoint)a).priority);
	}
}
