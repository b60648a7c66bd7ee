/*
 * Gives each blood projector its own randomly textured material, then after a delay slides it back
 * along local z for three seconds and destroys it.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class BloodDecalFader : MonoBehaviour
{
	public UnityEngine.Material mat;
	public UnityEngine.Texture[] textures;
	public float destructTime = 6;
	private Projector proj;
	private float startTimer;
	private Vector3 lastPosition;

	public virtual void Awake()
	{
		proj = (Projector)gameObject.GetComponent(typeof(Projector));
		// Copying the material keeps the random texture off other projectors sharing it.
		mat = new Material(proj.material);
		proj.material = mat;
		mat.SetTexture("_ShadowTex", textures[UnityEngine.Random.Range(0, textures.Length)]);
	}

	public virtual IEnumerator Start()
	{
		yield return new WaitForSeconds(destructTime);
		startTimer = Time.time;
		float a_ = Time.time + 3;
		lastPosition = transform.position;
		while (Time.time < a_)
		{
			updateTransparency();
			yield return null;
		}
		UnityEngine.Object.Destroy(gameObject);
		DecalControllerScript.removeBloodDecals();
	}

	public virtual void updateTransparency()
	{
		float a_ = (Time.time - startTimer) / 3;
		transform.position = lastPosition;
		// Resetting position first stops the offset accumulating: 1.5 s in, a_ is 0.5, so 0.1
		// back.
		transform.Translate(0, 0, -0.2f * a_);
	}
}
