using UnityEngine;

/// <summary>
/// Sets the arena terrain's drawing quality from the quality setting (GameSettingsController,
/// 0 lowest to 3 highest) and the level's detail distance: how finely the ground is tessellated,
/// how far its detail objects and trees are drawn, and whether it casts shadows.
/// </summary>
[System.Serializable]
public class TerrainQualityScript : MonoBehaviour
{
	[System.NonSerialized]
	public static TerrainQualityScript theInstance;

	private Terrain terrain;

	public virtual void Awake()
	{
		theInstance = this;
		terrain = (Terrain)GetComponent(typeof(Terrain));
	}

	/// <summary>
	/// A script just added to the terrain (GameSettingsController) applies the quality itself.
	/// </summary>
	public virtual void Start()
	{
		setQuality();
	}

	public static void setQuality()
	{
		if (!theInstance)
		{
			return;
		}
		theInstance.applyQuality();
	}

	public virtual void applyQuality()
	{
		if (!terrain)
		{
			return;
		}
		int quality = Mathf.Clamp(GameSettingsController.qualitySetting, 0, 3);
		float detailDistance = (bool)LevelSettingsScript.theInstance ? LevelSettingsScript.theInstance.detailDistance : 50f;
		// Lower quality: coarser ground (more pixel error), nearer detail and trees, no shadows.
		terrain.heightmapPixelError = new float[] { 50f, 20f, 8f, 5f }[quality];
		terrain.detailObjectDistance = detailDistance * new float[] { 0f, 0.5f, 0.75f, 1f }[quality];
		terrain.treeDistance = terrain.detailObjectDistance * 4f;
		terrain.castShadows = quality >= 2;
	}

	/// <summary>
	/// At the end of a match the arena goes; the script lets go of its terrain.
	/// </summary>
	public virtual void cleanUp()
	{
		terrain = null;
		if (theInstance == this)
		{
			theInstance = null;
		}
		Destroy(this);
	}
}
