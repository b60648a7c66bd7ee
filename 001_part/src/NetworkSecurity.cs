using UnityEngine;

[System.Serializable]
public class NetworkSecurity : MonoBehaviour
{
	 
	[System.NonSerialized]
	static private bool[] usePrimaryReload;
	[System.NonSerialized]
	static private bool[] useSecondaryReload;
	
	//Fire and reload rates
	[System.NonSerialized]
	static private float[] primaryFireRates;
	[System.NonSerialized]
	static private float[] primaryReloadTimes;
	
	[System.NonSerialized]
	static private float[] secondaryFireRates;
	[System.NonSerialized]
	static private float[] secondaryReloadTimes;
	
	public void Start()
	{	
	}
	
	//Mini-hax to get around weapons without reload setup incorrectly
	public static bool hasReload(Player thePlayer, bool isPrimary)
	{
		// The weapon comes from the slot returned by getServerWeaponSlot, so the flag follows that
		// slot, not one the caller chooses.
		WeaponScript theWeapon = InventoryController.getWeaponSlot(thePlayer, thePlayer.networkPlayerController.getServerWeaponSlot()).weapon;
		// A false isPrimary reads the secondary flag.
		return isPrimary ? theWeapon.primaryUseReload : theWeapon.secondaryUseReload;
	}

	
	//For checking fire rates
	public static void checkFireRate(Player thePlayer, bool isPrimary)
	{
	}
	
	//for checking reload rates
	public static void checkReloadRate(Player thePlayer, bool isPrimary)
	{
	}
}
