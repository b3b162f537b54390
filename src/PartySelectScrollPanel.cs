/*
 * Builds and drives a horizontal list of five party pages and fills their unit icons.
 * CreateElements must run first: it releases any old pages, creates five PartyScrollListElement
 * pages 640 units apart with party ids 1 to 5, and registers them with the ScrollList.
 * InitalizeAllParty then resets every icon to an empty player or friend icon and fills the icons
 * from the stored team history and the selected quest friends. It does this through SetUnitIcon,
 * SetFriendIcon and SetEject, which all look pages up by party id. The remaining handlers pass
 * button presses on to the scroll list, side menu, map view and party select view.
 */
using UnityEngine;
using System.Collections.Generic;


public class PartySelectScrollPanel : MonoBehaviour
{
	[SerializeField]                        private MyRoomTop						_MyRoomTop;
	[SerializeField]                        private AdvanceMapView					_AdvanceMapView;
	[SerializeField]                        private AdvanceMapSelectSideMenuContent _SideMenu;
	[SerializeField]                        private MenuBackgroundController		_Background;
	[SerializeField]						private ScrollList						_ScrollList;
	[SerializeField]						private GameObject						_ListButtonAnchor;
	[SerializeField]						private GameObject						_ListElementPrefab;
	[SerializeField]						private UIIconData						_EmptyOwnIcon;
	[SerializeField]						private UIIconData						_EmptyFriendIcon;
	[SerializeField]                        private AdvancePartySelectView			_AdvancePartySelectView;

	private GachaListElement                _ActiveGachaListElement;

	private List<PartyScrollListElement>    _ListElements = new List<PartyScrollListElement>();

	public ScrollList ScrollList{get{return _ScrollList;}}

	/// <summary>
	/// Returns the page whose party id matches. An unknown id falls back to the first page, and an
	/// empty list throws, so callers rely on CreateElements having run.
	/// </summary>
	public PartyScrollListElement GetPartyElement(int party_id)
	{
		foreach (PartyScrollListElement element in _ListElements)
		{
			if (element.PartyID == party_id) return element;
		}
		return _ListElements[0];
	}

	//　全パーティボタン/アイコンを初期化処理
	public void InitalizeAllParty(int maxPlayerUnit, int maxFriendUnit, bool isEject)
	{
		if (_ListElements.Count == 0)
		{
			print("Please to CreateElements earlier.");
			return;
		}
		foreach (var element in _ListElements)
		{
			// Slots 0 to maxPlayerUnit-1 become empty player slots and the next maxFriendUnit
			// slots become empty friend slots, so each page must hold at least that many icons.
			for (int i=0; i < maxPlayerUnit; i++)
			{
				element.UnitIcons[i].IconData = _EmptyOwnIcon;
				element.UnitIcons[i].EffectSetNonActive();
				element.UnitIcons[i].gameObject.SetActive(true);

				element.UnitIcons[i].SetDefault( UnitIconType.Player );
			}

			for (int i=maxPlayerUnit; i < maxPlayerUnit +maxFriendUnit; i++)
			{
				element.UnitIcons[i].IconData = _EmptyFriendIcon;
				element.UnitIcons[i].EffectSetNonActive();
				element.UnitIcons[i].gameObject.SetActive(true);

				element.UnitIcons[i].SetDefault( UnitIconType.Friend );
			}
		}

		// 各ICONを表示
		int key = maxPlayerUnit + (maxFriendUnit<<8);

		if( MenuGameData.GetInstance().TeamHistoris.ContainsKey(key) )
		{
			// Record i fills party i+1. iconID advances for every stored unit, including units
			// that are not found or have no party, so each unit keeps its stored slot.
			for (int i=0; i < MenuGameData.GetInstance().TeamHistoris[key].records.Count; i++)
			{
				int iconID = 0;

				foreach (long unit_id in MenuGameData.GetInstance().TeamHistoris[key].records[i].units)
				{
					Unit unit = Player.SearchUnit(unit_id);
					if (unit != null && unit.party_id > 0)
					{
						SetUnitIcon(i+1, iconID, unit);
						if (isEject) SetEject(i+1, iconID, true);

					}
					iconID ++;
				}
			}

		}

		// For each starter friend slot, the first selected quest friend with that icon index is
		// placed after the starter units. Its id is stored in StartersFriendIDs and the same
		// friend is shown in all five parties.
		for(int i=0; i < MenuGameData.GetInstance().StartersFriendIDs.Length; i++)
		{
			foreach( MenuGameData.QuestFriendSelect friend in MenuGameData.GetInstance()._NowSelectFriendQuest)
			{
				if( i == friend.IconIndex )
				{
					int IconInx = MenuGameData.GetInstance().StartersUnitIDs.Length + i;
					long friendId = friend.FriendQuestData.id;
					
					Debug.Log("TeamInit:Friend:iconIdx=" + IconInx + " |friendId=" + friendId);
					// A friend landing at slot 5 or beyond is neither stored nor shown, but the
					// break below still ends the search for this slot.
					if( IconInx < 5 ){
						MenuGameData.GetInstance().StartersFriendIDs[i] = friendId;

						// Friendの作成が必要
						Friend SetFriend = AdvancePartySelectView.FriendQuestToFriend( friend.FriendQuestData );
						if( SetFriend != null )
						{
							for (int j = 1; j <= 5; j++)
							{
								SetFriendIcon(j, IconInx, SetFriend);
								if (isEject) SetEject(j, IconInx, true);
							}
						}
					}

					break;
				}
			}
		}
	}

