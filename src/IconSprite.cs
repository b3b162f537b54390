/*
 * Plain holder for one icon's name and its two textures, TextureRGB and TextureAAA.
 */
using UnityEngine;

/// <summary>
/// 単体で読み込んだアイコン画像
/// </summary>
public class IconSprite
{
	public string Name;
	public Texture TextureRGB;
	public Texture TextureAAA;
}
