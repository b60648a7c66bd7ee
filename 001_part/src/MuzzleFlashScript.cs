/*
 * Shows a short muzzle flash when a weapon fires, using a renderer, optional shared particles and
 * an optional light child. Awake prepares these and hides them. doFlash gives a random roll and
 * starts yieldFlash, which shows the flash for about one frame plus 0.03 seconds and then hides it
 * again.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class MuzzleFlashScript : MonoBehaviour {
	public bool rotate = true;
	public ParticleSystem particles;
	[System.NonSerialized]
	public Transform theTransform;
	private Renderer theRenderer;
	private GameObject theGameObject;
	private GameObject lightObject;
	/// <summary>
	/// Index into the shared particle prefabs; -1 means none, and out-of-range values only log a
	/// warning.
	/// </summary>
	public int sharedParicles = -1;
	
	public virtual void Start () {
	}
	
	public virtual void Awake () {
		theTransform = transform;
		theRenderer = (Renderer)GetComponent(typeof(Renderer));
		theGameObject = gameObject;
		if (theRenderer) {
			theRenderer.enabled = false;
		}
		if (sharedParicles > -1 && sharedParicles < SharedAssetManager.particles.Length) {
			particles = Instantiate(SharedAssetManager.particles[sharedParicles], theTransform.position, theTransform.rotation);
			// The particle copy is parented here so it follows the muzzle.
			particles.transform.parent = theTransform;
		} else if (sharedParicles > -1) {
			UnityEngine.Debug.LogWarning(("Unknown sharedParicles: " + gameObject.name));
		}
		Transform child;
		System.Collections.IEnumerator enumerator = transform.GetEnumerator();
		// Children named "Flash" are destroyed until the first other child, which becomes the
		// light; later children are not checked. Destroy takes effect at the end of the frame, so
		// the loop can keep enumerating.
		while (enumerator.MoveNext()) {
			child = (Transform)enumerator.Current;
			if (child.name == "Flash") {
				Destroy(child.gameObject);
				UnityScript.Lang.UnityRuntimeServices.Update(enumerator, child);
			} else {
				lightObject = child.gameObject;
				UnityScript.Lang.UnityRuntimeServices.Update(enumerator, child);
				break;
			}
		}
		if (lightObject) {
			lightObject.SetActive(false);
		}
	}
	
	public virtual void doFlash () {
		doFlash(false);
	}
	
	public virtual void doFlash (WeaponScript gun) {
		if (gun) {
			doFlash(gun.highQualityMode);
		} else {
			doFlash(false);
		}
	}
	
	/// <summary>
	/// Random roll around z from 0 to 360 degrees makes repeated flashes look different.
	/// </summary>
	public virtual void doFlash (bool highQualityMode) {
		if (rotate) {
			float angle = UnityEngine.Random.value * 360;
			Vector3 euler = transform.eulerAngles;
			euler.z = angle;
			transform.eulerAngles = euler;
		}
		// No new flash starts while the renderer is still showing one or the object is inactive;
		// high quality needs a quality level above 0.
		if (theGameObject.activeSelf && !(theRenderer && theRenderer.enabled)) {
			StartCoroutine(yieldFlash((highQualityMode && !(QualitySettings.GetQualityLevel() == 0)) ? true : false));
		}
	}
	
	public virtual System.Collections.IEnumerator yieldFlash (bool highQualityMode) {
		if (particles) {
			if (highQualityMode) {
				particles.Play(true);
			}
		}
		// With particles in high quality mode the renderer stays hidden, so only one of the two
		// shows.
		if (theRenderer && !(particles && highQualityMode)) {
			theRenderer.enabled = true;
		}
		if (lightObject && QualitySettings.GetQualityLevel() != 0) {
			lightObject.SetActive(true);
		}
		// Holds the flash for the rest of this frame plus 0.03 seconds before hiding.
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(0.03f);
		if (theRenderer && theRenderer.enabled) {
			theRenderer.enabled = false;
		}
		if (lightObject && lightObject.activeSelf) {
			lightObject.SetActive(false);
		}
		// Playing particles are stopped after one full duration.
		if (particles && particles.isPlaying) {
			yield return new WaitForSeconds(particles.duration);
			particles.Stop();
		}
	}
	
	public virtual void hideMuzzleFlash () {
		// Fetches the renderer again if Awake has not set it yet.
		if (!theRenderer) {
			theRenderer = (Renderer)GetComponent(typeof(Renderer));
		}
		if (theRenderer) {
			theRenderer.enabled = false;
		}
		if (lightObject) {
			lightObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Disabling hides the renderer and light so no flash stays on.
	/// </summary>
	public virtual void OnDisable () {
		hideMuzzleFlash();
	}
}
