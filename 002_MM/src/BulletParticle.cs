/*
 * A pooled effect that stops its child particle systems when set up, then restarts them from time
 * 0 and plays a random sound on each spawn. When aliveTime is above 0, it despawns itself after
 * that many seconds.
 */
using UnityEngine;
using System.Collections;

public class BulletParticle : IRecyclable {
	public PlayRandomSound randomSound;
	private ParticleSystem[] particles;
 
	//auto despawn after this much alive time
	//if <= 0 then don't auto despawn
	public float aliveTime = 2;
 
	public override System.Collections.IEnumerator Init() {
		// The particle list is cached once here; OnSpawn iterates it, so Init or InitImmediate
		// must run before the first spawn.
		particles = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem p in particles) {
			p.Stop(true);
		}
		yield break;
	}
 
	public override void InitImmediate() {
		particles = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem p in particles) {
			p.Stop(true);
		}
	}
 
	public override void OnSpawn() {
		gameObject.SetActive(true);
		if (randomSound != null) {
			randomSound.PlaySound();
		}
		foreach (ParticleSystem p in particles) {
			// Resetting time makes every spawn replay from the start instead of resuming.
			p.time = 0;
			p.Play(true);
		}
		if (aliveTime > 0) {
			// Despawn is called by name, so it must exist on this component or its base class.
			Invoke("Despawn", aliveTime);
		}
	}
}
