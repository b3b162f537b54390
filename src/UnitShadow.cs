/*
 * Keeps a shadow parented under its unit but flat on the ground. In every LateUpdate, after
 * movement, it resets the local offset, pins Y to the target's height plus offset, and clears
 * rotation.
 */
using UnityEngine;

/// <summary>
/// ユニットのシャドウ
/// </summary>
public class UnitShadow : MonoBehaviour 
{
	/// <summary>シャドウ対象</summary>
	public Transform target;
	/// <summary>無駄にY軸ポジションを上書きしないようにoffsetを追加し地面の高さに対応する</summary>
	public float offset = 0f;
	/// <summary>
	/// The transform is cached in Awake, so each frame avoids looking up the transform property
	/// again.
	/// </summary>
	private Transform cachedTransform;

	void Awake()
	{
		cachedTransform = this.transform;
	}
	
	void LateUpdate ()
	{
		// Transformコンポーネントの親子関係は維持したままついてくる
		cachedTransform.localPosition = Vector3.zero;
		// しかし、Y軸の座標は親子と独立させる
		Vector3 pos = cachedTransform.position;
		// オブジェクトに合わせて無駄にY軸ポジションを上書きしないようにoffsetを追加し地面の高さに対応する
		pos.y = target.position.y + offset;
		// Writing the world position after zeroing the local position keeps the parent's X and Z
		// but overrides Y.
		cachedTransform.position = pos;
		// 回転は無しにする
		cachedTransform.rotation = Quaternion.identity;
	}
}
