/*
 * EntryUnit holds the battle-entry snapshot of one character: its level and HP figures, the master
 * ids and levels of its weapon and armor, the passive skills rolled as active, and entry staging
 * data such as taunt lines, timing and position. Each constructor builds it from a different
 * source: an owned unit, a friend's leader, bare master ids, a map enemy row or a team-battle
 * enemy. Each one first calls PlayerUtils.UnitLevelCorrelatedParameters to fill maxLevel,
 * limitBreakLevel, maxHp and level. It then ends with initPassiveSkill, which reads those values
 * and mst_id, so they must be set by then. WriteObject writes every field out as one JSON object
 * through LitJson.
 */
using UnityEngine;
using LitJson;
using System;
using System.Collections.Generic;

public class EntryUnit
{
	/// <summary>
	/// VANGUARD, PLAYER and UNIT are aliases with the same value as FRONT, so they compare equal
	/// and serialize the same, and a switch cannot hold a case for more than one of them.
	/// </summary>
	public enum ENTRYTYPE
	{
		FRONT,
		SUMMON,
		FRIEND,	// フレンド
		ENEMY,
		MIMIC,
		NPC,		// NPC
		VANGUARD = FRONT,	// 先鋒（プレイヤーのユニット）
		PLAYER = FRONT,
		UNIT = FRONT,
	}
	public ENTRYTYPE type;	//種類
	public long id;			//エントリーするキャラのUniqueID(フレンドデータなら、フレンドデータのID)
	public int hp;
	public int maxHp;		// 最大HP
	public int boostHp;		// 底上げHP
	public int mst_id;		// ユニットID
	public int level;		// レベル
	public int exp;			// 経験値
	public int maxLevel;	// 最大レベル
	public int limitBreakLevel; // リミットブレイク後の最大レベル

	public int weapon_mst_id; // 装備武器ID
	public int weaponLevel; // 装備武器レベル
	public int[] cloths_mst_id; // 装備防具
	public int[] clothsLevel;	// 防具レベル
	public int[] enablePassiveSkill;	// 発動済パッシブスキル
	
	public float		blusterApproach;	// ハッタリ発動時の距離
	public string		bluster;			// ハッタリセリフ
	public float		blusterTime;		// ハッタリ時のセリフ表示時間
	public string		partingShot;		// 別れのセリフ
	public float		partingShotTime;	// 別れのセリフ時間
	public TimePivot	timePivot; 			// 登場時のタイミング指定フラグ
	public float		pivotThreshold;		// 登場のタイミングしきい値
	public int			pivotOption;		// 登場のタイミングオプション
	public float		waitTime;			// 登場時の追加待ち時間
	public EntryEffect	entryEffect;		// 登場演出
	public bool			boss;				// ボスキャラかどうか
	public int			position;			// 登場予定位置
	public float		positionOffsetZ;	// 登場予定位置Zオフセット
	public Friend		friend;				// フレンドデータ

	/// <summary>
	/// Set only by the owned-unit constructor, from UnitManager.GetMaxLevel; every other
	/// constructor leaves it 0.
	/// </summary>
	public int _NowLimitLevel;

	/// <summary>
	/// Leaves every field at its default, so the arrays stay null; WriteObject writes null arrays
	/// as empty ones.
	/// </summary>
	public EntryUnit()
	{}

