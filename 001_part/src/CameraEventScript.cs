/*
 * Passes this camera's pre-render and post-render callbacks on to the CameraControllerScript found
 * once, in Start, on the root of its hierarchy.
 */
using System;
using UnityEngine;

[Serializable]
public class CameraEventScript : MonoBehaviour
{
    public CameraControllerScript ccs;

    public CameraEventScript()
    {
    }

    public virtual void Start()
    {
        ccs = (CameraControllerScript) gameObject.transform.root.GetComponent(typeof(CameraControllerScript));
    }

    public virtual void OnPreRender()
    {
        ccs.OnPreRender();
    }

    public virtual void OnPostRender()
    {
        ccs.OnPostRender();
    }

    public virtual void Main()
    {
    }
}
