/*
 * Forwards animation event calls to static first-person and gun-owner objects, running the
 * gun-throw handler as a coroutine.
 */
using UnityEngine;

[System.Serializable]
public class AnimationEventReceiver : MonoBehaviour
{
	public virtual void throwGunEvent()
	{
		StartCoroutine(FirstPersonScript.gunOwner.throwGunEvent());
	}
	
	public virtual void showGunEvent()
	{
		FirstPersonScript.gunOwner.showGunEvent();
	}
	
	public virtual void deployObjectEvent()
	{
		FirstPersonScript.theInstance.deployObjectEvent();
	}
}
