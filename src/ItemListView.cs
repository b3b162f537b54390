/*
 * Shows the owned-item list. On page-in the UI is hidden, the item ids are rebuilt in
 * MenuGameData, then the title, possession count and scroll size are set before the UI is shown
 * again. When the previous page matches one fixed moniker, only unit-evolution items are listed,
 * and the back button returns there. Otherwise every item is listed and back leads to the
 * barracks.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// アイテム一覧板.
/// </summary>
public class ItemListView : SubPageContent
{
	#region SERIALIZE

	[SerializeField] private MyRoomTop _MyRoomTop;
	[SerializeField] private GameObject _UIRoot;
	[SerializeField] private CameraListView _CameraListView;
	[SerializeField] private UILabel _Possession;
	[SerializeField] private UILabel _Title;

	#endregion // SERIALIZE

	public override void BeginPageIn(WinMoniker thisMoniker)
	{
		// The UI stays hidden and the scroll area empty while the id list is rebuilt.
		this._UIRoot.SetActive(false);
		this._CameraListView.gameObject.SetActive(false);
		this._CameraListView.ResetScrollArea(0);

		// 進化素材の場合、進化素材だけを表示してみましょう
		if ( MenuGameData.GetInstance().PrevMoniker.Index == 2 && MenuGameData.GetInstance().PrevMoniker.Group == 41 )
		{
			var list = new List<long>();
			foreach ( var item in Player.items )
			{
				var mst = MstItem.instance.Search( item.mst_item_id );
				// A lookup whose record id does not match the item's master id is skipped, so only
				// matched records are checked for subtype.
				if ( mst.id != item.mst_item_id ) { continue; }
				if ( mst.subType == ItemSubType.UnitEvolution )
				{
					// The owned item's own id is collected, not its master id.
					list.Add( item.id );
				}
			}

			MenuGameData.GetInstance().InitItemList(list);
			this._Title.text = "進化素材一覧";
		}
		else
		{
			// This path turns on the SELECT_ALL list option and passes null instead of a filtered
			// list.
			MenuGameData.GetInstance().ListOptionEnable(MenuGameData.LISTOPTION.SELECT_ALL);
			MenuGameData.GetInstance().InitItemList(null);
			this._Title.text = "アイテム一覧";
		}

		// The count is read after InitItemList, so it matches whichever list was just built.
		this._Possession.text = MenuGameData.GetInstance().ItemIDs.Count.ToString();

		this._CameraListView.ResetScrollArea( MenuGameData.GetInstance().ItemIDs.Count );
		this._UIRoot.SetActive(true);
		this._CameraListView.gameObject.SetActive(true);
	}

	public override void EndPageIn(WinMoniker thisMoniker) { }

	public override void BeginPageOut(WinMoniker thisMoniker)
	{
	}

	public override void EndPageOut(WinMoniker thisMoniker)
	{
		this._CameraListView.DeleteScrollArea();
		this._CameraListView.DeleteStock();
		this._UIRoot.SetActive(false);
		this._CameraListView.gameObject.SetActive(false);
	}

	private void OnEquipmentViewClick(EquipmentListContent sender)
	{
		// A weapon id takes precedence over a cloth id, and the other focus id is zeroed so that
		// only one is set. An item with neither id does nothing.
		EquipmentListItem item = MenuGameData.GetInstance().EquipmentListItems[sender.Index];
		if (item.weaponID != 0)
		{
			MenuGameData.GetInstance().ForcusWeaponID = item.weaponID;
			MenuGameData.GetInstance().ForcusClothID = 0;

			this._MyRoomTop.OnTroopsEquipmentDetailViewClick();
		}
		else if (item.clothID != 0)
		{
			MenuGameData.GetInstance().ForcusClothID = item.clothID;
			MenuGameData.GetInstance().ForcusWeaponID = 0;

			this._MyRoomTop.OnTroopsEquipmentDetailViewClick();
		}
	}

	/// <summary>
	/// 戻るボタンが押されました.
	/// </summary>
	public void OnBackButtonClicked()
	{
		// 進化素材の場合、進化詳細に戻る
		if ( MenuGameData.GetInstance().PrevMoniker.Index == 2 && MenuGameData.GetInstance().PrevMoniker.Group == 41 )
		{
			// Uses the same PrevMoniker test as BeginPageIn, so the filtered list always returns
			// to the page it came from.
			this._MyRoomTop.OnTroopsUnitEvolutionBaseViewClick(true);
			return;
		}

		this._MyRoomTop.OnBarracksClick();
	}
}
