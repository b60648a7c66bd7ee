using UnityEngine;

/// <summary>
/// One active entry of the news file, as NewsPage parses it; image starts as the default
/// background and is replaced when the entry's own picture has loaded.
/// </summary>
public class NewsInfo
{
	public int id;
	public string title;
	public string body;
	public Texture2D image;
	public string url;
}
