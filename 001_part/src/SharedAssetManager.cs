using UnityEngine;

/// <summary>
/// Sounds and particle systems that many scripts share, loaded once: audioClips[0] is the vehicle
/// reload sound and audioClips[1] the infantry one; particles are indexed by each muzzle flash.
/// </summary>
public static class SharedAssetManager
{
	public static AudioClip[] audioClips = new AudioClip[0];
	public static ParticleSystem[] particles = new ParticleSystem[0];
}
