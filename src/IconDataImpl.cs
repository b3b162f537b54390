/*
 * Builds and caches one material that composites an icon from a colour texture, a mask texture
 * and, for non-card types, background, frame and mark layers taken from a UIIconFrameMaster.
 * Callers fill the public fields, often through Load, then call CacheIconMaterial. It compares
 * those fields with the mCache copies taken at the last build and creates a new material only when
 * one of them differs. The material is owned here and destroyed on rebuild and in Release, so a
 * returned reference becomes invalid after either.
 */
using UnityEngine;

public class IconDataImpl
{
	public string name;

	public Vector2 Offset = new Vector2(0f, 0f);

	public Vector2 Scale = new Vector2(1f, 1f);

	public Texture TextureRGB;

	public Texture TextureAAA;

	public int BackgroundType;

	public int FrameIndex;

	public int RangeIndex;

	public int RarityIndex;

	public int OptionIndex;

	public UIIconData.TYPE IconType;

	public bool FaceOnly;

	public Vector2 ImageCenter = new Vector2(0.5f, 0.5f);

	public float ImageAspect = 1f;

	/// <summary>
	/// Null before the first build and after a build that had no texture pair; either state makes
	/// the next CacheIconMaterial call build again.
	/// </summary>
	private Material mCacheMaterial;

	/// <summary>
	/// The mCache fields snapshot the inputs used by the current material and act as its cache key;
	/// name, ImageCenter and ImageAspect are not part of it.
	/// </summary>
	private Texture mCacheTextureRGB;

	private Texture mCacheTextureAAA;

	private Vector2 mCacheOffset = new Vector2(0f, 0f);

	private Vector2 mCacheScale = new Vector2(1f, 1f);

	private int mCacheBackgroundType;

	private int mCacheFrameIndex;

	private int mCacheRangeIndex;

	private int mCacheRarityIndex;

	private int mCacheOptionIndex;

	private UIIconData.TYPE mCacheIconType;

	private bool mFaceOnly;

	/// <summary>
	/// Only sets the flag; the material picks it up on the next CacheIconMaterial call.
	/// </summary>
	public void SetFaceOnly(bool f)
	{
		this.FaceOnly = f;
	}

	/// <summary>
	/// Frees the material, which is kept out of the scene and so is not released with it.
	/// </summary>
	public virtual void Release()
	{
		if (this.mCacheMaterial != null)
		{
			Object.Destroy(this.mCacheMaterial);
		}
		this.mCacheMaterial = null;
	}

	/// <summary>
	/// Copies every display setting from a UIIconData except FaceOnly, which keeps its current
	/// value, so a face-only icon stays face-only after a reload until SetFaceOnly(false).
	/// </summary>
	public void Load(UIIconData id)
	{
		this.name = id.name;
		this.TextureRGB = id.TextureRGB;
		this.TextureAAA = id.TextureAAA;
		this.Offset = id.Offset;
		this.Scale = id.Scale;
		this.BackgroundType = id.BackgroundType;
		this.FrameIndex = id.FrameIndex;
		this.RangeIndex = id.RangeIndex;
		this.RarityIndex = id.RarityIndex;
		this.OptionIndex = id.OptionIndex;
		this.IconType = id.IconType;
		this.ImageCenter = id.ImageCenter;
		this.ImageAspect = id.ImageAspect;
	}

	/// <summary>
	/// True when any cached input differs from its live field; textures compare as Unity object
	/// references, so assigning a different Texture object forces a rebuild even if it looks the
	/// same.
	/// </summary>
	private bool CheckUpdateData()
	{
		return this.mCacheTextureRGB != this.TextureRGB || this.mCacheTextureAAA != this.TextureAAA || this.mCacheOffset != this.Offset || this.mCacheScale != this.Scale || this.mCacheBackgroundType != this.BackgroundType || this.mCacheFrameIndex != this.FrameIndex || this.mCacheRangeIndex != this.RangeIndex || this.mCacheRarityIndex != this.RarityIndex || this.mCacheOptionIndex != this.OptionIndex || this.mCacheIconType != this.IconType || this.mFaceOnly != this.FaceOnly;
	}

