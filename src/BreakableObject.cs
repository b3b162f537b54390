/*
 * Gives a static object hit points that attackers lower through CalcDamage and then Damage. Heals,
 * poison and defense come from attached passive buffs. Once hp reaches zero, Damage calls Break,
 * which marks the object destroyed, logs it, spawns the explosion prefabs and destroys the
 * GameObject. Passive buffs also drive a ref-counted, id-sorted list of visual effects. The child
 * colliders cached in Start serve the ray and closest-point queries.
 */
using UnityEngine;
using System.Collections.Generic;

public class BreakableObject :
	MonoBehaviour,
	IDamageable {

	//char data
	public EffectSet[] explode;
	public int initialHP=0;
	public bool isEnemy=true;
	List<PassiveSkillBuffData> passiveBuffs=new List<PassiveSkillBuffData>();
	List<EffectStack> effectStack=new List<EffectStack>();
	public bool shakeCameraOnDamage = false;

	[System.Serializable]
	public class EffectSet {
		public Transform transform;
		public GameObject explode;
	}

	//game data
	public int hp { get; private set; }
	public int maxHP { get; private set; }
	public Transform cachedTransform { get; private set; }
	/// <summary>
	/// With initialHP 0 the object never dies from hp; only the destroyed flag set by Break marks
	/// it dead.
	/// </summary>
	public bool isDead { get {
		if(initialHP>0 && hp<=0)
			return true;

		return destroyed;
	}}
	public bool destroyed { get; protected set; }
	/// <summary>
	/// A base of 0 means buff coefficients add nothing, so defense is the sum of the Defense buff
	/// constants, floored at 0.
	/// </summary>
	public int defense { get { return CalcPassiveBuffParam(0,PassiveSkillType.Defense); } }

	public System.Action OnDamage;

	void Awake() {
		cachedTransform = transform;
	}

	int skillDamageCut;

	public void SetInitialHp( int hp, int skillDamageCut, bool enemySide ) {
		this.initialHP = hp;
		this.hp = hp;
		this.maxHP = hp;
		this.skillDamageCut = skillDamageCut;
		isEnemy = enemySide;
	}

	UnityEngine.Collider[] hitCollisions;

	/// <summary>
	/// Start copies initialHP into hp and maxHP, so a SetInitialHp call made before Start keeps its
	/// values. The colliders cached here must exist before any Raycast or GetClosestPoint call.
	/// </summary>
	void Start() {
		hp=initialHP;
		maxHP=initialHP;
		hitCollisions=GetComponentsInChildren<UnityEngine.Collider>();
	}

	int DamageNoise(int damage) {
		// Noise is ±5% of the damage: 200 gives a range of 10 and a result from 190 to 210.
		float noiseRange=Mathf.Abs(damage)/20f;
		return Mathf.RoundToInt(damage+Random.Range(-noiseRange,noiseRange));
	}

	public int CalcDamage(UnitController attacker, bool skillDamage, MstAttack.Param mstAttack,
		bool miss,
		bool critical,
		out bool damageCut,
		out bool tagHit) {

		damageCut=false;
		tagHit=false;

		int damageValue=attacker.attack;

		if(mstAttack!=null)
			damageValue=damageValue*mstAttack.attack/100;

		//クリチカル影響
		if(critical)
			damageValue=(int)(damageValue*1.5f);

		//ガード影響
		int noiseDamage=damageValue;
		// Worked example: attack 100 with mstAttack.attack 150 gives 150, a critical makes 225,
		// defense 25 leaves 200, and a miss cuts that to 66. Noise and the floor of 1 follow, and
		// a skillDamageCut of 20 then keeps 80% of the result.
		noiseDamage=Mathf.Max(0,noiseDamage-defense);
		if(miss)
			noiseDamage/=3;
		noiseDamage=Mathf.Max(1,DamageNoise(noiseDamage));

		//スキル耐性
		if(skillDamage)
			noiseDamage=noiseDamage*(100-skillDamageCut)/100;

		return noiseDamage;
	}

	public void HealSkill(
		bool percent,
		float param,
		int effectID) {

		if(isDead)
			return;
			
		var effect = System.Array.Find(EffectDatabase.instance.effect, ef=>ef.id==effectID);
		if(effect!=null) {
			Util.Instantiate(effect.effectPrefab, cachedTransform);
		}

		float value;
		if(percent)
			value=maxHP*param/100;
		else
			value=param;
		
		int healValue=(int)value;
		if(0<healValue) {
			// Healing happens only below max, and the label shows healValue even when the cap
			// restores less; it passes the opposite side flag from the one Damage uses.
			if(hp<maxHP) {
				hp=Mathf.Min(hp+healValue,maxHP);
				StageInterfaceController.instance.PopDamageLabel(healValue,transform,!isEnemy,false,false,false);
			}
		} else if(healValue<0) {
			// A negative heal is applied as damage with a popup.
			Damage(null,-healValue,false,false,true,false,false);
		}
	}

	public void Damage(UnitController source,
		int damage,
		bool miss,
		bool critical,
		bool popup,
		bool damageCut,
		bool tagHit) {

		damage = Mathf.Max(1, damage);

		hp-=damage;
		
		StageInterfaceController.instance.PopDamageLabel(damage,transform,isEnemy,miss,critical,tagHit);
	
		// On a LineDefense map, once all enemies are dead, a surviving object is set to 0 hp so
		// that it breaks right away.
		if (Map.instance!=null && Map.instance.mapType==MapType.LineDefense && GameController.instance!=null &&
			GameController.instance.IsAllEnemyDead() && 0 < damage &&  0 < hp) {
			hp = 0;	//ライン防衛で全滅してたらHPを0に ただしダメージが表示されてる場合のみ（状態異常は除く)
		}

		// destroyed stops later hits from calling Break a second time, and OnDamage still fires on
		// the breaking hit.
		if(hp<=0 && !destroyed) {
			Break();
		}
		if (OnDamage!=null)
			OnDamage();
		
		if(shakeCameraOnDamage) {
			CameraAnimation.instance.Shake();
		}
	}

	protected virtual void Break() {
		destroyed=true;
		
		GameController.instance.battleLog.Add(
			BattleEvent.BreakableObjectRetire(this)
		);

		foreach(var elem in explode) {
			GameObject go = Instantiate(elem.explode,
				elem.transform.position,
				elem.transform.rotation) as GameObject;
			// Each explosion copies this object's scale so it matches the object's size.
			go.transform.localScale = transform.localScale;
		}

		//パッシブスキルの
		if(BuffController.instance!=null)
			BuffController.instance.OnRetire(this);

		Destroy(gameObject);
	}
	
	/// <summary>
	/// Each buff of the given type adds coefficient percent of the base plus its constant; the sum
	/// is truncated and added to the base, floored at 0. Base 100 with coefficient 10 and constant
	/// 5 gives 115.
	/// </summary>
	public int CalcPassiveBuffParam(int baseParam,PassiveSkillType type) {
		float result=0;

		for(int i=0;i<passiveBuffs.Count;i++) {
			var buff=passiveBuffs[i];
			if(buff.skill.passiveSkillType==type) {
				result+=baseParam*buff.skill.coefficient/100.0f;//係数
				result+=buff.skill.constant;//定数
			}
		}
		int convertedResult=(int)result;

		return Mathf.Max(0,baseParam+convertedResult);
	}
	public float CalcPassiveBuffParam(float baseParam,PassiveSkillType type) {
		float result=0;

		for(int i=0;i<passiveBuffs.Count;i++) {
			var buff=passiveBuffs[i];
			if(buff.skill.passiveSkillType==type) {
				result+=baseParam*buff.skill.coefficient/100.0f;//係数
				result+=buff.skill.constant;//定数
			}
		}

		return Mathf.Max(0,baseParam+result);
	}

	void PushEffect(int id) {
		// effectStack stays sorted by id, so a miss yields ~index as the insertion point. Each id
		// has one spawned effect and a count of the buffs that share it.
		int index=effectStack.BinarySearch(EffectStack.SearchThunk(id));
		if(index<0) {
			var effect = System.Array.Find(EffectDatabase.instance.effect, ef=>ef.id==id);
			if(effect!=null) {
				EffectStack newElem=new EffectStack();
				newElem.id=id;
				newElem.count=1;
				newElem.effect=Util.Instantiate(effect.effectPrefab, cachedTransform);

				effectStack.Insert(~index,newElem);
			}
		} else {
			effectStack[index].count++;
		}
	}
	void PopEffect(int id) {
		int index=effectStack.BinarySearch(EffectStack.SearchThunk(id));
		if(0<=index) {
			effectStack[index].count--;
			// The effect is destroyed only when the last buff using it is removed.
			if(effectStack[index].count<=0) {
				Destroy(effectStack[index].effect);
				effectStack.RemoveAt(index);
			}
		}
	}
	
	public void AttachPassiveSkillBuff(PassiveSkillBuffData buff) {
		
		PushEffect(buff.skill.effectId);

		passiveBuffs.Add(buff);
	}
	public void DetachPassiveSkillBuff(PassiveSkillBuffData buff) {
		
		PopEffect(buff.skill.effectId);

		passiveBuffs.Remove(buff);
	}

	int m_ChkTickTackPassiveBuff = -1;
	public void TickTackPassiveBuff(PassiveSkillBuffData psbd, int updateCount) {
		// Runs at most once per updateCount however many buffs call it in that tick; a dead object
		// still records the tick before returning.
		if (m_ChkTickTackPassiveBuff == updateCount) return;
		m_ChkTickTackPassiveBuff = updateCount;
		if(isDead)
			return;

		// All Heal and Poison buffs net into one value: maxHP 1000 with a 5% heal and a poison
		// constant of 80 gives 50 - 80 = -30, which is applied as 30 damage.
		float result=0;
		for(int i=0;i<passiveBuffs.Count;++i) {
			var buff=passiveBuffs[i];
			if(buff.skill.passiveSkillType==PassiveSkillType.Heal) {
				result+=maxHP*buff.skill.coefficient/100.0f;//係数
				result+=buff.skill.constant;//定数
			} else if (buff.skill.passiveSkillType==PassiveSkillType.Poison) {
				result-=maxHP*buff.skill.coefficient/100.0f;
				result-=buff.skill.constant;
			}
		}

		int healValue=(int)result;
		if(0<healValue) {
			if(hp<maxHP) {
				hp=Mathf.Min(hp+healValue,maxHP);
				StageInterfaceController.instance.PopDamageLabel(healValue,transform,!isEnemy,false,false,false);
			}
		} else if(healValue<0) {
			Damage(null,-healValue,false,false,true,false,false);
		}
	}


	public bool Raycast(Vector3 origin, float distance, Vector3 front, float maxAngle, out float len) {
		bool hit=false;
		len=float.MaxValue;

		for (int i=0;i<hitCollisions.Length;++i) {
			var col = hitCollisions[i];
			if (col != null) {
				// RotateTowards turns front toward the collider's centre by at most maxAngle
				// radians, so rays stay within that cone around the facing.
				var dir = Vector3.RotateTowards(front, col.bounds.center - origin, maxAngle, 1);//本当はrayのdirection自分で決めれば十分だけどRaycastをoverrideするのページめんどくさい
				RaycastHit hitInfo;
				// len ends as the nearest hit over all child colliders, or float.MaxValue when
				// nothing is hit.
				if (col.Raycast(new Ray(origin, dir), out hitInfo, distance)) {
					hit = true;
					if (len > hitInfo.distance)
						len = hitInfo.distance;
				}
			}
		}

		return hit;
	}
	public bool Raycast(Vector3 origin, float distance, out float len) {
		var hit=false;
		len=float.MaxValue;

		for(int i=0;i<hitCollisions.Length;++i) {
			var col=hitCollisions[i];
			if(col!=null) {
				var dir=col.bounds.center-origin;
				RaycastHit hitInfo;
				if(col.Raycast(new Ray(origin,dir),out hitInfo,distance)) {
					hit=true;
					if(len>hitInfo.distance)
						len=hitInfo.distance;
				}
			}
		}

		return hit;
	}

	public Vector3 GetClosestPoint(Vector3 origin) {
		float minDistance=float.MaxValue;

		Vector3 result=Vector3.zero;

		for(int i=0;i<hitCollisions.Length;++i) {
			var col=hitCollisions[i];
			if(col!=null) {
				// Uses each collider's axis-aligned bounds; Vector3.zero comes back when no
				// collider remains.
				var closestPoint=col.ClosestPointOnBounds(origin);
				var distance=Vector3.Distance(closestPoint,origin);
				if(distance<minDistance) {
					minDistance=distance;
					result=closestPoint;
				}
			}
		}

		return result;
	}
}
