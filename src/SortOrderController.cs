/*
 * Spawns and positions a sort window prefab, then loads the saved sort settings for _SortMenuType
 * into the window's toggles. OpenPanel uses the second prefab when _SelectWindow is 2 and the
 * first prefab otherwise. It reuses the existing instance only if the selection is unchanged since
 * the last open. Opening arms a counter, so the next ten Update calls read the mask, order and
 * sort type from GameOptionManager. They push those values into the element lists of the panel
 * component that matches the menu type.
 */
using UnityEngine;
using System.Collections.Generic;

public class SortOrderController : MonoBehaviour {
	[SerializeField]
	private GameObject _PrefabSortWindow;
	/// <summary>
	/// The current window instance and its panel component are set together in OpenPanel and reused
	/// across opens.
	/// </summary>
	private GameObject _SortWindow;
	private SortOrderPanel _Window;

	[SerializeField]
	private GameObject _PrefabSortWindow2;

	[SerializeField]
	public int _SelectWindow = 0;

	[SerializeField]
	private Camera _CenteringCamera;

	private int _SelectWindow_Old = 0;

	public GameOption.SortMenuType _SortMenuType;

	/// <summary>
	/// Counts the remaining Update calls that reapply saved settings; OpenPanel sets it to 10 and
	/// it counts down to 0.
	/// </summary>
	private int _UpdateCounter;


	/// <summary>
	/// Repeating over several frames writes the saved state again after the new panel's own Start
	/// has run, because that Start can overwrite earlier values (PresentOrderPanel's Start turns on
	/// every mask and Desc).
	/// </summary>
	public void Update() {
		if (_UpdateCounter <= 0) {
			return;
		}

		_UpdateCounter--;
		switch ( _SortMenuType ) {
		case GameOption.SortMenuType.UnitList:
		case GameOption.SortMenuType.PartySelect:
		case GameOption.SortMenuType.BuildupUnit:
		case GameOption.SortMenuType.UnitEnhanceUnit:
			{
				// If the window lacks the panel type for this menu, the code logs and skips this
				// frame; the counter has already been decremented.
				if (_SortWindow.GetComponent<UnitListOrderPanel>() == null) {
					Debug.Log ("対応するコンポーネントがありません -> UnitListOrderPanel");
					return;
				}
				Set_MaskUnitElement (_SortWindow.GetComponent<UnitListOrderPanel> ().MaskList);
				Set_OrderElement (_SortWindow.GetComponent<UnitListOrderPanel> ().OrderList);
				Set_SortTypeElement (_SortWindow.GetComponent<UnitListOrderPanel> ().SortList);
			}
			break;
		case GameOption.SortMenuType.EquipList:
		case GameOption.SortMenuType.UnitEnhanceEquip:
		case GameOption.SortMenuType.EquipmentEnhance:
			{
				if (_SortWindow.GetComponent<EquipListOrderPanel>() == null) {
					Debug.Log ("対応するコンポーネントがありません -> EquipListOrderPanel");
					return;
				}
				Set_MaskEquipElement(_SortWindow.GetComponent<EquipListOrderPanel>().MaskList);
				Set_OrderElement(_SortWindow.GetComponent<EquipListOrderPanel>().OrderList);
				Set_SortTypeElement(_SortWindow.GetComponent<EquipListOrderPanel>().SortList);
				// UnitEnhanceEquip only turns compression off; the other equip menus turn on both
				// possession sort and compression.
				if (_SortMenuType != GameOption.SortMenuType.UnitEnhanceEquip)
				{
					_SortWindow.GetComponent<EquipListOrderPanel>().PossessionSort_Use(true);
					_SortWindow.GetComponent<EquipListOrderPanel>().Compression_Use(true);
				}
				else
				{
					_SortWindow.GetComponent<EquipListOrderPanel>().Compression_Use(false);
				}
			}
			break;
		case GameOption.SortMenuType.PresentList:
			{
				if (_SortWindow.GetComponent<PresentOrderPanel>() == null) {
					Debug.Log ("対応するコンポーネントがありません -> PresentOrderPanel");
					return;
				}
				Set_MaskItemRewardElement(_SortWindow.GetComponent<PresentOrderPanel>().MaskList);
				Set_OrderElement(_SortWindow.GetComponent<PresentOrderPanel>().OrderList);
				Set_SortTypeElement(_SortWindow.GetComponent<PresentOrderPanel>().SortList);
			}
			break;
		case GameOption.SortMenuType.UnitCollection:
			{
				if (_SortWindow.GetComponent<UnitCollectionOrderPanel>() == null) {
					Debug.Log ("対応するコンポーネントがありません -> UnitCollectionOrderPanel");
					return;
				}
				Set_MaskUnitElement(_SortWindow.GetComponent<UnitCollectionOrderPanel>().MaskList);
				Set_OrderElement(_SortWindow.GetComponent<UnitCollectionOrderPanel>().OrderList);
				Set_SortTypeElement(_SortWindow.GetComponent<UnitCollectionOrderPanel>().SortList);
			}
			break;
		case GameOption.SortMenuType.FittingRoom:
			{
				if (_SortWindow.GetComponent<EquipChangeOrderPanel>() == null) {
					Debug.Log ("対応するコンポーネントがありません -> EquipChangeOrderPanel");
					return;
				}
				Set_MaskEquipElement(_SortWindow.GetComponent<EquipChangeOrderPanel>().MaskList);
				Set_OrderElement(_SortWindow.GetComponent<EquipChangeOrderPanel>().OrderList);
				Set_SortTypeElement(_SortWindow.GetComponent<EquipChangeOrderPanel>().SortList);
			}
			break;
		case GameOption.SortMenuType.ItemList:
			break;
		case GameOption.SortMenuType.UnitLimitBreak:
			break;
		}
	}


