/// <summary>
/// アイコン画像の既定の読み込み先
/// </summary>
public static class BundleLoader
{
	/// <summary>
	/// Starts null and changes only through SetGameObject, which stores the given directory as it
	/// is.
	/// </summary>
	public static string directory { get; private set; }

	/// <summary>既定の読み込み先を変える</summary>
	public static void SetGameObject(string dir)
	{
		directory = dir;
	}
}
