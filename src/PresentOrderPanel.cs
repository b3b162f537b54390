/*
 * Present-list sort window that holds item-reward mask toggles, sort-type toggles and order
 * toggles, and reads them back as one combined mask and a single order. Start and Clear switch on
 * every mask and the Desc order. Each frame, Update records the first enabled mask and order. When
 * a group has nothing enabled, Update switches the last recorded one back on, so once a choice is
 * recorded the user cannot empty that group. Opening and closing fade the panel's alpha over 0.25
 * seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class PresentOrderPanel : SortOrderPanel {
	[SerializeField]
	private List<SortMaskItemRewardElement> _MaskList;
	[SerializeField]
	private List<SortTypeElement> _SortList;
	[SerializeField]
	private List<SortOrderElement> _OrderList;
	
	/// <summary>
	/// The last enabled mask and order seen by the per-frame update, used to restore a group that
	/// has been switched fully off.
	/// </summary>
	private SortMaskItemReward _MaskType_LastSelect;
	private SortType _SortType_LastSelect;
	private SortOrder _OrderType_LastSelect;
	
	public List<SortMaskItemRewardElement> MaskList { get { return _MaskList; } }
	public List<SortTypeElement> SortList { get { return _SortList; } }
	public List<SortOrderElement> OrderList { get { return _OrderList; } }
	
	public bool IsEnabled(SortMaskItemReward mask) {
		foreach (var e in _MaskList) {
			if ((e.Type == mask) && (e.IsEnabled() == true)) {
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// ORs every enabled element's type; for example, enabled A and B give A|B, and none enabled
	/// gives None.
	/// </summary>
	public SortMaskItemReward GetMask() {
		SortMaskItemReward mask = SortMaskItemReward.None;
		foreach (var e in _MaskList) {
			if (e.IsEnabled()) {
				mask = mask|e.Type;
			}
		}
		return mask;
	}
	/// <summary>
	/// The first enabled order wins; None is returned when no order toggle is on.
	/// </summary>
	public SortOrder GetSortOrder() {
		foreach (var e in _OrderList) {
			if (e.IsEnabled()) {
				return e.Type;
			}
		}
		return SortOrder.None;
	}
	/// <summary>
	/// Switching everything off first means the result (all masks on, only Desc on) does not depend
	/// on the prefab's initial toggle states.
	/// </summary>
	private void Start() {
		foreach(var e in _MaskList) {
			e.SetEnabled(false);
		}
		foreach(var e in _OrderList) {
			e.SetEnabled(false);
		}

		foreach(var e in _MaskList) {
			e.SetEnabled(true);
		}
		foreach(var e in _OrderList) {
			if ( e.Type == SortOrder.Desc ) {
				e.SetEnabled(true);
			}
		}
	}
	public override void OpenPanel(GameObject owner) {
		_Owner = owner;
		this.gameObject.SetActive(true);
		TweenAlpha tween = TweenAlpha.Begin( this.gameObject, 0.25f, 1.0f);
		tween.from = 0.0f;
	}
	public override void ClosePanel() {
		TweenAlpha tween = TweenAlpha.Begin( this.gameObject, 0.25f, 0.0f);
		tween.from = 1.0f;
		// When the fade-out finishes, the tween calls OnCloseAnimationEnd by name, which
		// deactivates the panel.
		tween.eventReceiver = this.gameObject;
		tween.callWhenFinished = "OnCloseAnimationEnd";
	}
	private void OnCloseAnimationEnd() {
		this.gameObject.SetActive(false);
	}
	
	public override void OnClearClicked() {
		Debug.Log("OnClearClicked");
		foreach(var e in _MaskList) {
			e.Reset();
		}
		foreach(var e in _OrderList) {
			e.Reset();
		}

		foreach(var e in _MaskList) {
			e.SetEnabled(true);
		}
		foreach(var e in _OrderList) {
			if ( e.Type == SortOrder.Desc ) {
				e.SetEnabled(true);
			}
		}
	}

	public void Update() {
		MaskList_Update();
		SortOrderList_Update();
	}
	
	public bool MaskList_Update() {
		foreach (var e in _MaskList) {
			if (e.IsEnabled() == true) {
				_MaskType_LastSelect = e.Type;
				return true;
			}
		}
		foreach (var e in _MaskList) {
			if (e.Type == _MaskType_LastSelect) {
				e.SetEnabled(true);
				return false;
			}
		}
		return false;
	}
	
	public bool SortOrderList_Update() {
		foreach (var e in _OrderList) {
			if (e.IsEnabled() == true) {
				_OrderType_LastSelect = e.Type;
				return true;
			}
		}
		foreach (var e in _OrderList) {
			if (e.Type == _OrderType_LastSelect) {
				e.SetEnabled(true);
				return false;
			}
		}
		return false;
	}
}
