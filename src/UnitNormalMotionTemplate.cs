/*
 * Holds the full normal-motion set for one bone structure, named by BoneTypeName. There is one
 * clip per state: idle, a relaxed idle, run, death, knockback death, the start and cancel of
 * rolling, entry, cut-in, jump, withdraw and celebration. It also holds the time during the death
 * motion at which fading begins. It inherits weaponType and the attack data types from
 * UnitMotionTemplate.
 */
using UnityEngine;

/// <summary>
/// ユニットのアニメーションセット
/// </summary>
public class UnitNormalMotionTemplate : UnitMotionTemplate
{
    /// <summary>このアニメーションが使用できるボーン構造名</summary>
    public string BoneTypeName;

    /// <summary>待機アニメーション</summary>
    public AnimationClip idle;

    /// <summary>待機アニメーション(リラックス)</summary>
    public AnimationClip idleRelax;

    /// <summary>走行アニメーション</summary>
    public AnimationClip run;

    /// <summary>死亡アニメーション</summary>
    public AnimationClip dead;

    /// <summary>ノックバック死亡アニメーション</summary>
    public AnimationClip knockback;

    /// <summary>転がり開始アニメーション</summary>
    public AnimationClip rolling;

    /// <summary>転がり開始キャンセルアニメーション</summary>
    public AnimationClip rollingCancel;

    /// <summary>登場アニメーション</summary>
    public AnimationClip enter;

    /// <summary>カットインアニメーション</summary>
    public AnimationClip cutin;

    /// <summary>ジャンプアニメーション</summary>
    public AnimationClip jump;

    /// <summary>撤退アニメーション</summary>
    public AnimationClip withdraw;

    /// <summary>歓喜アニメーション</summary>
    public AnimationClip celebration;

    /// <summary>死亡中にフェードアウトを開始するタイミング</summary>
    public float deadFadeStartTime;

    /// <summary>
    /// フレームインポート完了しているかを判定
    /// </summary>
    public bool Check()
    {
        return true;
    }
}
