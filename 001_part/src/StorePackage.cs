/*
 * Item script that resets its type to Package and lists contained items.
 */
using UnityEngine;
using System;

[Serializable]
public class StorePackage : ItemScript
{
    public ItemScript[] items;

    public override void Reset()
    {
        itemType = ItemType.Package;
    }
}