	// ===========================================
	// ■ コンストラクタ
	public EntryUnit(Unit _unit,int _boostHp,EntryUnit.ENTRYTYPE _type)
	{
		// type must be set before the level call below, because LevelClip reads it.
		type = _type;

		//レベルとHPに関するパラメータの取得
		PlayerUtils.UnitLevelCorrelatedParameters(_unit.mst_id,_unit.level,LevelClip,out maxLevel,out limitBreakLevel,out maxHp,out level);
		
		id = _unit.id;
		// hp is derived before maxHp is raised, so both gain the same boost: maxHp 1000, UnitHP
		// 800 and boost 200 give hp 1000 and maxHp 1200.
		hp = Player.UnitHP(_unit,maxHp)+_boostHp;
		maxHp += _boostHp;
		boostHp = _boostHp;
		mst_id = _unit.mst_id;
		exp = _unit.exp;
		_NowLimitLevel = UnitManager.GetMaxLevel(_unit);
		// If the weapon id does not resolve, weapon_mst_id and weaponLevel stay 0.
		Weapon weapon = Player.SearchWeapon(_unit.weapon);
		if(weapon != null)
		{
			weapon_mst_id = weapon.mst_id;
			weaponLevel = weapon.level;
		}

		List<Cloth> cloths = new List<Cloth>();
		// Armor ids that do not resolve are skipped, so the arrays can be shorter than
		// _unit.cloths; cloths_mst_id and clothsLevel stay index-aligned.
		foreach(long id in _unit.cloths)
		{
			Cloth cloth = Player.SearchCloth(id);
			if(cloth != null)
			{
				cloths.Add(cloth);
			}
		}
		cloths_mst_id = new int[cloths.Count];
		clothsLevel = new int[cloths.Count];
		for(int i=0;i<cloths.Count;i++)
		{
			cloths_mst_id[i] = cloths[i].mst_id;
			clothsLevel[i] = cloths[i].level;
		}
		if(Player.user != null)
		{
			// The player's leader unit gets the player's death words as its parting line, shown
			// for 3 seconds.
			if(Player.user.leader_unit_id == id)
			{
				partingShot = Player.user.death_words;
				partingShotTime = 3.0f;
			}
		}
		initPassiveSkill();
	}

	public EntryUnit(Friend _friend)
	{
		// FRIEND would clip anyway; the level call below passes true directly instead of reading
		// LevelClip.
		type = EntryUnit.ENTRYTYPE.FRIEND;

		//レベルとHPに関するパラメータの取得
		PlayerUtils.UnitLevelCorrelatedParameters(_friend.leader_unit.mst_id,_friend.leader_unit.level,true,out maxLevel,out limitBreakLevel,out maxHp,out level);
		
		id = _friend.id;
		hp = maxHp;
		mst_id = _friend.leader_unit.mst_id;
		friend = _friend;

		List<FriendCloth> cloths = new List<FriendCloth>();
		if(_friend.leader_unit != null)
		{
			if(_friend.leader_unit.weapon != null)
			{
				weapon_mst_id = _friend.leader_unit.weapon.mst_id;
				weaponLevel = _friend.leader_unit.weapon.level;
			}
			foreach(FriendCloth cloth in _friend.leader_unit.cloths)
			{
				// Entries with mst_id 0 are empty slots and are dropped.
				if(cloth.mst_id != 0)
				{
					cloths.Add(cloth);
				}
			}
		}
		
		cloths_mst_id = new int[cloths.Count];
		clothsLevel = new int[cloths.Count];
		for(int i=0;i<cloths.Count;i++)
		{
			cloths_mst_id[i] = cloths[i].mst_id;
			clothsLevel[i] = cloths[i].level;
		}
		// The friend's own death words become the parting line, for 3 seconds.
		partingShot = friend.death_words;
		partingShotTime = 3.0f;
		initPassiveSkill();
	}


