/*
 * Represents one catalog or inventory item: its identity, coin and honor pricing, rental flags,
 * weapon and spawnable stats, stat bonuses, gear data and loading state. An instance is filled in
 * one of three ways: copied from the shared InventoryController.itemList entry for its id, parsed
 * from a BinaryStream whose fields depend on a format version, or loaded from a string-keyed
 * dictionary. After loading, a checksum over the weapon stats is stored in antiHackHash, and
 * validateAntiHack later compares it with a fresh one. Price and tier helpers derive rental costs
 * and damage or armor scaled by powers of 1.3, using the progression tables in
 * ProgressionController. Downloaded preview textures come back through setImageCallback, which
 * updates the master list, refreshes itemList and notifies the view controller.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Reflection;

using Boo.Lang.Runtime;

using GunType = WeaponAttachmentManager.WeaponType;

[System.Serializable]
public class InventoryItem
{
    /// <summary>
    /// -1 means the item has no catalog entry, and the image callbacks then skip the masterItemList
    /// and itemList updates.
    /// </summary>
    public int id = -1;
    public int promoID = -1;
    public ItemType itemType = ItemType.Undefined;
    public string title = string.Empty;
    public string objectName = string.Empty;
    public int referenceID = -1;
    public string description;
    public Texture2D image;
    /// <summary>
    /// Coin price; any negative value makes getCoinPrice return -1 for every buy method.
    /// </summary>
    public float price = -1;
    public float honors = -1;
    public string thumbnailPath;
    public string path = string.Empty;
    public ItemCategory category;
    [System.NonSerialized] public InventoryItem[] items;
    public ItemType contentType; //for bundles
    public float progress;
    public bool sellable;
    public bool rentable;
    public bool buyWithHonors;
    public bool buyWithCoins;
    public bool consumable;
    public bool bundle;
    public float expiration = -1;
    public int count;
    /// <summary>
    /// Item data version; copy only ever raises it, never lowers it.
    /// </summary>
    public int version = -1;
    public string variation;
    public int level;
    public int tier;
    public int rarity;
    public int progressionLevel;
    public int startLevel;
    public int endLevel;
    /// <summary>
    /// The arrays start empty rather than null, so readers can index Length without a null check
    /// until a loader replaces them.
    /// </summary>
    public string[] variations = new string[0];
    public int[] levels = new int[0];
    public int[] attachments = new int[0];
    public string itemset;
    public int fireMode;
    public int weaponType;
    /// <summary>
    /// In the binary format accuracy, recoil and mobility arrive as Int16 thousandths and are
    /// scaled to floats in readStats.
    /// </summary>
    public float stats_accuracy;
    public float stats_zoom = 1.0f;
    public float stats_recoil;
    public float stats_range;
    public float stats_effectiveRange;
    public int stats_damage;
    public int stats_minDamage;
    public float stats_mobility;
    public float stats_fireRate;
    public float stats_reload;
    public int stats_capacity;
    public int stats_clips;
    public int add_armor;
    public int add_power;
    public int add_speed;
    public int add_vehicleArmor;
    public int add_vehiclePower;
    public int add_vehicleSpeed;
    public int add_aircraftArmor;
    public int add_aircraftPower;
    public int add_aircraftSpeed;
    /// <summary>
    /// validateAntiHack treats this default literal, like an empty string, as "not yet computed"
    /// and replaces it with a fresh checksum.
    /// </summary>
    public string antiHackHash = "63730792";

    /// <summary>
    /// Each constructor assigns this; every handler ignores textures whose width or height is 10
    /// pixels or less.
    /// </summary>
    public Action<int, Texture2D> setImageCallback;

    [System.NonSerialized] public DynamicGear gear = null;
    private string gearData = null;

    public SpawnableData spawnableData;

    /// <summary>
    /// Starts at -100 so a time-based check against lastInfoRequest sees the item as long overdue.
    /// </summary>
    public float lastInfoRequest = -100;
    public bool requestedInfo;
    public bool receivedInfo;
    public bool downloadImageStarted;
    public bool downloadItemStarted;
    public bool downloadItemRequested;
    public bool downloadItemCompleted;
    public int downloadCount = 0;
    public bool dontUnload = false;

    /// <summary>
    /// unloadAsset unloads these with Unload(true), which in Unity also destroys the objects loaded
    /// from them.
    /// </summary>
    public List<AssetBundle> assetBundles = null;

    public float lastEquipped;
    public float nextUnloadCheck;

    /// <summary>
    /// Copies the catalog entry for theID; an id of -1 copies entry 0 while id itself stays -1, so
    /// the image handler later skips the list updates. count is set after copy because copy
    /// overwrites it with the catalog value.
    /// </summary>
    public InventoryItem(int theID, int theCount)
    {
        setImageCallback = onImageDownloaded;

        id = theID;

        if (id == -1)
        {
            copy(InventoryController.itemList[0]);
        }
        else
        {
            copy(InventoryController.itemList[id]);
        }

        count = theCount;
       
    }

    public InventoryItem(int theID)
    {
        id = theID;

        // Captures this instance; on a usable texture it stores the image and pushes it to the
        // master list and the view.
        setImageCallback = (itemID, downloadedTexture) =>
        {
            if (downloadedTexture && downloadedTexture.width > 10 && downloadedTexture.height > 10)
            {
                this.image = downloadedTexture;

                if (id != -1 && itemType != ItemType.Package)
                {
                    InventoryController.theInstance.masterItemList[id].image = image;
                    // The itemList entry is replaced with a new item built by getInventoryItem, so
                    // later itemList readers pick up the image just stored on the master entry.
                    InventoryController.itemList[id] = InventoryController.theInstance.masterItemList[id].getInventoryItem(id);
                    InventoryController.theInstance.viewController.OnPreviewLoaded(id, this.image);
                }
                else if (itemType == ItemType.Package)
                {
                    // Packages are keyed by name and category in the view, not by id.
                    InventoryController.theInstance.viewController.OnPreviewLoaded(objectName, category, image);
                }
            }
        };
    }

    /// <summary>
    /// id stays -1 here, so from this constructor only the Package branch of the callback can
    /// notify the view.
    /// </summary>
    public InventoryItem(string name)
    {
        objectName = name;

        setImageCallback = (itemID, downloadedTexture) =>
        {
            if (downloadedTexture && downloadedTexture.width > 10 && downloadedTexture.height > 10)
            {
                this.image = downloadedTexture;

                if (id != -1 && itemType != ItemType.Package)
                {
                    InventoryController.theInstance.masterItemList[id].image = image;
                    InventoryController.itemList[id] = InventoryController.theInstance.masterItemList[id].getInventoryItem(id);
                    InventoryController.theInstance.viewController.OnPreviewLoaded(id, image);
                }
                else if (itemType == ItemType.Package)
                {
                    InventoryController.theInstance.viewController.OnPreviewLoaded(objectName, category, image);
                }
            }
        };
    }


    /// <summary>
    /// Stream layout starts with Int16 id, Int16 count, Int32 honors and Int16 format version; a
    /// full record follows unless the header alone is enough.
    /// </summary>
    public InventoryItem(BinaryStream b)
    {

            setImageCallback = (itemID, downloadedTexture) =>
            {
                if (downloadedTexture && downloadedTexture.width > 10 && downloadedTexture.height > 10)
                {
                    image = downloadedTexture;

                    if (id != -1 && itemType != ItemType.Package)
                    {
                        InventoryController.theInstance.masterItemList[id].image = image;
                        InventoryController.itemList[id] = InventoryController.theInstance.masterItemList[id].getInventoryItem(id);
                        InventoryController.theInstance.viewController.OnPreviewLoaded(id, image);
                    }
                    else if (itemType == ItemType.Package)
                    {
                        InventoryController.theInstance.viewController.OnPreviewLoaded(objectName, category, image);
                    }
                }
            };

        id = b.ReadInt16();

        if (id != -1)
        {
            // The catalog entry supplies defaults first; everything read afterwards overrides it.
            copy(InventoryController.itemList[id]);
        }

        count = b.ReadInt16();
        honors = b.ReadInt32(); //Amount of credits necessary to buy this item

        // This local is the stream format version, separate from the item version field read into
        // this.version further down.
        int version = b.ReadInt16();

        // For a known id and format 16 or later only the header is sent. Example: id 5, format 16
        // keeps everything from itemList[5] except count and honors.
        if (id != -1 && version >= 16)
        {
            receivedInfo = true;
            return;
        }

        // itemType must be read before isGear and readStats, since both branch on it to decide
        // which bytes follow.
        itemType = (ItemType)b.ReadByte();

        // Gear data is present only for the clothing types of isGear(). Reading it for any other
        // type would shift every following field.
        if (isGear())
        {
            gear = new DynamicGear(b);
        }

        objectName = b.ReadString();
        title = b.ReadString();

        // An empty title falls back to objectName so the item always has display text.
        if (title == string.Empty)
        {
            title = objectName;
        }

        description = b.ReadString();
        price = b.ReadFloat();
        expiration = b.ReadFloat();
        consumable = b.ReadBoolean();
        path = b.ReadString();
        thumbnailPath = b.ReadString();
        rentable = b.ReadBoolean();
        this.version = b.ReadByte();
        buyWithHonors = b.ReadBoolean();

        // readStats receives the format version because the effective range encoding and the
        // presence of minimum damage depend on it.
        readStats(b, version);

        // Each later field exists only from a given format version onward, and the stream is
        // sequential, so these gates must keep this order. Example: format 12 reads referenceID,
        // rarity and sellable, but not buyWithCoins, attachments or the start and end levels.
        if (version >= 8)
        {
            referenceID = b.ReadInt32();
        }

        if (version >= 11)
        {
            rarity = b.ReadByte();
        }

        if (version >= 12)
        {
            sellable = b.ReadBoolean();
        }

        if (version >= 13)
        {
            buyWithCoins = b.ReadBoolean();

            int a;
            int attachmentCount = 0;
            attachmentCount = b.ReadByte();
            // A count of zero leaves the existing array, whether empty or copied from the catalog
            // entry; counts are one byte, so at most 255 attachments.
            if (attachmentCount > 0)
            {
                attachments = new int[attachmentCount];
                for(a = 0; a < attachmentCount; a++)
                {
                    attachments[a] = b.ReadByte();
                }
            }
        }

        if (version >= 14)
        {
            startLevel = b.ReadByte();
            endLevel = b.ReadByte();
        }

        // The checksum is taken only after readStats so it covers the stats from the stream.
        antiHackHash = getAntiHackHash();
        receivedInfo = true;
    }

    public virtual void unloadAsset()
    {
        // A null list means nothing was loaded or it was already unloaded, so repeated calls are
        // harmless.
        if (assetBundles == null)
        {
            return;
        }

        AssetBundle bundle;
        foreach (AssetBundle assetBundle in assetBundles)
        {
            bundle = assetBundle;
            // The Unity bool check skips bundles that were already destroyed.
            if (bundle)
            {
                bundle.Unload(true);
                bundle = null;
            }
        }

        assetBundles = null;

    }

    public virtual void setImage(Texture2D tex)
    {
        // A null or destroyed texture is ignored and leaves the download flag unchanged.
        if (!tex)
        {
            return;
        }

        downloadImageStarted = true;

        image = tex;
    }

    /// <summary>
    /// Reads, in order, the levels array, itemset, type-specific stats, one ignored byte and nine
    /// one-byte stat bonuses; the order must match the writer exactly.
    /// </summary>
    public virtual void readStats(BinaryStream b, int formatVersion)
    {
        int a;
        int count = 0;
        count = b.ReadByte();
        if (count > 0)
        {
            levels = new int[count];
            for(a = 0; a < count; a++)
            {
                levels[a] = b.ReadByte();
            }
        }
        else
        {
            // A zero count still yields a one-element array holding 0, so levels is never empty
            // after this.
            levels = new int[1];
        }

        itemset = b.ReadString();

        if (itemType == ItemType.PrimaryWeapon || itemType == ItemType.SecondaryItem)
        {
            weaponType = b.ReadByte();
            fireMode = b.ReadByte();
            // Example: a raw 850 becomes an accuracy of 0.85.
            stats_accuracy = b.ReadInt16() / 1000f;
            stats_zoom = b.ReadFloat();
            stats_recoil = b.ReadInt16() / 1000f;

            // Melee range is sent in tenths and other ranges in whole units. Example: a raw 25 is
            // a melee range of 2.5 or a gun range of 25.
            if (weaponType == (int)ItemWeaponType.Melee)
            {
                stats_range = b.ReadInt16() / 10f;
            }
            else
            {
                stats_range = b.ReadInt16();
            }

            stats_damage = b.ReadInt16();
            stats_mobility = b.ReadInt16() / 1000f;
            stats_fireRate = b.ReadFloat();
            stats_reload = b.ReadFloat();
            stats_capacity = b.ReadInt16();
            stats_clips = b.ReadInt16();

            // Formats below 14 lack effective range and minimum damage, so they fall back to the
            // full range and damage. In format 14 melee effective range is still in tenths; from
            // 15 it is whole units for every weapon. Example: melee raw 30 gives 3.0 at format 14
            // and 30 at format 15.
            if (formatVersion >= 14)
            {
                if (formatVersion < 15 && weaponType == (int)ItemWeaponType.Melee)
                {
                    stats_effectiveRange = b.ReadInt16() / 10f;
                }
                else
                {
                    stats_effectiveRange = b.ReadInt16();
                }

                stats_minDamage = b.ReadInt16();
            }
            else
            {
                stats_effectiveRange = stats_range;
                stats_minDamage = stats_damage;
            }
        }
        else if (itemType == ItemType.Spawnable)
        {
            // Spawnable stats come in the order range, reload, damage in the binary form;
            // loadFromDictionary reads them by key, so only this order matters here.
            stats_range = b.ReadInt16();
            stats_reload = b.ReadFloat();
            stats_damage = b.ReadInt16();
        }

        // The byte must still be consumed to keep the following bonus bytes aligned.
        byte a2 = b.ReadByte(); //unused

        add_armor = b.ReadByte();
        add_power = b.ReadByte();
        add_speed = b.ReadByte();
        add_vehicleArmor = b.ReadByte();
        add_vehiclePower = b.ReadByte();
        add_vehicleSpeed = b.ReadByte();
        add_aircraftArmor = b.ReadByte();
        add_aircraftPower = b.ReadByte();
        add_aircraftSpeed = b.ReadByte();

        // A backpack or vest with no armor bonus gets a default of 50; loadFromDictionary applies
        // the same rule.
        if (add_armor == 0)
        {
            if (itemType == ItemType.BackPack || itemType == ItemType.Vest)
            {
                add_armor = 50;
            }
        }
    }

    /// <summary>
    /// True for the clothing types listed here only. The binary constructor uses this to decide
    /// whether gear data follows.
    /// </summary>
    public virtual bool isGear()
    {
        return (itemType == ItemType.HeadGear || itemType == ItemType.Mask || itemType == ItemType.Shirt || itemType == ItemType.Legs || itemType == ItemType.Hands || itemType == ItemType.Foot || itemType == ItemType.BackPack || itemType == ItemType.Belts || itemType == ItemType.Vest || itemType == ItemType.Skin || itemType == ItemType.BlueCharacter || itemType == ItemType.Hair || itemType == ItemType.Accessory || itemType == ItemType.Cape || itemType == ItemType.Nameplate);
    }

    /// <summary>
    /// This depends on the ItemType enum keeping every operable type declared between Tank and
    /// Artillery.
    /// </summary>
    public virtual bool isOperable()
    {
        return (itemType >= ItemType.Tank && itemType <= ItemType.Artillery);
    }

    public virtual bool isThrowable()
    {
        // Throwable means a reload under 10 and a master spawnable that is a DeployableObject
        // without consumableBehavior; it reads masterItemList[id], so id must be a valid index.
        if (stats_reload < 10)
        {
            SpawnableObject spawnable = InventoryController.theInstance.masterItemList[id].spawnable;
            if (spawnable && typeof(DeployableObject).IsAssignableFrom(spawnable.GetType()))
            {
                DeployableObject a = ((DeployableObject)spawnable);
                if (!(a && a.consumableBehavior))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Rentals are fractions of the permanent coin price, truncated by the int cast. Example: price
    /// 1000 gives 1000 permanent, 100 per day, 200 per week and 500 per month; price 999 gives 99
    /// per day.
    /// </summary>
    public virtual int getCoinPrice(BuyMethod method)
    {
        if (price >= 0)
        {
            switch (method)
            {
                case BuyMethod.Permanent:
                    return (int)price;
                case BuyMethod.DayRental:
                    return (int)(price / 10f);
                case BuyMethod.WeekRental:
                    return (int)(price / 5f);
                case BuyMethod.MonthRental:
                    return (int)(price / 2f);
                default:
                    return -1;
            }
        }

        return -1;
    }

    public virtual int getHonorPrice(BuyMethod method)
    {
        // Consumables, weapons and spawnables always cost their full honors regardless of the
        // method; only other items get rental pricing or -1 for an unknown method.
        if (!consumable && itemType != ItemType.Weapon && itemType != ItemType.Spawnable)
        {
            switch (method)
            {
                case BuyMethod.Permanent:
                    return (int)honors;
                case BuyMethod.DayRental:
                    // Example with honors 300: day 10, or 0 while free rentals are on; week 300 ×
                    // 7 × 0.75 / 30 = 52.5, truncated to 52; month 150.
                    if (RewardController.freeRentals)
                    {
                        return 0;
                    }
                    return (int)(honors / 30f);
                case BuyMethod.WeekRental:
                    return (int)(honors * 7f * 0.75f / 30f);
                case BuyMethod.MonthRental:
                    return (int)(honors * 0.5f);
                default:
                    return -1;
            }
        }

        return (int)honors;
    }

    /// <summary>
    /// Armor grows by 1.3 per level above 1 and is floored. Example: add_armor 50 at level 3 gives
    /// 50 × 1.69 = 84.5, so 84; level 1 returns the bonus unchanged.
    /// </summary>
    public virtual int getArmor(int level)
    {
        int armor = 50;

        armor = add_armor;


        return (int)Mathf.Floor(armor * Mathf.Pow(1.3f, (level - 1)));
    }

    /// <summary>
    /// Example: damage 40 at tier 2 gives floor(40 × 1.3) = 52.
    /// </summary>
    public virtual int getTierDamage(int tier)
    {
        return (int)Mathf.Floor(stats_damage * Mathf.Pow(1.3f, (tier - 1)));
    }

    /// <summary>
    /// getTier returns its argument unchanged, so level L maps to tier L - 1. Example: damage 40 at
    /// level 3 uses tier 2 and gives 52.
    /// </summary>
    public virtual int getDamage(int level)
    {
        return getTierDamage(getTier(level - 1));
    }

    /// <summary>
    /// Uses the same exponent as getDamage, applied to the minimum damage instead.
    /// </summary>
    public virtual int getMinDamage(int level)
    {
        return (int)Mathf.Floor(stats_minDamage * Mathf.Pow(1.3f, (getTier(level - 1) - 1)));
    }

    /// <summary>
    /// getDamage and getMinDamage depend on this mapping; changing it changes every level-based
    /// damage value.
    /// </summary>
    public virtual int getTier(int level)
    {
        return level;
    }

    /// <summary>
    /// Weapons look up the starting tier from the catalog entry's progressionLevel, chosen by
    /// weapon class; any class not listed, shotguns included, uses the secondary table. Vests and
    /// backpacks use their tables from level 0, other types get 1, and any result of 0 or less is
    /// clamped to 1.
    /// </summary>
    public virtual int getStartingTier()
    {
        int progression = 0;

        if (levels == null)
        {
            return 1;
        }

        int startingLevel = InventoryController.itemList[id].progressionLevel;

        switch (itemType)
        {
            case ItemType.PrimaryWeapon:
            case ItemType.SecondaryItem:
                if(weaponType == (int)GunType.Assault || weaponType == (int)GunType.LMG)
                    progression = getStartingTier(ProgressionController.assaultProgression, startingLevel);
                else if(weaponType == (int)GunType.Support)
                    progression = getStartingTier(ProgressionController.supportProgression, startingLevel);
                else if(weaponType == (int)GunType.Sniper)
                    progression = getStartingTier(ProgressionController.sniperProgression, startingLevel);
                else if(weaponType == (int)GunType.Melee)
                    progression = getStartingTier(ProgressionController.meleeProgression, startingLevel);
                else
                    progression = getStartingTier(ProgressionController.secondaryProgression, startingLevel);
                break;
            case ItemType.Vest:
                progression = getStartingTier(ProgressionController.armorProgression1, 0);
                break;
            case ItemType.BackPack:
                progression = getStartingTier(ProgressionController.helmetProgression1, 0);
                break;
        }
        if (progression <= 0)
        {
            progression = 1;
        }
        return progression;
    }

    /// <summary>
    /// Returns the index of the first entry whose level exceeds startingLevel, or the length if
    /// none does. Example: levels [1, 5, 10] with startingLevel 6 returns 2; with 12 returns 3;
    /// with 0 the early check returns 1.
    /// </summary>
    public virtual int getStartingTier(ItemProgression[] prog, int startingLevel)
    {
        int i;
        int length;

        if (prog == null)
        {
            return 1;
        }

        if (startingLevel < prog[0].level)
        {
            return 1;
        }

        length = prog.Length;

        for (i = 0; i < length; i++)
        {
            if (prog[i].level > startingLevel)
            {
                return i;
            }
        }

        return length;
    }

    /// <summary>
    /// Same table dispatch as getStartingTier but driven by the player's level; shotguns give 0,
    /// which the clamp below turns into tier 1.
    /// </summary>
    public virtual int getNextTier(int playerLevel)
    {
        int progression = 0;

        if (levels == null)
        {
            return 1;
        }

        int startingLevel = InventoryController.itemList[id].progressionLevel;

        switch (itemType)
        {
            case ItemType.PrimaryWeapon:
            case ItemType.SecondaryItem:
                if (weaponType == (int)GunType.Assault || weaponType == (int)GunType.LMG)
                    progression = getNextTier(ProgressionController.assaultProgression, playerLevel);
                else if (weaponType == (int)GunType.Support)
                    progression = getNextTier(ProgressionController.supportProgression, playerLevel);
                else if (weaponType == (int)GunType.Sniper)
                    progression = getNextTier(ProgressionController.sniperProgression, playerLevel);
                else if (weaponType == (int)GunType.Shotgun)
                    progression = 0;
                else if (weaponType == (int)GunType.Melee)
                    progression = getNextTier(ProgressionController.meleeProgression, playerLevel);
                else
                    progression = getNextTier(ProgressionController.secondaryProgression, playerLevel);
                break;
            case ItemType.Vest:
                progression = getNextTier(ProgressionController.armorProgression1, playerLevel);
                break;
            case ItemType.BackPack:
                progression = getNextTier(ProgressionController.helmetProgression1, playerLevel);
                break;
        }
        if (progression <= 0)
        {
            progression = 1;
        }
        return progression;
    }

    /// <summary>
    /// Returns one more than the index of the first entry above playerLevel, or the length if none
    /// is. Example: levels [1, 5, 10] gives 3 for player level 6, 3 for level 10 and 1 for level 0;
    /// a null or empty table gives 1.
    /// </summary>
    public virtual int getNextTier(ItemProgression[] prog, int playerLevel)
    {
        int i;
        int length;

        if (prog == null || prog.Length == 0)
        {
            return 1;
        }

        length = prog.Length;

        for (i = 0; i < length; i++)
        {
            if (prog[i].level > playerLevel)
            {
                return (i + 1);
            }
        }

        return length;
    }

    /// <summary>
    /// Every key except "gear" is read with the indexer, so a missing key throws
    /// KeyNotFoundException. Stats arrive as plain numbers here, without the scaling the binary
    /// reader applies.
    /// </summary>
    public virtual void loadFromDictionary(Dictionary<string, object> data)
    {
        id = RuntimeServices.UnboxInt32(data["id"]);

        objectName = (string)data["objectName"];
        title = (string)data["title"];
        description = (string)data["description"];

        int itemTypeF = RuntimeServices.UnboxInt32(data["type"]);
        itemType = (ItemType)itemTypeF;

        price = RuntimeServices.UnboxSingle(data["coins"]);

        honors = RuntimeServices.UnboxSingle(data["honors"]);

        expiration = RuntimeServices.UnboxSingle(data["expiration"]);

        thumbnailPath = (string)data["thumbnailPath"];

        rentable = RuntimeServices.UnboxBoolean(data["rentable"]);
        sellable = RuntimeServices.UnboxBoolean(data["sellable"]);
        buyWithHonors = RuntimeServices.UnboxBoolean(data["buyWithHonors"]);
        buyWithCoins = RuntimeServices.UnboxBoolean(data["buyWithCoins"]);

        version = RuntimeServices.UnboxInt32(data["version"]);

        // A package record ends after its bundle flags; it has no path, stats or gear, and the
        // checksum covers only the fields set so far.
        if (itemType == ItemType.Package)
        {
            bundle = RuntimeServices.UnboxBoolean(data["bundle"]);
            contentType = (ItemType)RuntimeServices.UnboxInt32(data["contentType"]);

            receivedInfo = true;
            antiHackHash = getAntiHackHash();
            return;
        }

        path = (string)data["path"];

        rarity = RuntimeServices.UnboxInt32(data["rarity"]);

        consumable = RuntimeServices.UnboxBoolean(data["consumable"]);

        if (data.ContainsKey("gear"))
        {
            Dictionary<string, object> gearDict;
            gearDict = (Dictionary<string, object>)data["gear"];
            if (gearDict != null)
            {
                gear = new DynamicGear(gearDict);
            }
        }

        int i;
        List<object> array = null;
        // The as cast leaves the current array unchanged when the value is null or not a list.
        array = (data["variations"] as List<object>);
        if (array != null)
        {
            variations = new string[array.Count];
            for (i = 0; i < array.Count; i++)
            {
                variations[i] = (string)array[i];
            }
        }

        array = (data["attachments"] as List<object>);
        if (array != null)
        {
            attachments = new int[array.Count];
            for (i = 0; i < array.Count; i++)
            {
                attachments[i] = RuntimeServices.UnboxInt32(array[i]);
            }
        }

        array = (data["levels"] as List<object>);
        if (array != null)
        {
            levels = new int[array.Count];
            for (i = 0; i < array.Count; i++)
            {
                levels[i] = RuntimeServices.UnboxInt32(array[i]);
            }
        }

        itemset = (string)data["itemset"];
        startLevel = RuntimeServices.UnboxInt32(data["startLevel"]);
        endLevel = RuntimeServices.UnboxInt32(data["endLevel"]);

        if (itemType == ItemType.PrimaryWeapon || itemType == ItemType.SecondaryItem)
        {
            weaponType = RuntimeServices.UnboxInt32(data["weaponType"]);
            fireMode = RuntimeServices.UnboxInt32(data["fireMode"]);
            stats_accuracy = RuntimeServices.UnboxSingle(data["stats_accuracy"]);
            stats_zoom = RuntimeServices.UnboxSingle(data["stats_zoom"]);
            stats_recoil = RuntimeServices.UnboxSingle(data["stats_recoil"]);
            stats_range = RuntimeServices.UnboxSingle(data["stats_range"]);
            stats_effectiveRange = RuntimeServices.UnboxSingle(data["stats_effectiveRange"]);
            stats_damage = RuntimeServices.UnboxInt32(data["stats_damage"]);
            stats_minDamage = RuntimeServices.UnboxInt32(data["stats_minDamage"]);
            stats_mobility = RuntimeServices.UnboxSingle(data["stats_mobility"]);
            stats_fireRate = RuntimeServices.UnboxSingle(data["stats_fireRate"]);
            stats_reload = RuntimeServices.UnboxSingle(data["stats_reload"]);
            stats_capacity = RuntimeServices.UnboxInt32(data["stats_capacity"]);
            stats_clips = RuntimeServices.UnboxInt32(data["stats_clips"]);
        }
        else if (itemType == ItemType.Spawnable)
        {
            stats_reload = RuntimeServices.UnboxSingle(data["stats_reload"]);
            stats_range = RuntimeServices.UnboxSingle(data["stats_range"]);
            stats_damage = RuntimeServices.UnboxInt32(data["stats_damage"]);
        }

        add_armor = RuntimeServices.UnboxInt32(data["add_armor"]);
        add_power = RuntimeServices.UnboxInt32(data["add_power"]);
        add_speed = RuntimeServices.UnboxInt32(data["add_speed"]);

        add_vehicleArmor = RuntimeServices.UnboxInt32(data["add_vehicleArmor"]);
        add_vehiclePower = RuntimeServices.UnboxInt32(data["add_vehiclePower"]);
        add_vehicleSpeed = RuntimeServices.UnboxInt32(data["add_vehicleSpeed"]);

        add_aircraftArmor = RuntimeServices.UnboxInt32(data["add_aircraftArmor"]);
        add_aircraftPower = RuntimeServices.UnboxInt32(data["add_aircraftPower"]);
        add_aircraftSpeed = RuntimeServices.UnboxInt32(data["add_aircraftSpeed"]);

        if (add_armor == 0)
        {
            if (itemType == ItemType.BackPack || itemType == ItemType.Vest)
            {
                add_armor = 50;
            }
        }

        // Spawnable data is looked up by objectName only for operable, spawnable and melee types.
        if (isOperable() || itemType == ItemType.Spawnable || itemType == ItemType.Melee)
        {
            spawnableData = SpawnableDataManager.GetItem(objectName);
        }

        receivedInfo = true;
        // Computed last so the checksum covers the stats just loaded.
        antiHackHash = getAntiHackHash();
    }

    /// <summary>
    /// Copies the catalog fields; id, referenceID, category, variations and spawnableData are not
    /// copied. gear, attachments and levels are array or object references, so the copy shares them
    /// with the source.
    /// </summary>
    public virtual void copy(InventoryItem item)
    {
        objectName = item.objectName;
        title = item.title;
        description = item.description;
        image = item.image;
        consumable = item.consumable;
        rarity = item.rarity;
        itemType = item.itemType;
        price = item.price;
        honors = item.honors;
        expiration = item.expiration;
        thumbnailPath = item.thumbnailPath;
        path = item.path;
        rentable = item.rentable;
        sellable = item.sellable;
        buyWithHonors = item.buyWithHonors;
        buyWithCoins = item.buyWithCoins;
        count = item.count;
        bundle = item.bundle;

        if (item.version > version)
        {
            version = item.version;
        }

        gear = item.gear;
        attachments = item.attachments;
        levels = item.levels;
        itemset = item.itemset;
        startLevel = item.startLevel;
        endLevel = item.endLevel;
        weaponType = item.weaponType;
        fireMode = item.fireMode;
        stats_accuracy = item.stats_accuracy;
        stats_zoom = item.stats_zoom;
        stats_recoil = item.stats_recoil;
        stats_range = item.stats_range;
        stats_effectiveRange = item.stats_effectiveRange;
        stats_damage = item.stats_damage;
        stats_minDamage = item.stats_minDamage;
        stats_mobility = item.stats_mobility;
        stats_fireRate = item.stats_fireRate;
        stats_reload = item.stats_reload;
        stats_capacity = item.stats_capacity;
        stats_clips = item.stats_clips;
        add_armor = item.add_armor;
        add_power = item.add_power;
        add_speed = item.add_speed;
        add_vehicleArmor = item.add_vehicleArmor;
        add_vehiclePower = item.add_vehiclePower;
        add_vehicleSpeed = item.add_vehicleSpeed;
        add_aircraftArmor = item.add_aircraftArmor;
        add_aircraftPower = item.add_aircraftPower;
        add_aircraftSpeed = item.add_aircraftSpeed;
        // Taken from the source item, whose stats were just copied, so it equals this item's own
        // checksum.
        antiHackHash = item.getAntiHackHash();
    }

    public virtual bool validateAntiHack()
    {
        // A primary weapon with mobility above 1 fails regardless of the checksum.
        if (itemType == ItemType.PrimaryWeapon && stats_mobility > 1f)
        {
            return false;
        }

        // An unset checksum is filled in from the current stats, so an item never checksummed
        // passes here.
        if (antiHackHash == string.Empty || antiHackHash == "63730792")
        {
            antiHackHash = getAntiHackHash();
        }

        if (antiHackHash != getAntiHackHash())
        {
            LogMgr.Log(antiHackHash + " : " + getAntiHackHash());
        }

        return antiHackHash == getAntiHackHash();
    }

    public virtual string getAntiHackHash()
    {
        // The int and float fields are summed into one float, and that sum's string form is
        // appended to the fixed prefix before RCUtils.checksum; a stat change that alters the sum
        // alters the result.
        return RCUtils.checksum("63730792" + (weaponType + fireMode + stats_accuracy + stats_zoom + stats_recoil + stats_range + stats_damage + stats_mobility + stats_fireRate + stats_reload + stats_capacity + stats_clips));
    }

    /// <summary>
    /// Scales base damage by 1.3 to the 11th power, about 17.92, the same factor getTierDamage uses
    /// at tier 12. Example: 40 gives 716.
    /// </summary>
    public static int getMaxDamage(int baseDamage)
    {
        return (int)Mathf.Floor(baseDamage * Mathf.Pow(1.3f, 11));
    }

    /// <summary>
    /// The handler the (int, int) constructor installs; the other constructors use lambdas with the
    /// same checks and updates.
    /// </summary>
    internal void onImageDownloaded(int itemID, Texture2D downloadedTexture)
    {
        if (downloadedTexture && downloadedTexture.width > 10 && downloadedTexture.height > 10)
        {
            image = downloadedTexture;

            if (id != -1 && itemType != ItemType.Package)
            {
                InventoryController.theInstance.masterItemList[id].image = image;
                InventoryController.itemList[id] = InventoryController.theInstance.masterItemList[id].getInventoryItem(id);
                InventoryController.theInstance.viewController.OnPreviewLoaded(id, image);
            }
            else if (itemType == ItemType.Package)
            {
                InventoryController.theInstance.viewController.OnPreviewLoaded(objectName, category, image);
            }
        }
    }
}
