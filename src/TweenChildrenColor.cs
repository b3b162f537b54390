/*
 * Tweens one color across every UIWidget, renderer material and Light under this object, all
 * collected in Awake. OnUpdate lerps between from and to by the tweener's factor and writes
 * through the color property. Begin starts a tween from the current color.
 */
using UnityEngine;

/// <summary>
/// Tween the object's color.
/// </summary>

public class TweenChildrenColor : UITweener
{
	/// <summary>
	/// These arrays are filled once in Awake, so objects added later are not tweened.
	/// </summary>
	UIWidget[] mWidgets;
	Material[] mMats;
	Light[] mLights;
	public Color from = Color.white;
	public Color to = Color.white;

	public Color color
	{
		get
		{
			// The getter reads the first widget, then light, then material; empty arrays are
			// skipped.
			if ( mWidgets != null && mWidgets.Length > 0 ) return mWidgets[0].color;

			if ( mLights != null && mLights.Length > 0 ) return mLights[0].color;

			if ( mMats != null && mMats.Length > 0 ) return mMats[0].color;
			return Color.black;

		}
		set
		{
			if ( mWidgets != null ) {
				foreach ( var mWidget in mWidgets ) {
					mWidget.color = value;
				}
			}

			if ( mMats != null ) {
				foreach ( var mMat in mMats ) {
					mMat.color = value;
				}
			}

			if ( mLights != null ) {
				foreach ( var mLight in mLights ) {
					mLight.color = value;
					// Lights whose r+g+b is 0.01 or less, such as pure black, are switched off.
					mLight.enabled = ( value.r + value.g + value.b ) > 0.01f;
				}
			}
		}
	}

	void Awake ()
	{
		mWidgets   = GetComponentsInChildren< UIWidget >();

		Renderer[] renderers = GetComponentsInChildren< Renderer >();

		if ( renderers != null ) {
			mMats = new Material[ renderers.Length ];
			for ( int i = 0; i < mMats.Length; i++ ) {
				// Each renderer contributes only the material returned by renderer.material.
				mMats[ i ] = renderers[ i ].material;
			}
		}

		mLights = GetComponentsInChildren< Light >();
	}

	override protected void OnUpdate (float factor, bool isFinished) { color = Color.Lerp(from, to, factor); }

	/// <summary>
	/// Tween the value.
	/// </summary>

	static public TweenChildrenColor Begin (GameObject go, float duration, Color color)
	{
		TweenChildrenColor comp = UITweener.Begin< TweenChildrenColor >( go, duration );
		// The start color comes from the getter, so the first widget, light or material decides
		// it.
		comp.from = comp.color;
		comp.to   = color;

		// A duration of zero or less jumps straight to the end color and disables the tweener.
		if ( duration <= 0f ) {
			comp.Sample( 1f, true );
			comp.enabled = false;
		}

		return comp;
	}
}
