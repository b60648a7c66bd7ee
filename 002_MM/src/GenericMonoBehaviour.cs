/*
 * Empty MonoBehaviour subclass; it declares no fields or methods.
 */
using UnityEngine;

public class GenericMonoBehaviour : MonoBehaviour 
{
	
}
