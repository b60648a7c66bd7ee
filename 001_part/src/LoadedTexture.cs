/*
 * Pairs a texture with its source bundle, recording Time.time on creation and on each getTexture
 * call.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class LoadedTexture
{
	public string key;

	public Texture texture;

	public AssetBundle bundle;

	public float lastAccessed;

	public bool dontUnload;

	public float nextUnloadCheck;

	public LoadedTexture(string key, Texture texture, AssetBundle bundle, bool dontUnload)
	{
		// Spaces become underscores, so "a b" is stored as "a_b".
		this.key = key.Replace(" ", "_");
		this.texture = texture;
		this.bundle = bundle;
		lastAccessed = Time.time;
		this.dontUnload = dontUnload;
	}

	public virtual Texture getTexture()
	{
		lastAccessed = Time.time;
		return texture;
	}

	public virtual void unloadAsset()
	{
		texture = null;
		if ((bool)bundle)
		{
			// Passing true also unloads objects loaded from the bundle.
			bundle.Unload(true);
			bundle = null;
		}
	}
}
