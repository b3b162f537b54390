using UnityEngine;

/// <summary>
/// ダメージを受けるもの（ユニットと破壊可能オブジェクト）
/// </summary>
public interface IDamageable
{
	Transform cachedTransform { get; }
	bool isDead { get; }
	int hp { get; }
	int maxHP { get; }

	/// <summary>origin から最も近い表面上の点</summary>
	Vector3 GetClosestPoint(Vector3 origin);

	/// <summary>origin から distance 以内に届けば true、len に距離</summary>
	bool Raycast(Vector3 origin, float distance, out float len);

	/// <summary>front から maxAngle 以内の向きに限る版</summary>
	bool Raycast(Vector3 origin, float distance, Vector3 front, float maxAngle, out float len);

	void DetachPassiveSkillBuff(PassiveSkillBuffData buff);
	void TickTackPassiveBuff(PassiveSkillBuffData psbd, int updateCount);
}
