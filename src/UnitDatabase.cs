/*
 * Holds each unit's id, model name and motion templates for the main and sub weapons, as a
 * ScriptableObject kept in a static instance. Initialize loads it through AssetBundleController
 * when no instance exists yet, and then runs onComplete; otherwise it runs onComplete at once.
 */
using UnityEngine;
using System;

////-----------------------------------------------------------------------------
///// <summary>
///// ユニットの親モデルリスト（ユニットのデフォルトモデル付き）
///// </summary>
////-----------------------------------------------------------------------------
public class UnitDatabase : ScriptableObject
{
	//-----------------------------------------------------------------------------
	/// <summary>
	/// 各ユニットのモデルリスト
	/// </summary>
	//-----------------------------------------------------------------------------
	[Serializable]
	public class Unit
	{
		public int id;
		public string model;

		// メイン武器の通常時モーションテンプレート
		public UnitNormalMotionTemplate mainWeaponNormal = null;
		// メイン武器の攻撃時モーションテンプレート
		public UnitAttackMotionTemplate mainWeaponAttack = null;
		// メイン武器のスキル時モーションテンプレート
		public UnitSkillMotionTemplate mainWeaponSkill = null;

		// サブ武器の通常時モーションテンプレート
		public UnitNormalMotionTemplate subWeaponNormal = null;
		// サブ武器の攻撃時モーションテンプレート
		public UnitAttackMotionTemplate subWeaponAttack = null;
		// サブ武器のスキル時モーションテンプレート
		public UnitSkillMotionTemplate subWeaponSkill = null;
	}
	// キャラクターのルート
	public Unit[] unit;
	// インスタンス
	public static UnitDatabase instance
	{get; private set;}

	public static void Initialize(
		Action onComplete)
	{
		if (instance == null)
		{
			AssetBundleController.instance.LoadAsset(
				"UnitDatabase"
				, true
				, (UnityEngine.Object o) =>
				{
					// If the loaded object is not a UnitDatabase, the cast leaves instance null.
					// onComplete still runs, and the next Initialize call loads again.
					instance = (o as UnitDatabase);
					if (onComplete != null)
					{
						onComplete();
					}
					return null;
				}
				, null);
		}
		else if (onComplete != null)
		{
			onComplete();
		}
	}
}
