using UnityEngine;

/// <summary>
/// Guarantees Awake's GetComponent finds an AudioSource.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class PlayRandomSound : MonoBehaviour {

	// The main audio source
	public AudioSource theAudio;

	// An array of sounds that you can throw at it
	public AudioClip[] soundClips;

	// Whether or not to play this audio on awake of this script
	public bool playOnAwake = true;

	void Awake () {

		//Get the source
		theAudio = GetComponent<AudioSource>();

		//If playOnAwake is true, then run the PlaySound method
		if(playOnAwake) PlaySound();

	}
	
	//Plays the sound through script
	public void PlaySound () {
		// Guards against an empty list; Random.Range's int max is exclusive, so three clips pick
		// index 0 to 2.
		if (soundClips.Length > 0) //If there ARE sounds to play...
		{
			//Grab one of the sounds randomly
			AudioClip chosenSound = soundClips[Random.Range(0, soundClips.Length)];

			//Play the sound
			theAudio.PlayOneShot(chosenSound);
		}
	}

}
