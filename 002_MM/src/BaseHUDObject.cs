/*
 * Base class for HUD markers such as capture points, holding their textures, minimap settings and
 * a 0 to 1 capture progress value. SetProgress records each change, and GetSmoothProgress blends
 * from the old value to the new one over a time proportional to the size of the change.
 * SyncProgress jumps to a value with no blending.
 */
using UnityEngine;

public class BaseHUDObject : MonoBehaviour
{
    public int id = -1;
    public ControllingTeam curTeam;

    public bool isActive;
    [System.NonSerialized]
    public bool wasActive;

    public bool alwaysDraw;

    public float progress = 0f;
    protected float lastProgress;
    protected float lastProgressTime;
    protected float nextProgressTime;
    public float totalProgressTime = 10f;

    public float minDistance;
    public float maxDistance;

    public string letter = "A";
    
    public Texture2D primaryTexture, secondaryTexture, minimapTex;
    public Transform primaryTransform, secondaryTransform, minimapTransform;
    public float scaleInMinimap = 1f;
    public float heightInMinimap = 0.1f;
    public float scaleOnScreen = 1f;
    public bool showOffscreen = true;

    /// <summary>
    /// A value of -1 marks that no count or sprite has been assigned yet.
    /// </summary>
    [System.NonSerialized]
    public int team1Count = -1, team2Count = -1;
    [System.NonSerialized]
    public int primarySpriteID = -1, secondarySpriteID = -1;
    [System.NonSerialized]
    public int minimapSpriteID = -1;

    [System.NonSerialized]
    public int lastDistanceState = -1, lastDistance = -1;

    public Transform theTransform;

    public bool isPlayerObject = false;
    public GameObject networkPlayerObject;

	public Renderer mapObject;
	[System.NonSerialized]
	public Material mapMaterial;

    protected float lerp;

	public virtual void SetAsPlayer(GameObject np)
	{
	}

	/// <summary>
	/// Values below 1 second are raised to 1.
	/// </summary>
	public void SetTotalProgressTime(float t)
    {
        if (t < 1)
            t = 1;

        totalProgressTime = t;
    }

    public void SetProgress(float p)
    {
        if (p != progress)
        {
            lastProgress = progress;
            progress = p;

            lastProgressTime = Time.time;
            // The blend time scales with the change. For example, going from 0.2 to 0.7 with
            // totalProgressTime 10 takes 5 seconds.
            nextProgressTime = lastProgressTime + (Mathf.Abs(progress - lastProgress) * totalProgressTime);
        }
    }

    public void SyncProgress(float p)
    {
        lastProgress = progress = p;
        lastProgressTime = nextProgressTime = Time.time;
    }

    public float GetProgress()
    {
        return progress;
    }

    /// <summary>
    /// Once the blend time has passed, returns progress itself. Before that, it interpolates by
    /// elapsed time, clamped to the range from lastProgress to progress.
    /// </summary>
    public float GetSmoothProgress()
    {
        if (Time.time > nextProgressTime)
            return progress;

        lerp = Mathf.InverseLerp(lastProgressTime, nextProgressTime, Time.time);
        lerp = Mathf.Clamp01(lerp);

        return Mathf.Lerp(lastProgress, progress, lerp);
    }
}
