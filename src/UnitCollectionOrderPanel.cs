/*
 * Drives a panel of three toggle groups: unit-category masks, sort key and sort direction. It
 * turns their enabled states into the SortMaskUnit, SortType and SortOrder values a caller reads.
 * Start applies first-use defaults, OnClearClicked applies a different default set, and Update
 * runs every frame to stop any group staying empty by re-enabling the last recorded choice.
 * OpenPanel and ClosePanel fade the panel in and out, and the close ends through a string-named
 * callback that deactivates the object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UnitCollectionOrderPanel : SortOrderPanel
{
	/// <summary>
	/// Assigned in the Inspector; each list must be filled before Start runs, because Start applies
	/// defaults by walking them.
	/// </summary>
	[SerializeField]
	private List<SortMaskUnitElement> _MaskList;
	[SerializeField]
	private List<SortTypeElement> _SortList;
	[SerializeField]
	private List<SortOrderElement> _OrderList;
	/// <summary>
	/// Last type seen enabled in each group. The matching _Update method writes it and later uses
	/// it to restore a selection once the group has nothing enabled.
	/// </summary>
	private SortMaskUnit _MaskType_LastSelect;
	private SortType _SortType_LastSelect;
	private SortOrder _OrderType_LastSelect;
	public List<SortTypeElement> SortList
	{
		get
		{
			return _SortList;
		}
	}
	public List<SortMaskUnitElement> MaskList
	{
		get
		{
			return _MaskList;
		}
	}
	public List<SortOrderElement> OrderList
	{
		get
		{
			return _OrderList;
		}
	}
	/// <summary>
	/// True only when an element whose Type equals mask exactly is enabled, so a combined flag
	/// value will not match a single-flag element.
	/// </summary>
	public bool IsEnabled(SortMaskUnit mask)
	{
		SortMaskUnitElement element;
		using (var enumerator = _MaskList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				element = enumerator.Current;
				if((element.Type == mask) && element.IsEnabled())
				{
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// ORs together the Type of every enabled element. For example, Sword and Bow enabled give
	/// Sword|Bow, and nothing enabled gives SortMaskUnit.None, which CreateUnits treats as no
	/// filter.
	/// </summary>
	public SortMaskUnit GetMask()
	{
		SortMaskUnit mask = SortMaskUnit.None;
		SortMaskUnitElement element;
		using (var enumerator = _MaskList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				element = enumerator.Current;
				if(element.IsEnabled())
				{
					mask |= element.Type;
				}
			}
		}
		return mask;
	}

	/// <summary>
	/// Returns false only when all ten listed category bits are set in the current mask, and true
	/// when any one is missing. GetMask rebuilds the mask for each of the ten tests.
	/// </summary>
	public bool SortMaskNow()
	{
		if(((GetMask() & SortMaskUnit.Bow) > 0) && ((GetMask() & SortMaskUnit.Club) > 0) && ((GetMask() & SortMaskUnit.Knife) > 0) && ((GetMask() & SortMaskUnit.LongBow) > 0) && ((GetMask() & SortMaskUnit.LargeSword) > 0) && ((GetMask() & SortMaskUnit.Spear) > 0) && ((GetMask() & SortMaskUnit.Summon) > 0) && ((GetMask() & SortMaskUnit.Sword) > 0) && ((GetMask() & SortMaskUnit.Unique) > 0) && ((GetMask() & SortMaskUnit.Wand) > 0))
		{
		}
		else
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// The first enabled element in list order wins, so when several are enabled the earlier one
	/// decides; returns None when none are.
	/// </summary>
	public SortType GetSortType()
	{
		SortTypeElement element;
		using (var enumerator = _SortList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				element = enumerator.Current;
				if(element.IsEnabled())
				{
					return element.Type;
				}
			}
		}
		return SortType.None;
	}

	public SortOrder GetSortOrder()
	{
		SortOrderElement element;
		using (var enumerator = _OrderList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				element = enumerator.Current;
				if(element.IsEnabled())
				{
					return element.Type;
				}
			}
		}
		return SortOrder.None;
	}

	/// <summary>
	/// Unity calls this once before the first Update: every mask on, only ID as the key and only
	/// Asc as the order.
	/// </summary>
	private void Start()
	{
		SortMaskUnitElement maskElement;
		using (var maskEnumerator = _MaskList.GetEnumerator())
		{
			while (maskEnumerator.MoveNext())
			{
				maskElement = maskEnumerator.Current;
				maskElement.SetEnabled(true);
			}
		}
		SortTypeElement typeElement;
		using (var typeEnumerator = _SortList.GetEnumerator())
		{
			while (typeEnumerator.MoveNext())
			{
				typeElement = typeEnumerator.Current;
				if(typeElement.Type == SortType.ID)
				{
					typeElement.SetEnabled(true);
				}
				else
				{
					typeElement.SetEnabled(false);
				}
			}
		}
		SortOrderElement orderElement;
		using (var orderEnumerator = _OrderList.GetEnumerator())
		{
			while (orderEnumerator.MoveNext())
			{
				orderElement = orderEnumerator.Current;
				if(orderElement.Type == SortOrder.Asc)
				{
					orderElement.SetEnabled(true);
				}
				else
				{
					orderElement.SetEnabled(false);
				}
			}
		}
	}
	/// <summary>
	/// Stores the owner in the base field _Owner, activates the panel, then fades it in from fully
	/// transparent over 0.25 seconds.
	/// </summary>
	public override void OpenPanel(GameObject owner)
	{
		_Owner = owner;
		base.gameObject.SetActive(true);
		TweenAlpha tween = TweenAlpha.Begin(base.gameObject, 0.25f, 1f);
		tween.from = 0f;
	}
	public override void ClosePanel()
	{
		// The object stays active while it fades out. eventReceiver and callWhenFinished name
		// OnCloseAnimationEnd by string, so renaming that method silently stops the deactivation.
		TweenAlpha tween = TweenAlpha.Begin(base.gameObject, 0.25f, 0f);
		tween.from = 1f;
		tween.eventReceiver = base.gameObject;
		tween.callWhenFinished = "OnCloseAnimationEnd";
	}
	private void OnCloseAnimationEnd()
	{
		base.gameObject.SetActive(false);
	}
	/// <summary>
	/// Resets every element, then applies the clear defaults: all masks except Favorite, Rarity as
	/// the key and Desc as the order.
	/// </summary>
	public override void OnClearClicked()
	{
		Debug.Log("OnClearClicked");
		SortMaskUnitElement maskElement;
		using (var maskEnumerator = _MaskList.GetEnumerator())
		{
			while (maskEnumerator.MoveNext())
			{
				maskElement = maskEnumerator.Current;
				maskElement.Reset();
			}
		}
		SortTypeElement typeElement;
		using (var typeEnumerator = _SortList.GetEnumerator())
		{
			while (typeEnumerator.MoveNext())
			{
				typeElement = typeEnumerator.Current;
				typeElement.Reset();
			}
		}
		SortOrderElement orderElement;
		using (var orderEnumerator = _OrderList.GetEnumerator())
		{
			while (orderEnumerator.MoveNext())
			{
				orderElement = orderEnumerator.Current;
				orderElement.Reset();
			}
		}
		SortMaskUnitElement defaultMaskElement;
		using (var defaultMaskEnumerator = _MaskList.GetEnumerator())
		{
			while (defaultMaskEnumerator.MoveNext())
			{
				defaultMaskElement = defaultMaskEnumerator.Current;
				if(defaultMaskElement.Type == SortMaskUnit.Favorite)
				{
				}
				else
				{
					defaultMaskElement.SetEnabled(true);
				}
			}
		}
		SortTypeElement defaultTypeElement;
		using (var defaultTypeEnumerator = _SortList.GetEnumerator())
		{
			while (defaultTypeEnumerator.MoveNext())
			{
				defaultTypeElement = defaultTypeEnumerator.Current;
				// Only Rarity is switched on here; other key elements stay however Reset left
				// them.
				if(defaultTypeElement.Type == SortType.Rarity)
				{
					defaultTypeElement.SetEnabled(true);
				}
			}
		}
		SortOrderElement defaultOrderElement;
		using (var defaultOrderEnumerator = _OrderList.GetEnumerator())
		{
			while (defaultOrderEnumerator.MoveNext())
			{
				defaultOrderElement = defaultOrderEnumerator.Current;
				// Each order element is switched off before Desc is tested and switched on, so
				// Desc ends up the only enabled order.
				defaultOrderElement.SetEnabled(false);
				if(defaultOrderElement.Type == SortOrder.Desc)
				{
					defaultOrderElement.SetEnabled(true);
				}
			}
		}
	}

	/// <summary>
	/// Runs every frame. The three guards work independently, and their return values are discarded
	/// here.
	/// </summary>
	public void Update()
	{
		MaskList_Update();
		SortTypeList_Update();
		SortOrderList_Update();
	}

	/// <summary>
	/// While any non-Gun element is enabled, records the first such type and returns true.
	/// Otherwise it re-enables the element matching the last recorded type and returns false, so a
	/// Gun element enabled on its own does not count as a selection.
	/// </summary>
	public bool MaskList_Update()
	{
		SortMaskUnitElement element;
		using (var enumerator = _MaskList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				element = enumerator.Current;
				if(element.Type == SortMaskUnit.Gun)
				{
				}
				else
				{
					if(element.IsEnabled())
					{
						_MaskType_LastSelect = element.Type;
						return true;
					}
				}
			}
		}
		SortMaskUnitElement lastElement;
		using (var lastEnumerator = _MaskList.GetEnumerator())
		{
			while (lastEnumerator.MoveNext())
			{
				lastElement = lastEnumerator.Current;
				if(lastElement.Type == _MaskType_LastSelect)
				{
					lastElement.SetEnabled(true);
					return false;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Applies the same record-or-restore guard to the sort key list.
	/// </summary>
	public bool SortTypeList_Update()
	{
		SortTypeElement element;
		using (var enumerator = _SortList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				element = enumerator.Current;
				if(element.IsEnabled())
				{
					_SortType_LastSelect = element.Type;
					return true;
				}
			}
		}
		SortTypeElement lastElement;
		using (var lastEnumerator = _SortList.GetEnumerator())
		{
			while (lastEnumerator.MoveNext())
			{
				lastElement = lastEnumerator.Current;
				if(lastElement.Type == _SortType_LastSelect)
				{
					lastElement.SetEnabled(true);
					return false;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Applies the same record-or-restore guard to the sort direction list.
	/// </summary>
	public bool SortOrderList_Update()
	{
		SortOrderElement element;
		using (var enumerator = _OrderList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				element = enumerator.Current;
				if(element.IsEnabled())
				{
					_OrderType_LastSelect = element.Type;
					return true;
				}
			}
		}
		SortOrderElement lastElement;
		using (var lastEnumerator = _OrderList.GetEnumerator())
		{
			while (lastEnumerator.MoveNext())
			{
				lastElement = lastEnumerator.Current;
				if(lastElement.Type == _OrderType_LastSelect)
				{
					lastElement.SetEnabled(true);
					return false;
				}
			}
		}
		return false;
	}
}
