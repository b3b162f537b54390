/*
 * Base component for the animation sets of normal and skill motion templates, holding the weapon
 * type the attack motions belong to. The nested serializable types nest inside each other:
 * AttackAnimation bundles the attack clip, a weaponless clip and an idle clip with arrays of
 * AttackFrame windows and AnimationEffect entries. AttackFrame gives the frame range in which the
 * weapon is active, and AnimationEffect ties an effect prefab to a frame and to an attach point
 * chosen by EffectType, where Root is an alias of Zero.
 */
using UnityEngine;

/// <summary>
/// ユニットのアニメーションセットのスーパークラス（基底クラス）
/// </summary>
public class UnitMotionTemplate : MonoBehaviour
{
    /// <summary>この攻撃アニメーションを行う武器タイプ</summary>
    public WeaponType weaponType;

    /// <summary>
    /// Serializable so that AttackFrame arrays inside AttackAnimation can be edited in the
    /// inspector. A window runs from frame start to frame end.
    /// </summary>
    [System.Serializable]
    public class AttackFrame
    {
        /// <summary>攻撃武器がアクティブになるフレーム</summary>
        public int start;

        /// <summary>攻撃武器が非アクティブになるフレーム</summary>
        public int end;
    }

    /// <summary>エフェクトタイプ</summary>
    public enum EffectType
    {
        /// <summary>0</summary>
        Zero,
        /// <summary>武器</summary>
        Weapon,
        /// <summary>敵から見てのユニット位置にエフェクト発生（攻撃アニメーション）</summary>
        EnemyVisible,
        /// <summary>ユニットの基点（Zero と同じ）</summary>
        Root = Zero,
    }

    /// <summary>エフェクト情報</summary>
    [System.Serializable]
    public class AnimationEffect
    {
        /// <summary>エフェクト</summary>
        public GameObject effect;
        /// <summary>再生するフレーム</summary>
        public int frame;
        /// <summary>エフェクトタイプ（付加場所）</summary>
        public EffectType type;
    }

    /// <summary>攻撃アニメーション情報</summary>
    [System.Serializable]
    public class AttackAnimation
    {
        /// <summary>攻撃中のアニメーション</summary>
        public AnimationClip clip;

        /// <summary>
        /// 攻撃中のアニメーション（武器が無い時用、攻撃フレーム情報は付加されない）
        /// this.clip = null でも影響なし
        /// </summary>
        public AnimationClip clipNull;

        /// <summary>攻撃後の待機アニメーション</summary>
        public AnimationClip idle;

        /// <summary>攻撃フレーム経過情報</summary>
        public AttackFrame[] attackFrame;

        /// <summary>動作に含まれるエフェクトパーティクル情報</summary>
        public AnimationEffect[] attackEffect;
    }
}
