/*
 * Acts as a trigger zone at an armory exit. A helicopter that enters is destroyed by a very large
 * damage call. When the local player's character enters, the items in the local inventory are
 * compared with the items recorded for that player in ClientScript.players. The server is then
 * asked by RPC either to apply the armory exit or to unwield both slots.
 */
using UnityEngine;

#pragma warning disable 0108
#pragma warning disable 0219
#pragma warning disable 0618

[System.Serializable]

public class ArmoryExitScipt : MonoBehaviour
{
  private OperableController operable;
  
  public virtual void Update ( ) 
  {
  }
  
  public virtual void OnTriggerEnter ( Collider other  )
  {
    // The helicopter is looked up on the root of the entering collider's hierarchy, while the
    // player controller is looked up only on its direct parent.
    HelicopterController copter = ((HelicopterController)(other.transform.root).GetComponent(typeof(HelicopterController)));
    Player p = null;
    // A collider at the hierarchy root has no parent and yields no player.
    PlayerController pl = (other.transform.parent == null) ? null : ((PlayerController)(other.transform.parent)
    .GetComponent(typeof(PlayerController)));
    if ((copter))
    {
      OperableController o = ((OperableController)(other.transform.root)
      .GetComponent(typeof(OperableController)));
      if ((o))
      {
        o.applyDamage(100000, "KillZone", ClientScript.serverID, 1);
      }
    }
    if ((pl) && ((pl.networkPlayerScript).isMine()))
    {
      p = ClientScript.players[(ClientScript.playerID)];
      if (((InventoryController.equipedItems[0]) != null) || ((InventoryController.equipedItems[1]) != null))
      {
        // True when a recorded slot holds an item that the matching local slot lacks or holds with
        // a different id; for example, recorded id 5 against local id 7 in slot 0 sends
        // SET_EXIT_ARMORY.
        if (((p.equipedItems[0]) != null && ((InventoryController.equipedItems[0]) == null || (p.equipedItems[0].id)
        != (InventoryController.equipedItems[0].id))) || (((p.equipedItems[1]) != null) && ((InventoryController.equipedItems[1]) == null || (p.equipedItems[1].id) != (InventoryController.equipedItems[1].id))))
        {
          NetworkFunctions.network.RPC(GameNetworkCommand.SET_EXIT_ARMORY, RPCMode.Server, ClientScript.serverID);
        }
        else
        {
          if (((InventoryController.equipedItems[0]) == null) && ((InventoryController.equipedItems[1]) == null))
          {
            NetworkFunctions.network.RPC(GameNetworkCommand.UNWIELD, RPCMode.Server, ClientScript.serverID, (int)(InventorySlot.WEAPON));
            NetworkFunctions.network.RPC(GameNetworkCommand.UNWIELD, RPCMode.Server, ClientScript.serverID, (int)(InventorySlot.ACCESSORY));
          }
        }
      }
      else
      {
        // Both local slots are empty here, so both server-side slots are unwielded.
        NetworkFunctions.network.RPC(GameNetworkCommand.UNWIELD, RPCMode.Server, ClientScript.serverID, (int)(InventorySlot.WEAPON));
        NetworkFunctions.network.RPC(GameNetworkCommand.UNWIELD, RPCMode.Server, ClientScript.serverID, (int)(InventorySlot.ACCESSORY));
      }
    }
  }
  
  public virtual void Main ( ) 
  {
  }
}
