/*
 * Keeps the first instance across scene loads; any later instance destroys its own GameObject.
 */
using System;
using UnityEngine;

[Serializable]
public class DontDestroyScript : MonoBehaviour
{
	[NonSerialized] static bool isInit = false;

	public virtual void Awake()
	{
		if( isInit )
			Destroy( gameObject );
		else
		{
			isInit = true;
			DontDestroyOnLoad( gameObject );
		}
	}
}
