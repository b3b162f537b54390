/*
 * Displays gacha pickup results with the item row layout: the index picks a PickupGachaResults
 * entry, and its PickUpID is handled as a master item ID rather than an owned-item ID.
 */
using System;
using UnityEngine;

/// <summary>
/// 指定アイテムの内容表示コントロール(ガチャ結果用)
/// </summary>
public class ItemGachaResultContent : ItemListContent
{
	/// <summary>
	/// 指定インデックスのItemの取得
	/// </summary>
	protected override Int64 GetContentItem(int index)
	{
		return MenuGameData.GetInstance().PickupGachaResults[index].PickUpID;
	}
	
	/// <summary>
	/// アイテムのステータス表示セット
	/// </summary>
	public override void SetItemStatus(int mst_item_id)
	{
		// アイテムマスターパラメータ検索
		MstItem.Param mstItem = MstItem.instance.Search(mst_item_id);
		SetItemStatus(mstItem);
	}
}
