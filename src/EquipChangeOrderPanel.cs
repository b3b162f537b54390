/*
 * Drives an equipment sort panel built from three lists of toggle elements: filter masks, sort
 * keys and sort orders. Callers read the combined enabled mask and the first enabled sort type and
 * order. The panel fades in and out with TweenAlpha. Each frame, if no sort type or no order is
 * enabled, it re-enables the last one recorded, so a selection always stays in place.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EquipChangeOrderPanel : SortOrderPanel {

	[SerializeField]
	private List<SortMaskEquipListElement> _MaskList;
	[SerializeField]
	private List<SortTypeElement> _SortList;
	[SerializeField]
	private List<SortOrderElement> _OrderList;

	public UIButton[] _ButtonList;
	/// <summary>
	/// Last enabled sort type and order, recorded each frame and used to restore a choice.
	/// </summary>
	SortType _SortType_LastSelect;
	SortOrder _OrderType_LastSelect;

	public List<SortMaskEquipListElement> MaskList { get { return _MaskList; } }
	public List<SortTypeElement> SortList { get { return _SortList; } }
	public List<SortOrderElement> OrderList { get { return _OrderList; } }

	/// <summary>
	/// Returns true if any element of the given type is enabled.
	/// </summary>
	public bool IsEnabled(SortMaskEquip mask)
	{
		foreach (SortMaskEquipListElement e in _MaskList)
		{
			if (e.Type == mask && e.IsEnabled())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// ORs together the Types of all enabled elements; if two flags A and B are enabled the result
	/// is A|B, and if none are enabled it is None.
	/// </summary>
	public SortMaskEquip GetMask()
	{
		SortMaskEquip mask = SortMaskEquip.None;

		foreach (SortMaskEquipListElement e in _MaskList)
		{
			if(e.IsEnabled())
			{
				mask |= e.Type;
			}
		}

		return mask;
	}

	/// <summary>
	/// The first enabled element in list order wins; returns None when none is enabled.
	/// </summary>
	public SortType GetSortType()
	{
		foreach (SortTypeElement e in _SortList)
		{
			if (e.IsEnabled())
			{
				return e.Type;
			}
		}

		return SortType.None;
	}

	public SortOrder GetSortOrder()
	{
		foreach (SortOrderElement e in _OrderList)
		{
			if (e.IsEnabled())
			{
				return e.Type;
			}
		}

		return SortOrder.None;
	}

	/// <summary>
	/// The starting sort is Level, while OnClearClicked selects Rarity.
	/// </summary>
	void Start()
	{
		foreach (SortTypeElement e in _SortList)
		{
			if (e.Type == SortType.Level)
			{
				e.SetEnabled(true);
			}
			else
			{
				e.SetEnabled(false);
			}
		}
	}

	public override void OpenPanel(GameObject owner)
	{
		_Owner = owner;
		this.gameObject.SetActive(true);

		TweenAlpha ta = TweenAlpha.Begin(this.gameObject, 0.25f, 1.0f);
		ta.from = 0;
	}

	/// <summary>
	/// Fades alpha from 1 to 0 over 0.25 seconds; the object stays active until OnCloseAnimationEnd
	/// runs.
	/// </summary>
	public override void ClosePanel()
	{
		TweenAlpha ta = TweenAlpha.Begin(this.gameObject, 0.25f, 0.0f);
		ta.from = 1;
		ta.eventReceiver = this.gameObject;	// フェードアウト後に閉じる
		ta.callWhenFinished = "OnCloseAnimationEnd";
	}

	/// <summary>
	/// Called by name through callWhenFinished once the fade-out ends.
	/// </summary>
	void OnCloseAnimationEnd()
	{
		this.gameObject.SetActive(false);
	}

	public override void OnClearClicked()
	{
		Debug.Log("OnClearClicked");
		foreach (SortMaskEquipListElement e in _MaskList)
		{
			e.Reset();
		}
		foreach (SortTypeElement e in _SortList)
		{
			e.Reset();
		}
		foreach (SortOrderElement e in _OrderList)
		{
			e.Reset();
		}

		// After the reset, selects Rarity with descending order.
		foreach (SortTypeElement e in _SortList)
		{
			e.SetEnabled(false);

			if (e.Type == SortType.Rarity)
			{
				e.SetEnabled(true);
			}
		}
		foreach (SortOrderElement e in _OrderList)
		{
			e.SetEnabled(false);

			if (e.Type == SortOrder.Desc)
			{
				e.SetEnabled(true);
			}
		}
	}

	/// <summary>
	/// Running both every frame means an emptied selection is restored on the next frame.
	/// </summary>
	public void Update () {
	
		SortTypeList_Update();
		SortOrderList_Update();
	}

	/// <summary>
	/// Returns true and records the first enabled type. If none is enabled, it re-enables the
	/// recorded type and returns false; before any record, that type is the enum's default value.
	/// </summary>
	public bool SortTypeList_Update()
	{
		foreach (SortTypeElement st in _SortList)
		{
			if (st.IsEnabled())
			{
				_SortType_LastSelect = st.Type;
				return true;
			}
		}

		//ボタン
		foreach (SortTypeElement st in _SortList)
		{
			if (st.Type == _SortType_LastSelect)
			{
				st.SetEnabled(true);
				return false;
			}
		}

		return false;
	}

	public bool SortOrderList_Update()
	{
		foreach (SortOrderElement so in _OrderList)
		{
			if (so.IsEnabled())
			{
				_OrderType_LastSelect = so.Type;
				return true;
			}
		}

		//ボタン
		foreach (SortOrderElement so in _OrderList)
		{
			if (so.Type == _OrderType_LastSelect)
			{
				so.SetEnabled(true);
				return false;
			}
		}
		return false;
	}



}
