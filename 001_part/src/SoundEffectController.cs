/// <summary>
/// Plays a character's sounds from AudioSources that Awake adds to the same GameObject. There is
/// one main source for one-shot reloads, jumps and footsteps, one speech source, two firing sources
/// used in turn, and one looping source per general move and sprint clip. Gun shots choose a near
/// or far clip by distance to the camera, and the move and sprint loops cross-fade as sprinting
/// toggles. Alongside it are a trigger that deals huge damage to the player on touching level
/// geometry outside the current mobile spawn, and a static per-arena table that configures an
/// AmplifyColorEffect.
/// </summary>
[System.Serializable]
public class SoundEffectController : UnityEngine.MonoBehaviour {
	public UnityEngine.AudioSource audioSource;
	public UnityEngine.AudioClip[] speech1;
	public UnityEngine.AudioClip[] speech2;
	public UnityEngine.AudioClip firePistol;
	public UnityEngine.AudioClip fireMachineGun;
	public UnityEngine.AudioClip fireSniper;
	public UnityEngine.AudioClip fireRocket;
	public UnityEngine.AudioClip farGunSound;
	public UnityEngine.AudioClip[] handWeapon;
	public UnityEngine.AudioClip[] reloadSounds;
	public UnityEngine.AudioClip reload;
	public UnityEngine.AudioClip[] jumpSound;
	public UnityEngine.AudioClip[] generalMoveSounds;
	public UnityEngine.AudioClip[] generalSprintSounds;
	public UnityEngine.AudioClip[] footsteps_concrete;
	public UnityEngine.AudioClip[] footsteps_dirt;
	public UnityEngine.AudioClip[] footsteps_mud;
	public UnityEngine.AudioClip[] footsteps_snow;
	public UnityEngine.AudioClip[] footsteps_wood;
	public UnityEngine.AudioClip[] footsteps_metal;
	/// <summary>
	/// Index of the last footstep clip played, -1 before the first one; playFootStrike uses it to
	/// avoid repeating a clip.
	/// </summary>
	public int lastFootStepIndex;
	public UnityEngine.AudioClip[] burningSounds;
	/// <summary>
	/// Next firingSound slot for playFire; it cycles 0, 1, 0, 1.
	/// </summary>
	private int audioSourceIndex;
	private UnityEngine.AudioSource speechSource;
	private UnityEngine.AudioSource[] firingSound;
	private UnityEngine.AudioSource[] generalMoveSoundPlayers;
	private UnityEngine.AudioSource[] generalSprintSoundPlayers;
	private UnityEngine.Transform cameraTransform;
	/// <summary>
	/// Time.time before which startGeneralSounds does nothing.
	/// </summary>
	private float checkTimer;
	public SoundEffectController() {
		this.lastFootStepIndex = (-1);
	}
	public virtual void Awake() {
		// Main source: no doppler, and attenuation from 10 units out to 30.
		this.audioSource.volume = 1f;
		this.audioSource.dopplerLevel = 0;
		this.audioSource.minDistance = 10f;
		this.audioSource.maxDistance = 30f;
		this.speechSource = (UnityEngine.AudioSource)this.gameObject.AddComponent(typeof(UnityEngine.AudioSource));
		this.speechSource.spatialBlend = 1f;
		this.speechSource.dopplerLevel = 0;
		// Two firing sources let a new shot start on one while the previous shot still plays on
		// the other.
		this.firingSound = new UnityEngine.AudioSource[2];
		UnityEngine.AudioSource source = default(UnityEngine.AudioSource);
		int index = 0;
		for (; (index < UnityScript.Lang.Extensions.get_length(firingSound)); index++) {
			source = (UnityEngine.AudioSource)this.gameObject.AddComponent(typeof(UnityEngine.AudioSource));
			this.firingSound[index] = source;
			source.playOnAwake = false;
			source.minDistance = 6;
			source.maxDistance = 300;
			source.rolloffMode = UnityEngine.AudioRolloffMode.Logarithmic;
			source.dopplerLevel = 0;
			source.spatialBlend = 1f;
		}
		// One looping source per clip, so each player array matches its clip array in length and
		// order; every source starts at volume 0.5.
		this.generalMoveSoundPlayers = new UnityEngine.AudioSource[UnityScript.Lang.Extensions.get_length(generalMoveSounds)];
		index = 0;
		for (; (index < UnityScript.Lang.Extensions.get_length(generalMoveSoundPlayers)); index++) {
			this.generalMoveSoundPlayers[index] = (UnityEngine.AudioSource)this.gameObject.AddComponent(typeof(UnityEngine.AudioSource));
			this.generalMoveSoundPlayers[index].clip = this.generalMoveSounds[index];
			this.generalMoveSoundPlayers[index].dopplerLevel = 0;
			this.generalMoveSoundPlayers[index].loop = true;
			this.generalMoveSoundPlayers[index].volume = 0.5f;
			this.generalMoveSoundPlayers[index].spatialBlend = 1f;
			this.generalMoveSoundPlayers[index].maxDistance = 200;
		}
		this.generalSprintSoundPlayers = new UnityEngine.AudioSource[UnityScript.Lang.Extensions.get_length(generalSprintSounds)];
		index = 0;
		for (; (index < UnityScript.Lang.Extensions.get_length(generalSprintSoundPlayers)); index++) {
			this.generalSprintSoundPlayers[index] = (UnityEngine.AudioSource)this.gameObject.AddComponent(typeof(UnityEngine.AudioSource));
			this.generalSprintSoundPlayers[index].clip = this.generalSprintSounds[index];
			this.generalSprintSoundPlayers[index].dopplerLevel = 0;
			this.generalSprintSoundPlayers[index].loop = true;
			this.generalSprintSoundPlayers[index].volume = 0.5f;
			this.generalSprintSoundPlayers[index].spatialBlend = 1f;
			this.generalSprintSoundPlayers[index].maxDistance = 200;
		}
		// Caches the camera transform if a camera exists now; playFire tries again when it is
		// missing.
		if ((!((bool)this.cameraTransform) && ((bool)CameraControllerScript.theInstance))) {
			this.cameraTransform = CameraControllerScript.theInstance.transform;
		}
	}
	public virtual void speak(int i, int team) {
		this.speak(i, team, this.speechSource);
	}
	/// <summary>
	/// Team 1 uses speech2 and every other team uses speech1. An index outside the array or a
	/// missing source is ignored silently, while an empty slot is logged.
	/// </summary>
	public virtual void speak(int i, int team, UnityEngine.AudioSource source) {
		UnityEngine.AudioClip[] clips = default(UnityEngine.AudioClip[]);
		if ((team == 1)) {
			clips = this.speech2;
		} else {
			clips = this.speech1;
		}
		if ((((i < 0) || (i >= UnityScript.Lang.Extensions.get_length(clips))) || (!((bool)source)))) {
			return;
		}
		if ((bool)clips[i]) {
			source.clip = clips[i];
			source.Play();
		} else {
			LogMgr.LogError(("Missing speech: "+i));
		}
	}
	public virtual void playFire(WeaponScript weapon, bool isFirstPerson) {
		UnityEngine.AudioClip clip = default(UnityEngine.AudioClip);
		// Takes the next firing source round-robin, so consecutive shots alternate between the two
		// sources.
		UnityEngine.AudioSource source = this.firingSound[this.audioSourceIndex];
		this.audioSourceIndex++;
		if ((this.audioSourceIndex >= UnityScript.Lang.Extensions.get_length(firingSound))) {
			this.audioSourceIndex = 0;
		}
		if ((!((bool)this.cameraTransform) && ((bool)CameraControllerScript.theInstance.transform))) {
			this.cameraTransform = CameraControllerScript.theInstance.transform;
		}
		// A squared distance under 10000 means the source is within 100 units of the camera, so a
		// near clip is used. Farther shots use the weapon's far sound, or the shared one.
		if ((((source.transform.position-this.cameraTransform.position).sqrMagnitude < 10000))) {
			if ((weapon.gunSound != null)) {
				clip = weapon.gunSound;
				// A weapon clip that is not yet loaded is used only if it can be loaded on demand
				// now. A preloading clip that is still loading is skipped, so a stock clip plays
				// instead.
				if (((clip.loadState != UnityEngine.AudioDataLoadState.Loaded))) {
					if ((!clip.preloadAudioData)) {
						if ((!clip.LoadAudioData())) {
							clip = null;
						}
					} else {
						clip = null;
					}
				}
			}
			if ((clip == null)) {
				// Stock fallback by weapon type. Handguns pick a random clip, and unlisted types
				// use the machine-gun clip.
				if ((weapon.type == WeaponType.Sniper)) {
					clip = this.fireSniper;
				} else {
					if ((weapon.type == WeaponType.Pistol)) {
						clip = this.firePistol;
					} else {
						if ((weapon.type == WeaponType.Rocket)) {
							clip = this.fireRocket;
						} else {
							if ((weapon.type == WeaponType.MachineGun)) {
								clip = this.fireMachineGun;
							} else {
								if ((weapon.type == WeaponType.Handgun)) {
									clip = this.handWeapon[UnityEngine.Random.Range(0, handWeapon.Length)];
								} else {
									clip = this.fireMachineGun;
								}
							}
						}
					}
				}
			}
		} else {
			if (((bool)weapon.farGunSound)) {
				clip = weapon.farGunSound;
			} else {
				clip = this.farGunSound;
			}
		}
		if ((source.clip != clip)) {
			source.clip = clip;
		}
		// Seeks to the start. A source that is already playing restarts from the beginning without
		// calling Play again, so pitch is only set when playback starts.
		source.time = 0;
		if ((!source.isPlaying)) {
			source.pitch = weapon.gunPitch;
			source.Play();
		}
	}
	public virtual void playReload() {
		this.audioSource.pitch = 1f;
		this.audioSource.PlayOneShot(this.reload);
	}
	/// <summary>
	/// Out-of-range indices are ignored; these clips play at quarter volume.
	/// </summary>
	public virtual void playReload(int index) {
		if (((index < 0) || (index >= UnityScript.Lang.Extensions.get_length(reloadSounds)))) {
			return;
		}
		this.audioSource.pitch = 1f;
		this.audioSource.PlayOneShot(this.reloadSounds[index], 0.25f);
	}
	public virtual void playJumpSound() {
		this.audioSource.pitch = 1f;
		// Skipped when no jump clips are set.
		if ((UnityScript.Lang.Extensions.get_length(jumpSound) != 0)) {
			this.audioSource.PlayOneShot(this.jumpSound[UnityEngine.Random.Range(0, jumpSound.Length)], 1f);
		}
	}
	public virtual void playFootStrikeSprint(MaterialType groundMaterial) {
		// Sprint steps are louder: after the 0.4 factor in playFootStrike, 0.45 gives 0.18, while
		// a walk's 0.2 gives 0.08.
		this.playFootStrike(groundMaterial, 0.45f);
	}
	public virtual void playFootStrike(MaterialType groundMaterial) {
		this.playFootStrike(groundMaterial, 0.2f);
	}
	public virtual void playFootStrike(MaterialType groundMaterial, float volume) {
		UnityEngine.AudioClip[] clips = default(UnityEngine.AudioClip[]);
		// Unlisted materials use the concrete clips.
		if ((groundMaterial == MaterialType.Concrete)) {
			clips = this.footsteps_concrete;
		} else {
			if ((groundMaterial == MaterialType.Dirt)) {
				clips = this.footsteps_dirt;
			} else {
				if ((groundMaterial == MaterialType.Mud)) {
					clips = this.footsteps_mud;
				} else {
					if ((groundMaterial == MaterialType.Snow)) {
						clips = this.footsteps_snow;
					} else {
						if ((groundMaterial == MaterialType.Wood)) {
							clips = this.footsteps_wood;
						} else {
							if ((groundMaterial == MaterialType.Metal)) {
								clips = this.footsteps_metal;
							} else {
								clips = this.footsteps_concrete;
							}
						}
					}
				}
			}
		}
		int index = 0;
		// The index starts at 0 and is rerolled only while it equals the last one and more than
		// one clip exists. Steps therefore run 0, then a random non-zero clip, then 0 again. From
		// last -1 it plays 0; from 0 it rerolls until it gets, say, 3; from 3 it plays 0.
		for (; ((index == this.lastFootStepIndex) && (clips.Length > 1)); ) {
			index = UnityEngine.Random.Range(0, clips.Length);
		}
		this.lastFootStepIndex = index;
		this.audioSource.PlayOneShot(clips[index], (volume*0.4f));
	}
	public virtual void startGeneralSounds(bool isSprinting) {
		// Throttled to once every half second; calls between checks return without touching
		// volumes.
		if ((!((UnityEngine.Time.time >= this.checkTimer)))) {
			return;
		}
		this.checkTimer = (UnityEngine.Time.time+0.5f);
		int index = 0;
		for (; (index < UnityScript.Lang.Extensions.get_length(generalSprintSoundPlayers)); index++) {
			if (isSprinting) {
				// Each check moves volume by this frame's deltaTime*4, about 0.067 at 60 fps.
				// Fading from 0.5 to 1 therefore takes about 8 checks, roughly 4 seconds.
				this.generalSprintSoundPlayers[index].volume = UnityEngine.Mathf.MoveTowards(this.generalSprintSoundPlayers[index].volume, 1, (UnityEngine.Time.deltaTime*4));
				if ((!this.generalSprintSoundPlayers[index].isPlaying)) {
					this.generalSprintSoundPlayers[index].Play();
				}
			} else {
				if ((this.generalSprintSoundPlayers[index].isPlaying)) {
					this.generalSprintSoundPlayers[index].volume = UnityEngine.Mathf.MoveTowards(this.generalSprintSoundPlayers[index].volume, 0, (UnityEngine.Time.deltaTime*4));
					// A fading loop stops once its volume is 0.05 or less.
					if ((!(this.generalSprintSoundPlayers[index].volume > 0.05f))) {
						this.generalSprintSoundPlayers[index].Stop();
					}
				}
			}
		}
		index = 0;
		// Move loops do the opposite of sprint loops, so toggling sprint cross-fades between the
		// two pools.
		for (; (index < UnityScript.Lang.Extensions.get_length(generalMoveSoundPlayers)); index++) {
			if (isSprinting) {
				if ((this.generalMoveSoundPlayers[index].isPlaying)) {
					this.generalMoveSoundPlayers[index].volume = UnityEngine.Mathf.MoveTowards(this.generalMoveSoundPlayers[index].volume, 0, (UnityEngine.Time.deltaTime*4));
					if ((!(this.generalMoveSoundPlayers[index].volume > 0.05f))) {
						this.generalMoveSoundPlayers[index].Stop();
					}
				}
			} else {
				this.generalMoveSoundPlayers[index].volume = UnityEngine.Mathf.MoveTowards(this.generalMoveSoundPlayers[index].volume, 1, (UnityEngine.Time.deltaTime*4));
				if ((!this.generalMoveSoundPlayers[index].isPlaying)) {
					this.generalMoveSoundPlayers[index].Play();
				}
			}
		}
	}
	/// <summary>
	/// Fades both pools without the half-second throttle, one deltaTime*4 step per call, so
	/// reaching silence takes repeated calls.
	/// </summary>
	public virtual void stopGeneralSounds() {
		int index = default(int);
		index = 0;
		for (; (index < UnityScript.Lang.Extensions.get_length(generalSprintSoundPlayers)); index++) {
			if (this.generalSprintSoundPlayers[index].isPlaying) {
				this.generalSprintSoundPlayers[index].volume = UnityEngine.Mathf.MoveTowards(this.generalSprintSoundPlayers[index].volume, 0, (UnityEngine.Time.deltaTime*4));
				if ((!(this.generalSprintSoundPlayers[index].volume > 0.05f))) {
					this.generalSprintSoundPlayers[index].Stop();
				}
			}
		}
		index = 0;
		for (; (index < UnityScript.Lang.Extensions.get_length(generalMoveSoundPlayers)); index++) {
			if (this.generalMoveSoundPlayers[index].isPlaying) {
				this.generalMoveSoundPlayers[index].volume = UnityEngine.Mathf.MoveTowards(this.generalMoveSoundPlayers[index].volume, 0, (UnityEngine.Time.deltaTime*4));
				if ((!(this.generalMoveSoundPlayers[index].volume > 0.05f))) {
					this.generalMoveSoundPlayers[index].Stop();
				}
			}
		}
	}
	/// <summary>
	/// Silences and stops every playing loop at once. Volume is left at 0, so a later start fades
	/// up from silence.
	/// </summary>
	public virtual void stopGeneralSoundsImmediate() {
		int index = default(int);
		index = 0;
		for (; (index < UnityScript.Lang.Extensions.get_length(generalSprintSoundPlayers)); index++) {
			if (this.generalSprintSoundPlayers[index].isPlaying) {
				this.generalSprintSoundPlayers[index].volume = 0;
				this.generalSprintSoundPlayers[index].Stop();
			}
		}
		index = 0;
		for (; (index < UnityScript.Lang.Extensions.get_length(generalMoveSoundPlayers)); index++) {
			if (this.generalMoveSoundPlayers[index].isPlaying) {
				this.generalMoveSoundPlayers[index].volume = 0;
				this.generalMoveSoundPlayers[index].Stop();
			}
		}
	}
}
[System.Serializable]
public class WallHackingColliderScript : UnityEngine.MonoBehaviour {
	public PlayerController playerController;
	/// <summary>
	/// Only non-trigger colliders on layer 0 count. Anything under the same root as the current
	/// mobile spawn point is exempt. Any other hit logs a warning and applies 100000 damage tagged
	/// KillZone to the player, attributed to the local player id.
	/// </summary>
	public virtual void OnTriggerEnter(UnityEngine.Collider other) {
		if (((other.isTrigger || (other.gameObject.layer != 0))))
		{return;
		}
		if ((!((bool)MobileSpawnPoint.currentSpawn) || (other.transform.root != MobileSpawnPoint.currentSpawn.transform.root)))
		{if (((bool)this.playerController)) {
				UnityEngine.Debug.LogWarning(("AntiWallGlitch: "+ other.gameObject.name));
				this.playerController.applyPlayerDamage(100000, "KillZone", ClientScript.playerID, 0);
			}
		}
	}
}
[System.Serializable]
public class ArenaColorCorrection {
	public int arenaID;
	public float lutBlend;
	public UnityEngine.Texture lut;
	public UnityEngine.Texture lutBlendTexture;
	public UnityEngine.Texture colorEffectMask;
	public UnityEngine.Texture interiorLut;
	public float interiorBlendTime;
	public ArenaColorCorrection() {
		this.lutBlend = 0.5f;
		this.interiorBlendTime = 1f;
	}
}
[System.Serializable]
public class ColorCorrectionOverride : UnityEngine.MonoBehaviour {
	/// <summary>
	/// Shared static copy set by the most recent Awake. process reads it, so an instance must have
	/// woken before process is called.
	/// </summary>
	[System.NonSerialized]private static ArenaColorCorrection[] s_correctionOverride;
	public ArenaColorCorrection[] correctionOverride;
	public virtual void Awake() {
		ColorCorrectionOverride.s_correctionOverride = this.correctionOverride;
	}
	/// <summary>
	/// Applies the first entry whose arenaID matches, skipping null entries, and returns true.
	/// False means no entry matched and the effect is left untouched. An interior LUT, when set, is
	/// cast to Texture2D and pushed to every AmplifyColorVolume found in the scene, along with its
	/// blend time.
	/// </summary>
	public static bool process(int arenaID, AmplifyColorEffect colorEffect) {
		ArenaColorCorrection[] corrections = ColorCorrectionOverride.s_correctionOverride;
		for (int index = 0; index < corrections.Length; index++) {
			ArenaColorCorrection correction = corrections[index];
			if (((correction != null) && (correction.arenaID == arenaID))) {
				colorEffect.BlendAmount = correction.lutBlend;
				colorEffect.LutTexture = correction.lut;
				colorEffect.LutBlendTexture = correction.lutBlendTexture;
				colorEffect.MaskTexture = correction.colorEffectMask;
				if (((bool)correction.interiorLut)) {
					AmplifyColorVolume[] volumes = UnityEngine.Object.FindObjectsOfType(typeof(AmplifyColorVolume)) as AmplifyColorVolume[];
					for (int volumeIndex = 0; volumeIndex < volumes.Length; volumeIndex++) {
						volumes[volumeIndex].LutTexture = (UnityEngine.Texture2D)correction.interiorLut;
						volumes[volumeIndex].EnterBlendTime = correction.interiorBlendTime;
					}
				}
				return true;
			}
		}
		return false;
	}
}
