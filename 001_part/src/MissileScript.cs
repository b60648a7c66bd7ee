/*
 * Flies forward at zVel in local space with a circling sideways drift, then explodes and removes
 * itself after four seconds.
 */
using System;
using UnityEngine;

[Serializable]
public class MissileScript : MonoBehaviour
{
	public GameObject deathExplosion;
	public float zVel;
	private float xVel;
	private float yVel;
	private Rigidbody m_rigidbody;

	public virtual void Start(){
		this.m_rigidbody = ( ( Rigidbody ) this .GetComponent( typeof( Rigidbody ) ) );
		Invoke( "destroy", 4 );
	}

	public virtual void Update(){
		// Each sideways component swings between -5 and 5 at 3 radians per second.
		xVel = Mathf.Sin( 3 * Time.time ) * 5;
		yVel = Mathf.Cos( 3 * Time.time ) * 5;
		this.m_rigidbody.velocity = transform.TransformDirection( xVel, yVel, zVel );
	}

	public virtual void destroy(){
		GameObject explosion = null;
		explosion = UnityEngine.Object.Instantiate( this.deathExplosion, transform.position, transform.rotation );
		UnityEngine.Object.Destroy( this.gameObject );
	}
}
