/*
 * Marks an area where the local player can be offered spawns. When a collider on the Self layer
 * belonging to the player controller enters, this trigger becomes the static ActiveTrigger and the
 * static enter callback runs. Leaving, or the player collider's object becoming inactive, clears
 * that state and runs the exit callback. Allows filters OperableData against the operableTypes
 * bitmask, and StartCooldown with Update runs a countdown per trigger.
 */
using System;
using UnityEngine;

[System.Serializable]
public class SpawnTrigger : MonoBehaviour {
	
	[System.NonSerialized]
	public static SpawnTrigger ActiveTrigger;

	[System.NonSerialized]
	public static Boo.Lang.ICallable TriggerEnterEvent;

	[System.NonSerialized]
	public static Boo.Lang.ICallable TriggerExitEvent;
	
	public bool isPlayerNearby;
	public bool allowBasic;
	public bool allowOperable;
	
	[BitMask( typeof(OperableTypeAttribute) )]
	public OperableTypeAttribute operableTypes;
	
	/// <summary>
	/// Seconds, copied into cooldownTime by StartCooldown.
	/// </summary>
	public float cooldown = 3;	
	
	[System.NonSerialized]
	public float cooldownTime;

	[System.NonSerialized]
	public Collider playerCollider;
	
	public Transform[] spawnPoints;
	
	public virtual void Awake() {
		HUDObject hud = GetComponent<HUDObject>();
		
		if( !hud )
			hud = GetComponentInChildren<HUDObject>();
		
		if( hud )
		{
			// hack to only show some icons
			hud.letter = String.Empty;
		}
	}
	
	public virtual void Start () {
	}

	public virtual void Update () {
		// Counts down by frame time and clamps at 0, so a positive cooldownTime means the trigger
		// is still cooling down.
		if( cooldownTime > 0 ) {
			cooldownTime -= Time.deltaTime;
		
			if( cooldownTime <= 0 )
				cooldownTime = 0;
		}
		
		// If the player collider's object is deactivated while this trigger is active, the exit
		// path is run by hand so that isPlayerNearby and ActiveTrigger are reset.
		if( SpawnTrigger.ActiveTrigger == this && playerCollider.gameObject.activeSelf == false )
			OnTriggerExit( playerCollider ); 
	}
	
	public virtual void OnTriggerEnter( Collider other ) {
		if( other.gameObject.layer == LayerMask.NameToLayer("Self") )
		{
			if( GameControllerScript.thePlayerController != null && 
				GameControllerScript.thePlayerController.theCharacter != null && 
				GameControllerScript.thePlayerController.transform == other.transform.root )
			{
				playerCollider = other;
			
				LogMgr.Log( "player is nearby! " + other.gameObject.name );
				isPlayerNearby = true;
				
				SpawnTrigger.ActiveTrigger = this;

				if( TriggerEnterEvent != null )
					TriggerEnterEvent.Call( new object[0] );
			}
		}
	}
	
	public virtual void OnTriggerExit( Collider other ) {
		// Matching on the root transform means a collider anywhere in the player's hierarchy ends
		// the stay.
		if( playerCollider != null && other.transform.root == playerCollider.transform.root ) { 
			LogMgr.Log( "player has left! " + other.gameObject.name );
			isPlayerNearby = false;
			
			if( TriggerExitEvent != null )
				TriggerExitEvent.Call( new object[0] );
			
			// cleanup, since they jumped off the bike
			if( SpawnTrigger.ActiveTrigger == this )
				SpawnTrigger.ActiveTrigger = null;
			playerCollider = null;
		}
	}
	
	public virtual bool Allows( OperableData operable )
	{
		// EntityOfType works as accept-all and skips every per-class check.
		if( operableTypes == OperableTypeAttribute.EntityOfType )
			return true;
		
		string s = operable.operableClass.ToString();
		
		// Covers the case where operableTypes names a single type exactly; for example, Jet
		// against a Jet class returns true here.
		if( s == operableTypes.ToString() )
			return true;
		
		if( s == "Tank" || s == "APC" || s == "Transport" )
		{
			if( s == "Tank" && 
				( operableTypes & OperableTypeAttribute.Tank ) != 0)
				return true;
			
			if( s == "APC" && 
				( operableTypes & OperableTypeAttribute.APC ) != 0)
				return true;
				
			if( s == "Transport" &&
				( operableTypes & OperableTypeAttribute.Transport ) != 0)
				return true;
		}
		
		if( s == "AttackHelicopter" || s == "Jet" || s == "TransportHelicopter" )
		{
			if( s == "AttackHelicopter" && 
				( operableTypes & OperableTypeAttribute.AttackHelicopter ) != 0)
				return true;
				
			if( s == "TransportHelicopter" && 
				( operableTypes & OperableTypeAttribute.TransportHelicopter ) != 0)
				return true;
				
			if( s == "Jet" && 
				( operableTypes & OperableTypeAttribute.Jet ) != 0)
				return true;
		}
		
		if( s == "AntiAir" || s == "Artillery" )
		{
			if( s == "AntiAir" && 
				( operableTypes & OperableTypeAttribute.AntiAir ) != 0)
				return true;

			if( s == "Artillery" && 
				( operableTypes & OperableTypeAttribute.Artillery ) != 0)
				return true;
		}
		
		// Classes not listed above, or listed classes whose bit is clear, are rejected.
		return false;
	}
	
	public virtual void StartCooldown() {
		cooldownTime = cooldown;
	}
	
	public virtual void FinishCooldown() {
		cooldownTime = 0;
	}
}