	public void SetUnitIcon(int party_id, int icon_id, Unit unit)
	{
		PartyScrollListElement element = GetPartyElement(party_id);
		// A null unit clears the slot back to the empty player icon with effects turned off.
		if (unit != null) 
		{
			element.UnitIcons[icon_id].SetUnit(unit);
			element.UnitIcons[icon_id].TerrainProperEffect( UnitManager.GetUnit_MapReasonable(unit, MenuGameData.GetInstance().SelectStage) );
		}
		else 
		{
			element.UnitIcons[icon_id].Clear();
			element.UnitIcons[icon_id].IconData = _EmptyOwnIcon;
			element.UnitIcons[icon_id].EffectSetNonActive();
		}
	}

	public void SetFriendIcon(int party_id, int icon_id, Friend friend)
	{
		PartyScrollListElement element = GetPartyElement(party_id);
		if (friend != null)
		{
			element.UnitIcons[icon_id].SetFriend(friend);
			element.UnitIcons[icon_id].TerrainProperEffect( UnitManager.GetFriendUnit_MapReasonable(friend, MenuGameData.GetInstance().SelectStage) );
		}
		else
		{
			element.UnitIcons[icon_id].Clear();
			element.UnitIcons[icon_id].IconData = _EmptyFriendIcon;
			element.UnitIcons[icon_id].EffectSetNonActive();
		}
	}

	public void SetEject(int party_id, int icon_id, bool isEject)
	{
		PartyScrollListElement element = GetPartyElement(party_id);
		element.UnitIcons[icon_id].SetEject(isEject);
	}

	public void TerrainProperEffect(int idx, int value)
	{
		if (_ListElements.Count > idx)
		{
			GetPartyElement(1).UnitIcons[idx].TerrainProperEffect(value);
		}
	}

	public void CreateElements(GameObject owner, int startIndex, bool isScrollAnim)
	{
		_ScrollList.gameObject.SetActive(true);
		ReleaseElements();
		int offset_x = 0;
		// Five pages are created at x = 0, 640, 1280, 1920 and 2560, and receive party ids 1 to 5.
		for (int i=0; i < 5; i++ , offset_x += 640)
		{
			CreateScrollInstance(owner, _ListElementPrefab, offset_x, i);
		}
		// startIndex is zero-based: with animation the list scrolls to it, otherwise page
		// startIndex+1 (its party id) becomes current at once.
		if (isScrollAnim)
		{
			_ScrollList.Set_ScrollList_StartIndex(startIndex);
		}
		else
		{
			_ScrollList.SetCurrentElement( GetPartyElement(startIndex+1).gameObject );
		}
	}

	public void ReleaseElements()
	{
		foreach (PartyScrollListElement element in _ListElements)
		{
			element.Clear();
		}
		_ListElements.Clear();
		_ScrollList.ReleaseElements();
	}
	
	private void OnDestroy()
	{
		ReleaseElements();
	}


	public void OnChangeCurrent(GameObject obj)
	{
		if (obj != null)
		{
		}
	}

	public void OnMoveNextElement()
	{
		// Presses are ignored while the list is locked or mid-scroll.
		if (!_ScrollList.ScrollLock && !_ScrollList.IsScrolling)
		{
			_ScrollList.MoveNextElement();
		}
	}

	public void OnMovePrevElement()
	{
		if (!_ScrollList.ScrollLock && !_ScrollList.IsScrolling)
		{
			_ScrollList.MovePrevElement();
		}
	}

	private void CreateScrollInstance(GameObject owner, GameObject elementPrefab, int x_pos, int index)
	{
		if (elementPrefab != null)
		{
			GameObject obj = Util.Instantiate(elementPrefab, _ScrollList.transform);
			if (obj != null)
			{
				obj.transform.localPosition = new Vector3(x_pos, 0.0f, 0.0f);
				PartyScrollListElement element = obj.GetComponent<PartyScrollListElement>();
				// The panel object is passed on to each icon's Init, and only the page at index 0
				// keeps its tutorial tag component.
				element.Initialize(owner, index +1, gameObject, index == 0);
				element.gameObject.SetActive(true);
				_ListElements.Add(element);

				_ScrollList.SetElement(obj, false);
			}
		}
	}

	// ゲームスタート
	public void OnGameStartClicked()
	{
		_SideMenu.GameStart();
	}

	// Viewをキャンセル
	public void OnCancelScrollView()
	{
		_AdvanceMapView.OnCancelSideViewClick();
	}

	// アイテム使用
	public void OnItemUseButton()
	{
		_SideMenu.OnUseItem();
	}

	/// <summary>
	/// Notifies MyRoomTop, activates the party select view and switches it to own-unit selection;
	/// OnFriendUnitSelect does the same for friend selection.
	/// </summary>
	public void OnMyUnitSelect()
	{
		Debug.Log("OnMyUnitSelect"); 
		
		_MyRoomTop.SendMessage("OnAdvanceMapPartySelectClick");
		_AdvancePartySelectView.gameObject.SetActive(true);
		_AdvancePartySelectView.SendMessage("OnChangeUnitSelectMode");
	}

	public void OnFriendUnitSelect()
	{
		Debug.Log("OnFriendUnitSelect"); 
		
		_MyRoomTop.SendMessage("OnAdvanceMapPartySelectClick");
		_AdvancePartySelectView.gameObject.SetActive(true);
		_AdvancePartySelectView.SendMessage("OnChangeFriendSelectMode");
	}

}
