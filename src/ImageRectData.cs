/*
 * ImageRect stores an integer offset and a scale, defaulting to the origin and 1.0. ImageRectData
 * holds a texture with full, card and icon rects, and can alpha-blend one texture into another
 * texture's pixel buffer.
 */
using System;
using UnityEngine;

[Serializable]
public class ImageRect
{
	public int  left = 0;
	public int   top = 0;
	public float scale = 1.0f;
}

public class ImageRectData : MonoBehaviour
{
	public Texture2D texture;

	public ImageRect full;
	public ImageRect card;
	public ImageRect icon;


	public void OutputImage()
	{
	}



	public void OutputFrame()
	{
	}



	private void SetCompressTextureImporterSettings( string path )
	{
	}



	// テクスチャをテクスチャに描画する
	private void OverDrawTexture(Texture2D baseTexture, Texture2D overTexture, Color[] cols, Color color)
	{
		// Integer division centres the overlay: a base of 100 and an overlay of 33 give (100-33)/2
		// = 33.
		var offset_x = (baseTexture.width - overTexture.width) / 2;
		var offset_y = (baseTexture.height - overTexture.height) / 2;

		this.OverDrawTexture( baseTexture, overTexture, cols, color, offset_x, offset_y );
	}



	// テクスチャをテクスチャに描画する
	private void OverDrawTexture(Texture2D baseTexture, Texture2D overTexture, Color[] cols, Color color, int offset_x, int offset_y)
	{
		// テクスチャを重ねる
		for (var y = 0; y < overTexture.height; y++)
		{
			for (var x = 0; x < overTexture.width; x++)
			{
				// cols is indexed row by row using the base width. It must therefore hold
				// baseTexture.width*height pixels, and the overlay must fit inside the base at
				// these offsets; otherwise the index wraps into the next row or runs past the
				// array.
				var basePixel = (y + offset_y) * baseTexture.width + (x + offset_x);

				var overCol = overTexture.GetPixel(x, y) * color;
		
				// Blends all four channels: with alpha 0.25, base 0.8 and tinted overlay 0.4 give
				// 0.6 + 0.1 = 0.7. Only cols changes; the textures do not.
				cols[basePixel] = cols[basePixel] * (1.0f - overCol.a) + overCol * overCol.a;
			}
		}
	}



	public void OutputIconPrefab(string dstpath, string filename, Texture texRGB, Texture texAAA, Vector2 offset, Vector2 scale, int backgroundType, int frameIndex, int rangeIndex, int rarityIndex, UIIconData.TYPE iconType, float faceU, float faceV, float aspect)
	{
	}



	public void OutputCompressIcon(CharacterImageSetting setting, MstUnit.Param unit, MstAttack.Param attack)
	{
	}



	public void OverrideIconPrefab(string dstpath, Vector2 offset, Vector2 scale, int backgroundType, int frameIndex, int rangeIndex, int rarityIndex, UIIconData.TYPE iconType)
	{
	}



	public void OverrideIconInfo(CharacterImageSetting setting, MstUnit.Param unit)
	{
	}
}
