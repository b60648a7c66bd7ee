using UnityEngine;
using System;

[Serializable]
public class OperableGunData {
	public int id;
	public OperableGunType type = OperableGunType.Cannon;
	public string name;
	public float rate = 0;
	public int capacity;
	public int magCount;
	public float reload;
	public int damage = 0;
	public int splashDamage = 0;
	public int distantDamage;
	public int effectiveRange;
	public int maxRange;
	public float accuracy;
	public float moveSpread;
	public float fireSpread;
	public float moveFireSpread;
	public float spreadSensitivity;
	public float recoveryRate;
	public float minSpread;
	public int fireMode; // semi or auto

	public OperableGunData() {}

	/// <summary>
	/// Copies field by field, which makes the new gun data independent of o, since every field is a
	/// value or a string.
	/// </summary>
	public OperableGunData(OperableGunData o){

        id = o.id;
        type = o.type;
        name = o.name;
        rate = o.rate;
        reload = o.reload;
		magCount = o.magCount;
        capacity = o.capacity;
		accuracy = o.accuracy;
        damage = o.damage;
        splashDamage = o.splashDamage;
		distantDamage = o.distantDamage;
        effectiveRange = o.effectiveRange;
        maxRange = o.maxRange;
        moveSpread = o.moveSpread;
		fireSpread = o.fireSpread;
		moveFireSpread = o.moveFireSpread;
		spreadSensitivity = o.spreadSensitivity;
		recoveryRate = o.recoveryRate;
		minSpread = o.minSpread;
		fireMode = o.fireMode;

	}
}

[Serializable]
public class OperableSeatData {
	public int id = 0;
	public SeatType type = SeatType.Driver;
	public int turnSpeed = 0;
	public float zoom;
	public float zoom2;
	public OperableGunData[] weapons = null;

	public OperableSeatData() {}

	public OperableSeatData(OperableSeatData o) {
		
		id = o.id;
		type = o.type;
		turnSpeed = o.turnSpeed;
		zoom = o.zoom;
		zoom2 = o.zoom2;

		// Each weapon is copied as new data, so changing one seat's weapons leaves the source
		// unchanged; a null list becomes an empty array, so weapons is never null after this copy.
		if(o.weapons != null){
			weapons = new OperableGunData[o.weapons.Length];
			for(var i = 0; i < weapons.Length; i++) weapons[i] = new OperableGunData(o.weapons[i]);
		}
		else weapons = new OperableGunData[0];

	}
}
