/*
 * Controls one weapon of a unit. Fire takes master skill and attack records, and plain attacks go
 * to FireAttack: melee opens a collider window, ranged attacks spawn bullets, and area attacks
 * spawn area controllers. Skills instead apply buffs, heals, coins or base repairs to the units
 * picked by ParseTargets. A melee window stays open while LateUpdate counts lifeTime down to
 * EndAttack. During that window OnTriggerEnter calls Hit, and hitColliders lets each collider be
 * damaged once per Fire. owner and mstWeapon must be assigned before Fire. Awake loads the trail
 * and hit-effect assets through callbacks.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// 武器の制御
/// </summary>
public class WeaponController : MonoBehaviour
{
    /// <summary>弾のプレハブ</summary>
    public GameObject bullet = null;
    /// <summary>発射位置(遠距離攻撃)</summary>
    public Transform firePosition = null;
    /// <summary>軌跡プレハブの親</summary>
    public Transform trailParent = null;
    /// <summary>軌跡プレハブ名</summary>
    public string trailName = null;
    /// <summary>命中時の演出のプレハブ名</summary>
    public string hitEffectName = null;

    /// <summary>攻撃判定のコリダー</summary>
    private Collider col = null;
    /// <summary>軌跡</summary>
    private GameObject trailObject = null;
    /// <summary>攻撃中の生存時間(秒)</summary>
    private float lifeTime;
    /// <summary>複数接触を回避するため、すでに接触しているコリダーのコンテナ</summary>
    private HashSet<Collider> hitColliders = new HashSet<Collider>();
    /// <summary>ナビメッシュマスク</summary>
    private int navmeshMask;
    /// <summary>命中時の演出</summary>
    private GameObject _hitEffect = null;
    /// <summary>
    /// Fire, FireAttack, ParseTargets and Hit dereference owner without a null check. Only
    /// LateUpdate tests it.
    /// </summary>
    public UnitController owner { get; set; }

    /// <summary>スキル情報</summary>
    public MstSkill.Param mstSkill { get; private set; }
    /// <summary>攻撃情報</summary>
    public MstAttack.Param mstAttack { get; private set; }
    /// <summary>武器情報</summary>
    public MstWeapon.Param mstWeapon { get; set; }

    /// <summary> 攻撃速度補正値 </summary>
    private float attackSpeed = 1.0f;

    void Awake()
    {
        // A collider turns the weapon into a melee hitbox. A kinematic Rigidbody is ensured
        // because Unity needs one for trigger callbacks. The collider starts disabled until a
        // melee FireAttack enables it.
        col = GetComponent<Collider>();
        if (null != col)
        {
            Rigidbody rb = GetComponent<Rigidbody>();
            if (null == rb)
            {
                rb = gameObject.AddComponent<Rigidbody>();
            }

            rb.isKinematic = true;
            col.enabled = false;
        }

        // While the game is paused or nearly paused (timeScale at most 0.01), neither the trail
        // nor the hit effect is loaded, and the later effects stay null.
        if (0.01f < Time.timeScale)
        {
            // The trail loads only for weapons that have a collider, so a non-null trailObject
            // implies a non-null col, which LateUpdate relies on.
            if (null != col && null != trailParent && !string.IsNullOrEmpty(trailName))
            {
                AssetBundleController.instance.LoadAsset(
                    ResourceNames.EffectModel(trailName),
                    true,
                    obj =>
                    {
                        // this != null uses Unity's destroyed-object comparison, so a weapon
                        // destroyed before the load returns spawns no trail.
                        if (obj != null && this != null)
                        {
                            trailObject = Util.Instantiate(obj as GameObject, trailParent);
                        }
                        return null;
                    },
                    null
                );
            }

            if (!string.IsNullOrEmpty(hitEffectName))
            {
                AssetBundleController.instance.LoadAsset(
                    ResourceNames.EffectModel(hitEffectName),
                    true,
                    obj =>
                    {
                        // The prefab itself is kept, not an instance. Hit instantiates it once for
                        // each impact.
                        _hitEffect = obj as GameObject;

                        if (_hitEffect != null && this != null)
                        {
                            // Passing true includes inactive children, so every SEAudioClip in the
                            // effect is preloaded before the first hit.
                            SEAudioClip[] array = _hitEffect.GetComponentsInChildren<SEAudioClip>(true);

                            foreach (SEAudioClip clip in array)
                            {
                                PreloadAudioCache.Preload(clip);
                            }
                        }

                        return null;
                    },
                    null
                );
            }
        }
    }

    void OnDestroy()
    {
        // The trail is a separate instance made by Util.Instantiate, so it is destroyed explicitly
        // together with the weapon.
        Destroy(trailObject);
    }

    /// <summary>
    /// Syncs the trail with the hitbox state, then advances the melee countdown started by
    /// FireAttack.
    /// </summary>
    void LateUpdate()
    {
        if (trailObject != null)
        {
            // col is non-null here because the trail only loads when a collider exists.
            if (col.enabled)
            {
                trailObject.SetActive(true);
                trailObject.transform.position = trailParent.position;

                // Waking the Rigidbody added in Awake keeps the body from sleeping while the
                // hitbox is live.
                GetComponent<Rigidbody>().WakeUp();
            }
            else
            {
                trailObject.SetActive(false);
            }
        }

        // lifeTime is positive only between a melee FireAttack and EndAttack.
        if (0f < lifeTime)
        {
            // While the owner is slowed, hitSlowSpeed replaces attackSpeed as the rate. At 0 the
            // window pauses until the slow ends.
            if (owner != null && 0f < owner.hitSlowTime)
            {
                float s = UnitParam.instance.hitSlowSpeed;
                lifeTime -= Time.deltaTime * s;
            }
            else
            {
                // For example, with attackSpeed 1.5 a 0.4 s window closes after about 0.27 s of
                // real time.
                lifeTime -= Time.deltaTime * attackSpeed;
            }

            // EndAttack also resets lifeTime to 0, so the countdown stops after this frame.
            if (lifeTime <= 0f)
            {
                EndAttack();
            }
        }
    }

    // スキルの挙動、名称用文字から値取得

    bool ParseBuffType(string param, out BuffType buffType)
    {
        // An out parameter must be assigned on every path. Attack only fills the slot when false
        // is returned.
        buffType = BuffType.Attack;

        // Enum.IsDefined with a string matches member names exactly, case included. "MoveSpeed"
        // passes, while "movespeed" or "6" logs an error and returns false.
        if (Enum.IsDefined(typeof(BuffType), param))
        {
            buffType = (BuffType)Enum.Parse(typeof(BuffType), param);
        }
        else
        {
            Debug.LogError(param + " is not defined in BuffType!");
            return false;
        }

        return true;
    }

    bool ParseSkillTarget(string param, out SkillTarget skillTarget)
    {
        // Same name-only, case-sensitive check as ParseBuffType. Self is only the value left
        // behind on failure.
        skillTarget = SkillTarget.Self;

        if (Enum.IsDefined(typeof(SkillTarget), param))
        {
            skillTarget = (SkillTarget)Enum.Parse(typeof(SkillTarget), param);
        }
        else
        {
            Debug.LogError(param + " is not defined in SkillTarget!");
            return false;
        }

        return true;
    }

    bool ParseUnitTag(string param, out UnitTag tag)
    {
        // Same pattern. None is left in tag whenever the name is rejected.
        tag = UnitTag.None;

        if (Enum.IsDefined(typeof(UnitTag), param))
        {
            tag = (UnitTag)Enum.Parse(typeof(UnitTag), param);
        }
        else
        {
            Debug.LogError(param + " is not defined in UnitTag!");
            return false;
        }

        return true;
    }

    // スキルの影響がどこに及ぶかのターゲティングをここで行う

    bool ParseTargets(string paramTarget, string paramOption, out List<UnitController> targets)
    {
        // The list is created first, so callers get an empty list even when parsing fails.
        targets = new List<UnitController>();

        SkillTarget skillTarget;

        if (!ParseSkillTarget(paramTarget, out skillTarget))
        {
            return false;
        }

        // Target kinds not listed here leave the list empty but still return true.
        switch (skillTarget)
        {
            case SkillTarget.Self:
            {
                targets.Add(owner);
            }
            break;

            case SkillTarget.AllAlly:
            {
                // AllAlly passes !owner.isEnemy and AllEnemy passes owner.isEnemy to the same
                // GetUnits call, so the two differ only in that flag.
                targets.AddRange(GameController.instance.GetUnits(!owner.isEnemy));
            }
            break;

            case SkillTarget.AllEnemy:
            {
                targets.AddRange(GameController.instance.GetUnits(owner.isEnemy));
            }
            break;

            case SkillTarget.Leader:
            {
                // Without a leader the list stays empty, and the buff or heal reaches no one.
                if (GameController.instance.leader != null)
                {
                    targets.Add(GameController.instance.leader);
                }
            }
            break;

            case SkillTarget.DistanceAlly:
            {
                float distance;
                // paramOption must be a number here. Convert.ToSingle uses the invariant culture and
                // throws FormatException on non-numeric text; a null string gives 0.
                distance = System.Convert.ToSingle(paramOption, CultureInfo.InvariantCulture);

                // The radius is measured from the owner's current position. Ally and enemy use the
                // same negation pattern as AllAlly and AllEnemy.
                targets.AddRange(GameController.instance.GetNeighborUnits(owner.cachedTransform.position, distance, !owner.isEnemy));
            }
            break;

            case SkillTarget.DistanceEnemy:
            {
                float distance;
                // The conversion ignores the device locale, so "12.5" always gives 12.5.
                distance = System.Convert.ToSingle(paramOption, CultureInfo.InvariantCulture);

                targets.AddRange(GameController.instance.GetNeighborUnits(owner.cachedTransform.position, distance, owner.isEnemy));
            }
            break;

            case SkillTarget.TagAlly:
            case SkillTarget.TagEnemy:
            {
                UnitTag tag;

                // Both tag kinds read the tag name from paramOption. An unknown name aborts with
                // false, and the caller skips the skill.
                if (!ParseUnitTag(paramOption, out tag))
                {
                    return false;
                }

                // The skill kind picks the side flag: TagAlly negates owner.isEnemy and TagEnemy
                // uses it as is.
                targets.AddRange(GameController.instance.GetTagUnits(tag, (SkillTarget.TagAlly == skillTarget) ? !owner.isEnemy : owner.isEnemy));
            }
            break;
        }

        return true;
    }

    /// <summary>
    /// 攻撃
    /// </summary>
    /// <param name="target">対象座標</param>
    /// <param name="mstSkill">スキルの場合はnullでないものを渡す</param>
    /// <param name="mstAttack">攻撃情報</param>
    /// <param name="lifeTime">攻撃中の生存時間(秒)</param>
    public void Fire(Vector3 target, MstSkill.Param mstSkill, MstAttack.Param mstAttack, float lifeTime)
    {
        // mstWeapon.attackSpeed is a percentage: 150 gives 1.5, 80 gives 0.8, and 0 falls back to
        // 1.0. mstWeapon must be set before this call.
        attackSpeed = (mstWeapon.attackSpeed != 0) ? mstWeapon.attackSpeed * 0.01f : 1.0f;

        // Clearing here lets each collider be hit once per Fire, not once per weapon lifetime.
        hitColliders.Clear();

        // These are stored so that OnTriggerEnter can tell a skill from a normal attack and Hit
        // can pass this attack to WeaponHit.
        this.mstAttack = mstAttack;
        this.mstSkill = mstSkill;

        // The mask is captured now, so hits that land later use the owner's navmesh mask as it was
        // at fire time.
        navmeshMask = owner.currentNavmeshMask;

        if (null == mstSkill)
        {
            FireAttack(target, mstSkill, mstAttack, lifeTime);
            return;
        }

        switch (mstSkill.skillType)
        {
            case SkillType.Attack:
            {
                FireAttack(target, mstSkill, mstAttack, lifeTime);
            }
            break;

            case SkillType.Buff:
            {
                // Buff targeting queries GameController, so without it the buff is skipped
                // entirely.
                if (GameController.instance == null)
                {
                    break;
                }

                BuffType buffType;

                // Buff skills read param1 as the buff type, param2 as the target kind, param3 as
                // the target option, param4 as the duration and param5 as the amount.
                if (!ParseBuffType(mstSkill.param1, out buffType))
                {
                    return;
                }

                List<UnitController> targets;

                if (!ParseTargets(mstSkill.param2, mstSkill.param3, out targets))
                {
                    return;
                }

                BuffLife buffLife;
                float buffTime = 0f;

                // A BuffLife name keeps buffTime at 0. Any other text is read as seconds with
                // Time, so "5" gives an expiry of Time.time + 5.
                if (Enum.IsDefined(typeof(BuffLife), mstSkill.param4))
                {
                    buffLife = (BuffLife)Enum.Parse(typeof(BuffLife), mstSkill.param4);
                }
                else
                {
                    buffTime = System.Convert.ToSingle(mstSkill.param4, CultureInfo.InvariantCulture);

                    buffLife = BuffLife.Time;
                }

                // "20%" gives isRate true and buffRate 20, while "15" gives false and 15. The
                // percent sign is stripped before conversion.
                bool isRate = mstSkill.param5.EndsWith("%");
                float buffRate = System.Convert.ToSingle(mstSkill.param5.Replace("%", string.Empty), CultureInfo.InvariantCulture);

                foreach (UnitController unit in targets)
                {
                    // The expiry is passed as an absolute game time, not as a duration.
                    unit.Buff(buffType, buffRate, isRate, buffLife, Time.time + buffTime, owner);

                    // The skill hit effect is spawned under each buffed unit's transform when the
                    // owner has a skill motion.
                    GameObject skillHitEffect = (owner.skillMotion == null) ? null : owner.skillMotion.skillHitEffect;

                    if (skillHitEffect != null)
                    {
                        Util.Instantiate(skillHitEffect, unit.cachedTransform);
                    }
                }
            }
            break;

            case SkillType.Heal:
            {
                int index;
                // Heal skills read param1 as the target kind, param2 as the option, param3 as the
                // amount and param4 as the index. A non-integer index becomes 0.
                if (!int.TryParse(mstSkill.param4, out index))
                {
                    index = 0;
                }

                bool healRate = mstSkill.param3.EndsWith("%");
                // The amount follows the same percent rule as buffs: "30%" gives a rate of 30, and
                // "100" gives a flat 100.
                float healValue = System.Convert.ToSingle(mstSkill.param3.Replace("%", string.Empty), CultureInfo.InvariantCulture);

                List<UnitController> targets;

                if (!ParseTargets(mstSkill.param1, mstSkill.param2, out targets))
                {
                    return;
                }

                foreach (UnitController unit in targets)
                {
                    unit.HealSkill(healRate, healValue, index);
                }
            }
            break;

            case SkillType.Sacrifice:
            {
            }
            break;

            case SkillType.DropCrystal:
            {
                int amount;
                // param1 is the coin count. Non-integer text becomes 0, and 0 or a negative count
                // scatters nothing. "12" scatters 12 coins at the owner.
                if (!int.TryParse(mstSkill.param1, out amount))
                {
                    amount = 0;
                }

                if (0 < amount)
                {
                    CoinController.instance.ScatterCoin(amount, owner.cachedTransform.position);
                }
            }
            break;

            case SkillType.Repair:
            {
                // Repair skills read param1 as the target kind, param2 as the amount and param3 as
                // the index. An unknown target name aborts the skill.
                SkillTarget skillTarget;

                if (!ParseSkillTarget(mstSkill.param1, out skillTarget))
                {
                    return;
                }

                int index;
                if (!int.TryParse(mstSkill.param3, out index))
                {
                    index = 0;
                }

                bool healRate = mstSkill.param2.EndsWith("%");
                float healValue = System.Convert.ToSingle(mstSkill.param2.Replace("%", string.Empty), CultureInfo.InvariantCulture);

                Transform destinationBase = null;
                // AllAlly and AllEnemy keep this 10000 range as their distance limit.
                float distance = 10000;

                // Self, Leader and the tag kinds set no base, so Repair does nothing for them.
                switch (skillTarget)
                {
                    case SkillTarget.AllAlly:
                        // AllAlly picks playerDestinationForLineDefense for an enemy owner and
                        // enemyDestination otherwise. AllEnemy swaps the two.
                        if (owner.isEnemy)
                        {
                            destinationBase = Map.instance.playerDestinationForLineDefense;
                        }
                        else
                        {
                            destinationBase = Map.instance.enemyDestination;
                        }

                        break;

                    case SkillTarget.AllEnemy:
                        if (owner.isEnemy)
                        {
                            destinationBase = Map.instance.enemyDestination;
                        }
                        else
                        {
                            destinationBase = Map.instance.playerDestinationForLineDefense;
                        }

                        break;

                    // The distance kinds choose bases like AllAlly and AllEnemy, but also replace
                    // the range.
                    case SkillTarget.DistanceAlly:
                        distance = System.Convert.ToSingle(mstSkill.param2, CultureInfo.InvariantCulture);

                        if (owner.isEnemy)
                        {
                            destinationBase = Map.instance.playerDestinationForLineDefense;
                        }
                        else
                        {
                            destinationBase = Map.instance.enemyDestination;
                        }

                        break;

                    case SkillTarget.DistanceEnemy:
                        distance = System.Convert.ToSingle(mstSkill.param2, CultureInfo.InvariantCulture);

                        if (owner.isEnemy)
                        {
                            destinationBase = Map.instance.enemyDestination;
                        }
                        else
                        {
                            destinationBase = Map.instance.playerDestinationForLineDefense;
                        }

                        break;
                }

                // 候補の場所を算出したら
                // 位置がきちんと設定されていて
                if (destinationBase != null)
                {
                    // 更にそこに耐久オブジェクトがあれば
                    BreakableObject breakableObject = destinationBase.GetComponent<BreakableObject>();

                    // 決めた距離よりも近ければ拠点オブジェクトに対して発動する
                    if (breakableObject != null && Vector3.Distance(breakableObject.cachedTransform.position, owner.cachedTransform.position) < distance)
                    {
                        // The base is healed only when it carries a BreakableObject strictly
                        // closer than the range.
                        breakableObject.HealSkill(healRate, healValue, index);
                    }
                }
            }
            break;
        }
    }

    /// <summary>
    /// 攻撃発動
    /// </summary>
    /// <param name="target">対象座標</param>
    /// <param name="mstSkill">スキルの場合は渡す</param>
    /// <param name="mstAttack">攻撃情報</param>
    /// <param name="lifeTime">攻撃中の生存時間(秒)</param>
    private void FireAttack(Vector3 target, MstSkill.Param mstSkill, MstAttack.Param mstAttack, float lifeTime)
    {
        bool isSkill = (null != mstSkill);

        // Skills fire the owner's skillMotion.skillBullet, and other attacks fire this weapon's
        // bullet. A skill without a skill motion gets null, which logs an error for ranged and
        // area types.
        GameObject bullet = (isSkill) ? ((null == owner.skillMotion) ? null : owner.skillMotion.skillBullet) : this.bullet;

        switch (mstAttack.attackType)
        {
            case AttackType.Melee:
            //近距離物理攻撃
            {
                // Melee needs a collider. Without one there is no hitbox and no countdown.
                if (null != col)
                {
                    col.enabled = true;

                    // LateUpdate counts this down and calls EndAttack when it reaches 0.
                    this.lifeTime = lifeTime;
                }
            }
            break;

            // ToBase shares the ranged path, and the bullet controller receives the target point.
            case AttackType.ToBase:
            case AttackType.Ranged:
            //遠距離攻撃
            {
                if (null != bullet)
                {
                    // The bullet is a standalone instance with no parent, so it keeps moving
                    // independently of the weapon.
                    GameObject bulletObject = UnityEngine.Object.Instantiate(bullet);
                    Transform bulletTransform = bulletObject.transform;

                    // 発射点（弾発生位置）が存在したら発射点Transformから開始
                    if (null != firePosition)
                    {
                        bulletTransform.position = firePosition.position;
                        bulletTransform.rotation = firePosition.rotation;
                    }
                    else // なければユニット開始
                    {
                        bulletTransform.position = transform.position;
                        bulletTransform.rotation = transform.rotation;
                    }

                    // Copying the layer makes the bullet follow the same layer-based collision
                    // rules as the weapon.
                    bulletObject.layer = gameObject.layer;     //新しく制作した弾に同じLayerを付ける

                    BulletController controller = bulletObject.GetComponent<BulletController>();
                    if (controller == null)
                    {
                        Debug.LogError("BulletController is not found in " + bullet.name);
                        return;
                    }

                    // The bullet gets this weapon, the target point and the skill flag.
                    controller.Fire(this, target, isSkill);
                }
                else
                {
                    Debug.LogError("bullet is not found in " + gameObject.name);
                }
            }
            break;

            case AttackType.Area:                           //地面範囲攻撃
            {
                if (null != bullet)
                {
                    UnityEngine.NavMeshHit hit;

                    Vector3 areaAttackPos = target;

                    // The search covers all areas (mask -1) within 10 units. On success the point
                    // snaps to the navmesh, for example a target 3 units above ground drops to the
                    // ground, and on failure the raw target is used.
                    if (UnityEngine.NavMesh.SamplePosition(areaAttackPos, out hit, 10, -1))
                    {
                        areaAttackPos = hit.position;
                    }

                    GameObject bulletObject = UnityEngine.Object.Instantiate(bullet);
                    bulletObject.transform.position = areaAttackPos;
                    // The area takes the owner's facing, not the weapon's.
                    bulletObject.transform.rotation = owner.cachedTransform.rotation;

                    bulletObject.layer = gameObject.layer;     //新しく制作した弾に同じLayerを付ける

                    AreaAttackController controller = bulletObject.GetComponent<AreaAttackController>();
                    if (controller == null)
                    {
                        Debug.LogError("AreaAttackController is not found in " + bullet.name);
                        return;
                    }

                    controller.Fire(this, isSkill);
                }
                else
                {
                    Debug.LogError("bullet is not found in " + gameObject.name);
                }
            }
            break;

            case AttackType.AreaSelf:                   //自己中心範囲攻撃
            {
                if (null != bullet)
                {
                    Vector3 selfAttackPos = owner.cachedTransform.position;

                    // The spawn position is overwritten right after, so the area starts exactly at
                    // the owner's position at fire time.
                    GameObject bulletObject = Util.RootEffectInstantiate(bullet, owner.cachedTransform);
                    bulletObject.transform.position = selfAttackPos;        //生成時の座標を上書きする
                    bulletObject.layer = gameObject.layer;                  //新しく制作した弾に同じLayerを付ける

                    AreaAttackController controller = bulletObject.GetComponent<AreaAttackController>();

                    if (controller == null)
                    {
                        Debug.LogError("AreaAttackController is not found in " + bullet.name);
                        return;
                    }

                    // No target point is passed, because the attack is centred on the owner.
                    controller.Fire(this, isSkill);
                }
                else
                {
                    Debug.LogError("bullet is not found in " + gameObject.name);
                }
            }
            break;
        }
    }

    /// <summary>
    /// 攻撃終了
    /// </summary>
    public void EndAttack()
    {
        // This is safe to call on weapons without a collider. Zeroing lifeTime stops the
        // LateUpdate countdown, so calling it early ends a melee window at once.
        if (null != col)
        {
            col.enabled = false;
        }

        lifeTime = 0;
    }

    /// <summary>
    /// 攻撃対象にコリダーが衝突したとき
    /// </summary>
    void OnTriggerEnter(Collider collider)
    {
        // The skill flag comes from the mstSkill stored by the most recent Fire.
        Hit(collider, (mstSkill != null));
    }

    public void Hit(Collider collider, bool isSkill)
    {
        // The push direction runs from the weapon's position toward the struck collider's
        // position.
        Vector3 totu = transform.position;
        Vector3 atari = collider.transform.position;
        GameObject atariObj = collider.transform.gameObject;

        // 物理リアクション
        Rigidbody rigidbody = atariObj.GetComponentInChildren<Rigidbody>();

        // Only non-kinematic bodies react. This runs on every contact, before the duplicate check,
        // so repeated contacts push again.
        if (null != rigidbody && !rigidbody.isKinematic)
        {
            // The push starts at 1.5 along the weapon-to-target line and adds 1 to 1.5 upward.
            Vector3 direction = (atari - totu).normalized * 1.5f;
            direction += Vector3.up * UnityEngine.Random.Range(1.0f, 1.5f);
            Vector3 right = Vector3.Cross(direction, Vector3.up);
            // This integer Range returns -1, 0 or 1, so the sideways vector is flipped on two of
            // three hits.
            if (0 != UnityEngine.Random.Range(-1, 2))
            {
                right *= -1.0f;
            }

            // The side vector is flattened, and then half of its unit length is added, which tilts
            // the push sideways.
            right.y = 0;

            direction += right.normalized * 0.5f;
            // After normalizing, the impulse has a random length between 4.5 and 6.5.
            direction.Normalize();
            direction *= UnityEngine.Random.Range(4.5f, 6.5f);
            rigidbody.AddForce(direction, ForceMode.Impulse);

            // The spin is random around X and Z, each between 0 and 1, with none around Y.
            Vector3 rot = new Vector3(UnityEngine.Random.Range(0.0f, 1.0f), 0, UnityEngine.Random.Range(0.0f, 1.0f));
            rigidbody.AddTorque(rot, ForceMode.Impulse);
        }

        // Damage and effects happen only on the first contact with each collider since the last
        // Fire.
        if (!hitColliders.Contains(collider))
        {
            hitColliders.Add(collider);

            // isHit defaults to true, so colliders with neither a unit nor a breakable still get
            // the hit effect.
            bool isHit = true;

            // A unit is looked for first, so a collider under both a UnitController and a
            // BreakableObject is treated as a unit.
            UnitController target = Util.FindComponentInParents<UnitController>(collider.transform);
            if (target != null)
            {
                // The navmesh mask passed here is the one captured at Fire, not the owner's
                // current mask.
                isHit = owner.WeaponHit(mstAttack, isSkill, target, navmeshMask);
            }
            else
            {
                // 砲台を攻撃できる仕組み
                BreakableObject breakable = Util.FindComponentInParents<BreakableObject>(collider.transform);
                if (breakable != null)
                {
                    isHit = owner.WeaponHit(mstAttack, isSkill, breakable);
                }
            }

            // Skills use the owner's skillHitEffect, and other attacks use the prefab loaded in
            // Awake, which can still be null.
            GameObject hitEffect = isSkill ? ((owner.skillMotion == null) ? null : owner.skillMotion.skillHitEffect) : _hitEffect;

            if (hitEffect != null)
            {
                if (isHit)
                {
                    GameObject hitEffectObject = Util.RootEffectInstantiate(hitEffect, owner.cachedTransform);

                    // The effect is moved to the struck collider's position and rotation,
                    // overriding where it was spawned.
                    hitEffectObject.transform.position = collider.transform.position;
                    hitEffectObject.transform.rotation = collider.transform.rotation;
                }
            }
        }
    }
}
