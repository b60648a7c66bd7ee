using UnityEngine;

/// <summary>
/// The minimap: a camera looking straight down on the arena, following the viewed player (and
/// turning with it when the player wants a rotating minimap). mapBounds spans the arena's
/// colliders; the HUD objects' minimap icons float just above it.
/// </summary>
[System.Serializable]
public class MiniMap : MonoBehaviour
{
	[System.NonSerialized]
	public static MiniMap theInstance;

	[System.NonSerialized]
	public static Bounds mapBounds;

	public Camera mapCamera;

	/// <summary>
	/// Half the height of the ground the minimap shows, in metres (MiniMapController sets it).
	/// </summary>
	[System.NonSerialized]
	public float viewSize = 15f;

	public virtual void Awake()
	{
		theInstance = this;
		if (!mapCamera)
		{
			mapCamera = (Camera)GetComponent(typeof(Camera));
		}
		updateBounds();
		MiniMapController.updateZoomLevel();
	}

	public virtual void OnDestroy()
	{
		if (theInstance == this)
		{
			theInstance = null;
		}
	}

	/// <summary>
	/// The bounds of everything solid in the arena.
	/// </summary>
	public static void updateBounds()
	{
		bool first = true;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		foreach (Object o in FindObjectsOfType(typeof(Collider)))
		{
			Collider c = o as Collider;
			if (c == null || c.isTrigger)
			{
				continue;
			}
			if (first)
			{
				b = c.bounds;
				first = false;
			}
			else
			{
				b.Encapsulate(c.bounds);
			}
		}
		mapBounds = b;
	}

	public virtual void LateUpdate()
	{
		if (!mapCamera)
		{
			return;
		}
		mapCamera.orthographicSize = viewSize;
		PlayerController pc = GameControllerScript.thePlayerController;
		Transform target = null;
		if ((bool)pc && (bool)pc.theCharacter)
		{
			target = (bool)pc.operable ? pc.operable.transform : pc.theCharacter.transform;
		}
		if (!target)
		{
			return;
		}
		Vector3 position = target.position;
		position.y = mapBounds.max.y + 10f;
		transform.position = position;
		float yaw = GameSettingsController.rotateMinimap ? target.eulerAngles.y : 0f;
		transform.rotation = Quaternion.Euler(90f, yaw, 0f);
	}
}
