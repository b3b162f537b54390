/*
 * An NGUI widget that draws one textured quad for an icon taken from either a direct UIIconData or
 * a counted IconDataRef. The two setters are exclusive: each clears the other source and, on
 * change, removes the widget from its panel, recaches the material and marks it changed. The
 * material getter rechecks the source on each read and rebuilds when the cached material differs;
 * drawingDimensions and MakePixelPerfect size the quad from the source's RGB texture, and OnFill
 * emits its four corners.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class UIIcon : UIWidget
{
	public UIIconFrameMaster m_UIIconFrameMaster;

	[SerializeField, HideInInspector]
	UIIconData mIconData;
	/// <summary>
	/// Holding this reference keeps the cache entry's count raised until the reference is dropped
	/// and finalized.
	/// </summary>
	IconDataRef mIconDataRef;

	Material mMaterial;

	/// <summary>
	/// Icon data used by the icon.
	/// </summary>

	public UIIconData IconData
	{
		get
		{
			return mIconData;
		}
		set
		{
			// Cleared even when the value is unchanged, so setting IconData always drops any
			// referenced source.
			mIconDataRef = null;
			if (mIconData != value)
			{
				RemoveFromPanel();
				mIconData = value;
				if (mIconData != null)
					mMaterial = mIconData.CacheIconMaterial(UIIconFrameMaster.instance);
				else mMaterial = null;
				MarkAsChanged();
			}
		}
	}
	public IconDataRef IconDataRef
	{
		get
		{
			return mIconDataRef;
		}
		set
		{
			mIconData = null;
			if (mIconDataRef != value)
			{
				RemoveFromPanel();
				mIconDataRef = value;
				if (mIconDataRef != null)
					mMaterial = mIconDataRef.Data.CacheIconMaterial(UIIconFrameMaster.instance);
				else mMaterial = null;
				MarkAsChanged();
			}
		}
	}

	void OnDestroy() {
		RemoveFromPanel ();
		mMaterial = null;
		mIconData = null;
		mIconDataRef = null;
	}
	
	/// <summary>
	/// Material used by the icon.
	/// </summary>
	
	public override Material material
	{
		get
		{
			if (mIconData != null)
			{
				Material mat = mIconData.CacheIconMaterial(UIIconFrameMaster.instance);

				if (mMaterial != mat)
				{
					RemoveFromPanel();
					mMaterial = mat;
					MarkAsChanged();
				}
			}
			else if (mIconDataRef != null)
			{
				Material mat = mIconDataRef.Data.CacheIconMaterial(UIIconFrameMaster.instance);
				
				if (mMaterial != mat)
				{
					RemoveFromPanel();
					mMaterial = mat;
					MarkAsChanged();
				}
			}
			else mMaterial = null;
			return mMaterial;
		}
		set
		{
			throw new NotImplementedException(GetType() + " has no material setter");
		}
	}
	public void UpdateIconData()
	{
		RemoveFromPanel();
		MarkAsChanged();
	}

	// アイコンアトラスの画像は、1ピクセルがUnit空間の0.01の大きさで出力する。
	public override Vector4 drawingDimensions
	{
		get
		{
			Vector2 pv = pivotOffset;
			float x0 = -pv.x * mWidth;
			float y0 = -pv.y * mHeight;
			float x1 = x0 + mWidth;
			float y1 = y0 + mHeight;
			
			Texture tex = null;
			if (mIconData != null) {
				tex = mIconData.TextureRGB;
			} else if (mIconDataRef != null) {
				tex = mIconDataRef.Data.TextureRGB;
			}
			int texWidth = ( tex == null ? mWidth : tex.width );
			int texHeight = ( tex == null ? mHeight : tex.height );
			// For an odd texture size the far edge is pulled in by one texel's share of the
			// widget: a 65-pixel texture in a 66-wide widget trims 66/65, about 1.02 units.
			if((texWidth & 1) != 0) x1 -= 1.0f/texWidth * (float)mWidth;
			if((texHeight & 1) != 0) y1 -= 1.0f/texHeight * (float)mHeight;
			
			return new Vector4(
				(mDrawRegion.x == 0f ? x0 : Mathf.Lerp(x0, x1, mDrawRegion.x)),
				(mDrawRegion.y == 0f ? y0 : Mathf.Lerp(y0, y1, mDrawRegion.y)),
				(mDrawRegion.z == 1f ? x1 : Mathf.Lerp(x0, x1, mDrawRegion.z)),
				(mDrawRegion.w == 1f ? y1 : Mathf.Lerp(y0, y1, mDrawRegion.w)));
		}
	}
	
	public override void MakePixelPerfect()
	{
		Texture tex;
		if (mIconData != null) {
			tex = mIconData.TextureRGB;
		} else if (mIconDataRef != null) {
			tex = mIconDataRef.Data.TextureRGB;
		} else {
			tex = null;
		}
		
		if(tex != null) {
			int x = tex.width;
			// Odd texture sizes are rounded up to even, so a 65×33 texture gives a 66×34 widget.
			if((x & 1) == 1) x++;
			int y = tex.height;
			if((y & 1) == 1) y++;
			width = x;
			height = y;
		}
		base.MakePixelPerfect();
	}
	
	// This function fills the vertex buffers for the sprite's geometry.
	public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		Color colf = color;
		colf.a = finalAlpha;
		Color32 col32 = colf;
		
		Vector4 dd = drawingDimensions;
		
		verts.Add(new Vector3(dd.x, dd.y));
		verts.Add(new Vector3(dd.x, dd.w));
		verts.Add(new Vector3(dd.z, dd.w));
		verts.Add(new Vector3(dd.z, dd.y));
		
		// The whole texture is mapped, with corners in the same order as the vertices above.
		uvs.Add(new Vector2(0,0));
		uvs.Add(new Vector2(0,1));
		uvs.Add(new Vector2(1,1));
		uvs.Add(new Vector2(1,0));
		
		cols.Add(col32);
		cols.Add(col32);
		cols.Add(col32);
		cols.Add(col32);
	}
}
