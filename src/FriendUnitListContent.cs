/*-----------------------------------------------------------------
 * フレンドユニットリストの内容
 *-----------------------------------------------------------------*/
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// フレンドリストの内容.
/// </summary>
public class FriendUnitListContent : CameraListViewContent
{
    [SerializeField]
    private UILabel m_LblName;

    [SerializeField]
    private UIIcon m_IcnFace;

    [SerializeField]
    private UILabel _LblSkill;

    [SerializeField]
    private UILabel _LblButton;

    [SerializeField]
    private UnitResistGauges _ResistGauge; // 属性耐性ゲージ表示.

    [SerializeField]
    private StatusBaseParameters _StatusParams;

    [SerializeField]
    private UILabel m_Comment;

    [SerializeField]
    private ContentCheckBox _CheckBox;

    [SerializeField]
    private GameObject _FriendIcon;

    [SerializeField] 
    private UILabel m_Lbl_LastLoginTime;

    private CameraListView m_Owner;

    private int m_Index;

    /// <summary>
    /// 親に使われた判別値.
    /// </summary>
    public CameraListView Owner
    {
        get
        {
            return m_Owner;
        }
    }

    /// <summary>
    /// 親で判別に使われた値.
    /// </summary>
    public int Index
    {
        get
        {
            return m_Index;
        }
    }


    // 自己更新.
    void Update() {
        if( MenuGameData.GetInstance().PickupFriendlyForces.Count > 0 &&
            SelectionFriends.IsSelected(MenuGameData.GetInstance().PickupFriendlyForces[m_Index].id)) {
            SetCheckBox(true);
        } else {
            SetCheckBox(false);
        }
    }


    //======================================================================
    //    Member.
    //======================================================================

    /// <summary>
    /// フレンドリストの管理.
    /// </summary>
    protected virtual SelectionList SelectionFriends
    {
        // Reads SelectionFriendlyForces, which is the list that Update, SetCheckBox and
        // ChangeCheckBox read and write.
        get
        {
            return MenuGameData.GetInstance().SelectionFriendlyForces;
        }
    }

    private UIDragCamera2[] m_DragCamera2s;

    /// <summary>
    /// Object list holding the terrain effects, looked up by the names TerrainProper,
    /// TerrainProper_AuraMiniShine and TerrainProper_Aura.
    /// </summary>
    [SerializeField] private ObjectList _Effect;

    [SerializeField] private GameObject _SortieMask;// 出撃可能ユニットではないときのマスク
    [SerializeField] private UILabel _SortieLabel;// 出撃できないテキスト

    void Awake()
    {
        m_DragCamera2s = gameObject.GetComponentsInChildren<UIDragCamera2>();
    }

    /// <summary>
    /// Drops the icon reference and unlinks OnLoadIcon so a late icon load is not delivered to a
    /// destroyed row.
    /// </summary>
    void OnDestroy()
    {
        if (m_IcnFace != null)
        {
            m_IcnFace.IconDataRef = null;
        }
        IconManager.GetInstance().DelegateUnlink(OnLoadIcon);
    }

