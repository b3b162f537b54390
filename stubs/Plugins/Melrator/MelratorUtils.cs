// Stand-in for the Melrator platform SDK: MelratorUtils, the native bridge (sign-in and the ids it answers).
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

public static class MelratorUtils
{
	const int SUCCESS = 0;
	const int ERROR_NOT_SUPPORT = -2;

	static readonly object s_Lock = new object();
	static bool s_LogEnabled = true;
	static string[] s_Ids;

	public static void attach()
	{
	}

	public static void detach()
	{
	}

	public static void Log(string message)
	{
		if (s_LogEnabled)
		{
			Debug.Log("Melrator: " + message);
		}
	}

	public static void EnableLog(bool enable)
	{
		s_LogEnabled = enable;
	}

	// No Java VM here, so there is no SDK class to call.
	public static AndroidJavaObject getMelratorSDK()
	{
		return null;
	}

	// Signs this install in and tells every MelratorDelegates, as the native side does with "didLogin".
	public static void InitializeInMainThread()
	{
		string userId = Ids()[0];
		foreach (var mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
		{
			if (mb.GetType().Name == "MelratorDelegates")
			{
				mb.gameObject.SendMessage("didLogin", userId, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public static int UnityToNativeOutputMessage(string message, out string buf, out string jsonData)
	{
		jsonData = null;
		int index = Array.IndexOf(new[] { "melratorUserId", "getApplicationId", "melratorRequestToken" }, message);
		buf = (0 <= index) ? Ids()[index] : null;
		return (0 <= index) ? SUCCESS : ERROR_NOT_SUPPORT;
	}

	public static int UnityToNativeMessage(string message, string arg, string callback)
	{
		Log("UnityToNativeMessage " + message + " " + arg);
		return ERROR_NOT_SUPPORT;
	}

	// User id, application id and request token: made on first use and kept for this install.
	static string[] Ids()
	{
		lock (s_Lock)
		{
			if (s_Ids == null)
			{
				string path = Path.Combine(Application.persistentDataPath, "melrator.txt");
				string[] ids = File.Exists(path) ? File.ReadAllLines(path) : new string[0];
				if (ids.Length != 3)
				{
					ids = new[] { RandomNumberGenerator.GetInt32(100000000, 1000000000).ToString(), Hex(8), Hex(16) };
					Directory.CreateDirectory(Application.persistentDataPath);
					File.WriteAllLines(path, ids);
				}
				s_Ids = ids;
			}
			return s_Ids;
		}
	}

	static string Hex(int bytes)
	{
		return Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
	}
}