	public Material CacheIconMaterial(UIIconFrameMaster ifm)
	{
		if (this.CheckUpdateData())
		{
			// The old material is destroyed before being dropped.
			if (this.mCacheMaterial != null)
			{
				UnityEngine.Object.Destroy(this.mCacheMaterial);
			}
			this.mCacheMaterial = null;
		}
		// Reached on the first call, after an invalidation, or whenever the last build produced
		// null; the snapshot is taken before building, so the next CheckUpdateData compares
		// against these values.
		if (this.mCacheMaterial == null)
		{
			this.mCacheTextureRGB = this.TextureRGB;
			this.mCacheTextureAAA = this.TextureAAA;
			this.mCacheOffset = this.Offset;
			this.mCacheScale = this.Scale;
			this.mCacheBackgroundType = this.BackgroundType;
			this.mCacheFrameIndex = this.FrameIndex;
			this.mCacheRangeIndex = this.RangeIndex;
			this.mCacheRarityIndex = this.RarityIndex;
			this.mCacheOptionIndex = this.OptionIndex;
			this.mCacheIconType = this.IconType;
			this.mFaceOnly = this.FaceOnly;
			Material material = null;
			// Both textures are required; with either missing the method returns null, and since
			// mCacheMaterial stays null it builds again on every call until both are set.
			if (this.mCacheTextureRGB != null && this.mCacheTextureAAA != null)
			{
				// CARD icons use the mask shader and match no case in the layer switch below, so
				// they get only the main texture, the mask and _Blink.
				if (this.mCacheIconType == UIIconData.TYPE.CARD)
				{
					material = new Material(Shader.Find("Unlit/Transparent Colored Mask"));
				}
				else
				{
					material = new Material(Shader.Find("Unlit/Icon Transparent Colored"));
				}
				material.mainTexture = this.mCacheTextureRGB;
				// Offset and Scale place the mask's UVs over the main texture; Offset (0,0) with
				// Scale (1,1) leaves them unchanged.
				material.SetTextureOffset("_MaskTex", this.mCacheOffset);
				material.SetTextureScale("_MaskTex", this.mCacheScale);
				material.SetTexture("_MaskTex", this.mCacheTextureAAA);
				if (UIIconFrameMaster.instance != null)
				{
					// The four cases differ only in which background array BackgroundType indexes;
					// every index must be in range for its ifm array or the lookup throws.
					switch (this.mCacheIconType)
					{
					case UIIconData.TYPE.UNIT:
						material.SetTexture("_BackTex", ifm.UnitBackgrounds[this.mCacheBackgroundType]);
						// With FaceOnly the frame and mark layers get ifm.Blank, yet their offsets
						// and scales are still read by index, so the range, rarity and option
						// indices must stay valid; e.g. UNIT with BackgroundType 2 and FaceOnly
						// true draws UnitBackgrounds[2] and blanks the rest.
						material.SetTexture("_FrameTex", (!this.mFaceOnly) ? ifm.Frames[this.mCacheFrameIndex] : ifm.Blank);
						material.SetTexture("_RangeTex", (!this.mFaceOnly) ? ifm.RangeMarks[this.mCacheRangeIndex] : ifm.Blank);
						material.SetTextureOffset("_RangeTex", ifm.RangeMarkOffsets[this.mCacheRangeIndex]);
						material.SetTextureScale("_RangeTex", ifm.RangeMarkScales[this.mCacheRangeIndex]);
						material.SetTexture("_RarityTex", (!this.mFaceOnly) ? ifm.RarityMarks[this.mCacheRarityIndex] : ifm.Blank);
						material.SetTextureOffset("_RarityTex", ifm.RarityMarkOffsets[this.mCacheRarityIndex]);
						material.SetTextureScale("_RarityTex", ifm.RarityMarkScales[this.mCacheRarityIndex]);
						material.SetTexture("_OptionTex", (!this.mFaceOnly) ? ifm.OptionMarks[this.mCacheOptionIndex] : ifm.Blank);
						material.SetTextureOffset("_OptionTex", ifm.OptionMarkOffsets[this.mCacheOptionIndex]);
						material.SetTextureScale("_OptionTex", ifm.OptionMarkScales[this.mCacheOptionIndex]);
						break;
					case UIIconData.TYPE.WEAPON:
						material.SetTexture("_BackTex", ifm.WeaponBackgrounds[this.mCacheBackgroundType]);
						material.SetTexture("_FrameTex", (!this.mFaceOnly) ? ifm.Frames[this.mCacheFrameIndex] : ifm.Blank);
						material.SetTexture("_RangeTex", (!this.mFaceOnly) ? ifm.RangeMarks[this.mCacheRangeIndex] : ifm.Blank);
						material.SetTextureOffset("_RangeTex", ifm.RangeMarkOffsets[this.mCacheRangeIndex]);
						material.SetTextureScale("_RangeTex", ifm.RangeMarkScales[this.mCacheRangeIndex]);
						material.SetTexture("_RarityTex", (!this.mFaceOnly) ? ifm.RarityMarks[this.mCacheRarityIndex] : ifm.Blank);
						material.SetTextureOffset("_RarityTex", ifm.RarityMarkOffsets[this.mCacheRarityIndex]);
						material.SetTextureScale("_RarityTex", ifm.RarityMarkScales[this.mCacheRarityIndex]);
						material.SetTexture("_OptionTex", (!this.mFaceOnly) ? ifm.OptionMarks[this.mCacheOptionIndex] : ifm.Blank);
						material.SetTextureOffset("_OptionTex", ifm.OptionMarkOffsets[this.mCacheOptionIndex]);
						material.SetTextureScale("_OptionTex", ifm.OptionMarkScales[this.mCacheOptionIndex]);
						break;
					case UIIconData.TYPE.AVATAR:
						material.SetTexture("_BackTex", ifm.AvatarBackgrounds[this.mCacheBackgroundType]);
						material.SetTexture("_FrameTex", (!this.mFaceOnly) ? ifm.Frames[this.mCacheFrameIndex] : ifm.Blank);
						material.SetTexture("_RangeTex", (!this.mFaceOnly) ? ifm.RangeMarks[this.mCacheRangeIndex] : ifm.Blank);
						material.SetTextureOffset("_RangeTex", ifm.RangeMarkOffsets[this.mCacheRangeIndex]);
						material.SetTextureScale("_RangeTex", ifm.RangeMarkScales[this.mCacheRangeIndex]);
						material.SetTexture("_RarityTex", (!this.mFaceOnly) ? ifm.RarityMarks[this.mCacheRarityIndex] : ifm.Blank);
						material.SetTextureOffset("_RarityTex", ifm.RarityMarkOffsets[this.mCacheRarityIndex]);
						material.SetTextureScale("_RarityTex", ifm.RarityMarkScales[this.mCacheRarityIndex]);
						material.SetTexture("_OptionTex", (!this.mFaceOnly) ? ifm.OptionMarks[this.mCacheOptionIndex] : ifm.Blank);
						material.SetTextureOffset("_OptionTex", ifm.OptionMarkOffsets[this.mCacheOptionIndex]);
						material.SetTextureScale("_OptionTex", ifm.OptionMarkScales[this.mCacheOptionIndex]);
						break;
					case UIIconData.TYPE.ITEM:
						material.SetTexture("_BackTex", ifm.ItemBackgrounds[this.mCacheBackgroundType]);
						material.SetTexture("_FrameTex", (!this.mFaceOnly) ? ifm.Frames[this.mCacheFrameIndex] : ifm.Blank);
						material.SetTexture("_RangeTex", (!this.mFaceOnly) ? ifm.RangeMarks[this.mCacheRangeIndex] : ifm.Blank);
						material.SetTextureOffset("_RangeTex", ifm.RangeMarkOffsets[this.mCacheRangeIndex]);
						material.SetTextureScale("_RangeTex", ifm.RangeMarkScales[this.mCacheRangeIndex]);
						material.SetTexture("_RarityTex", (!this.mFaceOnly) ? ifm.RarityMarks[this.mCacheRarityIndex] : ifm.Blank);
						material.SetTextureOffset("_RarityTex", ifm.RarityMarkOffsets[this.mCacheRarityIndex]);
						material.SetTextureScale("_RarityTex", ifm.RarityMarkScales[this.mCacheRarityIndex]);
						material.SetTexture("_OptionTex", (!this.mFaceOnly) ? ifm.OptionMarks[this.mCacheOptionIndex] : ifm.Blank);
						material.SetTextureOffset("_OptionTex", ifm.OptionMarkOffsets[this.mCacheOptionIndex]);
						material.SetTextureScale("_OptionTex", ifm.OptionMarkScales[this.mCacheOptionIndex]);
						break;
					}
				}
				// _Blink starts at 0 so a fresh icon is not highlighted; UIWigetBlink writes the
				// same property each frame.
				material.SetFloat("_Blink", 0f);
				// HideAndDontSave hides the material from the hierarchy and stops it being saved
				// with the scene.
				material.hideFlags = HideFlags.HideAndDontSave;
			}
			this.mCacheMaterial = material;
		}
		return this.mCacheMaterial;
	}
}
