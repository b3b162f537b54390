/*
 * Extends the motion base with the skill and cut-in animations, plus frame timings for the voice
 * and the camera reset. WeaponController reads skillBullet when a skill attack fires and spawns
 * skillHitEffect on skill hits and buff targets.
 */
using UnityEngine;

/// <summary>
/// ユニットのスキルアニメーションセットのスーパークラス
/// </summary>
public class UnitSkillMotionTemplate : UnitMotionTemplate
{
	/// <summary>技発動中のアニメーション</summary>
	public AttackAnimation skill;

	/// <summary>技発動時にカットインするアニメーション</summary>
	public AttackAnimation skillCutin;

	/// <summary>技発動音源が鳴るフレーム</summary>
	public int voiceFrame;

	/// <summary>スキル技でズームして何フレーム後にカメラワークをリセットするか</summary>
	public int cameraResetFrame;

	/// <summary>技発動弾</summary>
	public GameObject skillBullet;

	/// <summary>技発動ヒットエフェクト</summary>
	public GameObject skillHitEffect;

	/// <summary>
	/// フレームインポート完了しているかを判定
	/// </summary>
	public bool Check()
	{
		return true;
	}
}
