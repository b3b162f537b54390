/*
 * Fills one reward display with an icon, a name and an amount, and optionally a title. Set_Reward
 * resets the scale, then calls Set_Icon, Set_ItemNameLabel and Set_AmountLabel in turn. Each
 * helper logs a warning and returns if its widget is unassigned, so a missing widget skips only
 * that part. The icon shows a per-type placeholder until OnLoadIcon receives the loaded icon.
 */
using UnityEngine;
using static Unit;

/// <summary>
/// This Obj Have Reward Information ( Like Item , Amount , Title , Explain )
/// </summary>
public class RewardContent : MonoBehaviour
{
	[SerializeField]
	private UIIcon              _Icon;
	[SerializeField]
	private UILabel 			_ItemNameLabel;
	[SerializeField]
	private UILabel 			_AmountLabel;
	[SerializeField]
	private UILabel				_TitleLabel;

	
	public int _TitleEnableSize;
	public int _TitleDisableSize;

	void Start()
	{
	}
	
	void Update()
	{
	}
	
	/// <summary>
	/// アイコンロード完了通知
	/// </summary>
	/// <param name='iconData'>
	/// Icon data.
	/// </param>
	void OnLoadIcon(IconDataRef iconData)
	{
		
		// A null result is ignored, so the placeholder set by Set_Icon stays.
		if(iconData != null) {
			_Icon.IconDataRef = iconData;
		}				
	}
	
	
	/// <summary>
	/// アイテムの名称取得
	/// </summary>
	private void Set_ItemNameLabel(RewardType type, int mstID) {
		// An unassigned label logs a warning, and the rest of Set_Reward keeps running.
		if(_ItemNameLabel == null) {
			Debug.LogWarning("Set_ItemNameLabel:設定対象がNULL");
			return;
		}
		string name = string.Empty;
		// Gold is looked up as master item 3 instead of its own ID. An unknown type logs a
		// warning, and the label is set to an empty string.
		switch(type) {
			case RewardType.Avatar:
			{// アバター
				MstAvatar.Param parameter = MstAvatar.instance.Search(mstID);
				name = parameter.name;
				break;
			}
			case RewardType.Gold:
			{// セル
				mstID = 3;
				MstItem.Param parameter = MstItem.instance.Search(mstID);
				name = parameter.name;
				break;
			}
			case RewardType.Item:
			{// アイテム
				MstItem.Param parameter = MstItem.instance.Search(mstID);
				name = parameter.name;
				break;
			}
			case RewardType.Unit:
			{// ユニット
				MstUnit.Param parameter = MstUnit.instance.Search(mstID);
				name = parameter.name;
				break;
			}
			case RewardType.Weapon:
			{// 武器
				MstWeapon.Param parameter = MstWeapon.instance.Search(mstID);
				name = parameter.name;
				break;
			}
			default:
			{
				Debug.LogWarning("報酬が未知のRewardTypeで指定されている:" + type);
				break;
			}
		}
		_ItemNameLabel.text = name;
	}
	
	/// <summary>
	/// 報酬の数量取得
	/// </summary>
	private void Set_AmountLabel(RewardType type, int amount) {
		if(_AmountLabel == null) {
			Debug.LogWarning("Set_AmountLabel:設定対象がNULL");
			return;
		}
		// Gold shows the amount with a G suffix, e.g. 500 gives 500G; every other type gets an x
		// prefix, e.g. 5 gives x5.
		if(type == RewardType.Gold) {
			_AmountLabel.text = amount.ToString() + "G";
		} else {
			_AmountLabel.text = "x" + amount.ToString();
		}
	}
	
	/// <summary>
	/// 報酬アイコンセット
	/// </summary>
	private void Set_Icon(RewardType type, int mstID) {
		if(_Icon == null) {
			Debug.LogWarning("Set_Icon:設定対象がNULL");
			return;
		}
		string icon_name = string.Empty;
		// Each type sets its own placeholder: the equip placeholder for avatars and weapons, the
		// empty card for gold and items, and the empty unit icon for units. Gold again uses item
		// 3's icon.
		switch(type) {
			case RewardType.Avatar:
			{
				icon_name = ResourceNames.AvatarIcon(mstID);
				_Icon.IconData = IconManager.GetInstance().m_EmptyEquipIcon;
				break;
			}
			case RewardType.Gold:
			{
				mstID = 3;// セルの場合3固定
				icon_name = ResourceNames.ItemIcon(mstID);
				_Icon.IconData = IconManager.GetInstance().m_EmptyCard;
				break;
			}
			case RewardType.Item:
			{
				icon_name = ResourceNames.ItemIcon(mstID);
				_Icon.IconData = IconManager.GetInstance().m_EmptyCard;
				break;
			}
			case RewardType.Unit:
			{
				icon_name = ResourceNames.UnitIcon(mstID);
				_Icon.IconData = IconManager.GetInstance().m_EmptyUnitIcon;
				break;
			}
			case RewardType.Weapon:
			{
				icon_name = ResourceNames.WeaponIcon(mstID);
				_Icon.IconData = IconManager.GetInstance().m_EmptyEquipIcon;
				break;
			}
			default:
			{
				Debug.LogWarning("報酬が未知のRewardTypeで指定されている:" + type);
				// Returns before LoadIcon, so an unknown type keeps whatever icon was already
				// shown.
				return;
			}
		}
		IconManager.GetInstance().LoadIcon(icon_name, string.Empty, OnLoadIcon);
	}
	
	/// <summary>
	/// 報酬有データ設定（一般的なリスト表示用）
	/// </summary>
	public void Set_Reward(Reward reward) {
		// 報酬データ
		int 	mst_id	= reward.mst_id;
		RewardType	type	= reward.type;
		int 	amount	= reward.amount;
		int 	denom	= reward.treasure;
		
		// スケールはリセットしておく
		gameObject.transform.localScale = new Vector3(1,1,1);
		
		Set_Icon(type, mst_id); // アイコン設定
		Set_ItemNameLabel(type, mst_id);	// アイテム名
		Set_AmountLabel(type, amount);		// 数量
		
		//リワードコンテント上のタイトルを不可視化
		_TitleLabel.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// 報酬有データ設定（GachaResultListContent用）
	/// </summary>
	public void Set_Reward(Reward reward, string name) {
		// 報酬データ
		int 	mst_id	= reward.mst_id;
		RewardType	type	= reward.type;
		int 	amount	= reward.amount;
		int 	denom	= reward.treasure;
		
		// スケールはリセットしておく
		gameObject.transform.localScale = new Vector3(1,1,1);
		
		// Same steps as the one-argument overload, but the title label is shown and given name
		// instead of hidden.
		Set_Icon(type, mst_id); // アイコン設定
		Set_ItemNameLabel(type, mst_id);	// アイテム名
		Set_AmountLabel(type, amount);		// 数量
		
		//リワードコンテント上のタイトルを可視化
		_TitleLabel.gameObject.SetActive(true);
		
		//リワードコンテント上のタイトルを表示（ガチャフレームの名称）
		_TitleLabel.text = name;
	}
}
