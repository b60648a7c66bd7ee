/*
 * Describes one pending download as a path and version, optional item and gear IDs, an untyped
 * callback object, and flags for manual management, HD and priority. Three constructors each fill
 * a different subset of these fields. Fields a constructor skips keep -1 for item and gear IDs, or
 * the type defaults of false and 0.
 */
using System;
using UnityScript.Lang;

[Serializable]
public class DownloadQueue
{
	public string path;

	public int version;

	public object callback;

	public int itemID;

	public int gearID;

	public bool manualManage;

	public bool isHD;

	public int priority;

	private bool initialized;

	public DownloadQueue(string thePath, int theVersion, int theItemID, int theGearID, object theCallback)
	{
		if (!initialized)
		{
			path = string.Empty;
			version = -1;
			itemID = -1;
			gearID = -1;
			initialized = true;
		}
		path = thePath;
		version = theVersion;
		itemID = theItemID;
		gearID = theGearID;
		callback = theCallback;
	}

	/// <summary>
	/// The only constructor that sets isHD and priority; the other two leave them false and 0.
	/// </summary>
	public DownloadQueue(string thePath, int theVersion, int theItemID, int theGearID, object theCallback, bool isHD, int priority)
	{
		if (!initialized)
		{
			path = string.Empty;
			version = -1;
			itemID = -1;
			gearID = -1;
			initialized = true;
		}
		path = thePath;
		version = theVersion;
		itemID = theItemID;
		gearID = theGearID;
		callback = theCallback;
		this.isHD = isHD;
		this.priority = priority;
	}

	/// <summary>
	/// itemID and gearID stay at -1 here.
	/// </summary>
	public DownloadQueue(string thePath, int theVersion, bool manualManage, object theCallback)
	{
		if (!initialized)
		{
			path = string.Empty;
			version = -1;
			itemID = -1;
			gearID = -1;
			initialized = true;
		}
		path = thePath;
		version = theVersion;
		this.manualManage = manualManage;
		callback = theCallback;
	}
}
