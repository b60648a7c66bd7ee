/*
 * Keeps one item's catalog fields and weapon stats on a game object, and moves them to and from
 * InventoryItem records. copy pulls data in from an InventoryItem. getInventoryItem pushes data
 * out into one cached InventoryItem. Both end in updateStats, which either forwards spawnable data
 * to the SpawnableObject or turns the stats into WeaponScript settings. After tuning a weapon,
 * updateStats stores a checksum of the derived values in antiHackHash, and validateAntiHack
 * recomputes that checksum to detect later changes.
 */
using System;
using UnityEngine;

[Serializable]
public class ItemScript : MonoBehaviour
{
	/// <summary>
	/// -1 marks id, price, honors, version and expiration as unset; attachments starts empty so
	/// hasAttachment works before copy runs.
	/// </summary>
	public ItemScript(){
		objectName = string.Empty;
		id = -1;
		path = string.Empty;
		title = string.Empty;
		price = -1;
		honors = -1;
		version = -1;
		expiration = -1;
		thumbnailPath = string.Empty;
		hashKey = @"HASH_KEY_PLACEHOLDER";
		levels = new int[1];
		attachments = new int[0];
	}

	public WeaponScript weapon;
	public SpawnableObject spawnable;
	public string objectName;
	[NonSerialized]
	public int id;
	[NonSerialized]
	public string path;
	[NonSerialized]
	public ItemType itemType;
	[NonSerialized]
	public string title;
	[NonSerialized]
	public string description;
	[NonSerialized]
	public Texture2D image;
	[NonSerialized]
	public int price;
	[NonSerialized]
	public int honors;
	[NonSerialized]
	public bool consumable;
	[NonSerialized]
	public bool sellable;
	[NonSerialized]
	public bool rentable;
	[NonSerialized]
	public bool buyWithHonors;
	[NonSerialized]
	public bool buyWithCoins;
	[NonSerialized]
	public int version;
	[NonSerialized]
	public float expiration;
	[NonSerialized]
	public TimeUnit expirationUnit;
	[NonSerialized]
	public string thumbnailPath;
	[NonSerialized]
	public string hashKey;
	[NonSerialized]
	public int rarity;
	[NonSerialized]
	public int level;
	[NonSerialized]
	public int startLevel;
	[NonSerialized]
	public int endLevel;
	[NonSerialized]
	public int progressionLevel;
	[NonSerialized]
	public int[] levels;
	[NonSerialized]
	public int[] attachments;
	[NonSerialized]
	public string itemset;
	[NonSerialized]
	public int weaponType;
	[NonSerialized]
	public int fireMode;
	[NonSerialized]
	public float stats_accuracy;
	[NonSerialized]
	public float stats_zoom;
	[NonSerialized]
	public float stats_recoil;
	[NonSerialized]
	public float stats_range;
	[NonSerialized]
	public float stats_effectiveRange;
	[NonSerialized]
	public int stats_damage;
	[NonSerialized]
	public int stats_minDamage;
	[NonSerialized]
	public float stats_mobility;
	[NonSerialized]
	public float stats_fireRate;
	[NonSerialized]
	public float stats_reload;
	[NonSerialized]
	public int stats_capacity;
	[NonSerialized]
	public int stats_clips;
	[NonSerialized]
	public string weaponAntiHackHash;
	/// <summary>
	/// Checksum of the weapon's derived values, set by updateStats and compared with a fresh
	/// getAntiHackHash in validateAntiHack.
	/// </summary>
	[NonSerialized]
	private string antiHackHash;
	private int add_armor;
	private int add_power;
	private int add_speed;
	private int add_vehicleArmor;
	private int add_vehiclePower;
	private int add_vehicleSpeed;
	private int add_aircraftArmor;
	private int add_aircraftPower;
	private int add_aircraftSpeed;
	[NonSerialized]
	public DynamicGear gear;
	[NonSerialized]
	public SpawnableData spawnableData;
	/// <summary>
	/// Once true, copy stops taking gear and spawnableData from incoming items.
	/// </summary>
	[NonSerialized]
	public bool receivedInfo;
	/// <summary>
	/// One cached record returned by every getInventoryItem call, so all callers share the same
	/// instance.
	/// </summary>
	[NonSerialized]
	private InventoryItem item;

