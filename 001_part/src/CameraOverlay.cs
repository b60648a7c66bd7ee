using UnityEngine;

/// <summary>
/// Screen overlays on the match camera: blood that thickens as the viewed player loses health,
/// and dirt as the operable the player sits in is damaged. CameraControllerScript sets both
/// states (0 none to 1 full) every frame; the overlay eases toward them and draws over the view.
/// </summary>
[System.Serializable]
public class CameraOverlay : MonoBehaviour
{
	public Texture2D bloodTexture;

	public Texture2D dirtTexture;

	/// <summary>
	/// How fast the drawn state follows the set one, per second.
	/// </summary>
	public float fadeSpeed = 2f;

	private float bloodState;

	private float dirtState;

	private float bloodShown;

	private float dirtShown;

	public virtual void setBloodState(float state)
	{
		bloodState = Mathf.Clamp01(state);
	}

	public virtual void setDirtState(float state)
	{
		dirtState = Mathf.Clamp01(state);
	}

	public virtual void Update()
	{
		bloodShown = Mathf.MoveTowards(bloodShown, bloodState, fadeSpeed * Time.deltaTime);
		dirtShown = Mathf.MoveTowards(dirtShown, dirtState, fadeSpeed * Time.deltaTime);
	}

	public virtual void OnGUI()
	{
		if (Event.current.type != EventType.Repaint)
		{
			return;
		}
		Rect screen = new Rect(0f, 0f, Screen.width, Screen.height);
		Color previous = GUI.color;
		if ((bool)dirtTexture && dirtShown > 0.01f)
		{
			GUI.color = new Color(1f, 1f, 1f, dirtShown);
			GUI.DrawTexture(screen, dirtTexture);
		}
		if ((bool)bloodTexture && bloodShown > 0.01f)
		{
			GUI.color = new Color(1f, 1f, 1f, bloodShown);
			GUI.DrawTexture(screen, bloodTexture);
		}
		GUI.color = previous;
	}
}
