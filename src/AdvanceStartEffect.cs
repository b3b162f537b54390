/*
 * Starts the awakening-start effect by aiming two transform tweens, _A and _B, from the two
 * transforms passed to Spawn toward this object's parent, and then activating this object.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////
/// 覚醒開始演出アニメーション用スクリプト
////////////////////////////////////////////////////////////////////////////
public class AdvanceStartEffect : MonoBehaviour {
	//アニメーション用トゥイーン
	[SerializeField] private TweenTransform _A;
	[SerializeField] private TweenTransform _B;

	/// -------------------------------------------------------------
	/// 開始
	/// ＠param from_a FROM座標
	/// ＠param from_b FROM座標
	/// -------------------------------------------------------------
	public void Spawn(Transform from_a, Transform from_b) {
		_A.from = from_a;
		_A.to = transform.parent.transform;
		_B.from = from_b;
		_B.to = transform.parent.transform;
		// Both tweens get their endpoints before the object becomes active, so they already have
		// their from and to transforms when it turns on.
		gameObject.SetActive( true );
	}
}
