/*
 * Defines a serializable record describing one objective, and a MonoBehaviour whose static
 * UnityScript Array holds all such records so they can be torn down or reset together.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class GameObjective
{
	public int id = -1;

	public int type = -1;

	public ObjectType objectType;

	public bool activated;
	
	public bool completed;
	
	public bool failed;
	
	public bool isInteracting;

	public bool isCancelled;
	
	public float objectiveTimer;

	public int playerCompleted = -1;

	public bool isRepeatable;

	public GameObject gameObject;
	
	public Vector3 position;
	
	public Quaternion rotation;

	/// <summary>
	/// Stores the enum as its integer value. id, playerCompleted and the flags keep their defaults.
	/// </summary>
	public GameObjective (ObjectiveType theType)
	{
		type = (int)theType;
	}
}

[System.Serializable]
public class GameObjectiveClass : MonoBehaviour
{
	public ObjectType objectType;
	
	public ObjectiveType objective;

	[System.NonSerialized]
	public static Array objectives = new Array ();

	public static void destroyAll ()
	{
		// Destroys the root object of each objective, so whole hierarchies are removed, then
		// replaces the list with an empty Array.
		foreach (GameObjective objective in objectives)	if (objective.gameObject) Destroy (objective.gameObject.transform.root.gameObject);

		objectives = new Array();
	}
	
	public static void deactivateAll ()
	{
		foreach (GameObjective objective in objectives)
		{
			if (objective.gameObject)
			{
				// Each object is set active and then sent OnDeactivate. The list itself is kept.
				objective.gameObject.SetActive (true);
				
				objective.gameObject.SendMessage ("OnDeactivate");
			}
		}
	}
}
