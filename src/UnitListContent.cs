/*
 * A row in a scrolling unit list that shows one owned unit. It shows plate sprites chosen by unit
 * type, a lock icon for protected units, and a check box backed by SelectionUnits. It also shows a
 * front or back face chosen by ContentViewMode, and an HP bar refreshed about once a second.
 * SetContent binds the row to an index and gets its unit ID through GetContentItem, which
 * subclasses override to read other ID lists. Icon and select clicks are passed by SendMessage to
 * the owning list view's message target.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitListContent : UnitBaseContent
{
	[SerializeField]
	protected ContentCheckBox	_CheckBox = null;
	[SerializeField]
	protected UILabel			_LblButton = null;

	[SerializeField]
	protected UISprite			_IconLock = null;

	[SerializeField]
	protected UISprite			_BackPlate = null;
	[SerializeField]
	protected UISprite			_SidePlate = null;
	[SerializeField]
	protected UISprite			_TopPlate = null;

	[SerializeField]
	protected UIDragCamera2Mask	_InvalidMask = null;

	[SerializeField]
	protected GameObject	_Front = null;
	[SerializeField]
	protected GameObject	_Back = null;

	[SerializeField]
	protected UnitEquipmentIcons	_EquipmentIcons	= null;



	/// <summary>
	/// _TimeSpan holds seconds accumulated since the last HP bar refresh, and _Now the realtime
	/// stamp of the previous Update; _Now stays at -1 until SetContent seeds it.
	/// </summary>
	private float _TimeSpan;
	private float _Now = -1f;
	/// <summary>
	/// Set by SetContent; Update does nothing until the row has been bound.
	/// </summary>
	private bool _IsActiveUnit;

	/// <summary>
	/// Worked out on each read from the current Index.
	/// </summary>
	public long UnitID
	{
		get { return GetContentItem(this.Index); }
	}

	public override void SetUnitStatus(long unit_id)
	{
		base.SetUnitStatus(unit_id);

		// 保護された傭兵はロック表示する
		Unit unit = Player.SearchUnit(unit_id);
		// _IconLock is optional, hence the null checks on both branches.
		if ((unit != null) && (unit.protect == (int)ProtectedUnitOrEquipmentStateKind.Unit_Protected))
		{
			if (_IconLock != null) {
				_IconLock.gameObject.SetActive (true);
			}
		}
		else
		{
			if (_IconLock != null) {
				_IconLock.gameObject.SetActive (false);
			}
		}

	}

	public override void SetUnitStatus(MstUnit.Param mstUnit) {

		// The plate family is picked by unit type: summon, material, or anything else. The side
		// plate uses the 00 variant without a check box and 02 with one, then resizes to the
		// sprite.
		if (mstUnit.type == UnitType.Summon) {
			if (_TopPlate != null) {
				_TopPlate.spriteName = "ui_plate_summon01";
			}
			if (_SidePlate != null) {
				if (_CheckBox == null) {
					_SidePlate.spriteName = "ui_plate_summon00";
				} else {
					_SidePlate.spriteName = "ui_plate_summon02";
				}
				_SidePlate.MakePixelPerfect();
			}
		} else if (mstUnit.type == UnitType.Material) {
			if (_TopPlate != null) {
				_TopPlate.spriteName = "ui_plate_mate01";
			}
			if (_SidePlate != null) {
				if (_CheckBox == null) {
					_SidePlate.spriteName = "ui_plate_mate00";
				} else {
					_SidePlate.spriteName = "ui_plate_mate02";
				}
				_SidePlate.MakePixelPerfect();
			}
		} else {
			if (_TopPlate != null) {
				_TopPlate.spriteName = "ui_plate_armyunit01";
			}
			if (_SidePlate != null) {
				if (_CheckBox == null) {
					_SidePlate.spriteName = "ui_plate_armyunit00";
				} else {
					_SidePlate.spriteName = "ui_plate_armyunit02";
				}
				_SidePlate.MakePixelPerfect();
			}
		}
		base.SetUnitStatus(mstUnit);
	}

	public override void SetContent(CameraListView owner, int index)
	{
		base.SetContent(owner, index);

		// Backdating _Now by two seconds makes the first Update add at least 2 to _TimeSpan, so
		// the HP bar refreshes on the first frame after binding instead of a second later.
		_Now = Time.realtimeSinceStartup - 2;

		_IsActiveUnit = true;
		long unit_id = GetContentItem(index);
		if (_CheckBox != null)
		{
			// Applying the current selection state again also calls Select on SelectionUnits, or
			// Unselect.
			SetCheckBox(SelectionUnits.IsSelected(unit_id));
		}

		if (_Front != null) {
			// ContentViewMode 0 shows the front face and 1 the back; equipment icons are built
			// only in mode 1.
			_Front.SetActive (MenuGameData.GetInstance().ContentViewMode == 0);
		}
		if (_Back != null) {
			_Back.SetActive (MenuGameData.GetInstance().ContentViewMode == 1);
		}

		if ((_EquipmentIcons != null) && (MenuGameData.GetInstance().ContentViewMode == 1)) {
			Unit unit = Player.SearchUnit (unit_id);
			_EquipmentIcons.Initialize (unit);
		}
	}

	public void ChangeCheckBox()
	{
		SetCheckBox(!SelectionUnits.IsSelected(GetContentItem(Index)));
	}

	public void SetMaskFilter(bool isActive)
	{
		if (_InvalidMask != null)
		{
			_InvalidMask.SetActive(isActive);
		}
	}

	public void SetCheckBox(bool isSelected)
	{
		long unit_id = GetContentItem(Index);
		// SelectionUnits is updated before the visuals, so selection changes even when the row has
		// no check box.
		if (isSelected)
		{
			SelectionUnits.Select(unit_id);
			if (_CheckBox != null)
			{
				_CheckBox.Activate(true);
				if (_DetailIcon != null)
				{
					_LblButton.text = "はずす";
				}
			}
		}
		else
		{
			SelectionUnits.Unselect(unit_id);
			if (_CheckBox != null)
			{
				_CheckBox.Activate(false);
				if (_DetailIcon != null)
				{
					_LblButton.text = "選択";
				}
			}
		}
	}

	private void Update()
	{
		if (_IsActiveUnit)
		{
			List<long> unitIDs = GetUnitIDs();
			if (unitIDs == null) return;

			float now = Time.realtimeSinceStartup;
			// Elapsed time is clamped at zero and added up. Once it reaches one second and Player
			// is initialized, the counter resets and the HP bar is recomputed.
			_TimeSpan += Mathf.Max(0, now - _Now);
			_Now = now;

			if (1f <= _TimeSpan && Player.initialized)
			{
				_TimeSpan = 0f;
				// Index must be inside the list from GetUnitIDs before the unit is fetched.
				if (unitIDs.Count > Index)
				{
					long unit_id = GetContentItem(Index);
					Unit unit = Player.SearchUnit((int)unit_id);
					if (unit != null)
					{
						int maxHp;
						int maxLevel;
						int limitBreakLevel;
						int clippedLevel;

						// maxHp comes from the unit's master ID and level, and Player.UnitHP gives
						// current HP against it. Their ratio fills the bar; e.g. 300 of 1200 HP
						// fills a quarter.
						PlayerUtils.UnitLevelCorrelatedParameters(unit.mst_id, unit.level, true, out maxLevel, out limitBreakLevel, out maxHp, out clippedLevel);
						int current_hp = Player.UnitHP(unit, maxHp);

						_LifeBar.fillAmount = (float)current_hp / (float)maxHp;
					}

				}
			}
		}
	}
		
	public override void OnContentIconClick()
	{
		if (Owner != null)
		{
			// With DontRequireReceiver, the click is dropped silently when the target has no
			// handler.
			Owner.MessageTarget.SendMessage("OnContentIconClick", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	public override void OnContentSelectClick()
	{
		if (Owner != null)
		{
			Owner.MessageTarget.SendMessage("OnContentSelectClick", this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
