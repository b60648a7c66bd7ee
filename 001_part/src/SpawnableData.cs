/*
 * Base record for a spawnable entry. The default constructor marks it unset with id and health -1,
 * the copy constructor copies id, name, health and type, and FromDictionary reads those four from
 * parsed JSON, where a missing key throws.
 */
using System;
using System.Collections.Generic;
using MiniJSON2;

[System.Serializable]
public class SpawnableData 
{
	public int           id;
	public String        name;
	public int           health;
	public SpawnableType spawnableType;
	
	public String        displayName; // workaround so people can put good names
	
	public SpawnableData() {
		id = -1;
		name = String.Empty;
		health = -1;
		spawnableType = SpawnableType.Basic;
	}
	
	public SpawnableData( SpawnableData s ) {
		id = s.id;
		name = s.name;
		health = s.health;
		spawnableType = s.spawnableType;
	}
	
	public virtual void FromDictionary( Dictionary<String, System.Object> d ) {
		id = int.Parse( d[ "id" ].ToString() );
		name = d[ "name" ].ToString();
		health = int.Parse( d[ "health" ].ToString() );
		
		int index = int.Parse( d[ "type" ].ToString() );
		spawnableType = (SpawnableType)index;
	}
}
