/*
 * Reads the build stage and build option text from Resources once, caching them in static fields,
 * and maps them to server settings. In non-debug builds the server methods ignore these assets and
 * return fixed values.
 */
using UnityEngine;

public class BuildConfig
{
	private static string buildStage;

	private static string buildOption;

	private static string GetBuildStage()
	{
		// A failed load leaves the field null, so the load is retried on the next call; callers
		// get an empty string instead of null.
		if (buildStage == null)
		{
			TextAsset textAsset = Resources.Load("BuildStage") as TextAsset;
			if ((bool)textAsset && textAsset.text != null)
			{
				buildStage = textAsset.text;
			}
		}
		if (buildStage != null)
		{
			return buildStage;
		}
		return string.Empty;
	}

	private static string GetBuildOption()
	{
		if (buildOption == null)
		{
			TextAsset textAsset = Resources.Load("BuildOption") as TextAsset;
			if ((bool)textAsset && textAsset.text != null)
			{
				buildOption = textAsset.text;
			}
		}
		if (buildOption != null)
		{
			return buildOption;
		}
		return string.Empty;
	}

	public static bool ServerSelectable()
	{
		if (Debug.isDebugBuild)
		{
			if (GetBuildStage() == "dev" || GetBuildStage() == "npd")
			{
				return true;
			}
			return false;
		}
		return false;
	}

	public static int ServerIndex()
	{
		if (!Debug.isDebugBuild)
		{
			return 4;
		}
		// Example: in a debug build, stage "int" gives 2, and any unlisted stage, including an
		// empty one, gives 3.
		if (GetBuildStage() == "dev" || GetBuildStage() == "npd")
		{
			return 1;
		}
		if (GetBuildStage() == "bta")
		{
			return 4;
		}
		if (GetBuildStage() == "int")
		{
			return 2;
		}
		return 3;
	}

	public static string ServerOption()
	{
		if (Debug.isDebugBuild)
		{
			return GetBuildOption();
		}
		return string.Empty;
	}

	public static bool VelnelinDebug()
	{
		return Debug.isDebugBuild;
	}
}
