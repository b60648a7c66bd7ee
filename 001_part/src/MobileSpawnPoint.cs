/*
 * A consumable mobile spawn point that can only be used in modes with respawns. On clients, it
 * colors its beacon by team and records the local owner's spawn in static fields. Because those
 * fields are static, each client tracks one current spawn, and a newer one destroys the older one.
 */
using System;
using UnityEngine;

[Serializable]
public class MobileSpawnPoint : ConsumableBehavior
{
	public MobileSpawnPoint(){
		spawnLimit = 5;
	}

	public int spawnLimit;
	[NonSerialized]
	public static DeployableObject currentSpawn;
	[NonSerialized]
	public static int currentSpawnCount;
	[NonSerialized]
	public static int currentSpawnLimit;
	public DeployableObject deployable;
	public Light beacon;
	private Player owner;

	public override string allowConsume( Player src, Player target ){
		if ( GameControllerScript.gameModeController.gameMode.respawns == 0 )
		{
			return Language.getText( "HUD", "Can't deploy that here!" );
		}
		// An empty string means consuming is allowed; any other text is the refusal shown to the
		// player.
		return string.Empty;
	}

	public override void OnNetworkAwake( bool deployed ){
		if ( NetworkFunctions.network.isServer )
		{
			return;
		}
		if ( deployable.ownerID == -1 )
		{
			gameObject.SetActive( false );
		}
		else{
			this.owner = ClientScript.players[deployable.ownerID];
			if ( this.owner.teamID == 0 || (this.owner.teamID == -1 && (this.owner.typeID == 0) ))
			{
				this.beacon.color = Color.blue;
			}
			else
			{
				this.beacon.color = Color.red;
			}
			// Registering a new spawn resets the use count and takes this instance's limit.
			if ( ( deployable.ownerID == ClientScript.playerID ) )
			{
				if ( ( currentSpawn ) )
				{
                    currentSpawn.destroyObject();
				}
				MobileSpawnPoint.currentSpawn = this.deployable;
				MobileSpawnPoint.currentSpawnCount = 0;
				MobileSpawnPoint.currentSpawnLimit = spawnLimit;
			}
		}
	}

	public override void OnDeploy(){
		if ( NetworkFunctions.network.isServer )
		{
			return;
		}
		transform.parent = null;
		transform.position = deployable.targetPosition;
		transform.rotation = deployable.targetRotation;
	}

	public virtual void OnOwnerLeft(){
		// Only the non-client side destroys the object over the network.
		if ( NetworkFunctions.network.isClient )
		{
			return;
		}
		NetworkFunctions.theInstance.destroyObject( deployable.id, -1, false );
	}

	public virtual void OnDeath(){
		if ( deployable.ownerID == ClientScript.playerID )
		{
			// Clears the static reference only if it still points to this spawn.
			if ( deployable == currentSpawn )
			{
				currentSpawn = null;
			}
			GameControllerScript.printMessage( Language.getText( "HUD", "Mobile Spawn destroyed" ), Color.red );
		}
	}
}
