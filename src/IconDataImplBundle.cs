/// <summary>
/// 単体のテクスチャ（IconSprite）から作ったアイコン
/// </summary>
public class IconDataImplBundle : IconDataImpl
{
	/// <summary>
	/// Copies the sprite's name and both textures, so a null sprite throws here.
	/// </summary>
	public void SetIconSprite(IconSprite sprite)
	{
		name = sprite.Name;
		TextureRGB = sprite.TextureRGB;
		TextureAAA = sprite.TextureAAA;
	}
}
