/*
 * Fills one row of an item list from an index into the shared menu data. SetContent asks the
 * virtual GetContentItem for an ID and routes it through one of two SetItemStatus overloads. The
 * int overload resolves a player-owned item. The master-parameter overload writes the name, the
 * text and a default amount, then starts an async icon load whose callback fills the icon.
 */
using System;
using UnityEngine;

/// <summary>
/// 指定アイテムの内容表示コントロール
/// </summary>
public class ItemListContent : CameraListViewContent
{
	/// <summary>
	/// アイテム名ラベル
	/// </summary>
	[SerializeField]
	private UILabel _ItemName;
	
	/// <summary>
	/// アイテムの内容ラベル
	/// </summary>
	[SerializeField]
	private UILabel _Body;
	
	/// <summary>
	/// アイテム数量ラベル
	/// </summary>
	[SerializeField]
	private UILabel _Amount;
	
	/// <summary>
	/// アイテムアイコン
	/// </summary>
	[SerializeField]
	private UIIcon _IconFace;

	/// <summary>
	/// 指定インデックスのItem.ItemIDの取得
	/// </summary>
	protected virtual Int64 GetContentItem(int index)
	{
		if(MenuGameData.GetInstance().ItemIDs.Count <= index)
			return 0;
		return MenuGameData.GetInstance().ItemIDs[index];
	}

	/// <summary>
	/// 指定インデックスのコンテントセット
	/// </summary>
	public override void SetContent(CameraListView owner, int index)
	{
		Int64 item_id = GetContentItem(index);

		// Positive IDs are owned items and -1 is the special respect-point row; 0 (out of range)
		// and any other value leave the widgets unchanged.
		if(item_id > 0)
		{
			SetItemStatus((int)item_id);
		}
		else if(item_id == -1)// 使った分のリスペクトポイントをリストで使う為の特別処理
		{
			// アイテムマスターパラメータ検索
			MstItem.Param mstItem = MstItem.instance.Search(2);
	
			SetItemStatus(mstItem);
			_Amount.text = "x" + Player.user.respect_point.ToString();
		}
	}

	/// <summary>
	/// アイテムのステータス表示セット（ユーザー所持アイテム用）
	/// </summary>
	public virtual void SetItemStatus(int item_id)
	{
		Itemlist item = Player.SearchItemlist(item_id);

		if(item != null)
		{
			// アイテムマスターパラメータ検索
			MstItem.Param mstItem = MstItem.instance.Search(item.mst_item_id);

			// This must follow the master overload, which writes x1; this line replaces it with
			// the owned count, e.g. amount 7 gives x7.
			SetItemStatus(mstItem);
			_Amount.text = "x" + item.amount.ToString();
		}
	}

	/// <summary>
	/// アイテムのステータス表示セット
	/// </summary>
	public virtual void SetItemStatus(MstItem.Param mstItem)
	{
		if(mstItem != null)
		{
			_ItemName.text = mstItem.name;
			_Body.text = mstItem.text;
			_Amount.text = "x1";
		
			// アイコン設定
			string icon_name = ResourceNames.ItemIcon(mstItem.id);
			_IconFace.IconData = IconManager.GetInstance().m_EmptyUnitIcon;
			IconManager.GetInstance().LoadIcon(icon_name, string.Empty, OnLoadIcon);
		}
	}

	/// <summary>
	/// アイコンロード完了通知
	/// </summary>
	private void OnLoadIcon(IconDataRef icon)
	{
		if(icon != null) {
			icon.Data.SetFaceOnly(false);
			_IconFace.IconDataRef = icon;
		}
	}
}
