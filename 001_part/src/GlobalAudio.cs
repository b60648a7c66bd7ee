/*
 * Keeps one persistent audio object that plays per-team clips through the camera controller,
 * either at once or after a delay. The first instance survives scene loads and any later copy
 * destroys itself. The static play calls do nothing while no instance exists. Team 0 reads team1
 * and team 1 reads team2. Any other team value plays nothing, and an empty clip slot is skipped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class GlobalAudio : MonoBehaviour
{
	[System.NonSerialized] 		private static GlobalAudio s_instance;

	public virtual void Awake()
	{
		if (s_instance)
		{
			Destroy(gameObject);
		}
		else
		{
			s_instance = this;
			DontDestroyOnLoad(gameObject);
		}
	
	}
	
	public AudioClip[] team1;
	public AudioClip[] team2;
	
	public static void play( int index, int team )
	{
		if (!s_instance) return;
		s_instance.m_play(index, team);
	}
	
	public static void play( int index, int team, float delay )
	{
		if (!s_instance) return;
		s_instance.StartCoroutine(s_instance.m_play(index, team, delay));
	}
	
	private void m_play( int index, int team )
	{
		if(team == 0)
		{
			if(team1[index])
				CameraControllerScript.theInstance.playAudio(team1[index]);
		}
		else if(team == 1)
		{
			if(team2[index])
				CameraControllerScript.theInstance.playAudio(team2[index]);
		}
	}
	
	private IEnumerator m_play( int index, int team, float delay )
	{
		// The delayed overload runs as a coroutine on the singleton, so the wait is lost if that
		// object is destroyed.
		yield return new WaitForSeconds(delay);
		m_play(index,team);
	}
}