	/// <summary>
	/// Builds a unit from master data alone: _levelOffset is added to _level before the level call,
	/// the weapon is the unit master's default, and armor comes from the default avatar, all at
	/// level 1.
	/// </summary>
	public EntryUnit(ENTRYTYPE _type,long _id,int _mst_id,int _level,int _levelOffset = 0)
	{
		// Set first, since LevelClip depends on it.
		type		= _type;
		id			= _id;
		mst_id		= _mst_id;
		
		//レベルとHPに関するパラメータの取得
		PlayerUtils.UnitLevelCorrelatedParameters(mst_id,_level+_levelOffset,LevelClip,out maxLevel,out limitBreakLevel,out maxHp,out level);

		hp			= maxHp;

		MstWeapon.Param mst_weapon = null;
		MstUnit.Param mst_unit = MstUnit.instance.Search(mst_id);
		if(mst_unit != null)
		{
			mst_weapon = MstWeapon.instance.Search(mst_unit.weapon);
		}

		List<int> cloths = new List<int>();
		List<int> clothsLevel = new List<int>();
		// Slots are added in head, upper, downer order, and a slot with id 0 or less is treated as
		// empty.
		MstDefaultAvatar.Param mstDefaultAvatar = MstDefaultAvatar.instance.Search(mst_id);
		if(mstDefaultAvatar != null)
		{
			if(0 < mstDefaultAvatar.head)
			{
				cloths.Add(mstDefaultAvatar.head);
				clothsLevel.Add(1);
			}

			if(0 < mstDefaultAvatar.upper)
			{
				cloths.Add(mstDefaultAvatar.upper);
				clothsLevel.Add(1);
			}

			if(0 < mstDefaultAvatar.downer)
			{
				cloths.Add(mstDefaultAvatar.downer);
				clothsLevel.Add(1);
			}
		}

		// weapon_mst_id is 0 when either the unit master or its weapon cannot be found.
		weapon_mst_id = mst_weapon == null ? 0 : mst_weapon.id;
		weaponLevel = 1;
		cloths_mst_id = cloths.ToArray();
		// this. is needed because the local list clothsLevel hides the field.
		this.clothsLevel = clothsLevel.ToArray();

		initPassiveSkill();
	}

	/// <summary>
	/// Uses the same equipment rules as the master-id constructor, and also copies the map row's
	/// staging data.
	/// </summary>
	public EntryUnit(MstMapEnemy.Param mstMapEnemy,int _levelOffset)
	{
		type		= EntryUnit.ENTRYTYPE.ENEMY;
		id			= mstMapEnemy.id;
		mst_id		= mstMapEnemy.unitId;
		
		//レベルとHPに関するパラメータの取得
		PlayerUtils.UnitLevelCorrelatedParameters(mst_id,mstMapEnemy.level+_levelOffset,LevelClip,out maxLevel,out limitBreakLevel,out maxHp,out level);

		hp			= maxHp;

		MstWeapon.Param mst_weapon = null;
		MstUnit.Param mst_unit = MstUnit.instance.Search(mst_id);
		if(mst_unit != null)
		{
			mst_weapon = MstWeapon.instance.Search(mst_unit.weapon);
		}

		List<int> cloths = new List<int>();
		List<int> clothsLevel = new List<int>();
		MstDefaultAvatar.Param mstDefaultAvatar = MstDefaultAvatar.instance.Search(mst_id);
		if(mstDefaultAvatar != null)
		{
			if(0 < mstDefaultAvatar.head)
			{
				cloths.Add(mstDefaultAvatar.head);
				clothsLevel.Add(1);
			}

			if(0 < mstDefaultAvatar.upper)
			{
				cloths.Add(mstDefaultAvatar.upper);
				clothsLevel.Add(1);
			}

			if(0 < mstDefaultAvatar.downer)
			{
				cloths.Add(mstDefaultAvatar.downer);
				clothsLevel.Add(1);
			}
		}

		weapon_mst_id = mst_weapon == null ? 0 : mst_weapon.id;
		weaponLevel = 1;
		cloths_mst_id = cloths.ToArray();
		this.clothsLevel = clothsLevel.ToArray();
		// Staging data comes straight from the map row: the taunt distance and lines, parting
		// line, timing pivot, extra wait, entry effect, boss flag and slot.
		blusterApproach		= mstMapEnemy.approach;
		bluster				= mstMapEnemy.bluster;
		blusterTime			= mstMapEnemy.blusterTime;
		partingShot			= mstMapEnemy.partingShot;
		partingShotTime		= mstMapEnemy.partingShotTime;
		timePivot			= mstMapEnemy.timePivot;
		pivotThreshold		= mstMapEnemy.pivotThreshold;
		pivotOption			= mstMapEnemy.pivotOption;
		waitTime			= mstMapEnemy.waitTime;
		entryEffect			= mstMapEnemy.entryEffect;
		boss				= mstMapEnemy.boss;
		position			= mstMapEnemy.position;
		positionOffsetZ		= mstMapEnemy.positionOffsetZ;
		initPassiveSkill();
	}

