/*
 * Extends SpawnableData with movement, helicopter and weapon settings for operable spawnables. An
 * instance is filled either from a parsed JSON dictionary through FromDictionary or by copying
 * another instance. FromDictionary lets the base class read the shared fields first, then reads
 * required keys and optional ones; a missing optional key keeps the constructor default. The copy
 * constructor builds new weapon and seat arrays and makes each element with its element type's
 * copy constructor. Because of this, SpawnableDataManager can hand out copies whose arrays are
 * separate from the cached entry's.
 */
using System;
using System.Collections.Generic;
using MiniJSON2;

[System.Serializable]
public class OperableData : SpawnableData
{ 
	public OperableClass       operableClass;
	public int                 cooldown;
	
	public float               topSpeed;
	public float               forwardSpeed;
	public float               reverseSpeed;
	/// <summary>
	/// Defaults to 1, a neutral factor, because FromDictionary overwrites it only when an "offroad"
	/// key is present.
	/// </summary>
	public float               offroadMultiplier;
	public float               turnSpeed;
	public int                 acceleration;
	public int                 seats;
	public OperableGunData[]   weapons;
	public OperableSeatData[]  seatInfo;
	
	// helicopter specific
	public int                 maxHeight;
	public float               strafeSpeed;
	public float               rotorPower;
	
	// misc
	public int                 passengerCount;
	
	/// <summary>
	/// Static, so every instance shares this one list of labels and it is not part of any
	/// instance's data.
	/// </summary>
	[System.NonSerialized]
	public static string[] OperableGunNames = new string[] { "Cannon", "Coaxial", "Auto Rocket", "Guided Rocket", "Straight Rocket", "Mortar", "Lock-On Rocket" };

	public OperableData() {
		// set default values
		id 				= -1;
		name 			= String.Empty;
		health 			= -1;
		spawnableType 	= SpawnableType.Operable;
		operableClass   = OperableClass.Tank;
		cooldown        = 60 * 60; // 1 hour
		
		topSpeed = 0;
		forwardSpeed = 0;
		reverseSpeed = 0;
		offroadMultiplier = 1;
		turnSpeed = 0;
		acceleration = 0;
		seats = 1;
		
		maxHeight = 0;
		strafeSpeed = 0;
		rotorPower = 0;
		
		weapons 		= null;
		seatInfo 		= null;
	}
	
	public OperableData( OperableData o ) {
		id = o.id;
		name = o.name;
		
		health = o.health;
		spawnableType = o.spawnableType;
		
		operableClass = o.operableClass;
		
		// A zero cooldown in the source counts as unset and is replaced by the same one-hour
		// default that the constructor and FromDictionary use.
		if( o.cooldown != 0 ) cooldown = o.cooldown;
		else cooldown = 60 * 60; // 1 hour
				
		topSpeed = o.topSpeed;
		forwardSpeed = o.forwardSpeed;
		reverseSpeed = o.reverseSpeed;
		offroadMultiplier = o.offroadMultiplier;
		turnSpeed = o.turnSpeed;
		acceleration = o.acceleration;
		maxHeight = o.maxHeight;
		strafeSpeed = o.strafeSpeed;
		rotorPower = o.rotorPower;
		seats = o.seats;		
		
		int i = 0;
		// A null array in the source stays null in the copy instead of becoming an empty array.
		if( o.weapons != null )
		{
			weapons = new OperableGunData[ o.weapons.Length ];
			for( i = 0; i < weapons.Length; i++ )
				weapons[i] = new OperableGunData( o.weapons[i] );
		}	
		
		if( o.seatInfo != null )
		{
			seatInfo = new OperableSeatData[ o.seatInfo.Length ];
			for( i = 0; i < seatInfo.Length; i++ )
				seatInfo[i] = new OperableSeatData( o.seatInfo[i] );
			
			// passengerCount is copied only inside this branch, so a source without seat info
			// leaves the copy's count at 0.
			passengerCount = o.passengerCount;
		}
	}
	
