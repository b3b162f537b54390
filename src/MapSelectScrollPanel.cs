/*
 * Builds and drives the horizontal list of map-selection elements. CreateElements stores the map
 * type, cost indicator and difficulty visibility and sets the start index. UpdateScrollList then
 * destroys old instances, creates new elements from prefabs chosen by map type, registers them
 * with the ScrollList and hooks OnChangeCurrent. Elements send their button clicks back here by
 * SendMessage, and this class forwards them to the side menu or the map view. A start click also
 * locks the current element's start button for three seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MapSelectScrollPanel : MonoBehaviour
{
	[SerializeField]
	private MyRoomTop _MyRoomTop = null;
	[SerializeField]
	private AdvanceMapView _AdvanceMapView = null;
	[SerializeField]
	private AdvanceMapSelectSideMenuContent _SideMenu = null;

	[SerializeField]
	private Camera _ViewCamera = null;

	[SerializeField]
	private MenuBackgroundController _Background = null;

	[SerializeField]
	private ScrollList _ScrollList = null;
	[SerializeField]
	private GameObject _ListButtonAnchor = null;

	[SerializeField]
	private List<GameObject> _ListElementPrefabs = null;

	[SerializeField]
	private GameObject _FlickLeft = null;
	[SerializeField]
	private GameObject _FlickRight = null;

	// 更新対処となるインスタンス
	private List<GameObject> _ElementInstanceList = new List<GameObject>();
	private GameObject _Instance = null;
	private GachaListElement _ActiveGachaListElement = null;

	private MapSelectType _MapType = MapSelectType.Normal;
	private bool _DifficultyVisible = true;
	private ActiveCostIndicator _ActiveCost;

	/// <summary>
	/// Only the current element is affected, so the start buttons of other elements keep their
	/// state.
	/// </summary>
	public void Lock()
	{
		if (_ScrollList.GetCurrentElement() != null)
		{
			_ScrollList.GetCurrentElement().GetComponent<MapSelectListElement>().Lock();
		}
	}

	public void Unlock()
	{
		if (_ScrollList.GetCurrentElement() != null)
		{
			_ScrollList.GetCurrentElement().GetComponent<MapSelectListElement>().Unlock();
		}
	}

	public string WaitTime
	{
		get
		{
			// A current element must exist here, because GetCurrentElement is dereferenced without
			// a null check.
			return _ScrollList.GetCurrentElement().GetComponent<MapSelectListElement>().WaitTime;
		}
	}

	public void CreateElements(MapSelectType mapType, ActiveCostIndicator activeCost, int initIndex, bool difficultyVisible)
	{
		_FlickLeft.SetActive(false);
		_FlickRight.SetActive(false);

		_ScrollList.gameObject.SetActive(true);

		_MapType = mapType;
		_DifficultyVisible = difficultyVisible;
		this._ActiveCost = activeCost;
		// The fields are stored before building, because CreateMapSelectInstance reads _MapType,
		// _DifficultyVisible and _ActiveCost while it initializes each element.
		_ScrollList.Set_ScrollList_StartIndex(initIndex);

		UpdateScrollList();
	}

	public void ReleaseElements()
	{
		// Unlock runs first so the current element's start-button collider is re-enabled before
		// the elements are destroyed.
		Unlock();

		if (_Instance != null)
		{
			DestroyObject(_Instance);
			_Instance = null;
		}

		foreach (GameObject instance in _ElementInstanceList)
		{
			DestroyObject(instance);
		}
		_ElementInstanceList.Clear();

		_ScrollList.ReleaseElements();
	}

	private void OnDestroy()
	{
		ReleaseElements();
	}

	/// <summary>
	/// Arrow rules: at index 0, only the right arrow shows, and only with two or more elements. At
	/// the last index, only the left arrow shows, under the same count rule. Between the ends, both
	/// arrows show. With a single element, index 0 takes the first branch, so both arrows stay
	/// hidden.
	/// </summary>
	private void OnChangeCurrent(GameObject obj)
	{
		if (obj != null)
		{
			int currentIndex = _ScrollList.GetCurrentIndex();
			if (currentIndex == 0)
			{
				_FlickLeft.SetActive(false);
				_FlickRight.SetActive(2 <= _ScrollList.GetElementCount());
			}
			else if (currentIndex >= _ScrollList.GetElementCount() - 1)
			{
				_FlickLeft.SetActive(2 <= _ScrollList.GetElementCount());
				_FlickRight.SetActive(false);
			}
			else
			{
				_FlickLeft.SetActive(true);
				_FlickRight.SetActive(true);
			}

			// The scroll index becomes the selected difficulty, because in the default branch,
			// element n is created with difficulty level n.
			MenuGameData.GetInstance().SelectDifficulty = _ScrollList.GetCurrentIndex();
		}
	}

	public void OnMoveNextElement()
	{
		_ScrollList.MoveNextElement();
	}

	public void OnMovePrevElement()
	{
		_ScrollList.MovePrevElement();
	}

	private void UpdateScrollList()
	{
		CreateElementsInstance();
		
		_ScrollList.SetDelegateChangeCurrentElement(OnChangeCurrent);
		if (0 < _ElementInstanceList.Count)
		{
			// The first created element is made current, and OnChangeCurrent is called directly,
			// so the arrows and SelectDifficulty are set without waiting for a scroll event.
			_ScrollList.SetCurrentElement(_ElementInstanceList[0].gameObject);
			OnChangeCurrent(_ScrollList.GetCurrentElement());
		}
	}

	
	//マップ選択画面のスクロールリスト作成
	private void CreateMapSelectInstance(GameObject elementPrefab, MstStage.Param mstStage, MstMap.Param mstMainMap, int x_pos, int difficultyLevel)
	{
		// The element kind is chosen by its components. A difficulty element receives its level
		// and the visibility flag. A VS element is filled from the opponent whose id equals
		// SelectTarget in the matching or event list, or from the focused profile in VS battles.
		// In occupation mode, the occupation component is initialized. Every created instance is
		// registered with the ScrollList, even when no branch initializes it.
		if (elementPrefab != null)
		{
			GameObject elementInstance = Util.Instantiate(elementPrefab, _ScrollList.transform);
			if (elementInstance != null)
			{
				elementInstance.transform.localPosition = new Vector3(x_pos, 0, 0);
				_ElementInstanceList.Add(elementInstance);

				if (elementInstance.GetComponent<MapSelectDifficultyListElement>() != null )
				{
					elementInstance.GetComponent<MapSelectDifficultyListElement>().Initialize(
						mstStage, mstMainMap, gameObject, _ActiveCost, difficultyLevel, _DifficultyVisible);
				}
				else if (elementInstance.GetComponent<MapSelectVSListElement>() != null)
				{
					if (_MapType == MapSelectType.MachingBattle)
					{
						// If no opponent id matches SelectTarget, the VS element is registered
						// without being initialized.
						foreach (MatchingBattleList opponent in MenuGameData.GetInstance().MatchingBattleOpponents)
						{
							if (opponent.id == MenuGameData.GetInstance().SelectTarget)
							{
								elementInstance.GetComponent<MapSelectVSListElement>().InitializeMachingBattle(
									mstStage, mstMainMap, gameObject, _ActiveCost, opponent);
								break;
							}
						}
					}
					else if (_MapType == MapSelectType.EventBattle)
					{
						foreach (MatchingBattleList opponent in MenuGameData.GetInstance().EventBattleOpponents)
						{
							if (opponent.id == MenuGameData.GetInstance().SelectTarget)
							{
								elementInstance.GetComponent<MapSelectVSListElement>().InitializeMachingBattle(
									mstStage, mstMainMap, gameObject, _ActiveCost, opponent);
								break;
							}
						}
					}
					else if (_MapType == MapSelectType.VSBattle)
					{
						Profile friendProfile = MenuGameData.GetInstance().ForcusProfile;
						elementInstance.GetComponent<MapSelectVSListElement>().InitializeVSBattle(
							mstStage, mstMainMap, gameObject, _ActiveCost, friendProfile);
					}
				}
				else if (_MapType == MapSelectType.OccupationBattle)
				{
					// The prefab used for occupation battles must carry
					// MapSelectOccupationListElement, or this call dereferences null.
					elementInstance.GetComponent<MapSelectOccupationListElement>().Initialize(
						mstStage, mstMainMap, gameObject, _ActiveCost);
				}
				_ScrollList.SetElement(elementInstance);
			}
		}
	}

	int count = 0;	//クリック数を数える
	
	/// <summary>
	/// VS, matching and event battles use prefab slot 3, and occupation battles use slot 4. Other
	/// types create (int)_MapType elements from slots 0 upward, 640 units apart, each with its
	/// index as the difficulty level. For example, a type whose value is 3 creates elements at x 0,
	/// 640 and 1280 with levels 0, 1 and 2.
	/// </summary>
	private void CreateElementsInstance()
	{
		int stageId = MenuGameData.GetInstance().SelectStage;
		MstStage.Param mstStage = MstStage.instance.Search(stageId);

		/**
		 * ステージに所属するメインマップを取得する
		 * メインマップは物量戦闘のマップのみ
		 **/
		MstMap.Param mstMainMap = GameInfo.StageMainMap(mstStage);

		// Old elements are released after the stage lookup, so each call starts from an empty list
		// and an empty ScrollList.
		ReleaseElements();

		print("MapType : " + _MapType);
		

        if (_MapType == MapSelectType.VSBattle || _MapType == MapSelectType.MachingBattle || _MapType == MapSelectType.EventBattle)	//決闘時
        {
			
			CreateMapSelectInstance(_ListElementPrefabs[3], mstStage, mstMainMap, 0, 0);

        }
		else if (_MapType == MapSelectType.OccupationBattle)
		{
			
			CreateMapSelectInstance(_ListElementPrefabs[4], mstStage, mstMainMap, 0, 0);
		}
        else
		{
			int x_pos = 0;

			for (int n = 0; n < (int)_MapType; n++)
			{
				CreateMapSelectInstance(_ListElementPrefabs[n], mstStage, mstMainMap, x_pos, n);
				x_pos += 640;
			}
		}
	}

	public void OnGachaInformationButtonDown(GachaListElement info)
	{
		string detailUrl = info.DetailUrl;
		Debug.Log("URL:" + detailUrl + " / " + info.DetailUrl + " / " + info.GroupID + " / " + info.name + " / " + info.LeftParam.detail_url + ":" + info.RightParam.detail_url);
		// The browser opens only for a non-empty DetailUrl, and the group id and rate URL are
		// stored on the web view manager after it opens.
		if (detailUrl != null && detailUrl != string.Empty)
		{
			WebViewManager.Instance.OpenBrowser(gameObject, detailUrl, "ガチャ詳細", WebViewPanel.FooterType.Gacha);
			WebViewManager.Instance.GroupID = info.GroupID;
			WebViewManager.Instance._RateUrl = info.RateUrl;
		}
	}

	public void OnGameStartClicked()
	{
		print("GameStart : " + count);	//クリック数
		count++;	//クリック数
		// The coroutine locks the current start button immediately and unlocks it after three
		// scaled seconds, so repeated clicks in that window hit a disabled collider. The side menu
		// is told to start the game in the same frame.
		StartCoroutine(OnAutoLockStartButton());
		_SideMenu.GameStart();
	}

	private IEnumerator OnAutoLockStartButton()
	{
		Lock();
		yield return new WaitForSeconds(3);
		Unlock();
	}

	public void OnCancelScrollView()
	{
		_AdvanceMapView.OnCancelSideViewClick();
	}

	public void OnItemUseButton()
	{
		_SideMenu.OnUseItem();
	} 
}
