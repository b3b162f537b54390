/*
 * Works out how a recovery or a time skip would be paid for, using the stock in Player.items and
 * the stone balance in Player.user.vel. Each method scans the item list for its item ID and
 * prefers the item over stones. The result is a UseItemData recording the item, the stone cost and
 * a Failure flag that is set when neither covers the need. The stone prices are fixed local
 * constants, and nothing here deducts anything.
 */
using UnityEngine;

public class ItemUseManager
{
	/// <summary>
	/// Each unit takes one item or 30 stones. Example: with 3 units, 1 item and 70 stones, the item
	/// covers 1 unit and 70/30 = 2 units by integer division. Since 1 + 2 ≥ 3, a cost of 2 × 30 =
	/// 60 stones is recorded. With 40 stones instead, 1 + 1 &lt; 3, so the same 60-stone cost is
	/// recorded with Failure set.
	/// </summary>
	public static UseItemData GetUnitRecoveryUseItemData(int unitCount)
	{
		var needJewel = 30;

		Debug.Log("ユニット回復（１体分）　魔石=" + needJewel);

		var itemData = new UseItemData();

		Itemlist item = null;
		foreach (var i in Player.items) {
			if (i.mst_item_id == UseItemData.MstUnitRecoveryItemID) {
				item = i;
				break;
			}
		}

		if (item != null) {
			// There are enough items for every unit, so the stone cost is 0.
			if (item.amount >= unitCount) {
				//すべて薬草で回復可能
				itemData.SetUseItem(item.amount, unitCount);
				itemData.SetUseItemID(item.mst_item_id);
				itemData.SetUseStone(Player.user.vel, 0);
			} else {
				// All owned items are used and the shortfall is charged in stones.
				itemData.SetUseItem(item.amount, item.amount);
				itemData.SetUseItemID(item.mst_item_id);
				if ((itemData.UseItemCount + (Player.user.vel / needJewel)) >= unitCount) {
					//魔石込みで回復可能
					itemData.SetUseStone(Player.user.vel, (unitCount - itemData.UseItemCount) * needJewel);
				} else {
					//足りない
					itemData.SetUseStone(Player.user.vel, (unitCount - itemData.UseItemCount) * needJewel);
					itemData.Failure = true;
				}
			}
		} else {
			//薬草がない

			itemData.SetUseItem(0, 0);

			if ((itemData.UseItemCount + (Player.user.vel / needJewel)) >= unitCount) {
				//魔石込みで回復可能
				itemData.SetUseStone(Player.user.vel, unitCount * needJewel);
			} else {
				//足りない
				itemData.SetUseStone(Player.user.vel, unitCount * needJewel);
				itemData.Failure = true;
			}
		}

		return itemData;
	}

	/// <summary>
	/// One recovery costs one item or 80 stones, and the item wins whenever at least one is owned.
	/// nCurrecyType records which payment was chosen, starting as Vel.
	/// </summary>
	public static UseItemData GetUserActionPointUseItemData()
	{
		var needJewel = 80;

		Debug.Log("行動値回復　魔石=" + needJewel);

		var itemData = new UseItemData();

		//アイテム所持確認
		Itemlist item = null;
		foreach (var i in Player.items) {
			if (i.mst_item_id == UseItemData.MstActionRecoveryItemID) {
				item = i;
				break;
			}
		}

		//消費アイテム、魔石なしの状態をデフォに設定しておく
		itemData.nCurrecyType = CurrencyType.Vel;

		if (item != null && item.amount >= 1) {
			//魔石薬所持
			itemData.SetUseItem(item.amount, 1);
			itemData.SetUseItemID(item.mst_item_id);
			itemData.nCurrecyType = CurrencyType.Item;
		} else if (Player.user.vel >= needJewel) {
			//魔石所持
			itemData.SetUseStone(Player.user.vel, needJewel);
		} else {
			//足りない
			itemData.SetUseStone(Player.user.vel, needJewel);
			itemData.Failure = true;
		}

		return itemData;
	}

	/// <summary>
	/// An entry with the one-day ID and stock above 0 is always taken. A time-crunch entry never
	/// replaces a chosen one-day entry, so the one-day ticket wins wherever either appears in the
	/// list.
	/// </summary>
	public static UseItemData GetQuestTimeCrunchUseItemData()
	{
		var needJewel = 80;

		var itemData = new UseItemData();

		//アイテム所持確認
		Itemlist item = null;
		foreach (var i in Player.items) {
			if (i.mst_item_id == UseItemData.MstTimeCrunchItemID) {
				if (item == null) {
					item = i;
					itemData.nCurrecyType = CurrencyType.Item;
				} else if (item.mst_item_id != UseItemData.MstOneDayTimeCrunchItemID) {
					item = i;
					itemData.nCurrecyType = CurrencyType.Item;
				}
			} else if ((i.mst_item_id == UseItemData.MstOneDayTimeCrunchItemID) && (i.amount > 0)) {
				item = i;
				itemData.nCurrecyType = CurrencyType.Ticket;
			}
		}

		// If the chosen entry has amount 0, the stone branches decide instead.
		if (item != null && item.amount >= 1) {
			//消費アイテムがあった
			itemData.SetUseItem(item.amount, 1);
			itemData.SetUseItemID(item.mst_item_id);
		} else if (Player.user.vel >= needJewel) {
			//魔石所持
			itemData.SetUseStone(Player.user.vel, needJewel);
			itemData.nCurrecyType = CurrencyType.Vel;
		} else {
			//足りない
			itemData.SetUseStone(Player.user.vel, needJewel);
			itemData.Failure = true;
		}

		return itemData;
	}


}
