/*
 * Base list row that shows one unit. SetContent stores the owning list and index, points child
 * drag components at the owner's draggable camera, and turns the index into a unit ID through the
 * overridable GetContentItem. It then fills labels, stats, the resist gauge, the leader mark and
 * the face icon. The unit-ID overload of SetUnitStatus first calls the master-data overload and
 * then overwrites the stats with values computed for the owned unit. Face icons arrive through
 * IconManager callbacks, which Release unlinks on destroy.
 */
using UnityEngine;

using System.Collections.Generic;

public class UnitBaseContent : CameraListViewContent
{
    [SerializeField]
    protected UILabel _LblName;
    [SerializeField]
    protected UILabel _LblNameTitle;
    [SerializeField]
    protected UILabel _LblComment;
    [SerializeField]
    protected UIIcon _IcnFace;
    [SerializeField]
    protected UISprite _LifeBar;
    [SerializeField]
    protected UISprite _LeaderIcon;

    [SerializeField]
    protected UnitResistGauges _ResistGauge;
    [SerializeField]
    protected TweenAlpha _DetailIcon;

    [SerializeField]
    protected StatusBaseParameters _BaseParams;

    CameraListView m_Owner;
    int m_Index;
    UIDragCamera2[] m_DragCamera2s;
    UIWidget[] m_UIWidgets;

    /// <summary>
    /// UnitBaseContentが生成されたカウント(コンテンツ全部の出現時間を短縮するために使用)
    /// </summary>
    static int _ContentCount = 0;

	/////////////////////////////

    public CameraListView Owner
    {
        get { return this.m_Owner; }
    }

    public int Index
    {
        get { return m_Index; }
    }

    public StatusBaseParameters BaseParams { get { return _BaseParams; } }

    /// ///////////////////////////////////////////
    void Awake()
    {
        //複数カメラドラッグ移動に対応
        m_DragCamera2s = this.gameObject.GetComponentsInChildren<UIDragCamera2>();

        //ターゲット先登録
        {
            // Widgets carrying a UIButton are left out, so DelpthOffset never moves buttons; the
            // colour and depth lists are filled but not kept.
            List<UIWidget> lstWidgets = new List<UIWidget>();
            List<Color> lstWidgetColor = new List<Color>();
            List<int> lstWidgetDepth = new List<int>();

            UIWidget[] wigets = this.gameObject.GetComponentsInChildren<UIWidget>();
            foreach (UIWidget widget in wigets)
            {
                if (null == widget.GetComponent<UIButton>())
                {
                    lstWidgets.Add(widget);
                    lstWidgetColor.Add(widget.color);
                    lstWidgetDepth.Add(widget.depth);
                }
            }
            m_UIWidgets = lstWidgets.ToArray();
        }
    }

    protected virtual void OnDestroy()
    {
        Release();
    }
    /// <summary>
    /// 奥行データの再設定便利機能
    /// </summary>
    /// <param name="d"></param>
    public void DelpthOffset(int d)
    {
        //奥行き変更
        for (int i = 0; i < m_UIWidgets.Length; i++)
        {
            // Offsets add up over calls: depth 5 after two calls with 3 becomes 11.
            m_UIWidgets[i].depth = m_UIWidgets[i].depth + d;
        }
    }
    protected virtual List<long> GetUnitIDs()
    {
        return MenuGameData.GetInstance().UnitIDs;
    }
    protected virtual long GetContentItem(int index)
    {
        return MenuGameData.GetInstance().UnitIDs[index];
    }
    protected virtual SelectionList SelectionUnits { get { return MenuGameData.GetInstance().SelectionUnits; } }
    //コンテンツセット
    public override void SetContent(CameraListView owner, int index)
    {
        // The owner must be stored before InitWidgets, which reads m_Owner.draggableCamera.
        m_Owner = owner;
        m_Index = index;

        InitWidgets();

        long unitId = this.GetContentItem(index);
        this.SetUnitStatus((int)unitId);

        if (_DetailIcon != null)
        {
            // The count is checked and raised together, so rows six and later lose the detail icon
            // until some Release resets the shared count.
            if (_ContentCount < 5)
            {
                _DetailIcon.gameObject.SetActive(true);
                _DetailIcon.enabled = true;
                _DetailIcon.ResetToBeginning();
                _ContentCount++;
            }
            else
            {
                _DetailIcon.gameObject.SetActive(false);
            }
        }
    }

    protected void Release()
    {
        //コンテンツカウント数を初期化
        _ContentCount = 0;

        if (_IcnFace != null)
        {
            _IcnFace.IconDataRef = null;
        }
        if (IconManager.GetInstance() != null)
        {
            // Unlinks this row's icon callback so that a pending load stops reaching it after
            // release.
            IconManager.GetInstance().DelegateUnlink(OnLoadIcon);
        }
    }