	public virtual void Reset(){
		if ( ( this.itemType == ItemType.Weapon ) || ( this.itemType == ItemType.Temp ) )
		{
			this.weapon = ( ( WeaponScript ) this .GetComponent( typeof( WeaponScript ) ) );
		}
	}

	public virtual void Awake(){
		// Seeding antiHackHash with hashKey makes the first validateAntiHack call compute a
		// baseline; a weaponType of -1 is skipped by getInventoryItem.
		antiHackHash = hashKey;
		weaponType = -1;
	}

	public virtual void copy( InventoryItem theItem ){
		id = theItem.id;
		itemType = theItem.itemType;
		// Path, object name and title are replaced only by non-empty values, so missing incoming
		// text keeps the current one.
		if ( theItem.path != string.Empty )
		{
			path = theItem.path;
		}
		if ( theItem.objectName != string.Empty )
		{
			objectName = theItem.objectName;
		}
		if ( theItem.title != string.Empty )
		{
			title = theItem.title;
		}
		description = theItem.description;
		price = ( ( int )theItem.price );
		honors = ( ( int )theItem.honors );
		rarity = theItem.rarity;
		consumable = theItem.consumable;
		sellable = theItem.sellable;
		expiration = theItem.expiration;
		thumbnailPath = theItem.thumbnailPath;
		// Version only rises: copying version 2 onto a component at 3 leaves 3.
		if ( ( theItem.version > version ) )
		{
			version = theItem.version;
		}
		// receivedInfo is copied only at the end, after updateStats, so this check sees the flag
		// from before the call.
		if ( receivedInfo == false )
		{
			gear = theItem.gear;
			spawnableData = theItem.spawnableData;
		}
		rentable = theItem.rentable;
		buyWithHonors = theItem.buyWithHonors;
		buyWithCoins = theItem.buyWithCoins;
		// Arrays are reference types, so this component and theItem now share the same attachments
		// and levels arrays.
		attachments = theItem.attachments;
		levels = theItem.levels;
		itemset = theItem.itemset;
		startLevel = theItem.startLevel;
		endLevel = theItem.endLevel;
		weaponType = theItem.weaponType;
		fireMode = theItem.fireMode;
		stats_accuracy = theItem.stats_accuracy;
		stats_zoom = theItem.stats_zoom;
		stats_recoil = theItem.stats_recoil;
		stats_range = theItem.stats_range;
		stats_effectiveRange = theItem.stats_effectiveRange;
		stats_damage = theItem.stats_damage;
		stats_minDamage = theItem.stats_minDamage;
		stats_mobility = theItem.stats_mobility;
		stats_fireRate = theItem.stats_fireRate;
		stats_reload = theItem.stats_reload;
		stats_capacity = theItem.stats_capacity;
		stats_clips = theItem.stats_clips;
		add_armor = theItem.add_armor;
		add_power = theItem.add_power;
		add_speed = theItem.add_speed;
		add_vehicleArmor = theItem.add_vehicleArmor;
		add_vehiclePower = theItem.add_vehiclePower;
		add_vehicleSpeed = theItem.add_vehicleSpeed;
		add_aircraftArmor = theItem.add_aircraftArmor;
		add_aircraftPower = theItem.add_aircraftPower;
		add_aircraftSpeed = theItem.add_aircraftSpeed;
		weaponAntiHackHash = theItem.antiHackHash;
		updateStats();
		receivedInfo = theItem.receivedInfo;
	}

