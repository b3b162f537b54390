/*
 * Shows the communication indicator with a short delay. OnEnable activates each tweened sprite
 * with its tween disabled. After 0.5 s a coroutine enables every tween and restarts it from the
 * beginning. OnDisable stops that coroutine.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 通信中の表示
/// </summary>
public class LoadingUI : MonoBehaviour {
	// フェードアニメーション前提の UI
	[SerializeField] private UITweener[] _AnimationSprites;

	/// <summary>
	/// 有効化時の処理
	/// </summary>
	private void OnEnable() {
		foreach ( var sprite in _AnimationSprites ) {
			sprite.enabled = false;
			sprite.gameObject.SetActive( true );
		}
		// The coroutine is started by name so that OnDisable can stop it by the same name.
		StartCoroutine( "OnAnimationWait" );
	}

	/// <summary>
	/// 無効化時の処理
	/// </summary>
	private void OnDisable() {
		StopCoroutine( "OnAnimationWait" );
	}

	/// <summary>
	/// アニメーションの開始を待つ
	/// </summary>
	IEnumerator OnAnimationWait( ) {
		yield return new WaitForSeconds( 0.5f );
		foreach ( var sprite in _AnimationSprites ) {
			sprite.enabled = true;
			sprite.ResetToBeginning();
		}
	}
}
