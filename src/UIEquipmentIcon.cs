/*
 * Shows badges on an equipment icon: a cost-down mark, a defence-down mark and an impossible mark,
 * laid out by a grid. Initialize hides the first two and sets the third; the weapon or avatar
 * setter then decides the first two and has the grid reposition.
 */
using UnityEngine;

/// <summary>
/// 装備アイコンのエフェクト表示.
/// </summary>
public class UIEquipmentIcon : MonoBehaviour
{
    /// @cond

	[SerializeField] private UIGrid _Grid;
	[SerializeField] private GameObject _CostDown;
	[SerializeField] private GameObject _DefenceDown;
	[SerializeField] private GameObject _Impossible;
	
	/*================================================================================================*/
	/// <summary>
	/// 初期化.
	/// </summary>
	public void Initialize(bool impossible)
	{
		// 全てを非表示に.
		this._CostDown.SetActive(false);
		this._DefenceDown.SetActive(false);
		this._Impossible.SetActive(impossible);
	}

	/// <summary>
	/// エフェクトの設定(武器).
	/// </summary>
	public void SetWeaponEffect(Unit unit, Weapon weapon)
	{
		// Cost-down shows when the weapon costs nothing for this unit; defence-down shows when
		// CheckWeaponAtkDown returns false.
		bool costdown = EquipmentManager.GetWeaponCost(unit, weapon) == 0;
		bool defencedown = !EquipmentManager.CheckWeaponAtkDown(unit.mst_id, weapon.mst_id);

		// 表示.
		this._CostDown.SetActive(costdown);
		this._DefenceDown.SetActive(defencedown);
		this._Grid.enabled = true;
		// Enabling the grid and setting repositionNow asks it to re-lay out the badges after their
		// visibility changed.
		this._Grid.repositionNow = true;
	}

	/// <summary>
	/// エフェクトの設定(アバター).
	/// </summary>
	public void SetAvatarEffect(int mst_unit_id, MstAvatar.Param mstAvatar, int avatarLevel, int[] mstAvatarIDs)
	{
		// Non-short-circuit or: both checks always run, and either one being true shows the
		// cost-down mark.
		bool costdown = EquipmentManager.CheckDefaultAvatar(mst_unit_id, mstAvatar.id) | EquipmentManager.CheckAvatarSeriesId(mstAvatar.id, mstAvatarIDs);
		bool defencedown = EquipmentManager.CheckAvatarDefenseDown(mst_unit_id, mstAvatar.id, avatarLevel) == false;
		this._CostDown.SetActive(costdown);
		this._DefenceDown.SetActive(defencedown);
		this._Grid.enabled = true;
		this._Grid.repositionNow = true;
	}

    /// @endcond
}