	/// <summary>
	/// First use creates the record with the given id; later an id of -1 keeps the cached id, and
	/// the record's id is always written back.
	/// </summary>
	public virtual InventoryItem getInventoryItem( int id ){
		if ( item == null )
		{
			item = new InventoryItem( id );
		}
		else
		{
			if ( id != -1 )
			{
				item.id = id;
			}
		}
		id = item.id;
		item.itemType = itemType;
		item.objectName = objectName;
		item.title = title;
		item.description = description;
		item.image = image;
		item.price = price;
		item.honors = honors;
		item.sellable = sellable;
		item.consumable = consumable;
		item.expiration = expiration;
		item.thumbnailPath = thumbnailPath;
		// The record's received flag is sticky: once true, it stays true.
		if ( item.receivedInfo == false )
		{
			item.receivedInfo = receivedInfo;
		}
		if ( version > item.version )
		{
			item.version = version;
		}
		item.gear = gear;
		item.spawnableData = spawnableData;
		item.sellable = sellable;
		item.rentable = rentable;
		item.buyWithHonors = buyWithHonors;
		item.buyWithCoins = buyWithCoins;
		item.attachments = attachments;
		item.progressionLevel = progressionLevel;
		item.levels = levels;
		item.itemset = itemset;
		item.startLevel = startLevel;
		item.endLevel = endLevel;
		// An unknown weaponType (-1) is not written, so the record keeps its earlier type.
		if ( weaponType != -1 )
		{
			item.weaponType = weaponType;
		}
		item.fireMode = fireMode;
		item.stats_accuracy = stats_accuracy;
		item.stats_zoom = stats_zoom;
		item.stats_recoil = stats_recoil;
		item.stats_range = stats_range;
		item.stats_effectiveRange = stats_effectiveRange;
		item.stats_damage = stats_damage;
		item.stats_minDamage = stats_minDamage;
		item.stats_mobility = stats_mobility;
		item.stats_fireRate = stats_fireRate;
		item.stats_reload = stats_reload;
		item.stats_capacity = stats_capacity;
		item.stats_clips = stats_clips;
		item.add_armor = add_armor;
		item.add_power = add_power;
		item.add_speed = add_speed;
		item.add_vehicleArmor = add_vehicleArmor;
		item.add_vehiclePower = add_vehiclePower;
		item.add_vehicleSpeed = add_vehicleSpeed;
		item.add_aircraftArmor = add_aircraftArmor;
		item.add_aircraftPower = add_aircraftPower;
		item.add_aircraftSpeed = add_aircraftSpeed;
		item.antiHackHash = weaponAntiHackHash;
		updateStats();
		return item;
	}

	public virtual InventoryItem getInventoryItem(){
		return getInventoryItem( -1 );
	}

	public virtual bool hasAttachment( int attachment ){
		for ( int i = 0; i < attachments.Length; i++ )
		{
			if ( attachments[i] == attachment )
			{
				return true;
			}
		}
		return false;
	}

