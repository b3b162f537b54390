/*
 * Holds source textures and a block size for a card; its OutputImage method has an empty body.
 */
using UnityEngine;

public class UICardDataSource : MonoBehaviour
{
    /// @cond

	public Texture TextureBase;
	public Texture TexturePrizm;
	public Texture TextureLockup;
	public Texture TextureFrame;
	public Texture TextureReverse;
	public int BlockSize = 65;

	public void OutputImage()
	{
	}

    /// @endcond

}
