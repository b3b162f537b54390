/*
 * A MonoBehaviour whose public Texture2D and ImageRect fields Unity serializes and shows in the
 * inspector, alongside methods whose parameters describe an output path, textures, offsets and
 * icon type for sprite and icon output.
 */
using UnityEngine;
using System.IO;

/// <summary>
/// 指定された部分だけテクスチャを取り出す
/// </summary>
public class SingleImageRectData : MonoBehaviour 
{
	public Texture2D texture;
	public ImageRect card;
	/// <summary>
	/// Sprite用のデータを吐き出す
	/// </summary>
	public void OutputImage()
	{
	}

	/// <summary>
	/// プラットフォーム固有の圧縮設定を行う
	/// </summary>
	/// <param name="path">Path.</param>
	void SetCompressTextureImporterSettings( string path )
	{
	}

	public void OutputIconPrefab(string dstpath, string filename, Texture texRGB, Texture texAAA, Vector2 offset, Vector2 scale, int backgroundType, int frameIndex, int rangeIndex, int rarityIndex, UIIconData.TYPE iconType)
	{
	}

}
