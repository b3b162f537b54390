/*
 * Lists equipment for the focused unit and turns a tap on an entry into an equipment selection.
 * Page-in reads the list option in MenuGameData to build a weapon, upper, lower or head list, then
 * sizes the scroll area to the item count; the end of page-out deletes that area and hides the UI.
 * A tapped weapon replaces the weapon selection. A tapped cloth rebuilds the cloth selection so
 * that incompatible worn pieces are removed. Both cases then go to the fitting room view.
 */
using System.Collections.Generic;

using UnityEngine;

public class UnitFittingEquipmentsListView : SubPageContent
{
	[SerializeField]
	private MyRoomTop m_MyRoomTop;

	[SerializeField]
	private GameObject m_UIRoot;
	
	/// <summary>
	/// 設定項目一覧のスクロール領域を表示するカメラ
	/// </summary>
	[SerializeField]
	private CameraListView m_CameraListView;
	
	public override void BeginPageIn(WinMoniker thisMoniker)
	{
		// Shown here, and hidden again only in EndPageOut.
		m_UIRoot.SetActive(true);
		m_CameraListView.gameObject.SetActive(true);

		// 装備外しに画面遷移した場合は装備品もフォーカスユニットがセットされている
		long focusUnitID = MenuGameData.GetInstance().FocusUnitID;

		// Options are checked in the order weapon, upper, lower, so if several are set the first
		// one wins; anything else builds the head list.
		if (MenuGameData.GetInstance().ListOptionInclude(MenuGameData.LISTOPTION.SELECT_WEAPON))
		{
			// Weapons are filtered by the focused unit's master weapon type, while the other lists
			// take the unit ID directly.
			Unit focusUnit = Player.SearchUnit(focusUnitID);
			MstUnit.Param unitParam = MstUnit.instance.Search(focusUnit.mst_id);
			MenuGameData.GetInstance().InitWeaponEquipmentList(unitParam.weaponType);
		}
		else if (MenuGameData.GetInstance().ListOptionInclude(MenuGameData.LISTOPTION.SELECT_UPPER))
		{
			MenuGameData.GetInstance().InitUpperEquipmentList(focusUnitID);
		}
		else if (MenuGameData.GetInstance().ListOptionInclude(MenuGameData.LISTOPTION.SELECT_DOWNER))
		{
			MenuGameData.GetInstance().InitDownerEquipmentList(focusUnitID);
		}
		else // SELECT_HEAD
		{
			MenuGameData.GetInstance().InitHeadEquipmentList(focusUnitID);
		}

		// The scroll area is sized from whichever list was just built.
		m_CameraListView.ResetScrollArea(
			MenuGameData.GetInstance().EquipmentListItems.Length);
	}
	
	
	
	public override void EndPageIn(WinMoniker thisMoniker)
	{
		
	}
	
	public override void BeginPageOut(WinMoniker thisMoniker)
	{
		
	}
	
	public override void EndPageOut(WinMoniker thisMoniker)
	{
		// The scroll area and stock are deleted before their objects are hidden.
		m_CameraListView.DeleteScrollArea();
		m_CameraListView.DeleteStock();
		m_UIRoot.SetActive(false);
		m_CameraListView.gameObject.SetActive(false);
	}
	
	//--- EquipmentList Delegate Method ---
	private void OnEquipmentViewClick(EquipmentListContent sender)
	{
		
	}
	

	private void OnEquipmentBaseClick(EquipmentListContent sender)
	{
		// sender.Index indexes the list built at page-in.
		EquipmentListItem data = MenuGameData.GetInstance().EquipmentListItems[sender.Index];
		// A nonzero weaponID marks a weapon entry and a nonzero clothID a cloth entry; an entry
		// with both at zero does nothing.
		if (data.weaponID != 0)
		{
			// Clearing first leaves exactly one weapon selected.
			MenuGameData.GetInstance().SelectionWeapons.ClearSelects();
			MenuGameData.GetInstance().SelectionWeapons.Select(data.weaponID);
			m_CameraListView.ContentUpdate();
			m_MyRoomTop.OnTroopsUnitFittingRoomClick();
		}
		else if (data.clothID != 0)
		{
			Cloth cloth = Player.SearchCloth(data.clothID);
			MstAvatar.Param avatarParam = MstAvatar.instance.Search(cloth.mst_id);

			// If the tapped cloth has no avatar master entry, the selection stays as it was, but
			// the list still refreshes and the fitting room opens.
			if (avatarParam != null)
			{
				List<long> avatarClothIDs = new List<long>();

				foreach (long clothID in MenuGameData.GetInstance().SelectionCloths.Selects())
				{
					Cloth setupCloth = Player.SearchCloth(clothID);
					// Selected cloths that cannot be found, or that lack an avatar entry, are not
					// carried over.
					if (setupCloth != null)
					{
						MstAvatar.Param setupavatarParam = MstAvatar.instance.Search(setupCloth.mst_id);
						if (setupavatarParam != null)
						{
							// アイテムを着た際、以下の法則で自動的に部位を脱着する。
							// 武装を選択した場合、上着＋下着＋武装
							// 上着を選択した場合、上着＋武装を残して下着を脱ぐ
							// 下着を選択した場合、下着＋武装を残して上着を脱ぐ
							// つなぎを選択した場合、つなぎ＋武装
							// 装飾を選択した場合、装飾を残したままの状態
							switch (avatarParam.avatarType)
							{
								// Example: wearing Whole and Head, tapping an Upper drops the
								// Whole and keeps the Head, giving Head plus the new Upper.
								case AvatarType.Upper:
									if (setupavatarParam.avatarType != AvatarType.Upper &&
										setupavatarParam.avatarType != AvatarType.Whole)
									{
										avatarClothIDs.Add(clothID);
									}
									break;
								
								case AvatarType.Downer:
									if (setupavatarParam.avatarType != AvatarType.Downer &&
										setupavatarParam.avatarType != AvatarType.Whole)
									{
										avatarClothIDs.Add(clothID);
									}
									break;
																	
								case AvatarType.Whole:
									if (setupavatarParam.avatarType != AvatarType.Upper &&
										setupavatarParam.avatarType != AvatarType.Downer &&
										setupavatarParam.avatarType != AvatarType.Whole)
									{
										avatarClothIDs.Add(clothID);
									}
									break;
																	
								
								case AvatarType.Head:
									// 飾りは変わらない
									if (setupavatarParam.avatarType != AvatarType.Head)
										avatarClothIDs.Add(clothID);
									break;
								
								// A tapped cloth of any other type keeps none of the current
								// pieces, so it becomes the only selection.
								default:
									break;
							}
						}
					}
				}
				
				// Same-type pieces were left out above, so re-tapping a worn piece keeps it
				// selected exactly once.
				avatarClothIDs.Add(data.clothID);
				// The whole selection is cleared and rebuilt from the collected IDs.
				MenuGameData.GetInstance().SelectionCloths.ClearSelects();
				for (int i = 0; i < avatarClothIDs.Count; i++)
				{
					MenuGameData.GetInstance().SelectionCloths.Select(avatarClothIDs[i]);
				}
			}
			
			m_CameraListView.ContentUpdate();
			m_MyRoomTop.OnTroopsUnitFittingRoomClick();
		}

	}
	
	
	public void OnEquipmentDecide()
	{
		
	}


	
}
