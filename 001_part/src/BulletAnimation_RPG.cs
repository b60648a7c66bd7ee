/*
 * Shows or hides a rocket round as the launcher fires, reloads or runs out of ammo. Each action
 * stores the flag and applies it through setVisible, and OnEnable reapplies the stored flag when
 * the object is re-enabled.
 */
using UnityEngine;


[System.Serializable]
public class BulletAnimation_RPG : MonoBehaviour
{
	public GameObject rocketRound;
	
	private bool visible;
	
	private Renderer[] renderers;
	
	public BulletAnimation_RPG()
	{
		visible = true;
	}
	
	public virtual void Awake()
	{
		// Passing true also collects renderers on inactive children, so the cache is complete even
		// if the round starts hidden.
		Component[] components = rocketRound.GetComponentsInChildren(typeof(Renderer), true);
		renderers = new Renderer[components.Length];
		for (int i = 0; i < components.Length; i++)
		{
			renderers[i] = (components[i] as Renderer);
		}
	}
	
	public virtual void playFireAnimation()
	{
		visible = false;
		setVisible(visible);
	}
	
	public virtual void loadRound()
	{
		visible = true;
		setVisible(visible);
	}
	
	public virtual void playAmmoOutAnimation()
	{
		visible = false;
		setVisible(visible);
	}
	
	public virtual void OnEnable()
	{
		setVisible(visible);
	}
	
	public virtual void setVisible(bool value)
	{
		rocketRound.SetActive(value);
		for (int i = 0; i < renderers.Length; i++)
		{
			Renderer current = renderers[i];
			current.enabled = true;
		}
	}
	
	public virtual void Main()
	{
	}
}
