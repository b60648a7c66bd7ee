/*
 * Pulses a renderer's emission by darkening a set color along a repeating triangle wave, after
 * blackening the base and specular colors.
 */
using System;
using UnityEngine;

[Serializable]
public class MaterialPulseScript : MonoBehaviour
{
	public MaterialPulseScript(){
		pulseTime = 1.5f;
	}

	public float pulseTime;
	private Material targetMaterial;
	private Color pulseColor;

	public virtual void Awake(){
		this.targetMaterial = ( ( Renderer ) this .GetComponent( typeof( Renderer ) ) ).material;
		this.targetMaterial.color = Color.black;
		this.targetMaterial.SetColor( "_SpecColor", Color.black );
	}

	public virtual void Update(){
		Color c = this.pulseColor;
		float time = 0;
		time = Time.time / this.pulseTime;
		// With pulseTime 1.5 at time 0.375, the phase is 0.25, giving 0.15 + 0.4 = 0.55 subtracted
		// per channel.
		time -= Mathf.Floor( time );
		if ( !( time >= 0.5f ) )
		{
			time *= 2 * 0.3f;
		}
		else
		{
			time = ( 1 - ( time - 0.5f ) * 2 ) * 0.3f;
		}
		time = 0.4f + time;
		c = new Color( c.r - time, c.g - time, c.b - time );
		this.targetMaterial.SetColor( "_Emission", c );
	}

	public virtual void setColor( Color c ){
		this.pulseColor = c;
	}
}
