/*
 * Builds the limited-time login bonus calendar and its next-pickup notice. Open gathers one reward
 * per bonus entry of the special bonus and lays out up to seven icons around the current day with
 * acquired, current or unacquired stamps. It also fills the title, day, banner and today's reward
 * name. OpenPickup instead shows how many days remain until the next pickup reward. Icons made by
 * Open are kept in _InstanceList and destroyed by Release, which Open calls before rebuilding and
 * OnDestroy calls at teardown.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds an item master ID and an open flag, set only through the constructor.
/// </summary>
public class BonusItemData
{
	private int _MstItemID;
	private bool _IsOpen;

	public BonusItemData(int mstItemID, bool isOpen)
	{
		_MstItemID = mstItemID;
		_IsOpen = isOpen;
	}
	public int MstItemID
	{
		get
		{
			return _MstItemID;
		}
	}
	public bool IsOpen
	{
		get
		{
			return _IsOpen;
		}
	}
};

public class LoginBonusLimitedView : MonoBehaviour
{
	#region variable
	[SerializeField] private UIGrid _Grid;
    [SerializeField] private GameObject _IconPrefab;
	[SerializeField] private UILabelIndirect _Title;
	[SerializeField] private UILabelIndirect _Day;
    [SerializeField] private UILabelIndirect _RewardName;
	[SerializeField] private LoginBonusBanner _Banner;

    [SerializeField] private GameObject _Result;
    [SerializeField] private GameObject _Pickup;
    [SerializeField] private UILabelIndirect _PickupDay;
    [SerializeField] private UILabelIndirect _PickupComment;
    [SerializeField] private LoginBonusIcon _PickupIcon;
    #endregion variable

    #region private member variable
    private List<GameObject> _InstanceList = new List<GameObject>();
    #endregion private member variable


    public void Open(LoginBonusItem item)
    {

		// Because the view is closed before rebuilding, an early return below leaves it hidden
		// with no icons.
		if (_InstanceList.Count > 0) {
			Close();
			Release();
		}

		int today = item.day;
		int loginSpecialBonusID = item.id;

		// 特別ログインボーナスに紐づくボーナスグループのリストを取得

		List<MstLoginSpecialBonusReward.Param> rewardlist
			= new List<MstLoginSpecialBonusReward.Param>();

		MstLoginSpecialBonusList.Param specialInfo =
			MstLoginSpecialBonusList.instance.Search(loginSpecialBonusID);
		if (specialInfo == null) { return; }

		// For each list entry of the same special bonus, in list order, only the first reward
		// whose groupId matches is taken, so rewardlist holds one reward per entry.
		foreach (MstLoginSpecialBonusList.Param bonusGroup in MstLoginSpecialBonusList.instance.list) {
			if (bonusGroup.mstLoginSpecialId == specialInfo.mstLoginSpecialId) {
				foreach (MstLoginSpecialBonusReward.Param reward in MstLoginSpecialBonusReward.instance.list) {
					if (bonusGroup.rewardGroupId == reward.groupId) {
						rewardlist.Add(reward);
						break;
					}
				}
			}
		}

		// Stops when the list has no reward for today. The value today is 1-based and indexes
		// rewardlist[today - 1] below.
		if (rewardlist.Count < today) { return; }

		// 今日のPickupの日にちを取得

		int pickupDay = 0;

		// The next pickup is the first later entry flagged pickup 1; it is only logged here.
		foreach (MstLoginSpecialBonusList.Param pickupItem in MstLoginSpecialBonusList.instance.list) {
			if (pickupItem.mstLoginSpecialId == specialInfo.mstLoginSpecialId
				&& pickupItem.loginBonusNum > today && pickupItem.pickup == 1) {
				pickupDay = pickupItem.loginBonusNum;
				break;
			}
		}

		Debug.Log("pickupDay : " + pickupDay);


		// 表示用のリストを作成

		List<MstLoginSpecialBonusReward.Param> viewlist
			= new List<MstLoginSpecialBonusReward.Param>();

        var indexday = 0;

        // todayの3つ前から7つ分をrewardlistから取得して格納
		if (rewardlist.Count > 7) {
			// With more than seven rewards, the window starts three days before today; for
			// example, today 10 gives indexday 6 and shows days 7 to 13. Before day 4 the window
			// starts at day 1, and near the end of the list it is cut short. Seven or fewer
			// rewards are shown whole.
			if (today >= 4) {
                indexday = today - 1 - 3;
            }

            for (var index = indexday; index < indexday + 7; index++) {
                if (rewardlist.Count > index) {
                    viewlist.Add(rewardlist[index]);
                }
			}
		} else {
			viewlist = rewardlist;
		}

		var i = 1;
        var unitX = 105;

		foreach (MstLoginSpecialBonusReward.Param reward in viewlist) {

			var instance = Util.Instantiate(_IconPrefab, _Grid.transform);

			LoginStampState state = LoginStampState.Unacquired;

            // i is the 1-based slot and today - indexday is today's slot. With indexday 6 and
            // today 10, slots 1 to 3 are acquired, slot 4 is Get and the rest are unacquired.
            if (i < today - indexday) {
				state = LoginStampState.Acquired;
            }
			else if (i == today - indexday) {
				state = LoginStampState.Get;
			}


			// Icons are spaced 105 units apart along x starting at 0, keeping the prefab's y.
			instance.transform.localPosition = new Vector3(unitX * (i - 1), instance.transform.localPosition.y, 1);
			instance.GetComponent<LoginBonusIcon>().LoadIcon(
				reward.typeId, reward.targetId, state);

			_InstanceList.Add(instance);
			i++;
		}

		// バナーの読み込み
		MstLoginSpecialBonus.Param specialbonusbase = MstLoginSpecialBonus.instance.Search(specialInfo.mstLoginSpecialId);

		// 今日の報酬
		MstLoginSpecialBonusReward.Param todayReward = rewardlist[today - 1];

		Debug.Log("++++++++++ daily");
		Debug.Log ("indexday : " + indexday + " / today.id : " + todayReward.id);
        Debug.Log("today.RewardType : " + todayReward.typeId);
        Debug.Log ("today.targetId : " + todayReward.targetId);

		// Title, day and banner are filled only when the base bonus record exists.
		if (specialbonusbase != null) {
			_Title.text = specialbonusbase.description;
			_Day.text = today.ToString () + "日目";
			_Banner.Init(specialbonusbase.bannerUrl, this.gameObject, string.Empty);
		}

		// Gold shows its amount followed by G, and other types show name and count. None leaves
		// the previous text in place.
		if (todayReward.typeId == RewardType.Gold) {
			_RewardName.text = todayReward.amount.ToString() + " G";
		}
		else if (todayReward.typeId != RewardType.None) {
			_RewardName.text = MstItemManager.GetItemName(todayReward.typeId, todayReward.targetId) + " x " + todayReward.amount.ToString();
		}

        // Open and OpenPickup switch between the same two panels; Open also activates the view
        // itself.
        _Result.SetActive(true);
        _Pickup.SetActive(false);

        this.gameObject.SetActive(true);
    }



	public void OpenPickup(LoginBonusItem2 item)
	{
		MstLoginSpecialBonusList.Param pickup = item.GetNextPickup();

		if (pickup != null) {
		
			// Days still to go; for example, a pickup on day 7 with item.day 4 gives 3.
			int date = pickup.loginBonusNum - item.day;

			// 報酬内容
			MstLoginSpecialBonusList.Param special = MstLoginSpecialBonusList.instance.Search(pickup.id);

			// The pickup's list entry is looked up again by its id, and its first matching reward
			// is shown as an unacquired icon.
			foreach (MstLoginSpecialBonusReward.Param reward in MstLoginSpecialBonusReward.instance.list) {

                if (reward.groupId == special.rewardGroupId) {
					
					_PickupIcon.LoadIcon(reward.typeId, reward.targetId, LoginStampState.Unacquired);
                    _PickupDay.text = pickup.loginBonusNum.ToString() + "日目";
                    _PickupComment.text = "[000000]次の目玉アイテムまで\nあと[FF0000]" + date.ToString() + "日！";
                    break;
				}
			}
		}

        // The panels switch even when no pickup was found, leaving the pickup labels unchanged.
        _Result.SetActive(false);
        _Pickup.SetActive(true);
	}



	public void Close()
	{
		this.gameObject.SetActive(false);        
	}

	public void Release()
    {
		// Destroys every icon Open instantiated and empties the list, so the next Open starts
		// fresh.
		foreach (GameObject instance in _InstanceList) {
			GameObject.Destroy(instance);
		}
		_InstanceList.Clear();
    }

	public void OnDestroy()
    {
		Release();
	}
}