	public void OpenPanel() {
		Debug.Log ("OpenPanel()");
		switch (_SelectWindow) {
		case 2:
			// On reuse, the existing window is reopened as it is and keeps its toggle state.
			if ((_SortWindow != null) && (_SelectWindow == _SelectWindow_Old)) {
				_Window.OpenPanel (this.gameObject);
			}
			else {
				if (_SortWindow != null) {
					Object.Destroy (_SortWindow);
				}
				_SortWindow = Instantiate (_PrefabSortWindow2);
				_Window = _SortWindow.GetComponent<SortOrderPanel> ();
				// A prefab with its own UIRoot stays at the scene root; any other window is
				// parented under this controller, so its local position and scale are relative to
				// the controller.
				if (! _Window.gameObject.GetComponent<UIRoot> ()) {
					_SortWindow.transform.parent = this.transform;
				}
				if (_CenteringCamera != null) {
					Vector3 pos = _CenteringCamera.WorldToViewportPoint(this.transform.position);
					// Keeps the controller's horizontal viewport position and depth but centres
					// the window vertically; for example, viewport (0.3, 0.8, 10) becomes (0.3,
					// 0.5, 10).
					pos.y = 0.5f;
					_SortWindow.transform.position = _CenteringCamera.ViewportToWorldPoint(pos);
				} else {
					_SortWindow.transform.localPosition = new Vector3 (0, -40, 0);
				}
				_SortWindow.transform.localScale = new Vector3 (1, 1, 1);
				_Window.OpenPanel (this.gameObject);
			}
			break;
		default:
			if ((_SortWindow != null) && (_SelectWindow == _SelectWindow_Old)) {
					_Window.OpenPanel (this.gameObject);
			}
			else {
				if (_SortWindow != null) {
						Object.Destroy (_SortWindow);
				}
				_SortWindow = Instantiate (_PrefabSortWindow);
				_Window = _SortWindow.GetComponent<SortOrderPanel> ();
				if (! _Window.gameObject.GetComponent<UIRoot> ()) {
					_SortWindow.transform.parent = this.transform;
				}
				if (_CenteringCamera != null) {
					Vector3 pos = _CenteringCamera.WorldToViewportPoint(this.transform.position);
					pos.y = 0.5f;
					_SortWindow.transform.position = _CenteringCamera.ViewportToWorldPoint(pos);
				} else {
						_SortWindow.transform.localPosition = new Vector3 (0, -40, 0);
				}
				_SortWindow.transform.localScale = new Vector3 (1, 1, 1);
				_Window.OpenPanel (this.gameObject);
			}
			break;
		}

		// Recorded after opening, so the next call can tell whether the same prefab is still
		// wanted.
		_SelectWindow_Old = _SelectWindow;

		_UpdateCounter = 10;

		Debug.Log ("sortMenuType[ " + _SortMenuType + " ]");
	}
	public void ClosePanel() {
		Debug.Log ("ClosePanel()");
		if (_SortWindow != null) {
			_Window.ClosePanel();
		}
	}
	/// <summary>
	/// Clears the reference as well as destroying the window, so the next OpenPanel creates a fresh
	/// window.
	/// </summary>
	public void Release() {
		if (_SortWindow != null) {
			Destroy (_SortWindow);
			_SortWindow = null;
		}
	}
	/// <summary>
	/// A window kept at the scene root is not a child of this controller, so it is destroyed
	/// explicitly along with it.
	/// </summary>
	private void OnDestroy() {
		Release ();
	}

