/*
 * Scales the quad at start to fill cam's orthographic view, with height 2 × orthographicSize and
 * width that times the screen aspect.
 */
using Boo.Lang.Runtime;
using System;
using UnityEngine;
[Serializable]
public partial class quad_scale : MonoBehaviour
{
    public Camera cam;

    public virtual void Start()
    {
        float camDepth = cam.orthographicSize * 2;
        float targetWidth = camDepth * Screen.width / Screen.height;
        transform.localScale = new Vector3(targetWidth, camDepth, 1);
    }

    public virtual void Main()
    {
    }
}
