/*
 * On Awake, sets the sibling WeaponScript's primary ammo type to ammoType when its value is 13 or
 * less; otherwise it does nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class SetAmmoType2Script : MonoBehaviour
{
	private WeaponScript wepScript;

	public AmmoType ammoType;

	public virtual void Awake()
	{
		if ((int)ammoType <= 13)
		{
			wepScript = (WeaponScript)this.GetComponent(typeof(WeaponScript));
			if ((bool)wepScript)
			{
				wepScript.primaryAmmoType = ammoType;
			}
		}
	}
}