	private void OnEnterOrderPanel() {}
	/// <summary>
	/// Receivers for the messages sent by SortOrderPanel's close and compression buttons.
	/// </summary>
	private void OnCloseOrderPanel() {
		ClosePanel();
	}
	private void OnCompressionOrderPanel() {
		ClosePanel();
	}
	/// <summary>
	/// A saved mask of -1 leaves the toggles unchanged; otherwise an element is on when its type
	/// shares a bit with the mask, for example mask 5 &amp; type 4 = 4 (on) and mask 5 &amp; type 2
	/// = 0 (off).
	/// </summary>
	private void Set_MaskUnitElement(List<SortMaskUnitElement> _list) {
		int sortMask = GameOptionManager.GetGameOption().GetSortMask(_SortMenuType);
		if (sortMask != -1) {
			foreach (var e in _list)
			{
				int typeMask = (int)e.Type;
				int result = sortMask & typeMask;
				if (result != 0){
					e.SetEnabled(true);
				}
				else {
					e.SetEnabled(false);
				}
			}
		}
	}
	private void Set_MaskEquipElement(List<SortMaskEquipListElement> _list) {
		int sortMask = GameOptionManager.GetGameOption().GetSortMask(_SortMenuType);
		if (sortMask != -1) {
			foreach (var e in _list)
			{
				int typeMask = (int)e.Type;
				int result = sortMask & typeMask;
				if (result != 0){
					e.SetEnabled(true);
				}
				else {
					e.SetEnabled(false);
				}
			}
		}
	}
	private void Set_MaskItemRewardElement(List<SortMaskItemRewardElement> _list) {
		int sortMask = GameOptionManager.GetGameOption().GetSortMask(_SortMenuType);
		if (sortMask != -1) {
			foreach (var e in _list)
			{
				int typeMask = (int)e.Type;
				int result = sortMask & typeMask;
				if (result != 0){
					e.SetEnabled(true);
				}
				else {
					e.SetEnabled(false);
				}
			}
		}
	}
	/// <summary>
	/// Every order toggle is switched off, then only the one exactly equal to the saved value is
	/// switched on; a value that matches none leaves all of them off, and -1 changes nothing.
	/// </summary>
	private void Set_OrderElement(List<SortOrderElement> _list) {
		int sortOrder = GameOptionManager.GetGameOption().GetSortOrder(_SortMenuType);
		if (sortOrder != -1) {
			foreach (var e in _list)
			{
				int order = (int)e.Type;
				e.SetEnabled(false);
				if ( sortOrder == order ) {
					e.SetEnabled(true);
				}
			}
		}
	}
	/// <summary>
	/// Uses the same exact-match rule as the order list.
	/// </summary>
	private void Set_SortTypeElement(List<SortTypeElement> _list) {
		int sortType = GameOptionManager.GetGameOption().GetSortType(_SortMenuType);
		if (sortType != -1) {
			foreach (var e in _list)
			{
				int type = (int)e.Type;
				e.SetEnabled(false);
				if (sortType == type)
				{
					e.SetEnabled(true);
				}
			}
		}
	}
}
