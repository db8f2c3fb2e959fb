using UnityEngine;

// One ad: where it leads ("#<PackageNames>" or "#<screen>" inside the game, else a web page) and what it shows.
public class AdData
{
	public string url;
	public Texture2D image;
	public string title;
	public string description;
	public bool IsEnabled = true;
}
