/*
 * Drives a unit detail menu page: on entry it looks up the focused unit from the shared menu data
 * and fills the skill label, stat list, equipment icons, favorite, leader and party buttons, and
 * terrain-fit effects, then shows either a card view or a 3D model view. Both views load their
 * assets asynchronously through callbacks, and each remembers which unit it last loaded so
 * switching views does not reload. Buttons either post changes to the server and refresh the page
 * in the success callbacks, or write IDs into the shared menu data and hand off to another page
 * through the room top controller. The shared weapon and cloth selection lists are copied before
 * the fitting room overwrites them and are written back on the next page entry. Back navigation
 * picks its target from the moniker saved when the page last went out.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// ユニット詳細表示
/// </summary>
public class UnitDetailView : SubPageContent
{
    [SerializeField]
    private MyRoomTop _MyRoomTop;
    [SerializeField]
    private MenuBackgroundController _MenuBackground;
    [SerializeField]
    private TopTitleControl _TopTitle;

    [SerializeField]
    private SubPageContent _Header;

    [SerializeField]
    private Prizm m_IcnPrizm;

    [SerializeField]
    private UILabel _SkillLabel;
    [SerializeField]
    private GameObject m_FavoriteRegistered;
    [SerializeField]
    private GameObject m_FavoriteUnregistered;

    [SerializeField]
    private GameObject _Barracks;
    [SerializeField]
    private GameObject _Troops;
    [SerializeField]
    private GameObject _LeaderIcon;
    [SerializeField]
    private GameObject _SetLeaderButton;
    [SerializeField]
    private GameObject _EquipmentChangeButton;
    [SerializeField]
    private GameObject _UnitEnhanceButton;

    [SerializeField]
    private UnitEquipmentIcons _EquipmentIcons;
    [SerializeField]
    private UnitDetailParams _UnitParams;
    [SerializeField]
    private ObjectList _DetailTap;

    [SerializeField]
    private UnitModelViewController _DetailModelController;

    private GameObject _ModelInstance = null;
    private GameObject _UnitViewInstance = null;
    /// <summary>
    /// Cache of card frame prefabs loaded from Resources, indexed by clamped rarity minus one. Each
    /// slot is loaded at most once and kept for the life of this component, so the size of 8 must
    /// match the upper clamp used in OnChangeCardView.
    /// </summary>
    private GameObject[] _UICardDataGo = new GameObject[8];
    /// <summary>
    /// Last card texture handed back by IconManager. OnChangeCardView clears it before requesting a
    /// new card, and OnDestroy clears it as well.
    /// </summary>
    private IconDataRef _CardData = null;

    [SerializeField]
    private GameObject _CardView;
    [SerializeField]
    private GameObject _ModelView;
    [SerializeField]
    private UIToggleButton _ViewChangeToggle;
    [SerializeField]
    private GameObject _CardCollider;
    [SerializeField]
    private GameObject _MoveToUnit;
    [SerializeField]
    private GameObject _MoveToBillet;

    [SerializeField]
    private UnitModelViewController _PickupModelController;
    [SerializeField]
    private GameObject _UnitViewPrefab;
    [SerializeField]
    private GameObject _UnitViewAnchor;

    [SerializeField]
    private TweenAlpha _WaitingCursor;

    /// <summary>
    /// Moniker of this page, kept from the last BeginPageIn that passed a non-null one. It is
    /// passed on when opening the equipment simple view and cleared in EndPageOut.
    /// </summary>
    private WinMoniker _ThisMoniker = null;

    /// <summary>
    /// Unit ID whose model or card was last loaded. Zero means nothing is loaded, so the next
    /// switch to that view always reloads. BeginPageIn and EndPageOut reset both IDs to force a
    /// fresh load.
    /// </summary>
    private long _ActiveModelUnitID = 0;
    private long _ActiveCardUnitID = 0;

    [SerializeField]
    private ObjectList _FitEffectPlain;
    [SerializeField]
    private ObjectList _FitEffectWasteland;
    [SerializeField]
    private ObjectList _FitEffectDesert;
    [SerializeField]
    private ObjectList _FitEffectWater;
    [SerializeField]
    private ObjectList _FitEffectBush;
    [SerializeField]
    private ObjectList _FitEffectAir;

    /// <summary>
    /// Snapshots of the shared weapon and cloth selection lists, taken in SetupFittingFlag before
    /// the fitting room overwrites them. Once set, they are never cleared here, so every later
    /// BeginPageIn writes them back into the shared lists.
    /// </summary>
    private SelectionList copySelectionWeapons;
    private SelectionList copySelectionCloths;

    /// <summary>
    /// Screen position at which the explanation balloons are placed, centered, by the hold
    /// handlers.
    /// </summary>
    [SerializeField]
    private Vector3 _DetailPositionBase = Vector3.zero;

    private Vector3 m_StartPos;
    [SerializeField]
    private Camera _UICamera;

    public override void BeginPageIn(WinMoniker thisMoniker)
    {
        /// ユニット取得
        Unit unit = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
        if (unit == null)
        {
            // When the focus ID no longer matches an owned unit, the page falls back to the first
            // unit in the player's list and writes that ID back so later handlers see the same
            // unit. This requires Player.units to be non-empty.
            MenuGameData.GetInstance().FocusUnitID = Player.units[0].id;
            unit = Player.units[0];
        }
        MstUnit.Param mUnit = MstUnit.instance.Search(unit.mst_id);
        MstSkill.Param mSkill = MstSkill.instance.Search(mUnit.skill);

        /// モデル／カードビューのアクティブIDをクリア
        _ActiveModelUnitID = 0;
        // Cleared before the view mode is applied further down, so OnChangeCardView or
        // OnChangeModelView reloads assets for the current unit even if it is the same ID as on
        // the last visit.
        _ActiveCardUnitID = 0;

        /// スキル
        if (mSkill != null){
            _SkillLabel.text = mSkill.skillName;
        }else{
            // A unit whose master skill ID finds no skill row shows a fixed "none" text.
            _SkillLabel.text = "なし";
        }

        /// お気に入りボタンの状態を設定
        UpdateUnitButtonState(unit.id);
        /// ステータスリスト定義
        _UnitParams.SetView(unit);


        /// Tweenをリセット
        if (MenuGameData.GetInstance().SimpleViewPage == false)
        {
            // Restarts each fade-in tween on the detail tabs so they animate again on every entry.
            // Entries without a TweenAlpha are skipped. In simple view the tweens are left as they
            // are.
            foreach (var go in _DetailTap.GetList())
            {
                TweenAlpha ta = go.GetComponent<TweenAlpha>();
                if (ta == null) continue;
                ta.ResetToBeginning();
                ta.PlayForward();
            }
        }

        /// カードビュータップを貫通をブロック
        _CardCollider.SetActive(!MenuGameData.GetInstance().SimpleViewPage);

        // 部隊所属ステートの設定
        if (unit.party_id > 0)
        {
            // A positive party_id means the unit belongs to a troop. The page then shows the troop
            // marker and offers the move-to-billet button. Otherwise it shows the barracks marker
            // and offers the move-to-unit button. The same four toggles are repeated in the
            // OnMoveToBillet and OnMoveToUnit success callbacks.
            _Barracks.SetActive(false);
            _Troops.SetActive(true);
            _MoveToUnit.SetActive(false);
            _MoveToBillet.SetActive(true);
        }
        else
        {
            _Troops.SetActive(false);
            _Barracks.SetActive(true); 
            _MoveToUnit.SetActive(true);
            _MoveToBillet.SetActive(false);
        }

        // 強化ボタン有効状態設定
        _UnitEnhanceButton.GetComponentsInChildren<UIButton>(true)[0].isEnabled = (mUnit.type == UnitType.Unit||mUnit.type==UnitType.Summon);
        /// リーダー設定ボタンの有効状態設定
        _SetLeaderButton.GetComponentsInChildren<UIButton>(true)[0].isEnabled = (mUnit.type == UnitType.Unit);

        /// 現在のビューモードを設定
        if (MenuGameData.GetInstance().UnitDetailViewMode == 0)
            OnChangeCardView();
        else
            OnChangeModelView();

        /// 装備アイコン
        _EquipmentIcons.Initialize(unit);

        // Re-entry through OnCloseUnitPickupViewClick passes null, and this check keeps the
        // moniker from the original entry in that case.
        if (thisMoniker != null)
            _ThisMoniker = thisMoniker;


        /// 着せ替え選択リストのコピーを貼り付け
        Debug.Log("Paste----");
        // Writes the selections saved by SetupFittingFlag back into the shared lists. The lists
        // are cleared first so that nothing the fitting room selected is left behind.
        if (copySelectionWeapons != null)
        {
            MenuGameData.GetInstance().SelectionWeapons.ClearSelects();
            foreach (var data in copySelectionWeapons.Selects())
            {
                MenuGameData.GetInstance().SelectionWeapons.Select(data);
                Debug.Log("set----" + data);
            }
        }
        if (copySelectionCloths != null)
        {
            MenuGameData.GetInstance().SelectionCloths.ClearSelects();
            foreach (var data in copySelectionCloths.Selects())
            {
                MenuGameData.GetInstance().SelectionCloths.Select(data);
                Debug.Log("set----" + data);
            }
        }

        // Terrain effects and the tag area resize run last, after the stat list has been filled by
        // SetView, because the resize measures the tag area that SetView produced.
        FitEffectInit(unit);     // 地形エフェクト設定

        TagTextEleaReSize();
    }

    /// <summary>
    /// After the entry transition ends, a normal entry from the unit list switches the background
    /// to its normal type. Any other TroopsEnhanceSelect value, for example a return from fitting,
    /// sets background 0.
    /// </summary>
    public override void EndPageIn(WinMoniker thisMoniker)
    {
        // ユニット詳細入場
        if (MenuGameData.GetInstance().TroopsEnhanceSelect == TroopsEnhanceListMode.Units)
        {
            _MenuBackground.NextNormalType();
        }
        else
        {
            // ユニット着せ替えからの帰宅
            _MenuBackground.NextBackground(0);
        }
    }

    public override void BeginPageOut(WinMoniker thisMoniker)
    {
        // 普通に呼ばれた時はPrevMonikerを保存しておく
        if (MenuGameData.GetInstance().SimpleViewPage == false)
        {
            MenuGameData.GetInstance().PrevMoniker = thisMoniker;
        }

        // Both the preview model and the enlarged unit view are destroyed on exit. They are
        // created again on demand by OnChangeModelView and OnUnitPickupCardViewClick.
        if (_ModelInstance != null)
        {
            Destroy(_ModelInstance);
        }

        if (_UnitViewInstance != null)
        {
            Destroy(_UnitViewInstance);
        }
    }
    public override void EndPageOut(WinMoniker thisMoniker)
    {
        /// RenderTargetモデルをクリア
        _ActiveModelUnitID = 0;
        /// カードモデルをクリア
        _ActiveCardUnitID = 0;
        _ThisMoniker = null;
    }

    /// <summary>
    /// Must run before the fitting room opens: it first snapshots the current shared selections,
    /// and only then replaces them with the focused unit's equipped weapon and each of its cloths.
    /// The snapshot is what BeginPageIn restores when this page comes back.
    /// </summary>
    private void SetupFittingFlag()
    {
        /// 着せ替え選択リストのコピーを保存
        Debug.Log("Copy----");
        copySelectionWeapons = new SelectionList();
        copySelectionCloths = new SelectionList();
        foreach (var data in MenuGameData.GetInstance().SelectionWeapons.Selects())
        {
            copySelectionWeapons.Select(data);
            Debug.Log("set----" + data);
        }
        foreach (var data in MenuGameData.GetInstance().SelectionCloths.Selects())
        {
            copySelectionCloths.Select(data);
            Debug.Log("set----" + data);
        }

        {
            /// 着せ替え対象に注視ユニットの装着アイテムを設定
            Unit unit = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
            MenuGameData.GetInstance().SelectionWeapons.ClearSelects();
            MenuGameData.GetInstance().SelectionWeapons.Select(unit.weapon);
            MenuGameData.GetInstance().SelectionCloths.ClearSelects();
            // A unit with a null cloths array ends up with an empty cloth selection, because the
            // list has already been cleared.
            if (unit.cloths != null)
            {
                for (int i = 0; i < unit.cloths.Length; ++i)
                {
                    MenuGameData.GetInstance().SelectionCloths.Select(unit.cloths[i]);
                }
            }
        }
    }

    void OnDestroy()
    {
        // Releases the prism resources, then unlinks the card-load callback from IconManager so
        // that a load finishing later cannot call into this destroyed object.
        Prizm.Clear(m_IcnPrizm, false);
        _CardData = null;
        IconManager.GetInstance().DelegateUnlink(OnLoadDetailCard);
    }

    /// <summary>
    /// カード読み込みコールバック
    /// </summary>
    /// <param name="icon"></param>
    void OnLoadDetailCard(IconDataRef icon)
    {
        // Called by IconManager when the card requested in OnChangeCardView arrives. It fills
        // material slot 1, the slot OnChangeCardView left empty, with the card's RGB and mask
        // textures. A null icon leaves that slot blank.
        _CardData = icon;
        if (_CardData != null)
        {
            MeshRenderer mr = m_IcnPrizm.gameObject.GetComponent<MeshRenderer>();
            Material[] mats = mr.materials;
            mats[1].SetTexture("_MainTex", _CardData.Data.TextureRGB);
            mats[1].SetTexture("_MaskTex", _CardData.Data.TextureAAA);
        }
    }

    /// <summary>
    /// モデル作成コールバック
    /// </summary>
    /// <param name="uc"></param>
    void OnLoadDetailModel(UnitController uc)
    {
        if (uc != null)
        {
            // Puts the created unit under the rotation pivot with an identity local transform, so
            // OnDrag rotates the model about the pivot. The waiting cursor is hidden whether or
            // not a model was created.
            _ModelInstance = uc.gameObject;
            // 親をモデル回転Pivotに設定
            _ModelInstance.transform.parent = _DetailModelController.ModelPivot.transform;
            _ModelInstance.transform.localPosition = Vector3.zero;
            _ModelInstance.transform.localScale = Vector3.one;
            _ModelInstance.transform.localRotation = Quaternion.identity;
        }

        _WaitingCursor.gameObject.SetActive(false);
    }

    /// <summary>
    /// ユニット系のボタンの状態を更新
    /// </summary>
    /// <param name="unitID"></param>
    private void UpdateUnitButtonState(long unitID)
    {
        // ユニットお気に入り状態によってボタンを切り替える
        Unit unit = Player.SearchUnit(unitID);
        print("+++++ unit.id : " + unit.id + " unit.protect : " + unit.protect);
        // Any positive protect value counts as a favorite, and exactly one of the two favorite
        // buttons is shown.
        if (unit.protect > 0)
        {
            m_FavoriteRegistered.SetActive(true);
            m_FavoriteUnregistered.SetActive(false);
        }
        else
        {
            m_FavoriteRegistered.SetActive(false);
            m_FavoriteUnregistered.SetActive(true);
        }

        // 自分がリーダーであればSetLeaderボタンを非表示
        _SetLeaderButton.SetActive(Player.user.leader_unit_id != unit.id);
        if (_LeaderIcon != null)
        {
            _LeaderIcon.gameObject.SetActive((Player.user.leader_unit_id == unit.id) ? true : false);
        }
    }

    /// <summary>
    /// ユニットをリーダーに設定
    /// </summary>
    /// <param name="unitID"></param>
    public void PostUnitLeader(long unitID)
    {
        // The button and leader icon refresh only after the server response arrives, so they
        // reflect the leader ID after the response has been applied.
        MenuNetworkManager.PostUnitLeader(gameObject, unitID,
            delegate(JsonRpc.UnitLeaderRes res)
            {
                UpdateUnitButtonState(unitID);
                MessageDialogSimple.OpenOK("確認", "リーダーに設定しました", 0.2f, gameObject, string.Empty);
            }
        );
    }

    /// <summary>
    /// ユニットを素材から保護に設定
    /// </summary>
    /// <param name="unitID"></param>
    public void PostUnitProtect(long unitID, bool is_protect)
    {
        List<Protect> data = new List<Protect>();
        Protect pro = new Protect();
        pro.id = unitID;
        // The server takes protect as an int: true becomes 1 and false becomes 0. The request is a
        // one-element array built from a list.
        pro.protect = (is_protect == false) ? 0 : 1;
        data.Add(pro);

        MenuNetworkManager.PostUnitProtect(gameObject, data.ToArray(),
            delegate(JsonRpc.UnitProtectRes res)
            {
                UpdateUnitButtonState(unitID);
            }
        );
    }

    /// <summary>
    /// ユニット全快
    /// </summary>
    /// <param name="unitID"></param>
    public void PostUnitRecovery(long unitID)
    {
        List<long> hpIDList = new List<long>();
        List<long> actionIDList = new List<long>();
        hpIDList.Add(unitID);
        // Only the HP list carries the unit. The action-recovery list is sent empty.
        MenuNetworkManager.PostUnitRecovery(gameObject, hpIDList.ToArray(), actionIDList.ToArray(),
            delegate(JsonRpc.UnitRecoveryRes res)
            {
                MessageDialogSimple.Open("確認", "全快しました。", 0.2f, this.gameObject, string.Empty, string.Empty);
            }
        );
    }

    public void OnMoveToBillet()
    {
        Unit unit = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
        // The array always holds exactly one ID, so the length check always passes. The troop and
        // barracks toggles change only in the success callback, and the error callback changes
        // nothing on screen.
        long[] IdArray = new long[] { unit.id };
        if (0 < IdArray.Length)
        {
            MenuNetworkManager.PostSquadDefected(gameObject, IdArray,
            delegate(JsonRpc.PartyReleaseRes res)
            {
                _Troops.SetActive(false);
                _Barracks.SetActive(true);
                _MoveToUnit.SetActive(true);
                _MoveToBillet.SetActive(false);
            },
            delegate(int error_code)
            {
            });
        }
    }

    public void OnMoveToUnit()
    {
        Unit unit = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
        long[] IdArray = new long[] { unit.id };
        if (0 < IdArray.Length)
        {
            MenuNetworkManager.PostSquadJoined(gameObject, IdArray,
            delegate(JsonRpc.PartyEntryRes res)
            {
                _Barracks.SetActive(false);
                _Troops.SetActive(true);
                _MoveToUnit.SetActive(false);
                _MoveToBillet.SetActive(true);
            },
            delegate(int error_code)
            {
            });
        }
    }

    public void OnGotoFittingRoom()
    {
        // 着せ替え対象を変更をするための選択状態のコピー
        SetupFittingFlag();
        // SetupFittingFlag must run before the page change, so the fitting room opens with the
        // focused unit's equipment selected and the previous selections already saved.
        MenuGameData.GetInstance().EquipEditStart = true;
        _MyRoomTop.OnTroopsUnitFittingRoomClick();
    }

    public void OnSetLeader()
    {
        print("OnSetLeader");
        Unit unit = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
        MstUnit.Param mUnit = MstUnit.instance.Search(unit.mst_id);
        Debug.Log("UnitName=" + mUnit.name);
        // Only Unit-type units are posted as leader; other types do nothing here, as with the
        // disabled button set up in BeginPageIn.
        if (mUnit.type == UnitType.Unit)
        {
            PostUnitLeader(MenuGameData.GetInstance().FocusUnitID);
        }
    }

    public void OnFavoriteRegistClicked()
    {
        print("OnFavoriteRegistClicked");
        // This handler is on the button shown while the unit is protected, so clicking it posts
        // protect 0 to clear the favorite. The unregistered-state handler below posts 1.
        PostUnitProtect(MenuGameData.GetInstance().FocusUnitID, false);
    }

    public void OnFavoriteUnregistClicked()
    {
        print("OnFavoriteUnregistClicked");
        PostUnitProtect(MenuGameData.GetInstance().FocusUnitID, true);
    }

    /// <summary>
    /// ユニット回復ボタン押下
    /// </summary>
    public void OnUnitRecoveryClick()
    {
        MenuGameData mg = MenuGameData.GetInstance();
        List<long> unitIDs = new List<long>();
        unitIDs.Add(MenuGameData.GetInstance().FocusUnitID);
        // The pickup list is filled with only the focused unit before switching pages, so the
        // recovery and sale pages act on this single unit.
        mg.InitPickupUnitList(unitIDs);
        _MyRoomTop.OnTroopsUnitRecoveryClick();
    }
    /// <summary>
    /// ユニット売却押下
    /// </summary>
    public void OnUnitSaleClick()
    {
        MenuGameData mg = MenuGameData.GetInstance();
        List<long> unitIDs = new List<long>();
        unitIDs.Add(MenuGameData.GetInstance().FocusUnitID);
        mg.InitPickupUnitList(unitIDs);
        _MyRoomTop.OnTroopsUnitSellingClick();
    }

    public void OnUnitEnhanceListViewClick()
    {
        // The focused unit becomes the base unit, and all selections are cleared so the
        // enhancement and limit-break pages start from an empty material choice.
        MenuGameData.GetInstance().BaseUnitID = MenuGameData.GetInstance().FocusUnitID;
        MenuGameData.GetInstance().SelectionClearSelectsAll();
        _MyRoomTop.OnTroopsUnitEnhanceViewClick();
    }

    public void OnUnitLimitBreakListViewClick()
    {
        MenuGameData.GetInstance().BaseUnitID = MenuGameData.GetInstance().FocusUnitID;
        MenuGameData.GetInstance().SelectionClearSelectsAll();
        _MyRoomTop.OnTroopsUnitLimitBreakViewClick();
    }


    /// <summary>
    /// 次へ押下
    /// </summary>
    public void OnChangeNextButtonDown()
    {
        // Ignored until the title's entry transition has finished, which prevents paging while a
        // page change is still running.
        if (_TopTitle.WindowState != WindowState.EndPageIn)
            return;
        Unit unit = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
        int index = MenuGameData.GetInstance().UnitIDs.IndexOf(unit.id);
        if (index >= 0)
        {
            // Wraps to the start of the list: with 5 IDs and the current unit at index 4, next
            // becomes 0. A unit not in UnitIDs is looked up in BilletIDs instead.
            int next = (MenuGameData.GetInstance().UnitIDs.Count <= (index + 1)) ? 0 : index + 1;
            Unit new_unit = Player.SearchUnit(MenuGameData.GetInstance().UnitIDs[next]);
            MenuGameData.GetInstance().FocusUnitID = new_unit.id;
            _MyRoomTop.OnTroopsUnitDetailChangeUnitClick();
        }else {
            int bindex = MenuGameData.GetInstance().BilletIDs.IndexOf(unit.id);
            int bnext = (MenuGameData.GetInstance().BilletIDs.Count <= (bindex + 1)) ? 0 : bindex + 1;
            Unit newUnit = Player.SearchUnit(MenuGameData.GetInstance().BilletIDs[bnext]);
            MenuGameData.GetInstance().FocusUnitID = newUnit.id;
            _MyRoomTop.OnTroopsUnitDetailChangeUnitClick();
        }

    }
    /// <summary>
    /// 前へ押下
    /// </summary>
    public void OnChangePrevButtonDown()
    {
        if (_TopTitle.WindowState != WindowState.EndPageIn)
            return;
        Unit unit = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
        int index = MenuGameData.GetInstance().UnitIDs.IndexOf(unit.id);
        if (index >= 0)
        {
            // Wraps to the end of the list: with 5 IDs and the current unit at index 0, prev
            // becomes 4. A unit not in UnitIDs is looked up in BilletIDs instead.
            int prev = (index - 1 >= 0) ? index - 1 : (MenuGameData.GetInstance().UnitIDs.Count - 1);
            Unit new_unit = Player.SearchUnit(MenuGameData.GetInstance().UnitIDs[prev]);
            MenuGameData.GetInstance().FocusUnitID = new_unit.id;
            _MyRoomTop.OnTroopsUnitDetailChangeUnitClick();
        }else{
            int bindex = MenuGameData.GetInstance().BilletIDs.IndexOf(unit.id);
            int bprev = (bindex - 1 >= 0) ? bindex - 1 : (MenuGameData.GetInstance().BilletIDs.Count - 1);
            Unit newUnit = Player.SearchUnit(MenuGameData.GetInstance().BilletIDs[bprev]);
            MenuGameData.GetInstance().FocusUnitID = newUnit.id;
            _MyRoomTop.OnTroopsUnitDetailChangeUnitClick();
        }
    }

    /// <summary>
    /// 元のメインＭｏｎｉｋｅｒへ戻るボタンコールバック
    /// </summary>
    public void OnBackPrevMainMonikerClick()
    {
        // A normal entry returns through PrevMoniker, saved in BeginPageOut. The home page and the
        // equipment detail page get their own targets, and any other moniker goes back to the unit
        // list.
        if (MenuGameData.GetInstance().SimpleViewPage == false)
        {
            WinMoniker moniker = MenuGameData.GetInstance().PrevMoniker;
            Debug.Log("Moniker:Addres=" + moniker.Address + ", Group=" + moniker.Group);
            if (moniker.IsIndex(MonikerIndex.Home))
            {
                // ホーム
                _MyRoomTop.OnHomeClick();
            }
            else
            if (moniker.IsEqual(MonikerIndex.Troops, (int)TroopsMenu.Equipment))
            {
                // 装備で詳細を開いた
                _MyRoomTop.OnTroopsEquipmentDetailViewClick();
            }
            else
            {
                // それ以外
                _MyRoomTop.OnTroopsUnitListClick();
            }
        }
        else
        {
            // A simple-view entry returns through PrevSubMoniker, which is tested in order, and
            // the first match wins. The Evolution and UnitRebirth monikers both reopen the
            // evolution base view with true, and any moniker not matched goes back to the unit
            // list.
            WinMoniker moniker = MenuGameData.GetInstance().PrevSubMoniker;
            Debug.Log("Moniker:Addres=" + moniker.Address + " Index= "+moniker.Index+", Group=" + moniker.Group);
            if (moniker.IsIndex(MonikerIndex.Home))
            {
                // ホーム
                _MyRoomTop.OnHomeClick();
            }
            else if (moniker.IsEqual(MonikerIndex.Advance, (int)AdvanceMenu.Event))
            {
                // イベント
                _MyRoomTop.OnAdvanceMapSelectClick();
            }
            else            
            if (moniker.IsEqual(MonikerIndex.Advance, (int)AdvanceMenu.Party))
            {
                // 出撃編成
                _MyRoomTop.OnAdvanceMapPartySelectClick();
            }
            else
            if (moniker.IsEqual(MonikerIndex.Troops, (int)TroopsMenu.Enhance))
            {
                // ユニット強化
                _MyRoomTop.OnTroopsUnitEnhanceViewClick();
            }
            else
                if (moniker.IsEqual(MonikerIndex.Troops, (int)TroopsMenu.LimitBreak))
            {
                // ユニット限界突破
                _MyRoomTop.OnTroopsUnitLimitBreakViewClick();
            }
            else
                if (moniker.IsEqual(MonikerIndex.Troops, (int)TroopsMenu.SpSkill))
            {
                // SPスキル強化
                _MyRoomTop.OnTroopsBuildupUnitsListClick();
            }
            else
                if (moniker.IsEqual(MonikerIndex.Troops, (int)TroopsMenu.Evolution))
                {
                    // ユニット進化
                    _MyRoomTop.OnTroopsUnitEvolutionBaseViewClick(true);
                }
            else
                if (moniker.IsEqual(MonikerIndex.Troops, (int)TroopsMenu.WorkPartyEdit))
                {
                    // ワークパーティ編成
                    _MyRoomTop.OnTroopsWorkPartySelectClick();
                }
            else
                if (moniker.IsEqual(MonikerIndex.Troops, (int)TroopsMenu.UnitRebirth))
                {
                    // ユニット合成
                 _MyRoomTop.OnTroopsUnitEvolutionBaseViewClick(true);
                }
            else
            {
                // それ以外
                _MyRoomTop.OnTroopsUnitListClick();
            }
        }
    }


    /// <summary>
    /// ホームへ戻るボタンコールバック
    /// </summary>
    public void OnBackHomeClick()
    {
        _MyRoomTop.OnHomeClick();
    }

    public void OnUnitPickupCardViewClick()
    {
        if (MenuGameData.GetInstance().SimpleViewPage == false)
        {
            // Creates the enlarged unit view once, keeps it for reuse until BeginPageOut destroys
            // it, and opens it on the focused unit's card with this object as the owner. Nothing
            // happens in simple view.
            OnChangePickupCardView();
            Unit unit = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
            if (_UnitViewInstance == null)
                _UnitViewInstance = Util.Instantiate(_UnitViewPrefab, _UnitViewAnchor.transform);
            if (_UnitViewInstance != null)
            {
                UnitViewController newUnitView = _UnitViewInstance.GetComponent<UnitViewController>();
                newUnitView.Initialize(_MenuBackground, _PickupModelController, UnitViewMode.Detail);
                newUnitView.OpenUnitCardView(unit, gameObject);
            }
        }
    }

    /// <summary>
    /// ユニット拡大カードビュー初期化＆オープン
    /// </summary>
    private void OnChangePickupCardView()
    {
    }

    /// <summary>
    /// ユニット拡大モデルビュー初期化＆オープン
    /// </summary>
    public void OnChangePickupModelView()
    {
    }

    /// <summary>
    /// ユニット拡大ビュークローズ
    /// </summary>
    /// <param name="unit_id"></param>
    public void OnCloseUnitPickupViewClick(long unit_id)
    {
        print("OnCloseUnitPickupViewClick : " + unit_id + " / FocusUnitID:" + MenuGameData.GetInstance().FocusUnitID);
        // The enlarged view reports the unit it ended on. If that differs from the focus, the
        // whole page and its header are rebuilt for that unit by calling BeginPageIn with null.
        // The null keeps the stored moniker.
        if (MenuGameData.GetInstance().FocusUnitID != unit_id)
        {
            MenuGameData.GetInstance().FocusUnitID = unit_id;
            BeginPageIn(null);
            _Header.BeginPageIn(null);
        }
    }

    public void OnChangeModelView()
    {
        print("+++++ ChangeModelView : " + _ViewChangeToggle.Lock);
        // A new preview model is built only when the focus has changed since the last build.
        // Otherwise only the mode and the active view change.
        if (_ActiveModelUnitID != MenuGameData.GetInstance().FocusUnitID)
        {
            /// インスタンス作成
            Unit unit = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
            if (unit != null)
            {
                // A master ID of 0 or below falls back to atlas 1. A missing weapon or cloth is
                // looked up with master ID 0, and a missing cloth is given level 0.
                int atlasID = (unit == null || unit.mst_id <= 0) ? 1 : unit.mst_id;
                Weapon weapon = Player.SearchWeapon(unit.weapon);
                MstWeapon.Param mWeapon = MstWeapon.instance.Search((weapon == null) ? 0 : weapon.mst_id);
                // アバター作成
                Avatar avatar = new Avatar();
                // The default inner upper and lower wear for the atlas are added first, at level
                // 1, before the unit's cloths are added on top.
                MstDefaultAvatar.Param defUnit = MstDefaultAvatar.instance.Search(atlasID);    // デフォルト下着設定
                if (defUnit != null)
                {
                    avatar.Add(defUnit.innerUpper, 1, AvatarType.Upper);
                    avatar.Add(defUnit.innerDowner, 1, AvatarType.Downer);
                }
                if (unit.cloths != null)
                foreach (long cloth_id in unit.cloths)
                {
                    Cloth cloth = Player.SearchCloth(cloth_id);
                    MstAvatar.Param mst = MstAvatar.instance.Search((cloth == null) ? 0 : cloth.mst_id);
                    avatar.Add(mst, (cloth == null) ? 0 : cloth.level);
                }
                // Destroys the old model before the asynchronous build, then shows the looping
                // waiting cursor. OnLoadDetailModel hides the cursor and parents the new model
                // when the build completes.
                if (_ModelInstance != null)
                {
                    Destroy(_ModelInstance);
                }
                _WaitingCursor.ResetToBeginning();
                _WaitingCursor.Play(true);
                _WaitingCursor.gameObject.SetActive(true);
                /// 動作モデルリソースセットアップ
                UnitFactory.instance.CreateUnitForPreview(atlasID, Vector3.zero, Quaternion.identity, false, mWeapon, avatar, OnLoadDetailModel);
                // The ID is recorded when the request is made, not when the model arrives, so a
                // second switch while the build is loading does not start another build.
                _ActiveModelUnitID = unit.id;
            }
        }

        MenuGameData.GetInstance().UnitDetailViewMode = 1;
        _CardView.gameObject.SetActive(false);
        _ModelView.gameObject.SetActive(true);
    }

    public void OnChangeCardView()
    {
        print("+++++ ChangeCardView : " + _ViewChangeToggle.Lock);
        if (_ActiveCardUnitID != MenuGameData.GetInstance().FocusUnitID)
        {
            /// カードアイコン読み込み
            Unit unit = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
            MstUnit.Param mUnit = MstUnit.instance.Search(unit.mst_id);
            _CardData = null;
            MeshRenderer mr = m_IcnPrizm.gameObject.GetComponent<MeshRenderer>();
            Material[] mats = mr.materials;
            // Rarity is clamped to the range 1 to 8 and used as the frame index: rarity 0 gives
            // frame 1 and slot 0, and rarity 10 gives frame 8 and slot 7. The frame prefab is
            // loaded the first time that rarity is shown.
            int rarity_idx = Mathf.Max(1, Mathf.Min(mUnit.rarity, 8));
            if (_UICardDataGo[rarity_idx-1] == null )
                _UICardDataGo[rarity_idx-1] = Resources.Load(ResourceNames.CardFrame(rarity_idx)) as GameObject;
            UICardData cardData  = _UICardDataGo[rarity_idx-1].GetComponent<UICardData>();
            m_IcnPrizm.blockSize = cardData.BlockSize;
            // Material slots, going by the textures set on them: slot 0 is the base with its prism
            // and lookup textures, slot 1 is the card art, slot 2 is the frame, and slot 3 is the
            // back. Slot 1 is cleared here so the previous unit's art is not shown while the new
            // card loads.
            mats[0].SetTexture("_MainTex", cardData.TextureBaseRGB);
            mats[0].SetTexture("_MaskTex", cardData.TextureBaseAAA);
            mats[0].SetTexture("_PrizmTex", cardData.TexturePrizm);
            mats[0].SetTexture("_LookupTex", cardData.TextureLockup);
            mats[1].SetTexture("_MainTex", null);
            mats[1].SetTexture("_MaskTex", null);
            mats[2].SetTexture("_MainTex", cardData.TextureFrameRGB);
            mats[2].SetTexture("_MaskTex", cardData.TextureFrameAAA);
            mats[3].SetTexture("_MainTex", cardData.TextureReverse);


            // The card resource is named by the unit's model ID, or by its unit ID when the model
            // ID is 0. OnLoadDetailCard fills slot 1 when the load completes.
            IconManager.GetInstance().LoadCard(ResourceNames.ModelCard((mUnit.model!=0)?mUnit.model:mUnit.id), string.Empty, OnLoadDetailCard);

            _ActiveCardUnitID = unit.id;
        }

        MenuGameData.GetInstance().UnitDetailViewMode = 0;
        _CardView.gameObject.SetActive(true);
        _ModelView.gameObject.SetActive(false);
    }

    private void OnDrag(Vector2 delta)
    {
        Vector3 euler = _DetailModelController.ModelPivot.transform.localRotation.eulerAngles;
        // Horizontal drag spins the model about the pivot's Y axis by the negated pixel delta. For
        // example, a drag of +10 turns it by -10 degrees.
        euler.y += -delta.x;
        _DetailModelController.ModelPivot.transform.localRotation = Quaternion.Euler(euler);
    }

    public void OnWeaponIconHold()
    {
        // Each hold handler acts only when that equipment slot has an item and the page is not
        // already a simple view. It sets the one focus ID for the held kind and zeroes the other,
        // so the equipment simple view knows whether to show a weapon or a cloth.
        if (_EquipmentIcons.WeaponID > 0 && MenuGameData.GetInstance().SimpleViewPage == false)
        {
            MenuGameData.GetInstance().ForcusWeaponID = _EquipmentIcons.WeaponID;
            MenuGameData.GetInstance().ForcusClothID = 0;
            _MyRoomTop.OnTroopsEquipmentSimpleViewClick(_ThisMoniker);
        }
    }

    public void OnUpperIconHold()
    {
        if (_EquipmentIcons.UpperID > 0 && MenuGameData.GetInstance().SimpleViewPage == false)
        {
            MenuGameData.GetInstance().ForcusClothID = _EquipmentIcons.UpperID;
            MenuGameData.GetInstance().ForcusWeaponID = 0;
            _MyRoomTop.OnTroopsEquipmentSimpleViewClick(_ThisMoniker);
        }
    }

    public void OnDownerIconHold()
    {
        if (_EquipmentIcons.DownerID > 0 && MenuGameData.GetInstance().SimpleViewPage == false)
        {
            MenuGameData.GetInstance().ForcusClothID = _EquipmentIcons.DownerID;
            MenuGameData.GetInstance().ForcusWeaponID = 0;
            _MyRoomTop.OnTroopsEquipmentSimpleViewClick(_ThisMoniker);
        }
    }

    public void OnHeadIconHold()
    {
        if (_EquipmentIcons.HeadID > 0 && MenuGameData.GetInstance().SimpleViewPage == false)
        {
            MenuGameData.GetInstance().ForcusClothID = _EquipmentIcons.HeadID;
            MenuGameData.GetInstance().ForcusWeaponID = 0;
            _MyRoomTop.OnTroopsEquipmentSimpleViewClick(_ThisMoniker);
        }
    }

    //====================================================================
    #region ====== 項目解説フキダシWBG ======

    // 攻撃力
    public void OnHoldBaseParamDetail()
    {
        Debug.Log("OnHoldBaseParamDetail");
        // Each explanation balloon reads a fixed message ID from the message master table. It
        // returns without opening anything when the row is missing or its text is empty, and
        // otherwise opens the shared tap window at depth 10, centered on _DetailPositionBase.
        int msgID = 10100;
        string desc = string.Empty;
        MstMessage.Param mst = MstMessage.instance.Search(msgID);
        if (mst != null)
        {
            desc = mst.message;
        }
        if (string.IsNullOrEmpty(desc))
            return;

        TapWindow.instance.OpenWindow(gameObject, 0.2f);
        TapWindow.instance.UIpanel.depth = 10; ;
        TapWindow.instance.SetPosition(_DetailPositionBase, TapWindow.BasePosition.Center);
        TapWindow.instance.SetLabelText(desc);
    }

    // 防御力
    public void OnHoldDefenseParamDetail()
    {
        Debug.Log("OnHoldDefenseParamDetail");
        int msgID = 10101;
        string desc = string.Empty;
        MstMessage.Param mst = MstMessage.instance.Search(msgID);
        if (mst != null)
        {
            desc = mst.message;
        }
        if (string.IsNullOrEmpty(desc))
            return;

        TapWindow.instance.OpenWindow(gameObject, 0.2f);
        TapWindow.instance.UIpanel.depth = 10; ;
        TapWindow.instance.SetPosition(_DetailPositionBase, TapWindow.BasePosition.Center);
        TapWindow.instance.SetLabelText(desc);
    }

    // 地形適性
    public void OnHoldTerrainParamDetail()
    {
        Debug.Log("OnHoldTerrainParamDetail");
        int msgID = 10102;
        string desc = string.Empty;
        MstMessage.Param mst = MstMessage.instance.Search(msgID);
        if (mst != null)
        {
            desc = mst.message;
        }
        if (string.IsNullOrEmpty(desc))
            return;

        TapWindow.instance.OpenWindow(gameObject, 0.2f);
        TapWindow.instance.UIpanel.depth = 10; ;
        TapWindow.instance.SetPosition(_DetailPositionBase, TapWindow.BasePosition.Center);
        TapWindow.instance.SetLabelText(desc);
    }

    // スキル
    public void OnHoldSkillParamDetail()
    {
        Debug.Log("OnHoldSkillParamDetail");

    }

    // 特性
    public void OnHoldTagParamDetail()
    {
        Debug.Log("OnHoldTagParamDetail");
        int msgID = 10104;
        string desc = string.Empty;
        MstMessage.Param mst = MstMessage.instance.Search(msgID);
        if (mst != null)
        {
            desc = mst.message;
        }
        if (string.IsNullOrEmpty(desc))
            return;

        TapWindow.instance.OpenWindow(gameObject, 0.2f);
        TapWindow.instance.UIpanel.depth = 10; ;
        TapWindow.instance.SetPosition(_DetailPositionBase, TapWindow.BasePosition.Center);
        TapWindow.instance.SetLabelText(desc);
    }
    //フキダシを閉じる
    public void OnReleaseHoldElea()
    {
        Debug.Log("OnReleaseHoldElea");
        // The balloon is closed only when a TapWindow instance exists, so releasing a hold with no
        // balloon open does nothing.
        if (TapWindow.IsInstance() != null)
        {
            TapWindow.instance.CloseWindow(false);
        }
    }

    #endregion
    //====================================================================
    #region ====== タップ検出 FingerGestures ======

    void OnEnable()
    {
        OnFingerEnable();
    }

    void OnDisable()
    {
        OnFingerDisable();
    }

    void OnFingerEnable()
    {
        // we want to know when fingers go down, move and when they're lifted back up
        FingerGestures.OnFingerDown += OnFingerDown;
        FingerGestures.OnFingerMove += OnFingerMove;
        FingerGestures.OnFingerUp += OnFingerUp;
    }

    void OnFingerDisable()
    {
        FingerGestures.OnFingerDown -= OnFingerDown;
        FingerGestures.OnFingerMove -= OnFingerMove;
        FingerGestures.OnFingerUp -= OnFingerUp;
    }

    void OnFingerDown(int fingerIndex, Vector2 fingerPos)
    {
    }

    void OnFingerMove(int fingerIndex, Vector2 fingerPos)
    {
    }

    void OnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
    {
    }
    #endregion
    /// <summary>
    /// ユニットのフィット効果のセットアップ
    /// </summary>
    /// <param name="unit"></param>
    private void FitEffectInit(Unit unit)
    {
        // Child object names inside each terrain's effect list. A result of 1 lights the
        // aura-shine effect and -1 lights the proper effect. Any other result leaves all effects
        // for that terrain hidden, because each list is switched off first.
        string FitEffectProper = "TerrainProper";
        string FitEffectAuraMiniShine = "TerrainProper_AuraMiniShine";

        int plain = UnitManager.GetPlain(unit);
        _FitEffectPlain.SetActiveALL(false);
        switch (UnitManager.Get_MapReasonableResult(plain))
        {
            case 1:
                _FitEffectPlain.GetGameObject(FitEffectAuraMiniShine).SetActive(true);
                break;
            case -1:
                _FitEffectPlain.GetGameObject(FitEffectProper).SetActive(true);
                break;
        }

        int wasteland = UnitManager.GetWasteland(unit);
        _FitEffectWasteland.SetActiveALL(false);
        switch (UnitManager.Get_MapReasonableResult(wasteland))
        {
            case 1:
                _FitEffectWasteland.GetGameObject(FitEffectAuraMiniShine).SetActive(true);
                break;
            case -1:
                _FitEffectWasteland.GetGameObject(FitEffectProper).SetActive(true);
                break;
        }

        int desert = UnitManager.GetDesert(unit);
        _FitEffectDesert.SetActiveALL(false);
        switch (UnitManager.Get_MapReasonableResult(desert))
        {
            case 1:
                _FitEffectDesert.GetGameObject(FitEffectAuraMiniShine).SetActive(true);
                break;
            case -1:
                _FitEffectDesert.GetGameObject(FitEffectProper).SetActive(true);
                break;
        }

        int water = UnitManager.GetWater(unit);
        _FitEffectWater.SetActiveALL(false);
        switch (UnitManager.Get_MapReasonableResult(water))
        {
            case 1:
                _FitEffectWater.GetGameObject(FitEffectAuraMiniShine).SetActive(true);
                break;
            case -1:
                _FitEffectWater.GetGameObject(FitEffectProper).SetActive(true);
                break;
        }

        int bush = UnitManager.GetBush(unit);
        _FitEffectBush.SetActiveALL(false);
        switch (UnitManager.Get_MapReasonableResult(bush))
        {
            case 1:
                _FitEffectBush.GetGameObject(FitEffectAuraMiniShine).SetActive(true);
                break;
            case -1:
                _FitEffectBush.GetGameObject(FitEffectProper).SetActive(true);
                break;
        }

        int air = UnitManager.GetAir(unit);
        _FitEffectAir.SetActiveALL(false);
        switch (UnitManager.Get_MapReasonableResult(air))
        {
            case 1:
                _FitEffectAir.GetGameObject(FitEffectAuraMiniShine).SetActive(true);
                break;
            case -1:
                _FitEffectAir.GetGameObject(FitEffectProper).SetActive(true);
                break;
        }
    }

    private void TagTextEleaReSize()
    {
        
        // Resizes the base and hold-area sprites to the tag text height plus 150, with 150 as the
        // minimum. For example, a tag height of 40 gives 190, and a height of -20 gives 130, which
        // is raised to 150. It exits quietly when the stat list has no ObjectList.
        ObjectList pparams = _UnitParams.gameObject.GetComponent<ObjectList>();
        if (pparams == null)
            return;
        Vector2 vec = _UnitParams.GetTagEleaSize();
        int cHeight = 150;
        int NewHeight = (int)vec.y + cHeight;

        if(NewHeight < 150){
               NewHeight = 150;
        }

        pparams.GetGameObject("base").GetComponent<UISprite>().height = NewHeight;
        pparams.GetGameObject("HoldElea").GetComponent<UISprite>().height = NewHeight;
        
    }
}
