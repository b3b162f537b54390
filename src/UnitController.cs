/*
 * Drives one battle unit in a Unity scene. Initialize builds the model, weapons and collision,
 * then derives attack and skill reach, stats, terrain costs and resistances. Update then runs a
 * per-frame state machine that picks targets, steers a NavMeshAgent and starts the attack, skill,
 * rolling and knockback coroutines. An attack flows from AttackTo into AttackAction, which fires
 * the weapons on authored frames; WeaponHit on the attacker calls CalcDamage, Damage and Knockback
 * on the target. Timed buffs and passive buffs sit in lists and are folded into stats on every
 * read. Until Initialize or InitializeForPreview runs, state stays Initialize and Update returns
 * early.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class UnitController : UnitControllerBase, IDamageable
{
	/// <summary>
	/// Unit lifecycle states. Update runs target search and movement only in Idle and Walk. It
	/// returns early in Initialize, Preview and Dead, and the coroutines own the other states until
	/// they hand back to Idle.
	/// </summary>
	public enum State
	{
		Initialize,
		Idle,
		Walk,
		Attack,
		Skill,
		Hold,
		Rolling,
		Knockback,
		Dead,
		Withdraw,
		WithdrawSkill,
		Enter,
		Preview,
	}
	/// <summary>
	/// Guards the random skill roll in HateUpdate. A failed roll sets _attack, and no new roll
	/// happens until AttackTo finishes and resets it to _default, so a unit rolls once per attack
	/// cycle rather than once per frame.
	/// </summary>
	public enum _ReserveAS
	{
		_default,
		_attack,
	}
	public State state { get; private set; }
    
	public bool isUserControlled { get; set; }
	public bool isLeader { get { return GameController.instance.leader == this; } }
	public bool isAutoMove { get; set; }
    
	public Vector3 formation { get; set; }
    
	/// <summary>
	/// Dead by either route: hp at or below zero, or state Dead. Withdraw sets state Dead without
	/// touching hp, so withdrawn units also count as dead for targeting and buff expiry.
	/// </summary>
	public bool isDead
	{
		get
		{
			return hp <= 0 || state == State.Dead;
		}
	}
	
    public int     enemyId { get; set; }
	/// <summary>
	/// The leader's CrystalCost buffs lower every unit's cost, because CalcBuffedParam subtracts
	/// for that buff type. Example: baseCost 10 and a 20 percent CrystalCost buff on the leader
	/// gives 10 - 2 = 8; with no leader the raw baseCost is returned.
	/// </summary>
	public int     cost
	{
		get
		{
			UnitController leader = GameController.instance.leader;
			if (leader != null)
				return leader.CalcBuffedParam(baseCost, BuffType.CrystalCost);
            
			return baseCost;
		}
	}
	public Vector3 enemyAreaCenter { get; set; }
    
	[SerializeField]
	private TweenScale modelTween;
	[SerializeField]
	private float enemyAreaRadius;
	[SerializeField]
	private GameObject moveAnchor;
	[SerializeField]
	private GameObject moveNull;
    
	/// <summary>
	/// Fetched in Awake. Most movement keeps updatePosition false and turns it on only around
	/// explicit Move calls, so the transform is moved deliberately rather than by the agent's own
	/// steering.
	/// </summary>
	private NavMeshAgent agent;
	private Vector3      prevPos;
	private Renderer     shadowRenderer;
    
	public IDamageable attackTarget { get; private set; }
    
	public int currentNavmeshMask { get; private set; }
	/// <summary>
	/// knockbackPoint adds up the knockback of each hit. Once it reaches the buffed
	/// maxKnockbackPoint, Knockback starts _Knockback, which resets it to zero.
	/// </summary>
	private int maxKnockbackPoint;
	private int knockbackPoint;
	private int baseCost;
	private int baseUnitAttack;
	private int baseAvatarAttack;
	private int baseDefense;
    
	/// <summary>
	/// Set when an attack ends. isAutoMoveEnable lets the leader auto-move only while this equals
	/// attackTarget.
	/// </summary>
	private IDamageable chaseTarget;
	/// <summary>
	/// The nearest unit that recently damaged this non-leader unit. SelfSearchAttackTarget clears
	/// it while it searches and restores it only when nothing else is found, so the unit keeps
	/// answering an attacker that is out of its normal search.
	/// </summary>
	private IDamageable threatTarget;
	private UnitControllerBase skillModel;
	/// <summary>
	/// buffs holds timed or owner-bound modifiers from Buff; passiveBuffs holds
	/// PassiveSkillBuffData attached from outside; effectStack reference-counts one visual effect
	/// per passive effect id.
	/// </summary>
	private List<BuffData> buffs = new List<BuffData>();
	private List<PassiveSkillBuffData> passiveBuffs = new List<PassiveSkillBuffData>();
	private List<EffectStack> effectStack = new List<EffectStack>();
    
	public int level { get; private set; }
	public int maxHP { get; private set; }
	public int hp
	{
		get;
		set;
	}
	public int meleeResist { get; private set; }
	public int rangeResist { get; private set; }
	public int areaResist { get; private set; }
    
	/// <summary>
	/// rollingWindow allows a roll to interrupt the current attack right away. rollingRequestWindow
	/// opens after the first hit frame so that a roll asked for earlier is queued instead.
	/// requestRolling and its direction are retried by Update every frame.
	/// </summary>
	private bool     rollingWindow;
	private bool     rollingRequestWindow;
	private bool     requestUIAttack;
	private bool     requestRolling;
	private Vector2  requestRollingDirection;
	private bool     receiveTap;
	private _ReserveAS _Reserve;
	
	/// <summary>
	/// attackableTime is the earliest time the next attack may start. attackReleaseTime is when the
	/// idle pose after an attack ends, and AttackTo waits on it before it releases the unit.
	/// </summary>
	private float    attackableTime;
	private float    attackReleaseTime;
	/// <summary>
	/// reserveSuicide and reserveSuicideAfterSkill make the unit kill itself through Damage, either
	/// at once or after SkillTo ends. reserveSkill makes Update or AttackTo call FireSkill once
	/// CanFireSkill passes.
	/// </summary>
	private bool     reserveSuicide;
	private bool     reserveSkill;
	private bool     reserveSuicideAfterSkill;
	private bool     canReserveSkill = true;
	/// <summary>
	/// Grows by deltaTime on every active frame. Enemies may fire a skill only once it reaches
	/// enemySkillTime times their buffed skill cost.
	/// </summary>
	private float    skillCount;
	private int      animationCount;
	private float    waterWaveCount;
	private float    bushEffectCount;
	
	private float moveLength;
	private float walkableTime;

	private GameObject dropStartEffect;
	private GameObject infoSweat;
	private GameObject infoSweat2;

	/// <summary>
	/// These grow only while GameController is InGame. They are compared with mstUnitAi.notMoveTime
	/// and notAttackTime so that a unit holds still or holds fire for a set time after the battle
	/// begins.
	/// </summary>
	private float fNotMoveTime_Current;
	private float fNotAttackTime_Current;
	private bool isJumping;
	private GameObject model;
	private GameObject navMeshObstacle;
	/// <summary>
	/// Hate reaches 1 when a HateUpdate condition is met and then triggers the configured hate
	/// action. HateCountUp is the elapsed-time counter for the Time hate type.
	/// </summary>
	private float Hate;
	private float HateCountUp;
	/// <summary>
	/// Multiplier on the agent's move speed. SetDestination sets it from its gain argument, and it
	/// also sets the run clip's playback speed, with a floor of 0.75.
	/// </summary>
	private float speedGain = 1f;
	/// <summary>
	/// The updateCount last handled by TickTackPassiveBuff, so several calls with the same count
	/// apply the heal or poison only once.
	/// </summary>
	private int m_ChkTickTackPassiveBuff = -1;
    
	//速度
	public float directAttackRate
	{
		// Unbuffed attack divided by the attack wait, with the wait clamped to at least 1.
		// Example: 120 + 30 with wait 0.5 divides by 1 and gives 150; with wait 3 it gives 50.
		get { return ( baseUnitAttack + baseAvatarAttack ) / Mathf.Max( 1.0f, mstAttack.wait ); }
	}
	//攻撃力
	public int attack {
		get {
			// Passive skills apply first, then timed buffs. Example: base 100 with a passive +10
			// percent gives 110, and a flat +20 buff then gives 130.
			return CalcBuffedParam( CalcPassiveBuffParam( baseUnitAttack + baseAvatarAttack, PassiveSkillType.Attack ), BuffType.Attack );
		}
	}
	//防御力
	public int defense {
		get {
			return CalcBuffedParam( CalcPassiveBuffParam( baseDefense, PassiveSkillType.Defense ), BuffType.Defense );
		}
	}
	/// <summary>
	/// Unbuffed terrain costs. Index 0 to 5 matches layer minus NAVMESH_PLAIN in
	/// GetNavmeshLayerCost.
	/// </summary>
	public int basePlain { get { return navmeshLayerCost[0]; } }
	public int baseWasteland { get { return navmeshLayerCost[1]; } }
	public int baseDesert { get { return navmeshLayerCost[2]; } }
	public int baseWater { get { return navmeshLayerCost[3]; } }
	public int baseBush { get { return navmeshLayerCost[4]; } }
	public int baseAir { get { return navmeshLayerCost[5]; } }
    
	/// <summary>
	/// Filled once in Initialize from the unit, the weapon and each avatar part. Buffs are applied
	/// only when the values are read through GetNavmeshLayerCost.
	/// </summary>
	private int[] navmeshLayerCost = new int[6];
    
	public StageMovie spawnMovie { get; set; }
	public StageMovie despawnMovie { get; set; }
	public float visualContactLength { get; set; }
	public StageMovie visualContactMovie { get; set; }
	public float blusterApproach { get; set; }
	public string bluster { get; set; }
	public float blusterTime { get; set; }
	public string partingShot { get; set; }
	public float partingShotTime { get; set; }
	/// <summary>
	/// Set only on LineDefense maps: the enemy destination for enemies and the line-defense player
	/// destination for everyone else. Movement and ToIdle steer toward it there.
	/// </summary>
	public Vector3 L_diffence_Target { get; set; }
    
	private GameObject currentBuffEffect;
	/// <summary>
	/// Start of a summon's lifetime. Update withdraws a summon once withdrawTime seconds have
	/// passed since this time.
	/// </summary>
	private float summonedTime;
    
	//受け取っているパッシブスキルを保持しておくためのリスト
	public List<PassiveSkillBuffData> ReceivePassiveSkill{
		get{ return passiveBuffs; }
	}

	/// <summary>
	/// Requires a Map and a positive move speed. A leader qualifies only while its chase target is
	/// the current attack target; other units qualify whenever the first two hold.
	/// </summary>
	public bool isAutoMoveEnable
	{
		get
		{
			return Map.instance != null && (!isLeader || (chaseTarget != null && chaseTarget == attackTarget)) && 0 < mstUnit.moveSpeed;
		}
	}
    
	private bool isAutoBattle
	{
		get
		{
			return Map.instance != null && (Map.instance.mapType == MapType.Boss || Map.instance.mapType == MapType.NormalRaid || Map.instance.mapType == MapType.MultiRaid || Map.instance.mapType == MapType.TeamBattle );
		}
	}
	
	/// <summary>
	/// On Normal, BattleRoyal and Movie maps only NPCs, enemies and summons fire skills
	/// automatically, and player units wait for ReserveSkill. On any other map type, or with no
	/// Map, every unit does.
	/// </summary>
	private bool isAutoSkill
	{
		get
		{
			if ( Map.instance != null )
			{
				if( Map.instance.mapType == MapType.Normal || Map.instance.mapType == MapType.BattleRoyal || Map.instance.mapType == MapType.Movie )
				{
					if( isNpc || isEnemy || mstUnit.type == UnitType.Summon )
					{
						return true;
					}
					else
					{
						return false;
					}
				}
			}

			return true;
		}
	}

	/// <summary>
	/// Cleared by FireSkill and Withdraw. While it is false, Update withdraws a summon and
	/// CanFireSkill refuses.
	/// </summary>
	public bool GetCanReserveSkill()
	{
		return canReserveSkill;
	}

	public void SetCanReserveSkill(bool f)
	{
		canReserveSkill = f;
		return;
	}

    
	/// <summary>
	/// attackRange starts at 1.5 until EquipWeapon replaces it. enemyAreaCenter records the spawn
	/// point as the centre of an enemy's random walk.
	/// </summary>
	private void Awake()
	{
		attackRange = 1.5f;
		state       = State.Initialize;
        
		agent                = GetComponent<NavMeshAgent>();
		prevPos              = transform.position;
		enemyAreaCenter = prevPos;
	}
    
	/// <summary>
	/// Adds a root-motion clip to moveAnchor so it can be sampled apart from the body animation.
	/// Clips that do not loop are set to ClampForever, so sampling past their end keeps the final
	/// offset instead of snapping back.
	/// </summary>
	protected void AddMoveClip(AnimationClip clip, string clipName = null)
	{
		if (clip != null)
		{
			AnimationState anim;
			if (clipName == null)
			{
				moveAnchor.GetComponent<Animation>().AddClip(clip, Util.ClipName(clip));
				anim = moveAnchor.GetComponent<Animation>()[Util.ClipName(clip)];
			}
			else
			{
				moveAnchor.GetComponent<Animation>().AddClip(clip, clipName);
				anim = moveAnchor.GetComponent<Animation>()[clipName];
			}
			if (anim.wrapMode != WrapMode.Loop)
				anim.wrapMode = WrapMode.ClampForever;
		}
	}
    
	/// <summary>
	/// Builds the visual unit and sets the fields that later setup reads: model, rightWeapon,
	/// leftWeapon, cameraRoot, shadowRenderer, hitCollision and the optional navMeshObstacle. A
	/// head item is attached to a "head_item" bone or destroyed if there is none.
	/// </summary>
	private void InstantiateModel(GameObject _model, GameObject _rightWeapon, GameObject _leftWeapon, EquipMeshRoot _head, GameObject[] _clothes)
	{
		GameObject headItem = null;
		if (_head != null)
			headItem = Object.Instantiate<GameObject>(_head.m_SingleMesh);
		//
		CharacterMeshRoot meshRoot = null;
		GameObject model = Util.Instantiate(_model, modelTween.transform);

		MeshLink body = model.GetComponentInChildren<MeshLink>();
		if (body != null)
		{
			body.m_EquipMeshes = _clothes;
			if (_head == null)
				body.m_HiddenSurfaces = null;
			else
				body.m_HiddenSurfaces = _head.m_HiddenSurfaces;
			// Clothes are merged into the body mesh, and surfaces the head item hides are skipped.
			// The returned root supplies the collision and obstacle settings used below.
			meshRoot = body.BuildMesh();
		}

		if (headItem != null)
		{
			Transform headTransform = Util.FindInChildren(this.transform, "head_item");
            
			if (headTransform != null)
			{
				headItem.transform.parent = headTransform;
				headItem.transform.localPosition = Vector3.zero;
				headItem.transform.localRotation = Quaternion.identity;
			}
			else
			{
				Object.Destroy(headItem);
			}
		}
        
		rightWeapon = null;
		leftWeapon  = null;
		if (_rightWeapon != null)
		{
			// Weapons go on an "_M" hand bone when present and fall back to the plain bone; with
			// neither bone the weapon is not created and its field stays null.
			Transform rightWeaponTransform = Util.FindInChildren(this.transform, "R_item_M");
			if (rightWeaponTransform == null)
				rightWeaponTransform = Util.FindInChildren(this.transform, "R_item");

			if (rightWeaponTransform != null)
				rightWeapon = InstantiateWeapon(_rightWeapon, rightWeaponTransform).gameObject;
		}
		if (_leftWeapon != null)
		{
			Transform leftWeaponTransform = Util.FindInChildren(this.transform, "L_item_M");
			if (leftWeaponTransform == null)
				leftWeaponTransform = Util.FindInChildren(this.transform, "L_item");

			if (leftWeaponTransform != null)
				leftWeapon = InstantiateWeapon(_leftWeapon, leftWeaponTransform).gameObject;
		}

		{
			Transform cameraRootTransform =  Util.FindInChildren(transform, "Camera");
			if (cameraRootTransform != null)
			{
				cameraRoot = cameraRootTransform.gameObject;
				cameraRoot.AddComponent<AnimationLatch>().enabled = false;
			}
		}

		Transform rootTransform = Util.FindInChildren(transform, "root");
		if (rootTransform == null)
			rootTransform = transform;
        
		// Shadow and hit collision are parented to the "root" bone, or to the unit itself, so that
		// they follow the animated body.
		GameObject go = Util.Instantiate(UnitParam.instance.shadow, rootTransform );
		shadowRenderer = go.GetComponent<Renderer>();
        
		go = Util.Instantiate(UnitParam.instance.collision, rootTransform);
		hitCollision = go.GetComponent<Collider>();

		if (meshRoot != null)
		{
			go.transform.localPosition = meshRoot.m_CollisionOffset;
			go.transform.localScale = meshRoot.m_CollisionScale;
			// A carving obstacle is added for large bodies, and walkableMask is set to 0 on this
			// unit's agent.
			if (meshRoot.m_UseNavMeshObstacle)
			{
				navMeshObstacle = new GameObject("NavMeshObstacle");
				navMeshObstacle.transform.parent = this.transform;
				navMeshObstacle.transform.localPosition = meshRoot.m_NavMeshObstacleOffset;
				navMeshObstacle.transform.localRotation = Quaternion.identity;
				navMeshObstacle.transform.localScale = meshRoot.m_NavMeshObstacleScale;

				NavMeshObstacle obstacle = navMeshObstacle.AddComponent<NavMeshObstacle>();
				obstacle.height = meshRoot.m_NavMeshObstacleHeight;
				obstacle.radius = meshRoot.m_NavMeshObstacleRadius;
				obstacle.carving = true;
				agent.walkableMask = 0;
			}
		}

		this.model = model;
	}

	/// <summary>
	/// Registers root-motion clips for every attack and skill animation on moveAnchor and copies
	/// the entry unit's speech lines and timing. It runs after BaseInitialize in both setup paths.
	/// </summary>
	public void InitializeFinish()
	{
		for (int i = 0; i < attackMotion.attack.Length; i++)
			AddMoveClip(attackMotion.attack[i].clipNull);
		if (skillMotion.skill != null)
			AddMoveClip(skillMotion.skill.clipNull);
		if (skillMotion.skillCutin != null)
			AddMoveClip(skillMotion.skillCutin.clipNull);

		if (entryUnit != null)
		{
			blusterApproach = entryUnit.blusterApproach;
			bluster = entryUnit.bluster;
			blusterTime = entryUnit.blusterTime;
			partingShot = entryUnit.partingShot;
			partingShotTime = entryUnit.partingShotTime;
		}
	}

	/// <summary>
	/// Sets level, maxHP, knockback threshold and base unit attack for a level. Knockback and
	/// attack are interpolated between the master minimum and maximum by PlayerUtils.LerpByLevel.
	/// </summary>
	public void LevelSet(int _lvl)
	{
		int _maxHP, limitBreakLevel, clippedLevel, maxLevel;

		PlayerUtils.UnitLevelCorrelatedParameters( entryUnit.mst_id, _lvl, entryUnit.LevelClip, out maxLevel, out limitBreakLevel, out _maxHP, out clippedLevel);

		level = clippedLevel;
		maxHP = _maxHP;
		maxKnockbackPoint =
			PlayerUtils.LerpByLevel(mstUnit.kp, mstUnit.maxKp, _lvl, entryUnit.limitBreakLevel, entryUnit.LevelClip);

		baseUnitAttack =
			PlayerUtils.LerpByLevel(mstUnit.attack, mstUnit.maxAttack, _lvl, entryUnit.limitBreakLevel, entryUnit.LevelClip);
	}

	//初期化時をスキップした状態でHPの初期化だけ行う
	public void InitHP( int _hp )
	{
		hp = _hp;
		if ( hp <= 0 )
		{
			hp = 0;
			state = State.Dead; // 最初から体力がゼロの時の補正
			agent.updatePosition = false;
			agent.updateRotation = false;
			this.hitCollision.enabled = false;
			gameObject.SetActive( false );
		}
	}
    
	/// <summary>
	/// Derives attackRange and skillRange from the weapon and the attack type. Melee reach is
	/// measured from the animations with a 0.2 margin, then scaled by size / 100. Example: reaches
	/// 1.4 and 1.8 at size 120 give max(1.2, 1.6) x 1.2 = 1.92. AreaSelf uses the bullet collider
	/// size, and other types keep the weapon's range.
	/// </summary>
	private void EquipWeapon(MstWeapon.Param _mstWeapon)
	{
		attackRange = _mstWeapon.range;
		if (mstAttack != null)
		{
			switch (mstAttack.attackType)
			{
			case AttackType.Melee:
			{
				attackRange = 0f;
				for (int i = 0; i < attackMotion.attack.Length; i++)
				{
					attackRange = Mathf.Max(attackRange, CalculateRange(mstAttack, attackMotion.attack[i]) - 0.2f);
				}
				attackRange *= mstUnit.size * 0.01f;
				break;
			}
			case AttackType.AreaSelf:
			{
				WeaponController w = null;
				if (rightWeapon != null)
					w = rightWeapon.GetComponent<WeaponController>();
				if (leftWeapon != null && w == null)
					w = leftWeapon.GetComponent<WeaponController>();

				if (w != null && w.bullet != null)
				{
					if (w.bullet.GetComponent<BoxCollider>() != null)
					{
						// For a box the whole diagonal length is used; spheres and capsules use
						// the radius, then everything is scaled by unit size.
						attackRange = w.bullet.GetComponent<BoxCollider>().size.magnitude;
					}
					else if (w.bullet.GetComponent<SphereCollider>() != null)
					{
						attackRange = w.bullet.GetComponent<SphereCollider>().radius;
					}
					else if (w.bullet.GetComponent<CapsuleCollider>() != null)
					{
						attackRange = w.bullet.GetComponent<CapsuleCollider>().radius;
					}
					attackRange *= mstUnit.size * 0.01f;
				}
				break;
			}
			}
		}

		// Same rule for the skill: melee reach is measured from the skill animation, AreaSelf from
		// skillBullet's collider. A missing animation logs an error and leaves the weapon range in
		// place.
		skillRange = _mstWeapon.range;
		if (mstSkillAttack != null)
		{
			switch (mstSkillAttack.attackType)
			{
			case AttackType.Melee:
				if (skillMotion == null || skillMotion.skill == null)
				{
					Debug.LogError("Skill Animation is not found!");
				}
				else
				{
					skillRange = CalculateRange(mstSkillAttack, skillMotion.skill) - 0.2f;
					skillRange *= mstUnit.size * 0.01f;
				}
				break;
			case AttackType.AreaSelf:
				if (skillMotion == null || skillMotion.skill == null || skillMotion.skillBullet == null)
				{
					Debug.LogError("Skill Animation is not found!");
				}
				else
				{
					if (skillMotion.skillBullet.GetComponent<BoxCollider>() != null)
					{
						skillRange = skillMotion.skillBullet.GetComponent<BoxCollider>().size.magnitude;
					}
					else if (skillMotion.skillBullet.GetComponent<SphereCollider>() != null)
					{
						skillRange = skillMotion.skillBullet.GetComponent<SphereCollider>().radius;
					}
					else if (skillMotion.skillBullet.GetComponent<CapsuleCollider>() != null)
					{
						skillRange = skillMotion.skillBullet.GetComponent<CapsuleCollider>().radius;
					}
					skillRange *= mstUnit.size * 0.01f;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Measures how far ahead the right weapon reaches during one attack animation by sampling it
	/// at 30 frames per second. For each hit window it keeps the furthest forward reach, and it
	/// returns the smallest of those, so that every window can connect. Without a right weapon
	/// collider the result is 0.
	/// </summary>
	private float CalculateRange(MstAttack.Param mstAttack, UnitMotionTemplate.AttackAnimation attackAnimation)
	{
		Collider collider = (rightWeapon != null) ? rightWeapon.GetComponent<Collider>() : null;
		if (collider == null)
			return 0.0f;

		CapsuleCollider capsuleCollider = collider as CapsuleCollider;
		SphereCollider sphereCollider = collider as SphereCollider;

		// 判定開始時の座標を覚えておく
		Vector3 thisPos = cachedTransform.position;

		anim.Stop();

		// 攻撃リーチを計算する
		float maxLength = float.MaxValue;

		if (attackAnimation.clip == null)
		{
			Debug.LogError(string.Format("UnitAttackMotionTemplate \"{0}\" is not found in AttackAnimation", attackMotion.gameObject.name));
			return 0.0f;
		}

		// アニメーションクリップの名前
		string clipName = Util.ClipName(attackAnimation.clip);

		// moveNull is reset so the root-motion samples start from zero.
		moveNull.transform.localPosition = Vector3.zero;
		moveNull.transform.localRotation = Quaternion.identity;
		moveNull.transform.localScale = Vector3.one;

		// リーチを求めたいので、前進量は考慮しない
		AnimationState attackState = anim[clipName];
		attackState.enabled = true;
		attackState.weight = 1;
		attackState.time = 0;
		SampleAttackMoveSample(clipName, attackAnimation.clipNull);
		Vector3 oldPos = moveNull.transform.localPosition;

		foreach (UnitMotionTemplate.AttackFrame attackFrame in attackAnimation.attackFrame)
		{
			float attackMaxLength = 0.0f;
			// With no authored end frame a window lasts meleeHitSpan seconds. Example: start 10
			// and meleeHitSpan 0.2 give end 10 + 6 = 16.
			int end = (attackFrame.end != 0) ? attackFrame.end : attackFrame.start + (int)(UnitParam.instance.meleeHitSpan * 30f);
			for (int frameCount = attackFrame.start ; frameCount <= end; ++frameCount)
			{
				attackState.time = frameCount / 30f;
				anim.Sample();
				SampleAttackMoveSample(clipName, attackAnimation.clipNull);

				// 足の移動をキャンセルするための量
				Vector3 dPos = moveNull.transform.localPosition - oldPos;

				Vector3 weaponAttackRate;
				if (capsuleCollider != null)
				{
					switch (capsuleCollider.direction)
					{
					case 0:
						weaponAttackRate = Vector3.right;
						break;
					case 1:
						weaponAttackRate = Vector3.up;
						break;
					default:
						weaponAttackRate = Vector3.forward;
						break;
					}
					// The reach point sits 0.4 of the capsule height along its axis from the
					// centre, near the blade end. A sphere uses a point 0.8 of its radius forward.
					weaponAttackRate = weaponAttackRate * capsuleCollider.height * 0.4f + capsuleCollider.center;
				}
				else if (sphereCollider != null)
				{
					weaponAttackRate = sphereCollider.center + Vector3.forward * sphereCollider.radius * 0.8f;
				}
				else
				{
					// ここにはくるはずはない
					return 0.0f;
				}
				weaponAttackRate = rightWeapon.transform.TransformPoint(weaponAttackRate);

				// Reach is the weapon point projected on the unit's forward axis plus the
				// root-motion forward offset for that frame.
				attackMaxLength = Mathf.Max(attackMaxLength, Vector3.Dot((weaponAttackRate - thisPos), cachedTransform.forward) + dPos.z);
			}
			maxLength = Mathf.Min(maxLength, attackMaxLength);
		}
		attackState.enabled = false;

		return maxLength;
	}
	
	/// <summary>
	/// Full battle setup. InstantiateModel runs first so the weapons exist when EquipWeapon
	/// measures reach. The guard band then widens attackRange, after which layers, navmesh
	/// placement, stats, cost, UI widgets, terrain costs and resistances are set, in that order.
	/// </summary>
	public void Initialize(
                           GameObject        _model,
                           GameObject        _rightWeapon,
                           GameObject        _leftWeapon,
                           EquipMeshRoot     _head,
                           GameObject[]      _clothes,
                           EntryUnit         _entryUnit,
                           UnitDatabase.Unit _unit,
                           MstUnit.Param     _mstUnit,
                           bool              _useSubWeapon,
                           MstWeapon.Param   _mstWeapon,
                           Avatar            _avatar,
                           Side              _side
                           )
	{
		InstantiateModel(_model, _rightWeapon, _leftWeapon, _head, _clothes);
		BaseInitialize(_entryUnit, _unit, _mstUnit, _useSubWeapon, _mstWeapon, _avatar, _side);
		InitializeFinish();
		EquipWeapon(_mstWeapon);
		attackRange *= UnitParam.instance.attackRangeGuardBand;
		// Scales the hit-pop tween against unit size so larger units bulge less relative to their
		// scale. Example: to = 1.2 at size 200 becomes 1 + 0.2 x 0.5 = 1.1.
		modelTween.to = Vector3.one + (modelTween.to - Vector3.one) * (100f / _mstUnit.size);
        
		Hate         = 0f;
		HateCountUp = 0f;
		// Enemy and player units go on separate body and attack layers, which the weapon colliders
		// rely on to tell sides apart.
		if (isEnemy)
		{
			NGUITools.SetLayer(gameObject, LayerSettings.ENEMY_UNIT);
			hitCollision.gameObject.layer = LayerSettings.ENEMY_UNIT;
			if (rightWeapon != null)
				rightWeapon.layer = LayerSettings.ENEMY_ATTACK;
			if (leftWeapon != null)
				leftWeapon.layer = LayerSettings.ENEMY_ATTACK;
		}
		else
		{
			NGUITools.SetLayer(gameObject, LayerSettings.PLAYER_UNIT);
			hitCollision.gameObject.layer = LayerSettings.PLAYER_UNIT;
			if (rightWeapon != null)
				rightWeapon.layer = LayerSettings.PLAYER_ATTACK;
			if (leftWeapon != null)
				leftWeapon.layer = LayerSettings.PLAYER_ATTACK;
		}
		if (agent.pathStatus != NavMeshPathStatus.PathComplete)
		{
			agent.destination = cachedTransform.position;
			speedGain         = 1f;
		}
		agent.speed = speedGain * _mstUnit.moveSpeed;
		agent.updateRotation = false;
        
		NavMeshHit hit;
		// Snaps the unit onto the nearest navmesh within 10 units and records the terrain mask
		// there for the first cost checks.
		if (NavMesh.SamplePosition(cachedTransform.position, out hit, 10f, NavMesh.AllAreas))
		{
			cachedTransform.position = hit.position;
			currentNavmeshMask       = hit.mask;
		}
        
		agent.baseOffset = UnitParam.instance.baseOffset + _mstUnit.offset;
        
		UnitShadow shadow = shadowRenderer.GetComponent<UnitShadow>();
		shadow.target = cachedTransform;
		shadow.offset = -_mstUnit.offset;
        
		LevelSet(_entryUnit.level);

		hp      = _entryUnit.hp;
		baseCost = UnitManager.GetCost(
		                           _entryUnit.mst_id,
		                           _entryUnit.weapon_mst_id, _entryUnit.weaponLevel,
		                           _entryUnit.cloths_mst_id, _entryUnit.clothsLevel);

		// Avatar attack is the weapon's attack lerped by weapon level, reduced by the rarity
		// penalty when the weapon outranks the unit, floored, plus the avatar's attack.
		baseAvatarAttack = 0;
		baseDefense = 0;
		if (mstWeapon != null)
		{
			MstEquipmentLevel.Param equipmentLevel = MstEquipmentLevel.instance.Search(mstWeapon.rarity);
			float weaponAttack = PlayerUtils.LerpByLevel(mstWeapon.attack, mstWeapon.maxAttack, _entryUnit.weaponLevel, equipmentLevel.maxLevel, true);
			if (mstUnit.rarity < mstWeapon.rarity)
				weaponAttack *= UnitManager.WeaponAttackRarityPenalty; // エミット効率ペナルティー
			baseAvatarAttack += Mathf.FloorToInt(weaponAttack);
		}
		if (_avatar != null)
		{
			baseAvatarAttack += _avatar.GetAttack(mstUnit);
			baseDefense += _avatar.GetDefense(mstUnit);
		}
        
		if( UnitConfig.instance != null )
		{
            // Defense is scaled by a level curve: baseDefense x (level / (avatar curve x global
            // curve) + guard band). Example: 50 defense, level 20, curve product 40 and guard band
            // 0.5 give 50 x (0.5 + 0.5) = 50.
            baseDefense = Mathf.FloorToInt(baseDefense * (level / (UnitConfig.instance.m_DefenseLevelCurveOfAvatar * UnitConfig.instance.m_DefenseLevelCurveOfGlobal) + UnitConfig.instance.m_DefenseLevelCurveOfGuardband));
		}
		else
		{
			Debug.LogError( "UnitConfig.instance == NULL" );
		}

		if ( null != rightWeapon)
		{
			rightWeapon.GetComponent<WeaponController>().mstWeapon = _mstWeapon;
		}
		if ( null != leftWeapon)
		{
			leftWeapon.GetComponent<WeaponController>().mstWeapon = _mstWeapon;			
		}
        
		// The Idle motion starts directly here, and ToIdle then sets Walk or Idle from the path
		// state and the unit's side.
		state = State.Idle;
		anim.Play(Util.ClipName(normalMotion.idle));
		ToIdle(true);
		summonedTime = Time.time;
        
		if (_mstUnit.size != 100)
			cachedTransform.localScale = new Vector3(_mstUnit.size * 0.01f, _mstUnit.size * 0.01f, _mstUnit.size * 0.01f);
		// Units with a height offset count as flying, and Update never resamples their mask
		// because it samples only when offset is 0.
		if (_mstUnit.offset > 0)
			currentNavmeshMask = LayerSettings.NAVMESH_AIR_MASK;

		StageInterfaceController.instance.InstantiateHpBar(this);
		StageInterfaceController.instance.InstantiateExclamation(this);

		if (mstSkill != null && _side == Side.Player && _mstUnit.type != UnitType.Summon)
			StageInterfaceController.instance.InstantiateSkillButton(this);
        
		// LayerCost計算
		navmeshLayerCost[0] = _mstUnit.plain + _mstWeapon.plain;
		if (_avatar != null)
		{
			if (_avatar.head != null)
				navmeshLayerCost[0] += _avatar.head.plain;
			if (_avatar.upper != null)
				navmeshLayerCost[0] += _avatar.upper.plain;
			if (_avatar.downer != null)
				navmeshLayerCost[0] += _avatar.downer.plain;
			if (_avatar.whole != null)
				navmeshLayerCost[0] += _avatar.whole.plain;
		}
		navmeshLayerCost[1] = _mstUnit.wasteland + _mstWeapon.wasteland;
		if (_avatar != null)
		{
			if (_avatar.head != null)
				navmeshLayerCost[1] += _avatar.head.wasteland;
			if (_avatar.upper != null)
				navmeshLayerCost[1] += _avatar.upper.wasteland;
			if (_avatar.downer != null)
				navmeshLayerCost[1] += _avatar.downer.wasteland;
			if (_avatar.whole != null)
				navmeshLayerCost[1] += _avatar.whole.wasteland;
		}
		navmeshLayerCost[2] = _mstUnit.desert + _mstWeapon.desert;
		if (_avatar != null)
		{
			if (_avatar.head != null)
				navmeshLayerCost[2] += _avatar.head.desert;
			if (_avatar.upper != null)
				navmeshLayerCost[2] += _avatar.upper.desert;
			if (_avatar.downer != null)
				navmeshLayerCost[2] += _avatar.downer.desert;
			if (_avatar.whole != null)
				navmeshLayerCost[2] += _avatar.whole.desert;
		}
		navmeshLayerCost[3] = _mstUnit.water + _mstWeapon.water;
		if (_avatar != null)
		{
			if (_avatar.head != null)
				navmeshLayerCost[3] += _avatar.head.water;
			if (_avatar.upper != null)
				navmeshLayerCost[3] += _avatar.upper.water;
			if (_avatar.downer != null)
				navmeshLayerCost[3] += _avatar.downer.water;
			if (_avatar.whole != null)
				navmeshLayerCost[3] += _avatar.whole.water;
		}
		navmeshLayerCost[4] = _mstUnit.bush + _mstWeapon.bush;
		if (_avatar != null)
		{
			if (_avatar.head != null)
				navmeshLayerCost[4] += _avatar.head.bush;
			if (_avatar.upper != null)
				navmeshLayerCost[4] += _avatar.upper.bush;
			if (_avatar.downer != null)
				navmeshLayerCost[4] += _avatar.downer.bush;
			if (_avatar.whole != null)
				navmeshLayerCost[4] += _avatar.whole.bush;
		}
		navmeshLayerCost[5] = _mstUnit.air + _mstWeapon.air;
		if (_avatar != null)
		{
			if (_avatar.head != null)
				navmeshLayerCost[5] += _avatar.head.air;
			if (_avatar.upper != null)
				navmeshLayerCost[5] += _avatar.upper.air;
			if (_avatar.downer != null)
				navmeshLayerCost[5] += _avatar.downer.air;
			if (_avatar.whole != null)
				navmeshLayerCost[5] += _avatar.whole.air;
		}

		// Resist計算
		meleeResist = _mstUnit.meleeResist;
		if (_avatar != null)
		{
			if (_avatar.head != null)
				meleeResist += _avatar.head.meleeResist;
			if (_avatar.upper != null)
				meleeResist += _avatar.upper.meleeResist;
			if (_avatar.downer != null)
				meleeResist += _avatar.downer.meleeResist;
			if (_avatar.whole != null)
				meleeResist += _avatar.whole.meleeResist;
		}
		rangeResist = _mstUnit.rangeResist;
		if (_avatar != null)
		{
			if (_avatar.head != null)
				rangeResist += _avatar.head.rangeResist;
			if (_avatar.upper != null)
				rangeResist += _avatar.upper.rangeResist;
			if (_avatar.downer != null)
				rangeResist += _avatar.downer.rangeResist;
			if (_avatar.whole != null)
				rangeResist += _avatar.whole.rangeResist;
		}
		areaResist = _mstUnit.areaResist;
		if (_avatar != null)
		{
			if (_avatar.head != null)
				areaResist += _avatar.head.areaResist;
			if (_avatar.upper != null)
				areaResist += _avatar.upper.areaResist;
			if (_avatar.downer != null)
				areaResist += _avatar.downer.areaResist;
			if (_avatar.whole != null)
				areaResist += _avatar.whole.areaResist;
		}

        if (Map.instance.mapType == MapType.LineDefense) {
            if (isEnemy)
            {
                L_diffence_Target = Map.instance.enemyDestination.transform.position;
            }
            else
            {
                L_diffence_Target = Map.instance.playerDestinationForLineDefense.transform.position;
            }
        }

        //Map上にいなければPlayerのAIは動作しない
        if( isEnemy==false && isNpc ==false)
        {
			// A small forced Move with position syncing briefly on moves the transform with the
			// agent once, so the player's unit starts out placed on the mesh.
			agent.updatePosition = true;
			agent.Move( Vector3.forward * 0.1f);
			agent.updatePosition = false;
        }
	}
    
	/// <summary>
	/// Setup for a display-only unit: no entry data, avatar or enemy side. The agent is disabled,
	/// and the transform is raised by the offset that agent.baseOffset would otherwise supply.
	/// State Preview keeps Update from running the AI.
	/// </summary>
	public void InitializeForPreview(
	                                 GameObject        _model,
	                                 GameObject        _rightWeapon,
	                                 GameObject        _leftWeapon,
	                                 EquipMeshRoot     _head,
	                                 GameObject[]      _clothes,
	                                 UnitDatabase.Unit _unit,
	                                 MstUnit.Param     _mstUnit,
	                                 bool              _useSubWeapon,
	                                 MstWeapon.Param   _mstWeapon
	                                 )
	{
		InstantiateModel(_model, _rightWeapon, _leftWeapon, _head, _clothes);
		BaseInitialize(null, _unit, _mstUnit, _useSubWeapon, _mstWeapon, null, Side.Player);
		InitializeFinish();
		EquipWeapon(_mstWeapon);
        
		NGUITools.SetLayer(gameObject, LayerSettings.PLAYER_UNIT);

		if (null != rightWeapon)
		{
			rightWeapon.GetComponent<WeaponController>().mstWeapon = _mstWeapon;
		}
		if (null != leftWeapon)
		{
			leftWeapon.GetComponent<WeaponController>().mstWeapon = _mstWeapon;			
		}
				

		anim.playAutomatically = false;
		state                  = State.Preview;
		if (normalMotion.idleRelax != null)
			anim.Play(Util.ClipName(normalMotion.idleRelax));
		else
			anim.Play(Util.ClipName(normalMotion.idle));
		agent.enabled = false;
		Vector3 position = cachedTransform.position;
		position.y     += UnitParam.instance.baseOffset + _mstUnit.offset;
		cachedTransform.position = position;
        
		UnitShadow shadow = shadowRenderer.GetComponent<UnitShadow>();
		shadow.target = cachedTransform;
		shadow.offset = -_mstUnit.offset;
        
		if (_mstUnit.size != 100)
			cachedTransform.localScale = new Vector3(_mstUnit.size * 0.01f, _mstUnit.size * 0.01f, _mstUnit.size * 0.01f);
	}
    
	/// <summary>
	/// Enters the field. Hits are off and state is Enter for one second, then EndEntery, called
	/// through Invoke, turns hits on and idles. The drop effect is skipped only for summons whose
	/// withdrawTime is zero.
	/// </summary>
	public void DropToField()
	{
		state = State.Enter;
		hitCollision.enabled = false;
        
		if (normalMotion.enter != null)
			anim.Play(Util.ClipName(normalMotion.enter));
        
		if (mstUnit.type != UnitType.Summon || !Mathf.Approximately(mstUnit.withdrawTime, 0f))
            Util.RootEffectInstantiate(UnitParam.instance.dropEndEffect, cachedTransform);
        
		Invoke("EndEntery", 1f);
	}
	private void EndEntery()
	{
		hitCollision.enabled = true;
		ToIdle();
		summonedTime = Time.time;
	}
    
	public void UnitSetActive()
	{
		gameObject.SetActive(true);
		summonedTime = Time.time;
	}
    
    /// <summary>
    /// Buffed terrain cost for a navmesh layer: passive boost first, then timed buffs. Layers
    /// outside plain to air give 0. Example: desert 40 with a passive +10 percent gives 44, and a
    /// +5 buff gives 49.
    /// </summary>
    public int GetNavmeshLayerCost(int layer)
    {
		int ret = 0;
		if (LayerSettings.NAVMESH_PLAIN <= layer && layer <= LayerSettings.NAVMESH_AIR) {
			ret = navmeshLayerCost[layer - LayerSettings.NAVMESH_PLAIN];
		}

	    switch( layer )
	    {
	    case LayerSettings.NAVMESH_PLAIN:	ret = CalcBuffedParam( CalcPassiveBuffParam(ret, PassiveSkillType.BoostPlain), BuffType.Plain ); break;
	    case LayerSettings.NAVMESH_WASTELAND:	ret = CalcBuffedParam( CalcPassiveBuffParam(ret, PassiveSkillType.BoostWasteland), BuffType.Wasteland ); break;
	    case LayerSettings.NAVMESH_DESERT:	ret = CalcBuffedParam( CalcPassiveBuffParam(ret, PassiveSkillType.BoostDesert), BuffType.Desert ); break;
	    case LayerSettings.NAVMESH_WATER:	ret = CalcBuffedParam( CalcPassiveBuffParam(ret, PassiveSkillType.BoostWater), BuffType.Water ); break;
	    case LayerSettings.NAVMESH_BUSH:	ret = CalcBuffedParam( CalcPassiveBuffParam(ret, PassiveSkillType.BoostBush), BuffType.Bush ); break;
	    case LayerSettings.NAVMESH_AIR:	ret = CalcBuffedParam( CalcPassiveBuffParam(ret, PassiveSkillType.BoostAir), BuffType.Air ); break;
	    }
	    return ret;
    }
    
	//maskに複数のlayerがあってマスクされている場合は、layerの小さい方のコストを使って計算するので呼び出し元は注意する
	public int GetNavmeshLayerCostFromMask(int mask)
	{
		// Walks the bits from plain upward, so an empty mask, or one with only other bits set,
		// returns 0.
		for (int layer = LayerSettings.NAVMESH_PLAIN; layer <= LayerSettings.NAVMESH_AIR; layer++)
		{
			if ((mask & (1 << layer)) != 0)
				return GetNavmeshLayerCost(layer);
		}
		return 0;
	}
    
	private WeaponController InstantiateWeapon(GameObject res, Transform t)
	{
		GameObject    go     = Util.Instantiate(res, t);
		WeaponController weapon = go.GetComponent<WeaponController>();
		weapon.owner = this;
		return weapon;
	}
    
    /// <summary>
    /// While the agent is not driving the transform, its internal position is set to the transform,
    /// so a later Move or destination starts from where the unit really is.
    /// </summary>
    void FixUnity5NavMeshAgent () {
        if(agent != null && cachedTransform != null) {
            if (!agent.updatePosition)
                this.agent.nextPosition = cachedTransform.position;
        }
    }

    /// <summary>
    /// Yielding 0 resumes next frame; agent position is synced first.
    /// </summary>
    int WaitForNextFrame() {
        FixUnity5NavMeshAgent();
        return 0;
    }

    /// <summary>
    /// Straight-line distance to the destination, replaced by the agent's path distance once the
    /// path is ready and shorter. This gives a usable value while a path is still pending.
    /// </summary>
    float remainingDistance()
    {
        float r = (agent.destination-cachedTransform.position).magnitude;
        if(!agent.pathPending && agent.remainingDistance < r ) {
            r = agent.remainingDistance;
        }
        return r;
    }
    
	private void Update()
	{
		if ( GameController.instance )
		{
			switch ( GameController.instance.state )
			{
			case GameController.State.Initialize:
				// Before play starts the summon clock keeps resetting, so lifetimes count from the
				// start of play.
				summonedTime = Time.time;
				break;
			case GameController.State.Defeat:
				agent.updatePosition = false;
				break;
			case GameController.State.InGame:
				fNotMoveTime_Current  += Time.deltaTime;
				fNotAttackTime_Current += Time.deltaTime;
				break;
			}
		}

		if ( normalMotion != null && normalMotion.run != null && anim != null )
		{
			string name = Util.ClipName( normalMotion.run );
			if ( anim[ name ] != null )
				anim[ name ].speed = Mathf.Max( 0.75f, speedGain );
		}

		if (state == State.Initialize
		    || state == State.Preview
		    || state == State.Dead
                || Time.timeScale == 0f)
        {
            FixUnity5NavMeshAgent();
			return;
        }

		if ( GameController.instance && GameController.instance.state != GameController.State.InGame )
        {
            FixUnity5NavMeshAgent();
			return;
        }

		if (isEnemy && spawnMovie != null)
		{
			// The movie is cleared before it plays so it runs once.
			StageMovie m = spawnMovie;
			spawnMovie = null;
			StageMovieController.instance.Play(m, 1f, false, true);
		}

		{
			NavMeshHit hit;
			// Only ground units resample their mask; flying units keep the air mask from
			// Initialize.
			if (mstUnit.offset == 0 && NavMesh.SamplePosition(cachedTransform.position, out hit, 10f, NavMesh.AllAreas))
				currentNavmeshMask = hit.mask;
		}

		// 背景の水たまりなどのバットステータス
		{
            //水
			bool suitableArea = true;
			// The area counts as unsuitable when any of the plain to bush layers under the unit
			// has a buffed cost below the threshold. The speed is then multiplied by
			// notSuitableAreaSpeed and the sweat icon shows. Air is not checked.
			for (int layer = LayerSettings.NAVMESH_PLAIN; layer <= LayerSettings.NAVMESH_BUSH; layer++)
			{
				if ((currentNavmeshMask & (1 << layer)) != 0 && GetNavmeshLayerCost(layer) < UnitParam.instance.suitableAreaThreshold)
				{
					suitableArea = false;
				}
			}

            // Speed is left alone during a jump because the jump coroutine sets agent.speed
            // itself.
            if (isJumping == false)
            {
                if (suitableArea)
                {
                    if (infoSweat != null)
                        infoSweat.SetActive(false);
					agent.speed = speedGain * CalcBuffedParam( CalcPassiveBuffParam(mstUnit.moveSpeed, PassiveSkillType.MoveSpeed), BuffType.MoveSpeed );
                }
                else
                {
                    if (infoSweat != null)
                    {
                        infoSweat.SetActive(true);
                    }
                    else
                    {
                        infoSweat = Object.Instantiate<GameObject>(UnitParam.instance.infoSweat);
                        infoSweat.GetComponent<SweatEffect>().target = cachedTransform;
                    }
					agent.speed = speedGain * CalcBuffedParam( CalcPassiveBuffParam(mstUnit.moveSpeed, PassiveSkillType.MoveSpeed), BuffType.MoveSpeed ) * UnitParam.instance.notSuitableAreaSpeed;
                }
            }

			// A roll queued during an attack is retried every frame until Rolling accepts it or
			// clears the request.
			if (requestRolling)
				Rolling(requestRollingDirection);

			if ((currentNavmeshMask & LayerSettings.NAVMESH_WATER_MASK) != 0)
			{
				// Spawns a ripple at the water surface hit below the unit once per
				// waterWaveInterval while on water.
				waterWaveCount -= Time.deltaTime;
				if (waterWaveCount < 0)
				{
					waterWaveCount = UnitParam.instance.waterWaveInterval;
					RaycastHit raycastHit;
					if (Physics.Raycast(cachedTransform.position + new Vector3(0f, 2f, 0f), -Vector3.up, out raycastHit, 3f, LayerSettings.WATER_MASK))
					{
						GameObject go = Util.RootEffectInstantiate(UnitParam.instance.waterWaveEffect, cachedTransform);
						go.transform.position = raycastHit.point;
					}
				}
			}
			else if (UnitParam.instance.bushEffect != null && (currentNavmeshMask & LayerSettings.NAVMESH_BUSH_MASK) != 0 && state == State.Walk ){
				this.bushEffectCount -= Time.deltaTime;
				if( this.bushEffectCount < 0 ){
					this.bushEffectCount = UnitParam.instance.bushEffectInterval;
					Util.RootEffectInstantiate(UnitParam.instance.bushEffect, this.cachedTransform);
				}
			}
		}

		UpdateBuff();

		skillCount += Time.deltaTime;

		switch (state)
		{
		case State.Idle:
		case State.Walk:
		{
			// The UI request is read and cleared at once, so it is acted on in this frame or
			// dropped.
			bool uiAttackRequested = this.requestUIAttack;
			requestUIAttack = false;
			if (mstUnit.type == UnitType.Summon)
			{
                // A summon withdraws when its lifetime runs out or once canReserveSkill has been
                // cleared, which FireSkill does.
                if (summonedTime + mstUnit.withdrawTime < Time.time || canReserveSkill==false)
				{
					StartCoroutine(Withdraw());
					FixUnity5NavMeshAgent();
					return ;
				}
			}

			// Targets are first searched with the skill rules so hate and skill checks see a
			// target fitting the skill's attack type. The search is repeated with normal rules
			// before attacking.
			attackTarget = SearchAttackTarget(true);

			HateUpdate(mstUnitAi.hateType1, mstUnitAi.hateThreshold1, mstUnitAi.hateAction);
			HateUpdate(mstUnitAi.hateType2, mstUnitAi.hateThreshold2, mstUnitAi.hateAction);
			if (mstUnitAi.notAttackTime <= fNotAttackTime_Current && reserveSkill && CanFireSkill())
			{
				FireSkill();
			}
			else
			{
				if (reserveSuicide)
				{
					// Self-destruction deals the unit's whole hp with no popup.
					Damage(null, hp, false, false, false, false, false);
					FixUnity5NavMeshAgent();
					return ;
				}
				attackTarget = SearchAttackTarget(false);
				// A UI attack swings even with no target: AttackTo with this unit is turned into a
				// null target inside.
				if (uiAttackRequested && attackableTime < Time.time)
				{
					attackTarget = SearchAttackTarget(false);
					if (attackTarget == null)
						StartCoroutine("AttackTo", this); // requestUIAttackは一度だけ
					else
						StartCoroutine("AttackTo", attackTarget);
				}
				else
				{
					if (attackTarget != null && attackableTime < Time.time)
					{
						bool attack = true;
						// A player-driven melee unit auto-attacks only when the target lies within
						// 45 degrees of the direction it is walking (dot at least sqrt(0.5)).
						// Ranged player-driven units never auto-attack here.
						if (isUserControlled)
						{
							if (mstAttack.attackType == AttackType.Melee)
							{
								Vector3 attackDir = GetHorizontalDirection(attackTarget.GetClosestPoint(cachedTransform.position) - cachedTransform.position);
								if (Vector3.Dot(attackDir, GetHorizontalDirection(agent.destination - cachedTransform.position)) < Mathf.Sqrt(0.5f))
									attack = false;
							}
							else
							{
								attack = false;
							}
						}
						if (attack)
						{
							StartCoroutine("AttackTo", attackTarget);
							// Leaves the state switch, so UpdateWalk is skipped on the frame an
							// attack starts.
							break;
						}
					}
					animationCount = 0;
					if (attackTarget == null)
						chaseTarget = null;
					// The leader is steered only by input or by auto-move toward the map
					// destination. Otherwise it is stopped in place once notMoveTime has passed.
					if (isLeader)
					{
						if (isUserControlled)
						{
                        }
						else if (isAutoMove)
						{
							if (Map.instance.playerDestination != null && mstUnitAi.notMoveTime <= fNotMoveTime_Current)
							{
								SetDestination(Map.instance.playerDestination.position + Map.instance.AutoMove_Offset, 1f);
							}
						}
						else
						{
							if (mstUnitAi.notMoveTime <= fNotMoveTime_Current)
							{
								SetDestination(cachedTransform.position, 1f);
							}
							agent.updatePosition = false;
						}
					}
					else if (attackTarget == null && isAutoMoveEnable)
					{
						// Player-side followers choose where to go in this order: the boss, the
						// line-defense target, the tower-defense formation slot, the NPC rush to
						// the player destination, and otherwise the formation around the centre
						// unit.
						if (!isEnemy)
						{
							if (Map.instance.boss != null)
							{
								if (!Map.instance.boss.isDead && mstUnitAi.notMoveTime <= fNotMoveTime_Current)
									SetDestination(Map.instance.boss.cachedTransform.position);
							}
							else if (Map.instance.mapType == MapType.LineDefense)
							{
								if (mstUnitAi.notMoveTime <= fNotMoveTime_Current)
									SetDestination(L_diffence_Target);
							}
							else if (Map.instance.mapType == MapType.TowerDefense)
							{
								if (Map.instance.enemyDestination != null)
								{
									float distance = Vector3.Distance(Map.instance.enemyDestination.position, cachedTransform.position);
									// In tower defense a unit already within formation range of
									// the base stops instead of pathing to its slot.
									if (distance < UnitParam.instance.unitFormationRange)
									{
										agent.updatePosition = false;
									}
									else if (mstUnitAi.notMoveTime <= fNotMoveTime_Current)
									{
										SetDestination(Map.instance.enemyDestination.TransformPoint(formation));
									}
								}
							}
							else if (isNpc
							         &&GameController.instance.playerTarget != null 
							         && 0 < GameController.instance.playerTarget.tryPlayer 
							         && Map.instance.playerDestination != null)
							{
								if (mstUnitAi.notMoveTime <= fNotMoveTime_Current)
								{
									SetDestination(Map.instance.playerDestination.position);
								}							
							}
							else
							{
								// Keeps the formation around the centre unit with hysteresis.
								// Example: formation range 10. Closer than 4 pushes away by 4 -
								// dist. A moving unit stops inside 8. A stopped unit starts again
								// only beyond 14.
								Vector3 distVec    = GameController.instance.centerUnit.cachedTransform.position - cachedTransform.position;
								float   dist       = distVec.magnitude;
								float   overDist = UnitParam.instance.unitFormationRange * 0.4f - dist;
								if (0 < overDist)
								{
									if (mstUnitAi.notMoveTime <= fNotMoveTime_Current)
									{
										SetDestination(cachedTransform.position - distVec.normalized * overDist);
									}
								}
								else if (agent.updatePosition == true)
								{
									if (dist < UnitParam.instance.unitFormationRange * 0.8f)
									{
										agent.updatePosition = false;
									}
									else
									{
										if (mstUnitAi.notMoveTime <= fNotMoveTime_Current)
										{
											SetDestination(GameController.instance.centerUnit.cachedTransform.TransformPoint(formation));
										}
									}
								}
								else
								{
									if (UnitParam.instance.unitFormationRange * 1.4f <= dist)
									{
										if (mstUnitAi.notMoveTime <= fNotMoveTime_Current)
										{
											SetDestination(GameController.instance.centerUnit.cachedTransform.TransformPoint(formation));
										}
									}
								}
							}
						}
						else
						{
							// Enemies march on the enemy destination when there is one. Otherwise,
							// with randomWalk on, they pick a new point once they arrive.
							if (Map.instance.enemyDestination != null)
							{
								if (mstUnitAi.notMoveTime <= fNotMoveTime_Current)
								{
									SetDestination(Map.instance.enemyDestination.position);
								}
							}
							else if (mstUnitAi.randomWalk && remainingDistance() < 0.1f)
							{
								Vector3 dest   = enemyAreaCenter;
								// Picks a point on a circle of radius enemyAreaRadius around the
								// spawn at a random angle; if that point is off the navmesh, the
								// centre itself is used.
								Vector3 vDest = enemyAreaCenter + Quaternion.Euler(0, Random.Range(0, 360), 0) * (enemyAreaRadius * Vector3.forward);
								if (Map.instance.IsNavmeshPos(vDest))
									dest = vDest;
								if (mstUnitAi.notMoveTime <= fNotMoveTime_Current)
								{
									SetDestination(dest);
								}
							}
							if (mstUnitAi.notMoveTime <= fNotMoveTime_Current)
							{
								agent.updatePosition = true;
							}
						}
					}

					// Units with zero move speed never let the agent move them.
					if (mstUnit.moveSpeed == 0f)
						agent.updatePosition = false;

					UpdateWalk();
				}
			}
			break;
		}
		case State.Attack:
			HateUpdate(mstUnitAi.hateType1, mstUnitAi.hateThreshold1, mstUnitAi.hateAction);
			HateUpdate(mstUnitAi.hateType2, mstUnitAi.hateThreshold2, mstUnitAi.hateAction);
			break;
		default:
			requestUIAttack = false;
			break;
		}
        
		// 移動中の体の向き
		if (agent.updatePosition && !isJumping)
		{
			// Turns the body toward the last movement, ignoring height, and only after at least
			// about 0.03 units of movement, so jitter does not spin the unit.
			Vector3 dir    = cachedTransform.position - prevPos;
			dir.y = 0;
			if (dir.sqrMagnitude > 0.001f)
			{
				dir.Normalize();
				// The leader turns at 720 degrees per second, others at 360.
				float speed = !isLeader ? 360 : 720;
				
				cachedTransform.rotation = Quaternion.RotateTowards(
				                                              cachedTransform.rotation,
				                                              Quaternion.LookRotation(dir),
				                                              Time.deltaTime * speed);
				prevPos = cachedTransform.position;
			}
		}
        
		if (isEnemy)
		{
			if (GameController.instance.centerUnit != null)
			{
				float distance = (cachedTransform.position - GameController.instance.centerUnit.cachedTransform.position).sqrMagnitude;
				// Distances are compared squared. Each movie or speech line is cleared after use
				// so it triggers once; with no centre unit the speech line shows at once.
				if (distance < visualContactLength * visualContactLength && visualContactMovie != null)
				{
					StageMovie m = visualContactMovie;
					visualContactMovie = null;
					StageMovieController.instance.Play(m, 1f, false, true);
				}
				if (distance < blusterApproach * blusterApproach)
				{
					if (!string.IsNullOrEmpty(bluster))
					{
						StageInterfaceController.instance.ShowSpeechBalloon(cachedTransform, mstUnit.id, bluster, 0, blusterTime);
						bluster = null;
					}
				}
			}
			else if (!string.IsNullOrEmpty(bluster))
			{
				StageInterfaceController.instance.ShowSpeechBalloon(cachedTransform, mstUnit.id, bluster, 0, blusterTime);
				bluster = null;
			}
		}
		FixUnity5NavMeshAgent();
	}

	
	/// <summary>
	/// Destination and updatePosition are written only while the agent's current pathStatus is not
	/// PathComplete; speedGain is written in every case.
	/// </summary>
	private void SetDestination(Vector3 pos, float gain = 1f)
	{
		if (agent.pathStatus != NavMeshPathStatus.PathComplete)
		{
			agent.destination    = pos;
			agent.updatePosition = true;
		}
		speedGain = gain;
	}
    
	/// <summary>
	/// Raises Hate for one AI trigger and then applies the hate action. Percent thresholds are
	/// scaled by 0.01. Example for Hp: threshold 30 and maxHP 1000 latch Hate at 1 once hp &lt;
	/// 300. Skill actions are ignored when this unit does not auto-fire skills or has no skill.
	/// </summary>
	private void HateUpdate(HateType hateType, float threshold, HateAction ha)
	{
		if (ha == HateAction.UseSkill || ha == HateAction.SuicideAfterUseSkill)
		{
			if (isAutoSkill == false)
			{
				return ;
			}
			if (this.mstSkill == null)
			{
				return ;
			}
		}
		switch (hateType)
		{
		case HateType.Hp:
		{
			threshold = threshold * 0.01f;
			if (hp < maxHP * threshold)
				Hate = 1f;
			break;
		}
		// TargetHp watches a side's key target: for enemies the line-defense goal or the boss, for
		// players the enemy base or the leader. Without those the unit's own hp is used.
		case HateType.TargetHp:
		{
			threshold = threshold * 0.01f;
			if (isEnemy)
			{
				if (Map.instance.mapType == MapType.LineDefense)
				{
					if (Map.instance.playerDestinationForLineDefense != null)
					{
						BreakableObject breakableObject = Map.instance.playerDestinationForLineDefense.GetComponent<BreakableObject>();
						if (breakableObject != null && breakableObject.hp < breakableObject.maxHP * threshold)
							Hate = 1f;
					}
				}
				else
				{
					if (Map.instance.boss != null)
					{
						if (Map.instance.boss.hp < Map.instance.boss.maxHP * threshold)
							Hate = 1f;
					}
					else
					{
						if (hp < maxHP * threshold)
							Hate = 1f;
					}
				}
			}
			else
			{
				if (Map.instance.mapType == MapType.LineDefense || Map.instance.mapType == MapType.TowerDefense)
				{
					if (Map.instance.enemyDestination != null)
					{
						BreakableObject breakableObject = Map.instance.enemyDestination.GetComponent<BreakableObject>();
						if (breakableObject != null && breakableObject.hp < breakableObject.maxHP * threshold)
							Hate = 1f;
					}
				}
				else if (GameController.instance.leader != null)
				{
					if (GameController.instance.leader.hp < GameController.instance.leader.maxHP * threshold)
						Hate = 1f;
				}
				else
				{
					if (hp < maxHP * threshold)
						Hate = 1f;
				}
			}
			break;
		}
		case HateType.TargetDistance:
		{
			// Hate grows faster the closer the target is. Example: threshold 5 and distance 2 add
			// 0.6 per second, so Hate reaches 1 after about 1.7 seconds at that range.
			if (Hate < 1f && attackTarget != null)
			{
				Vector3 vec      = GetHorizontalDirection(attackTarget.GetClosestPoint(cachedTransform.position) - cachedTransform.position);
				float   distance = vec.sqrMagnitude;
				if (distance < threshold * threshold)
					Hate += Time.deltaTime * (1f - Mathf.Sqrt(distance) / threshold);
			}
			break;
		}
		case HateType.Time:
		{
			if (Hate < 1f)
			{
				HateCountUp += Time.deltaTime;
				if (threshold < HateCountUp)
					Hate = 1f;
			}
			break;
		}
		case HateType.RestHp:
		{
			threshold = threshold * 0.01f;
			if (isEnemy)
			{
				// RestHp compares the remaining strength ratio reported by GameController with the
				// threshold as a fraction.
				if (GameController.instance.EnemyVangardRest(enemyId) <= threshold)
					Hate = 1f;
			}
			else
			{
				if (GameController.instance.PlayerRest() <= threshold)
					Hate = 1f;
			}
			break;
		}}
        
		// 行動への反映
		if (ha == HateAction.UseSkill)
		{
			// The skill roll happens once per attack cycle: success reserves the skill, failure
			// marks _attack until AttackTo resets it.
			if (1f <= Hate && this._Reserve == _ReserveAS._default)
			{
				if (Random.Range(0f, 100f) < mstUnitAi.skillProb)
					reserveSkill = true;
				else
					this._Reserve = _ReserveAS._attack;
			}
		}
		else if (ha == HateAction.Suicide)
		{
			if (1f <= Hate)
				reserveSuicide = true;
		}
		else if (ha == HateAction.SuicideAfterUseSkill)
		{
			if (1f <= Hate)
			{
				reserveSkill           = true;
				reserveSuicideAfterSkill = true;
			}
		}
	}
    
	/// <summary>
	/// Walk and idle pose control. Non-leaders walk in bursts: after mstUnitAi.moveLength units of
	/// travel they pause for stopTime. Example: moveLength 6 at speed 3 pauses after 2 seconds of
	/// walking.
	/// </summary>
	private void UpdateWalk()
	{
		if (!isLeader)
		{
			if (walkableTime <= Time.time)
			{
				if (!agent.updatePosition || remainingDistance() < 0.1f )
				{
					moveLength = 0f;
				}
				else
				{
					moveLength += Time.deltaTime * agent.speed;
					if (moveLength > mstUnitAi.moveLength)
					{
						moveLength    = 0f;
						walkableTime = mstUnitAi.stopTime + Time.time;
					}
				}
			}
		}
		// When movement is off, the unit has arrived or it is pausing, the agent stops and idle
		// plays. Otherwise run plays and the agent moves.
		if (!agent.updatePosition || remainingDistance() < 0.1f || walkableTime > Time.time)
		{
			agent.updatePosition = false;
			if (!anim.IsPlaying(Util.ClipName(normalMotion.idle)))
			{
				if (state == State.Walk)
					state = State.Idle;
				CrossFade(normalMotion.idle);
			}
		}
		else
		{
			if (!anim.IsPlaying(Util.ClipName(normalMotion.run)))
				CrossFade(normalMotion.run);
			agent.updatePosition = true;
			animationCount       = 0;
		}
	}
    
	/// <summary>
	/// Drops buffs whose owner is gone, inactive or dead and those past expiredTime, destroying
	/// their effects. Only one buff effect is visible at a time.
	/// </summary>
	private void UpdateBuff()
	{
		buffs.RemoveAll(delegate(BuffData buff)
		                {
			switch (buff.lifeType)
			{
			case BuffLife.Owner:
				if (buff.owner == null || !buff.owner.gameObject.activeInHierarchy || buff.owner.isDead)
				{
					Object.Destroy(buff.effect);
					return true;
				}
				break;
			case BuffLife.Time:
				if (buff.expiredTime < Time.time)
				{
					Object.Destroy(buff.effect);
					return true;
				}
				break;
			}
			return false;
		});
        
		if (buffs.Count > 0)
		{
			// If removal took out the visible effect, the first remaining buff with an effect is
			// shown again so that one effect stays on screen.
			if (!buffs.Exists(buff => buff.effect != null && buff.effect.gameObject.activeInHierarchy))
			{
				BuffData shown = buffs.Find(buff => buff.effect != null);
				if (shown != null)
					shown.effect.SetActive(true);
			}
		}
		// Runs once per whole second, when the integer part of time changes this frame (for
		// example 4.98 to 5.01). The visible effect is hidden and the next buff with an effect is
		// shown, wrapping round.
		if ((int)Time.time != (int)(Time.time - Time.deltaTime) && buffs.Count > 1)
		{
			int i = buffs.FindIndex(buff => buff.effect != null && buff.effect.gameObject.activeInHierarchy);
			if (i >= 0)
			{
				buffs[i].effect.gameObject.SetActive(false);
				for (int k = 1; k <= buffs.Count; k++)
				{
					BuffData next = buffs[(i + k) % buffs.Count];
					if (next.effect != null)
					{
						next.effect.gameObject.SetActive(true);
						break;
					}
				}
			}
			else
			{
				BuffData shown = buffs.Find(buff => buff.effect != null);
				if (shown != null)
					shown.effect.SetActive(true);
			}
		}
	}
    
	/// <summary>
	/// Removes the unit without dying: buffs are cleared, hits are off, GameController is told, the
	/// withdraw animation plays in full, then the unit is marked Dead and hidden. Clearing
	/// canReserveSkill at the end blocks further skill reservations.
	/// </summary>
	private IEnumerator Withdraw()
	{
		agent.updatePosition = false;
		agent.updateRotation = false;
		buffs.ForEach(buff => Object.Destroy(buff.effect));
		buffs.Clear();
        
		if (isEnemy)
			TreasureBoxController.instance.OnEnemyDead(this);
        
		state = State.Withdraw;
		hitCollision.enabled = false;
		{
			Util.RootEffectInstantiate(UnitParam.instance.withdrawEffect, cachedTransform);
			if (infoSweat != null)
				infoSweat.SetActive(false);
			if (infoSweat2 != null)
				infoSweat2.SetActive(false);
		}
        GameController.instance.OnWithdraw(this);
        if ( normalMotion.withdraw != null )
        {
            CrossFade( normalMotion.withdraw, 0.2f );

            FixUnity5NavMeshAgent();

            yield return new WaitForSeconds( normalMotion.withdraw.length );
        }
		state = State.Dead;
		gameObject.SetActive( false );
        
        canReserveSkill = false;

        FixUnity5NavMeshAgent();
	}
    
	/// <summary>
	/// Mobile units cast straight at the target within range. Units that cannot move may only hit
	/// inside a cone of mstAttack.angle degrees around their facing.
	/// </summary>
	private bool IsAttackableTarget(IDamageable target, float range)
	{
		float len;
		if (0 < mstUnit.moveSpeed)
			return target.Raycast(center, range, out len);
		return target.Raycast(center, range, cachedTransform.forward, Mathf.Deg2Rad * mstAttack.angle, out len);
	}
    
	/// <summary>
	/// A player-side unit too far from the leader, or from the enemy base in tower defense, stops
	/// searching so it regroups. Example: searchRange 8 and attackRange 3 cut off beyond 5 + 8 = 13
	/// from the leader.
	/// </summary>
	private bool GotSeparated()
	{
		if (isEnemy)
			return false;

		if (Map.instance.mapType == MapType.TowerDefense)
		{
			if (Map.instance.enemyDestination != null)
			{
				Vector3 v        = cachedTransform.position - Map.instance.enemyDestination.position;
				float distance = v.magnitude;
				if (mstUnit.searchRange < distance)
				{
					return true;
				}
			}
		}
		else if (GameController.instance.leader != null && GameController.instance.leader != this)
		{
			float distance = (cachedTransform.position - GameController.instance.leader.cachedTransform.position).magnitude;
			if (Mathf.Max(0f, mstUnit.searchRange - attackRange) + mstUnit.searchRange < distance)
			{
				return true;
			}
		}
		return false;
	}
    
	/// <summary>
	/// Borrows a target from the nearest other unit within this unit's search range whose own
	/// search finds a live target. Distances are compared squared. Enemy-side units never borrow.
	/// </summary>
	private IDamageable TacticalDataLink()
	{
		if (this.side == Side.Enemy)
		{
			return null;
		}

		float searchRange = mstUnit.searchRange * mstUnit.searchRange;
		IDamageable target   = null;
		float  distance = float.MaxValue;
		foreach (UnitController unit in GameController.instance.GetUnits(!(this.side == Side.Enemy)))
		{
			if (unit == this)
				continue;
			float d = (unit.cachedTransform.position - cachedTransform.position).sqrMagnitude;
			if (d < searchRange)
			{
				IDamageable t = unit.SelfSearchAttackTarget(false);
				if (t != null && !t.isDead && d < distance)
				{
					target   = t;
					distance = d;
				}
			}
		}
		return target;
	}
    
	/// <summary>
	/// Target choice for this unit alone. Attacks aimed at the base return the side's breakable
	/// goal directly. Otherwise the nearest unit and the goal in reach are found, the priority rule
	/// picks between them, and if neither is found the earlier threatTarget is kept.
	/// </summary>
	private IDamageable SelfSearchAttackTarget(bool skill)
	{        
		if (threatTarget != null && threatTarget.isDead)
			threatTarget = null;
			
		IDamageable oldTarget = threatTarget;
		threatTarget = null;

		if (GotSeparated())
			return null;

		BreakableObject staticObject = null;
		Transform destination = isEnemy ? Map.instance.enemyDestination : Map.instance.playerDestinationForLineDefense;
		if (destination != null)
			staticObject = destination.GetComponent<BreakableObject>();
		if (skill)
		{
			if (mstSkillAttack != null && mstSkillAttack.attackType == AttackType.ToBase)
				return staticObject;
		}
		else
		{
			if (mstAttack.attackType == AttackType.ToBase)
				return staticObject;
		}
		
		// Units that may auto-move search their full searchRange, and others only attackRange.
		// Team battles, and wipe-out raids once the boss is gone, widen it to 100.
		float searchRange = isAutoMoveEnable && !(Map.instance.mapType == MapType.LineDefense && mstUnitAi.ignoreEnemy == true) ? mstUnit.searchRange : attackRange;
		if (Map.instance.mapType == MapType.TeamBattle)
			searchRange = 100f;
		switch (Map.instance.mapType)
		{
		case MapType.Boss:
		case MapType.NormalRaid:
		case MapType.MultiRaid:
			if (!isEnemy && Map.instance.winningCondition == WinningCondition.Wipeout)
			{
				if (null == Map.instance.boss || Map.instance.boss.isDead)
					searchRange = 100f;
			}
			break;
		}

		float 	staticDistance = 0f;
        float len;
        if ( staticObject != null)
        {
            if (0f < mstUnit.moveSpeed)
            {
                if (staticObject.Raycast(cachedTransform.position, searchRange, out len))
                {
                    staticDistance = len;
                }
                else
                {
                    staticObject = null;
                }
            }
            else
            {
                // Immobile units see the goal only inside their attack cone.
                if (staticObject.Raycast(cachedTransform.position, searchRange, cachedTransform.forward, Mathf.Deg2Rad * mstAttack.angle, out len))
                {
                    staticDistance = len;
                }
                else
                {
                    staticObject = null;
                }
            }
        }

		if (mstUnitAi.targetPriority == TargetPriority.Object && staticObject != null)
			return staticObject;

		float distance = 0f;
		UnitController unit;
        if (0f < mstUnit.moveSpeed)
        {
            unit = GameController.instance.GetNearestUnit(center, searchRange, isEnemy, mstUnitAi.targetPriority, out distance);
        }
        else
        {
            unit = GameController.instance.GetNearestUnit(center, searchRange, cachedTransform.forward, Mathf.Deg2Rad * mstAttack.angle, isEnemy, mstUnitAi.targetPriority, out distance);
        }
		if (unit == null)
		{
			if (staticObject != null)
				return staticObject;
		}
		else
		{
			if (staticObject == null)
				return unit;
			
			switch (mstUnitAi.targetPriority)
			{
			case TargetPriority.LeaderOrBoss: return unit;
			case TargetPriority.Unit:   return unit;
			case TargetPriority.Object: return staticObject;
			case TargetPriority.Normal:
			{
				// Normal priority takes whichever is closer, and a tie goes to the unit.
				if (staticDistance < distance)
					return staticObject;
				else
					return unit;
			}
			}
		}
		threatTarget = oldTarget;
		return threatTarget;
	}
    
	/// <summary>
	/// Separated units also drop their threat target. A normal search that finds nothing falls back
	/// to an ally's target only when there is no leader.
	/// </summary>
	private IDamageable SearchAttackTarget(bool skill)
	{
		if (GotSeparated())
		{
			threatTarget = null;
			return null;
		}
		IDamageable target = SelfSearchAttackTarget(skill);
		if (!skill && target == null && GameController.instance.leader == null)
			target = TacticalDataLink();

		return target;
	}

	/// <summary>
	/// Keeps a minimum distance from the target. Too close, the unit steps one unit straight back
	/// if that point is within 0.2 of the navmesh. Example: agent radius 0.5 at size 100 gives 0.5;
	/// with moveSpeed 3 above 1.0, the larger of 0.5 and minRange is used.
	/// </summary>
	private bool EscapeFromTarget(IDamageable target)
	{
		float minAttackRange = agent.radius * mstUnit.size * 0.01f;
		if (minAttackRange * 2f < mstUnit.moveSpeed)
			minAttackRange = Mathf.Max(minAttackRange, mstUnitAi.minRange);
		else
			minAttackRange = mstUnitAi.minRange;
		if (0f < minAttackRange && isAutoMoveEnable && !isLeader)
		{
			Vector3 distanceVec = target.cachedTransform.position - cachedTransform.position;
			distanceVec.y = 0f;
			if (distanceVec.magnitude < minAttackRange)
			{
	            NavMeshHit hitInfo;
	            if (NavMesh.SamplePosition(cachedTransform.position - distanceVec.normalized, out hitInfo, 0.2f, NavMesh.AllAreas))
	            {
					if (mstUnitAi.notMoveTime <= fNotMoveTime_Current)
						SetDestination(hitInfo.position);
					return true;
				}
			}
		}
		return false;
	}
    
	/// <summary>
	/// Attack loop, started by name so CancelAttack can stop it. With no target it swings once and
	/// waits out the release time. With a target it closes in, turns, attacks, waits and may back
	/// off, then ends; walking away during a chase returns the unit to Idle.
	/// </summary>
	private IEnumerator AttackTo(IDamageable target)
	{
		if (target == this)
			target = null;
		state                  = State.Attack;
		attackReleaseTime      = Time.time;
		rollingWindow          = true;
		rollingRequestWindow = false;
        
		if (target == null)
		{
			rollingWindow = false;
			yield return StartCoroutine("AttackAction", new AttackActionData()
			                            {
				target            = null,
				action            = attackMotion.attack[animationCount],
				cameraResetFrame = 0,
			});
			rollingWindow                = true;
			rollingRequestWindow       = false;
			requestUIAttack            = false;
			// Cycles through the combo clips: with three clips the index goes 0, 1, 2, 0.
			animationCount               = (animationCount + 1) % attackMotion.attack.Length;
			// During the post-attack pause the unit keeps searching, and it ends the wait early
			// when a valid target is in reach and the cooldown has passed, or a UI attack arrives.
			while (Time.time < attackReleaseTime)
			{
				yield return WaitForNextFrame();
				attackTarget = SearchAttackTarget(false);		// 前進中のユニット検索
				if (attackTarget != null)
				{
					if (mstAttack.attackType == AttackType.ToBase || IsAttackableTarget(attackTarget, attackRange))
					{
						bool attack = true;
						if (isUserControlled)
						{
							if (mstAttack.attackType == AttackType.Melee)
							{
								Vector3 attackDir = GetHorizontalDirection(attackTarget.GetClosestPoint(cachedTransform.position) - cachedTransform.position);
								if (Vector3.Dot(attackDir, GetHorizontalDirection(agent.destination - cachedTransform.position)) < Mathf.Sqrt(0.5f))
									attack = false;
							}
							else
							{
								attack = false;
							}
						}
						if (attack && attackableTime < Time.time)
							break;
						continue;
					}
				}
				if (requestUIAttack && attackableTime < Time.time)
					break;
			}
			CrossFade(normalMotion.idle);
			if (reserveSkill)
				attackTarget = null;                                    // 交戦待機にしない
			this.chaseTarget = target;
		}
		else
		{
			while (target != null && !target.isDead)
			{
				if (mstAttack.attackType == AttackType.ToBase || IsAttackableTarget(target, attackRange))
				{
					if (EscapeFromTarget(target))
					{
						UpdateWalk();
						yield return WaitForNextFrame();
					}
					else
					{
						agent.updatePosition = false;
						const float rotateSpeed = 720f;
						// Mobile units turn toward the target at 720 degrees per second before
						// swinging and stop turning once the remaining angle fits in one frame's
						// turn; immobile units attack along their current facing.
						while (0f < mstUnit.moveSpeed)
						{
							bool finish = false;
							Vector3 direction = GetHorizontalDirection(target.GetClosestPoint(cachedTransform.position) - cachedTransform.position);
							if (direction.sqrMagnitude < 0.1f)
								break;
							Quaternion q = Quaternion.LookRotation(direction);
							if (Quaternion.Angle(q, cachedTransform.rotation) < Time.deltaTime * rotateSpeed)
								finish = true;
							cachedTransform.rotation =
								Quaternion.RotateTowards(cachedTransform.rotation, q, Time.deltaTime * rotateSpeed);
							if (finish)
								break;
							yield return WaitForNextFrame();
						}
						// Attacks are held back until notAttackTime has passed since play started.
						if (fNotAttackTime_Current < mstUnitAi.notAttackTime)
							break;
						rollingWindow = false;
						yield return StartCoroutine("AttackAction", new AttackActionData()
						                            {
							target            = target,
							action            = attackMotion.attack[animationCount],
							cameraResetFrame = 0,
						});
						rollingWindow                = true;
						rollingRequestWindow       = false;
						requestUIAttack            = false;
						animationCount               = (animationCount + 1) % attackMotion.attack.Length;
						while (Time.time < attackReleaseTime)
						{
							yield return WaitForNextFrame();
							attackTarget = SearchAttackTarget(false);       //背後から叩かれた時の対応
							if (attackTarget != null)
							{
								if (mstAttack.attackType == AttackType.ToBase || IsAttackableTarget(attackTarget, attackRange))
								{
									bool attack = true;
									if (isUserControlled)
									{
										if (mstAttack.attackType == AttackType.Melee)
										{
											Vector3 attackDir = GetHorizontalDirection(attackTarget.GetClosestPoint(cachedTransform.position) - cachedTransform.position);
											if (Vector3.Dot(attackDir, GetHorizontalDirection(agent.destination - cachedTransform.position)) < Mathf.Sqrt(0.5f))
												attack = false;
										}
										else
										{
											attack = false;
										}
									}
									if (attack && attackableTime < Time.time)
										break;
									continue;
								}
							}
							if (requestUIAttack && attackableTime < Time.time)
								break;
						}
						CrossFade(normalMotion.idle);
						// Optional retreat after a hit. Each step aims at least one unit back and
						// counts speed times deltaTime until escapeLength is covered or the
						// navmesh ends.
						if (!isLeader && 0f < mstUnitAi.escapeLength && target != null && !target.isDead)
						{
							Vector3 dir = cachedTransform.position - target.cachedTransform.position;
							dir.y = 0f;
							dir.Normalize();
							dir *= Mathf.Max(1f, agent.speed * Time.deltaTime * 2f);
							
							float moved  = 0f;
							while (moved < mstUnitAi.escapeLength)
							{
								NavMeshHit hitInfo;
								if (NavMesh.SamplePosition(cachedTransform.position + dir, out hitInfo, 0.2f, NavMesh.AllAreas))
								{
									SetDestination(hitInfo.position);
									UpdateWalk();
									yield return WaitForNextFrame();
									moved += agent.speed * Time.deltaTime;
								}
								else
								{
									break;
								}
							}
						}
						if (reserveSkill)
							attackTarget = null;                                    // 交戦待機にしない
						this.chaseTarget = target;
						break;
					}
				}
				else
				{
					// Out of reach: units that may not auto-move, or are player-driven, give up
					// instead of chasing.
					if (isAutoMoveEnable == false || isUserControlled == true)
					{
						break ;
					}
					if (reserveSkill)
					{
						// A reserved skill can fire mid-chase if a skill target is in range; the
						// chase ends there.
						attackTarget = SearchAttackTarget(true);                // 移動中にスキルが撃てるなら
						if (mstUnitAi.notAttackTime <= fNotAttackTime_Current && CanFireSkill())
						{
							FireSkill();
							FixUnity5NavMeshAgent();
							yield break;
						}
					}

					UnitController leader = GameController.instance.leader;
					// On Normal and BattleRoyal maps an enemy near the running or rolling leader
					// jumps sideways. The side comes from the sign of the cross product of the
					// leader's facing and the direction to the leader, and the step is a 90 degree
					// turn of that direction.
					if (isEnemy && (Map.instance.mapType == MapType.Normal || Map.instance.mapType == MapType.BattleRoyal))
					{
						if (leader.anim.IsPlaying(Util.ClipName(leader.normalMotion.run))
						    || leader.anim.IsPlaying(Util.ClipName(leader.normalMotion.rolling)))
						{
							if (mstUnitAi.crossLength > Vector3.Distance(GameController.instance.leader.cachedTransform.position, cachedTransform.position))
							{
								AnimationClip jump = normalMotion.jump == null ? normalMotion.run : normalMotion.jump;
								CrossFade(jump);
								float animationLength = jump.length;
								Vector3 leaderMoveDir = leader.transform.forward;
								Vector3 dir = leader.cachedTransform.position - cachedTransform.position;
								dir.y = 0f;
								dir.Normalize();
								Vector3 moveDir =
									(Vector3.Cross(leaderMoveDir, dir).y > 0f) ?
										Quaternion.FromToRotation(Vector3.forward, -Vector3.right) * dir
										: Quaternion.FromToRotation(Vector3.forward, Vector3.right) * dir
									;
								const float jumpTime = 0.5f;
								agent.speed = speedGain * mstUnitAi.crossSpeed;
								// The jump target is half a second of travel at crossSpeed; the
								// unit then stops and waits out the rest of the jump clip.
								SetDestination(cachedTransform.position + moveDir * agent.speed * jumpTime);
								cachedTransform.rotation = Quaternion.LookRotation(dir);
								isJumping = true;
								FixUnity5NavMeshAgent();
								yield return new WaitForSeconds(jumpTime);
								if (mstUnitAi.notMoveTime <= fNotMoveTime_Current)
								{
									SetDestination(cachedTransform.position);
								}
								FixUnity5NavMeshAgent();
								yield return new WaitForSeconds(animationLength - jumpTime);
								isJumping = false;
								yield return WaitForNextFrame();
								continue;
							}
						}
					}
					if (Map.instance.mapType == MapType.LineDefense)
					{
						// Line-defense goals are recognised by object name, and the unit walks to
						// its own line target instead of the goal's pivot.
						if (target.cachedTransform.gameObject.name.StartsWith("PlayerDestinationForLineDefense") || target.cachedTransform.gameObject.name.StartsWith("EnemyDestinationForLineDefense"))
						{
							if (mstUnitAi.notMoveTime <= fNotMoveTime_Current)
							{
								SetDestination(L_diffence_Target);		// ダミーにする
							}
						}
						else
						{
							if (mstUnitAi.notMoveTime <= fNotMoveTime_Current)
							{
								SetDestination(target.cachedTransform.position);
							}
						}
					}
					else
					{
						if (mstUnitAi.notMoveTime <= fNotMoveTime_Current)
						{
							SetDestination(target.cachedTransform.position);
						}
					}
					UpdateWalk();
					
					yield return WaitForNextFrame();
				}
			}
		}
		// Whatever way the loop ends, movement stops, state returns to Idle and the skill roll
		// guard is reset.
		if (isLeader)
			SetDestination(cachedTransform.position);
		agent.updatePosition = false;
		state                  = State.Idle;
		FixUnity5NavMeshAgent();
		this._Reserve = _ReserveAS._default;
	}
	
	/// <summary>
	/// Moves moveAnchor to the root-motion pose at the body clip's current time, which lets callers
	/// read forward travel from moveNull.
	/// </summary>
	private void SampleAttackMoveSample(string clipName, AnimationClip moveClip)
	{
		if (moveClip == null)
			return;

		moveClip.SampleAnimation(moveAnchor, anim[clipName].time);
	}

	/// <summary>
	/// Parameters for one AttackAction run; cameraResetFrame and isSkill matter only for skills.
	/// </summary>
	public class AttackActionData
	{
		public IDamageable target;
		public UnitMotionTemplate.AttackAnimation action;
		public int cameraResetFrame;
        public bool isSkill;
	}
    
	/// <summary>
	/// Plays one attack or skill swing. Root motion is pushed through the agent, the weapons fire
	/// as each hit frame passes, effects spawn on their frames, and hit slow is honoured. It sets
	/// attackableTime and attackReleaseTime, which AttackTo and Update read. There may be a rolling
	/// follow-up.
	/// </summary>
	private IEnumerator AttackAction(AttackActionData data)
	{
		Vector3 p;
		if (data.target == null)
		{
			// With no target the aim point lies straight ahead at attack or skill range.
			p = this.center + cachedTransform.forward * (!data.isSkill ? attackRange : skillRange);
		}
		else
		{
			p = data.target.GetClosestPoint(this.center);
		}
		UnitMotionTemplate.AttackAnimation action = data.action;
		MstAttack.Param mstAttack = !(data.isSkill) ? this.mstAttack : this.mstSkillAttack;

		string clipName = Util.ClipName(action.clip);
		if (anim.IsPlaying(clipName))
		{
			// When the same clip is already playing, as in a repeated combo step, a copy under a
			// "_" name is added so the cross-fade blends between two states instead of restarting
			// one.
			clipName = "_" + clipName;
			AddClip(action.clip, clipName);
			anim.CrossFade(clipName, 0.1f, PlayMode.StopSameLayer);
		}
		else
		{
			CrossFade(action.clip, 0.1f);
		}
		moveNull.transform.localPosition = Vector3.zero;
		moveNull.transform.localRotation = Quaternion.identity;
		moveNull.transform.localScale = Vector3.one;
		
		Matrix4x4 baseL2W = cachedTransform.localToWorldMatrix;
		SampleAttackMoveSample(clipName, action.clipNull);
		Vector3 oldPos = this.moveNull.transform.localPosition;

		// attackSpeed is a percent, and 0 means normal speed. Example: 120 plays at 1.2x, so a 1.2
		// s clip ends in 1.0 s.
		float attackSpeed = mstWeapon.attackSpeed != 0 ? mstWeapon.attackSpeed * 0.01f : 1;
		foreach (AnimationState a in anim)
			a.speed = attackSpeed;
		float releaseLength = action.idle == null ? 0f : action.idle.length;
		// The next attack waits for the longer of the scaled clip and the attack's wait. Example:
		// 1.0 s clip time and wait 1.5 give 1.5 s.
		attackableTime = Time.time + Mathf.Max(action.clip.length / attackSpeed, mstAttack != null ? mstAttack.wait : 0);
		attackReleaseTime = Time.time;
		
		if (agent.enabled)
		{
			if (agent.pathStatus != NavMeshPathStatus.PathComplete)
			{
				agent.destination = cachedTransform.position;
			}
			agent.updatePosition = false;
			agent.updateRotation = false;
			speedGain          = 1f;
		}
		float attackTime    = 0f;
		float hitSlowSpeed = UnitParam.instance.hitSlowSpeed;

		if (action is UnitMotionTemplate.AttackAnimation)
		{
            // 即断ダメージ計算を求めるため
            float baseAttackTime = 100000;
            if(!data.isSkill){
                if (Map.instance!=null){

                    if (Map.instance.mapType == MapType.Boss || Map.instance.mapType == MapType.NormalRaid || Map.instance.mapType == MapType.MultiRaid)
                    {
                        if (GameController.instance.boss == this)
                        {
                            baseAttackTime = attackMotion.baseAttackFrame / 30f;
                            if (action.clip.length <= baseAttackTime)
                                baseAttackTime = action.clip.length;
                        }
                    }
                }
                unitAudio.PlayAttack(false);
            }
	        UnitController targetUnit = data.target as UnitController;
	        if (targetUnit != null)
	        {
	            // Shows the strain icon when the weaker terrain cost under attacker or target is
	            // below the suitability threshold.
	            int attackerHit = Mathf.Min( GetNavmeshLayerCostFromMask( currentNavmeshMask ), GetNavmeshLayerCostFromMask(targetUnit.currentNavmeshMask) );
	            if ( attackerHit < UnitParam.instance.suitableAreaThreshold )
	            {
	                if ( infoSweat2 != null )
					{
						infoSweat2.SetActive( true );
					}
					else
					{
						infoSweat2 = Object.Instantiate<GameObject>( UnitParam.instance.infoSweat2 );
						infoSweat2.GetComponent<SweatEffect>().target = cachedTransform;
					}
	            }
	        }
			UnitMotionTemplate.AttackFrame[] attackFrame    = action.attackFrame;
			int                              attackCount  = 0;
			int                              cancelEnableTime = 0;
			if (attackFrame.Length > 0)
			{
				// The roll cancel opens after the last hit window ends, measured in 30 fps frames
				// of attackTime.
				cancelEnableTime = attackFrame[attackFrame.Length - 1].end;
				if (cancelEnableTime == 0)
					cancelEnableTime = attackFrame[attackFrame.Length - 1].start + (int)(UnitParam.instance.meleeHitSpan * 30f);
			}
			int effectCount = 0;
			// Array.FindAll with an always-true predicate returns a copy, so sorting by frame does
			// not reorder the template's own array.
			UnitMotionTemplate.AnimationEffect[] animationEffect = System.Array.FindAll<UnitMotionTemplate.AnimationEffect>(action.attackEffect, e => true);
            if (animationEffect.Length > 1)
            {
                System.Array.Sort<UnitMotionTemplate.AnimationEffect>(animationEffect, (l, r) => { return l.frame - r.frame; });
            }
			// The loop runs past the clip length while hit slow is still counting down.
			while (attackTime < action.clip.length || hitSlowTime > 0f)
			{
				yield return WaitForNextFrame();

				// 足の移動量と前進量を合わせるための処理
				SampleAttackMoveSample(clipName, action.clipNull);
				Vector3 dPos                 = moveNull.transform.localPosition - oldPos;
				oldPos                       = moveNull.transform.localPosition;

				if (agent.enabled)
				{
					agent.updatePosition = true;
					// Root motion is converted with the matrix captured at swing start, so the
					// lunge keeps the original facing.
					agent.Move(baseL2W.MultiplyVector(dPos));
					agent.updatePosition = false;
					agent.updateRotation = false;
				}
				if (hitSlowTime > 0f)
				{
					// During hit slow the swing clock runs at hitSlowSpeed, so hit frames are
					// delayed too; normal speed returns when the timer ends.
					hitSlowTime -= Time.deltaTime;
					if (hitSlowTime <= 0)
					{
						foreach (AnimationState a in anim)
							a.speed = attackSpeed;
					}
					attackTime += Time.deltaTime * hitSlowSpeed;
				}
				else
					attackTime += Time.deltaTime * attackSpeed;
				
				rollingWindow  = cancelEnableTime < attackTime * 30f && hitSlowTime <= 0;
				if (baseAttackTime <= attackTime)
				{
					baseAttackTime = 100000;
					// The base attack deals attack x mstAttack.attack / 100 through GameController
					// and fires only once, since the trigger is reset to 100000.
					GameController.instance.OnBaseAttack(this, attack * mstAttack.attack / 100);
					if (attackMotion.baseAttackEffect != null)
					{
						Util.RootEffectInstantiate(attackMotion.baseAttackEffect, cachedTransform);
					}
				}
                
                if (data.isSkill && data.cameraResetFrame > 0 && data.cameraResetFrame < attackTime * 30f)
				{
					if (CameraController.instance != null)
						CameraController.instance.EndSkillCamera();
					else if (UnitPreviewController.instance != null)
						UnitPreviewController.instance.EndSkillCamera();
				}

				if (attackCount < attackFrame.Length)
				{
					// A window without an end frame lasts meleeHitSpan seconds. At most one window
					// and one effect start per frame, in order.
					float lifeTime    = UnitParam.instance.meleeHitSpan;
					if (attackFrame[attackCount].end > 0)
						lifeTime = (attackFrame[attackCount].end - attackFrame[attackCount].start) / 30f;

					if (attackFrame[attackCount].start < attackTime * 30f)
					{
                        MstSkill.Param mstSkill = data.isSkill ? this.mstSkill : null;

						if (rightWeapon != null)
							rightWeapon.GetComponent<WeaponController>().Fire(p, mstSkill, mstAttack, lifeTime);
						if (leftWeapon != null)
							leftWeapon.GetComponent<WeaponController>().Fire(p, mstSkill, mstAttack, lifeTime);
					
						rollingRequestWindow = true;
						++attackCount;
					}
				}
				
				if (effectCount < animationEffect.Length)
				{
					UnitMotionTemplate.AnimationEffect e = animationEffect[effectCount];
					if (e.frame < attackTime * 30f)
					{
						if (e.type == UnitMotionTemplate.EffectType.Weapon)
						{
							if (rightWeapon != null)
								Util.Instantiate(e.effect, rightWeapon.transform);
							if (leftWeapon != null)
								Util.Instantiate(e.effect, leftWeapon.transform);
						}
						else if (e.type == UnitMotionTemplate.EffectType.Root)
						{
							Util.RootEffectInstantiate(e.effect, cachedTransform);
						}
						++effectCount;
					}
				}
			}
			foreach (WeaponController weapon in GetComponentsInChildren<WeaponController>())
				weapon.EndAttack();

			if (infoSweat2 != null)
			{
				infoSweat2.SetActive(false);
			}

			foreach (AnimationState a in anim)
				a.speed = 1;
			// The pause after the swing lasts the attack's idle clip length, or 0 when there is
			// none.
			attackReleaseTime = Time.time + releaseLength;
			CrossFade(action.idle == null ? normalMotion.idle : action.idle);
		}
		else
		{
			Debug.LogError("Attack animation is not found!");
		}

		// Waits one frame; the roll follow-up is skipped if the game has left InGame.
		yield return 0;
		if (GameController.instance.state != GameController.State.InGame)
			yield break;
		// rollingAi is a percent chance for AI units to roll directly away from the target after a
		// swing.
		if (!isLeader && data.target != null && mstUnitAi.rollingAi > Random.Range(0f, 100f))
		{
			Vector2 vec2 = new Vector2();
			vec2.x = data.target.cachedTransform.position.x - cachedTransform.position.x;
			vec2.y = data.target.cachedTransform.position.z - cachedTransform.position.z;
			vec2 *= -1;
			Rolling(vec2.normalized);
		}

        FixUnity5NavMeshAgent();
	}
    
	/// <summary>
	/// Blends the hit direction toward a point 5 units along the navmesh path to this side's own
	/// reference point. The weight is the point's distance / 5 x z_directivity, capped at 1.
	/// Example: a point 5 units away with z 0.5 weights 0.5.
	/// </summary>
	private Vector3 KnockbackDir(Vector3 dir, float z_directivity)
	{
		dir = GetHorizontalDirection(dir);
		Vector3 p = this.GetNavigationNegativePoint(5f);
		float dist;
		Vector3 dir2;
		{
			Vector3 v = p - cachedTransform.position;
			dist = v.magnitude;
			dir2 = GetHorizontalDirection(p - cachedTransform.position);
		}
		return Vector3.Lerp(dir, dir2, Mathf.Min(dist / 5f * z_directivity, 1f)).normalized;
	}
	
	/// <summary>
	/// Resolves one weapon hit on a unit and returns false when the damage was cut, true otherwise.
	/// Hit chance is the weaker terrain cost under either unit x 2.5 minus the target's cost,
	/// clamped to 0..100. Example: 40 and 50 give 50 percent. A miss still deals a third of the
	/// damage.
	/// </summary>
	public bool WeaponHit(MstAttack.Param mstAttack, bool isSkill, UnitController target, int attackerNavmeshMask)
	{
		if (target.isDead)
			return false;
        
        int attackerHit = Mathf.Min(GetNavmeshLayerCostFromMask(attackerNavmeshMask), GetNavmeshLayerCostFromMask(target.currentNavmeshMask));
        int targetCost = target.GetNavmeshLayerCostFromMask( target.currentNavmeshMask );
		int hit = Mathf.Max(0, Mathf.Min(100, (int)(attackerHit * 2.5f - targetCost)));
		int rand = Random.Range(0, 100);
        bool avoidance = rand >= hit;
		// Critical uses the same roll: rand below critical is a critical, even on a miss.
		bool isCritical = rand < mstAttack.critical;
		StageInterfaceController.instance.PopHitRateLabel(hit, target.cachedTransform);
		Vector3 knockbackDir = target.KnockbackDir(target.cachedTransform.position - cachedTransform.position, mstAttack.knockbackZDir / 100f);
		bool damageCut, tagHit;
		int attack = target.CalcDamage(this, isSkill, mstAttack, avoidance, isCritical, out damageCut, out tagHit);

		GameController.instance.battleLog.Add(BattleEvent.AttackUnitToUnit(this, target, attack));
		target.Damage(this, attack, avoidance, isCritical, true, damageCut, tagHit);
		// Knock distance is 3 x knockbackMove percent along the blended direction.
		target.Knockback(CalcKnockback(mstAttack, mstWeapon), knockbackDir * 3f * (mstAttack.knockbackMove / 100f));
		if (!isEnemy && !isDead)
			GameController.instance.clearTriggerUnit = this;

		// Melee hits slow this attacker's animation for hitSlowTime, but only while it is
		// attacking or using a skill.
		if (mstAttack.attackType == AttackType.Melee)
		{
			if (state == State.Attack || state == State.Skill)
			{
				foreach (AnimationState a in anim)
					a.speed = UnitParam.instance.hitSlowSpeed;
				hitSlowTime = UnitParam.instance.hitSlowTime;
			}
		}
		return !damageCut;
	}

	/// <summary>
	/// Hits on breakable objects never miss and take no knockback.
	/// </summary>
	public bool WeaponHit(MstAttack.Param mstAttack, bool isSkill, BreakableObject bo)
	{
		if (bo.isDead)
			return false;

        bool isCritical = Random.Range(0, 100) < mstAttack.critical;
		bool damageCut, tagHit;
		int attack = bo.CalcDamage(this, isSkill, mstAttack, false, isCritical, out damageCut, out tagHit);

		GameController.instance.battleLog.Add(BattleEvent.AttackUnitToBreakableObject(this, bo, attack));
		bo.Damage(this, attack, false, isCritical, true, damageCut, tagHit);
		if (!isEnemy && !isDead)
			GameController.instance.clearTriggerUnit = this;
        
		if (mstAttack.attackType == AttackType.Melee)
		{
			if (state == State.Attack || state == State.Skill)
			{
				foreach (AnimationState a in anim)
					a.speed = UnitParam.instance.hitSlowSpeed;
				hitSlowTime = UnitParam.instance.hitSlowTime;
			}
		}
		return !damageCut;
	}
	
	/// <summary>
	/// Adds up to 5 percent noise either way. Example: 100 becomes 95 to 105.
	/// </summary>
	private int DamageNoise(int damage)
	{
		float range = Mathf.Abs(damage) / 20f;
		return Mathf.RoundToInt(damage + Random.Range(-range, range));
	}
    
	/// <summary>
	/// Damage a hit from attacker deals to this unit. Example: attack 200 at 150 percent gives 300.
	/// A critical makes 450. Resist 20 gives 360, and defense 60 gives 300. A +50 tag bonus gives
	/// 450, a miss a third of that (150), then noise, with a minimum of 1.
	/// </summary>
	public int CalcDamage(UnitController attacker, bool skillDamage, MstAttack.Param mstAttack, bool miss, bool critical, out bool damageCut, out bool tagHit)
	{
		damageCut = false;
		int attackerAttack = attacker.attack;
		if (mstAttack != null)
			attackerAttack = attackerAttack * mstAttack.attack / 100;

		if (critical)
			attackerAttack = (int)(attackerAttack * 1.5f);

		int resist = 0;
		switch (mstAttack.hitType)
		{
			case HitType.Melee:
				resist = CalcBuffedParam( meleeResist, BuffType.MeleeResist );
				if ( 70 <= resist && UnitParam.instance.meleeDamageCutEffect != null)
				{
					Util.Instantiate(UnitParam.instance.meleeDamageCutEffect, cachedTransform);
					damageCut = true;
				}
				break;
			case HitType.Ranged:
				resist = CalcBuffedParam( rangeResist, BuffType.RangeResist );
				if (70 <= resist && UnitParam.instance.rangedDamageCutEffect != null)
				{
					Util.Instantiate(UnitParam.instance.rangedDamageCutEffect, cachedTransform);
					damageCut = true;
				}
				break;
			case HitType.Area:
				resist = CalcBuffedParam( areaResist, BuffType.AreaResist );
				if (70 <= resist && UnitParam.instance.areaDamageCutEffect != null)
				{
					Util.Instantiate(UnitParam.instance.areaDamageCutEffect, cachedTransform);
					damageCut = true;
				}
				break;
		}

		int attack = attackerAttack * (100 - resist) / 100;
		attack = Mathf.Max(0, attack - this.defense);

		int totalTagEffect = 0;
		foreach (UnitTagEffect t in attacker.tagEffects)
		{
			// Sums the bonus of each attacker tag effect whose tag appears among this unit's tags.
			if (System.Array.Find(tags, tag => tag == t.tag) == t.tag)
				totalTagEffect += t.param;
		}
		tagHit = 0 < totalTagEffect;
		if (totalTagEffect != 0)
			attack = attack * (100 + totalTagEffect) / 100;
        if (miss)
            attack /= 3;

		attack = Mathf.Max(1, DamageNoise(attack));
		return attack;
	}
    
	/// <summary>
	/// Knockback is the buffed unit value scaled by the attack and weapon percentages. Example: 100
	/// x 50 / 100 x 200 / 100 = 100.
	/// </summary>
	private int CalcKnockback(MstAttack.Param mstAttack, MstWeapon.Param mstWeapon)
	{
		int knockback = CalcBuffedParam( mstUnit.knockback, BuffType.Knockback );
		if (mstAttack != null)
			knockback = knockback * mstAttack.knockback / 100;
		if (mstWeapon != null)
			knockback = knockback * mstWeapon.knockback / 100;
		return knockback;
	}
    
    /// <summary>
    /// Whether the skill button may reserve the skill: active, alive, has a skill, not a summon,
    /// not already used or reserved, and the buffed cost fits the coins held.
    /// </summary>
    public bool CanReserveSkill()
    {
		// Player側スキルは使用許可が出ていてかつスキルを使用していなければ使えるようになる
		if (gameObject.activeInHierarchy == false)
		{
			return false;
		}
		if (isDead)
		{
			return false;
		}
		if (this.mstSkill == null)
		{
			return false;
		}
		if (this.mstUnit.type == UnitType.Summon)
		{
			return false;
		}
        
		if (canReserveSkill == false)
		{
			return false;
		}
		if (reserveSkill == true)
		{
			return false;
		}
        
		int skillCost = CalcBuffedParam( mstUnit.skillCost, BuffType.CrystalCost );
		if (skillCost > CoinController.instance.Coin)
		{
			return false;
		}
		return true;	
    }
	
	public void ReserveSkill()
	{
		// スキルの使用を確定して終了する
		if (this.mstSkill == null)
		{
			return ;
		}
		
		if (reserveSkill == false)
		{
			// Forcing Hate to 1 passes the hate check in CanFireSkill at once.
			Hate = 1f;
			reserveSkill = true;
		}
		return ;
	}
	
	/// <summary>
	/// Whether a reserved or hate-driven skill may start now. Stunned or dead states refuse.
	/// Players need the coin cost, while enemies need skillCount of at least enemySkillTime x cost.
	/// Example: 2 and 5 require 10 seconds. Attack skills also need a target in skill range unless
	/// the unit ignores targets or does not auto-fire.
	/// </summary>
	private bool CanFireSkill()
	{
		if (this.mstSkill == null)
		{
			return false;
		}
		switch (state)
		{
			case State.Hold:
			case State.Rolling:
			case State.Knockback:
			case State.Dead:
				break;
			default:
				if (canReserveSkill == false)
					return false;
				if (attackableTime >= Time.time)
					return false;
				if (Hate < 1f)
					return false;
				if (side == Side.Player)
				{
					if (CoinController.instance.Coin < CalcBuffedParam(mstUnit.skillCost, BuffType.CrystalCost))
						return false;
				}
				else
				{
					if (skillCount < UnitParam.instance.enemySkillTime * CalcBuffedParam(mstUnit.skillCost, BuffType.CrystalCost))
						return false;
				}
				if (mstUnitAi.ignoreSkillTarget || !isAutoSkill)
					return true;
				if (mstSkill.skillType != SkillType.Attack)
					return true;
				if (attackTarget == null)
					return false;
				if (mstSkillAttack.attackType != AttackType.ToBase && !IsAttackableTarget(attackTarget, skillRange))
					return false;
			return true;
		}
		return false;
	}
    
	/// <summary>
	/// Starts the skill. Reservation flags clear before the early returns, so a once-only skill
	/// already used, or an enemy crystal-drop skill, consumes the reservation without firing. A
	/// cut-in movie plays when none is running; otherwise SkillTo starts directly.
	/// </summary>
	public void FireSkill()
	{
		// スキルを使っている特にActiveSkill
		CancelAttack();
		reserveSkill = false;
		canReserveSkill = false;

		if (mstSkill.skillLimiterType == SkillLimiterType.OnlyOnce && BuffController.instance.CheckSkillUse(mstSkill.id, isEnemy))
			return ;

		if (isEnemy && mstSkill.skillType == SkillType.DropCrystal)
			return ;
        
		IDamageable target = null;
		float distance = 0f;

		switch (mstSkill.skillType)
		{
			case SkillType.Attack:
				target   = attackTarget;
				if (attackTarget == null)
				target   = GameController.instance.GetNearestUnit(cachedTransform.position, float.MaxValue, cachedTransform.forward, 2 * Mathf.PI, isEnemy, mstUnitAi.targetPriority, out distance);
				break;
		}
		
		state = State.Skill;
        
        bool _cutin = true;

        _cutin = _cutin && !SkillMovieController.instance.Playing;

        BuffController.instance.SkillUse( mstSkill.id, isEnemy );

		if ( _cutin )
		{
			SkillMovieController.instance.Play( this, target);
		}
		else
		{
			StartCoroutine(SkillTo(target));
		}
	}
    
	/// <summary>
	/// Starts the skill swing from the cut-in model's pose by copying weight, time, speed and
	/// enabled from each same-named clip, so the hand-over is seamless.
	/// </summary>
	public void KickSkill( IDamageable target, UnitControllerBase ucb )
	{
		skillModel = ucb;
        
		foreach (AnimationState a in anim)
		{
			foreach (AnimationState b in ucb.anim)
			{
                if(a.clip.name.CompareTo(b.clip.name)==0)
				{
					a.weight  = b.weight;
					a.time    = b.time;
					a.speed   = b.speed;
					a.enabled = b.enabled;
                    break;
				}
			}
		}
		StartCoroutine(SkillTo(target));
	}
    
	/// <summary>
	/// Faces the target when mobile, plays the skill swing, or the first attack swing if there is
	/// no skill animation, then returns to Idle. A pending suicide applies once the swing ends.
	/// </summary>
	private IEnumerator SkillTo(IDamageable target)
	{
		if (mstUnit.moveSpeed > 0 && target != null)
			cachedTransform.rotation = Quaternion.LookRotation(GetHorizontalDirection(target.cachedTransform.position - cachedTransform.position));

		UnitMotionTemplate.AttackAnimation action = skillMotion.skill == null ? attackMotion.attack[0] : skillMotion.skill;
		int cameraResetFrame = skillMotion.skill == null ? 0 : skillMotion.cameraResetFrame;
		yield return StartCoroutine("AttackAction", new AttackActionData()
		                            {
			target            = target,
			action            = action,
			cameraResetFrame = cameraResetFrame,
            isSkill = true,
		});
        
        if ( GameController.instance != null )
        {
			if (isLeader)
				SetDestination(cachedTransform.position);
			this.agent.updatePosition = false;
			state = State.Idle;
        }
        
		skillModel = null;
		if (reserveSuicideAfterSkill)
			Damage(null, hp, false, false, false, false, false);

        FixUnity5NavMeshAgent();
	}
    
	/// <summary>
	/// Picks a resting destination for the unit's role and, while a path is still open, sets Walk
	/// or Idle from the distance left. motionReset false changes the state without cross-fading the
	/// animation.
	/// </summary>
	private void ToIdle(bool motionReset=true)
	{
		if (isLeader)
		{
			if (mstUnitAi.notMoveTime <= fNotMoveTime_Current)
			{
				SetDestination(cachedTransform.position);
			}
		}
		else if (isEnemy)
		{
			if (mstUnitAi.notMoveTime <= fNotMoveTime_Current && Map.instance.enemyDestination != null)
			{
				SetDestination(Map.instance.enemyDestination.position);
			}
		}
        else if (Map.instance.mapType == MapType.LineDefense && Map.instance.playerDestinationForLineDefense != null)
        {
            if (mstUnitAi.notMoveTime <= fNotMoveTime_Current)
            {
                SetDestination( L_diffence_Target );
            }
		}
		else
		{
			if (mstUnitAi.notMoveTime <= fNotMoveTime_Current)
			{
				SetDestination(cachedTransform.position);
			}
		}
        
		if (agent.pathStatus != NavMeshPathStatus.PathComplete)
		{
			if (mstUnitAi.notMoveTime <= fNotMoveTime_Current)
			{
				agent.updatePosition = true;
			}

			if (remainingDistance() < 0.1f)
			{
				if (state != State.Idle)
				{
					state = State.Idle;
					if (motionReset)
						CrossFade(normalMotion.idle);
				}
			}
			else
			{
				if (state != State.Walk)
				{
					state = State.Walk;
					if (motionReset)
						CrossFade(normalMotion.run);
					animationCount = 0;
				}
			}
		}
	}
    
	/// <summary>
	/// Stops an attack, idles without changing the animation, and withdraws a summon on the enemy
	/// side.
	/// </summary>
	public void CeaseFire()
	{
		if (state == State.Attack)
			CancelAttack();
		ToIdle(false);
		if (isEnemy && 0 < enemyId && mstUnit.type == UnitType.Summon)
			StartCoroutine(Withdraw());
	}
    
	/// <summary>
	/// Queues one UI attack for Update; it is ignored in any other state.
	/// </summary>
	public void PracticeStroke()
	{
		if (state == State.Idle || state == State.Walk || state == State.Attack)
			requestUIAttack = true;
	}
    
	/// <summary>
	/// Stops the string-started AttackTo and AttackAction coroutines and restores animation speed.
	/// It also ends weapon hits, the skill cut-in model and the skill camera. SkillTo, started
	/// without a name, keeps running.
	/// </summary>
	private void CancelAttack()
	{
        if (skillModel != null)
        {
            skillModel.CancelSkillMovie();
        }
		StopCoroutine("AttackTo");
		StopCoroutine("AttackAction");
		animationCount = 0;
		isJumping      = false;
		foreach (AnimationState animation in anim)
			animation.speed = 1;
		foreach (WeaponController weapon in GetComponentsInChildren<WeaponController>())
			weapon.EndAttack();
		if (state == State.WithdrawSkill || (state == State.Skill && isLeader))
			CameraController.instance.EndSkillCamera();
		if (infoSweat2 != null)
		{
			infoSweat2.SetActive(false);
		}
	}
    
	public void HealSkill(bool percent, float param, int effectID)
	{
		if (isDead)
		{
			return ;
		}
		EffectDatabase.Effect effect = System.Array.Find(EffectDatabase.instance.effect, ef => ef.id == effectID);
		if (effect != null)
		{
			Util.Instantiate(effect.effectPrefab, cachedTransform);
		}
		
		// Percent heals use maxHP. Example: 10 percent of 800 heals 80, capped at maxHP. A
		// negative amount is dealt as popup damage instead.
		float heal = (percent) ? (maxHP * param / 100f) : param;
		
		int damage = (int)heal;
		if (0 < damage)
		{
			if (hp < maxHP)
			{
				hp = Mathf.Min(hp + damage, maxHP);
				StageInterfaceController.instance.PopDamageLabel(damage, transform, !isEnemy, false, false, false);
			}
		}
		else if (damage < 0)
		{
			Damage(null, -damage, false, false, true, false, false);
		}
	}

	/// <summary>
	/// Applies damage: a popup, a threat update for non-leaders, hp loss and the hit flash unless
	/// the damage was cut. At zero hp it stops everything, drops crystals for map enemies, clears
	/// buffs, reports the death, plays the movie and last line once, and fades out.
	/// </summary>
	public void Damage(UnitController source, int damage, bool miss, bool critical, bool popup, bool damageCut, bool tagHit)
	{
		if (popup)
			StageInterfaceController.instance.PopDamageLabel(damage, cachedTransform, isEnemy, miss, critical, tagHit);
		if (!isLeader)
		{
			if (threatTarget != null && source != null)
			{
				Vector3 vec = source.cachedTransform.position - cachedTransform.position;
				// The closer of the current threat and the new attacker becomes the threat, with
				// squared distances compared.
				if (vec.sqrMagnitude < (threatTarget.cachedTransform.position - cachedTransform.position).sqrMagnitude)
					threatTarget = source;
			}
			else
			{
				threatTarget = source;
			}
		}

		hp -= damage;
		if (!damageCut)
		{
			modelTween.ResetToBeginning();
			modelTween.PlayForward();
			TweenChildrenColorProperty t = modelTween.GetComponent<TweenChildrenColorProperty>();
			// Only enemies switch the flash colour; player units keep the tween's own target
			// colour.
			if (this.isEnemy)
				t.to = UnitParam.instance.enemyDamageColor;
			t.ResetToBeginning();
			t.PlayForward();
		}
		if (hp <= 0)
		{
			hp = 0;
			CancelAttack();
			StopAllCoroutines();
			unitAudio.PlayDead();
			state                  = State.Dead;
			agent.updatePosition = false;
			agent.updateRotation = false;
			if (normalMotion.dead != null)
			{
				CrossFade(normalMotion.dead, 0.2f);
			}
			if ( isEnemy && enemyId > 0 )
			{
				MstMapEnemy.Param mstMapEnemy = MstMapEnemy.instance.Search(enemyId);
				if (mstMapEnemy != null)
				{
					CoinController.instance.ScatterCoin(mstMapEnemy.crystal, cachedTransform.position);
				}
			}
			hitCollision.enabled = false;
			
			if (infoSweat != null)
			{
				infoSweat.SetActive(false);
			}
			if (infoSweat2 != null)
			{
				infoSweat2.SetActive(false);
			}
            
			buffs.ForEach(buff => Object.Destroy(buff.effect));
			buffs.Clear();
            
			GameController.instance.OnDead(this, popup);
			if (isEnemy)
			{
				TreasureBoxController.instance.OnEnemyDead(this);
				if (despawnMovie != null)
				{
					StageMovie m = despawnMovie;
					despawnMovie = null;
					StageMovieController.instance.Play(m, 1f, false, true);
				}
			}
			if (!string.IsNullOrEmpty(partingShot))
			{			
				StageInterfaceController.instance.ShowSpeechBalloon(cachedTransform, mstUnit.id, partingShot, 0, partingShotTime);
				partingShot = null;
			}
			StartCoroutine(Fadeout());
		}
		else if (popup && 0 < damage)
		{
			unitAudio.PlayDamage(false);
		}
	}
    
	/// <summary>
	/// Death visuals. Colour fades to black over deadFadeStartTime, then materials switch to the
	/// dissolve shader and the threshold runs from -edgeScale up to 1. The death effect nearest in
	/// size spawns, and the unit waits for it to end before destroying materials and hiding.
	/// </summary>
	private IEnumerator Fadeout()
	{
		Renderer[] renderers = modelTween.GetComponentsInChildren<Renderer>();
		float      t         = 0f;
		while (t < 1f)
		{
			t += Time.deltaTime / normalMotion.deadFadeStartTime;
			foreach (Renderer r in renderers)
				if (r != null)
					foreach (Material mat in r.materials)
						mat.color = Color.Lerp(Color.white, Color.black, t);
			yield return WaitForNextFrame();
		}
		if (navMeshObstacle != null)
		{
			navMeshObstacle.SetActive(false);
		}
		UnitParam.DeathEffect deathEffect = UnitParam.instance.deathEffect;
        
		t = -deathEffect.edgeScale;
		foreach (Renderer r in renderers)
		{
			if (r == null || r == shadowRenderer)
				continue;

			foreach (Material mat in r.materials)
			{
				mat.shader = deathEffect.shader;
				mat.SetTexture("_AlphaTex", deathEffect.alphaTexture);
				mat.SetFloat("_Threshold", t);
				mat.SetColor("_EdgeColor", deathEffect.edgeColor);
				mat.SetFloat("_EdgeScale", deathEffect.edgeScale);
			}
		}
		GameObject effect = null;
		float scale = float.MaxValue;
		GameObject deathEffectPrefab = null;
		foreach (UnitParam.DeathEffectSet s in UnitParam.instance.deathEffectSet)
		{
			// Picks the effect whose scale x 100 is closest to the unit size. Example: size 150
			// with scales 1.0 and 1.4 gives diffs 50 and 10, so 1.4 wins.
			float diff = Mathf.Abs(s.scale * 100f - mstUnit.size);
			if (diff < scale)
			{
				scale = diff;
				deathEffectPrefab = s.effect;
			}
		}
		if (deathEffectPrefab != null)
		{
			effect = Util.Instantiate(deathEffectPrefab, cachedTransform);
		}
		if (shadowRenderer != null)
		{
			Color start = shadowRenderer.material.color;
			Color end   = start;
			end.a = 0f;
			// The dissolve and shadow fade run only when a shadow renderer exists.
			while (t < 1f)
			{
				yield return WaitForNextFrame();
                
				t += Time.deltaTime * deathEffect.speed;
                
				foreach (Renderer r in renderers)
					if (r != null)
						foreach (Material mat in r.materials)
							mat.SetFloat("_Threshold", t);
                
				shadowRenderer.material.color = Color.Lerp(start, end, t);
			}
		}
		while (effect != null)
			yield return WaitForNextFrame();
		foreach (Renderer r in renderers)
			if (r != null)
				foreach (Material mat in r.materials)
					Object.Destroy(mat);
		gameObject.SetActive(false);
        
        FixUnity5NavMeshAgent();
	}
    
	/// <summary>
	/// Adds a hit's knockback to the running total. Reaching the buffed threshold cancels attacks
	/// and rolls and starts _Knockback scaled by knockbackMove percent. Hits taken while already
	/// knocked back or using a skill are not counted.
	/// </summary>
	public void Knockback(int damage, Vector3 dir)
	{
		if (isDead)
			return;
        
        if (state != State.Knockback && state != State.Skill && state != State.WithdrawSkill)
        {
            knockbackPoint += damage;
            if (knockbackPoint >= CalcBuffedParam( maxKnockbackPoint, BuffType.KnockbackPoint))
			{
				CancelAttack();
				StopCoroutine("_Rolling");
                StartCoroutine("_Knockback", dir * Mathf.Max(0, mstUnit.knockbackMove) * 0.01f);
			}
		}
	}
    
	/// <summary>
	/// Slides from start to start + dir over the knockback clip length minus 0.2 seconds, easing
	/// with the shared curve. Each step moves by the gap between the curve point and the current
	/// position, so navmesh edges can clip the path.
	/// </summary>
	private IEnumerator _Knockback(Vector3 dir)
	{
		state       = State.Knockback;
		knockbackPoint = 0;
		anim.Stop(Util.ClipName(normalMotion.knockback));
		CrossFade(normalMotion.knockback, 0.2f);
		float time   = normalMotion.knockback.length - 0.2f;
        
        Vector3 start = cachedTransform.position;
        Vector3 end = start + dir;
        

		float t = 0f;
		while (t < 1f)
		{
			t += Time.deltaTime / time;
			agent.updatePosition = true;
			this.agent.Move( Vector3.Lerp( start, end, UnitParam.instance.knockbackAnimationCurve.Evaluate(t) ) - cachedTransform.position );
			agent.updatePosition = false;
			yield return WaitForNextFrame();
		}
		ToIdle();
		FixUnity5NavMeshAgent();
	}
	
	public void Tap()
	{
		receiveTap = true;
	}
    
	/// <summary>
	/// Input movement. Idle, Walk and Hold walk to the offset, and the gain maps 0..1 to 0.5..1
	/// speed. During an attack the offset only redirects the pending destination while the release
	/// pause lasts.
	/// </summary>
	public void Walk(Vector3 p, float gain)
	{
		if (isDead)
			return;
		switch (state)
		{
		case State.Idle:
		case State.Walk:
		case State.Hold:
			if (mstUnitAi.notMoveTime <= fNotMoveTime_Current)
				SetDestination(cachedTransform.position + p, gain * 0.5f + 0.5f);
			if (state != State.Walk)
			{
				state = State.Walk;
				CrossFade(normalMotion.run);
			}
			chaseTarget = null;
			break;
		case State.Attack:
		{
			speedGain = 1f;
			if (Time.time < attackReleaseTime && agent.pathStatus != NavMeshPathStatus.PathComplete)
				agent.destination = cachedTransform.position + p;
			break;
		}
		}
	}
    
	public void StopWalk()
	{
		speedGain = 1f;
		if (isDead)
			return;
		switch (state)
		{
		case State.Idle:
		case State.Walk:
		case State.Hold:
			if (mstUnitAi.notMoveTime <= fNotMoveTime_Current)
				SetDestination(cachedTransform.position);
			if (state != State.Idle)
			{
				state = State.Idle;
				CrossFade(normalMotion.idle);
			}
			break;
		case State.Attack:
		{
			if (Time.time < attackReleaseTime && agent.pathStatus != NavMeshPathStatus.PathComplete)
				agent.destination = cachedTransform.position;
			break;
		}
		}
	}
    
	/// <summary>
	/// Warps the agent to the transform and then moves it by the drag delta, so the drag respects
	/// navmesh edges.
	/// </summary>
	public void DragUnit(Vector3 p)
	{
		if (isDead)
			return;
		Vector3 pos = cachedTransform.position;
		agent.updatePosition = true;
		agent.Warp(pos);
		agent.Move(p - pos);
		agent.updatePosition = false;
	}
    
	/// <summary>
	/// One buff per type and sign is kept; a same-sign buff has param x b.param above 0. The
	/// stronger one, compared in absolute points, survives. Example: with attack 100, a +20 percent
	/// buff gives 20, which beats a +15 flat one. A new effect starts hidden when other buffs
	/// exist, and UpdateBuff rotates them.
	/// </summary>
	public void Buff(BuffType type, float param, bool percent, BuffLife lifeType, float expiredTime, UnitController owner)
	{
		BuffData buff = buffs.Find(b => b.type == type && 0 < param * b.param);
		if (buff != null)
		{
			if (GetBuffedParam(buff.type, Mathf.Abs(buff.param), buff.percent) > GetBuffedParam(type, Mathf.Abs(param), percent))
				return;
			Object.Destroy(buff.effect);
			buffs.Remove(buff);
		}
		buff             = new BuffData();
		buff.type       = type;
		buff.param      = param;
		buff.percent    = percent;
		buff.lifeType   = lifeType;
		buff.expiredTime = expiredTime;
		buff.owner      = owner;
        
		BuffEffectSet effect = System.Array.Find(UnitParam.instance.buffEffects, s => s.type == type);
		if (effect != null)
		{
			buff.effect = Util.Instantiate(0 < param ? effect.up : effect.down, cachedTransform);
			if (buff.effect != null)
			{
				SweatEffect sweat = buff.effect.GetComponent<SweatEffect>();
				if (sweat != null)
					sweat.target = cachedTransform;
				
				if (buffs.Count > 0)
					buff.effect.SetActive(false);
			}
		}
		buffs.Add(buff);
	}
    
	/// <summary>
	/// Converts a percent buff to points against the current stat; a flat buff returns its param
	/// unchanged.
	/// </summary>
	private float GetBuffedParam(BuffType type, float param, bool percent)
	{
		if (percent)
		{
			float b = 0;
			switch (type)
			{
			case BuffType.Attack:        b = attack; break;
			case BuffType.Plain:         b = navmeshLayerCost[0]; break;
			case BuffType.Wasteland:     b = navmeshLayerCost[1]; break;
			case BuffType.Desert:        b = navmeshLayerCost[2]; break;
			case BuffType.Water:         b = navmeshLayerCost[3]; break;
			case BuffType.Bush:          b = navmeshLayerCost[4]; break;
			case BuffType.Air:           b = navmeshLayerCost[5]; break;
			case BuffType.MoveSpeed:     b = mstUnit.moveSpeed; break;
			case BuffType.KnockbackPoint:b = maxKnockbackPoint; break;
			case BuffType.Knockback:     b = mstUnit.knockback; break;
			case BuffType.MeleeResist:   b = meleeResist; break;
			case BuffType.RangeResist:   b = rangeResist; break;
			case BuffType.AreaResist:    b = areaResist; break;
			case BuffType.CrystalCost:   b = mstUnit.skillCost; break;
			}
			return b * param / 100f;
		}
		return param;
	}

	/// <summary>
	/// One heal or poison tick from all passive buffs, netted and truncated. Example: maxHP 500
	/// with heal 2 percent + 5 and poison 1 percent gives 15 - 5 = 10 healed.
	/// </summary>
	public void TickTackPassiveBuff(PassiveSkillBuffData psbd, int updateCount)
	{
		if( m_ChkTickTackPassiveBuff == updateCount ) return;
		m_ChkTickTackPassiveBuff = updateCount;

		//持続回復/持続ダメージ
		if( isDead ) return;

		float heal = 0;
		for( int i=0; i<passiveBuffs.Count; i++ ){

			PassiveSkillBuffData buff = passiveBuffs[i];
			
			if( buff.skill.passiveSkillType == PassiveSkillType.Heal ){
				heal += maxHP * buff.skill.coefficient/100f;
				heal += buff.skill.constant;
			}else if( buff.skill.passiveSkillType == PassiveSkillType.Poison ){
				heal -= maxHP * buff.skill.coefficient/100f;
				heal -= buff.skill.constant;
			}
		}

		// 小数で保持すると大変なので切り捨て
		int damage = (int)heal;
		if (0 < damage)
		{
			// 回復
			if (hp < maxHP)
			{
				hp = Mathf.Min(hp + damage, maxHP);
				StageInterfaceController.instance.PopDamageLabel(damage, transform, !isEnemy, false, false, false);
			}
		}
		else if (damage < 0)
		{
			// ダメージ
			Damage(null, -damage, false, false, true, false, false);
		}
	}

	/// <summary>
	/// Each matching passive adds coefficient percent of base plus its constant. The sum is
	/// truncated and the result floored at 0. Example: base 45 at +10 percent gives 4.5, then 4,
	/// then 49.
	/// </summary>
	public int CalcPassiveBuffParam(int baseParam, PassiveSkillType type )
	{
		float ret = 0;

		for( int i=0; i<passiveBuffs.Count; i++ ){
			PassiveSkillBuffData buff = passiveBuffs[i];

			if( buff.skill.passiveSkillType == type ){
				ret += baseParam * buff.skill.coefficient/100f;
				ret += buff.skill.constant;
			}
		}

		// 小数で保持すると大変なので切り捨て
		int param = (int)ret;

		return Mathf.Max(0, baseParam + param);
	}

	public float CalcPassiveBuffParam(float baseParam, PassiveSkillType type )
	{
		float ret = 0;
		
		for( int i=0; i<passiveBuffs.Count; i++ ){
			PassiveSkillBuffData buff = passiveBuffs[i];
			
			if( buff.skill.passiveSkillType == type ){
				ret += baseParam * buff.skill.coefficient/100f;
				ret += buff.skill.constant;
			}
		}
		return Mathf.Max(0f, baseParam + ret);
	}

	/// <summary>
	/// Percent buffs apply to the base, not to each other, and each is truncated on its own.
	/// Example: base 100 with +10 and +20 percent gives 130, not 132. CrystalCost buffs subtract,
	/// and the result is floored at 0.
	/// </summary>
	public int CalcBuffedParam(int baseParam, BuffType type)
	{
		int ret = baseParam;
		for (int i = 0; i < buffs.Count; i++)
		{
			BuffData buff = buffs[i];
			if (buff.type != type)
				continue;
			if (buff.percent)
			{
                if (type == BuffType.CrystalCost)
                {
				    ret -= (int)(baseParam * buff.param / 100f);
                }
                else
                {
                    ret += (int)(baseParam * buff.param / 100f);
                }
			}
			else
            {
                if (type == BuffType.CrystalCost)
                {
                    ret -= (int)buff.param;
				}
                else
                {
				    ret += (int)buff.param;
                }
			}
		}
		return Mathf.Max(0, ret);
	}
	
	public float CalcBuffedParam(float baseParam, BuffType type)
	{
		float ret = baseParam;
		for (int i = 0; i < buffs.Count; i++)
		{
			BuffData buff = buffs[i];
			if (buff.type != type)
				continue;
			if (buff.percent)
			{
                if (type == BuffType.CrystalCost)
                {
				    ret -= baseParam * buff.param / 100f;
                }
                else
                {
                    ret += baseParam * buff.param / 100f;
                }
			}
			else
            {
                if (type == BuffType.CrystalCost)
                {
                    ret -= buff.param;
				}
                else
                {
				    ret += buff.param;
                }
			}
		}
		return Mathf.Max(0f, ret);
	}
    
	private void PushEffect(int id)
	{
		// effectStack stays sorted by id. A miss returns the complement of the insert index, and a
		// hit adds one to the reference count.
		int i = effectStack.BinarySearch(EffectStack.SearchThunk(id));
		if (i < 0)
		{
			EffectDatabase.Effect def = System.Array.Find(EffectDatabase.instance.effect, ef => ef.id == id);
			if (def != null)
			{
				EffectStack eff = new EffectStack();
				eff.id     = id;
				eff.count  = 1;
				eff.effect = Util.Instantiate(def.effectPrefab, cachedTransform);
				effectStack.Insert(~i, eff);
			}
		}
		else
		{
			++effectStack[i].count;
		}
	}
    
	private void PopEffect(int id)
	{
		int i = effectStack.BinarySearch(EffectStack.SearchThunk(id));
		if (0 <= i)
		{
			// The effect is destroyed only when its last reference is released.
			--effectStack[i].count;
			if (effectStack[i].count <= 0)
			{
				Object.Destroy(effectStack[i].effect);
				effectStack.RemoveAt(i);
			}
		}
	}
    
	/// <summary>
	/// Attach and detach must pair up, since each one adjusts the effect count for the skill's
	/// effect id.
	/// </summary>
	public void AttachPassiveSkillBuff(PassiveSkillBuffData buff)
	{
		PushEffect(buff.skill.effectId);
		passiveBuffs.Add(buff);
	}
    
	public void DetachPassiveSkillBuff(PassiveSkillBuffData buff)
	{
		PopEffect(buff.skill.effectId);
		passiveBuffs.Remove(buff);
	}
    
	public bool Raycast(Vector3 origin, float distance, Vector3 front, float maxAngle, out float len)
	{
		// The ray toward the body centre is turned back to within maxAngle radians of front, so
		// only a target inside the cone is hit. An origin inside the bounds always counts, with
		// len the distance to the centre.
		Vector3    dir = Vector3.RotateTowards(front, hitCollision.bounds.center - origin, maxAngle, 1f);
		RaycastHit info;
		if (hitCollision.bounds.Contains(origin))		// 体内にいるなら問答無用
		{
			len = (hitCollision.bounds.center - origin).magnitude;
			return true;
		}
		if (hitCollision.Raycast(new Ray(origin, dir), out info, distance))
		{
			len = info.distance;
			return true;
		}
		len = 0f;
		return false;
	}
	
	public bool Raycast(Vector3 origin, float distance, out float len)
	{
		Vector3    dir = hitCollision.bounds.center - origin;
		RaycastHit info;
		if (hitCollision.bounds.Contains(origin))		// 体内にいるなら問答無用
		{
			len = (hitCollision.bounds.center - origin).magnitude;
			return true;
		}
		if (hitCollision.Raycast(new Ray(origin, dir), out info, distance))
		{
			len = info.distance;
			return true;
		}
		len = 0f;
		return false;
	}

	public Vector3 GetClosestPoint(Vector3 origin)
	{
		return hitCollision.ClosestPointOnBounds(origin);
	}
    
	/// <summary>
	/// Point a given distance along the agent's path to the player destination. Example: corner
	/// gaps 3 and 4 with distance 5 use 3, then go 2/4 of the way along the second gap. Past the
	/// path end, the destination itself is returned.
	/// </summary>
	public Vector3 GetNavigationPoint(float distance)
	{
		NavMeshPath path = new NavMeshPath();
		agent.CalculatePath(Map.instance.playerDestination.position, path);
		for (int i = 0; i < path.corners.Length - 1; i++)
		{
			float dis = Vector3.Distance(path.corners[i], path.corners[i + 1]);
			if (distance < dis)
				return Vector3.Lerp(path.corners[i], path.corners[i + 1], distance / dis);
			distance -= dis;
		}
		return Map.instance.playerDestination.position;
	}
    
	public Vector3 GetNavigationNegativePoint(float distance)
	{
		// Players measure toward the player position and enemies toward the player destination,
		// falling back to their own position. Both ends snap to the navmesh within 20 units.
		Vector3 destination;
		if (!isEnemy)
			destination = Map.instance.playerPosition != null ? Map.instance.playerPosition.position : cachedTransform.position;
		else
			destination = Map.instance.playerDestination != null ? Map.instance.playerDestination.position : cachedTransform.position;
		Vector3 start = cachedTransform.position;
		NavMeshHit hit;
		if (NavMesh.SamplePosition(destination, out hit, 20f, NavMesh.AllAreas))
			destination = hit.position;
		if (NavMesh.SamplePosition(start, out hit, 20f, NavMesh.AllAreas))
			start = hit.position;
		NavMeshPath path = new NavMeshPath();
		NavMesh.CalculatePath(start, destination, NavMesh.AllAreas, path);
		for (int i = 0; i < path.corners.Length - 1; i++)
		{
			float dis = Vector3.Distance(path.corners[i], path.corners[i + 1]);
			if (distance < dis)
				return Vector3.Lerp(path.corners[i], path.corners[i + 1], distance / dis);
			distance -= dis;
		}
		return destination;
	}
    
	/// <summary>
	/// Roll request. In Idle or Walk it rolls at once. During an attack it rolls if the cancel
	/// window is open or queues it after the first hit. Any other state drops it.
	/// </summary>
	public void Rolling(Vector2 direction)
	{
		if (state != State.Idle && state != State.Walk)
		{
			if (state == State.Attack)
			{
				if (rollingWindow == false)
				{
					if (rollingRequestWindow)
					{
						requestRolling          = true;
						requestRollingDirection = direction;
					}
					else
						requestRolling = false;
					return;
				}
				Debug.Log("rollingWindow");
			}
			else
			{
				requestRolling = false;
				return;
			}
		}
		requestRolling             = false;
		rollingRequestWindow       = false;
		if (isDead)
			return;
		
		StartCoroutine("_Rolling", direction);
	}
    
	/// <summary>
	/// Dodge roll relative to the camera's horizontal facing. Progress runs over the roll clip
	/// minus 0.2 seconds and moves by the curve's step over rollingDistance. A tap inside the
	/// clamped cancel window brakes the roll into the cancel motion, then freezes for cancelFreeze
	/// seconds.
	/// </summary>
	private IEnumerator _Rolling(Vector2 direction)
	{
		AnimationClip rolling = normalMotion.rolling;
		if (rolling == null)
        {
            FixUnity5NavMeshAgent();
			yield break;
        }
		
		receiveTap           = false;
		AnimationClip rollingCancel = normalMotion.rollingCancel;
		AnimationClip idle         = normalMotion.idle;
		float time                 = rolling.length - 0.2f;
		CancelAttack();
		state = State.Rolling;
		anim.Stop(Util.ClipName(rolling));
		CrossFade(rolling, 0.2f);
		Util.RootEffectInstantiate(UnitParam.instance.rollingSmoke, cachedTransform);
		
		Vector3 forward = GetHorizontalDirection(CameraController.instance.cachedTransform.forward);
		Vector3 dir     = new Vector3(direction.x, 0, direction.y);
		cachedTransform.rotation = Quaternion.LookRotation(Quaternion.FromToRotation(Vector3.forward, forward) * dir);
		
		float t    = 0f;
		dir = dir * UnitParam.instance.rollingDistance;
		agent.updatePosition = false;
		agent.updateRotation = false;
		// The cancel window is clamped between 0.1 and 0.9 of the roll, and its end never before
		// its start.
		float windowStart = Mathf.Max(0.1f, Mathf.Min(UnitParam.instance.rollingCancelWindowStart, 0.9f));
		float windowEnd   = Mathf.Max(windowStart, Mathf.Min(UnitParam.instance.rollingCancelWindowEnd, 0.9f));
		float cancelFreeze = Mathf.Max(0f, Mathf.Min(UnitParam.instance.rollingCancelFreeze, 1f));
		Vector3 spd = Vector3.zero;
		bool fcancel = false;
		while (t < 1f)
		{
			if (GameController.instance.state != GameController.State.InGame)
				yield break;
			if (windowStart <= t && t <= windowEnd && rollingCancel != null && receiveTap)
			{
				fcancel = true;
				break ;
			}
			float dt = Time.deltaTime;
			Vector3 dpos = dir * (UnitParam.instance.rollingAnimationCurve.Evaluate(t + dt / time) - UnitParam.instance.rollingAnimationCurve.Evaluate(t));
            spd = dpos / dt;
			agent.updatePosition = true;
			this.agent.Move(dpos);
			agent.updatePosition = false;
			t += dt / time;

			yield return WaitForNextFrame();
		}
		if (fcancel)
		{
            // The cancel brakes at a constant 70 m/s² from the last roll speed. Example: 7 m/s
            // stops after 0.1 s and 0.35 m.
            float accel = -70f;		// m/s^2
            Vector3 spdv = spd.normalized;
            float v0 = spd.magnitude;
            float tt = -v0 / accel;
            t = 0;
			CrossFade(rollingCancel, 0.1f);
			while (t < tt)
			{
				if (GameController.instance.state != GameController.State.InGame)
					yield break;
				if (tt - t < 0.1f)
				{
					if (idle != null)
					{
						CrossFade(idle, 1f);
					}
					idle = null;
				}
				float dt = Time.deltaTime;
				agent.updatePosition = true;
				// Each step moves by the change in v0 t + 0.5 a t² between t and t + dt.
				agent.Move( spdv * ((0.5f * accel * (t+dt) + v0) * (t+dt) - (0.5f * accel * t + v0) * t) );
				agent.updatePosition = false;
				t += dt;
				yield return WaitForNextFrame();
			}
			if (idle != null)
			{
				CrossFade(idle, 1f);
			}
			t = 0f;
			while (t < cancelFreeze)
			{
				if (GameController.instance.state != GameController.State.InGame)
					yield break;
				float dt = Time.deltaTime;
				t += dt;
				yield return WaitForNextFrame();
			}
		}
		ToIdle();
		FixUnity5NavMeshAgent();
	}
    
	/// <summary>
	/// Turns to face a point over the jump clip's length, or over defaultRotateTime with no jump
	/// clip. Yaw comes from atan2 of the x and z offsets.
	/// </summary>
	public IEnumerator LookAndRotate(Vector3 position)
	{
		float time;
		if (normalMotion.jump != null)
		{
			anim.CrossFadeQueued(Util.ClipName(normalMotion.jump), 0.2f, QueueMode.PlayNow);
			anim.CrossFadeQueued(Util.ClipName(normalMotion.idle), 0.2f, QueueMode.CompleteOthers);
			time = normalMotion.jump.length;
		}
		else
		{
			time = UnitParam.instance.defaultRotateTime;
		}
		float            t     = 0f;
		Quaternion       from  = cachedTransform.rotation;
		Vector3          angle = cachedTransform.eulerAngles;
		angle.y = Mathf.Atan2(position.x - cachedTransform.position.x, position.z - cachedTransform.position.z) * Mathf.Rad2Deg;
		Quaternion       to  = Quaternion.Euler(angle);
		while (t < time)
		{
			t += Time.deltaTime;
			cachedTransform.rotation = Quaternion.Lerp(from, to, t / time);
			yield return WaitForNextFrame();
		}
		FixUnity5NavMeshAgent();
	}
    
    /// <summary>
    /// Copies the built model for display elsewhere, with its shadow hidden.
    /// </summary>
    public GameObject CloneModel()
    {
        if (model == null)
            return null;
        
        var r = Object.Instantiate<GameObject>(model);
        r.GetComponentInChildren<UnitShadow>().gameObject.SetActive(false);
		return r ;
    }
    
    public void RequestKnockBack(UnitController pivot, float knockBack)
    {
        Vector3 dir = KnockbackDir(pivot.cachedTransform.position - cachedTransform.position, 1);
		// Passing the full threshold as knockback normally triggers the knockback at once, unless
		// a KnockbackPoint buff raises the threshold.
		Knockback(maxKnockbackPoint, dir * 3f * knockBack);
    }

	Transform IDamageable.cachedTransform { get { return cachedTransform; } }
}
