/*
 * Holds inspector-set textures and pixel sizes for composing a character card image, with icon
 * placement and image offset and scale; it has no behaviour.
 */
using UnityEngine;

public class CharacterImageSetting : MonoBehaviour {
	public Texture2D[] frame;
	public Texture2D   background;
	public Texture2D[] attackType;
	public int fullWidth  = 1280;
	public int fullHeight = 1920;
	public int cardWidth  = 560;
	public int cardHeight = 800;

	public int iconWidth   = 96;
	public int iconHeight  = 96;
	public int iconOffsetX = 5;
	public int iconOffsetY = 5;

	public Vector2 imageOffset = new Vector2(0, 0);
	public Vector2 imageScale  = new Vector2(1, 1);
}
