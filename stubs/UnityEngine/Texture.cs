// Stand-in for the Unity engine: textures; Texture2D keeps a pixel array, nothing is uploaded or drawn.
using System;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		Color32[] m_Pixels;

		public Texture2D(int width, int height)
		{
			name = "";
			this.width = Math.Max(width, 0);
			this.height = Math.Max(height, 0);
			m_Pixels = new Color32[this.width * this.height];
		}

		// Coordinates are clamped to the edge, as with a clamped texture.
		public Color GetPixel(int x, int y)
		{
			if (m_Pixels.Length == 0)
				return new Color(0f, 0f, 0f, 0f);
			return m_Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
		}

		public void Compress(bool highQuality) { }
	}

	public class RenderTexture : Texture
	{
	}
}
