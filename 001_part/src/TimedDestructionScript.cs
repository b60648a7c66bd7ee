/*
 * Fades out and then destroys its game object after a delay. Start registers the object in a
 * shared static list and waits startTime seconds. It then has init record each renderer material's
 * starting alpha and scales those alphas toward zero every 0.1 s for destructionTime seconds.
 * Finally it unregisters and destroys the object; removeAllDestroyed destroys every object still
 * registered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TimedDestructionScript : MonoBehaviour
{
	[NonSerialized] public static List<GameObject> timedDestroyed = new List<GameObject>();
	
	public float startTime = 5f;
	private float destructionTime = 1f;

	private float startTimer;
	private List<Material> materials;
	private float[] alphas;
	
	public virtual IEnumerator Start()
	{
		GameObject theGameObject = this.gameObject;
		timedDestroyed.Add(theGameObject);
		yield return new WaitForSeconds(startTime);

		GameSettingsController.updateTransparentTexture(this.gameObject);
		
		init(theGameObject);
		startTimer = Time.time;
		var t = Time.time + destructionTime;
		
		while (Time.time < t)
		{
			updateTransparency();
			yield return new WaitForSeconds(0.1f);
		}

		// Removes only the first matching entry, so each registration made in Start is undone
		// exactly once.
		for (int i = 0; i < timedDestroyed.Count; i++)
		{
			if (theGameObject == timedDestroyed[i])
			{
				timedDestroyed.RemoveAt(i);
				break;
			}
		}
		UnityEngine.Object.Destroy(theGameObject);
	}

	public virtual void init(GameObject g)
	{
		materials = new List<Material>();
		var renderers = g.GetComponentsInChildren<Renderer>(true);
		Renderer rend = null;
		for (int i = renderers.Length-1; i >= 0; i--)
		{
			rend = renderers[i];
			if (rend.material)
			{
				// Renderer.material returns a per-renderer instance, so the fade changes this
				// object's materials and not the shared assets.
				materials.Add(rend.material);
			}
		}

		Material mat = null;
		// alphas is indexed in step with materials; a material without _Color keeps a 0 entry and
		// is skipped again in updateTransparency.
		alphas = new float[materials.Count];
		for (int i = 0; i < materials.Count; i++)
		{
			mat = materials[i];
			if (mat.HasProperty("_Color"))
			{
				alphas[i] = mat.color.a;
			}
		}
	}

	public virtual void updateTransparency()
	{
		// t is the fraction of the fade already elapsed: with destructionTime 1 and 0.5 s gone, t
		// = 0.5, so an original alpha of 0.8 becomes 0.4.
		var t = (Time.time - startTimer) / destructionTime;
		Material mat = null;
		int matCount = materials.Count;
		for (int i = 0; i < matCount; i++)
		{
			mat = materials[i];
			if (mat.HasProperty("_Color"))
			{
				float t1 = alphas[i] * (1f - t);
				Color colour2 = mat.color;
				float a;
				colour2.a = a = t1;
				Color colour;
				mat.color = colour = colour2;
			}
		}
	}
	
	public static void removeAllDestroyed()
	{
		GameObject t;
		
		foreach (GameObject o in timedDestroyed)
		{
			t = o;
			UnityEngine.Object.Destroy(t);
		}
	}
	
	public virtual void Main()
	{
	}
}
