/*
 * A toggle: Activate flips the spawner state between 0 and 1. OnStateChanged and OnNetworkAwake
 * then send powerState to poweredObject and play the "powerdown" clip forwards or backwards.
 */
using UnityEngine;

[System.Serializable]
public class PowerSwitch : MonoBehaviour
{
	public GameObject poweredObject;
	
	public bool isPowered;
	
	public int powerState;

	public SpawnableObject spawner;

	private float stateChangeTimer;

	private Animation m_animation;

	public void Awake ()
	{
		m_animation = (Animation)GetComponent(typeof(Animation));
	}

	public void Activate ()
	{
		// stateChangeTimer blocks toggling until the last clip has run its length.
		if (Time.time >= stateChangeTimer)
		{
			if (spawner.state == 0)	spawner.setState (1);
			else						spawner.setState (0);
		}
	}
	
	public void OnNetworkAwake ()
	{
		powerState = spawner.state;
		
		isPowered = powerState == 1;
		
		// Only the awake path also sends "Setaction". DontRequireReceiver means a target with no
		// such method is not an error.
		poweredObject.SendMessage ("Setaction", powerState, SendMessageOptions.DontRequireReceiver);
		
		poweredObject.SendMessage ("action", powerState, SendMessageOptions.DontRequireReceiver);

		if (powerState == 1 && m_animation)
		{
			// Poses the clip at its last frame with speed 0, so state 1 shows at once without
			// playing.
			m_animation["powerdown"].speed = 0;
			m_animation["powerdown"].normalizedTime = 1;
			m_animation.Play ("powerdown");
		}
		
	}
	
	public void OnStateChanged ()
	{
		powerState = spawner.state;

		isPowered = powerState == 1;
		
		poweredObject.SendMessage ("action", powerState, SendMessageOptions.DontRequireReceiver);

		if (powerState == 0)
		{
			if (m_animation)
			{
				// With speed -1 starting from normalizedTime 1, the clip plays backwards from its
				// end.
				m_animation["powerdown"].speed = -1.0f;
				m_animation["powerdown"].normalizedTime = 1;
				m_animation.Play ("powerdown");
			}
			
			LogMgr.Log ("Power Down");
			
		} else
		{
			if (m_animation)
			{
				m_animation["powerdown"].speed = 1.0f;
				m_animation.Play ("powerdown");
			}
	
			
			LogMgr.Log ("Power Up");
		}
		
		// A 2 s clip, for example, blocks Activate for 2 s after each change.
		stateChangeTimer = Time.time + m_animation["powerdown"].length;
	}
}
