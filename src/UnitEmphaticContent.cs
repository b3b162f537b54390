/*
 * A single enlarged unit panel built on UnitBaseContent and opened directly rather than by a list.
 * Each Open call releases the previous icon callback, records the ID and a receiver object, fills
 * the display and activates the GameObject. Clicks go to _MessageReceiver instead of the list
 * owner. The ID overload can also enable the limit-break button.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitEmphaticContent : UnitBaseContent
{
    [SerializeField]
    GameObject _LimitBreakButtonEnable;
    [SerializeField]
    GameObject _LimitBreakButtonDisable;

    GameObject _MessageReceiver;
    long _UnitID;

    #region Property

    public GameObject MessageReceiver { get { return _MessageReceiver; } set { _MessageReceiver = value; } }

    public long UnitID { get { return _UnitID; } }

    #endregion Property
    #region Function
    //---------------------------------------------------------------------------------------
    /// <summary>
    /// ユニットを詳細表示する.
    /// </summary>
    /// <param name="owner">メッセージを受けとるオブジェクト</param>
    /// <param name="unit_id">ユニット固有ID</param>
    /// <param name="isButton">ボタンを有効無効する</param>
    public void OpenEmphaticUnitContent(GameObject owner, long unit_id, bool isButton)
    {
        // Release comes first so an icon load started for the previously shown unit stops reaching
        // this panel.
        this.Release();

        _UnitID = unit_id;
        _MessageReceiver = owner;

        SetUnitStatus(unit_id);

        // The disabled button is always shown. The enabled one is set only when isButton is true
        // and the unit is found, and it is active when there is at least one limit-break material;
        // otherwise its state is left unchanged.
        if (_LimitBreakButtonEnable != null)
        {
            _LimitBreakButtonDisable.SetActive(true);
            if (isButton)
            {
                Unit unit = Player.SearchUnit(unit_id);
                if (unit != null)
                {
                    List<long> limitBreakMaterials = UnitManager.GetLimitBreakMaterialUnitIDs(unit);
                    bool isLimitBreakButton = (limitBreakMaterials.Count > 0);
                    _LimitBreakButtonEnable.SetActive(isLimitBreakButton);
                }
            }
        }
        this.gameObject.SetActive(true);
    }
    /// <summary>
    /// ユニットを詳細表示する.
    /// </summary>
    /// <param name="owner"></param>
    /// <param name="mstUnit">マスターDB基本データ</param>
    public void OpenEmphaticUnitContent(GameObject owner, MstUnit.Param mstUnit)
    {
        this.Release();

        // For this overload, UnitID holds the master ID rather than an owned unit's ID.
        _UnitID = mstUnit.id;
        _MessageReceiver = owner;

        SetUnitStatus(mstUnit);
        this.gameObject.SetActive(true);
    }

    //---------------------------------------------------------------------------------------
    public void Close()
    {
        // Close only releases the icon callback and shared counter; the GameObject stays active.
        this.Release();
    }

    /// <summary>
    /// [疑似Message]アイコンクリック.
    /// </summary>
    public override void OnContentIconClick()
    {
        // Sends to the receiver given at open time, not to a list owner, so m_Owner is not needed
        // here.
        if (_MessageReceiver != null)
        {
            _MessageReceiver.SendMessage("OnContentIconClick", this, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// [疑似Message]ユニット限界突破.
    /// </summary>
    public void OnUnitLimitBreakClick()
    {
        if (_MessageReceiver != null)
        {
            _MessageReceiver.SendMessage("OnUnitLimitBreakClick", this, SendMessageOptions.DontRequireReceiver);
        }
    }
    #endregion Function
}
