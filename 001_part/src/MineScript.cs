/*
 * A deployable mine that detonates when the local player, or a vehicle the local player drives,
 * enters its trigger as an enemy of the owner. OnNetworkAwake must run first: it sets the owner,
 * and without an owner the trigger never fires. A detonation damages the deployable and splashes
 * in the owner's name. OnDeath then plays quality-dependent explosion particles and removes the
 * object half a second later.
 */
using System;
using UnityEngine;

[Serializable]
public class MineScript : MonoBehaviour
{
	public GameObject explosionPrefabHigh;
	public GameObject explosionPrefab;
	public SplashDamageScript splashDamage;
	public DeployableObject deployable;
	public Transform objectOri;
	public GameObject mine_red;
	public GameObject mine_blue;
	public TriggerDetection triggerDetection;
	public ExplosiveParticleType impactType;
	public bool overrideParticles = false;
	private bool isRunOver;
	private Player owner;

	public virtual void Awake(){
		mine_red.SetActive( false );
		mine_blue.SetActive( false );
	}

	public virtual void OnTriggerEnter( Collider other ){
		// isRunOver stops a second contact from splashing again.
		if ( ( isRunOver ) || !( owner != null ) )
		{
			return;
		}
		Transform root = other.transform;
		PlayerController pc = null;
		OperableController oc = null;
		pc = RCUtils.findPlayerControllerParent( root );
		if ( ( root.root ) )
		{
			oc = ( ( OperableController ) root.root .GetComponent( typeof( OperableController ) ) );
		}
		// Only the local player's own contact is acted on, and this branch is skipped for
		// vehicle-only mines.
		if ( triggerDetection != TriggerDetection.vehicle && ( pc ) && pc.networkPlayerScript.isMine() && isEnemy() )
		{
			this.deployable.applyDamage( 1000, 4 );
			isRunOver = true;
			this.splashDamage.splash( this.owner.id, null, 4, false );
		}
		if ( !isRunOver && triggerDetection != TriggerDetection.infantry && ( oc ) )
		{
			pc = oc.getDriver();
			if ( ( pc ) && pc.networkPlayerScript.isMine() && isEnemy() )
			{
				this.deployable.applyDamage( 1000, 4 );
				isRunOver = true;
				this.splashDamage.splash( this.owner.id, null, 4, false );
			}
		}
	}

	public virtual bool isEnemy(){
		if ( this.owner == null )
		{
			return true;
		}
		// With no teams, any other player id counts as an enemy.
		if ( ClientScript.teamCount == 0 )
		{
			return ClientScript.playerID != this.owner.id;
		}
		return ClientScript.teamID != this.owner.teamID;
	}

	public virtual void OnNetworkAwake( bool deployed ){
		if ( deployable.ownerID == -1 )
		{
			gameObject.SetActive( false );
		}
		else{
			if ( deployed == false )
			{
				objectOri.localPosition = Vector3.zero;
				objectOri.localRotation = Quaternion.identity;
			}
			this.owner = ClientScript.players[deployable.ownerID];
			// Team 0, or no team with type 0, shows the blue model; everything else shows red.
			if ( owner.teamID == 0 || (owner.teamID == -1 && (owner.typeID == 0 ) ))
			{
				mine_blue.SetActive( true );
			}
			else
			{
				mine_red.SetActive( true );
			}
		}
	}

	public virtual void OnDeploy(){
		transform.parent = null;
		transform.position = deployable.targetPosition;
		transform.rotation = deployable.targetRotation;
		this.objectOri.localPosition = Vector3.zero;
		this.objectOri.localRotation = Quaternion.identity;
	}

	public virtual void OnOwnerLeft(){
		gameObject.SetActive( false );
	}

	public virtual void OnDeath(){
		// Skips the splash if a contact already caused one, so a mine never splashes twice.
		if ( isRunOver == false )
		{
			isRunOver = true;
			this.splashDamage.splash( owner.id, null, 4, false );
		}
		mine_red.SetActive( false );
		mine_blue.SetActive( false );
		if ( QualitySettings.GetQualityLevel() != 0 )
		{
			if ( this.impactType == ExplosiveParticleType.None || this.overrideParticles )
			{
				ImpactParticlePooler.CreateCustomParticle( this.explosionPrefabHigh, ( transform.position ), ( transform.rotation ) );
			}
			else
			{
				ImpactParticlePooler.CreateExplosionParticle( this.impactType, true, ( transform.position ), ( transform.rotation ) );
			}
		}
		else{
			if ( this.impactType == ExplosiveParticleType.None || this.overrideParticles )
			{
				ImpactParticlePooler.CreateCustomParticle( this.explosionPrefab, ( transform.position ), ( transform.rotation ) );
			}
			else
			{
				ImpactParticlePooler.CreateExplosionParticle( this.impactType, false, ( transform.position ), ( transform.rotation ) );
			}
		}
		UnityEngine.Object.Destroy( gameObject, 0.5f );
	}
}