    /// <summary>
    /// 各ユニットの情報を更新します。
    /// </summary>
    /// <param name="unit_id">ユニット固有ID</param>
    public virtual void SetUnitStatus(long unit_id)
    {
        Unit unit = Player.SearchUnit(unit_id);
        if (unit != null)
        {
            //名前
            MstUnit.Param mstUnit = MstUnit.instance.Search(unit.mst_id);
            if (mstUnit == null)
            {
                Debug.LogError ("該当IDのユニット情報がありません(mst_units):ID=" + unit.mst_id);
                return;
            }

            // The master overload fills the name, base stats and resist gauge first; the lines
            // below replace those stats with UnitManager values for this unit.
            SetUnitStatus(mstUnit);

            if (_BaseParams != null)
            {
                _BaseParams.Attack = UnitManager.GetAttack(unit).ToString();
                _BaseParams.Defense = UnitManager.GetDefense(unit).ToString();
                _BaseParams.Hp = UnitManager.GetMaxHp(unit.mst_id, unit.level).ToString();
                _BaseParams.Cost = UnitManager.GetCost(unit).ToString();
                _BaseParams.Level = unit.level.ToString();
                _BaseParams.MaxLevel = UnitManager.GetMaxLevel(unit).ToString();
            }

            if (_ResistGauge != null)
            {
                _ResistGauge.SetGaugeParameter(unit);
            }

            // スキル説明
            MstSkill.Param mstSkill = MstSkill.instance.Search(mstUnit.skill);
            //テキスト
            if (_LblComment != null)
            {
                _LblComment.text = mstSkill == null ? string.Empty : mstSkill.skillName;
                // Material units show the lvMax text from MstUnitText in place of the skill name.
                if (mstUnit.type == UnitType.Material)
                {
                    MstUnitText.Param unitText = MstUnitText.instance.Search(mstUnit.id);
                    _LblComment.text = unitText.lvMax;
                }
            }

            if (_LeaderIcon != null)
            {
                // Shown only when this unit's ID equals the player's leader_unit_id.
                _LeaderIcon.gameObject.SetActive(Player.user.leader_unit_id == unit.id);
            }
        }
    }

    public virtual void SetUnitStatus(MstUnit.Param mstUnit)
    {
        //名前タイトル
        _LblNameTitle.text = mstUnit.title;
        //名前
        _LblName.text = mstUnit.name;

        //スキル
        MstSkill.Param skill = MstSkill.instance.Search(mstUnit.skill);
        //テキスト
        if (_LblComment != null)
        {
            _LblComment.text = skill == null ? string.Empty : skill.skillName;
            if (mstUnit.type == UnitType.Material)
            {
                MstUnitText.Param unitText = MstUnitText.instance.Search(mstUnit.id);
                _LblComment.text = unitText.lvMax;
            }
        }

        if (_BaseParams != null)
        {
            _BaseParams.Hp = mstUnit.hp.ToString();
            _BaseParams.Attack = mstUnit.attack.ToString();
            // Defense is always shown as 0 when only master data is available.
            _BaseParams.Defense = 0.ToString();
            _BaseParams.Cost = mstUnit.cost.ToString();
            _BaseParams.MaxLevel = UnitManager.GetMaxLevel(mstUnit.rarity).ToString();
        }

        if (_ResistGauge != null)
        {
            _ResistGauge.SetGaugeParameter(mstUnit);
        }

        //顔画像
        if (_IcnFace != null)
        {
            // Shows the placeholder and drops any earlier icon reference before the new load is
            // requested.
            _IcnFace.IconData = IconManager.GetInstance().m_EmptyUnitIcon;
            _IcnFace.IconDataRef = null;
        }

        IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(mstUnit.id), string.Empty, OnLoadIcon);
    }


    public void InitWidgets()
    {
        //ドラッグパネル
        for (int i = 0; i < (m_DragCamera2s == null ? 0 : m_DragCamera2s.Length); i++)
        {
            m_DragCamera2s[i].draggableCamera = m_Owner.draggableCamera;
        }
    }

    void OnLoadIcon(IconDataRef icon)
    {
        if (icon != null)
        {
            // Calls SetFaceOnly(false) on the loaded icon data before it is assigned to the face
            // icon.
            icon.Data.SetFaceOnly(false);
            if (_IcnFace != null)
            {
                _IcnFace.IconDataRef = icon;
            }
        }
    }

    public virtual void OnContentSelectClick()
    {
        if (m_Owner != null)
        {
            // Forwards the click with this row as the argument; DontRequireReceiver means a target
            // without the method raises no error.
            m_Owner.MessageTarget.SendMessage("OnContentSelectClick", this, SendMessageOptions.DontRequireReceiver);
        }
    }

    public virtual void OnContentIconClick()
    {
        if (m_Owner != null)
        {
            m_Owner.MessageTarget.SendMessage("OnContentIconClick", this, SendMessageOptions.DontRequireReceiver);
        }
    }

}
