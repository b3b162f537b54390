/*
 * Drives the party selection page shown before a stage starts, using the stage chosen in
 * MenuGameData. BeginPageIn builds the party scroll list and registers OnChangeCurrent on it. It
 * then runs Init, which reads the stage's unit limits and team type, sizes the starter arrays,
 * restores the saved team and sets title, footers, cost views and auto-select checkboxes by map
 * type. Scrolling stores the new party number and reloads the team through TeamInit. The two
 * checkbox handlers flip the stored game options and show one balloon at a time.
 */
using System.Collections.Generic;

public class AdvanceMapSelectView : SubPageContent
{
  [UnityEngine.SerializeField]
  private MyRoomTop _MyRoomTop;
  [UnityEngine.SerializeField]
  private ActiveCostIndicator _ActiveCost;
  [UnityEngine.SerializeField]
  private PartySelectScrollPanel _PartyScrollPanel;
  [UnityEngine.SerializeField]
  private UILabel _PartyLabel;
  [UnityEngine.SerializeField]
  private UILabel _SummonLabel;
  [UnityEngine.SerializeField]
  private UnityEngine.GameObject _PartyRecovery;
  [UnityEngine.SerializeField]
  private UnityEngine.GameObject _TroopsFooter;
  [UnityEngine.SerializeField]
  private UnityEngine.GameObject _PartyFooter;
  [UnityEngine.SerializeField]
  private PartyRank _PartyRank;
  [UnityEngine.SerializeField]
  private UILabel _TeamLabel;
  [UnityEngine.SerializeField]
  private UILabel _TitleLabel;
  [UnityEngine.SerializeField]
  private UnityEngine.GameObject _TeamSelect;
  /// <summary>
  /// Team type of the stage last read by Init or a Check method; 0 until then. Used as the key into
  /// TeamHistoris.
  /// </summary>
  private int m_TeamType;
  private int _MaxFriendUnit;
  /// <summary>
  /// Starting value only; Init replaces it with the stage's limit before any starter array is
  /// sized.
  /// </summary>
  private int _MaxPlayerUnit = 5;
  private WinMoniker _ThisMoniker;
  [UnityEngine.SerializeField]
  private UnityEngine.GameObject _CostViewParent;
  [UnityEngine.SerializeField]
  private UnityEngine.GameObject _FreeCostViewParent;
  [UnityEngine.SerializeField]
  private UnityEngine.GameObject _UnitRecoveryButton;
  [UnityEngine.SerializeField]
  private UICheckBox _FriendAutoSelectCheckBox;
  [UnityEngine.SerializeField]
  private AutoBallooon _FriendAutoSeletctBalloon;
  [UnityEngine.SerializeField]
  private UICheckBox _RecoveryAutoSelectCheckBox;
  [UnityEngine.SerializeField]
  private AutoBallooon _RecoveryAutoSelectBalloon;
  [UnityEngine.SerializeField]
  private UISprite _RecoveryIcon;
  [UnityEngine.SerializeField]
  private UnityEngine.Color _RecoveryIconColorNormal;
  [UnityEngine.SerializeField]
  private UnityEngine.Color _RecoveryIconColorLow;
  [UnityEngine.SerializeField]
  private UnityEngine.Color _RecoveryIconColorNo;
  /// <summary>
  /// Amount of the unit recovery item the player holds, counted in BeginPageIn and read by the
  /// recovery toggle to block auto use when it is 0.
  /// </summary>
  private int _RecoveryItemCount;

