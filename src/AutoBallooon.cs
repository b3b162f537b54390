/*
 * Shows a speech balloon that grows in, stays up for a fixed time and then shrinks away. Init sets
 * the text, sets the balloon's scale to zero, starts a 0.3 s grow tween and activates the object.
 * Update then counts elapsed time while _IsEffective is set. Once the count passes _EffectiveTime,
 * Update clears the flag and starts a 0.25 s shrink to zero scale.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////
/// ふきだし表示
////////////////////////////////////////////////////////////////////////////
public class AutoBallooon : MonoBehaviour {
	//ふきだしスプライト
	[SerializeField] private UISprite _Balloon;
	//ふきだしテキスト
	[SerializeField] private UILabel _Label;
	
	private bool _IsEffective;
	private float _DeltaTime;
	/// <summary>
	/// This is how many seconds the balloon stays up. The check in Update uses strictly greater, so
	/// the shrink starts on the first frame after 3.0 s have passed.
	/// </summary>
	private float _EffectiveTime = 3.0f;

	/// -------------------------------------------------------------
	/// 初期化
	/// ＠param baloonLabel ふきだしテキスト
	/// -------------------------------------------------------------
	public void Init( string baloonLabel) {
		_Label.text = baloonLabel;
		_DeltaTime = 0.0f;
		_IsEffective = true;
		// Starting from zero scale makes the grow tween in ScaleUp run from nothing to full size.
		_Balloon.transform.localScale = Vector3.zero;

		ScaleUp( 0.3f );
		gameObject.SetActive( true );
	}

	/// -------------------------------------------------------------
	/// 拡大アニメーション
	/// ＠param duration アニメーション時間
	/// -------------------------------------------------------------
	public void ScaleUp( float duration ) {
		TweenScale.Begin( _Balloon.gameObject, duration , new Vector3( 1.0f, 1.0f, 1.0f ) );
	}

	/// -------------------------------------------------------------
	/// 縮小アニメーション
	/// ＠param duration アニメーション時間
	/// ＠param scale 縮小スケール
	/// -------------------------------------------------------------
	public void ScaleDown( float duration , float scale) {
		TweenScale.Begin( _Balloon.gameObject, duration , new Vector3( scale, scale, scale ) );
	}

	/// -------------------------------------------------------------
	/// 更新処理
	/// -------------------------------------------------------------
	void Update() {
		if ( _IsEffective ) {
			// The timer counts only while the flag is set, and only Init sets it, so each Init
			// gives one full display period.
			_DeltaTime += Time.deltaTime;
			if ( _DeltaTime > _EffectiveTime ) {
				// The flag is cleared before the shrink starts, so the shrink runs only once per
				// Init.
				_IsEffective = false;
				ScaleDown( 0.25f ,0.0f );
			}
		}
	}
}
