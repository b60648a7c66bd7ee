/*
 * On each Space key press, spawns objectCount copies of inObject in a row along x, 0.2 units
 * apart, starting at the origin.
 */
using Boo.Lang.Runtime;
using System;
using UnityEngine;
[Serializable]
public partial class PlayParticles : MonoBehaviour
{
    public GameObject inObject;
    public int objectCount;

    public virtual void Start()
    {
    }

    public virtual void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            for (int i = 0; i < objectCount; i++)
            {
                Instantiate(inObject, new Vector3(i * 0.2f, 0, 0), Quaternion.identity);
            }
        }
    }

    public virtual void Main()
    {
    }
}
