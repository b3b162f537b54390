/*
 * Every frame, pushes the player's troop, barracks and equipment counts, each with its maximum
 * from PlayerManager, into three displays through SetParametersToNumeratorColor.
 */
using UnityEngine;

public class GachaPossessionView : MonoBehaviour {

	[SerializeField] private UIFluctuationParam _Troops;//（部隊）
	[SerializeField] private UIFluctuationParam _Barracks;//（兵舎、宿舎）
	[SerializeField] private UIFluctuationParam _Equipments;//（装備数）
	
	private void Start () {
	
	}
	
	/// <summary>
	/// Because this is polled each frame, counts changed elsewhere appear on the next frame without
	/// any notification.
	/// </summary>
	private void Update () {
		UpdateParams();
	}

	private void UpdateParams() {
		_Troops.SetParametersToNumeratorColor(Player.GetUnitTroopsNum(), PlayerManager.GetTroopsMaxCount());
		_Barracks.SetParametersToNumeratorColor(Player.GetUnitBilletNum(), PlayerManager.GetBarracksMaxCount());

		var list = MenuGameData.GetInstance().EquipmentListItems;
		var itemNum = list == null ? 0 : list.Length;
		itemNum = Player.GetEquipmentNum();
		_Equipments.SetParametersToNumeratorColor(itemNum, PlayerManager.GetEquipmentMaxCount());

	}
}
