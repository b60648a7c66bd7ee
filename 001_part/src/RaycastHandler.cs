using UnityEngine;

/// <summary>
/// Works out the surface a bullet hit, for decals and impact particles. The ids index the
/// physic-material names the engine gives instanced collider materials ("Metal (Instance)").
/// </summary>
public static class RaycastHandler
{
	private static readonly string[] materialNames = new string[]
	{
		"Dirt (Instance)",
		"Snow (Instance)",
		"Mud (Instance)",
		"Wood (Instance)",
		"Concrete (Instance)",
		"Metal (Instance)",
		"Glass (Instance)",
		"Flesh (Instance)"
	};

	/// <summary>
	/// The material id of the surface hit, or -1 when it has none. Characters count as flesh;
	/// terrain has no physic material and follows the level's weather. A hit without a collider
	/// is cast again along the ray to find one.
	/// </summary>
	public static int GetCollisionMaterial(Ray ray, ref RaycastHit hit)
	{
		if (hit.collider == null)
		{
			RaycastHit again;
			if (!Physics.Raycast(ray, out again))
			{
				return -1;
			}
			hit = again;
		}
		if (RCUtils.findPlayerControllerParent(hit.transform) != null)
		{
			return IndexOf("Flesh (Instance)");
		}
		if (hit.collider is TerrainCollider)
		{
			Weather weather = LevelSettingsScript.theInstance != null ? LevelSettingsScript.theInstance.weather : GameControllerScript.weather;
			if (weather == Weather.Snowing)
			{
				return IndexOf("Snow (Instance)");
			}
			if (weather == Weather.Raining)
			{
				return IndexOf("Mud (Instance)");
			}
			return IndexOf("Dirt (Instance)");
		}
		PhysicMaterial material = hit.collider.material;
		if (material == null)
		{
			return -1;
		}
		return IndexOf(material.name);
	}

	public static string GetMaterialName(int id)
	{
		if (id < 0 || id >= materialNames.Length)
		{
			return null;
		}
		return materialNames[id];
	}

	private static int IndexOf(string name)
	{
		for (int i = 0; i < materialNames.Length; i++)
		{
			if (materialNames[i] == name)
			{
				return i;
			}
		}
		return -1;
	}
}
