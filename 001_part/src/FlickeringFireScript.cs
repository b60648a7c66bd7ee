/*
 * Sets a light to a random intensity between the minimum and maximum at roughly flickerRate
 * intervals until flameLife runs out, then eases it toward zero at decayRate.
 */
using System;
using UnityEngine;

[Serializable]
public class FlickeringFireScript : MonoBehaviour
{
	public Light lightSource;
	public float maxIntensity;
	public float minIntensity;
	public float flickerRate;
	public float flameLife;
	public float decayRate = 1;
	
	private float flickerTime;
	private float flameStart;

	// Use this for initialization
	public virtual void Start()
	{
		// With flameLife of 0 or less, flameStart stays 0, so Update starts decaying at once.
		if( flameLife > 0 )
			flameStart = Time.time + flameLife;
	}
	
	// Update is called once per frame
	public virtual void Update ()
	{
		// After the flame time ends, each frame lerps the intensity toward zero, which gives an
		// exponential-style fade.
		if( Time.time < flameStart )
		{
			if( Time.time > flickerTime )
			{
				lightSource.intensity = UnityEngine.Random.Range( minIntensity, maxIntensity );
				// The next flicker is jittered by ±0.05 s: a flickerRate of 0.2 gives gaps of 0.15
				// to 0.25 s.
				flickerTime = Time.time + UnityEngine.Random.Range( flickerRate - 0.05f, flickerRate + 0.05f );
			}
		}
		else
			lightSource.intensity = Mathf.Lerp( lightSource.intensity, 0, Time.deltaTime * decayRate );
	}
}
