/*
 * Fills a header with the name, level, maximum level and experience gauge of the weapon or cloth
 * focused in MenuGameData. The item is looked up among the player's items, then in the master
 * tables by mst_id and by rarity. A weapon focus is checked first, so a cloth is shown only when
 * ForcusWeaponID is 0 or less.
 */
using UnityEngine;

public class EquipmentHeaderControl : SubPageContent
{

	[SerializeField] private UILabel _Name;
	[SerializeField] private UILabel _Level;
	[SerializeField] private UILabel _MaxLevel;
	[SerializeField] private UISlider _ExpGauge;

	public override void BeginPageIn(WinMoniker thisMoniker)
	{
		string name = string.Empty;
		int level = 0;
		// If neither focus ID is positive, or the item is not found, the name stays empty and the
		// level shows 0.
		if (MenuGameData.GetInstance().ForcusWeaponID > 0) {
			Weapon weapon = Player.SearchWeapon (MenuGameData.GetInstance().ForcusWeaponID);
			if (weapon != null) {
				MstWeapon.Param data = MstWeapon.instance.Search (weapon.mst_id);
				MstEquipmentLevel.Param  level_data = MstEquipmentLevel.instance.Search(data.rarity);
				name = data.name;
				level = weapon.level;
				if (_MaxLevel != null) {
					_MaxLevel.text = level_data.maxLevel.ToString ();
				}
				//LVの経験値バー、MAXのレベルを表示
				SetLevelExpGauge(weapon.level, weapon.exp, data.rarity);
			}
		} else if (MenuGameData.GetInstance().ForcusClothID > 0) {
			Cloth cloth = Player.SearchCloth (MenuGameData.GetInstance().ForcusClothID);
			Debug.Log("ForcusClothID : " + (cloth != null ? cloth.mst_id.ToString() : "null"));
			if (cloth != null) {
				MstAvatar.Param data = MstAvatar.instance.Search (cloth.mst_id);
				MstEquipmentLevel.Param level_data = MstEquipmentLevel.instance.Search(data.rarity);
				name = data.name;
				level = cloth.level;
				_MaxLevel.text = level_data.maxLevel.ToString ();
				SetLevelExpGauge(cloth.level, cloth.exp, data.rarity);
			}
		}

		if (_Name != null) {
			_Name.text = name;
			// Level 1 shows the bare name, and higher levels append the bonus; for example, level
			// 4 gives the name followed by " +3".
			if(level > 1 ) {
				_Name.text += " +" + (level - 1);
			}
		}
		if (_Level != null) {
			_Level.text = level.ToString();
		}
	}
	
	public override void EndPageIn( WinMoniker thisMoniker )
	{
	}
	
	public override void BeginPageOut( WinMoniker thisMoniker )
	{
	}
	
	public override void EndPageOut( WinMoniker thisMoniker )
	{
	}

	private void SetLevelExpGauge(int level, int totalExp, int rarity)
	{
		// A level of 0 or below is treated as level 1 for the table lookups.
		if (level <= 0) {
			level = 1;
		}
		
		// The gauge is set only when the level table has a row for level + 1. Otherwise it keeps
		// whatever value it had.
		if (MstEquipmentLevelExp.instance.list.Count >= level + 1) {
			float thisExp = MstEquipmentLevelExp.instance.Search (level).exp;
			float nextExp = MstEquipmentLevelExp.instance.Search (level + 1).exp;

			// Fill is the total exp over the next level's threshold; for example, 150 / 300 gives
			// 0.5. At or above the rarity's maxLevel it is forced to full.
			_ExpGauge.value = totalExp / nextExp;
			if(MstEquipmentLevel.instance.Search(rarity).maxLevel <= level) {
				_ExpGauge.value = 1.0f;
			}

			Debug.Log ("total=" + totalExp + ",this=" + thisExp + ",next=" + nextExp);
		}
	}

	public void OnChangeUnitSelectMode()
	{
	}

	public void OnChangeBilletSelectMode()
	{
	}
}
