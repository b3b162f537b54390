// Stand-in for the SocialConnector share plug-in: logs what would be shared.
using UnityEngine;

public static class SocialConnector
{
	public static void Share(string text, string url, string imagePath)
	{
		Debug.Log("SocialConnector: Share " + text + " " + url + " " + imagePath);
	}
}