	/// <summary>
	/// Builds a team-battle enemy; the level is clipped regardless of type, and equipment comes
	/// from the enemy record rather than master defaults.
	/// </summary>
	public EntryUnit(TeamBattleEnemy enemy,int _levelOffset, int _position)
	{
		type		= EntryUnit.ENTRYTYPE.ENEMY;
		id			= enemy.id;
		mst_id		= enemy.mst_id;
		
		//レベルとHPに関するパラメータの取得
		PlayerUtils.UnitLevelCorrelatedParameters(mst_id,enemy.level+_levelOffset,true,out maxLevel,out limitBreakLevel,out maxHp,out level);

		// Current HP comes from the enemy record, so it can differ from the computed maxHp.
		hp			= enemy.hp;

		List<BattleEnemyCloth> cloths = new List<BattleEnemyCloth>();
		if(enemy.weapon != null)
		{
			weapon_mst_id = enemy.weapon.mst_id;
			weaponLevel = enemy.weapon.level;
		}
		foreach(BattleEnemyCloth cloth in enemy.cloths)
		{
			if(cloth.mst_id != 0)
			{
				cloths.Add(cloth);
			}
		}
		cloths_mst_id = new int[cloths.Count];
		clothsLevel = new int[cloths.Count];
		for(int i=0;i<cloths.Count;i++)
		{
			cloths_mst_id[i] = cloths[i].mst_id;
			clothsLevel[i] = cloths[i].level;
		}

		// These enemies always appear at game start and are never bosses.
		timePivot			= TimePivot.GameStart;
		boss				= false;
		// Slots go five to a row. For example, _position 7 gives position 3 and Z offset 1, and
		// _position 4 gives position 5 and Z offset 0.
		position			= (_position % 5) + 1;
		positionOffsetZ		= 1 * (_position / 5);
		initPassiveSkill();
	}

	// ===========================================
	// ■ プロパティ
	public bool LevelClip
	{
		get{
			// True for FRONT (and its aliases), SUMMON and FRIEND, false for ENEMY, MIMIC and NPC;
			// it is passed as the clip flag to the level call.
			return type != EntryUnit.ENTRYTYPE.ENEMY
				&& type != EntryUnit.ENTRYTYPE.MIMIC
				&& type != EntryUnit.ENTRYTYPE.NPC;
		}
	}
	
	// ===========================================
	// ■ パッシブスキルの判定
	bool checkPassiveSkill(int mst_ps_id)
	{
		// An unknown skill id never activates.
		MstPassiveSkill.Param mstPassiveSkill = MstPassiveSkill.instance.Search(mst_ps_id);
		if(mstPassiveSkill!=null)
		{
			// レベルにより発動率を線形補間
			int rate = 0;
			// Up to maxLevel the rate moves from the level-1 rate to the max-level rate. Above it,
			// the rate moves from the max-level rate to the limit-break rate, so maxLevel 50,
			// limitBreakLevel 60 and level 55 interpolate at step 6 of 11.
			if(level <= maxLevel)
				rate = PlayerUtils.LerpByLevel(mstPassiveSkill.lv1OpRate,mstPassiveSkill.lvMaxOpRate,level,maxLevel,true);
			else
				rate = PlayerUtils.LerpByLevel(mstPassiveSkill.lvMaxOpRate,mstPassiveSkill.limBreakOpRate,level-maxLevel+1,limitBreakLevel-maxLevel+1,true);

			// Unity's integer Random.Range excludes its upper bound, so the roll is 0 to 99: a
			// rate of 100 always passes and a rate of 0 never does.
			return UnityEngine.Random.Range(0,100) < rate;
		}

		return false;
	}

