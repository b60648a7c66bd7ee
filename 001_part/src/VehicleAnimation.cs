/*
 * Drives a set of Animation components and can also pose meshes between two transforms. bounce
 * switches between forward and reversed playback on each call. once plays forward, reverse plays
 * backward from the end, and stopAll resets speed to forward and stops every animation. zeroToOne
 * places every mesh at a clamped fraction between the start and end rotation, position or both.
 */
using System;
using UnityEngine;

[Serializable]
public class VehicleAnimation : MonoBehaviour
{
    public Animation[] animationList;
    
    private bool toggle;
    
    public Transform[] animatedMeshs;
    
    public bool rotate;
    public bool translate;
    
    public Vector3 startRot;
    public Vector3 endRot;
    
    public Vector3 startPos;
    public Vector3 endPos;

    /// <summary>
    /// toggle starts true, so the first bounce plays forward.
    /// </summary>
    public VehicleAnimation() => toggle = true;
    public virtual void bounce()
    {
        int i = 0;
        while (i < animationList.Length) {
            if (toggle)
            {
                // Each Animation is driven only through the state of its default clip.
                animationList[i][animationList[i].clip.name].speed = 1f;
            } else
                {
                    animationList[i][animationList[i].clip.name].speed = -1f;
                    // With a negative speed, time is set to the clip length so that playback runs
                    // from the last frame back to the start.
                    animationList[i][animationList[i].clip.name].time = animationList[i][animationList[i].clip.name].length;
                }
            animationList[i].Play();
            i++;
        }
        toggle = !toggle;
    }
    
    public virtual void once()
    {
        int i = 0;
        while (i < animationList.Length) {
            animationList[i][animationList[i].clip.name].speed = 1f;
            animationList[i].Play();
            i++;
        }
    }
    
    public virtual void reverse()
    {
        int i = 0;
        while (i < animationList.Length) {
            animationList[i][animationList[i].clip.name].speed = -1f;
            animationList[i][animationList[i].clip.name].time = animationList[i][animationList[i].clip.name].length;
            animationList[i].Play();
            i++;
        }
    }
    
    public virtual void stopAll()
    {
        int i = 0;
        while (i < animationList.Length) {
            animationList[i][animationList[i].clip.name].speed = 1f;
            animationList[i].Stop();
            i++;
        }
    }
    
    public virtual void zeroToOne(float inValue)
    {
    	var s = Quaternion.Euler(startRot);
    	var e = Quaternion.Euler(endRot);
    	
    	for (int i = 0; i < animatedMeshs.Length; i++)
    	{
    		// For example, inValue 0.25 between 0° and 90° gives about 22°; values outside 0–1
    		// clamp to the end poses.
    		if (rotate) animatedMeshs[i].localRotation = Quaternion.Lerp(s, e, Mathf.Clamp(inValue, 0.0f, 1.0f));
    		if (translate) animatedMeshs[i].localPosition = Vector3.Lerp(startPos, endPos, Mathf.Clamp(inValue, 0.0f, 1.0f));
    	}
    }
}
