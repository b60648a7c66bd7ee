/*
 * Keeps per-item spawn cooldowns in a static map from item ID to an end time in network seconds,
 * shared by all instances and emptied by ResetCooldowns, and sends vehicle spawn requests to the
 * server. SetOperableCooldown stores now plus the given duration; GetOperableCooldown returns -1
 * for items never set.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

[Serializable]
public class VehicleSpawnViewController : MonoBehaviour
{
	static Dictionary<int, float> operableCooldowns = new Dictionary<int, float>();

	public virtual void SpawnVehicle(int id, Vector3 pos, Quaternion rot, Boo.Lang.ICallable callback)
	{
		LogMgr.Log(LogCategory.GUI, "spawning vehicle id: " + id);
		ItemScript item = InventoryController.theInstance.masterItemList[id];
		string opScriptName = item.spawnable.getOperableScriptName();

		// The callback runs right after the RPC is sent, without waiting for the server.
		NetworkFunctions.network.RPC(GameNetworkCommand.SpawnVehiclePayOnline, RPCMode.Server, id, opScriptName, pos, rot);
		if (callback != null)
			callback.Call(new object[] { string.Empty });
	}
	

	public static void SetOperableCooldown(int operableID, float timeRemaining)
	{
		operableCooldowns[operableID] = NetworkFunctions.network.GetNetworkTime() + timeRemaining;
	}

	public virtual bool IsOnCooldown(int operableID)
	{
		float cooldownEndTime = -1;
		return operableCooldowns.TryGetValue(operableID, out cooldownEndTime) && NetworkFunctions.network.GetNetworkTime() < cooldownEndTime;
	}

	public virtual float GetOperableCooldown(int operableID)
	{
		float cooldownEndTime = -1;
		operableCooldowns.TryGetValue(operableID, out cooldownEndTime);
		return cooldownEndTime;
	}

	public static void ResetCooldowns()
	{
		operableCooldowns.Clear();
	}
}
