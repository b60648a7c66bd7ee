/*
 * Each instance registers in a static list and shows or hides its GameObject by the current
 * quality level, with one flag for each of levels 0 to 3. UpdateAll applies this again to every
 * registered instance.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class QualityLevelCuller : MonoBehaviour
{
	
	public bool low;
	
	public bool medium;
	
	public bool high;
	
	public bool ultra;
	
	public Behaviour mainBehavior;
	
	[System.NonSerialized]
	private static List<QualityLevelCuller> items = new List<QualityLevelCuller>();
	
	public void Awake ()
	{
		QualityLevelCuller cachePtr = this;
		items.Add(this);
		
		// mainBehavior is enabled before culling, even if Cull then hides the object.
		if (mainBehavior != null)	mainBehavior.enabled = true;
		
		cachePtr.Cull();
	}
	
	public void OnDestroy ()
	{
		// Removing the instance keeps UpdateAll from reaching destroyed objects.
		items.Remove(this);
	}

	public static void UpdateAll ()
	{
		foreach (QualityLevelCuller Culler in items)
		{
			if (Culler != null)	Culler.Cull();
		}
	}

	private void Cull ()
	{
		int level = QualitySettings.GetQualityLevel();
		
		// Example: at level 2 with high false, the object is hidden. Any level above 3 always
		// hides it.
		if (level == 0)			if (low == true)	gameObject.SetActive(true);
			else				gameObject.SetActive(false);
		else if (level == 1)	if (medium == true) gameObject.SetActive(true);
			else				gameObject.SetActive(false);
		else if (level == 2)	if (high == true) 	gameObject.SetActive(true);
			else				gameObject.SetActive(false);
		else if (level == 3)	if (ultra == true)	gameObject.SetActive(true);
			else				gameObject.SetActive(false);
		else 					gameObject.SetActive(false);
	}
}
