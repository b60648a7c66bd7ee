/*
 * Holds an inspector-set array of OperableController prefabs.
 */
using UnityEngine; 

[System.Serializable] 
public class DynamicObjects : MonoBehaviour  
{
    public OperableController[] prefabs;

    public virtual void Main()
    {
    }
}
