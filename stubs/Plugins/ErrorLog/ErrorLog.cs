// Stand-in for the ErrorLog crash reporter: keeps the report address, user and version.
using UnityEngine;

public static class ErrorLog
{
	public static string Url { get; private set; }
	public static string UserId { get; private set; }
	public static string Version { get; private set; }

	public static void SSetUrl(string url)
	{
		Url = url;
		Debug.Log("ErrorLog: url " + url);
	}

	public static void SSetUserId(string userId)
	{
		UserId = userId;
	}

	public static void SSetVersion(string version)
	{
		Version = version;
	}
}
