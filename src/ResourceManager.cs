using UnityEngine;

/// <summary>
/// アイコン画像を Resources から単体のテクスチャとして読む
/// </summary>
public static class ResourceManager
{
	/// <summary>バンドル管理を使うか。この版は常に LoadIconSprite で Resources のテクスチャを読む</summary>
	public static bool IsenableBundleManager()
	{
		return true;
	}

	/// <summary>
	/// dir（空なら BundleLoader の既定）の name（layer があれば name_layer）のテクスチャ。なければ null
	/// </summary>
	public static IconSprite LoadIconSprite(string dir, string name, string layer = null)
	{
		if (string.IsNullOrEmpty(dir))
		{
			dir = BundleLoader.directory;
		}
		string path = dir + name + (string.IsNullOrEmpty(layer) ? string.Empty : "_" + layer);
		Texture texture = Resources.Load(path) as Texture;
		if (texture == null)
		{
			return null;
		}
		IconSprite sprite = new IconSprite();
		sprite.Name = name;
		sprite.TextureRGB = texture;
		return sprite;
	}
}
