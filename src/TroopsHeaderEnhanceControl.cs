/*
 * Drives a header with three mode buttons for an enhance list: units, billets and equipments. The
 * selected mode is kept in the shared MenuGameData instance. SyncHeaderButton reads that mode and
 * ChangeIcon shows only the matching button. Each public handler stores a new mode, syncs the
 * buttons again and sends a message to _PivotView. Page-in also switches the menu background to
 * the Personal barrack type.
 */
using UnityEngine;

public class TroopsHeaderEnhanceControl : HeaderBaseControl
{
    [SerializeField] private MenuBackgroundController _Background;
    [SerializeField] private GameObject _PivotView;
    [SerializeField] private GameObject _UnitSelectBtn;
    [SerializeField] private GameObject _BilletSelectBtn;
    [SerializeField] private GameObject _EquipmentSelectBtn;
    [SerializeField] private int _BackgroundID = -1;

    public override void BeginPageIn(WinMoniker thisMoniker)
    {
        base.BeginPageIn(thisMoniker);
        SyncHeaderButton();
        _Background.NextBarrackType(MenuBackgroundController.BarrackType.Personal);
    }

    /// <summary>
    /// These are empty overrides that do not call base, so whatever HeaderBaseControl does in these
    /// steps does not run for this header.
    /// </summary>
    public override void BeginPageOut(WinMoniker thisMoniker)
    {
    }

    public override void EndPageOut(WinMoniker thisMoniker)
    {
    }

    void ChangeIcon(TroopsEnhanceListMode mode)
    {
        // Any button left unassigned is skipped, and a mode outside these three leaves the buttons
        // unchanged.
        if (mode == TroopsEnhanceListMode.Units)
        {
            if (_UnitSelectBtn != null)
                _UnitSelectBtn.SetActive(true);
            if (_BilletSelectBtn != null)
                _BilletSelectBtn.SetActive(false);
            if (_EquipmentSelectBtn != null)
                _EquipmentSelectBtn.SetActive(false);
        }
        else if (mode == TroopsEnhanceListMode.Billets)
        {
            if (_UnitSelectBtn != null)
                _UnitSelectBtn.SetActive(false);
            if (_BilletSelectBtn != null)
                _BilletSelectBtn.SetActive(true);
            if (_EquipmentSelectBtn != null)
                _EquipmentSelectBtn.SetActive(false);
        }
        else if (mode == TroopsEnhanceListMode.Equipments)
        {
            if (_UnitSelectBtn != null)
                _UnitSelectBtn.SetActive(false);
            if (_BilletSelectBtn != null)
                _BilletSelectBtn.SetActive(false);
            if (_EquipmentSelectBtn != null)
                _EquipmentSelectBtn.SetActive(true);
        }
    }

    void SyncHeaderButton()
    {
        // The mode is read from the shared instance instead of being passed in, so the buttons
        // match whatever was last stored there.
        if (MenuGameData.GetInstance().TroopsEnhanceSelect == TroopsEnhanceListMode.Units)
        {
            this.ChangeIcon(TroopsEnhanceListMode.Units);
        }
        else if (MenuGameData.GetInstance().TroopsEnhanceSelect == TroopsEnhanceListMode.Billets)
        {
            this.ChangeIcon(TroopsEnhanceListMode.Billets);
        }
        else if (MenuGameData.GetInstance().TroopsEnhanceSelect == TroopsEnhanceListMode.Equipments)
        {
            this.ChangeIcon(TroopsEnhanceListMode.Equipments);
        }
    }

    public void OnChangeUnitSelectMode()
    {
        MenuGameData.GetInstance().TroopsEnhanceSelect = TroopsEnhanceListMode.Units;
        SyncHeaderButton();
        // SendMessage is called with default options, so Unity logs an error if nothing on
        // _PivotView has an OnChangeTroopsSelectMode method.
        _PivotView.SendMessage("OnChangeTroopsSelectMode");
    }

    public void OnChangeBilletSelectMode()
    {
        MenuGameData.GetInstance().TroopsEnhanceSelect = TroopsEnhanceListMode.Billets;
        SyncHeaderButton();
        _PivotView.SendMessage("OnChangeTroopsSelectMode");
    }

    public void OnChangeEquipmentSelectMode()
    {
        MenuGameData.GetInstance().TroopsEnhanceSelect = TroopsEnhanceListMode.Equipments;
        SyncHeaderButton();
        _PivotView.SendMessage("OnChangeTroopsSelectMode");
    }
}
