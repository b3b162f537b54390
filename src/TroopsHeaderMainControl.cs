/*
 * Drives a header with a unit button and a billet button, and keeps the choice in
 * MenuGameData.TroopsUnitSelect. Each handler swaps the buttons, stores the mode, applies that
 * mode's configured background and notifies _PivotView. Page-in replays the stored mode through
 * the same handler.
 */
using UnityEngine;

public class TroopsHeaderMainControl : HeaderBaseControl
{
    [SerializeField] private MenuBackgroundController _MenuBackground;
    [SerializeField] private GameObject _PivotView;
    [SerializeField] private GameObject _UnitSelectBtn;
    [SerializeField] private GameObject _BilletSelectBtn;
    [SerializeField] private MenuBGType _UnitType = MenuBGType.None;
    [SerializeField] private MenuBGType _BilletType = MenuBGType.None;

    public override void BeginPageIn(WinMoniker thisMoniker)
    {
        base.BeginPageIn(thisMoniker);
        if (MenuGameData.GetInstance().TroopsUnitSelect == TroopsMainListMode.Units)
        {
            this.OnChangeUnitSelectMode();
        }
        else if (MenuGameData.GetInstance().TroopsUnitSelect == TroopsMainListMode.Billets)
        {
            this.OnChangeBilletSelectMode();
        }
    }

    /// <summary>
    /// These are empty overrides without base calls, so HeaderBaseControl's behaviour for these
    /// steps does not run here.
    /// </summary>
    public override void EndPageIn(WinMoniker thisMoniker)
    {
    }
    public override void BeginPageOut(WinMoniker thisMoniker)
    {
    }

    public override void EndPageOut(WinMoniker thisMoniker)
    {
    }

    void ChangeIcon(TroopsMainListMode mode)
    {
        if (mode == TroopsMainListMode.Units)
        {
            // There are no null checks here, so both buttons must be assigned in the inspector.
            _UnitSelectBtn.SetActive(true);
            _BilletSelectBtn.SetActive(false);
        }
        else if (mode == TroopsMainListMode.Billets)
        {
            _UnitSelectBtn.SetActive(false);
            _BilletSelectBtn.SetActive(true);
        }
    }
    void SetBackground(MenuBGType type)
    {
        // None is checked first. Any other value below 5 uses background 0, and larger values map
        // to a barrack type offset by 5; for example, 7 gives NextBarrackType(2).
        if (type == MenuBGType.None) { _MenuBackground.NextNormalType(); }
        else if ((int)type < 5) { _MenuBackground.NextBackground(0); }
        else { _MenuBackground.NextBarrackType((int)type - 5); }
    }

    public void OnChangeUnitSelectMode()
    {
        ChangeIcon(TroopsMainListMode.Units);
        // The mode is stored before the message goes out, so anything that reads TroopsUnitSelect
        // during the message already sees the new mode.
        MenuGameData.GetInstance().TroopsUnitSelect = TroopsMainListMode.Units;
        SetBackground(_UnitType);
        // DontRequireReceiver lets this run without an error even when _PivotView has no handler
        // for the message.
        _PivotView.SendMessage("OnChangeTroopsSelectMode", SendMessageOptions.DontRequireReceiver);
    }

    public void OnChangeBilletSelectMode()
    {
        ChangeIcon(TroopsMainListMode.Billets);
        MenuGameData.GetInstance().TroopsUnitSelect = TroopsMainListMode.Billets;
        SetBackground(_BilletType);
        _PivotView.SendMessage("OnChangeTroopsSelectMode", SendMessageOptions.DontRequireReceiver);
    }
}
