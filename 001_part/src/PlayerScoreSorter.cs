/*
 * Sorts Player objects by sortOrder, highest first.
 */
using UnityEngine;
using System;
using System.Collections;

[System.Serializable]
public class PlayerScoreSorter : System.Collections.IComparer {
	public PlayerScoreSorter () {
	}
	
	public virtual int Compare (object a, object b) {
		if (a is Player && b is Player) {
			var c = (Player)a;
			var d = (Player)b;
			// Operands are swapped for descending order: sortOrder 3 against 7 gives 1, so the
			// first player sorts after the second.
			return d.sortOrder.CompareTo(c.sortOrder);
		}
		// Any non-Player pair counts as equal.
		return 0;
	}
}
