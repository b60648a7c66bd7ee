using UnityEngine;

/// <summary>
/// The minimap's zoom: zoomLevel (saved with the settings) picks the level's default view, its
/// widest or its closest (LevelSettingsScript), and updateZoomLevel applies it to the minimap.
/// </summary>
public static class MiniMapController
{
	public static int zoomLevel;

	public const int zoomLevels = 3;

	public static void updateZoomLevel()
	{
		if (!MiniMap.theInstance)
		{
			return;
		}
		LevelSettingsScript level = LevelSettingsScript.theInstance;
		float size = 15f;
		if ((bool)level)
		{
			zoomLevel = Mathf.Clamp(zoomLevel, 0, zoomLevels - 1);
			if (zoomLevel == 1)
			{
				size = level.maxMiniMapView;
			}
			else if (zoomLevel == 2)
			{
				size = level.minMiniMapView;
			}
			else
			{
				size = level.defaultMiniMapView;
			}
		}
		MiniMap.theInstance.viewSize = size;
	}
}
