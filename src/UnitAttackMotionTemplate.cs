/// <summary>
/// 部隊の攻撃モーションテンプレート.
/// </summary>
using UnityEngine;
public class UnitAttackMotionTemplate : UnitMotionTemplate
{
	/// <summary>
	/// アニメーションリストJson参照 : 攻撃時.
	/// </summary>
	// MEMO : 砲台型は0:基地向け、1:敵向け、2:敵なし基地向け.
	public UnitMotionTemplate.AttackAnimation[] attack;

	// ベースアタック時の！マークエフェクト.
	public GameObject baseAttackEffect = null;

	//攻撃時に表示するエフェクトのフレーム　依存するAnimationListのindex 0始まり
	public int baseAttackFrame = 0;
	
	/// <summary>
	/// チェック.
	/// </summary>
	/// <returns>常にtrue</returns>
	public bool Check()
	{
		// This always passes, since the attack settings are not validated.
		return true;
	}
}