	public override void FromDictionary( Dictionary<String, System.Object> d ) {
		// The base call fills id, name, health and spawnableType from the same dictionary before
		// the operable-specific keys are read.
		base.FromDictionary( d );
	
		// "speed", "accel", "seats" and "class" are required: a missing key makes the dictionary
		// indexer throw KeyNotFoundException, and unparsable text makes Parse throw
		// FormatException.
		topSpeed = float.Parse( d[ "speed" ].ToString() );
	
		if( d.ContainsKey( "fspeed" ) )
			forwardSpeed = float.Parse( d[ "fspeed" ].ToString() );
		
		if( d.ContainsKey( "rspeed" ) )
			reverseSpeed = float.Parse( d[ "rspeed" ].ToString() );
			
		if( d.ContainsKey( "offroad" ) )
			offroadMultiplier = float.Parse( d[ "offroad" ].ToString() );
			
		if( d.ContainsKey( "turn" ) )
			turnSpeed = float.Parse( d[ "turn" ].ToString() );
		
		acceleration = int.Parse( d[ "accel" ].ToString() );
		seats = int.Parse( d[ "seats" ].ToString() );

		// The integer is cast without a range check, so a value with no named OperableClass member
		// is kept as a raw number.
		int index = int.Parse( d[ "class" ].ToString() );
		operableClass = (OperableClass)index;
		
		// With no "cooldown" key the value resets to one hour rather than keeping whatever was
		// there before.
		if( d.ContainsKey( "cooldown" ) )
			cooldown = int.Parse( d[ "cooldown" ].ToString() );
		else
			cooldown = 60 * 60;
		
		// parse weapon and seat data
		List<System.Object> array = null;
		Dictionary<String, System.Object> item = null;
		int type = 0;
		int i = 0;
		
		// Vehicle-level weapons read only type, rate, damage and "aoe_dmg" (stored as
		// splashDamage); their other fields keep OperableGunData's defaults.
		if( d.ContainsKey( "weapons" ) ) {
			array = d[ "weapons" ] as List<System.Object>;
			weapons = new OperableGunData[ array.Count ];
			
			for( i = 0; i < weapons.Length; i++ )
			{
				item = array[i] as Dictionary<String, System.Object>;
			
				weapons[i] = new OperableGunData();
				
				type = int.Parse( item[ "type" ].ToString() );
				weapons[i].type = (OperableGunType)type;
				
				weapons[i].rate =  float.Parse( item[ "rate" ].ToString() );
				weapons[i].damage = int.Parse( item[ "damage" ].ToString() );
				weapons[i].splashDamage = int.Parse( item[ "aoe_dmg" ].ToString() );
			}
		}
		
		if( d.ContainsKey( "seatinfo" ) )
		{
			List<System.Object> seatDictionary = d[ "seatinfo" ] as List<System.Object>;
			seatInfo = new OperableSeatData[ seatDictionary.Count ];
			
			Dictionary<String, System.Object> s = null;
			int t = 0;
			
			for( i = 0; i < seatInfo.Length; i++ )
			{
				s = seatDictionary[i] as Dictionary<String, System.Object>;
				seatInfo[i] = new OperableSeatData();
			
				t = int.Parse( s[ "type" ].ToString() );
				// Each seat whose type equals Passenger adds one to the existing count; for
				// example, four seats of which two have the Passenger value add 2.
				if( t == (int)SeatType.Passenger ) passengerCount++;
			
				seatInfo[i].id = int.Parse( s[ "id" ].ToString() );
				seatInfo[i].type = (SeatType)t;
				seatInfo[i].turnSpeed = int.Parse( s[ "turn" ].ToString() );
				
				// a turret seat must have a zoom value
				if( s.ContainsKey( "zoom" ) && s.ContainsKey( "zoom2" ) )
				{
					seatInfo[i].zoom = float.Parse( s[ "zoom" ].ToString() );
					seatInfo[i].zoom2 = float.Parse( s[ "zoom2" ].ToString() );
				}
				// setup weapons
				if( s.ContainsKey( "weapons" ) )
				{
					array = s[ "weapons" ] as List<System.Object>;
					
					// Seat weapons carry the full weapon profile, and every key except "name" is
					// required for each entry.
					seatInfo[i].weapons = new OperableGunData[ array.Count ];
					
					OperableGunData weapon = null;
					for( int j = 0; j < seatInfo[i].weapons.Length; j++ )
					{
						item = array[j] as Dictionary<String, System.Object>;
						
						weapon = new OperableGunData();
						
						weapon.id = int.Parse( item[ "id" ].ToString() );
						
						type = int.Parse( item[ "type" ].ToString() );
						weapon.type = (OperableGunType)type;
						
						weapon.name = String.Empty;
						if( item.ContainsKey( "name" ) )
							weapon.name = item[ "name" ].ToString();

						weapon.capacity = int.Parse( item[ "capacity" ].ToString() );
						weapon.magCount = int.Parse( item[ "magcount" ].ToString() );
						
						weapon.rate = float.Parse( item[ "rate" ].ToString() );
						weapon.reload = float.Parse( item[ "reload" ].ToString() );
						
						weapon.accuracy = float.Parse( item[ "accuracy" ].ToString() );

						weapon.damage = int.Parse( item[ "damage" ].ToString() );
						weapon.distantDamage = int.Parse( item[ "distantdmg" ].ToString() );
						
						weapon.effectiveRange = int.Parse( item[ "effrange" ].ToString() );
						weapon.maxRange = int.Parse( item[ "maxrange" ].ToString() );
						
						weapon.moveSpread = float.Parse( item[ "movespread" ].ToString() );
						weapon.fireSpread = float.Parse( item[ "firespread" ].ToString() );
						weapon.moveFireSpread = float.Parse( item[ "mfspread" ].ToString() );
						weapon.minSpread = float.Parse( item[ "minspread" ].ToString() );
						weapon.spreadSensitivity = float.Parse( item[ "ssense" ].ToString() );
						weapon.recoveryRate = float.Parse( item[ "recovrate" ].ToString() );
						
						weapon.fireMode = int.Parse( item[ "fmode" ].ToString() );
						
						seatInfo[i].weapons[j] = weapon;
					}
				}
				else
					seatInfo[i].weapons = new OperableGunData[0];
			}
		}
		
		// parse Heli-specific data
		if( d.ContainsKey( "maxheight" ) )
			maxHeight = int.Parse( d[ "maxheight" ].ToString() );

		// The helicopter values are read for any class when their keys exist; when the keys are
		// absent, the constructor's zeros stay.
		if( d.ContainsKey( "strafespeed" ) )
			strafeSpeed = float.Parse( d[ "strafespeed" ].ToString() );
			
		if( d.ContainsKey( "rotorpower" ) )
			rotorPower = float.Parse( d[ "rotorpower" ].ToString() );
	}
}
