/*
 * TriggerEnter moves the shared spawner from state 0 to 1. State 1 starts setAlarm, which turns on
 * the light and sound for blinkDur seconds and then sets the state back to 0. Every state change
 * starts a 1.25 s cooldown during which TriggerEnter is ignored.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[RequireComponent(typeof(AudioSource))]

public class MetalDetector : MonoBehaviour
{
	
	public Light alarmLight;

	public float blinkDur = 0.5f;

	public SpawnableObject spawner;

	public AudioClip alarmSound;

	private float alarmTime;
	
	private float blinkTime;

	private AudioSource m_audio;

	public void Awake ()
	{
		alarmTime = Time.time;
		
		m_audio = (AudioSource)GetComponent(typeof(AudioSource));
	}

	public IEnumerator setAlarm ()
	{
		alarmLight.enabled = true;
		
		m_audio.PlayOneShot (alarmSound, .7f);
		
		yield return new WaitForSeconds(blinkDur);
		
		alarmLight.enabled = false;
		spawner.setState (0);	
	}
	
	public void TriggerEnter ()
	{
		// Example: a state change at t=5 ignores triggers until t=6.25.
		if (alarmTime > Time.time)	return;

		if (spawner.state == 0)	spawner.setState (1);
	}

	public void OnNetworkAwake ()
	{
		if (spawner.state == 1)	StartCoroutine(setAlarm ());
	}

	public void OnStateChanged ()
	{
		if (spawner.state == 1)	StartCoroutine(setAlarm ());
		
		alarmTime = Time.time + 1.25f;
	}
}
