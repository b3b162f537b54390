/*
 * Shows a reward dialog after raid, quest or event battles, then hands off to a follow-up screen.
 * An OpenResult method fills the point and reward labels from a server response, stores the event
 * rewards, and queues event-ability icons for the leader and friend units. Update then loads one
 * queued icon per frame into the first hidden icon slot and lays the slots out. OnButtonOk,
 * pressed or called by AutoClose, either opens RewardDialog with the stored event rewards or calls
 * back the related ResultInterfaceController, then destroys the dialog. A static flag tells other
 * code whether a dialog is open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RaidRewardDialog : MonoBehaviour {
	[SerializeField] private GameObject m_Pivot = null;
	[SerializeField] private GameObject m_IconPrefb = null;
	[SerializeField] private GameObject m_RewardDialogPrefab = null;

	/// <summary>
	/// Set only through Set_RelationGameObject, together with _ComponentName; OnButtonOk casts that
	/// component to ResultInterfaceController.
	/// </summary>
	private GameObject _RelationGameObject;
	private string _ComponentName;

	/// <summary>
	/// When true, Update calls AutoClose every frame, which presses OK once _WaitTimeSecond seconds
	/// have passed since _StartTime.
	/// </summary>
	public bool _AutoClose = false;
	public float _WaitTimeSecond;
	private float _StartTime;

	/// <summary>
	/// Text built from the event rewards. OnButtonOk only compares it with string.Empty to decide
	/// whether to open RewardDialog; this class never displays it.
	/// </summary>
	string m_event_rewards;

	[SerializeField] private UILabel m_EventPointL = null;
	[SerializeField] private UILabel m_EventPointR = null;
	[SerializeField] private GameObject m_InfomationPanel;
	[SerializeField] private GameObject m_EventPointPanel = null;
	[SerializeField] private GameObject m_EventPointBase = null;

	[SerializeField] private UILabel m_EventPointLabel = null;

	[SerializeField] private UILabel m_ItemList = null;

	[SerializeField] private GameObject m_PartyMaxMessagePrefab = null;
	[SerializeField] private GameObject m_UnitMaxMessagePrefab = null;

	[SerializeField] private UILabel m_DialogTitle = null;
	[SerializeField] private UILabel m_ButtonLabel = null;

	[SerializeField]private UIIcon[] m_EquipIcons = null;

	/// <summary>
	/// One queued icon request: which master table to look up, the master ID, and whether it came
	/// from a friend's leader. The friend flag picks the SwitchUI state in OnLoadIcon.
	/// </summary>
	private struct IconDetail
	{
		public EventAbilityType  AbilityType;
		public int targetid;
		public bool IsFriend;
	}

	/// <summary>
	/// Filled by SetEquipIcons and drained by Update, one entry per frame.
	/// </summary>
	private List<IconDetail> iconList = new List<IconDetail>();
	/// <summary>
	/// The detail whose icon load Update started last. OnLoadIcon reads its IsFriend, so it must
	/// still name that detail when the callback arrives.
	/// </summary>
	private IconDetail _RemoveDetail;
	/// <summary>
	/// Entry count after the last SetEquipIcons(gameInfo). PositioningIcons divides the row width
	/// by it, and it stays 0 when no icons were queued.
	/// </summary>
	private int _IconListMax;

	/// <summary>
	/// Event rewards of the last response, passed to RewardDialog by OnButtonOk.
	/// </summary>
	Reward[] _RewardData = null;

	// Use this for initialization
	void Start () {
		Init();
	}

	/// <summary>
	/// Init runs from both Awake and Start, so _StartTime ends as the Start time and the AutoClose
	/// delay counts from Start.
	/// </summary>
	void Awake()
	{
		Init();
	}

	/// <summary>
	/// The flag cleared here is static and shared by every instance; Init sets it.
	/// </summary>
	void OnDestroy()
	{
		iconList.Clear();
		_IsOpen = false;
	}

	// Update is called once per frame
	void Update () {

		// AutoClose may destroy the dialog through OnButtonOk. The rest of this Update still runs,
		// because Unity applies Destroy at the end of the frame.
		if(_AutoClose == true)
		{
			AutoClose();
		}

		foreach(var detail in iconList)
		{
			// While IconManager still has queued loads, no new load starts and the layout step is
			// skipped this frame.
			if(IconManager.GetInstance().QueueingCount > 0) return;

			Debug.Log("ABType:"+detail.AbilityType+ " | ID:"+detail.targetid);

			string address = string.Empty;

			// Each case removes its detail and returns at once. This way the list is never changed
			// while the foreach is still walking it, and at most one load starts per frame. A
			// detail of any other type stays in the list and is skipped.
			switch(detail.AbilityType)
			{
			case EventAbilityType.Avatar:
				address = ResourceNames.AvatarIcon(detail.targetid);
				_RemoveDetail = detail;
				IconManager.GetInstance().LoadIcon(address,string.Empty,OnLoadIcon);
				iconList.Remove(detail); return;
			case EventAbilityType.Unit:
				address = ResourceNames.UnitIcon(detail.targetid);
				_RemoveDetail = detail;
				IconManager.GetInstance().LoadIcon(address,string.Empty,OnLoadIcon);
				iconList.Remove(detail); return;
			case EventAbilityType.Weapon:
				address = ResourceNames.WeaponIcon(detail.targetid);
				_RemoveDetail = detail;
				IconManager.GetInstance().LoadIcon(address,string.Empty,OnLoadIcon);
				iconList.Remove(detail); return;
			// None marks the raid item queued by SetEquipIcons, so it loads an item icon.
			case EventAbilityType.None:
				address = ResourceNames.ItemIcon(detail.targetid);
				_RemoveDetail = detail;
				IconManager.GetInstance().LoadIcon(address,string.Empty,OnLoadIcon);
				iconList.Remove(detail); return;
			}
		}

		// Reached only when no remaining detail matched a case, normally once the list is empty.
		// From then on the layout runs every frame.
		PositioningIcons();
	}

	private void Init()
	{
		_StartTime = Time.time;

		// The auto-tap notice is hidden first and shown again only when AutoTapSwitch exists and
		// reports that auto tap is in use.
		if(_Elea_AutoTapOFF != null) //「スペックに不安がある方はオートタップを切るのがおすすめです。」
		{
			_Elea_AutoTapOFF.SetActive(false);
			if ((AutoTapSwitch.Instance != null) && (AutoTapSwitch.Instance.GetAutoTapUse() == true))
			{
	            _Elea_AutoTapOFF.SetActive(true);
			}
		}

		_IsOpen = true;
	}

	public void Set_RelationGameObject( GameObject _gameobject , string _componentName )
	{
		// Both fields are cleared first, so a failed lookup also drops any earlier relation, and
		// OnButtonOk then skips the callback.
		_RelationGameObject = null;
		_ComponentName = null;
		if( _gameobject.GetComponent(_componentName) != null )
		{
			_RelationGameObject = _gameobject;
			_ComponentName = _componentName;
		}
		else Debug.LogWarning("指定コンポーネント[ " + _componentName + " ]はGameObject[ " + _gameobject.name + " ]に無い！");
	}


	public void AutoClose()
	{
		// Example: with _StartTime 3.0 and _WaitTimeSecond 5.0, nothing happens until Time.time
		// reaches 8.0, then OnButtonOk closes the dialog.
		if(Time.time < (_StartTime + _WaitTimeSecond)) return;

		OnButtonOk();
	}


	/// <summary>
	/// Fills the dialog for a raid defeat: bonus point rows, stage rewards with helper damage rows,
	/// and event rewards. It writes both labels, then queues ability icons from gameInfo.
	/// </summary>
	public void OpenResult(JsonRpc.RaidRewardRes res, int currentPartyCount, int currentUnitCount,GameInfo gameInfo , bool isEventPanel)
	{
		// The pivot starts 1000 units to the right, and SpringPosition pulls it back to the centre
		// as a slide-in.
		m_Pivot.transform.localPosition = new Vector3(1000.0f,0.0f,0.0f);

		// 中央にばねで戻す
		SpringPosition.Begin(m_Pivot, Vector3.zero, 20);

		m_ButtonLabel.text = "受け取り";

		m_DialogTitle.text = "撃破報酬";

		// When the event point panel is hidden, the information panel is lowered by 80 units.
		if(isEventPanel)
		{
			m_EventPointPanel.SetActive(true);
			m_InfomationPanel.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);
		}
		else
		{
			m_EventPointPanel.SetActive(false);
			m_InfomationPanel.transform.localPosition = new Vector3(0.0f,-80.0f,0.0f);
		}

		if( res == null) Debug.Log("RaidRewardRes NULL");

		// pointL holds captions and pointR the matching "+n" values. Both get their newline
		// together, so each caption shares a row with its value. Example: found 0, MVP 50 and
		// defeat 120 give two rows, MVP then defeat, with "+50\n+120" on the right.
		string pointL = string.Empty;
		string pointR  = string.Empty;

		// A zero or negative bonus adds no row.
		if( 0 < res.found_bonus_point)
		{
			if(string.IsNullOrEmpty( pointL ) == false)
			{
				pointL += "\n";
				pointR += "\n";
			}
			pointL += "発見報酬ポイント";
			pointR += ("+" + res.found_bonus_point.ToString());
		}

		if( 0 < res.mvp_bonus_point)
		{
			if(string.IsNullOrEmpty( pointL ) == false)
			{
				pointL += "\n";
				pointR += "\n";
			}
			pointL += "MVP報酬ポイント";
			pointR += ("+" + res.mvp_bonus_point.ToString());
		}

		if( 0 < res.get_event_point)
		{
			if(string.IsNullOrEmpty( pointL ) == false)
			{
				pointL += "\n";
				pointR += "\n";
			}
			pointL += "討伐報酬ポイント";
			pointR += ("+" + res.get_event_point.ToString());
		}

		m_EventPointL.text = pointL;
		m_EventPointR.text = pointR;
		m_EventPointLabel.text = res.event_point.ToString();


		// Each stage reward becomes "name xamount", or "amountG" for gold, with rows separated by
		// newlines. An entry whose master lookup returns null, or whose type is none of the five,
		// adds nothing. Example: an item named Potion with amount 3 followed by 500 gold gives
		// "Potion x3\n500G".
		string stageRewards = string.Empty;

		foreach(var reward in res.stage_rewards)
		{
			if(reward.type == RewardType.Item) 
			{
				MstItem.Param itemdata = MstItem.instance.Search(reward.mst_id);

				if(itemdata != null)
				{
					if(string.IsNullOrEmpty( stageRewards ) == false)
					{
						stageRewards += "\n";
					}

					stageRewards += itemdata.name + " x" + reward.amount;
				}
			}
			
			if(reward.type == RewardType.Unit)
			{
				MstUnit.Param unitdata = MstUnit.instance.Search(reward.mst_id);

				if(unitdata != null)
				{
					if(string.IsNullOrEmpty( stageRewards ) == false)
					{
						stageRewards += "\n";
					}

					stageRewards += unitdata.name + " x" + reward.amount;

				}
			}
			
			if(reward.type == RewardType.Weapon) 
			{
				MstWeapon.Param weapondata = MstWeapon.instance.Search(reward.mst_id);

				if(weapondata != null)
				{
					if(string.IsNullOrEmpty( stageRewards ) == false)
					{
						stageRewards += "\n";
					}

					stageRewards += weapondata.name + " x" + reward.amount;
				}
			}
			
			if(reward.type == RewardType.Avatar) 
			{
				MstAvatar.Param avatardata = MstAvatar.instance.Search(reward.mst_id);

				if(avatardata != null)
				{
					if(string.IsNullOrEmpty( stageRewards ) == false)
					{
						stageRewards += "\n";
					}

					stageRewards += avatardata.name + " x" + reward.amount;
				}
			}
			
			if(reward.type == RewardType.Gold) 
			{
				if(string.IsNullOrEmpty( stageRewards ) == false)
				{
					stageRewards += "\n";
				}

				stageRewards += reward.amount + "G";
			}
		}

		// Each helper adds a two-line row: the name, then an indented damage figure.
		foreach( var helper in res.help_users)
		{
			if(string.IsNullOrEmpty( stageRewards ) == false)
			{
				stageRewards += "\n";
			}

			stageRewards += "共闘 : " + helper.name + "\n         " + helper.damage +"ダメージ";
		}

		if(m_ItemList != null)
		{
			m_ItemList.text = stageRewards;
		}

		// The raw array is kept for RewardDialog. The text built below only serves as the
		// non-empty test in OnButtonOk, so rewards whose master lookup fails do not count toward
		// it.
		_RewardData = res.event_rewards;

		
		string rewards = string.Empty;
		
		foreach(var reward in res.event_rewards)
		{
			if(reward.type == RewardType.Item) 
			{
				MstItem.Param itemdata = MstItem.instance.Search(reward.mst_id);

				if(itemdata != null)
				{
					if(string.IsNullOrEmpty( rewards ) == false)
					{
						rewards += "\n";
					}

					rewards += itemdata.name + " x" + reward.amount;
				}
			}
			
			if(reward.type == RewardType.Unit)
			{
				MstUnit.Param unitdata = MstUnit.instance.Search(reward.mst_id);

				if(unitdata != null)
				{
					if(string.IsNullOrEmpty( rewards ) == false)
					{
						rewards += "\n";
					}

					rewards += unitdata.name + " x" + reward.amount;

				}
			}
			
			if(reward.type == RewardType.Weapon) 
			{
				MstWeapon.Param weapondata = MstWeapon.instance.Search(reward.mst_id);

				if(weapondata != null)
				{
					if(string.IsNullOrEmpty( rewards ) == false)
					{
						rewards += "\n";
					}

					rewards += weapondata.name + " x" + reward.amount;
				}
			}
			
			if(reward.type == RewardType.Avatar) 
			{
				MstAvatar.Param avatardata = MstAvatar.instance.Search(reward.mst_id);

				if(avatardata != null)
				{
					if(string.IsNullOrEmpty( rewards ) == false)
					{
						rewards += "\n";
					}

					rewards += avatardata.name + " x" + reward.amount;
				}
			}
			
			if(reward.type == RewardType.Gold) 
			{
				if(string.IsNullOrEmpty( rewards ) == false)
				{
					rewards += "\n";
				}

				rewards += reward.amount + "G";
			}
		}

		m_event_rewards = rewards;

		SetEquipIcons(gameInfo);
	}


	/// <summary>
	/// Quest-finish variant: a single stage-clear row when points were gained, an emptied stage
	/// reward list, and the same event reward handling. Title and button labels keep whatever text
	/// they already had.
	/// </summary>
	public void OpenResultEventPoint(JsonRpc.QuestFinishRes res , GameInfo gameInfo)
	{
		m_Pivot.transform.localPosition = new Vector3(1000.0f,0.0f,0.0f);
		
		// 中央にばねで戻す
		SpringPosition.Begin(m_Pivot, Vector3.zero, 20);

		int added = res.get_event_point;
		Debug.Log("クエストクリア獲得ポイント:"+res.get_event_point);
		int total = res.event_point;
		Debug.Log("総合ポイント:"+res.event_point);
		
		string pointL = string.Empty;
		string pointR  = string.Empty;
		
		if( 0 < added)
		{
			if(string.IsNullOrEmpty( pointL ) == false)
			{
				pointL += "\n";
				pointR += "\n";
			}
			pointL += "ステージクリア";
			pointR += ("+" + added.ToString());
		}

		m_EventPointL.text = pointL;
		m_EventPointR.text = pointR;
		m_EventPointLabel.text = total.ToString();


		// Clears any stage reward text left from an earlier Open call.
		string stageRewards = string.Empty;
		
		if(m_ItemList != null)
		{
			m_ItemList.text = stageRewards;
		}		



		_RewardData = res.event_rewards;
		
		
		string rewards = string.Empty;
		
		foreach(var reward in res.event_rewards)
		{
			if(reward.type == RewardType.Item) 
			{
				MstItem.Param itemdata = MstItem.instance.Search(reward.mst_id);
				
				if(itemdata != null)
				{
					if(string.IsNullOrEmpty( rewards ) == false)
					{
						rewards += "\n";
					}
					
					rewards += itemdata.name + " x" + reward.amount;
				}
			}
			
			if(reward.type == RewardType.Unit)
			{
				MstUnit.Param unitdata = MstUnit.instance.Search(reward.mst_id);
				
				if(unitdata != null)
				{
					if(string.IsNullOrEmpty( rewards ) == false)
					{
						rewards += "\n";
					}
					
					rewards += unitdata.name + " x" + reward.amount;
					
				}
			}
			
			if(reward.type == RewardType.Weapon) 
			{
				MstWeapon.Param weapondata = MstWeapon.instance.Search(reward.mst_id);
				
				if(weapondata != null)
				{
					if(string.IsNullOrEmpty( rewards ) == false)
					{
						rewards += "\n";
					}
					
					rewards += weapondata.name + " x" + reward.amount;
				}
			}
			
			if(reward.type == RewardType.Avatar) 
			{
				MstAvatar.Param avatardata = MstAvatar.instance.Search(reward.mst_id);
				
				if(avatardata != null)
				{
					if(string.IsNullOrEmpty( rewards ) == false)
					{
						rewards += "\n";
					}
					
					rewards += avatardata.name + " x" + reward.amount;
				}
			}
			
			if(reward.type == RewardType.Gold) 
			{
				if(string.IsNullOrEmpty( rewards ) == false)
				{
					rewards += "\n";
				}
				
				rewards += reward.amount + "G";
			}
		}
		
		m_event_rewards = rewards;

		SetEquipIcons(gameInfo);
	}

	/// <summary>
	/// Event-battle-finish variant, the same as OpenResultEventPoint apart from the row caption.
	/// </summary>
	public void OpenResultEventBattle(JsonRpc.EventbattleFinishRes res , GameInfo gameInfo)
	{
		m_Pivot.transform.localPosition = new Vector3(1000.0f,0.0f,0.0f);
		
		// 中央にばねで戻す
		SpringPosition.Begin(m_Pivot, Vector3.zero, 20);
		
		int added = res.get_event_point;
		Debug.Log("獲得ポイント:"+res.get_event_point);
		int total = res.event_point;
		Debug.Log("総合ポイント:"+res.event_point);
		
		string pointL = string.Empty;
		string pointR  = string.Empty;
		
		if( 0 < added)
		{
			if(string.IsNullOrEmpty( pointL ) == false)
			{
				pointL += "\n";
				pointR += "\n";
			}
			pointL += "戦績ポイント";
			pointR += ("+" + added.ToString());
		}
		
		m_EventPointL.text = pointL;
		m_EventPointR.text = pointR;
		m_EventPointLabel.text = total.ToString();
		
		
		string stageRewards = string.Empty;
		
		if(m_ItemList != null)
		{
			m_ItemList.text = stageRewards;
		}		
		
		
		
		_RewardData = res.event_rewards;
		
		
		string rewards = string.Empty;
		
		foreach(var reward in res.event_rewards)
		{
			if(reward.type == RewardType.Item) 
			{
				MstItem.Param itemdata = MstItem.instance.Search(reward.mst_id);
				
				if(itemdata != null)
				{
					if(string.IsNullOrEmpty( rewards ) == false)
					{
						rewards += "\n";
					}
					
					rewards += itemdata.name + " x" + reward.amount;
				}
			}
			
			if(reward.type == RewardType.Unit)
			{
				MstUnit.Param unitdata = MstUnit.instance.Search(reward.mst_id);
				
				if(unitdata != null)
				{
					if(string.IsNullOrEmpty( rewards ) == false)
					{
						rewards += "\n";
					}
					
					rewards += unitdata.name + " x" + reward.amount;
					
				}
			}
			
			if(reward.type == RewardType.Weapon) 
			{
				MstWeapon.Param weapondata = MstWeapon.instance.Search(reward.mst_id);
				
				if(weapondata != null)
				{
					if(string.IsNullOrEmpty( rewards ) == false)
					{
						rewards += "\n";
					}
					
					rewards += weapondata.name + " x" + reward.amount;
				}
			}
			
			if(reward.type == RewardType.Avatar) 
			{
				MstAvatar.Param avatardata = MstAvatar.instance.Search(reward.mst_id);
				
				if(avatardata != null)
				{
					if(string.IsNullOrEmpty( rewards ) == false)
					{
						rewards += "\n";
					}
					
					rewards += avatardata.name + " x" + reward.amount;
				}
			}
			
			if(reward.type == RewardType.Gold) 
			{
				if(string.IsNullOrEmpty( rewards ) == false)
				{
					rewards += "\n";
				}
				
				rewards += reward.amount + "G";
			}
		}
		
		m_event_rewards = rewards;

		SetEquipIcons(gameInfo);
	}

	/// <summary>
	/// Bonus variant: shows the complete bonus under its own title and hides every equip icon
	/// without queuing any. _IconListMax is not updated, so PositioningIcons does nothing while it
	/// is 0.
	/// </summary>
	public void OpenResultEventBattle(JsonRpc.EventbattleRes res)
	{
		m_Pivot.transform.localPosition = new Vector3(1000.0f,0.0f,0.0f);
		
		// 中央にばねで戻す
		SpringPosition.Begin(m_Pivot, Vector3.zero, 20);
		
		int added = res.complete_bonus;
		Debug.Log("獲得ポイント:"+added);
		int total = res.event_point;
		Debug.Log("総合ポイント:"+res.event_point);

		m_DialogTitle.text = "ボーナス獲得";
		
		string pointL = string.Empty;
		string pointR  = string.Empty;
		
		if( 0 < added)
		{
			if(string.IsNullOrEmpty( pointL ) == false)
			{
				pointL += "\n";
				pointR += "\n";
			}
			pointL += "特別全勝ボーナス";
			pointR += ("+" + added.ToString());
		}
		
		m_EventPointL.text = pointL;
		m_EventPointR.text = pointR;
		m_EventPointLabel.text = total.ToString();
		
		
		string stageRewards = string.Empty;
		
		if(m_ItemList != null)
		{
			m_ItemList.text = stageRewards;
		}		
		
		
		
		_RewardData = res.event_rewards;
		
		
		string rewards = string.Empty;

		foreach(var reward in res.event_rewards)
		{
			if(reward.type == RewardType.Item) 
			{
				MstItem.Param itemdata = MstItem.instance.Search(reward.mst_id);
				
				if(itemdata != null)
				{
					if(string.IsNullOrEmpty( rewards ) == false)
					{
						rewards += "\n";
					}
					
					rewards += itemdata.name + " x" + reward.amount;
				}
			}
			
			if(reward.type == RewardType.Unit)
			{
				MstUnit.Param unitdata = MstUnit.instance.Search(reward.mst_id);
				
				if(unitdata != null)
				{
					if(string.IsNullOrEmpty( rewards ) == false)
					{
						rewards += "\n";
					}
					
					rewards += unitdata.name + " x" + reward.amount;
					
				}
			}
			
			if(reward.type == RewardType.Weapon) 
			{
				MstWeapon.Param weapondata = MstWeapon.instance.Search(reward.mst_id);
				
				if(weapondata != null)
				{
					if(string.IsNullOrEmpty( rewards ) == false)
					{
						rewards += "\n";
					}
					
					rewards += weapondata.name + " x" + reward.amount;
				}
			}
			
			if(reward.type == RewardType.Avatar) 
			{
				MstAvatar.Param avatardata = MstAvatar.instance.Search(reward.mst_id);
				
				if(avatardata != null)
				{
					if(string.IsNullOrEmpty( rewards ) == false)
					{
						rewards += "\n";
					}
					
					rewards += avatardata.name + " x" + reward.amount;
				}
			}
			
			if(reward.type == RewardType.Gold) 
			{
				if(string.IsNullOrEmpty( rewards ) == false)
				{
					rewards += "\n";
				}
				
				rewards += reward.amount + "G";
			}
		}
		
		m_event_rewards = rewards;

		SetEquipIcons();
	}

	/// <summary>
	/// A non-empty event reward text opens RewardDialog with the stored rewards, copying this
	/// dialog's back-screen state. Otherwise the related controller, if one is set, gets
	/// OnResultBaseTap. The dialog is destroyed in either case.
	/// </summary>
	public void OnButtonOk()
	{
		// m_event_rewards starts as null, and null is not equal to string.Empty. Before any Open
		// call this branch is taken, and because _RewardData is also null, nothing is opened.
		if(m_event_rewards != string.Empty)
		{
			if( _RewardData != null )
			{
				RewardDialog.instance.Open("ポイント達成報酬");
				RewardDialog.instance.SetRewardData(_RewardData);
				RewardDialog.instance.SetContents(false);
				RewardDialog.instance.SetBackScreen(_BackScreenObject.activeInHierarchy);
			}
		}
		else if( _RelationGameObject != null )
		{
			// The cast expects the component stored by Set_RelationGameObject to be a
			// ResultInterfaceController.
			var resultInterfaceController = (ResultInterfaceController)_RelationGameObject.GetComponent(_ComponentName);
			resultInterfaceController.OnResultBaseTap();
		}
		
		Destroy(gameObject);
	}

	/// <summary>
	/// Call this after OpenResult, which writes both labels, or its text is replaced.
	/// </summary>
	public void SetLabel(string _title, string _button)
	{
		m_DialogTitle.text = _title;
		m_ButtonLabel.text = _button;
	}
		
	/// <summary>
	/// Hides every slot without queuing anything; only the bonus variant uses it.
	/// </summary>
	private void SetEquipIcons()
	{
		foreach(var icon in m_EquipIcons)
		{
			icon.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Hides every slot, then queues one IconDetail for each event-ability match. Matches come from
	/// the raid item and from the player's leader unit, its cloths and its weapon. They also come
	/// from each gameInfo friend that is listed in Player.friends: that friend's leader unit,
	/// cloths and weapon.
	/// </summary>
	private void SetEquipIcons(GameInfo gameInfo)
	{
		foreach(var icon in m_EquipIcons)
		{
			icon.gameObject.SetActive(false);
		}

		// Without the ability master the slots stay hidden and nothing is queued.
		if(MstEventAbility.instance == null)
		{
			Debug.LogError("MstEventAbility no instance");
			return;
		}

		if(gameInfo == null) return;

		long id = gameInfo.raid_event_id;
		Debug.Log("EventID:" + id + " name:"+StageLoader.mstStage.name);


		// The raid item is queued only when its master param equals this event's ID. The nonzero
		// test skips the lookup when no raid item is set.
		if(gameInfo.raid_item_mst_id != 0 && id == MstItem.instance.Search(gameInfo.raid_item_mst_id).param)
		{
			IconDetail detail = new IconDetail();
			detail.AbilityType = EventAbilityType.None;
			detail.targetid = gameInfo.raid_item_mst_id;
			iconList.Add(detail);
		}

		// The party is scanned for the unit whose id equals the user's leader id. If none matches,
		// the whole leader block is skipped.
		long leaderUnitID = Player.user.leader_unit_id;

		Unit leaderUnit = null;

		foreach(var unit in gameInfo.units)
		{
			Debug.Log( "id:" + unit );

			var _unit = Player.SearchUnit(unit);
			
			if( leaderUnitID == _unit.id )
			{
				leaderUnit = _unit;
			}
		}

		if(leaderUnit != null)
		{
			int unitID = CheckEventAbilityTarget(id , leaderUnit.mst_id);

			if(unitID > 0)
			{
				IconDetail detail = new IconDetail();
				detail.AbilityType = EventAbilityType.Unit;
				detail.targetid = unitID;
				detail.IsFriend = false;
				iconList.Add(detail);
			}

			// The first Whole-type avatar's master ID is remembered, and later cloths with that
			// same ID are skipped. This queues a whole-body avatar listed in several slots only
			// once. A different Whole-type avatar, or any other type, is still checked. Example:
			// cloths A(Whole), A(Whole), B(other) check A once and B once.
			int avatarID = 0;
						
			foreach(var cloth in leaderUnit.cloths)
			{
				Cloth ownedCloth = Player.SearchCloth(cloth);
				
				MstAvatar.Param param = MstAvatar.instance.Search(ownedCloth.mst_id);
				
				if(param == null) continue;
				
				if(param.avatarType == AvatarType.Whole)
				{
					if(avatarID == 0)
					{
						avatarID = ownedCloth.mst_id;
					}
					else
					{
						if(avatarID == ownedCloth.mst_id)
						{
							continue;
						}
					}
				}

				int targetID = CheckEventAbilityTarget(id , param);

				if(targetID > 0)
				{
					IconDetail detail = new IconDetail();
					detail.AbilityType = EventAbilityType.Avatar;
					detail.targetid = targetID;
					detail.IsFriend = false;
					iconList.Add(detail);
				}
			}

			// The leader's weapon id is cast to int for the player lookup; a null result skips the
			// weapon check.
			Weapon weapon = Player.SearchWeapon((int)leaderUnit.weapon);
			
			if(weapon != null)
			{
				var weaponParam = MstWeapon.instance.Search(weapon.mst_id);
				
				int targetID =CheckEventAbilityTarget(id , weaponParam);
				
				if(targetID > 0)
				{
					IconDetail detail = new IconDetail();
					detail.AbilityType = EventAbilityType.Weapon;
					detail.targetid = targetID;
					detail.IsFriend = false;
					iconList.Add(detail);
				}
			}
		}

		// A friend counts only if its id also appears in Player.friends. Its leader unit data
		// comes from the gameInfo entry, not from Player.friends.
		foreach(var friend in gameInfo.friends)
		{
			FriendUnit friendLeaderUnit = null;

			foreach(var playerFriend in Player.friends)
			{
				if(friend.id == playerFriend.id)
				{
					friendLeaderUnit = friend.leader_unit;
					break;
				}
			}

			if(friendLeaderUnit == null) continue;

			Debug.Log( "friend:id=" + friend.id );

			int unitID = CheckEventAbilityTarget(id , friendLeaderUnit.mst_id);
			
			if(unitID > 0)
			{
				IconDetail detail = new IconDetail();
				detail.AbilityType = EventAbilityType.Unit;
				detail.targetid = unitID;
				detail.IsFriend = true;
				iconList.Add(detail);
			}

			int avatarID = 0;
			
			foreach(var cloth in friendLeaderUnit.cloths)
			{
				MstAvatar.Param param = MstAvatar.instance.Search(cloth.mst_id);
				
				if(param == null) continue;
				
				if(param.avatarType == AvatarType.Whole)
				{
					if(avatarID == 0)
					{
						avatarID = cloth.mst_id;
					}
					else
					{
						if(avatarID == cloth.mst_id)
						{
							continue;
						}
					}
				}
				
				int targetID = CheckEventAbilityTarget(id , param);
				
				if(targetID > 0)
				{
					IconDetail detail = new IconDetail();
					detail.AbilityType = EventAbilityType.Avatar;
					detail.targetid = targetID;
					detail.IsFriend = true;
					iconList.Add(detail);
				}
			}
			
			// A null master lookup skips the weapon check.
			var weaponParam = MstWeapon.instance.Search(friendLeaderUnit.weapon.mst_id);

			if(weaponParam != null)
			{
				int targetID =CheckEventAbilityTarget(id , weaponParam);
				
				if(targetID > 0)
				{
					IconDetail detail = new IconDetail();
					detail.AbilityType = EventAbilityType.Weapon;
					detail.targetid = targetID;
					detail.IsFriend = true;
					iconList.Add(detail);
				}
			}
		}

		// Counts every entry still queued, including any left from earlier calls. PositioningIcons
		// spaces the slots by this count.
		_IconListMax = iconList.Count;
	}

	/// <summary>
	/// Places a loaded icon in the first slot that is not active in the hierarchy; if every slot is
	/// active, the icon is dropped. Friend icons set SwitchUI to false and the player's own set it
	/// to true, based on _RemoveDetail.
	/// </summary>
	private void OnLoadIcon(IconDataRef icon)
	{
		if(icon != null)
		{
			foreach(var equip in m_EquipIcons)
			{
				if(equip.gameObject.activeInHierarchy == false)
				{
					Debug.Log("name:" + equip.gameObject.name + " |iconDataName:" + icon.Data.name);

					equip.gameObject.SetActive(true);
					equip.IconDataRef = icon;
					
					if(_RemoveDetail.IsFriend)
					{
						equip.GetComponent<SwitchUI>().SwitchChange(false);
					}
					else
					{
						equip.GetComponent<SwitchUI>().SwitchChange(true);
					}

					break;
				}
			}
		}
	}

	/// <summary>
	/// Returns the unit master ID itself when an ability row of this event has type Unit and that
	/// target, else -1. Callers test for a value above 0. Example: if event 12 has a Unit row
	/// targeting 305, unit 305 gives 305 and unit 306 gives -1.
	/// </summary>
	public int CheckEventAbilityTarget( long _eventID , int _unitMstID )
	{
		Debug.Log("CheckEventAbilityTarget  eventID=" + _eventID + " UnitMstID="+_unitMstID);

		// First collects every ability row of this event, then scans those rows in master order
		// for the first row with a matching type and target.
		List<MstEventAbility.Param> list = new List<MstEventAbility.Param>();
		foreach( MstEventAbility.Param param in MstEventAbility.instance.list )
		{
			if( _eventID != param.mstEventId ) continue;
			Debug.LogWarning( "対象イベント情報を発見:"+param.mstEventId  );
			list.Add( param );
		}
		
		foreach( MstEventAbility.Param param in list )
		{
			if( param.type != EventAbilityType.Unit ) continue;
			if( param.targetId != _unitMstID ) continue;
			return param.targetId;
		}

		return -1;
	}
	
	/// <summary>
	/// The same search for Avatar rows, matched against the avatar's id. A null param gives -1
	/// without scanning.
	/// </summary>
	public int CheckEventAbilityTarget( long _eventID , MstAvatar.Param _avatarParam )
	{
		if(_avatarParam == null) return -1;

		List<MstEventAbility.Param> list = new List<MstEventAbility.Param>();
		foreach( MstEventAbility.Param param in MstEventAbility.instance.list )
		{
			if( _eventID != param.mstEventId ) continue;
			Debug.LogWarning( "対象イベント情報を発見:"+param.mstEventId  );
			list.Add( param );
		}
		
		foreach( MstEventAbility.Param param in list )
		{
			if( param.type != EventAbilityType.Avatar ) continue;
			if( _avatarParam.id != param.targetId ) continue;
			return param.targetId;
		}
		
		return -1;
	}

	
	/// <summary>
	/// The same search for Weapon rows, matched against the weapon's id. A null param gives -1
	/// without scanning.
	/// </summary>
	public int CheckEventAbilityTarget( long _eventID , MstWeapon.Param _weaponParam )
	{
		if(_weaponParam == null) return -1;

		List<MstEventAbility.Param> list = new List<MstEventAbility.Param>();
		foreach( MstEventAbility.Param param in MstEventAbility.instance.list )
		{
			if( _eventID != param.mstEventId ) continue;
			Debug.LogWarning( "対象イベント情報を発見:"+param.mstEventId  );
			list.Add( param );
		}
		
		foreach( MstEventAbility.Param param in list )
		{
			if( param.type != EventAbilityType.Weapon ) continue;
			if( _weaponParam.id != param.targetId ) continue;
			return param.targetId;
		}
		
		return -1;
	}

	/// <summary>
	/// Lays every slot in a row from x = 0, keeping each slot's y and z. The step is 600 divided by
	/// _IconListMax, capped at 84. Example: 5 icons give 120, capped to 84, so x = 0, 84, 168 and
	/// onward. 10 icons give a step of 60, so the 84-wide slots overlap to fit.
	/// </summary>
	public void PositioningIcons()
	{
		float positionX = 0.0f;

		foreach(var icon in m_EquipIcons)
		{
			// Returning while the count is 0 avoids dividing by zero and leaves the slots where
			// they are.
			if(_IconListMax == 0) return;

			float totalWidth = 600;

			Vector3 position =  icon.gameObject.transform.localPosition;

			icon.transform.localPosition = new Vector3(positionX , position.y,position.z);

			float addPosX = (totalWidth / _IconListMax);
			
			float iconWidth = 84.0f;

			if(addPosX > iconWidth )
			{
				addPosX = iconWidth;
			}

			positionX += addPosX;
		}
	}

	/// <summary>
	/// Hides the notice. When AutoTapSwitch exists, it also turns auto tap off in the saved options
	/// and resets the switch in Raid mode.
	/// </summary>
	public void OnButton_AutoTapOFF()
	{
		if( _Elea_AutoTapOFF == null ) return;
		
		_Elea_AutoTapOFF.SetActive(false);
		if( AutoTapSwitch.Instance != null )
		{
			GameOptionManager.GetGameOption()._AutoTapUse = false;
			GameOptionManager.instance.SaveData();
			AutoTapSwitch.Instance.SetAutoTapInit(false , AutoTapSwitch._OpenMode.Raid);
		}
	}

	[SerializeField]
	private GameObject _Elea_AutoTapOFF = null;

	[SerializeField]
	private GameObject _BackScreenObject = null;

	public void SetActiveBackScreen(bool active)
	{
		if(_BackScreenObject != null) _BackScreenObject.SetActive(active);
	}


	/// <summary>
	/// Shared by all instances: Init sets it and OnDestroy clears it.
	/// </summary>
	private static bool _IsOpen = false;
	public static bool IsOpen
	{
		get
		{
			return _IsOpen;
		}
	}

	/// <summary>
	/// Hides the pivot and shows it again after the given seconds. Unity stops the coroutine with
	/// the component, so a dialog destroyed before then does not reappear.
	/// </summary>
	public void WaitActiveDialog (float second)
	{
		m_Pivot.gameObject.SetActive (false);
		StartCoroutine (WaitActiveCoroutine (second));
	}

	private IEnumerator WaitActiveCoroutine (float second)
	{
		yield return new WaitForSeconds(second);
		
		m_Pivot.gameObject.SetActive (true);

		
		yield return null;
	}

}
