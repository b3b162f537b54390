/*
 * Resets world rotation to identity each LateUpdate so the collider keeps a fixed orientation.
 */
using UnityEngine;

public class UnitCollision : MonoBehaviour
{
	private Transform cachedTransform;

	void Awake()
	{
		cachedTransform = transform;
	}

	// 位置固定orカメラを向いていると部隊のコリジョンのサイズが分からず邪魔
	// 仕方が無いので部隊のこの中のコリジョンの回転を固定するという形で対応
	private void LateUpdate()
	{
		cachedTransform.rotation = Quaternion.identity;
	}
}
