/*
 * Shows the daily login bonus screen: a row of nine treasure boxes taken in a cycle from the
 * MstLoginBonus master, with earlier days' boxes already open, a fairy model, and today's reward
 * name and icon. The controller calls Open, then OpenBox, OpenResultWindow and Close as its states
 * advance. The fairy loads asynchronously, and OnLoadingComplete is raised once it is attached.
 * Release destroys the boxes and the model, and OnDestroy calls Release.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LoginBonusDailyView : MonoBehaviour
{
	public delegate void EventHandler_LoadingComplete();
#region properties 

	[SerializeField] private List<GameObject> _BoxAnchors;
	[SerializeField] private GameObject _PrefabBox01;
	[SerializeField] private GameObject _PrefabBox02;
	[SerializeField] private GameObject _PrefabBox03;
	[SerializeField] private GameObject _PrefabBox04;
	[SerializeField] private GameObject _PrefabBox05;
	[SerializeField] private GameObject _MonitorModelRoot;
	[SerializeField] private UILabelIndirect _TotalDay;
	[SerializeField] private UILabelIndirect _Typewriter;
	[SerializeField] private UILabelIndirect _ResultItemName;
	[SerializeField] private GameObject _FairyPanel;
	[SerializeField] private GameObject _ResultPanel;
	[SerializeField] private UIIcon _ResultIcon;

	#endregion

	/// <summary>
	/// This is raised only from OnLoadMonitorModel, which invokes it directly, so a handler has to
	/// be subscribed before Open is called.
	/// </summary>
	public event EventHandler_LoadingComplete OnLoadingComplete;

	/// <summary>
	/// Instances are added in _BoxAnchors order, so entry _Index is today's box.
	/// </summary>
	private List<GameObject> _BoxInstanceList = new List<GameObject>();
	private GameObject _MonitorModel;
	/// <summary>
	/// Position of today's box in the nine-box row, from 0 to 8.
	/// </summary>
	private int _Index;
	private MstLoginBonus.Param _TodayBonus;
	private bool _IsLoadComplete;

	/// <summary>
	/// 今プレイヤーの渡されたデータに合わせて中身を出す状態で表示する
	/// </summary>
	/// <param name="item">ログインボーナス情報</param>
	public void Open(LoginBonusItem item)
	{
		this.gameObject.SetActive(true);
		this._FairyPanel.SetActive(true);
		this._ResultPanel.SetActive(false);
		ReleaseMonitorModel();
		
		// The day must be at least 1, and the row starts on the first day of the current nine-day
		// block. For example, day 12 gives _Index 2 and start_day 10.
		int total_day = item.day;
		int total_data_count = MstLoginBonus.instance.list.Count;
		
		//報酬は 1 ~ 9 までの循環で動くので、今回表示する9 の余剰を取っておいて、足し算する
		//たとえば、今回入手するのが12(合計12日目)なら 3日目
		this._Index = (total_day - 1) % 9;
		
		//現在受け取るべきボーナス日数は、現在開いている数で再計算する必要がある
		int start_day = 1 + (((total_day - 1) / 9) * 9);

		// Past the end of the master list, the start wraps; with 20 entries, a start of 28 becomes
		// 8. An exact multiple gives the last entry.
		if (start_day > total_data_count)
		{
			start_day = ((start_day - 1) % total_data_count) + 1;
		}
		List<MstLoginBonus.Param> bonus_list = new List<MstLoginBonus.Param>();
		for (int index = 0; index < 9; index++)
		{
			// Each slot is looked up by day, and after the last master entry the count starts
			// again at 1. For example, with 20 entries, a start of 19 gives 19, 20, 1 and so on up
			// to 7.
			bonus_list.Add(MstLoginBonus.instance.Search(start_day));
			start_day = (start_day + 1 > total_data_count) ? 1 : start_day + 1;
		}

		//箱出す
		for (int index = 0; index < 9; index++)
		{
			MstLoginBonus.Param current_bonus = bonus_list[index];
			// Each box is created under its own anchor, so _BoxAnchors needs at least nine
			// entries.
			var item_go = Util.Instantiate(GetBoxPrefab(current_bonus), _BoxAnchors[index].transform);
			this._BoxInstanceList.Add(item_go);
			// Boxes before today's are shown already open, and today's box and later ones stay
			// closed until OpenBox.
			if (index < this._Index)
			{
				item_go.GetComponent<LoginBonusBoxElement>().Initialize(LoginBonusBoxElement.BoxType.Opened);
			}
			else
			{
				item_go.GetComponent<LoginBonusBoxElement>().Initialize(LoginBonusBoxElement.BoxType.Still);
			}
		}
		this._TodayBonus = bonus_list[this._Index];

		// ビジュアルノベル風のテキスト表示

		this._Typewriter.text = this._TodayBonus.beforeMessage;

		// ログインカウント値
		this._TotalDay.text = "合計" + item.day.ToString() + "日目";

		// For any reward type not listed below, the name label keeps its old text, but the icon is
		// still requested.
		string icon = string.Empty;
		if (this._TodayBonus.typeId == RewardType.Gold)
		{
			this._ResultItemName.text = this._TodayBonus.amount.ToString() + " G";
		}
		else if (this._TodayBonus.typeId == RewardType.Avatar)
		{
			MstAvatar.Param avatar = MstAvatar.instance.Search(this._TodayBonus.targetId);
			this._ResultItemName.text = avatar.name + " x " + this._TodayBonus.amount.ToString();
		}
		else if (this._TodayBonus.typeId == RewardType.Weapon)
		{
			MstWeapon.Param weapon = MstWeapon.instance.Search(this._TodayBonus.targetId);
			this._ResultItemName.text = weapon.name + " x " + this._TodayBonus.amount.ToString();
		}
		else if (this._TodayBonus.typeId == RewardType.Unit)
		{
			MstUnit.Param unit = MstUnit.instance.Search(this._TodayBonus.targetId);
			this._ResultItemName.text = unit.name + " x " + this._TodayBonus.amount.ToString();
		}
		else if (this._TodayBonus.typeId == RewardType.Item)
		{
			MstItem.Param param = MstItem.instance.Search(this._TodayBonus.targetId);
			this._ResultItemName.text = param.name + " x " + this._TodayBonus.amount.ToString();
		}
		icon = ResourceNames.GetIcon(this._TodayBonus.typeId,this._TodayBonus.targetId);
		// If the resource name is empty, no icon is requested and the result icon keeps its
		// current data.
		if (icon != string.Empty)
		{
			IconManager.GetInstance().LoadIcon(icon, string.Empty, OnLoadIcon);
		}

		//フェアリーつくる
		Avatar princessAvatar = new Avatar();
		princessAvatar.Add(100790, 1, AvatarType.Whole);
		princessAvatar.Add(300170, 1, AvatarType.Head);
		// フェアリー立ち絵(45000)
		UnitFactory.instance.CreateUnitForPreview(45000, Vector3.zero, Quaternion.identity, true, null, princessAvatar, OnLoadMonitorModel);
	}

	/// <summary>
	/// アイコンを読み込んだら
	/// </summary>
	/// <param name="icon">Icon.</param>
	private void OnLoadIcon( IconDataRef icon) 
	{
		// A null icon leaves the previous icon data in place.
		if ( icon != null ) {
			_ResultIcon.IconDataRef = icon;
		}
	}

	/// <summary>
	/// フェアリーウインドウを閉じる
	/// </summary>
	public void CloseFairyWindow()
	{
		ReleaseMonitorModel();
		_FairyPanel.SetActive(false);
	}

	/// <summary>
	/// 結果画像のウインドウを開く
	/// </summary>
	public void OpenResultWindow()
	{
		// The text changes from today's before-opening message to its reward message.
		this._Typewriter.text = this._TodayBonus.message;
		this._ResultPanel.SetActive(true);
	}

	/// <summary>
	/// 今日の箱のアニメーションを開ける 
	/// </summary>
	public void OpenBox()
	{
		// Only today's box plays its opening animation and particles.
		this._BoxInstanceList[this._Index].GetComponent<LoginBonusBoxElement>().OpenBox();
	}

	/// <summary>
	/// 表示を閉じる
	/// </summary>
	public void Close()
	{
		this.CloseFairyWindow();
		this.gameObject.SetActive(false);
	}


	public void Release()
	{
		// Release leaves the view's active state alone. It clears the icon, the fairy and the
		// boxes so the next Open starts with an empty box list.
		this._ResultIcon.IconDataRef = null;
		this.ReleaseMonitorModel();
		foreach (GameObject current in this._BoxInstanceList)
		{
			UnityEngine.Object.Destroy(current);
		}
		// Emptying the list keeps OpenBox's _Index lookup pointed at the boxes made by the next
		// Open.
		this._BoxInstanceList.Clear();
	}

	/// <summary>
	/// Any box type not listed here falls back to the first prefab.
	/// </summary>
	private GameObject GetBoxPrefab(MstLoginBonus.Param bonus)
	{
		if (bonus.treasureBoxType == TreasureBoxType.Copper)
		{
			return this._PrefabBox02;
		}
		else if (bonus.treasureBoxType == TreasureBoxType.Silver)
		{
			return this._PrefabBox03;
		}
		else if (bonus.treasureBoxType == TreasureBoxType.Gold )
		{
			return this._PrefabBox04;
		}
		else if (bonus.treasureBoxType == TreasureBoxType.Platinum )
		{
			return this._PrefabBox05;
		}
		else
		{
			return this._PrefabBox01;
		}
	}

	private void ReleaseMonitorModel()
	{
		if (this._MonitorModel != null)
		{
			UnityEngine.Object.Destroy(this._MonitorModel);
		}
		// The flag drops whether or not a model existed, so the controller's fade waits for a new
		// fairy load.
		this._IsLoadComplete = false;
	}

	private void OnDestroy()
	{
		this.Release();
	}

	private void OnLoadMonitorModel(UnitController uc)
	{
		if (uc != null)
		{
			this._MonitorModel = uc.gameObject;
			this._MonitorModel.transform.parent = this._MonitorModelRoot.transform;
			this._MonitorModel.transform.localPosition = Vector3.zero;
			this._MonitorModel.transform.localScale = Vector3.one;
			this._MonitorModel.transform.localRotation = Quaternion.identity;
			this._IsLoadComplete = true;
			this.OnLoadingComplete();
		}
	}

    public bool IsLoadComplete
	{
		get
		{
			return this._IsLoadComplete;
		}
	}
}
