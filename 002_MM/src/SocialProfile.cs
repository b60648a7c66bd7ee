/*
 * Plain data holder for a profile's string fields plus one Unity Texture; it has no behavior.
 */
using UnityEngine;

public class SocialProfile
{
	public string   Uid;
	public string   FirstName;
	public string   LastName;
	public string   UrlProfile;
	public string   PicBig;
	public string   PicMedium;
	public string   PicSmall;

	public Texture	image;
}