  public override void BeginPageIn(WinMoniker thisMoniker)
  {
    this._ThisMoniker = thisMoniker;
    MstStage.Param stage = MstStage.instance.Search(MenuGameData.GetInstance().SelectStage);
    // m_TeamType here still holds the previous stage's team type (0 on the first visit), so a
    // different team type resets the party choice to 0.
    if (stage != null && MstStageManager.GetTeamType(stage) != this.m_TeamType)
      MenuGameData.GetInstance().SelectParty = 0;
    UnityEngine.MonoBehaviour.print("MenuGameData.GetInstance().SelectParty : " + MenuGameData.GetInstance().SelectParty);
    // SelectParty is 1-based and the scroll list is 0-based, so a reset party of 0 passes -1.
    this._PartyScrollPanel.CreateElements(this.gameObject, MenuGameData.GetInstance().SelectParty - 1, true);
    this._PartyScrollPanel.ScrollList.SetDelegateChangeCurrentElement(new ScrollList.DelegateChangeElementMessage(this.OnChangeCurrent));
    this.Init();
    this._RecoveryItemCount = 0;
    // Only the first entry with the recovery item ID is used; with none the count stays 0.
    foreach (Itemlist player_item in Player.items)
    {
      if (player_item.mst_item_id == UseItemData.MstUnitRecoveryItemID)
      {
        this._RecoveryItemCount = player_item.amount;
        break;
      }
    }
    if (this._RecoveryIcon == null)
      return;
    // Three tints: 100 or more is normal, 0 is none, and 1 to 99 (for example 40) is low.
    if (this._RecoveryItemCount >= 100)
      this._RecoveryIcon.color = this._RecoveryIconColorNormal;
    else if (this._RecoveryItemCount == 0)
    {
      this._RecoveryIcon.color = this._RecoveryIconColorNo;
      // With no items left, auto use is switched off in the stored option and the checkbox so
      // neither can stay on. A missing icon returns before this step.
      GameOptionManager.GetGameOption().SetRecoveryAutoUse(false);
      this._RecoveryAutoSelectCheckBox.SetCheckBoxParam(false);
    }
    else
      this._RecoveryIcon.color = this._RecoveryIconColorLow;
  }

  public override void EndPageIn(WinMoniker thisMoniker)
  {
  }

  public override void BeginPageOut(WinMoniker thisMoniker)
  {
    // Frees the elements that BeginPageIn created with CreateElements.
    this._PartyScrollPanel.ReleaseElements();
  }

  public override void EndPageOut(WinMoniker thisMoniker)
  {
  }

  private void OnChangeCurrent(UnityEngine.GameObject obj)
  {
    UnityEngine.MonoBehaviour.print("OnChangeCurrent Owner");
    int index = this._PartyScrollPanel.ScrollList.GetCurrentIndex();
    // The list index is 0-based; SelectParty stores it plus one, so index 2 becomes party 3.
    MenuGameData.GetInstance().SelectParty = index + 1;
    if (MenuGameData.GetInstance().TeamHistoris.ContainsKey(this.m_TeamType))
      MenuGameData.GetInstance().TeamHistoris[this.m_TeamType].index = index;
    this.TeamInit();
    this._TeamLabel.text = (index + 1).ToString();
    this._PartyScrollPanel.OnChangeCurrent(obj);
  }

