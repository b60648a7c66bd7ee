/*
 * Shows a player model as a preview seen through this object's camera. Awake keeps a single
 * instance. initCharacter spawns a pooled player, removes its movement parts and parents it under
 * characterRef on the GUI layer. loadCharacter and stopCharacter use the camera's enabled state as
 * the on/off switch, and RotateCharacter turns the pivot from input.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CharacterGUI : MonoBehaviour
{
	[System.NonSerialized]
	public static CharacterGUI theInstance;

	public Transform characterRef;
	[System.NonSerialized]
	public CharacterControllerScript theCharacter;

	private Animation theAnimation;

	private Transform rightGunRef;
	private Camera m_camera;

	public virtual void Main()
	{
	}

	public virtual void Awake()
	{
		// A second copy destroys its own GameObject, so theInstance stays the first one that woke.
		if (theInstance)
			Destroy(gameObject);
		else
		{
			theInstance = this;
			m_camera = (Camera)GetComponent(typeof(Camera));
		}
	}

	public virtual void initCharacter()
	{
		if (ClientScript.theInstance.playerPrefab == null)
			return;
		
		if (ClientScript.theTypeID == -1)
			ClientScript.theTypeID = 0;

		// When not running as a network client, the preview's type follows the loadout team.
		if (!NetworkFunctions.network.isClient)
			ClientScript.theTypeID = ClientScript.loadoutTeam;

		// Any earlier preview is destroyed first, so repeated calls leave only one model.
		if (theCharacter != null) { Destroy(theCharacter.gameObject); }
		theCharacter = DynamicObjectPooler.SpawnPlayer(characterRef.position, characterRef.rotation);
		((FadeInScript)theCharacter.GetComponent(typeof(FadeInScript))).enabled = false;
		// With motor and controller destroyed and the scripts disabled, only the GUI animation
		// moves the model.
		Destroy(theCharacter.motor);
        Destroy(theCharacter.controller);
		theCharacter.transform.parent = characterRef;
		theCharacter.transform.Rotate(0, -30, 0);
		theCharacter.enabled = false;
		theCharacter.theAnimationController.enabled = false;

		theAnimation = theCharacter.theAnimationController.myAnimation;
		theCharacter.theAnimationController.playGUIAnimation();
		rightGunRef = theCharacter.rightGun;

		// The whole hierarchy goes on the GUI layer, including children such as guns.
		RCUtils.setLayerRecursively(theCharacter.transform, LayerMask.NameToLayer("GUI"));
	}

	public virtual void loadCharacter()
	{
		// An enabled camera means the preview is already loaded, so a second call does not respawn
		// it.
		if (m_camera.enabled)
			return;

		m_camera.enabled = true;
		initCharacter();
	}

	public virtual void resumeCharacter()
	{
		if (theAnimation)
			theAnimation.CrossFade("Walk", 0.4f);

		m_camera.enabled = true;
	}

	public virtual void stopCharacter()
	{
		if (m_camera.enabled)
		{
			m_camera.enabled = false;
			if (theAnimation)
				theAnimation.Stop();
		}
	}

	public virtual void RotateCharacter()
	{
		// Each call turns the pivot by AimH times 6.5 degrees, negated; an axis value of 1 gives
		// -6.5 degrees of yaw.
		characterRef.Rotate(0, -InputMapper.GetAxis("AimH") * 6.5f, 0);
	}
}
