/*
 * Adds troop, barracks and equipment count-versus-maximum displays to the base header. These are
 * refreshed on every frame and again on page-in, while the inherited one-second timer keeps the
 * other widgets up to date.
 */
using UnityEngine;

public class HeaderExtension : HeaderBaseControl
{
	/// <summary>
	/// ページが開く前に呼ばれます.
	/// </summary>
	/// <param name="thisMoniker"></param>
	public override void BeginPageIn( WinMoniker thisMoniker )
	{
		// The base call runs first so the timer is backdated before the counts are filled.
		base.BeginPageIn(thisMoniker);
		// Fills the counts right away, so they are correct before the first Update runs.
		this.UpdateParams();
	}

	/// <summary>
	/// These empty overrides replace the base class's page-out handlers and leave page-out with no
	/// action.
	/// </summary>
	public override void BeginPageOut( WinMoniker thisMoniker )
	{ }

	public override void EndPageOut( WinMoniker thisMoniker ) 
	{ }

	private void UpdateParams()
	{
		// Each display receives the current count first and the maximum second.
		this._Troops.SetParametersToNumeratorColor(Player.GetUnitTroopsNum(), PlayerManager.GetTroopsMaxCount());
		this._Barracks.SetParametersToNumeratorColor(Player.GetUnitBilletNum(), PlayerManager.GetBarracksMaxCount());

		int equipmentNums = (MenuGameData.GetInstance().EquipmentListItems == null) ? 0 : MenuGameData.GetInstance().EquipmentListItems.Length;
		// The Player.GetEquipmentNum value is what the equipment display shows.
		equipmentNums = Player.GetEquipmentNum();
		this._Equipments.SetParametersToNumeratorColor(equipmentNums, PlayerManager.GetEquipmentMaxCount());
	}

	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	void Update()
	{
		// Counts are rebuilt every frame, with no one-second throttle.
		this.UpdateParams();
		this.BaseControlUpdate();
	}
	#region SERIALIZE

	[SerializeField] private UIFluctuationParam  _Troops;     // ユニット配置.
	[SerializeField] private UIFluctuationParam  _Barracks;   // ユニット編成.
	[SerializeField] private UIFluctuationParam  _Equipments; // 装備.

	#endregion // SERIALIZE
}
