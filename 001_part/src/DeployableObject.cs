/*
 * Places a deployable object in two stages. Awake disables every child collider and records each
 * one's enabled state, turns off the deploy zone, and sets light probes on the renderers. init
 * stores a target pose and marks the object as not deployed. deploy restores the recorded collider
 * states, raises OnDeploy, plays the deploy sound at the owner's character, and sets deployed to
 * true. setFPSmode switches shadows off and moves the hierarchy onto layer 16, or switches shadows
 * on and moves it back to its remembered layer.
 */
using System;
using UnityEngine;

[Serializable]
public class DeployableObject : SpawnableObject
{
	public AnimationClip deployAnimation;
	public AnimationClip deployOtherAnimation;
	public AudioClip deployAudio;
	public Collider deployZone;
	public bool alwaysDeploy = true;
	public float stickyAngle = 180.0f;
	public GameModeType[] supportedGameModes = null;
	public bool allowWhileFalling = false;
	public bool allowInfantry = true;
	public bool allowStationaries = true;
	public bool allowVehicles = true;
	public bool allowJets = true;
	public bool allowHelicopters = true;
	public bool allowTargetPlayers = false;
	public bool createInstanceOnServer = false;

	[NonSerialized] public Vector3 targetPosition;
	[NonSerialized] public Quaternion targetRotation;
	/// <summary>
	/// Starts true, init sets it to false, and deploy sets it back to true.
	/// </summary>
	[NonSerialized] public bool deployed = true;

	private Collider[] m_colliders;
	/// <summary>
	/// Runs parallel to m_colliders: index i holds that collider's enabled flag as it was in Awake.
	/// </summary>
	private bool[] m_colliderStates;
	/// <summary>
	/// The layer that setFPSmode(false) restores.
	/// </summary>
	private int defaultLayer;
	private AudioSource m_audio;

	public override void Awake()
	{
		m_audio = GetComponent( typeof(AudioSource) ) as AudioSource;
		targetPosition = transform.position;
		targetRotation = transform.rotation;

		if( deployZone )
			deployZone.enabled = false;

		Collider co = null;

		// hiding them but keeping track of the state so it will restore it when it's done deploying
		m_colliders = GetComponentsInChildren<Collider>( true );
		m_colliderStates = new bool[m_colliders.Length];
		
		for( int i = 0; i < m_colliders.Length; ++i )
		{
			co = m_colliders[i];
			m_colliderStates[i] = co.enabled;
			co.enabled = false;
		}
		
		var renderers = GetComponentsInChildren<Renderer>( true );
		
		for( int i = 0; i < renderers.Length; ++i )
		{
			if( renderers[i] )
				renderers[i].useLightProbes = true;
		}
	}
	
	public virtual void OnNetworkAwake( bool deployed )
	{
		// The parameter hides the field of the same name, so only the caller's flag decides
		// whether the colliders come back.
		if( !deployed && m_colliders != null )
		{
			Collider co = null;
			
			for( int i = 0; i < m_colliders.Length; ++i )
			{
				co = m_colliders[i];
				co.enabled = m_colliderStates[i];
			}
		}
	} 

	public virtual void init( UnityEngine.Vector3 position, UnityEngine.Quaternion rotation )
	{
		targetPosition = position;
		targetRotation = rotation;
		deployed = false;
	}

	public virtual void deploy()
	{
		Player player = ClientScript.players[ownerID];
		
		if( m_colliders != null ) // Show the hidden colliders
		{
			Collider co = null;
			
			for( int i = 0; i < m_colliders.Length; ++i )
			{
				co = m_colliders[i];
				co.enabled = m_colliderStates[i];
			}
		}
		
		// When a consumable behaviour is present, this object's OnDeploy and the consumable's
		// OnDeploy are called directly. Otherwise SendMessage calls OnDeploy on every component of
		// this GameObject that has one.
		if( consumableBehavior )
		{
			OnDeploy();
			consumableBehavior.OnDeploy();
		}
		else
		{
			SendMessage( "OnDeploy", SendMessageOptions.DontRequireReceiver );
		}
		
		// The clip plays at the owner's character position, not at this object. The object's own
		// AudioSource is only checked to be present and is never played.
		if( m_audio && deployAudio )
			AudioSource.PlayClipAtPoint( deployAudio, player.networkPlayerController.theCharacterTransform.position );
		else if( !m_audio && deployAudio )
			LogMgr.Log( "Deploy audio requires audio source & clip" );

		deployed = true;

		// Objects outside the first-person hierarchy leave FPS mode, which turns shadows on and
		// restores the default layer.
		if( transform.root != FirstPersonScript.theInstance.transform.root )
			setFPSmode( false );
	}
	
	public virtual void setFPSmode( bool FPSmode )
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>( true );
		
		for( int i = 0, c = renderers.Length; i < c; i++ )
		{
			if( renderers[i] )
				renderers[i].castShadows = !FPSmode;
		}

		// Layers 16 and 27 are not recorded, so repeated calls keep the real layer. For example,
		// an object on layer 8 stores 8 and moves to 16, and a later call with false sees 16,
		// keeps 8, and restores it.
		if( gameObject.layer != 16 && gameObject.layer != 27 )
			defaultLayer = gameObject.layer;

		if( FPSmode )
			RCUtils.setLayerRecursivelyNotRaycast( transform, 16 );
		else
			RCUtils.setLayerRecursivelyNotRaycast( transform, defaultLayer );
	}
	
	public virtual void OnDeploy()
	{
	}
}
