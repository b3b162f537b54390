/*
 * Scene-wide tuning values and effect prefabs shared by all units. Awake publishes the component
 * through the static instance, so other code reads values such as UnitParam.instance.hitSlowSpeed,
 * which WeaponController uses while a unit is slowed. Timing fields are in seconds: rolling can be
 * cancelled between 0.1 and 0.4 s by default, and a cancel then freezes the unit for 0.2 s. The
 * serializable nested types group the generic death effect with the per-rarity or per-unit death
 * effects. buffEffects maps each BuffType to its buff and debuff prefabs.
 */
using UnityEngine;

using System;

/// <summary>
/// Serializable so that buffEffects entries appear in the inspector. Each entry links one BuffType
/// to two prefabs.
/// </summary>
[System.Serializable]
public class BuffEffectSet
{
    /// <summary> BuffTypeを扱うEnum </summary>
    public BuffType type;
    /// <summary> バフ発動時のエフェクトPrefab </summary>
    public GameObject up;
    /// <summary> デバフ発動時のエフェクトPrefab </summary>
    public GameObject down;
}

/// <summary>
/// ユニットに共通するパラメータ
/// </summary>
public class UnitParam : MonoBehaviour
{
    /// <summary>このクラスの参照</summary>
    public static UnitParam instance { get; private set; }

    /// <summary>
    /// Until this Awake runs, instance is null, so readers must not use it earlier in the frame
    /// order.
    /// </summary>
    void Awake()
    {
        // When several UnitParam components wake, the last Awake wins the static reference.
        instance = this;
    }

    /// <summary>転がっている状態のアニメーションカーブ</summary>
    public AnimationCurve rollingAnimationCurve;

    /// <summary>転がり始めたユニットのキャンセル有効開始アニメーションフレーム(秒)</summary>
    public float rollingCancelWindowStart = 0.1f;
    /// <summary>転がり始めたユニットのキャンセル有効終了アニメーションフレーム(秒)</summary>
    public float rollingCancelWindowEnd = 0.4f;
    /// <summary>転がり始めたユニットのキャンセル硬直時間(秒)</summary>
    public float rollingCancelFreeze = 0.2f;
    /// <summary>転がり移動量にかける(1以上の場合は加速、1以下の場合は減速)</summary>
    public float rollingDistance = 3.0f;

    /// <summary>ノックバック中のアニメーションカーブ</summary>
    public AnimationCurve knockbackAnimationCurve;

    /// <summary>敵スキル発動時の停止時間(秒)</summary>
    public float enemySkillTime = 1.0f;

    /// <summary>攻撃の生存期間*0.5 (秒)</summary>
    public float meleeHitSpan = 0.2f;

    /// <summary>遠距離攻撃当たり時の減速時間(秒)</summary>
    public float hitSlowTime = 0.5f;

    /// <summary>遠距離攻撃当たり時の減速時の速さ</summary>
    public float hitSlowSpeed;

    /// <summary>ユニットがどのくらい散開するか</summary>
    public float unitFormationRange = 5.0f;

    /// <summary>水に落ちた時のエフェクト</summary>
    public GameObject waterWaveEffect;

    /// <summary>水エフェクト発生のインターバル</summary>
    public float waterWaveInterval = 1.0f;

    /// <summary>草に入った時のエフェクト</summary>
    public GameObject bushEffect;

    /// <summary>草エフェクト発生のインターバル</summary>
    public float bushEffectInterval = 1.0f;

    /// <summary>ユニットの移動開始時に向く時間</summary>
    public float defaultRotateTime = 0.2f;

    /// <summary>シャドウ</summary>
    public GameObject shadow;

    /// <summary>コリジョン</summary>
    public GameObject collision;

    /// <summary>Y軸のシャドウとオブジェクトの位置調整値</summary>
    public float baseOffset = 0.01f;

    /// <summary>不向きな地形での速度補正</summary>
    public float notSuitableAreaSpeed = 0.8f;
    /// <summary>適正な地形とみなす条件</summary>
    public int suitableAreaThreshold = 50;

    /// <summary>ユニットの角度がこの値以上になるときのみ、ToBase攻撃の照準を合わせる</summary>
    public float attackRangeGuardBand = 0.9f;

    /// <summary>
    /// Serializable so that deathEffect is edited inline in the inspector.
    /// </summary>
    [System.Serializable]
    public class DeathEffect
    {
        public Shader shader;
        /// <summary>
        /// The initializers 0.3 and 0.1 below apply only until the inspector stores other values.
        /// </summary>
        public float speed = 0.3f;
        public Texture2D alphaTexture;
        public Color edgeColor;
        public float edgeScale = 0.1f;
    }

    /// <summary> 汎用的に使用するデスエフェクト設定 </summary>
    public DeathEffect deathEffect;

    /// <summary>
    /// scale is a ratio. For example, a texture scale of 2 with an effect local scale of 4 gives
    /// 0.5.
    /// </summary>
    [System.Serializable]
    public class DeathEffectSet
    {
        /// <summary>華やかな専用エフェクト</summary>
        public GameObject effect;
        /// <summary>textureScale.x/effect.transform.localScale.xの値 (旧プレハブで調整した値）</summary>
        public float scale;
    }

    /// <summary>華やかなデスエフェクトセット（レアリティ毎、ユニット毎に指定可能, 指定なしなら上のデフォエフェクト）</summary>
    public DeathEffectSet[] deathEffectSet;

    /// <summary>近接攻撃被弾時のカット用エフェクト</summary>
    public GameObject meleeDamageCutEffect;

    /// <summary>遠距離攻撃被弾時のカット用エフェクト</summary>
    public GameObject rangedDamageCutEffect;

    /// <summary>範囲攻撃被弾時のカット用エフェクト</summary>
    public GameObject areaDamageCutEffect;

    /// <summary> 攻撃命令を受けて攻撃が発動するまでのボイス再生の待ち時間。AudioSource再生生成のコストや、攻撃命令音とボイスがかぶるのを避けるため。 </summary>
    public float attackVoiceDelay = 0.1f;

    /// <summary> こちらが受けた攻撃によってダメージを受けるまでのボイス再生の待ち時間。AudioSource再生生成のコストや、受けた攻撃ボイスとすぐかぶるのを避けるため。 </summary>
    public float damageVoiceDelay = 0.3f;

    /// <summary> 敵のダメージ色 </summary>
    public Color enemyDamageColor;

    /// <summary> エネチャージ開始時のエフェクトPrefab </summary>
    public GameObject dropStartEffect;

    /// <summary> エネチャージ終了時のエフェクトPrefab </summary>
    public GameObject dropEndEffect;

    /// <summary> リザルト入手の汗エフェクトPrefab </summary>
    public GameObject infoSweat;
    /// <summary> リザルト入手の汗エフェクトPrefab </summary>
    public GameObject infoSweat2;

    /// <summary> 撤退時のエフェクトPrefab </summary>
    public GameObject withdrawEffect;

    /// <summary> ミミック出現時のエフェクト </summary>
    public GameObject mimicAppear;

    /// <summary> ユニットが湧いた時に周辺に発生するエフェクト </summary>
    public GameObject entryShockwave;

    /// <summary> 転がるエフェクト </summary>
    public GameObject rollingSmoke;

    /// <summary> バフ/デバフをした対象ユニットに付けるエフェクトのリスト </summary>
    public BuffEffectSet[] buffEffects;
}
