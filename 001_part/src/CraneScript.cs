/*
 * Moves an object between two points over time and plays a looping move sound and a one-shot stop
 * sound. The stored pos picks the goal: 0 is the start position and 1 is targetPos; other values
 * stop movement. action changes the goal so Update glides there, and Setaction jumps straight to
 * it.
 */
using UnityEngine;

[System.Serializable]
public class CraneScript : MonoBehaviour {
	/// <summary>
	/// Taken from this component's own transform in Awake, not from movingObject, so it is the
	/// "home" point that movingObject returns to.
	/// </summary>
	private Vector3 origPos;
	private int pos;
	public float speed;
	public Transform targetPos;
	public Transform movingObject;
	public AudioSource moveSound;
	public AudioSource stopSound;
	
	public virtual void Awake () {
		origPos = transform.position;
		if (pos == 1) {
			movingObject.position = targetPos.position;
		}
	}
	
	public virtual void Update () {
		// Distance allowed this frame: speed 2 at a 0.02 s frame gives 0.04 units.
		float step = speed * Time.deltaTime;
		// The endpoint test runs before this frame's move, so the stop sound plays on the frame
		// after arrival, and only if the move sound was still playing.
		if (movingObject.position == origPos || movingObject.position == targetPos.position) {
			if (moveSound.isPlaying) {
				moveSound.Stop();
				if (!stopSound.isPlaying) {
					stopSound.loop = false;
					stopSound.Play();
				}
			}
		}
		if (pos == 0) {
			if (movingObject.position != origPos) {
				movingObject.position = Vector3.MoveTowards(movingObject.position, origPos, step);
				if (!moveSound.isPlaying) {
					moveSound.loop = true;
					moveSound.Play();
				}
			}
		} else if (pos == 1 && movingObject.position != targetPos.position) {
			movingObject.position = Vector3.MoveTowards(movingObject.position, targetPos.position, step);
			if (!moveSound.isPlaying) {
				moveSound.loop = true;
				moveSound.Play();
			}
		}
	}
	
	/// <summary>
	/// Changes only the goal; Update then moves the object there with sound.
	/// </summary>
	public virtual void action (int state) {
		pos = state;
	}
	
	/// <summary>
	/// Snaps to the goal at once. Update then sees an endpoint and plays no move sound.
	/// </summary>
	public virtual void Setaction (int state) {
		pos = state;
		if (pos == 0) {
			movingObject.position = origPos;
		}
		if (pos == 1) {
			movingObject.position = targetPos.position;
		}
	}
}
