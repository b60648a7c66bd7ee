/*
 * Receives OnAssetLoaded from DynamicAssets and turns the first two game assets into client setup.
 * Asset 0 provides the player prefab and its object pool. Asset 1 provides the operable-object
 * prefab list and starts downloads of listed preload items that match one of those prefabs. The
 * first instance to wake publishes its DynamicAssets as the static gameAssets.
 */
using Boo.Lang.Runtime;
using System;
using UnityEngine;
[Serializable]
public partial class GameAssetScript : MonoBehaviour
{
    public DynamicAssets gameAssets;

    public virtual void Awake()
    {
        // Only the first instance's field is published; later instances leave it unchanged.
        if ((bool)(DynamicAssets.gameAssets))
        {
            return;
        }

        DynamicAssets.gameAssets = gameAssets;
    }

    public virtual void OnAssetLoaded(int id)
    {
        LogMgr.Log("OnAssetLoaded: " + id);
        if (id == 0)
        {
            // The prefab is taken from the asset only if none is set, but the pool is initialized
            // on every call for id 0.
            if (ClientScript.theInstance.playerPrefab == null)
            {
                ClientScript.theInstance.playerPrefab = (NetworkPlayerScript)gameAssets.dynamicAssets[0].gameObject.GetComponent(typeof(NetworkPlayerScript));
            }

            DynamicObjectPooler.InitPlayerPool((PlayerController)ClientScript.theInstance.playerPrefab.GetComponent(typeof(PlayerController))
                , false);
            if (ClientScript.theInstance.characterGUI != null)
            {
                ClientScript.theInstance.characterGUI.initCharacter();
            }
        }
        else if (id == 1)
        {
            ClientScript.theInstance.operablePrefab = (DynamicObjects)gameAssets.dynamicAssets[1].gameObject.GetComponent(typeof(DynamicObjects));
            PreloadAssets();
        }
    }

    /// <summary>
    /// For each preload id that is an operable item, looks for a prefab whose ItemScript has the
    /// same objectName. It requests a download only for the first match; items with no match are
    /// skipped.
    /// </summary>
    public virtual void PreloadAssets()
    {
        InventoryItem item = null;
        ItemScript itemScript = null;
        int ID;
        ID = default(int);
        OperableController operableController = null;
        for (int i = 0; i < UnityScript.Lang.Extensions.get_length(FeatureManager.preloadItems); i++)
        {
            ID = FeatureManager.preloadItems[i];
            item = InventoryController.itemList[ID];
            if ((item.isOperable()))
            {
                for (int j = 0; j < UnityScript.Lang.Extensions.get_length(ClientScript.theInstance.operablePrefab.prefabs); j++)
                {
                    operableController = ClientScript.theInstance.operablePrefab.prefabs[j];
                    itemScript = (ItemScript)operableController.GetComponent(typeof(ItemScript));
                    if (itemScript != null && itemScript.objectName == item.objectName)
                    {
                        item.downloadItemStarted = false;
                        InventoryController.theInstance.downloadItem(item);
                        break;
                    }
                }
            }
        }
    }

    public virtual void Main()
    {
    }
}
