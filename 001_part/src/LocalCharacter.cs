/*
 * Builds a display-only character from item IDs set on the component. load turns those IDs into a
 * slot array of inventory items and starts downloads for any incomplete ones. It then spawns a
 * pooled player model with its movement, sound and culling components removed. Each frame, Update
 * attaches the gun once the primary weapon download finishes, then applies head, facial hair and
 * gear once every equipped item is done. A static list of live instances lets
 * isEquippedByAnyCharacter and isTextureActive check what any shown character uses.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalCharacter : MonoBehaviour
{
	public bool autoLoad = true;
	public HeadType headType;
	public FacialHair facialHair;
	public AnimationClip[] animationClips;
	public int weapon;
	public int teamID;
	public bool isHD;
	public int skin;
	public int headGear;
	public int eyeWear;
	public int mask;
	public int vest;
	public int shirt;
	public int gloves;
	public int belt;
	public int pants;
	public int boots;
	public int webgear;
	public int backpack;
	public int blueCharacter;
	public int redCharacter;
	public bool highDetail = false;
	[System.NonSerialized]
	public static List<LocalCharacter> characters = new List<LocalCharacter>();

	[System.NonSerialized]
	public CharacterControllerScript theCharacter;
	[System.NonSerialized]
	public Animation theAnimation;
	private AnimationState theAnimationState;
	private bool appearanceLoaded;
	private bool gunsLoaded;
	[System.NonSerialized]
	private InventoryItem[] equippedItems;
	/// <summary>
	/// Saved from the old model so that a respawned one keeps the same local pose.
	/// </summary>
	private Vector3 lastPosition;
	private Quaternion lastRotation;
	/// <summary>
	/// -1 means no saved animation time. Otherwise setAnimation resumes from this normalizedTime
	/// instead of cross-fading.
	/// </summary>
	private float lastTime = -1;

	public virtual void Start()
	{
		if (autoLoad) load(false, teamID);
	}

	public virtual void OnEnable()
	{
		if (theCharacter)
		{
			SoundEffectController sEC;
			sEC = (SoundEffectController)theCharacter.GetComponent(typeof(SoundEffectController));
			if (sEC) sEC.stopGeneralSoundsImmediate();
			delayShowCharacter();
		}
	}

	public virtual void Update()
	{
		LocalCharacter localChar;
		localChar = this;
		if (theCharacter)
		{
			int weaponSlot;
			weaponSlot = default(int);
			weaponSlot = InventoryController.getItemSlot(ItemType.PrimaryWeapon);
			// Only the primary weapon slot gates the gun. load and LoadItem clear gunsLoaded so a
			// new gun is built after a change.
			if (!gunsLoaded && (null != equippedItems[weaponSlot]) && (equippedItems[weaponSlot].id > 0) && equippedItems[weaponSlot].downloadItemCompleted)
			{
				gunsLoaded = true;
				localChar.initGun();
			}
			if (!appearanceLoaded)
			{
				bool itemsLoaded;
				itemsLoaded = true;
				// Empty slots and ids of 0 or below never hold up loading. Any unfinished download
				// postpones loadAppearance to a later frame.
				for (int c1 = 0; c1 < equippedItems.Length; c1++)
				{
					if (null != equippedItems[c1] && (equippedItems[c1].id > 0) && !equippedItems[c1].downloadItemCompleted) itemsLoaded = false;
				}

				if (itemsLoaded)
				{
					appearanceLoaded = true;
					localChar.loadAppearance();
				}
			}
		}
	}

	public virtual void OnDestroy()
	{
		for (int i = 0; i < characters.Count; i++)
		{
			if (characters[i] == this)
			{
				characters.RemoveAt(i);
				break;
			}
		}
	}

	private void initCharacter(bool disableLightProbes, int teamID)
	{
		// A type ID of -1 becomes 0. When this instance is not a network client, the loadout team
		// replaces it.
		if (ClientScript.theTypeID == -1) ClientScript.theTypeID = 0;
		if (!NetworkFunctions.network.isClient) ClientScript.theTypeID = ClientScript.loadoutTeam;
		bool replacing;
		replacing = default(bool);
		// With an existing model, its pose and animation time are kept. Otherwise a pooled player
		// is spawned, its fade-in is disabled, and its motor, controller, sound and culling
		// components are destroyed so it only renders.
		if (theCharacter)
		{
			replacing = true;
			lastPosition = theCharacter.transform.localPosition;
			lastRotation = theCharacter.transform.localRotation;
			if (theAnimationState) lastTime = theAnimationState.normalizedTime;
		}
		else
		{
			theCharacter = DynamicObjectPooler.SpawnPlayer();
			((FadeInScript)theCharacter.GetComponent(typeof(FadeInScript))).enabled = false;
			Destroy(theCharacter.motor);
			Destroy(theCharacter.controller);
			Destroy((SoundEffectController)theCharacter.GetComponent(typeof(SoundEffectController)));
			Destroy((DynamicCulledObject)theCharacter.GetComponent(typeof(DynamicCulledObject)));
			Destroy((CharacterCulling)theCharacter.GetComponent(typeof(CharacterCulling)));
		}
		appearanceLoaded = false;
		// After Clear, the saved pose restores the old placement here. Before any Clear the fields
		// still hold their default values.
		theCharacter.transform.parent = transform;
		theCharacter.transform.localPosition = lastPosition;
		theCharacter.transform.localRotation = lastRotation;
		theCharacter.enabled = false;
		RCUtils.setLayerRecursivelyNotRaycast(transform, 8);
		theCharacter.headCollider.enabled = false;
		theCharacter.updateAppearance(equippedItems, teamID);
		// Children stay hidden until delayShowCharacter runs. That happens here if the model is
		// active in the hierarchy, otherwise from OnEnable.
		RCUtils.SetChildrenActive(theCharacter.transform, false);
		SkinnedMeshRenderer[] smrs;
		smrs = theCharacter.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		if (smrs != null)
		{
			int c2;
			c2 = 0;
			SkinnedMeshRenderer[] tempVar_smrs2 = smrs;
			// Forces four-bone skinning on each enabled skinned renderer, inactive children
			// included.
			for (int c3 = tempVar_smrs2.Length; c2 < c3; c2++)
				if ((tempVar_smrs2[c2]) && (tempVar_smrs2[c2]).enabled)
					tempVar_smrs2[c2].quality = SkinQuality.Bone4;
		}
		if (disableLightProbes)
		{
			Renderer[] rens;
			rens = theCharacter.GetComponentsInChildren<Renderer>(true);
			int c;
			c = 0;
			Renderer[] tempVar_rens = rens;
			for (int c1 = tempVar_rens.Length; c < c1; c++)
				if (tempVar_rens[c])
					tempVar_rens[c].useLightProbes = false;
		}
		theCharacter.theAnimationController.enabled = false;
		if (!replacing)
		{
			theAnimation = theCharacter.theAnimationController.myAnimation;
			int i;
			i = default(int);
			// Clips are named animationClip0, animationClip1 and so on, matching the index
			// setAnimation takes.
			for (i = 0; i < animationClips.Length; i++)
				theAnimation.AddClip(animationClips[i], "animationClip" + i);
			characters.Add(this);
		}
		if (theCharacter.gameObject.activeInHierarchy)
		{
			delayShowCharacter();
		}
	}

	public virtual void delayShowCharacter()
	{
		RCUtils.SetChildrenActive(theCharacter.transform, true);
	}

	private void loadAppearance()
	{
		if (!theCharacter) return;
		if (theCharacter.appearanceController)
		{
			// Head type is copied, with the enum's default mapped to Head1. Facial hair is
			// remapped: Full becomes Mustache and Sides and Goatee swap.
			if (headType == default(HeadType)) theCharacter.appearanceController.headType = HeadType.Head1;
			else if (headType == HeadType.Head2) theCharacter.appearanceController.headType = HeadType.Head2;
			else if (headType == HeadType.Head3) theCharacter.appearanceController.headType = HeadType.Head3;
			else if (headType == HeadType.Head4) theCharacter.appearanceController.headType = HeadType.Head4;
			if (facialHair == default(FacialHair)) theCharacter.appearanceController.facialHair = FacialHair.None;
			else if (facialHair == FacialHair.Full) theCharacter.appearanceController.facialHair = FacialHair.Mustache;
			else if (facialHair == FacialHair.Chin) theCharacter.appearanceController.facialHair = FacialHair.Chin;
			else if (facialHair == FacialHair.Sides) theCharacter.appearanceController.facialHair = FacialHair.Goatee;
			else if (facialHair == FacialHair.Goatee) theCharacter.appearanceController.facialHair = FacialHair.Sides;
			else if (facialHair == FacialHair.None) theCharacter.appearanceController.facialHair = FacialHair.Full;
		}
		theCharacter.updateAppearance(equippedItems, teamID);
	}

	private void initGun()
	{
		if (!theCharacter) return;
		if (theCharacter.weapon) Destroy(theCharacter.weapon.gameObject);
		int itemID;
		itemID = equippedItems[0].id;
		WeaponScript newWeapon;
		newWeapon = null;
		// In HD mode a cached HD weapon is used if present. Otherwise its download is requested
		// and the master list's weapon is used for now.
		if (isHD)
		{
			newWeapon = FirstPersonScript.GetWeaponHD(3, itemID);
			if (newWeapon == null) InventoryController.theInstance.downloadWeaponHD(itemID);
		}
		if (newWeapon == null) newWeapon = InventoryController.theInstance.masterItemList[itemID].weapon;
		newWeapon = Instantiate(newWeapon, theCharacter.rightGun.position, theCharacter.rightGun.rotation);
		newWeapon.transform.parent = theCharacter.rightGun;
		theCharacter.initWeapon(newWeapon);
		if (highDetail)
		{
			LODGroup lod;
			lod = (LODGroup)newWeapon.GetComponentInChildren(typeof(LODGroup));
			if (lod) lod.ForceLOD(0);
		}
		if (newWeapon.gunAnimation && newWeapon.gunAnimation.clip)
		{
			// Playing the default clip at speed 0 holds the gun on its first frame.
			newWeapon.gunAnimation[newWeapon.gunAnimation.clip.name].speed = 0;
			newWeapon.gunAnimation.Play(newWeapon.gunAnimation.clip.name);
		}
	}

	public virtual void load(bool disableLightProbes, int teamID)
	{
		load(disableLightProbes, teamID, false);
	}

	public virtual void load(bool disableLightProbes, int teamID, bool isHD)
	{
		LocalCharacter localChar;
		localChar = this;
		// Each load rebuilds the slots from the public ID fields, so items added through LoadItem
		// are replaced.
		equippedItems = new InventoryItem[39];
		this.teamID = teamID;
		this.isHD = isHD;
		if (weapon > 0) equippedItems[InventoryController.getItemSlot(ItemType.PrimaryWeapon)] = InventoryController.itemList[weapon];
		if (headGear > 0) equippedItems[InventoryController.getItemSlot(ItemType.HeadGear)] = InventoryController.itemList[headGear];
		if (eyeWear > 0) equippedItems[InventoryController.getItemSlot(ItemType.EyeWear)] = InventoryController.itemList[eyeWear];
		if (skin > 0) equippedItems[InventoryController.getItemSlot(ItemType.Skin)] = InventoryController.itemList[skin];
		if (mask > 0) equippedItems[InventoryController.getItemSlot(ItemType.Mask)] = InventoryController.itemList[mask];
		if (vest > 0) equippedItems[InventoryController.getItemSlot(ItemType.Vest)] = InventoryController.itemList[vest];
		if (shirt > 0) equippedItems[InventoryController.getItemSlot(ItemType.Shirt)] = InventoryController.itemList[shirt];
		if (gloves > 0) equippedItems[InventoryController.getItemSlot(ItemType.Hands)] = InventoryController.itemList[gloves];
		if (belt > 0) equippedItems[InventoryController.getItemSlot(ItemType.Belts)] = InventoryController.itemList[belt];
		if (pants > 0) equippedItems[InventoryController.getItemSlot(ItemType.Legs)] = InventoryController.itemList[pants];
		if (boots > 0) equippedItems[InventoryController.getItemSlot(ItemType.Foot)] = InventoryController.itemList[boots];
		if (webgear > 0) equippedItems[InventoryController.getItemSlot(ItemType.WebGear)] = InventoryController.itemList[webgear];
		if (backpack > 0) equippedItems[InventoryController.getItemSlot(ItemType.BackPack)] = InventoryController.itemList[backpack];
		if (blueCharacter > 0) equippedItems[InventoryController.getItemSlot(ItemType.BlueCharacter)] = InventoryController.itemList[blueCharacter];
		if (redCharacter > 0) equippedItems[InventoryController.getItemSlot(ItemType.RedCharacter)] = InventoryController.itemList[redCharacter];
		for (int i = 0; i < equippedItems.Length; i++)
		{
			if (null != equippedItems[i] && (equippedItems[i].id > 0) && !equippedItems[i].downloadItemCompleted) InventoryController.theInstance.downloadItem(equippedItems[i]);
		}

		// A model is spawned only if none exists and the client has a player prefab.
		if (!theCharacter && ClientScript.theInstance.playerPrefab) localChar.initCharacter(disableLightProbes, teamID);
		if (animationClips != null) setAnimation(0);
		// Cleared so that Update re-checks downloads and rebuilds gun and appearance from the new
		// array.
		appearanceLoaded = false;
		gunsLoaded = false;
	}

	public virtual void setAnimation(int i)
	{
		if (!theAnimation) return;
		// With a saved lastTime the clip jumps straight there once and lastTime resets to -1;
		// otherwise it cross-fades over 0.4 s. For example, after Clear at halfway, the next load
		// plays clip 0 from normalizedTime 0.5.
		theAnimationState = theAnimation["animationClip" + i];
		if (lastTime >= 0)
		{
			theAnimation.Play("animationClip" + i);
			if (theAnimationState) theAnimationState.normalizedTime = lastTime;
			lastTime = -1;
		}
		else theAnimation.CrossFade("animationClip" + i, 0.4f);
	}

	public virtual void LoadItem(int itemID)
	{
		LoadItem(InventoryController.theInstance.masterItemList[itemID].getInventoryItem());
	}

	public virtual void LoadItem(InventoryItem item)
	{
		// Secondary items go into the primary weapon slot. The stored entry is the itemList item
		// for the same id, not the argument.
		if (null == item || item.id == -1) return;
		int slot;
		slot = default(int);
		if (item.itemType == ItemType.SecondaryItem) slot = InventoryController.getItemSlot(ItemType.PrimaryWeapon);
		else slot = InventoryController.getItemSlot(item.itemType);
		RemoveItem(slot);
		equippedItems[slot] = InventoryController.itemList[item.id];
		// Clearing gunsLoaded lets Update attach the new gun once the weapon slot's download
		// completes.
		if (item.itemType == ItemType.PrimaryWeapon || item.itemType == ItemType.SecondaryItem) gunsLoaded = false;
		InventoryController.theInstance.downloadItem(equippedItems[slot]);
		theCharacter.updateAppearance(equippedItems, teamID);
	}

	public virtual void RemoveItem(int slot)
	{
		ItemType type;
		type = InventoryController.getSlotType(slot);
		// Weapon slots also destroy every child under the right-hand gun mount, looping backwards
		// over the children.
		if (type == ItemType.PrimaryWeapon || type == ItemType.SecondaryItem)
		{
			if (theCharacter)
			{
				int numKids;
				numKids = theCharacter.rightGun.childCount;
				if (numKids > 0)
				{
					for (int i = (numKids - 1); i >= 0; i--) Destroy(theCharacter.rightGun.GetChild(i).gameObject);
				}
			}
		}
		// Only entries with an id above 0 are cleared.
		if (equippedItems[slot] != null && (equippedItems[slot].id > 0)) equippedItems[slot] = null;
	}

	public virtual void Clear()
	{
		// Saves pose and animation time before destroying the model so the next load respawns it
		// in place. OnDestroy here only unregisters this instance from characters; the component
		// stays alive.
		if (theCharacter)
		{
			lastPosition = theCharacter.transform.localPosition;
			lastRotation = theCharacter.transform.localRotation;
			if (theAnimationState) lastTime = theAnimationState.normalizedTime;
			LogMgr.Log("clearing character!");
			Destroy(theCharacter.gameObject);
			theCharacter = null;
			gunsLoaded = false;
			OnDestroy();
		}
	}

	public virtual void SetTeam(int team)
	{
		// Values outside 0..1 are clamped, so 5 becomes 1. The change shows at the next
		// updateAppearance call that passes teamID.
		team = Mathf.Clamp(team, 0, 1);
		teamID = team;
	}

	public static bool isEquippedByAnyCharacter(int itemID)
	{
		foreach (LocalCharacter c in characters)
		{
			// Destroyed instances fail the Unity bool check and are skipped. Any slot whose item
			// id matches returns true.
			if (c)
			{
				foreach (InventoryItem i in c.equippedItems)
				{
					if (i != null && i.id == itemID) return true;
				}
			}
		}

		return false;
	}

	public static bool isTextureActive(Texture tex)
	{
		foreach (LocalCharacter c in characters)
		{
			if (c)
			{
				for (int i = 0; i < c.equippedItems.Length; i++)
				{
					// True as soon as any slot's gear reports holding the texture.
					if (c.equippedItems[i] != null && null != c.equippedItems[i].gear && c.equippedItems[i].gear.hasTexture(tex))
						return true;
				}
			}
		}

		return false;
	}
}