  private void TeamInit()
  {
    // Every slot is cleared first, so a slot whose saved unit no longer exists ends up 0.
    for (int index = 0; index < MenuGameData.GetInstance().StartersUnitIDs.Length; ++index)
      MenuGameData.GetInstance().StartersUnitIDs[index] = 0L;
    if (MenuGameData.GetInstance().TeamHistoris.ContainsKey(this.m_TeamType))
    {
      int recordIndex = MenuGameData.GetInstance().TeamHistoris[this.m_TeamType].index;
      // An index outside the stored records falls back to record 0. Each record's units array must
      // have at least as many entries as StartersUnitIDs.
      if (recordIndex < 0 || MenuGameData.GetInstance().TeamHistoris[this.m_TeamType].records.Count <= recordIndex)
        recordIndex = 0;
      for (int slot = 0; slot < MenuGameData.GetInstance().StartersUnitIDs.Length; ++slot)
      {
        long savedUnitID = MenuGameData.GetInstance().TeamHistoris[this.m_TeamType].records[recordIndex].units[slot];
        using (List<long>.Enumerator enumerator = MenuGameData.GetInstance().UnitIDs.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            long current = enumerator.Current;
            // A saved ID is kept only if it is in UnitIDs and Player.SearchUnit still finds it. A
            // repeat in UnitIDs writes the same value again.
            if (current == savedUnitID)
              MenuGameData.GetInstance().StartersUnitIDs[slot] = Player.SearchUnit((int) savedUnitID) == null ? 0L : savedUnitID;
          }
        }
      }
      this._TeamLabel.text = (MenuGameData.GetInstance().TeamHistoris[this.m_TeamType].index + 1).ToString();
      this._TeamSelect.SetActive(true);
    }
    this._ActiveCost.Initialize();
    // Always rates the team here; for defense maps Init calls SetPartyRank(false) afterwards and
    // replaces this.
    this.SetPartyRank(true);
  }

  private void Init()
  {
    UnityEngine.MonoBehaviour.print("********** Init");
    int selectStage = MenuGameData.GetInstance().SelectStage;
    MstStage.Param stage = MstStage.instance.Search(selectStage);
    this._MaxPlayerUnit = MstStageManager.GetMaxPlayerUnit(stage);
    this._MaxFriendUnit = MstStageManager.GetMaxFriendUnit(stage);
    this.m_TeamType = MstStageManager.GetTeamType(stage);
    MstMap.Param stageMap = GameInfo.StageMainMap(stage);
    // The arrays must be sized before TeamInit, which loops over StartersUnitIDs.Length.
    MenuGameData.GetInstance().StartersUnitIDs = new long[this._MaxPlayerUnit];
    MenuGameData.GetInstance().StartersFriendIDs = new long[this._MaxFriendUnit];
    this.TeamInit();
    this._PartyScrollPanel.InitalizeAllParty(this._MaxPlayerUnit, this._MaxFriendUnit, false);
    // Without a main map, title, footers, cost views and checkboxes keep their previous state.
    if (stageMap == null)
      return;
    switch (stageMap.mapType)
    {
      case MapType.Normal:
      case MapType.BattleRoyal:
      case MapType.Boss:
      case MapType.Movie:
      case MapType.NormalRaid:
      case MapType.MultiRaid:
      case MapType.TeamBattle:
        // Party-based maps get the party title and footer. Every other map type uses the troops
        // footer, a per-type count from DefenseUnitsView and the owned party for the rank.
        this._TitleLabel.text = "パーティ出撃";
        this._TroopsFooter.SetActive(false);
        this._PartyFooter.SetActive(true);
        this.SetPartyRank(true);
        break;
      default:
        this.DefenseUnitsView();
        this._TitleLabel.text = "部隊出撃";
        this._TroopsFooter.SetActive(true);
        this._PartyFooter.SetActive(false);
        this.SetPartyRank(false);
        break;
    }
    this.ViewControl_Maptype(stageMap.mapType);
    this._FriendAutoSeletctBalloon.gameObject.SetActive(false);
    this._RecoveryAutoSelectBalloon.gameObject.SetActive(false);
    // CheckFriendAutoSelect and CheckRecoveryAutoSelect also rewrite the unit limits and team type
    // from the same stage, so those fields stay consistent.
    bool friendAutoSelectOffered = this.CheckFriendAutoSelect(stage);
    bool friendUnitAutoSelect = GameOptionManager.GetGameOption()._FriendUnitAutoSelect;
    this._FriendAutoSelectCheckBox.gameObject.SetActive(friendAutoSelectOffered);
    // The checkbox mirrors the stored option even while it is hidden.
    this._FriendAutoSelectCheckBox.SetCheckBoxParam(friendUnitAutoSelect);
    if (this.CheckRecoveryAutoSelect(stage))
    {
      bool recoveryAutoUse = GameOptionManager.GetGameOption()._RecoveryAutoUse;
      this._RecoveryAutoSelectCheckBox.gameObject.SetActive(true);
      this._RecoveryAutoSelectCheckBox.SetCheckBoxParam(recoveryAutoUse);
    }
    else
      this._RecoveryAutoSelectCheckBox.gameObject.SetActive(false);
  }

  /// <summary>
  /// With isTeam true, ranks the chosen starters plus chosen friends; otherwise ranks UnitManager's
  /// party units.
  /// </summary>
  private void SetPartyRank(bool isTeam)
  {
    if (isTeam)
    {
      List<Unit> unitList = new List<Unit>();
      foreach (long starterID in MenuGameData.GetInstance().StartersUnitIDs)
      {
        // IDs are stored as long but looked up as int.
        int unitID = (int) starterID;
        Unit unit = Player.SearchUnit(unitID);
        if (unit != null)
          unitList.Add(unit);
      }
      foreach (long starterFriendID in MenuGameData.GetInstance().StartersFriendIDs)
      {
        int friendId = (int) starterFriendID;
        using (List<FriendQuest>.Enumerator enumerator = MenuGameData.GetInstance().PickupFriendlyForces.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            FriendQuest current = enumerator.Current;
            // A friend counts only if it appears in PickupFriendlyForces. Its leader is copied
            // into a new Unit with just id and mst_id, and the first match ends the search.
            if (current.id == friendId)
            {
              Unit unit = new Unit();
              unit.id = current.leader_unit.id;
              unit.mst_id = current.leader_unit.mst_id;
              unitList.Add(unit);
              break;
            }
          }
        }
      }
      this._PartyRank.SetRank(unitList.ToArray(), true);
    }
    else
      this._PartyRank.SetRank(UnitManager.GetPartyUnits().ToArray(), false);
  }

  public void OnTeamSelectPrev()
  {
    // Only moves the list. A change of current element reaches this view through the delegate set
    // in BeginPageIn.
    this._PartyScrollPanel.OnMovePrevElement();
  }

  public void OnTeamSelectNext()
  {
    this._PartyScrollPanel.OnMoveNextElement();
  }

  public void OnUnitIconLongPress(UnitIcon icon)
  {
    UnityEngine.MonoBehaviour.print("******** OnUnitIconLongPress");
    // Icons with no unit data are ignored.
    if (icon.UnitData == null)
      return;
    // FocusUnitID is set before the view opens, so that view finds the unit.
    MenuGameData.GetInstance().FocusUnitID = icon.UnitData.id;
    this._MyRoomTop.OnTroopsUnitSimpleViewClick(this._ThisMoniker);
  }

  public void OnGotoUnitList()
  {
    // The list mode is set before the list opens so it starts on units.
    MenuGameData.GetInstance().TroopsUnitSelect = TroopsMainListMode.Units;
    this._MyRoomTop.OnTroopsUnitListClick();
  }

  private void ViewControl_Maptype(MapType tmpMapType)
  {
    List<Unit> recoveryTargetUnits = UnitManager.GetRecoveryTargetUnits(new List<long>(MenuGameData.GetInstance().StartersUnitIDs));
    // The party recovery object shows when at least one starter is a recovery target; the unit
    // recovery button starts hidden.
    this._PartyRecovery.SetActive(recoveryTargetUnits.Count > 0);
    this._UnitRecoveryButton.SetActive(false);
    RaidStage raidStage = null;
    long selectRaid = MenuGameData.GetInstance().SelectRaid;
    string restartAt = string.Empty;
    if (selectRaid > 0L && Player.raidstages != null && Player.raidstages.Length > 0)
    {
      UnityEngine.MonoBehaviour.print("Player.raidstages : " + Player.raidstages.Length);
      UnityEngine.MonoBehaviour.print("raidId : " + selectRaid);
      // The raid's restart time is read only if a raid is selected and found among
      // Player.raidstages; otherwise restartAt stays empty.
      raidStage = System.Array.Find<RaidStage>(Player.raidstages, it => it.id == selectRaid);
      if (raidStage != null)
      {
        restartAt = raidStage.restart_at;
        UnityEngine.MonoBehaviour.print("raidStage.restart_at : " + raidStage.restart_at);
      }
    }
    int activePoint = this._ActiveCost.GetActivePoint();
    // Both cost views are hidden first so that at most one ends up shown.
    this._CostViewParent.SetActive(false);
    this._FreeCostViewParent.SetActive(false);
    switch (tmpMapType)
    {
      case MapType.NormalRaid:
      case MapType.MultiRaid:
      case MapType.TeamBattle:
        // Raid and team battle maps use the normal cost view only when a restart time exists and
        // is not the all-zero timestamp; otherwise they use the free cost view.
        if (!string.IsNullOrEmpty(restartAt) && string.Compare("0000-00-00 00:00:00", restartAt) != 0)
        {
          this._CostViewParent.SetActive(true);
          break;
        }
        this._FreeCostViewParent.SetActive(true);
        break;
      case MapType.LineDefense:
      case MapType.TowerDefense:
        // Defense maps check all of the player's units, not just the starters, for the recovery
        // button.
        recoveryTargetUnits = UnitManager.GetRecoveryTargetUnits(new List<long>(MenuGameData.GetInstance().UnitIDs));
        this._UnitRecoveryButton.SetActive(recoveryTargetUnits.Count > 0);
        break;
      // Movie maps show neither cost view.
      case MapType.Movie:
        break;
      default:
        this._CostViewParent.SetActive(true);
        break;
    }
  }

  private void DefenseUnitsView()
  {
    int unitCount = 0;
    int summonCount = 0;
    foreach (Unit unit in Player.units)
    {
      // Only units in a party (party_id not 0) that have a master entry are counted. Unit and
      // Summon types each have a counter, and every other type is skipped.
      if (unit.party_id != 0)
      {
        MstUnit.Param mstUnit = MstUnit.instance.Search(unit.mst_id);
        if (mstUnit != null)
        {
          switch (mstUnit.type)
          {
            case UnitType.Unit:
              ++unitCount;
              continue;
            case UnitType.Summon:
              ++summonCount;
              continue;
            case UnitType.Material:
            case UnitType.Fairy:
              continue;
            default:
              continue;
          }
        }
      }
    }
    // Both labels put the same unit suffix after the count.
    this._PartyLabel.text = unitCount.ToString() + "ユニット";
    this._SummonLabel.text = summonCount.ToString() + "ユニット";
  }

  /// <summary>
  /// Returns whether friend auto-select is offered. As a side effect it also resets the limits and
  /// team type from mstStage.
  /// </summary>
  private bool CheckFriendAutoSelect(MstStage.Param mstStage)
  {
    this._MaxPlayerUnit = MstStageManager.GetMaxPlayerUnit(mstStage);
    this._MaxFriendUnit = MstStageManager.GetMaxFriendUnit(mstStage);
    this.m_TeamType = MstStageManager.GetTeamType(mstStage);
    MstMap.Param stageMap = GameInfo.StageMainMap(mstStage);
    bool offered = false;
    // Fewer than 15 friends disables the option before the map type is checked.
    if (Player.friends.Length < 15)
      return false;
    switch (stageMap.mapType)
    {
      case MapType.Normal:
      case MapType.BattleRoyal:
      case MapType.Boss:
      case MapType.Movie:
      case MapType.NormalRaid:
      case MapType.MultiRaid:
      case MapType.TeamBattle:
        // A party map offers it only if the stage allows at least one friend unit.
        if (this._MaxFriendUnit > 0)
        {
          offered = true;
          UnityEngine.Debug.Log("フレンドを使えるステージです");
          break;
        }
        break;
      default:
        offered = false;
        break;
    }
    return offered;
  }

  public void OnButtonCheckBox_FriendAutoSelect()
  {
    UnityEngine.Debug.Log("OnButtonCheckBox_FriendAutoSelect");
    bool friendUnitAutoSelect = GameOptionManager.GetGameOption()._FriendUnitAutoSelect;
    // The new value is the inverse of the stored option, not of the checkbox.
    bool autoSelect = !friendUnitAutoSelect;
    GameOptionManager.GetGameOption().SetFriendUnitAutoSelect(autoSelect);
    this._FriendAutoSelectCheckBox.SetCheckBoxParam(autoSelect);
    // Hiding the other balloon keeps only one balloon visible.
    this._RecoveryAutoSelectBalloon.gameObject.SetActive(false);
    if (autoSelect)
      this._FriendAutoSeletctBalloon.Init("[000000]【[0000FF]有効[000000]】");
    else
      this._FriendAutoSeletctBalloon.Init("[000000]【[FF0000]無効[000000]】");
  }

  /// <summary>
  /// True for every map type except Movie; like CheckFriendAutoSelect it also resets the limits and
  /// team type.
  /// </summary>
  public bool CheckRecoveryAutoSelect(MstStage.Param mstStage)
  {
    this._MaxPlayerUnit = MstStageManager.GetMaxPlayerUnit(mstStage);
    this._MaxFriendUnit = MstStageManager.GetMaxFriendUnit(mstStage);
    this.m_TeamType = MstStageManager.GetTeamType(mstStage);
    MstMap.Param stageMap = GameInfo.StageMainMap(mstStage);
    MapType mapType = stageMap.mapType;
    if (mapType == MapType.Movie)
      return false;
    return true;
  }

  public void OnButtonCheckBox_RecoveryAutoSelect()
  {
    UnityEngine.Debug.Log("OnButtonCheckBox_RecoveryAutoSelect");
    bool recoveryAutoUse = GameOptionManager.GetGameOption()._RecoveryAutoUse;
    bool autoUse = !recoveryAutoUse;
    // With 0 items the option is forced off whatever it was. For example, with 3 items and the
    // option off, it turns on.
    if (this._RecoveryItemCount == 0)
    {
      GameOptionManager.GetGameOption().SetRecoveryAutoUse(false);
      autoUse = false;
    }
    else
      GameOptionManager.GetGameOption().SetRecoveryAutoUse(autoUse);
    this._RecoveryAutoSelectCheckBox.SetCheckBoxParam(autoUse);
    this._FriendAutoSeletctBalloon.gameObject.SetActive(false);
    if (autoUse)
      this._RecoveryAutoSelectBalloon.Init("[000000]【[0000FF]有効[000000]】\n残：" + this._RecoveryItemCount);
    else
      this._RecoveryAutoSelectBalloon.Init("[000000]【[FF0000]無効[000000]】\n残：" + this._RecoveryItemCount);
  }
}
