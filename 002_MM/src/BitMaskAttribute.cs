/*
 * Unity property attribute that only stores the System.Type given to its constructor.
 */
using UnityEngine;

public class BitMaskAttribute : PropertyAttribute
{
	public System.Type propType;
	public BitMaskAttribute (System.Type aType) { propType=aType; }
}
