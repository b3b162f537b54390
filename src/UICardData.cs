/*
 * Holds the textures and a block size for one card image, assigned in the inspector; it has no
 * behaviour.
 */
using UnityEngine;

public class UICardData : MonoBehaviour
{
    /// @cond

	public Texture2D TextureBaseRGB;
	public Texture2D TextureBaseAAA;
	public Texture2D TexturePrizm;
	public Texture2D TextureLockup;
	public Texture2D TextureFrameRGB;
	public Texture2D TextureFrameAAA;
	public Texture2D TextureReverse;
	public int BlockSize = 65;

    /// @endcond

}
