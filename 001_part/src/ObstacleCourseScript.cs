using UnityEngine;

/// <summary>
/// An obstacle course of the boot camp: the parent of its TargetAreas. The entrance area opens it
/// and the exit area closes it (TargetArea.OnTriggerEnter); while it is open the areas start as
/// the player reaches them and the targets add their points here (TargetScript).
/// </summary>
[System.Serializable]
public class ObstacleCourseScript : MonoBehaviour
{
	[System.NonSerialized]
	public int curPoints;
	[System.NonSerialized]
	public bool courseOpen;

	private float openTime;

	/// <summary>
	/// A new run: the score starts at 0 and every area can start again.
	/// </summary>
	public virtual void OpenCourse()
	{
		if (courseOpen) return;
		courseOpen = true;
		curPoints = 0;
		openTime = Time.time;
		foreach (TargetArea area in GetComponentsInChildren<TargetArea>(true))
			area.hasStarted = false;
	}

	/// <summary>
	/// The run ends at the exit; the player is told the score and the time taken.
	/// </summary>
	public virtual void CloseCourse()
	{
		if (!courseOpen) return;
		courseOpen = false;
		GameControllerScript.printMessage(Language.getText("Obstacle Course", "Course complete! Score: ^0, time: ^1 s").Replace("^0", curPoints.ToString()).Replace("^1", Mathf.RoundToInt(Time.time - openTime).ToString()), Color.green);
	}
}
