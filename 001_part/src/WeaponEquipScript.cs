using UnityEngine;
using UnityEngine.UI;

[System.Serializable()]
public class WeaponEquipScript : MonoBehaviour
{
	/// <summary>
	/// Index into InventoryController.itemList, which every frame and the equip call read.
	/// </summary>
	public int wepID;
	//delay before equipping
	public int equipDelay; 
	//the gameobject that displays as the player chooses among weapons before their
	//in-game inventory has been downloaded
	public GameObject[] thumbDisplay; 
	private TextMesh weaponText;
	
	private Texture weaponThumb;
	
	private Renderer[] displayRenderers;
	private int enterTime;
	private bool canEquip = false;
	
	private bool assignedTexture = false;
	
	public virtual void Start()
	{
		//get the number display that displays underneath each weapon's picture
		weaponText = (TextMesh) GetComponentInChildren(typeof(TextMesh),true);
		//get the renderers that we will disable/enable when the player hovers over each item in the shop
		displayRenderers = GetComponentsInChildren<Renderer>(true);
		
		//download the generic thumb texture if we haven't completed boot camp yet
		//else the inventory gets downloaded from the database during the boot camp process itself
		if(!ClientScript.hasCompletedBootCamp())
			InventoryController.theInstance.downloadItem(InventoryController.itemList[wepID]);
	}
	
	public virtual void Update()
	{
	    //if the text doesn't match, update the text
		if(weaponText.text != InventoryController.itemList[wepID].title)
			weaponText.text = InventoryController.itemList[wepID].title;
		
		//get the image from the inventory item
		var downloadedTexture = (Texture) InventoryController.itemList[wepID].image;
		//if we haven't already assigned the texture, the donwloaded (not generic) texture is available, and we're not assigning the generic texture to the gameobject
		if(!assignedTexture && downloadedTexture && downloadedTexture != InventoryController.theInstance.genericItem.image)
		{
			// Set before the loop so the swap runs only once; later changes to the item's image
			// are not picked up.
			assignedTexture = true;
			//assign the texture to the gameobject, until now we've had a generic texture stored there
			//so that the player can see the weapon thumb before the inventory is downloaded
			for(var i=0;i<thumbDisplay.Length;i++)
				((Renderer) thumbDisplay[i].GetComponent(typeof(Renderer))).material.mainTexture = downloadedTexture;
		}
		
		//once the time counter has gone down to zero, ie the player has stayed in the trigger enough to purchase/equip the object
		if(canEquip && Time.time > enterTime)
		{
			// Runs at most once per entry, because canEquip is cleared right after and is only set
			// again by OnTriggerEnter.
			EquipWeapon();
			
			//set canEquip to false, so that we don't accidentally buy/equip the item again
			canEquip = false;
		}
	}
	
	//when a player enters the collider of a weapon gameobject, make the renderers invisible
	//set the timestamp to the current time + the delay (ie in 3 secs or whatever), and set the flag canEquip = true
	public virtual void OnTriggerEnter(Collider other)
	{
		// The player is the collider's parent; a collider with no parent yields none.
		var player = (other.transform.parent == null) ? null : other.transform.parent.GetComponent<PlayerController>();
		// Only the local player's own character starts the countdown, so other players passing
		// through never trigger an equip for this client.
		if(player && player.networkPlayerScript.isMine())
		{
			// The sum is truncated to whole seconds, so the real wait can be up to a second
			// shorter than equipDelay (entering at 10.7 with a delay of 3 gives 13, about 2.3
			// seconds).
			enterTime = (int) (equipDelay + Time.time);
			canEquip = true;
			
			for(var i=0;i<displayRenderers.Length;i++)
				displayRenderers[i].enabled = false;
		}//end if(player)
	}//end onTriggerEnter()
	
	//when a player exits the trigger, make the renderers appear again
	//set the canEquip flag to false, so the player can't accidentally equip the item
	public virtual void OnTriggerExit(Collider other)
	{
		var player = (other.transform.parent == null) ? null : other.transform.parent.GetComponent<PlayerController>();
		if(player && player.networkPlayerScript.isMine())
		{
			//set the canEquip flag to false, so the player can't accidentally equip the item
			canEquip = false;
			for(var i=0;i<displayRenderers.Length;i++)
				displayRenderers[i].enabled = true;
		}//end if(player)
	}//end onTriggerExit
	
	//call weapon equip script
	public virtual void EquipWeapon()
	{
	    // Only the server receives the request, carrying this client's server ID and the weapon
	    // index.
	    NetworkFunctions.network.RPC(GameNetworkCommand.RpcEquipWeapon, RPCMode.Server, ClientScript.serverID, wepID);
	}
}
