/*
 * Shows one event reward row: the reward's name, amount, point threshold and icon, plus an
 * achieved marker once the current event point reaches the threshold. GetContentItem and
 * GetEventPoint are virtual, so a subclass can point the same layout at another reward list and
 * point total.
 */
using System;
using UnityEngine;

public class ItemRewardIndividualListContent : CameraListViewContent
{
	/// <summary>
	/// アイテム名ラベル
	/// </summary>
	[SerializeField]
	protected UILabel _ItemName;
	
	/// <summary>
	/// アイテムの数量ラベル
	/// </summary>
	[SerializeField]
	protected UILabel _Amount;

	/// <summary>
	/// 達成ポイントラベル
	/// </summary>
	[SerializeField]
	protected UILabel _Point;
	
	/// <summary>
	/// 達成のイメージ表示物
	/// </summary>
	[SerializeField]
	protected GameObject _Acquired;

	/// <summary>
	/// アイテムアイコン
	/// </summary>
	[SerializeField]
	protected UIIcon _IconFace;
	

	/// <summary>
	/// コンテンツアイテム取得
	/// </summary>
	public virtual EventRewardList GetContentItem(int index)
	{
		// An out-of-range index returns null, and SetContent then leaves the row untouched.
		if(MenuGameData.GetInstance().EventReward.IndividualList.Count <= index)
			return null;
		
		return MenuGameData.GetInstance().EventReward.IndividualList[index];
	}

	/// <summary>
	/// 現在のポイントを返す
	/// </summary>
	/// <returns></returns>
	protected virtual int GetEventPoint()
	{
		return MenuGameData.GetInstance().EventReward.IndividualEventPoint;
	}

	/// <summary>
	/// 名称の取得
	/// </summary>
	protected string GetName(RewardType type, int mst_id)
	{
		// Returned as is when the type is not one of the four handled kinds or the master search
		// finds nothing.
		string name = "none";
		
		if(type == RewardType.Unit)
		{
			// ユニットマスターパラメータ検索
			MstUnit.Param mstUnit = MstUnit.instance.Search(mst_id);
			
			if(mstUnit != null)
			{
				name = mstUnit.name;
			}
		}
		else if(type == RewardType.Weapon)
		{
			// 武器マスターパラメータ検索
			MstWeapon.Param mstWeapon = MstWeapon.instance.Search(mst_id);
			
			if(mstWeapon != null)
			{
				name = mstWeapon.name;
			}
		}
		else if(type == RewardType.Avatar)
		{
			// アバターマスターパラメータ検索
			MstAvatar.Param mstAvatar = MstAvatar.instance.Search(mst_id);
			
			if(mstAvatar != null)
			{
				name = mstAvatar.name;
			}
		}
		else if(type == RewardType.Item)
		{
			// アイテムマスターパラメータ検索
			MstItem.Param mstItem = MstItem.instance.Search(mst_id);
			
			if(mstItem != null)
			{
				name = mstItem.name;
			}
		}
		return name;
	}

	/// <summary>
	/// 指定インデックスのコンテントセット
	/// </summary>
	public override void SetContent(CameraListView owner, int index)
	{
		EventRewardList item = GetContentItem(index); 
		if(item != null)
		{	
			// 半透明状態にする
			_IconFace.IconData = IconManager.GetInstance().m_EmptyUnitIcon;
			// Amounts below 1 skip this, so the label keeps whatever text it already had.
			if(item.amount >= 1)
			{
				_Amount.text = " x" + item.amount;
			}
			// The same item.point is compared with GetEventPoint() for the achieved marker: with
			// point 500 and 520 current points the marker is shown, and with 480 it is hidden.
			_Point.text = item.point.ToString() + "ポイント";
			
			// 名前
			_ItemName.text = GetName(item.type, item.mst_id);
						
			// 達成表示
			_Acquired.SetActive(item.point <= GetEventPoint());

			// アイコン設定
			IconManager.GetInstance().LoadIcon
			(
				MstItemManager.GetIconName(item.type, item.mst_id),
				string.Empty,
				OnLoadIcon
			);
			
			print("name : " + _ItemName.text);
			print("iconName : " + MstItemManager.GetIconName(item.type, item.mst_id));
		}
	}

	/// <summary>
	/// A null result is ignored, so the empty placeholder set in SetContent stays.
	/// </summary>
	private void OnLoadIcon(IconDataRef iconData)
	{
		if(iconData != null)
		{
			_IconFace.IconDataRef = iconData;
		}
	}
}