	// ===========================================
	// ■ パッシブスキルの判定
	void initPassiveSkill()
	{
		// Each of the three skill slots is rolled separately, once, at construction; if the unit
		// master is missing the result is an empty array.
		List<int> enablePassiveSkillList = new List<int>();
		MstUnit.Param mstUnit = MstUnit.instance.Search(this.mst_id);
		if(mstUnit!=null)
		{
			if(checkPassiveSkill(mstUnit.passiveSkill1))
				enablePassiveSkillList.Add(mstUnit.passiveSkill1);
			if(checkPassiveSkill(mstUnit.passiveSkill2))
				enablePassiveSkillList.Add(mstUnit.passiveSkill2);
			if(checkPassiveSkill(mstUnit.passiveSkill3))
				enablePassiveSkillList.Add(mstUnit.passiveSkill3);
		}

		enablePassiveSkill = enablePassiveSkillList.ToArray();
	}

	// ===========================================
	// ■ シリアライズ
	public void WriteObject(JsonWriter writer)
	{
		writer.WriteObjectStart();
		{
			// Enum fields go through EnumExtentions.WriteObject rather than writer.Write.
			writer.WritePropertyName("type");EnumExtentions.WriteObject(type,writer);
			writer.WritePropertyName("id");writer.Write(id);
			writer.WritePropertyName("hp");writer.Write(hp);
			writer.WritePropertyName("maxHp");writer.Write(maxHp);
			writer.WritePropertyName("boostHp");writer.Write(boostHp);
			writer.WritePropertyName("mst_id");writer.Write(mst_id);
			writer.WritePropertyName("level");writer.Write(level);
			writer.WritePropertyName("exp");writer.Write(exp);
			writer.WritePropertyName("maxLevel");writer.Write(maxLevel);
			writer.WritePropertyName("limitBreakLevel");writer.Write(limitBreakLevel);
			
			writer.WritePropertyName("weapon_mst_id");writer.Write(weapon_mst_id);
			writer.WritePropertyName("weaponLevel");writer.Write(weaponLevel);
			
			writer.WritePropertyName("cloths_mst_id");
			writer.WriteArrayStart();{
				// A null array is written as an empty JSON array, so readers always get an array.
				if(cloths_mst_id!=null){
				for(int i=0;i<cloths_mst_id.Length;++i){
				writer.Write(cloths_mst_id[i]);
				}}
			}writer.WriteArrayEnd();

			writer.WritePropertyName("clothsLevel");
			writer.WriteArrayStart();{
				if(clothsLevel!=null){
				for(int i=0;i<clothsLevel.Length;++i){
				writer.Write(clothsLevel[i]);
				}}
			}writer.WriteArrayEnd();

			writer.WritePropertyName("enablePassiveSkill");
			writer.WriteArrayStart();{
				if(enablePassiveSkill!=null){
				for(int i=0;i<enablePassiveSkill.Length;++i){
				writer.Write(enablePassiveSkill[i]);
				}}
			}writer.WriteArrayEnd();

			writer.WritePropertyName("blusterApproach");writer.Write(blusterApproach);
			writer.WritePropertyName("bluster");writer.Write(bluster);
			writer.WritePropertyName("blusterTime");writer.Write(blusterTime);
			writer.WritePropertyName("partingShot");writer.Write(partingShot);
			writer.WritePropertyName("partingShotTime");writer.Write(partingShotTime);
			writer.WritePropertyName("timePivot");EnumExtentions.WriteObject(timePivot,writer);
			writer.WritePropertyName("pivotThreshold");writer.Write(pivotThreshold);
			writer.WritePropertyName("pivotOption");writer.Write(pivotOption);
			writer.WritePropertyName("waitTime");writer.Write(waitTime);
			writer.WritePropertyName("entryEffect");EnumExtentions.WriteObject(entryEffect,writer);
			writer.WritePropertyName("boss");writer.Write(boss);
			writer.WritePropertyName("position");writer.Write(position);
			writer.WritePropertyName("positionOffsetZ");writer.Write(positionOffsetZ);
			
			writer.WritePropertyName("friend");
			// With no friend data, the property is written as JSON null.
			if(friend!=null)friend.WriteObject(writer);else writer.Write((string)null);
			writer.WritePropertyName("_NowLimitLevel");writer.Write(_NowLimitLevel);
			
		}	writer.WriteObjectEnd();
	}

}
