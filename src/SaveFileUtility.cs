/*
 * Returns Unity's persistent and temporary cache folders.
 */
using UnityEngine;

public class SaveFileUtility
{
	// 保存
	public static string GetSavePath()
	{
		return Application.persistentDataPath;
    }

	// キャッシュ
	public static string GetCachePath()
	{
		return Application.temporaryCachePath;
    }
}
