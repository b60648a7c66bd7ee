/*
 * Plays a bullet-feed clip on its own animation layer and shows or hides an ammo belt object.
 * Awake registers the clip under the name "BulletFeed" and caches its state. playFireAnimation
 * does nothing until Awake has succeeded, and Awake only succeeds when ammoBelt is assigned. The
 * visible flag remembers the belt's last shown state, so OnEnable can restore it after the object
 * is re-enabled.
 */
using UnityEngine;

[System.Serializable]
public class BulletAnimation_BulletFeed : MonoBehaviour
{
	public Animation feedAnimation;    
	public AnimationClip feedAnimationClip;    
	
	public GameObject ammoBelt;    
	private Renderer ammoBeltRenderer                  = null;
	
	private AnimationState bulletFeedState                 = null;
	public float speed                                      = 1.0f;

	private bool visible                                   = true;
	
	public virtual void Awake()
	{
		if(ammoBelt == null)
			Debug.LogError("The variable ammoBelt of BulletAnimation_BulletFeed has not been assigned (" + transform.root.name + ").");
		else 
		{	
			ammoBeltRenderer = (Renderer)ammoBelt.GetComponent(typeof(Renderer));
                        
                        // dont run at awake
                        feedAnimation.playAutomatically = false;
                        
			// The clip is registered under a fixed name, and that name is how the state is looked
			// up on the next lines.
			feedAnimation.AddClip(feedAnimationClip, "BulletFeed");
			bulletFeedState = feedAnimation["BulletFeed"];
			bulletFeedState.normalizedSpeed = speed;
			// Layer 2 gives the feed clip weight priority over clips on lower layers of the same
			// Animation component.
			feedAnimation["BulletFeed"].layer = 2;
		}
	}
	
	public virtual void playFireAnimation()
	{
		if(bulletFeedState == null)
			return;
		
		// A fade time of 0 with PlayNow starts the feed at once, even while an earlier feed is
		// still playing.
		feedAnimation.CrossFadeQueued(bulletFeedState.name, 0, QueueMode.PlayNow);
		bulletFeedState.enabled = true;
	}
	
    public virtual void loadRound()
    {
    	if(ammoBelt == null)
    		return;
    	
		visible = true;
		
		ammoBelt.SetActive(visible);
		
		// make renderer visible
    	if(ammoBeltRenderer != null)
			ammoBeltRenderer.enabled = visible;
    }
	
	public virtual void playAmmoOutAnimation()
	{
		if(ammoBelt == null)
    		return;
    		
    	// The flag is stored so OnEnable hides the belt again if the object is disabled and
    	// re-enabled before the next loadRound.
    	visible = false;
		
		ammoBelt.SetActive(visible);
	}
	
	public virtual void OnEnable()
	{
		if(ammoBelt == null)
    		return;
    		
    	ammoBelt.SetActive(visible);
	}
	
}
