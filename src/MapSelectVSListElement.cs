/*
 * Map-selection list element for duel-style battles. One initializer fills the name, comment and
 * last login from a matching-battle opponent; the other fills the name and comment from a friend
 * profile. Both request the leader unit's icon and then run the base setup. When the icon arrives,
 * its frame index is swapped to a fixed value, and the old value is kept so OnDestroy can restore
 * it and unlink the callback. Update refreshes the wait label once a second from QuestInterval,
 * and the click handlers forward to the owner by SendMessage.
 */
using System;
using System.Linq;
using UnityEngine;

public class MapSelectVSListElement : MapSelectListElement
{
	[SerializeField]
	private UILabel _Name = null;
	[SerializeField]
	private UILabel _Comment = null;
	[SerializeField]
	private UILabel _LastLogin = null;
	[SerializeField]
	private UIIcon _IcnFace = null;
	/// <summary>
	/// The frame index the icon data had before OnLoadIcon changed it; OnDestroy writes it back.
	/// </summary>
	private int _DefaultFrameIndex = 0;

	private int FRIEND_ICON_FRAME_INDEX = 3;

	public void InitializeMachingBattle(MstStage.Param mstStage, MstMap.Param mstMainMap, GameObject owner,
		ActiveCostIndicator cost, MatchingBattleList opponent)
	{
		//相手の情報を表示する場所（Arena_MatchingList）の値→必要な情報を入れている
		_Comment.text = opponent.comment;
		_LastLogin.text = "最終："+PlayerUtils.DifferenceTimeString(opponent.logged_in_at, System.DateTimeOffset.UtcNow);
		_Name.text = opponent.name;

		// The icon is applied only in the OnLoadIcon callback, never directly in this method.
		IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(opponent.leader_mst_unit_id), "friend", OnLoadIcon);

		Initialize(mstStage, mstMainMap, owner, cost);
	}

	public void InitializeVSBattle(MstStage.Param mstStage, MstMap.Param mstMainMap, GameObject owner,
		ActiveCostIndicator cost, Profile friendProfile)
	{
		_Comment.text = friendProfile.comment;
		_Name.text = friendProfile.name;
		IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(friendProfile.leader_unit.mst_id), "friend", OnLoadIcon);

		Initialize(mstStage, mstMainMap, owner, cost);
	}

	/// <summary>
	/// Declared with new, so it hides the base Lock; its body matches the base version, so both
	/// disable the start button's collider the same way.
	/// </summary>
	public new void Lock()
	{
		_GameStartButton.gameObject.SetActive(false);
		_GameStartButton.GetComponent<BoxCollider>().enabled = false;
		_GameStartButton.gameObject.SetActive(true);
	}

	private void OnDestroy()
	{
		// The frame index is restored before the reference is dropped and the callback unlinked,
		// so the icon data does not keep the friend frame after this element is gone.
		if (_IcnFace.IconDataRef != null)
		{
			_IcnFace.IconDataRef.Data.FrameIndex = _DefaultFrameIndex;
			_IcnFace.IconDataRef = null;
		}
		IconManager.GetInstance().DelegateUnlink(OnLoadIcon);
	}

	private void OnLoadIcon(IconDataRef icon)
	{
		// A null icon leaves the face unset and keeps the default frame index at 0.
		if (icon != null)
		{
			_DefaultFrameIndex = icon.Data.FrameIndex;
			_IcnFace.IconDataRef = icon;
			_IcnFace.IconDataRef.Data.FrameIndex = FRIEND_ICON_FRAME_INDEX;
		}
	}

	/// <summary>
	/// Same sign convention as the occupation element: positive is remaining time, negative is the
	/// stage wait for LineDefense, TowerDefense or TeamBattle maps, and zero means nothing to show.
	/// </summary>
	private double QuestInterval()
	{
		long raidId = MenuGameData.GetInstance().SelectRaid;
		int stageId = MenuGameData.GetInstance().SelectStage;

		// Raidステージ用の処理
		if (0 < raidId)
		{
			RaidStage raidStage = Array.Find(Player.raidstages, it => it.id == raidId);
			if (raidStage != null)
			{
				DateTimeOffset tickTime = DateTimeOffset.UtcNow;
				double elapsedTime = -PlayerUtils.ServerTimeSpan(raidStage.restart_at, tickTime);
				if (0 < elapsedTime)
				{
					return elapsedTime;
				}
			}
		}
		else
		{
			foreach (Quest quest in Player.quests)
			{
				if (quest.mst_id == stageId)
				{
					DateTimeOffset tickTime = DateTimeOffset.UtcNow;
					MstStage.Param mstStage = MstStage.instance.Search(stageId);
					if (mstStage != null && 0 < mstStage.wait)
					{
						/**
						 * ステージに所属するメインマップを取得する
						 * メインマップは物量戦闘のマップのみ
						 **/
						MstMap.Param mstMainMap = GameInfo.StageMainMap(mstStage);

						if (mstMainMap.mapType == MapType.LineDefense || mstMainMap.mapType == MapType.TowerDefense || mstMainMap.mapType == MapType.TeamBattle)
						{
							if (!PlayerUtils.IsNullOrEmptyDateTime(quest.last_start_at))
							{
								double elapsedTime = -PlayerUtils.ServerTimeSpan(quest.restart_at, tickTime);
								if (0 < elapsedTime)
								{
									return elapsedTime;
								}
								return -mstStage.wait;
							}
							return -mstStage.wait;
						}
					}
					break;
				}
			}
		}
		return 0;
	}

	private void Update()
	{
		float tickTime = Time.realtimeSinceStartup;

		_TimeSpan += Mathf.Max(0, tickTime - _Now);
		_Now = tickTime;

		if (1.0f <= _TimeSpan)
		{
			_TimeSpan = 0;
			double interval = QuestInterval();
			
			// A zero interval leaves the label's previous text and color in place, and this Update
			// never changes the font size.
			if (0 < interval)
			{
				_WaitTime.color = new Color(1, 0, 0);
				_WaitTime.text = "あと" + Util.TimeToRemainingTime(interval);
			}
			else if (interval < 0)
			{
				_WaitTime.color = new Color(0.1f, 0.1f, 0.1f);
				// For example, an interval of -15 shows 15:00.
				_WaitTime.text = Mathf.FloorToInt(-(float)interval) + ":00";
			}
		}
	}

	public void OnGameStartClicked()
	{
		if(_Owner != null)
		{
			_Owner.SendMessage("OnGameStartClicked");
		}
	}

	public void OnCancelScrollView()
	{
		if(_Owner != null)
		{
			_Owner.SendMessage("OnCancelScrollView");
		}
	}

	public void OnItemUseButton()
	{
		if (_Owner != null)
		{
			_Owner.SendMessage("OnItemUseButton");
		}
	}
}
