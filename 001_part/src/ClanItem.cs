/*
 * Serializable record pairing a name string with an integer faction.
 */
using System;

[Serializable]
public class ClanItem
{
	public string name;
	public int faction;

	public ClanItem()
	{
	}
}