    /// <summary>
    /// コンテンツの内容設定.
    /// </summary>
    /// <param name="owner">親のCameraListView.</param>
    /// <param name="index">リスト番号.</param>
    public override void SetContent(CameraListView owner, int index)
    {
        // Owner and index are stored first because Update, SetCheckBox and the click handlers read
        // them later.
        m_Owner = owner;
        m_Index = index;
        for (int i = 0; m_DragCamera2s != null && i < m_DragCamera2s.Length; i++)
        {
            m_DragCamera2s[i].draggableCamera = owner.draggableCamera;
        }

        // With an empty pickup list nothing in the row changes; otherwise index is used directly
        // to read the entry.
        if (MenuGameData.GetInstance().PickupFriendlyForces.Count > 0)
        {
            FriendQuest friendQuest = MenuGameData.GetInstance().PickupFriendlyForces[index];
            FriendUnit friendUnit = friendQuest.leader_unit;
            if (friendUnit != null)
            {
                // Copies the friend's cloths into Cloth objects, plus a parallel list of their
                // levels, for the UnitManager stat calls below.
                List<Cloth> clothList = new List<Cloth>();
                List<int> clothLevelList = new List<int>();
                foreach (FriendCloth friendCloth in friendUnit.cloths)
                {
                    Cloth cloth = new Cloth();
                    cloth.mst_id = friendCloth.mst_id;
                    cloth.level = friendCloth.level;
                    clothList.Add(cloth);
                    clothLevelList.Add(cloth.level);
                }
                // The master parameters give the skill id and the data for the resist gauge.
                MstUnit.Param param = MstUnit.instance.Search(friendUnit.mst_id);

                m_LblName.text = friendQuest.name;
                {
                    MstSkill.Param skillParam = MstSkill.instance.Search(param.skill);
                    if (skillParam != null && _LblSkill != null)
                    {
                        _LblSkill.text = skillParam.skillName;
                    }
                    else
                    {
                        _LblSkill.text = string.Empty;
                    }
                    {
                        // A missing weapon counts as id 0 and level 0 in every stat call.
                        int weapon = friendUnit.weapon == null ? 0 : friendUnit.weapon.mst_id;
                        int lbWeapon = friendUnit.weapon == null ? 0 : friendUnit.weapon.level;
                        _StatusParams.Attack = UnitManager.GetAttack(friendUnit.mst_id, friendUnit.level, weapon, lbWeapon, clothList).ToString();
                        _StatusParams.Defense = UnitManager.GetDefense(friendUnit.mst_id, weapon, clothList).ToString();
                        // A friend_flag of 1 shows the cost as 0 with the colour tag FFFF00
                        // instead of the computed cost.
                        _StatusParams.Cost = ((friendQuest.friend_flag == 1) ? "[FFFF00]0" : UnitManager.GetCost(
                                                                                                 friendUnit.mst_id,
                                                                                                 weapon,
                                                                                                 lbWeapon,
                                                                                                 clothList,
                                                                                                 clothLevelList).ToString());
                        _StatusParams.Hp = UnitManager.GetMaxHp(friendUnit.mst_id, friendUnit.level).ToString();
                        _StatusParams.Level = friendUnit.level.ToString();
                    }

                    m_Comment.text = friendQuest.comment;
                    if (_FriendIcon != null)
                    {
                        _FriendIcon.SetActive(friendQuest.friend_flag == 1);
                    }
                    if (_ResistGauge != null)
                    {
                        _ResistGauge.SetGaugeParameter(param);
                    }
                    if (_CheckBox != null)
                    {
                        // The checkbox starts out matching whether this entry's id is already in
                        // the selection list.
                        _CheckBox.Activate(SelectionFriends.IsSelected(friendQuest.id));
                    }
                }

                m_IcnFace.IconData = IconManager.GetInstance().m_EmptyUnitIcon;
                // The empty unit icon shows until OnLoadIcon receives the loaded one.
                IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(friendUnit.mst_id), "friend", OnLoadIcon);
                {
                    string strLastLoginTime = PlayerUtils.DifferenceTimeString(friendQuest.logged_in_at, System.DateTimeOffset.UtcNow);
                    m_Lbl_LastLoginTime.text = "最終：" + strLastLoginTime;
                    m_Lbl_LastLoginTime.gameObject.SetActive(true);
                    // The login label is shown and then hidden again whenever the difference text
                    // contains 日, so it stays visible only when the text does not contain 日.
                    if (strLastLoginTime.IndexOf("日") >= 0)
                    {
                        m_Lbl_LastLoginTime.gameObject.SetActive(false);
                    }
                }
            }
            // Effects are hidden on every fill and turned on again only for entries with a leader
            // unit.
            EffectInit();
            if (friendUnit != null)
            {
                // The entry is converted to a Friend because EffectUpdate, StageLimitMask_Update
                // and the UnitManager map check all take a Friend.
                Friend friend = AdvancePartySelectView.FriendQuestToFriend(friendQuest);
                EffectUpdate(friend);
                StageLimitMask_Update(friend);
            }
        }
    }

    /// <summary>
    /// Flips this entry's selection: a selected entry is unselected, and the other way round.
    /// </summary>
    public void ChangeCheckBox()
    {
        SetCheckBox(!SelectionFriends.IsSelected(MenuGameData.GetInstance().PickupFriendlyForces[m_Index].id));
    }
    /// <summary>
    /// Writes the choice into the shared selection list before redrawing the checkbox. The button
    /// label becomes はずす when selected and 選択 otherwise, and it changes only when a checkbox
    /// exists. With an empty pickup list the id written is 0.
    /// </summary>
    public void SetCheckBox(bool isSelected)
    {
        long id = MenuGameData.GetInstance().PickupFriendlyForces.Count <= 0 ?
                      0 : MenuGameData.GetInstance().PickupFriendlyForces[m_Index].id;

        if (isSelected)
        {
            SelectionFriends.Select(id);
            if (_CheckBox != null)
            {
                _CheckBox.Activate(true);
                _LblButton.text = "はずす";
            }
        }
        else
        {
            SelectionFriends.Unselect(id);
            if (_CheckBox != null)
            {
                _CheckBox.Activate(false);
                _LblButton.text = "選択";
            }
        }
    }

    private void OnLoadIcon(IconDataRef icon)
    {
        if (icon != null)
        {
            // Sets frame index 3 on the loaded icon's data before it is shown.
            icon.Data.FrameIndex = 3;
            m_IcnFace.IconDataRef = icon;
        }
    }

    public void OnContentIconClick()
    {
        if (m_Owner != null)
        {
            m_Owner.MessageTarget.SendMessage("OnContentIconClick", this, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void OnContentSelectClick()
    {
        if (m_Owner != null)
        {
            m_Owner.MessageTarget.SendMessage("OnContentSelectClick", this, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// A click on the row background is treated as a select click.
    /// </summary>
    public void OnBaseClick()
    {
        OnContentSelectClick();
    }

    /// <summary>
    /// エフェクト初期化.
    /// </summary>
    private void EffectInit()
    {
        _Effect.SetActiveALL(false);
    }
    /// <summary>
    /// エフェクト更新.
    /// </summary>
    /// <param name="friend">Friend.</param>
    private void EffectUpdate(Friend friend)
    {
        if (friend == null)
        {
            EffectInit();
            Debug.Log("Friend null");
        }
        // オブジェクトリストのkey テラインパラパー
        string propaTerrain = "TerrainProper";

        // オブジェクトリストのkey テラインパラパーシャイン
        string propaTerrainShine = "TerrainProper_AuraMiniShine";

        FriendUnit friendUnit = friend.leader_unit;
        List<Cloth> clothList = new List<Cloth>();
        foreach (FriendCloth friendCloth in friendUnit.cloths)
        {
            Cloth cloth = new Cloth();
            cloth.mst_id = friendCloth.mst_id;
            cloth.level = friendCloth.level;
            clothList.Add(cloth);
        }

        MstUnit.Param param = MstUnit.instance.Search(friendUnit.mst_id);
        int weapon = (friendUnit.weapon == null) ? 0 : friendUnit.weapon.mst_id;//限界突破ステータスが反映された武器

        _Effect.GetGameObject(propaTerrain).SetActive(false);
        _Effect.GetGameObject(propaTerrainShine).SetActive(false);

        // A SelectStage of 0 or less counts as no stage, and the aura then stays as EffectInit
        // left it.
        if (MenuGameData.GetInstance().SelectStage <= 0)
        {
            Debug.Log("ステージの選択情報がないです");
            return;
        }

        int col = UnitManager.GetFriendUnit_MapReasonable(friend, MenuGameData.GetInstance().SelectStage);
        switch (UnitManager.Get_MapReasonableResult(col))
        {
            case -1:
                _Effect.GetGameObject(propaTerrain).SetActive(true);
                break;
            case 1:
                _Effect.GetGameObject(propaTerrainShine).SetActive(true);
                break;
        }
        // オブジェクトリストのkey テラインパラパーオーラ
        string propaTerrainAura = "TerrainProper_Aura";

        // The aura turns on if the unit, its weapon or any cloth has an event ability for the
        // stage. The checks run in that order and stop at the first match.
        _Effect.GetGameObject(propaTerrainAura).SetActive(false);

        int stageID = MenuGameData.GetInstance().SelectStage;

        // ユニット
        if (UnitManager.IsEventAbilityCheck(EventAbilityType.Unit, friendUnit.mst_id, stageID))
        {
            _Effect.GetGameObject(propaTerrainAura).SetActive(true);
            return;
        }

        // 武器
        if (UnitManager.IsEventAbilityCheck(EventAbilityType.Weapon, weapon, stageID))
        {
            _Effect.GetGameObject(propaTerrainAura).SetActive(true);
            return;
        }

        // アバター
        foreach (var elem in clothList)
        {
            if (UnitManager.IsEventAbilityCheck(EventAbilityType.Avatar, elem.mst_id, stageID))
            {
                _Effect.GetGameObject(propaTerrainAura).SetActive(true);
                return;
            }
        }
    }


    /// <summary>
    /// Turns the stage entry result into the mask and label. 0 and 6 hide both, and 1 shows only
    /// the mask. 2 through 5 show the mask with the matching restriction text. Any other result
    /// leaves both as they were.
    /// </summary>
    private void StageLimitMask_Update(Friend friend)
    {
        // Both objects are needed; without either, a warning is logged and nothing changes.
        if (_SortieMask == null || _SortieLabel == null)
        {
            Debug.LogWarning("noObject");
            return;
        }

        FriendUnit fUnit = friend.leader_unit;
        int mstID = fUnit.mst_id;
        FriendWeapon fw = fUnit.weapon;
        // A friend without a weapon is checked with weapon id 0.
        int fWeaponMstID = 0;
        if (fw != null)
        {
            fWeaponMstID = fw.mst_id;
        }

        int stageID = MenuGameData.GetInstance().SelectStage;

        int stageEntryCheckResult = UnitManager.IsStageEntryCheck(stageID, mstID, fWeaponMstID);
        switch (stageEntryCheckResult)
        {
            case 0:// エントリー可能
                _SortieMask.SetActive(false);
                _SortieLabel.gameObject.SetActive(false);
                break;
            case 1: // エントリー不可能
                _SortieMask.SetActive(true);
                _SortieLabel.gameObject.SetActive(false);
                break;
            case 2: // ユニット制限
                _SortieMask.SetActive(true);
                _SortieLabel.gameObject.SetActive(true);
                _SortieLabel.text = "ユニット制限";
                break;
            case 3: // 性別制限
                _SortieMask.SetActive(true);
                _SortieLabel.gameObject.SetActive(true);
                _SortieLabel.text = "性別制限";
                break;
            case 4:// 攻撃タイプ制限
                _SortieMask.SetActive(true);
                _SortieLabel.gameObject.SetActive(true);
                _SortieLabel.text = "攻撃タイプ制限";
                break;
            case 5:// 装備制限
                _SortieMask.SetActive(true);
                _SortieLabel.gameObject.SetActive(true);
                _SortieLabel.text = "装備制限";
                break;
            case 6://選択
                _SortieMask.SetActive(false);
                _SortieLabel.gameObject.SetActive(false);
                break;
        }
    }
}
