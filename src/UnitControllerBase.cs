/*
 * Sets up a battle unit from its master data and plays a skill cut-in followed by the skill's
 * attack action. BaseInitialize resolves the unit's attack, skill and AI records. It merges tags
 * and summed tag effects from the unit, weapon and avatar parts, registers every motion clip on
 * the child Animation, and then initializes the audio source. Copy mirrors another controller onto
 * a duplicated hierarchy by remapping scene references through matching child indices.
 * PlaySkillMovie starts _PlaySkillMovie, which runs the cut-in and then waits on
 * SkillMovieAttackAction; CancelSkillMovie stops that second stage, and skillMoviePlaying and
 * skillCutinPlaying report progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitControllerBase : MonoBehaviour
{
	public enum Side
	{
		Player,
		Npc,
		Enemy,
	}

	public Transform cachedTransform { get; private set; }
	public Side side { get; private set; }
	public bool isEnemy	{ get { return side == Side.Enemy; } }
	public bool isNpc	{ get { return side == Side.Npc; } }
	public Animation anim { get; private set; }
	public UnitAudioSource unitAudio { get; private set; }

	public EntryUnit entryUnit { get; private set; }
	public UnitDatabase.Unit unitDB { get; private set; }
	public MstUnit.Param mstUnit { get; private set; }
	public MstAttack.Param mstAttack { get; private set; }
	public MstSkill.Param mstSkill { get; private set; }
	public MstWeapon.Param mstWeapon { get; private set; }
	public MstAttack.Param mstSkillAttack { get; private set; }
	public MstUnitAi.Param mstUnitAi { get; private set; }
	public UnitTag[] tags { get; private set; }
	public UnitTagEffect[] tagEffects { get; private set; }

	public float attackRange { get; protected set; }
	public float skillRange { get; protected set; }
	protected Collider hitCollision;

	public bool useSubWeapon { get; protected set; }
	/// <summary>
	/// The three motion getters pick the sub-weapon or main-weapon template by useSubWeapon and
	/// return null while unitDB is unset, so useSubWeapon must already hold its final value when
	/// clips are registered.
	/// </summary>
	public UnitNormalMotionTemplate normalMotion { get { return unitDB != null ? (useSubWeapon ? unitDB.subWeaponNormal : unitDB.mainWeaponNormal) : null; } }
	public UnitAttackMotionTemplate attackMotion { get { return unitDB != null ? (useSubWeapon ? unitDB.subWeaponAttack : unitDB.mainWeaponAttack) : null; } }
	public UnitSkillMotionTemplate skillMotion { get { return unitDB != null ? (useSubWeapon ? unitDB.subWeaponSkill : unitDB.mainWeaponSkill) : null; } }

	/// <summary>
	/// Reads the bounds of hitCollision, which this class assigns only in Copy, so hitCollision
	/// must be set before center is read.
	/// </summary>
	public Vector3 center {	get { return hitCollision.bounds.center; } }
	public GameObject rightWeapon { get; protected set; }
	public GameObject leftWeapon { get; protected set; }
	public GameObject cameraRoot { get; protected set; }
	public bool skillMoviePlaying { get; protected set; }
	public bool skillCutinPlaying { get; protected set; }
	/// <summary>
	/// While positive, SkillMovieAttackAction counts this down and advances attack time at
	/// hitSlowSpeed instead of attackSpeed.
	/// </summary>
	public float hitSlowTime { get; protected set; }

	/// <summary>
	/// Drops the vertical component before normalizing, so (3, 5, 4) becomes (0.6, 0, 0.8); a
	/// purely vertical input yields the zero vector.
	/// </summary>
	protected static Vector3 GetHorizontalDirection(Vector3 direction)
	{
		direction.y = 0.0f;
		return direction.normalized;
	}

	/// <summary>
	/// Walks model and ref_model in lockstep by child index and returns the node of model that sits
	/// at the same path as ref_target does under ref_model. Both hierarchies must share child order
	/// along that path, or GetChild throws or the wrong node is returned; null means ref_target is
	/// not under ref_model.
	/// </summary>
	private static GameObject SearchObject(GameObject model, GameObject ref_model, GameObject ref_target)
	{
		if (ref_model == ref_target)
		{
			return model;
		}

		for (int i = 0; i < ref_model.transform.childCount; i++)
		{
			GameObject obj = SearchObject(model.transform.GetChild(i).gameObject, ref_model.transform.GetChild(i).gameObject, ref_target);
			if (obj != null)
			{
				return obj;
			}
		}

		return null;
	}

	/// <summary>
	/// Merges by tag: an existing entry has its param increased in place, otherwise a new entry is
	/// appended. For example, tag A with 10 from the unit and A with 5 from the weapon end as one
	/// entry A with 15.
	/// </summary>
	private static void AddTagEffect(List<UnitTagEffect> effectList, UnitTag tag, int param)
	{
		UnitTagEffect effect = effectList.Find((UnitTagEffect e) => { return e.tag == tag; });
		if (effect != null)
		{
			effect.param += param;
		}
		else
		{
			effectList.Add(new UnitTagEffect{ tag = tag, param = param });
		}
	}

	/// <summary>
	/// Feeds an avatar part's five effect slots into the merge, skipping INVALID slots; a null part
	/// adds nothing.
	/// </summary>
	private static void AddTagEffect(MstAvatar.Param _mstAvatar, List<UnitTagEffect> effectList)
	{
		if (_mstAvatar == null)
		{
			return;
		}

		if (_mstAvatar.tagEffect1 != UnitTag.UnitTag_INVALID)
		{
			AddTagEffect(effectList, _mstAvatar.tagEffect1, _mstAvatar.tagEffectP1);
		}
		if (_mstAvatar.tagEffect2 != UnitTag.UnitTag_INVALID)
		{
			AddTagEffect(effectList, _mstAvatar.tagEffect2, _mstAvatar.tagEffectP2);
		}
		if (_mstAvatar.tagEffect3 != UnitTag.UnitTag_INVALID)
		{
			AddTagEffect(effectList, _mstAvatar.tagEffect3, _mstAvatar.tagEffectP3);
		}
		if (_mstAvatar.tagEffect4 != UnitTag.UnitTag_INVALID)
		{
			AddTagEffect(effectList, _mstAvatar.tagEffect4, _mstAvatar.tagEffectP4);
		}
		if (_mstAvatar.tagEffect5 != UnitTag.UnitTag_INVALID)
		{
			AddTagEffect(effectList, _mstAvatar.tagEffect5, _mstAvatar.tagEffectP5);
		}
	}

	/// <summary>
	/// Adds an avatar part's valid tags to the set, so duplicates across sources collapse; a null
	/// part adds nothing.
	/// </summary>
	private static void AddTag(MstAvatar.Param _mstAvatar, HashSet<UnitTag> tagList)
	{
		if (_mstAvatar == null)
		{
			return;
		}

		if (_mstAvatar.tag1 != UnitTag.UnitTag_INVALID)
		{
			tagList.Add(_mstAvatar.tag1);
		}
		if (_mstAvatar.tag2 != UnitTag.UnitTag_INVALID)
		{
			tagList.Add(_mstAvatar.tag2);
		}
		if (_mstAvatar.tag3 != UnitTag.UnitTag_INVALID)
		{
			tagList.Add(_mstAvatar.tag3);
		}
		if (_mstAvatar.tag4 != UnitTag.UnitTag_INVALID)
		{
			tagList.Add(_mstAvatar.tag4);
		}
		if (_mstAvatar.tag5 != UnitTag.UnitTag_INVALID)
		{
			tagList.Add(_mstAvatar.tag5);
		}
	}

	/// <summary>
	/// A null clip is ignored, so optional motion slots can be passed unchecked. Non-looping clips
	/// get ClampForever so they hold their last frame instead of stopping.
	/// </summary>
	protected void AddClip(AnimationClip clip, string clipName = null)
	{
		if (clip != null)
		{
			if (clipName == null)
			{
				anim.AddClip(clip, Util.ClipName(clip));
			}
			else
			{
				anim.AddClip(clip, clipName);
			}
			AnimationState state = clipName == null ? anim[Util.ClipName(clip)] : anim[clipName];
			if (state.wrapMode != WrapMode.Loop)
			{
				state.wrapMode = WrapMode.ClampForever;
			}
		}
	}

	/// <summary>
	/// Looks the state up by Util.ClipName, so the clip must have been registered through AddClip
	/// without a custom name.
	/// </summary>
	public void CrossFade(AnimationClip clip, float fade = 0.2f)
	{
		anim.CrossFade(Util.ClipName(clip), fade);
	}

	/// <summary>
	/// Must run before any playback method. It needs a child Animation and UnitAudioSource,
	/// non-null _mstUnit and _mstWeapon, and non-null normal, attack and skill templates for the
	/// chosen weapon set.
	/// </summary>
	protected void BaseInitialize(EntryUnit _entryUnit, UnitDatabase.Unit _unit, MstUnit.Param _mstUnit, bool _useSubWeapon, MstWeapon.Param _mstWeapon, Avatar _avatar, Side _side)
	{
		cachedTransform = transform;
		anim = GetComponentInChildren<Animation>();
		unitAudio = GetComponentInChildren<UnitAudioSource>();

		entryUnit = _entryUnit;
		unitDB = _unit;
		mstUnit = _mstUnit;
		side = _side;
		if (_mstUnit.mstAttack > 0) {
			mstAttack = MstAttack.instance.Search(_mstUnit.mstAttack);
		}
		// When the sub weapon is used, its attack lookup replaces the main one; unlike the main
		// id, this path has no check for a positive id.
		if (_useSubWeapon) {
			mstAttack = MstAttack.instance.Search(_mstUnit.mstSubAttack);
		}
		if (_mstUnit.skill > 0) {
			mstSkill = MstSkill.instance.Search(_mstUnit.skill);
			if (mstSkill != null && mstSkill.skillType == SkillType.Attack) {	// 攻撃スキルの場合攻撃情報を取得
				mstSkillAttack = MstAttack.instance.Search(Convert.ToInt32(mstSkill.param1));
			}
			// The skill is dropped when the sub weapon's type differs from the main weapon's. This
			// step reads both normal templates from unitDB.
			if (_useSubWeapon && unitDB.mainWeaponNormal.weaponType != unitDB.subWeaponNormal.weaponType) {
				mstSkill = null;
				mstSkillAttack = null;
			}
		}
		mstUnitAi = MstUnitAi.instance.Search(_mstUnit.ai);
		// A missing AI record is only logged, and initialization continues with mstUnitAi null.
		if (mstUnitAi == null) {
			Debug.LogError("MstUnitAi is not found!:" + _mstUnit.id + ":" + _mstUnit.name);
		}
		mstWeapon = _mstWeapon;

		useSubWeapon = _useSubWeapon;

		// A set removes duplicate tags across unit, weapon and avatar; the array's order follows
		// set enumeration, not slot order.
		HashSet<UnitTag> tagList = new HashSet<UnitTag>();
		if (_mstUnit.tag1 != UnitTag.UnitTag_INVALID) {
			tagList.Add(_mstUnit.tag1);
		}
		if (_mstUnit.tag2 != UnitTag.UnitTag_INVALID) {
			tagList.Add(_mstUnit.tag2);
		}
		if (_mstUnit.tag3 != UnitTag.UnitTag_INVALID) {
			tagList.Add(_mstUnit.tag3);
		}
		if (_mstUnit.tag4 != UnitTag.UnitTag_INVALID) {
			tagList.Add(_mstUnit.tag4);
		}
		if (_mstUnit.tag5 != UnitTag.UnitTag_INVALID) {
			tagList.Add(_mstUnit.tag5);
		}
		if (_mstWeapon.tag1 != UnitTag.UnitTag_INVALID) {
			tagList.Add(_mstWeapon.tag1);
		}
		if (_mstWeapon.tag2 != UnitTag.UnitTag_INVALID) {
			tagList.Add(_mstWeapon.tag2);
		}
		if (_mstWeapon.tag3 != UnitTag.UnitTag_INVALID) {
			tagList.Add(_mstWeapon.tag3);
		}
		if (_mstWeapon.tag4 != UnitTag.UnitTag_INVALID) {
			tagList.Add(_mstWeapon.tag4);
		}
		if (_mstWeapon.tag5 != UnitTag.UnitTag_INVALID) {
			tagList.Add(_mstWeapon.tag5);
		}

		if (_avatar != null)
		{
			AddTag(_avatar.head, tagList);
			AddTag(_avatar.upper, tagList);
			AddTag(_avatar.downer, tagList);
			AddTag(_avatar.whole, tagList);
		}
		tags = new List<UnitTag>(tagList).ToArray();

		// Unlike tags, effects are summed per tag across the unit, then the weapon, then the
		// avatar parts; list order is the order of first appearance.
		List<UnitTagEffect> effectList = new List<UnitTagEffect>();
		if (_mstUnit.tagEffect1 != UnitTag.UnitTag_INVALID) {
			AddTagEffect(effectList, _mstUnit.tagEffect1, _mstUnit.tagEffectP1);
		}
		if (_mstUnit.tagEffect2 != UnitTag.UnitTag_INVALID) {
			AddTagEffect(effectList, _mstUnit.tagEffect2, _mstUnit.tagEffectP2);
		}
		if (_mstUnit.tagEffect3 != UnitTag.UnitTag_INVALID) {
			AddTagEffect(effectList, _mstUnit.tagEffect3, _mstUnit.tagEffectP3);
		}
		if (_mstUnit.tagEffect4 != UnitTag.UnitTag_INVALID) {
			AddTagEffect(effectList, _mstUnit.tagEffect4, _mstUnit.tagEffectP4);
		}
		if (_mstUnit.tagEffect5 != UnitTag.UnitTag_INVALID) {
			AddTagEffect(effectList, _mstUnit.tagEffect5, _mstUnit.tagEffectP5);
		}
		if (_mstWeapon.tagEffect1 != UnitTag.UnitTag_INVALID) {
			AddTagEffect(effectList, _mstWeapon.tagEffect1, _mstWeapon.tagEffectP1);
		}
		if (_mstWeapon.tagEffect2 != UnitTag.UnitTag_INVALID) {
			AddTagEffect(effectList, _mstWeapon.tagEffect2, _mstWeapon.tagEffectP2);
		}
		if (_mstWeapon.tagEffect3 != UnitTag.UnitTag_INVALID) {
			AddTagEffect(effectList, _mstWeapon.tagEffect3, _mstWeapon.tagEffectP3);
		}
		if (_mstWeapon.tagEffect4 != UnitTag.UnitTag_INVALID) {
			AddTagEffect(effectList, _mstWeapon.tagEffect4, _mstWeapon.tagEffectP4);
		}
		if (_mstWeapon.tagEffect5 != UnitTag.UnitTag_INVALID) {
			AddTagEffect(effectList, _mstWeapon.tagEffect5, _mstWeapon.tagEffectP5);
		}

		if (_avatar != null)
		{
			AddTagEffect(_avatar.head, effectList);
			AddTagEffect(_avatar.upper, effectList);
			AddTagEffect(_avatar.downer, effectList);
			AddTagEffect(_avatar.whole, effectList);
		}
		tagEffects = effectList.ToArray();

		AddClip(normalMotion.idle);
		AddClip(normalMotion.idleRelax);
		AddClip(normalMotion.run);
		AddClip(normalMotion.dead);
		AddClip(normalMotion.knockback);
		AddClip(normalMotion.rolling);
		AddClip(normalMotion.rollingCancel);

		AddClip(normalMotion.enter);
		AddClip(normalMotion.cutin);
		AddClip(normalMotion.jump);
		AddClip(normalMotion.withdraw);
		AddClip(normalMotion.celebration);

		// Registers the clip and idle of every attack entry, so attackMotion.attack must be
		// non-null.
		for (int i = 0; i < attackMotion.attack.Length; i++)
		{
			AddClip(attackMotion.attack[i].clip);
			AddClip(attackMotion.attack[i].idle);
		}

		if (skillMotion.skill != null)
		{
			AddClip(skillMotion.skill.clip);
			AddClip(skillMotion.skill.idle);
		}

		if (skillMotion.skillCutin != null)
		{
			AddClip(skillMotion.skillCutin.clip);
			AddClip(skillMotion.skillCutin.idle);
		}

		// Audio is initialized last, after every field it could read has been set.
		unitAudio.Init(this);
	}

	/// <summary>
	/// Data fields share the source's references, including the same tags and tagEffects arrays and
	/// effect objects. Scene objects are remapped from src_root to dst_root, and a null source
	/// stays null. unitAudio, cameraRoot and the playing flags are not copied.
	/// </summary>
	public void Copy(GameObject dst_root, GameObject src_root, UnitControllerBase src)
	{
		cachedTransform = transform;
		side = src.side;
		anim = src.anim == null ? null : SearchObject(dst_root, src_root, src.anim.gameObject).GetComponent<Animation>();
		entryUnit = src.entryUnit;
		unitDB = src.unitDB;
		mstUnit = src.mstUnit;
		mstAttack = src.mstAttack;
		mstSkill = src.mstSkill;
		mstWeapon = src.mstWeapon;
		mstSkillAttack = src.mstSkillAttack;
		mstUnitAi = src.mstUnitAi;
		useSubWeapon = src.useSubWeapon;
		tags = src.tags;
		tagEffects = src.tagEffects;
		attackRange = src.attackRange;
		skillRange = src.skillRange;
		hitCollision = src.hitCollision == null ? null : SearchObject(dst_root, src_root, src.hitCollision.gameObject).GetComponent<Collider>();
		rightWeapon = src.rightWeapon == null ? null : SearchObject(dst_root, src_root, src.rightWeapon);
		leftWeapon = src.leftWeapon == null ? null : SearchObject(dst_root, src_root, src.leftWeapon);
		hitSlowTime = src.hitSlowTime;
	}

	/// <summary>
	/// Returns immediately with a QuantizedAnimation for anim while the coroutine keeps running.
	/// </summary>
	public QuantizedAnimation PlaySkillMovie(SkillCutin skillCutin, IDamageable target, UnitController base_uc)
	{
		StartCoroutine(_PlaySkillMovie(skillCutin, target, base_uc));
		return QuantizedAnimation.Assign(anim);
	}

	private IEnumerator _PlaySkillMovie(SkillCutin skillCutin, IDamageable target, UnitController base_uc)
	{
		skillMoviePlaying = true;
		skillCutinPlaying = true;

		// Turns toward the target on the horizontal plane only for units with a positive
		// moveSpeed.
		if (mstUnit.moveSpeed > 0 && target != null) {
			cachedTransform.rotation = Quaternion.LookRotation(GetHorizontalDirection(target.cachedTransform.position - cachedTransform.position));
		}

		// Without a cut-in template, the first attack animation stands in, and voiceFrame is set
		// to a frame the elapsed count is not expected to pass, so no voice plays.
		var cutin = skillMotion.skillCutin == null ? attackMotion.attack[0] : skillMotion.skillCutin;
		float voiceFrame = skillMotion.skillCutin == null ? 99999 : skillMotion.voiceFrame;
		ActiveAnimation aa = ActiveAnimation.Play(anim, Util.ClipName(cutin.clip), AnimationOrTween.Direction.Forward);
		int effectCount = 0;
		float time = 0.0f;
		// The always-true FindAll copies the template's array, so the sort below does not reorder
		// shared data. Sorting ascending by frame lets the loop consume effects in order with a
		// single index.
		var animationEffect = Array.FindAll<UnitMotionTemplate.AnimationEffect>(cutin.attackEffect, (UnitMotionTemplate.AnimationEffect e) => { return true; });
		if (animationEffect.Length > 1) {
			Array.Sort(animationEffect, (UnitMotionTemplate.AnimationEffect l, UnitMotionTemplate.AnimationEffect r) => {
				return l.frame - r.frame;
			});
		}

		// Continues while the cut-in object is active or the animation still plays. Time counts at
		// 30 frames per second, so an effect at frame 45 fires once 1.5 s have passed. At most one
		// effect fires per frame, so effects sharing a frame fire on consecutive frames.
		while (skillCutin.gameObject.activeInHierarchy || aa.isPlaying) {
			time += RealTime.deltaTime;	// スキップできるのでRealTimeを
			if (voiceFrame < time * 30.0f) {
				// Resetting the threshold makes the voice fire once.
				voiceFrame = 99999;
				base_uc.unitAudio.PlaySkill();
			}
			if (effectCount < animationEffect.Length) {
				var e = animationEffect[effectCount];
				if (e.frame < time * 30.0f) {
					GameObject go = null;
					if (e.type == UnitMotionTemplate.EffectType.Weapon) {
						if (rightWeapon != null) {
							go = Util.ActiveEffect(Util.Instantiate(e.effect, rightWeapon.transform));
						}
						if (leftWeapon != null) {
							go = Util.ActiveEffect(Util.Instantiate(e.effect, leftWeapon.transform));
						}
					} else if (e.type == UnitMotionTemplate.EffectType.EnemyVisible) {
						// Reveals the opposing side in the movie: an enemy's cut-in shows the
						// player side, and any other unit's shows the enemy side.
						if (base_uc.isEnemy) {
							SkillMovieController.instance.VisiblePlayer();
						} else {
							SkillMovieController.instance.VisibleEnemy();
						}
					} else {
						go = Util.ActiveEffect(Util.RootEffectInstantiate(e.effect, cachedTransform));
					}
					if (go != null) {
						NGUITools.SetLayer(go, gameObject.layer);
					}

					effectCount++;
				}
			}
			yield return 0;
		}
		// Turns the ActiveAnimation off and re-enables anim so the Animation component drives
		// clips again for the attack stage.
		aa.enabled = false;
		anim.enabled = true;
		skillCutinPlaying = false;

		UnitMotionTemplate.AttackAnimation action = skillMotion.skill == null ? attackMotion.attack[0] : skillMotion.skill;
		int cameraResetFrame = skillMotion.skill == null ? 0 : skillMotion.cameraResetFrame;
		// The coroutine is started by name so CancelSkillMovie can stop it by name.
		// skillMoviePlaying stays true until it returns, unless the camera reset frame or a cancel
		// clears it earlier.
		yield return StartCoroutine("SkillMovieAttackAction", new SkillMovieAttackActionData{ target = target, action = action, cameraResetFrame = cameraResetFrame, base_uc = base_uc });
		skillMoviePlaying = false;
	}

	public class SkillMovieAttackActionData
	{
		public IDamageable target;
		public UnitMotionTemplate.AttackAnimation action;
		public int cameraResetFrame;
		public UnitController base_uc;
	}

	private IEnumerator SkillMovieAttackAction(SkillMovieAttackActionData data)
	{
		Vector3 p;
		if (data.target == null)
		{
			p = center + cachedTransform.forward * skillRange;
		}
		else
		{
			p = data.target.GetClosestPoint(center);
		}

		UnitMotionTemplate.AttackAnimation action = data.action;
		// If the clip is already playing, it is added again under a prefixed name so the crossfade
		// targets a separate state rather than the one in progress.
		if (anim.IsPlaying(Util.ClipName(action.clip)))
		{
			string clipName = "_" + action.clip.name;
			anim.AddClip(action.clip, clipName);
			anim.CrossFade(clipName, 0.1f);
		}
		else
		{
			CrossFade(action.clip, 0.1f);
		}
		// attackSpeed is a percentage: 150 gives 1.5 and 0 falls back to 1.0, applied to every
		// state in anim.
		float attackSpeed = mstWeapon.attackSpeed != 0 ? mstWeapon.attackSpeed * 0.01f : 1.0f;
		foreach (AnimationState state in anim)
		{
			state.speed = attackSpeed;
		}

		float attackTime = 0.0f;
		float hitSlowSpeed = UnitParam.instance.hitSlowSpeed;

		if (action != null)
		{
			UnitMotionTemplate.AttackFrame[] attackFrame = action.attackFrame;

			int attackCount = 0;
			int cancelEnableTime = 0;
			if (attackFrame.Length > 0)
			{
				// 最後の判定のENDのフレームをキャンセル可能フレームとして設定 更にANDがない場合は、最後の判定STARTにヒット間隔フレームを足したフレームをキャンセル可能フレームとする
				cancelEnableTime = attackFrame[attackFrame.Length - 1].end;
				if (cancelEnableTime == 0)
				{
					// With no end frame, the window is derived, e.g. a last start of 20 and a
					// meleeHitSpan of 0.2 give 20 + 6 = 26.
					cancelEnableTime = attackFrame[attackFrame.Length - 1].start + (int)(UnitParam.instance.meleeHitSpan * 30.0f);
				}
			}

			int effectCount = 0;
			var animationEffect = Array.FindAll<UnitMotionTemplate.AnimationEffect>(action.attackEffect, (UnitMotionTemplate.AnimationEffect e) => { return true; });
			if (animationEffect.Length > 1) {
				Array.Sort(animationEffect, (UnitMotionTemplate.AnimationEffect l, UnitMotionTemplate.AnimationEffect r) => {
					return l.frame - r.frame;
				});
			}

			// Runs until scaled time reaches the clip length and is extended while hitSlowTime is
			// positive. The yield comes first, so time starts advancing one frame after the
			// crossfade.
			while (attackTime < action.clip.length || hitSlowTime > 0.0f)
			{
				yield return 0;

				// During hit slow, time advances at hitSlowSpeed, and state speeds are restored to
				// attackSpeed once the slow runs out. Outside it, a 0.02 s frame at attackSpeed
				// 1.5 advances 0.03 s, which is 0.9 animation frames.
				if (hitSlowTime > 0.0f)
				{
					hitSlowTime -= Time.deltaTime;
					if (hitSlowTime <= 0.0f)
					{
						foreach (AnimationState state in anim)
						{
							state.speed = attackSpeed;
						}
					}
					attackTime += Time.deltaTime * hitSlowSpeed;
				}
				else
				{
					attackTime += Time.deltaTime * attackSpeed;
				}
				// A zero cameraResetFrame, as in the fallback case, never clears the flag here;
				// otherwise the movie ends once the scaled frame passes it, before the action
				// finishes.
				if (data.cameraResetFrame > 0 && data.cameraResetFrame < attackTime * 30.0f)
				{
					skillMoviePlaying = false;	// スキル演出終了
				}

				// Advances past at most one hit start per frame.
				if (attackCount < attackFrame.Length)
				{
					if (attackFrame[attackCount].start < attackTime * 30.0f)
					{
						attackCount++;
					}
				}

				if (effectCount < animationEffect.Length)
				{
					var e = animationEffect[effectCount];
					if (e.frame < attackTime * 30.0f)
					{
						GameObject go = null;
						// Unlike the cut-in stage, effects are not passed through ActiveEffect,
						// and only Weapon and Root types spawn anything; other types are just
						// consumed.
						if (e.type == UnitMotionTemplate.EffectType.Weapon)
						{
							if (rightWeapon != null)
							{
								go = Util.Instantiate(e.effect, rightWeapon.transform);
							}
							if (leftWeapon != null)
							{
								go = Util.Instantiate(e.effect, leftWeapon.transform);
							}
						}
						else if (e.type == UnitMotionTemplate.EffectType.Root) {
							go = Util.RootEffectInstantiate(e.effect, cachedTransform);
						}
						if (go != null)
						{
							NGUITools.SetLayer(go, gameObject.layer);
						}

						effectCount++;
					}
				}
			}

			// Resets all states to normal speed and returns to the action's idle, or the weapon's
			// normal idle if it has none.
			foreach (AnimationState state in anim)
			{
				state.speed = 1.0f;
			}

			CrossFade(action.idle != null ? action.idle : normalMotion.idle);
		}
		else
		{
			Debug.LogError("Attack animation is not found!");
		}
	}

	/// <summary>
	/// Stops only the attack stage. It does not end a running _PlaySkillMovie cut-in loop or clear
	/// skillCutinPlaying.
	/// </summary>
	public void CancelSkillMovie()
	{
		StopCoroutine("SkillMovieAttackAction");
		foreach (AnimationState state in anim)
		{
			state.speed = 1.0f;
		}
		skillMoviePlaying = false;
	}
}
