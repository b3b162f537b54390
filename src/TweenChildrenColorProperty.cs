/*
 * Tweens a named shader color property on every renderer material under this object. Materials are
 * gathered in Start, or earlier by Begin, and OnUpdate writes the lerp between from and to through
 * the setter.
 */
using UnityEngine;

/// <summary>
/// Tween the object's color.
/// </summary>

public class TweenChildrenColorProperty : UITweener
{
	public string property;
	Material[] mMats;
	public Color from = Color.white;
	public Color to = Color.white;

	public Color color
	{
		get
		{
			// The current color is read from the first material only; with no materials it is
			// black.
			if ( mMats != null && mMats.Length > 0 ) return mMats[0].GetColor( property );
			return Color.black;

		}
		set
		{
			if ( mMats != null ) {
				foreach ( var mMat in mMats ) {
					mMat.SetColor( property, value );
				}
			}
		}
	}

	/// <summary>
	/// Gathering here picks up the renderers present when Start runs.
	/// </summary>
	protected override void Start() {
		GatherMaterials();
		base.Start();
	}

	private void GatherMaterials() {
		Renderer[] renderers = GetComponentsInChildren< Renderer >();

		if ( renderers != null ) {
			mMats = new Material[ renderers.Length ];
			for ( int i = 0; i < mMats.Length; i++ ) {
				mMats[ i ] = renderers[ i ].material;
			}
		}
	}

	override protected void OnUpdate (float factor, bool isFinished) { color = Color.Lerp(from, to, factor); }

	/// <summary>
	/// Tween the value.
	/// </summary>

	static public TweenChildrenColorProperty Begin (GameObject go, float duration, Color color)
	{
		TweenChildrenColorProperty comp = UITweener.Begin< TweenChildrenColorProperty >( go, duration );
		// Begin may run before Start, so materials are gathered here to give from a real starting
		// value.
		if ( comp.mMats == null ) comp.GatherMaterials();
		comp.from = comp.color;
		comp.to   = color;

		// A duration of zero or less applies the end color immediately and disables the component.
		if ( duration <= 0f ) {
			comp.Sample( 1f, true );
			comp.enabled = false;
		}

		return comp;
	}
}
