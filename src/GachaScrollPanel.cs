/*
 * Runs the lottery screen: it gets the lottery list from the server (or builds a fixed local list
 * when offline), merges entries that share a group id into one banner in the main scroll list with
 * a matching shortcut button, and fills each banner from its entries. A button press either opens
 * a confirmation dialog (Vel cost) or posts a draw at once. A successful draw response updates the
 * gauge percentages, rebuilds the list, rebinds the active banner and then fades into a result
 * effect while the menu camera, background and lists are hidden. The effect reports back through
 * methods named as strings on this object, and _IsLock keeps a repeated tap from starting a second
 * fade-out.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaScrollPanel : MonoBehaviour {
	[SerializeField] private MyRoomTop _MyRoomTop = null;
	[SerializeField] private Camera _ViewCamera = null;
	[SerializeField] private MenuBackgroundController _Background = null;
	[SerializeField] private ScrollList _MainScrollList = null;
	[SerializeField] private ScrollList _ShortcutScrollList = null;
	[SerializeField] private GameObject _GachaEffectPrefab = null;
	/// <summary>
	/// Indexed by the integer value of GachaUseGachaType; a type whose value is past the end of
	/// this list uses entry 0 instead.
	/// </summary>
	[SerializeField] private List<GameObject> _GachaListElementPrefabs = null;
	[SerializeField] private GameObject _GachaListButtonPrefabs = null;
	[SerializeField] private GameObject _FlickLeft = null;
	[SerializeField] private GameObject _FlickRight = null;
	/// <summary>
	/// Switched on or off every frame in Update, depending on whether the web view is open.
	/// </summary>
	[SerializeField] private BoxCollider _boxCollider = null;

	/// <summary>
	/// The effect instance and its view exist only between OnFadeFinished and EndEffect, and are
	/// null otherwise.
	/// </summary>
	private GachaResultEffectView _GachaEffectView = null;
	private GameObject _GachaInstance = null;
	/// <summary>
	/// The banner and list entry of the current draw, set by the button handlers and PostGachaDraw,
	/// and reused by the retry, one-more and gauge paths.
	/// </summary>
	private GachaListElement _ActiveGachaListElement = null;
	private Gachalist _ActiveGachaList = null;
	/// <summary>
	/// Gauge fill before and after the last draw, as a percentage of max_gauge; the after value can
	/// pass 100, which OnGaugeGachaFadeFinished relies on.
	/// </summary>
	private float _BeforeGaugePer = 0f;
	private float _AfterGaugePer = 0f;

	private List<GachaListElement> _GachaListElements = new List<GachaListElement>();
	private List<GameObject> _ElementInstanceList = new List<GameObject>();
	private List<GameObject> _ButtonInstanceList = new List<GameObject>();

	/// <summary>
	/// Comes from the server's one_more flag and selects OneMore or BackOnly on the result view;
	/// RebindActiveElement clears it if the active group disappears.
	/// </summary>
	private bool _IsOneMore = true;

	/// <summary>
	/// Set when a fade-out is requested from the effect view and cleared in that fade's callback,
	/// so repeated taps during the fade start only one.
	/// </summary>
	private bool _IsLock = false;

	/// <summary>
	/// Holds the data for one banner, taken from the first list entry with a given group id.
	/// </summary>
	protected class GachaGroupData
	{
		public int GroupID;
		public GachaUseGachaType GachaType;
		public GachaUseItemType UseType;
		public string ImgUrl;
		public bool GaugeOn;

		public GachaGroupData(int group, GachaUseGachaType type, GachaUseItemType use, string url, bool gaugeOn)
		{
			GroupID = group;
			GachaType = type;
			UseType = use;
			ImgUrl = url;
			GaugeOn = gaugeOn;
		}
	}

	/// <summary>
	/// The flick arrows stay hidden until OnChangeCurrent sets them; banners are built only when
	/// the list arrives in PostGachaInfo.
	/// </summary>
	public void CreateElements()
	{
		_FlickLeft.SetActive(false);
		_FlickRight.SetActive(false);

		_MainScrollList.gameObject.SetActive(true);
		_ShortcutScrollList.gameObject.SetActive(true);

		PostGachaInfo();
	}
	
	/// <summary>
	/// Only destroys the instances this panel created; the ScrollList components are emptied
	/// separately in CreateElementsInstance.
	/// </summary>
	public void ReleaseElements()
	{
		EndEffect();
		
		foreach(GameObject obj in _ButtonInstanceList)
		{
			GameObject.DestroyObject(obj);
		}

		foreach(GameObject obj in _ElementInstanceList)
		{
			GameObject.DestroyObject(obj);
		}
		
		_ButtonInstanceList.Clear();
		_ElementInstanceList.Clear();
		_GachaListElements.Clear();
	}
	
	/// <summary>
	/// OnFadeFinished is named as the fade's callback on this object.
	/// </summary>
	private void StartEffect()
	{
		WaitingAnimation.instance.SetConnecting(false);
		WaitingAnimation.instance.StartFade(gameObject, "OnFadeFinished", 0.25f);
	}
	
	/// <summary>
	/// Switches from the menu to the effect by silencing the BGM and hiding the camera, background
	/// and lists; a new effect is built only when none exists.
	/// </summary>
	private void OnFadeFinished()
	{
		SoundManager.PlayBGM(SoundManager.BGM_NULL);

		_Background.gameObject.SetActive(false);
		_ViewCamera.gameObject.SetActive(false);
		_MainScrollList.gameObject.SetActive(false);
		_ShortcutScrollList.gameObject.SetActive(false);

		if(_GachaInstance == null)
		{
			_GachaInstance = Instantiate(_GachaEffectPrefab);
			_GachaInstance.transform.localPosition = new Vector3(-500f, 0f, 0f);
			_GachaEffectView = _GachaInstance.GetComponent<GachaResultEffectView>();
			// Without a JsonRpc instance the result list is filled with fixed entries and the
			// after-gauge is set to 150, so the gauge path has 50 left to show.
			if( JsonRpc.instance == null )
			{
				MenuGameData.GetInstance().PickupGachaResults.Add(new GachaResultListItem(RewardType.Avatar,GachaResultType.Normal,101700, true, false, true));
				MenuGameData.GetInstance().PickupGachaResults.Add(new GachaResultListItem(RewardType.Avatar,GachaResultType.Normal,101740, true, false, true));
				MenuGameData.GetInstance().PickupGachaResults.Add(new GachaResultListItem(RewardType.Unit,GachaResultType.Normal,1,false,false,false));
				MenuGameData.GetInstance().PickupGachaResults.Add(new GachaResultListItem(RewardType.Weapon,GachaResultType.Normal,130,false,false,false));
				MenuGameData.GetInstance().PickupGachaResults.Add(new GachaResultListItem(RewardType.Avatar,GachaResultType.Normal,100000, true, false,false));
				MenuGameData.GetInstance().PickupGachaResults.Add(new GachaResultListItem(RewardType.Avatar,GachaResultType.Normal,100020,false,false,false));
				MenuGameData.GetInstance().PickupGachaResults.Add(new GachaResultListItem(RewardType.Avatar,GachaResultType.Normal,100030,false,false,false));
				MenuGameData.GetInstance().PickupGachaResults.Add(new GachaResultListItem(RewardType.Avatar,GachaResultType.Normal,100040, true, false,false));
				MenuGameData.GetInstance().PickupGachaResults.Add(new GachaResultListItem(RewardType.Unit,GachaResultType.Normal,70082,false,true,false));
				MenuGameData.GetInstance().PickupGachaResults.Add(new GachaResultListItem(RewardType.Item,GachaResultType.Normal,1001,false,true,false));
				MenuGameData.GetInstance().PickupGachaResults.Add(new GachaResultListItem(RewardType.Item,GachaResultType.Normal,1002,false,true,false));

				MenuGameData.GetInstance().RecordHistoriesClear();
				_AfterGaugePer = 150;
			}

			// Rarities are computed over all results, gauge entries included.
			EffectRarities rarities = new EffectRarities();
			
			rarities.Calc(MenuGameData.GetInstance().PickupGachaResults);

			List<GachaResultListItem> results = new List<GachaResultListItem>();
			// Gauge results are held back for OnGaugeGachaFadeFinished; if any is present, the
			// next button becomes SpecialGaugeOn.
			foreach(GachaResultListItem gacha in MenuGameData.GetInstance().PickupGachaResults)
			{
				if (gacha.GachaType == GachaResultType.Gauge)
				{
					_GachaEffectView.NextButtonType = NextGachaButtonType.SpecialGaugeOn;
				}
				else
				{
					results.Add(gacha);
				}
			}

			// Only when no gauge result was found does _IsOneMore choose between OneMore and
			// BackOnly.
			if (_GachaEffectView.NextButtonType != NextGachaButtonType.SpecialGaugeOn)
			{
				if (_IsOneMore == true)
				{
					_GachaEffectView.NextButtonType = NextGachaButtonType.OneMore;
				}
				else 
				{
					_GachaEffectView.NextButtonType = NextGachaButtonType.BackOnly;
				}
			}
			// The gauge is shown only if the active entry has a gauge_max above 0; this needs
			// _ActiveGachaList, which PostGachaDraw sets before any effect starts.
			_GachaEffectView.SetGaugeParameter(_BeforeGaugePer, _AfterGaugePer, (_ActiveGachaList.gauge_max > 0));
			_GachaEffectView.Load(results, gameObject, _ActiveGachaList.number_of_times, rarities.MaxUnitRarity, rarities.Ball, rarities.Kanatoko, rarities.Bg);
			_GachaEffectView.SetGachaList(_ActiveGachaList);

			// The waiting fade ends only after the effect has been loaded.
			WaitingAnimation.instance.EndFade();
		}
	}
	
	private void EndEffect()
	{
		if(_GachaInstance != null)
		{
			GameObject.DestroyObject(_GachaInstance);
			_GachaInstance = null;
		}
	}
	
	/// <summary>
	/// Also destroys the effect instance, which is created without a parent and so is not a child
	/// of this panel.
	/// </summary>
	private void OnDestroy()
	{
		ReleaseElements();
	}

	/// <summary>
	/// Keeps the first entry for each group id in input order. For example, group ids [80, 80, 60]
	/// give groups 80 and 60, with the image and gauge flag taken from the first 80.
	/// </summary>
	private List<GachaGroupData> ToGachaGroupList(Gachalist[] gacha_list)
	{
		List<GachaGroupData> groupList = new List<GachaGroupData>();

		foreach (Gachalist gachaInfo in gacha_list)
		{
			bool create = true;
			foreach (GachaGroupData group in groupList)
			{
				if (group.GroupID == gachaInfo.group_id)
				{
					create = false;
					break;
				}
			}

			if (create == true)
			{
				bool gauge = (gachaInfo.gauge_valid == 1);
				GachaGroupData group = new GachaGroupData(gachaInfo.group_id, gachaInfo.gacha_type, gachaInfo.use_type, gachaInfo.img_url, gauge);
				groupList.Add(group);
			}
		}

		foreach (GachaGroupData group in groupList)
		{
			print("list : " + group.GroupID + "/" + group.GachaType + "/" + group.UseType);
		}
		return groupList;
	}

	/// <summary>
	/// Fired by the main scroll list. It highlights the shortcut button with the same index and
	/// scrolls the shortcut list unless locked. It also sets the arrows: with 5 banners, index 0
	/// shows only right, index 4 only left, and 1 to 3 show both.
	/// </summary>
	private void OnChangeCurrent(GameObject obj)
	{
		if (obj != null)
		{
			int index = _MainScrollList.GetCurrentIndex();

			if (_ButtonInstanceList.Count > index)
			{
				_ButtonInstanceList[index].GetComponent<UIButtonHighlight>().EnableHighlight();
				if (_ShortcutScrollList.ScrollLock == false)
				{
					_ShortcutScrollList.SetCurrentElement(_ButtonInstanceList[index]);
				}
			}

			if (index == 0)
			{
				_FlickLeft.SetActive(false);
				_FlickRight.SetActive(true);
			}
			else if (index >= _MainScrollList.GetElementCount()-1)
			{
				_FlickLeft.SetActive(true);
				_FlickRight.SetActive(false);
			}
			else
			{
				_FlickLeft.SetActive(true);
				_FlickRight.SetActive(true);
			}
		}
	}

	private void OnChangeSelect(GameObject obj)
	{
		print("OnChangeSelect");
	}

	/// <summary>
	/// index is the position that CreateElementsInstance gave the shortcut button; the main list
	/// moves only if it is not already on that banner.
	/// </summary>
	private void OnGachaChangeButtonDown(int index)
	{
		GameObject element = _GachaListElements[index].gameObject;

		if (element != _MainScrollList.GetCurrentElement())
		{
			_MainScrollList.MoveElement(element);
		}
	}

	public void OnMoveNextElement()
	{
		_MainScrollList.MoveNextElement();
	}

	public void OnMovePrevElement()
	{
		_MainScrollList.MovePrevElement();
	}

	//再抽選
	public void PostRetryGachaDraw()
	{
		PostGachaDraw(_ActiveGachaListElement, _ActiveGachaList);
	}

	/// <summary>
	/// The draw is stored as active before posting, so the callbacks and a later retry use it. The
	/// old results are cleared first. When offline or without a JsonRpc instance, the effect starts
	/// at once without a request.
	/// </summary>
	private void PostGachaDraw(GachaListElement drawGacha, Gachalist gachaData)
	{
		print("++++++++++ PostGachaDraw");

		if (drawGacha == null || gachaData == null)
		{
			Debug.LogError("Not set gacha data.");
			return;
		}

		_ActiveGachaListElement = drawGacha;
		_ActiveGachaList = gachaData;

		MenuGameData.GetInstance().PickupGachaResults.Clear();
		if (Player.offline == false && JsonRpc.instance != null)
		{
			MenuNetworkManager.PostGachaDraw(gameObject, _ActiveGachaList.id, _ActiveGachaList.number_of_times, (JsonRpc.GachaDrawRes res) => {

				// Order matters: the gauge is applied to the old active banner before a rebuild
				// may replace it, and RebindActiveElement then finds the new banner before the
				// effect starts.
				_IsOneMore = (res.one_more != 0 ? true : false);

				UpdateGaugeParameter(res);

				UpdateGachaList(res.gacha_list);

				RebindActiveElement();
				
				StartEffect();

			}, (int error_code) => {
				// A failed draw returns to the list page.
				OnBackPage();
			});
		}
		else
		{
			print("***** offline");
			StartEffect();
		}
	}

	/// <summary>
	/// Online without a JsonRpc instance nothing is requested and no banners are built. Offline,
	/// eight entries are built here; only the first two set ids, costs and gauges, and the rest set
	/// only group, type and image.
	/// </summary>
	private void PostGachaInfo()
	{
		if (Player.offline == false)
		{
			if (JsonRpc.instance != null)
			{
				MenuNetworkManager.PostGachaInfo(gameObject, (JsonRpc.GachaRes res) => {
					UpdateGachaList(res.gacha_list);
				});
			}
		} 
		else
		{
			print("offline");
			List<Gachalist> list = new List<Gachalist>();

			Gachalist one = new Gachalist();
			one.id = 80;
			one.group_id = 80;
			one.name = "『初回限定ガチャ』";
			one.gacha_type = GachaUseGachaType.FirstTimeLimited;
			one.use_type = GachaUseItemType.Vel;
			one.use_item_id = 0;
			one.use_count = 0;
			one.number_of_times = 1;
			one.gauge_valid = 1;
			one.start_at = "0000-00-00 00:00:00";
			one.end_at = "0000-00-00 00:00:00";
			one.img_url = "gacha_limited";
			one.discription = "test";
			one.gauge_max = 50;
			one.gauge_now = 0;

			Gachalist another = new Gachalist();
			another.id = 60;
			another.group_id = 60;
			another.name = "『プレミアムガチャ』";
			another.gacha_type = GachaUseGachaType.Premium;
			another.use_type = GachaUseItemType.TicketItem;
			another.use_item_id = 0;
			another.use_count = 0;
			another.number_of_times = 1;
			another.gauge_valid = 1;
			another.start_at = "0000-00-00 00:00:00";
			another.end_at = "0000-00-00 00:00:00";
			another.img_url = "gacha_premium";
			another.discription = "test";
			another.gauge_max = 50;
			another.gauge_now = 23;

			Gachalist three = new Gachalist();
			three.group_id = 70;
			three.gacha_type = GachaUseGachaType.Respect;
			three.img_url = "gacha_limited";

			Gachalist four = new Gachalist();
			four.group_id = 71;
			four.gacha_type = GachaUseGachaType.Ticket;
			four.img_url = "gacha_premium";

			Gachalist five = new Gachalist();
			five.group_id = 72;
			five.gacha_type = GachaUseGachaType.LimitedTime;
			five.img_url = "gacha_limited";

			Gachalist six = new Gachalist();
			six.group_id = 73;
			six.gacha_type = GachaUseGachaType.Premium;
			six.img_url = "gacha_premium";

			Gachalist seven = new Gachalist();
			seven.group_id = 74;
			seven.gacha_type = GachaUseGachaType.Premium;
			seven.img_url = "gacha_premium";

			Gachalist eight = new Gachalist();
			eight.group_id = 75;
			eight.gacha_type = GachaUseGachaType.Premium;
			eight.img_url = "gacha_premium";

			list.Add(one);
			list.Add(another);
			list.Add(three);
			list.Add(four);
			list.Add(five);
			list.Add(six);
			list.Add(seven);
			list.Add(eight);

			UpdateGachaList(list.ToArray());
		}
	}

	/// <summary>
	/// When max_gauge is 0 or below, the previous percentages are kept. Example: old 20, add 40,
	/// max 50 gives before 40 and after 120, because the after value uses old+add rather than
	/// new_gauge.
	/// </summary>
	private void UpdateGaugeParameter(JsonRpc.GachaDrawRes res)
	{
		if (res.max_gauge > 0)
		{
			print("***** old_gauge : " + res.old_gauge + " new_gauge : " + res.new_gauge + " add_gauge : " + res.add_gauge + " max_gauge : " + res.max_gauge);

			// The banner shows the server's new_gauge value against max_gauge.
			_ActiveGachaListElement.SetGaugeParameter(res.new_gauge, res.max_gauge);

			_BeforeGaugePer = (res.max_gauge <= 0) ? 0 : (float)(res.old_gauge * 100) / (float)res.max_gauge;
			_AfterGaugePer = (res.max_gauge <= 0) ? 0 : (float)((res.old_gauge + res.add_gauge) * 100f) / (float)res.max_gauge;
			
			print("+-+-+-+-+- BeforeGauge : " + _BeforeGaugePer + " / AfterGauge : " + _AfterGaugePer);
		}
	}

	/// <summary>
	/// A rebuild replaces the banners, so the active one is looked up again by group. Without it
	/// no further draw of that lottery is offered.
	/// </summary>
	private void RebindActiveElement()
	{
		foreach (GachaListElement element in _GachaListElements)
		{
			if (element.GroupID == _ActiveGachaList.group_id)
			{
				_ActiveGachaListElement = element;
				return;
			}
		}
		_IsOneMore = false;
	}

	/// <summary>
	/// The delegates are set on every update. The current banner and the shortcut position are
	/// reset only when banners were rebuilt, so a refresh with the same groups keeps the user's
	/// place.
	/// </summary>
	private void UpdateGachaList(Gachalist[] gacha_list)
	{
		bool general = RefreshElements(gacha_list);
		
		_MainScrollList.SetDelegateChangeCurrentElement(new ScrollList.DelegateChangeElementMessage(OnChangeCurrent));
		_MainScrollList.SetDelegateChangeSelectElement(new ScrollList.DelegateChangeElementMessage(OnChangeSelect));
		
		if (general == true && _GachaListElements.Count > 0)
		{
			_MainScrollList.SetCurrentElement(_GachaListElements[0].gameObject);
			OnChangeCurrent(_MainScrollList.GetCurrentElement());
			
			// With 6 or more buttons the shortcut list centres on index 3; otherwise it uses the
			// middle one, so 5 buttons give index 2 and 1 button gives index 0.
			_ShortcutScrollList.SetCurrentElement((_ButtonInstanceList.Count >= 6) ? _ButtonInstanceList[3] : _ButtonInstanceList[_ButtonInstanceList.Count / 2]);
			
			// With 7 or fewer buttons the list is locked, so OnChangeCurrent no longer scrolls it.
			_ShortcutScrollList.ScrollLock = _ButtonInstanceList.Count <= 7;
		}
	}

	/// <summary>
	/// Rebuilds everything from scratch. Each banner is placed at an x equal to the sum of the
	/// previous banners' Height values; for heights 300 and 300 the banners go to x 0, 300 and 600.
	/// The button index is the group's position in groupList.
	/// </summary>
	private void CreateElementsInstance(List<GachaGroupData> groupList)
	{
		ReleaseElements();

		_GachaListElements.Clear();
		_MainScrollList.ReleaseElements();
		_ShortcutScrollList.ReleaseElements();
		
		float to_items = 0;

		int index = 0;
		foreach (GachaGroupData group in groupList)
		{
			GameObject element_prefab = null;

			// Example: a type with value 2 uses prefab 2 when the list has at least 3 entries, and
			// prefab 0 otherwise; a null prefab skips the group.
			if ((int)group.GachaType < _GachaListElementPrefabs.Count)
			{
				element_prefab = _GachaListElementPrefabs[(int)group.GachaType];
			}
			else
			{
				element_prefab = _GachaListElementPrefabs[0];
			}
			
			if (element_prefab != null)
			{
				GameObject element_instance = Util.Instantiate(element_prefab, _MainScrollList.transform);
				
				if (element_instance != null)
				{
					element_instance.transform.localPosition = new Vector3(to_items, 0, 0);
					_ElementInstanceList.Add(element_instance);
					
					GachaListElement element = element_instance.GetComponent<GachaListElement>();
					_GachaListElements.Add(element);
					
					element.SetBaseParameter(gameObject, group.GroupID, group.ImgUrl, group.GaugeOn);
					
					to_items += element.Height;
					
					//メインスクロールの設定
					_MainScrollList.SetElement(element_instance, false);
				}
				
				GameObject button_instance = Util.Instantiate(_GachaListButtonPrefabs, _ShortcutScrollList.transform);
				
				if (button_instance != null)
				{
					button_instance.GetComponent<GachaShortcutButton>().Initialize(gameObject, "OnGachaChangeButtonDown", index, group.GachaType);
					_ButtonInstanceList.Add(button_instance);
					
					//ショートカットスクロールの設定
					_ShortcutScrollList.SetElement(button_instance, false);
				}
			}
			
			index++;
		}
	}
	
	/// <summary>
	/// Returns true only for a non-empty current list with the same group ids in the same order, so
	/// the first call always counts as different and builds the list.
	/// </summary>
	private bool IsSameListCheck(List<GachaGroupData> groupList)
	{
		if (_GachaListElements.Count > 0 && _GachaListElements.Count == groupList.Count)
		{
			for (int index = 0; index < groupList.Count; index++)
			{
				if (groupList[index].GroupID != _GachaListElements[index].GroupID)
				{
					return false;
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true when the banners were rebuilt. Each entry then fills the banner of its group:
	/// number_of_times 1 goes to the left side and any other value to the right. The gauge comes
	/// from the last entry matched; banners whose group id is 0 or below are never filled.
	/// </summary>
	private bool RefreshElements(Gachalist[] gacha_list)
	{
		print("RefreshElements : " + gacha_list.Length);
		List<GachaGroupData> groupList = ToGachaGroupList(gacha_list);
		bool general = false;
		
		if (IsSameListCheck(groupList) == false)
		{
			print("! not same create instance");
			CreateElementsInstance(groupList);
			general = true;
		}
		
		foreach (Gachalist gacha in gacha_list)
		{
			foreach(GachaListElement element in _GachaListElements)
			{
				if (element.GroupID > 0 && element.GroupID == gacha.group_id)
				{
					if (gacha.number_of_times == 1)
					{
						element.SetLeftParameter(gacha);
					}
					else
					{
						element.SetRightParameter(gacha);
					}
					element.SetGaugeParameter(gacha.gauge_now, gacha.gauge_max);
					break;
				}
			}
		}

		return general;
	}

	/// <summary>
	/// Named as the dialog's OK callback; it draws the banner and entry that the button handler
	/// stored before opening the dialog.
	/// </summary>
	private void OnPostGachaDialogOK()
	{
		PostGachaDraw(_ActiveGachaListElement, _ActiveGachaList);
	}
	
	/// <summary>
	/// Vel entries first ask for confirmation with message 10035, filled with cost, count and name;
	/// other cost types draw at once. The active fields are set before the dialog so the OK
	/// callback draws this entry.
	/// </summary>
	public void OnLeftGachaButtonDown(GachaListElement info)
	{
		if (info.LeftParam.use_type == GachaUseItemType.Vel)
		{
			_ActiveGachaListElement = info;
			_ActiveGachaList = info.LeftParam;

			int id = 10035;
			string useCount = info.LeftParam.use_count.ToString();
			string gachaCount = info.LeftParam.number_of_times.ToString();
			string gachaName = info.LeftParam.name;

			// 10035 : {UseCount}ベルを使用して、このガチャを{GachaCount}回引きますか？\n{GachaName}

			Dictionary<string, string> Keybook = new Dictionary<string, string> {
				{ "UseCount", useCount },
				{ "GachaCount", gachaCount },
				{ "GachaName", gachaName }
			};

			string contentText = MessageManager.GetMessage(id, Keybook);
			string subText = "";


			MessageDialog.Open(MessageManager.GetTitle(id), contentText, 0.15f, 
				           gameObject, "OnPostGachaDialogOK",
	                       subText);
		}
		else
		{
			PostGachaDraw(info, info.LeftParam);
		}
	}
	
	/// <summary>
	/// Mirrors OnLeftGachaButtonDown for the right entry, which holds counts other than 1.
	/// </summary>
	public void OnRightGachaButtonDown(GachaListElement info)
	{
		if (info.RightParam.use_type == GachaUseItemType.Vel)
		{
			_ActiveGachaListElement = info;
			_ActiveGachaList = info.RightParam;

			int id = 10035;
			string useCount = info.RightParam.use_count.ToString();
			string gachaCount = info.RightParam.number_of_times.ToString();
			string gachaName = info.RightParam.name;

			// 10035 : {UseCount}ベルを使用して、このガチャを{GachaCount}回引きますか？\n{GachaName}
		
			Dictionary<string, string> Keybook = new Dictionary<string, string> {
				{ "UseCount", useCount },
				{ "GachaCount", gachaCount },
				{ "GachaName", gachaName }
			};
			
			string contentText = MessageManager.GetMessage(id, Keybook);
			string subText = "";
			
			MessageDialog.Open(MessageManager.GetTitle(id), contentText, 0.15f, 
				           gameObject, "OnPostGachaDialogOK",
				           subText);
		}
		else
		{
			PostGachaDraw(info, info.RightParam);
		}
	}

	/// <summary>
	/// Opens only for a non-empty detail URL; the group id and rate URL are then stored on the web
	/// view manager.
	/// </summary>
	public void OnGachaInformationButtonDown(GachaListElement info)
	{
		string url = info.DetailUrl;
		if (url != null && url != string.Empty)
		{
			WebViewManager.Instance.OpenBrowser(gameObject, url, "ガチャ詳細", WebViewPanel.FooterType.Gacha);
			WebViewManager.Instance.GroupID = info.GroupID;
			WebViewManager.Instance._RateUrl = info.RateUrl;
		}
	}

	/// <summary>
	/// The effect's fade-out calls OnWaitingOneMore, and the lock ignores further taps until then.
	/// </summary>
	private void OnTapOneMore()
	{
		print("++ OnTapOneMore");

		if (_IsLock == false)
		{
			_GachaEffectView.FadeOut(gameObject, "OnWaitingOneMore");
			_IsLock = true;
		}
	}

	/// <summary>
	/// The current effect must be destroyed first, because OnFadeFinished builds one only when none
	/// exists.
	/// </summary>
	private void OnWaitingOneMore()
	{
		EndEffect();
		PostRetryGachaDraw();
		_IsLock = false;
	}

	/// <summary>
	/// The fade-out calls OnWaitingSpecialGacha, and the lock ignores further taps until then.
	/// </summary>
	private void OnTapSpecialGachaStart()
	{
		print("++ OnTapSpecialGachaStart");

		if (_IsLock == false)
		{
			_GachaEffectView.FadeOut(gameObject, "OnWaitingSpecialGacha");
			_IsLock = true;
		}
	}

	/// <summary>
	/// Releases the view's contents but keeps the instance, because OnGaugeGachaFadeFinished loads
	/// the same view again.
	/// </summary>
	private void OnWaitingSpecialGacha()
	{
		_GachaEffectView.Release();
		WaitingAnimation.instance.StartFade(gameObject, "OnGaugeGachaFadeFinished", 0.5f);
		_IsLock = false;
	}

	/// <summary>
	/// Shows only the gauge results, with a draw count of 1 and MaxRarity. Both gauge ends show the
	/// overflow past 100: an after value of 120 shows 20 to 20, so the bar stays still.
	/// </summary>
	public void OnGaugeGachaFadeFinished()
	{
		List<GachaResultListItem> results = new List<GachaResultListItem>();
		foreach(GachaResultListItem gacha in MenuGameData.GetInstance().PickupGachaResults)
		{
			if (gacha.GachaType == GachaResultType.Gauge)
			{
				results.Add(gacha);
			}
		}

		EffectRarities rarities = new EffectRarities();
		rarities.Calc(results);
		
		if (_IsOneMore == true)
		{
			_GachaEffectView.NextButtonType = NextGachaButtonType.OneMore;
		}
		else 
		{
			_GachaEffectView.NextButtonType = NextGachaButtonType.BackOnly;
		}
		foreach(GachaResultListItem gacha in results)
		{
			print("item : " + gacha.GachaType + "/" + gacha.PickUpID + "/" + gacha.ItemType);
		}

		_GachaEffectView.SetGaugeParameter(_AfterGaugePer-100f, _AfterGaugePer-100f, (_ActiveGachaList.gauge_max > 0));
		_GachaEffectView.Load(results, gameObject, 1, rarities.MaxRarity, rarities.Ball, rarities.Kanatoko, rarities.Bg);

		WaitingAnimation.instance.EndFade();
	}

	/// <summary>
	/// Returns to the list after an effect or a failed draw by restoring BGM, lists, background and
	/// camera and destroying the effect. OnBarracksGachaClick is called only when a JsonRpc
	/// instance exists, and the tutorial event fires last.
	/// </summary>
	private void OnBackPage()
	{
		print("OnBackPage");

		SoundManager.PlayBGM(SoundManager.SOUND_ID_BGM.BGM_119);
		WaitingAnimation.instance.EndFade();
		
		_MainScrollList.gameObject.SetActive(true);
		_ShortcutScrollList.gameObject.SetActive(true);

		MenuAsyncTransManager.UpdateElectricNoticeBoard(true);
		
		EndEffect();

		if(JsonRpc.instance != null)
		{
			_MyRoomTop.OnBarracksGachaClick();
		}

		_Background.gameObject.SetActive(true);
		_ViewCamera.gameObject.SetActive(true);
		
		TutorialController.instance.EventFire("GachaScrollPanel/OnBackPage");
	}

	/// <summary>
	/// Checked every frame so the collider always follows the web view's open state.
	/// </summary>
	private void Update()
	{
		//ウェブページを表示する場合はコライダーをOFFにする
		if(WebViewManager.Instance.IsOpen == true)
		{
			_boxCollider.enabled = false;
		}
		else
		{
			_boxCollider.enabled = true;
		}
	}
}
