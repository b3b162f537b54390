/*
 * Fills a unit detail panel from master data and the unit's equipment. SetView writes the stat
 * values, then builds one text block from trait tags, passive skills, an idea message and the
 * active skill description. It finally sets the resistance and terrain gauges. If the unit has no
 * master record, nothing happens beyond activating the panel. GetTagEleaSize reports the size of
 * the text label.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitDetailParams : MonoBehaviour {

	#region inspector members

	[SerializeField] private UILabel _CostValue;
	[SerializeField] private UILabel _AttackValue;
	[SerializeField] private UILabel _DefenseValue;
	[SerializeField] private UILabel _HPValue;
	[SerializeField] private UILabel _UnitTagText;
	[SerializeField] private ParamGauge _MeleeResist;
	[SerializeField] private ParamGauge _RangeResist;
	[SerializeField] private ParamGauge _AreaResist;
	[SerializeField] private ParamGauge _Plain;
	[SerializeField] private ParamGauge _Wasteland;
	[SerializeField] private ParamGauge _Desert;
	[SerializeField] private ParamGauge _Water;
	[SerializeField] private ParamGauge _Bush;
	[SerializeField] private ParamGauge _Air;
	#endregion inspector members
	
    public void SetView(Unit unit)
    {
        gameObject.SetActive(true);

        // Both lookups use the unit's master id. unitText is null-checked before the idea and
        // skill messages are added.
        MstUnit.Param mstUnit = MstUnit.instance.Search(unit.mst_id);
        MstUnitText.Param unitText = MstUnitText.instance.Search(unit.mst_id);

        if( mstUnit != null ){

            // パラメータ
            _HPValue.text = UnitManager.GetMaxHp(unit.mst_id, unit.level).ToString();
            // Max HP is computed from the master id and level, while cost, attack and defense are
            // computed from the whole unit.
            _CostValue.text = UnitManager.GetCost(unit).ToString();
            _AttackValue.text = UnitManager.GetAttack(unit).ToString();
            _DefenseValue.text = UnitManager.GetDefense(unit).ToString();

            // ユニット特性
	        _UnitTagText.text = string.Empty;

            // Material units show only the unit text's lvMax. The text was just cleared, so no
            // line break is added before it.
            if (mstUnit.type == UnitType.Material) {
		        if( !string.IsNullOrEmpty(_UnitTagText.text) ){
			        _UnitTagText.text += "\n";
		        }
		        _UnitTagText.text += unitText.lvMax;
            } else {
                // タグとタグ効果を集計する
                List<UnitTag> allTagList = new List<UnitTag>();
                List<TagEffectData> allEffectList = new List<TagEffectData>();

                // ユニットのタグとタグ効果を取得する
                if( mstUnit != null ){
                    UnitTag[] tagArray = MstUnitManager.GetTagListUnit(unit.mst_id);
                    foreach( UnitTag tag in tagArray ){
                        allTagList.Add(tag);
                    }
                    
                    TagEffectData[] effectArray = MstUnitManager.GetTagEffectListUnit(unit.mst_id);
                    foreach( TagEffectData effect in effectArray ){
                        allEffectList.Add(effect);
                    }
                }

                // 武器のタグとタグ効果を取得する
                Weapon weapon = Player.SearchWeapon( unit.weapon );
                if( weapon != null ){
                    UnitTag[] tagArray = EquipmentManager.GetTagListWeapon(weapon.mst_id);
                    foreach( UnitTag tag in tagArray ){
                        allTagList.Add(tag);
                    }

                    TagEffectData[] effectArray = EquipmentManager.GetTagEffectListWeapon(weapon.mst_id);
                    foreach( TagEffectData effect in effectArray ){
                        allEffectList.Add(effect);
                    }
                }


                // 防具のタグとタグ効果を取得する
                foreach( long id in unit.cloths ){
                    Cloth cloth = Player.SearchCloth( id );
                    if( cloth != null ){
                        UnitTag[] tagArray = EquipmentManager.GetTagListCloth(cloth.mst_id);
                        foreach( UnitTag tag in tagArray ){
                            allTagList.Add(tag);
                        }

                        TagEffectData[] effectArray = EquipmentManager.GetTagEffectListCloth(cloth.mst_id);
                        foreach( TagEffectData effect in effectArray ){
                            allEffectList.Add(effect);
                        }
                    }
                }

                // 集計したタグとタグ効果から特性テキストを作成
                _UnitTagText.text = EquipmentManager.GetTagText( allTagList.ToArray(), allEffectList.ToArray(), false, 1 );
                _UnitTagText.text += "\n";
            }

            // パッシブスキル
            if (mstUnit != null) {
                // Up to three passive skills are listed. Missing records and empty descriptions
                // are skipped, and one blank line comes before the first skill listed.
                int[] passiveSkillIdList = { mstUnit.passiveSkill1, mstUnit.passiveSkill2, mstUnit.passiveSkill3 };
				bool isAddBr = true;
                for (int i = 0; i < passiveSkillIdList.Length; i++) {
                    MstPassiveSkill.Param passiveSkillData = MstPassiveSkill.instance.Search(passiveSkillIdList[i]);
                    if (passiveSkillData == null) {
                        continue;
                    }
                    if (string.IsNullOrEmpty(passiveSkillData.longDescription)) {
                        continue;
                    }
					if( isAddBr ){
                    	_UnitTagText.text += "\n";
						isAddBr = false;
					}
                    _UnitTagText.text += passiveSkillData.longDescription;
					// Each listed skill gets its trigger chance for the unit's level appended as a
					// percentage.
					int percentage = UnitManager.GetPassiveSkill_TriggerPercentage(mstUnit, unit.level, passiveSkillIdList[i]);
                    _UnitTagText.text += "  発動確率 " + percentage + "%";
                    _UnitTagText.text += "\n";
                }
            }

            // アイデアメッセージ
            if (unitText != null) {
                if (!string.IsNullOrEmpty(unitText.aiMessage)) {
                    _UnitTagText.text += unitText.aiMessage;
                    _UnitTagText.text += "\n";
                }

                // アクティブスキル説明文
                if (!string.IsNullOrEmpty(unitText.skillMessage)) {
                    _UnitTagText.text += "\n";
                    _UnitTagText.text += unitText.skillMessage;
                }
            }

		    // ダメージ耐性
			_MeleeResist.Set(UnitManager.GetMeleeResist(unit));
			_RangeResist.Set(UnitManager.GetRangeResist(unit));
			_AreaResist.Set(UnitManager.GetAreaResist(unit));

			// 適正
			_Plain.Set(UnitManager.GetPlain(unit));
			_Wasteland.Set(UnitManager.GetWasteland(unit));
			_Desert.Set(UnitManager.GetDesert(unit));
			_Water.Set(UnitManager.GetWater(unit));
			_Bush.Set(UnitManager.GetBush(unit));
			_Air.Set(UnitManager.GetAir(unit));
        }
    }

	public Vector2 GetTagEleaSize(){
		// Returns a zero vector when the label is not assigned. Otherwise it logs and returns the
		// label's width and height.
		if( _UnitTagText == null ){
			return new Vector2(0,0);
		}

		float x = _UnitTagText.width;
		float h = _UnitTagText.height;

		Debug.Log( "GetTagEleaSize:x="  + x + ",h=" + h );
		
		return new Vector2( x,h );
	}
}
