/*
 * Describes a loadable asset bundle. Its name, path, version and load options are serialized,
 * while the loaded AssetBundle, name prefix, progress, attempts and size are runtime-only;
 * progress starts at -1.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class DynamicAsset
{
	public string name;

	public string objectName;

	public string path;

	public int version;

	public GameObject gameObject;

	public bool autoLoad;

	public bool disableCache;

	public bool unload;

	[NonSerialized]
	public string namePrefix;

	[NonSerialized]
	public AssetBundle asset;

	[NonSerialized]
	public float progress;

	[NonSerialized]
	public int attempts;

	[NonSerialized]
	public float size;

	public DynamicAsset()
	{
		name = "Untitled";
		objectName = string.Empty;
		progress = -1f;
	}
}