	public virtual void updateStats(){
		// With spawnable data, only the SpawnableObject is updated, and no weapon values or hash
		// change.
		if (spawnable && spawnableData != null)
		{
			spawnable.updateStats( spawnableData );
		}
		else
		{
			if ( !( weapon ) )
			{
				return;
			}
			if ( title != string.Empty && weapon.name == string.Empty )
			{
				weapon.name = title;
			}
			weapon.type = ( ( WeaponType )weaponType );
			weapon.primaryReloadTime = stats_reload;
			// Accuracy 0 gives a spread of 200; accuracy 1.05 gives sin(1.57), about 1, so a
			// spread of about 0.
			weapon.gunSpread = 200 - Mathf.Sin( stats_accuracy / 1.05f * 1.57f ) * 200;
			// Spread 0 with recoil 0.5 gives max(10, 0) * 1.5 = 15.
			weapon.fireSpread = Mathf.Max( 10, weapon.gunSpread * 1.2f ) * ( 1 + stats_recoil );
			// A zoom stat of 2 gives 30; a zero or negative stat uses 50 and avoids dividing by
			// zero.
			if ( stats_zoom > 0 )
			{
				weapon.zoom = 60f / stats_zoom;
			}
			else
			{
				weapon.zoom = 50f;
			}
			weapon.shakeAnimation = Mathf.Max( 0.3f, Mathf.Max( stats_recoil, ( 1f - stats_accuracy ) * 2f ) );
			weapon.recoilAnimation = Mathf.Pow( stats_recoil, 2 );
			// Recoil 0.5 gives 37.5; fireMode 0 at rate 5 divides this to 7.5, and fireMode 1
			// outside Sniper and Demolitions gives 3.75.
			weapon.recoilSensitivity = Mathf.Pow( stats_recoil, 2 ) * 150;
			if ( stats_fireRate > 1.6f && fireMode == 0 )
			{
				weapon.recoilSensitivity /= stats_fireRate;
			}
			else{
				if ( fireMode == 1 && weaponType != (int)ItemWeaponType.Sniper && weaponType != (int)ItemWeaponType.Demolitions )
				{
					weapon.recoilSensitivity *= 0.1f;
				}
			}
			weapon.triggerShot = fireMode == 1;
			if ( weapon.burstFire )
			{
				weapon.triggerShot = true;
				weapon.recoilSensitivity *= 0.666f;
			}
			weapon.primaryRange = stats_range;
			weapon.primaryEffectiveRange = stats_effectiveRange;
			// The 0.06 base keeps speed above zero; mobility 0.5 gives an aim speed of max(0.392,
			// 0.75) = 0.75.
			float minimumMoveSpeed = 0.06f;
			weapon.moveSpeed = stats_mobility + minimumMoveSpeed;
			weapon.aimSpeed = Mathf.Max( ( stats_mobility + minimumMoveSpeed ) * 0.7f, 0.75f );
			// A rate of 10 stores 0.1; a rate of 0 stores 1.
			if ( stats_fireRate == 0 )
			{
				weapon.primaryWeaponFireRate = 1f;
			}
			else{
				weapon.primaryWeaponFireRate = 1f / stats_fireRate;
			}
			weapon.primaryReloadTime = stats_reload;
			weapon.primaryAmmoCount = stats_capacity;
			weapon.primaryClips = stats_clips;
			weapon.primaryUseReload = weapon.primaryAmmoCount > 0;
			weapon.damage = stats_damage;
			weapon.minDamage = stats_minDamage;
			weapon.silenced = hasAttachment( 1 );
			// This only switches variableScope on, never off.
			if ( weapon.variableScope == false )
			{
				weapon.variableScope = hasAttachment( 12 );
			}
			// The hash is taken last because getAntiHackHash reads every weapon field set above.
			antiHackHash = getAntiHackHash();
		}
	}

	public virtual bool validateAntiHack(){
		// If the hash is unset (still hashKey, empty or null), a fresh one is stored first, so
		// only the catalog check can fail on that call.
		if ( ( ( antiHackHash == hashKey ) || ( antiHackHash == string.Empty ) ) || System.Object.ReferenceEquals( antiHackHash, null ) )
		{
			antiHackHash = getAntiHackHash();
		}
		bool verified = false;
		if ( id != -1 )
		{
			verified = InventoryController.itemList[id].validateAntiHack();
			if ( ( verified ) )
			{
				verified = antiHackHash == getAntiHackHash();
			}
		}
		else
		{
			verified = antiHackHash == getAntiHackHash();
		}
		return verified;
	}

	/// <summary>
	/// Needs weapon to be set. The inner parentheses hold only numbers, so they are summed into one
	/// value before being checksummed with hashKey and the type; the three booleans are appended as
	/// text after the checksum.
	/// </summary>
	public virtual string getAntiHackHash(){
		return RCUtils.checksum( this.hashKey + weapon.type + ( weapon.primaryReloadTime + weapon.gunSpread + weapon.fireSpread + weapon.zoom + weapon.shakeAnimation + weapon.recoilAnimation + weapon.recoilSensitivity + weapon.primaryRange + weapon.primaryEffectiveRange + weapon.moveSpeed + weapon.aimSpeed + weapon.primaryWeaponFireRate + weapon.primaryReloadTime + weapon.primaryAmmoCount + weapon.damage + weapon.minDamage + weaponType + fireMode + stats_accuracy + stats_zoom + stats_recoil + stats_range + stats_effectiveRange + stats_damage + stats_minDamage + stats_mobility + stats_fireRate + stats_reload + stats_capacity + stats_clips ) ) + weapon.primaryUseReload + weapon.triggerShot + weapon.silenced;
	}
}
