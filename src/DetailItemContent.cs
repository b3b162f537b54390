/*
 * Shows a popup with details of a reward item. SetItemStatus(type, id) only stores the request.
 * OnClick_Open checks it, looks the item up in MstItem, fills the name and description, starts the
 * icon load, then activates the panel and replays the scale tween. Gold rewards always use item
 * master ID 3 instead of the stored ID. OnClick_Close clears the request and hides the panel.
 */
using UnityEngine;

public class DetailItemContent : MonoBehaviour {

	[SerializeField]
	private UILabel _ItemName;
	[SerializeField]
	private UILabel _Body;
	[SerializeField]
	private UIIcon _IconFace;
	[SerializeField]
	public TweenScale _ScaleEffect;

	private RewardType _RewardType;
	private int _MasterID;
	public bool _IsOpen = false;

	void Start() {
	}
	
	void Update() {
	}
	
	void Awake() {
		Debug.Log("Awake");
	}

	void OnDestroy() {
		Destroy();
	}
	
	void Destroy() {

		Debug.Log("Destroy");
		
		// アイコンの参照を破棄する
		if (_IconFace != null) {
			_IconFace.IconDataRef = null;
		}
		IconManager.GetInstance().DelegateUnlink(OnLoadIcon);
	}
	
	/// <summary>
	/// Only stores the request; OnClick_Open reads it later.
	/// </summary>
	public void SetItemStatus(RewardType type,int itemMstID)
	{
		_RewardType = type;
		_MasterID = itemMstID;
	}

	public void OnClick_Close(){
		_IsOpen = false ;
		_RewardType = RewardType.None;
		_MasterID = 0 ;
		EffectReset();
		this.gameObject.SetActive(false);
	}

	public void OnClick_Open(){
		if (_IsOpen) {
			return;
		}
		if (_RewardType == RewardType.None) {
			return;
		}
		if (_MasterID == 0) {
			return;
		}
		
		// Filling runs before activation; if the master lookup fails, the panel still opens with
		// its earlier text.
		SetItemStatus();

		_IsOpen = true ;
		this.gameObject.SetActive(true);
		
		EffectReset();
	}

	
	private void EffectReset() {
		_ScaleEffect.ResetToBeginning();
		_ScaleEffect.PlayForward();
	}

	private void OnLoadIcon(IconDataRef iconData)
	{
		if (iconData != null) {
			_IconFace.IconDataRef = iconData;
		}
	}

	private void SetItemStatus()
	{
		MstItem.Param itemData;
		string iconName;
		switch (_RewardType) {
		case RewardType.Gold:
			// Gold always shows item 3, whatever ID was stored.
			itemData = MstItem.instance.Search(3);
			break;
		default:
			itemData = MstItem.instance.Search(_MasterID);
			break;
		}
		
		if (itemData == null)
		{
			// An unknown ID logs an error and leaves the labels and icon unchanged.
			Debug.LogError("マスターデータに無いアイテムが指定されています。MasterID = " + _MasterID);
			return;
		}

		// アイテムの説明
		_Body.text = itemData.text;
		
		// アイテム名
		_ItemName.text = itemData.name;
		
		// アイコン
		switch (_RewardType) {
			
		case RewardType.Gold:
			// Gold uses icon 3 as well, so it matches the data lookup above.
			iconName = ResourceNames.ItemIcon(3);
			break;
		default:
			iconName = ResourceNames.ItemIcon(itemData.id);
			break;
		}
		// The empty unit icon is shown until OnLoadIcon assigns the loaded one.
		_IconFace.IconData = IconManager.GetInstance().m_EmptyUnitIcon;
		IconManager.GetInstance().LoadIcon(
			iconName,
			string.Empty,
			OnLoadIcon
		);
	}
}
