// Stand-in for the ErrorLog crash reporter: logs the report address.
using UnityEngine;

public static class ErrorLog
{
	public static void SSetUrl(string url)
	{
		Debug.Log("ErrorLog: url " + url);
	}

	public static void SSetUserId(string userId)
	{
	}

	public static void SSetVersion(string version)
	{
	}
}
