/*
 * Keeps a background camera and a middle camera switched on and off with a parent camera, and
 * places the background camera's near plane just inside the parent's far plane.
 */
using Boo.Lang.Runtime;
using System;
using UnityEngine;
[Serializable]
public partial class BackgroundCameraScript : MonoBehaviour
{
    public Camera parentCamera;
    public Camera thisCamera;
    public Camera midCamera;

    public virtual void Update()
    {
        // The middle camera is only synced when the background camera's state differs from the
        // parent's.
        if (thisCamera.enabled != parentCamera.enabled)
        {
            thisCamera.enabled = parentCamera.enabled;
            midCamera.enabled = parentCamera.enabled;
        }
    }

    public virtual void setQuality()
    {
        // The two depth ranges overlap by 10 units; for example, a parent far plane of 500 gives a
        // near plane of 490.
        thisCamera.nearClipPlane = (parentCamera.farClipPlane - 10);
        thisCamera.useOcclusionCulling = false;
        if (thisCamera.renderingPath != RenderingPath.DeferredShading && GameSettingsController.deferredRendering)
        {
            thisCamera.renderingPath = RenderingPath.DeferredShading;
        }
        else if (thisCamera.renderingPath == RenderingPath.DeferredShading && !(GameSettingsController.deferredRendering))
        {
            thisCamera.renderingPath = RenderingPath.VertexLit;
        }
    }

    public virtual void Main()
    {
    }
}
