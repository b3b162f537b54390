/*
 * Runs the gacha result screen. LoadResources clears the previous run and builds one card object
 * per result under a grid. Non-bonus units, weapons and avatars that are new or rarity 4 and up
 * are queued for a full-screen reveal effect. Begin either steps through that queue, advanced by
 * OnEffectPrizmCardClicked, or goes straight to the grid through OnEffectSkipClicked, which starts
 * the gauge; when the gauge finishes, OnAnimationEndEvent picks the bottom buttons. Clicking a
 * grid icon opens a detail popup with an asynchronously loaded 3D preview, and ClosePrizmCard
 * tears down whichever popup, model and pending load is current.
 */
using System.Collections.Generic;
using UnityEngine;

public class GachaResultListView : MonoBehaviour {

    [SerializeField]
    GameObject _ResultIconPrefab;

    [SerializeField]
    GameObject _CardDetailPrefab;

    [SerializeField]
    GameObject _CardEffectPrefab;

    [SerializeField]
    GameObject _UIModelRoot;

    [SerializeField]
    GameObject _UIModelCamera;

    [SerializeField]
    GameObject _UICardRoot;

    [SerializeField]
    GameObject _ModelPivot;

    [SerializeField]
    GameObject _ModelRotate;

    [SerializeField]
    GameObject _DetailAnchor;

    [SerializeField]
    GameObject _BackButton;

    [SerializeField]
    GachaElementButton _OneMoreButton;

    [SerializeField]
    GameObject _BonusButton;

    [SerializeField]
    GameObject _CardEffectBackground;

    [SerializeField]
    GameObject _CardAnchor;

    [SerializeField]
    MasteryGauge _ExpBar;

    [SerializeField]
    GameObject _GaugeMax;

    [SerializeField]
    UIGrid _Grid;

    [SerializeField]
    BlurEffect _Blur;

    [SerializeField]
    SEAudioClip _MaxGaugeClip;
    [SerializeField]
    SEAudioClip _EffectCardClip;
    [SerializeField]
    SEAudioClip _CardClose;

    [SerializeField]
    GameObject _UpLevelPrefab;

    [SerializeField]
    GameObject _SNSButton;

    [SerializeField]
    GameObject _UIRoot;

    //ロード待ちのコールバック
    Coroutine _LoadModelCallBack;
    //プリザムカードのリソースがロードできるまで、カウントしたよ
    int _ResorceLoadedCount;
    //ポップアップの詳細カード
    GameObject _InstCardDetail;
    //ポップアップの詳細画面
    GameObject _InstCardEffect;

    //表示してるアバターの服やら武器やら
    GameObject _EquipmentModel;

    //ガチャ結果のカード達
    List<GameObject> _PrizmCardInstList = new List<GameObject>();

    //セレクト中かどうか
    bool _IsPopupCard;

    //ゲージ変化前
    float _BeforeGaugePercent;
    //ゲージ変化後
    float _AfterGaugePercent = 100f;
    //ゲージある？
    bool _GaugeOn;

    //出現演出用リスト
    List<PrizmCardControl> _PopupList = new List<PrizmCardControl>();

    //次のボタンタイプ
    NextGachaButtonType _NextButtonType;

    /// <summary>
    /// Begin reads GaugeOn and OnEffectSkipClicked passes both percents to the bar, so these are
    /// set before Begin. AfterGaugePercent starts at 100 if never set.
    /// </summary>
    public float BeforeGaugePercent { get { return _BeforeGaugePercent; } set { _BeforeGaugePercent = value; } }
    public float AfterGaugePercent { get { return _AfterGaugePercent; } set { _AfterGaugePercent = value; } }
    public bool GaugeOn { get { return _GaugeOn; } set { _GaugeOn = value; } }

    // リソースが揃ってるか調べる
    public bool IsResourceLoaded
    {
        // A card counts as ready when its object is gone, it has no PrizmCardControl, or it
        // reports loaded or idling. An empty list gives 0 >= 0, so it reads as ready at once.
        get
        {
            int lCount = 0;
            foreach (GameObject prizm in _PrizmCardInstList)
            {
                if (prizm == null)
                {
                    lCount++;
                }
                else
                {
                    PrizmCardControl LPrizmCard = prizm.GetComponent<PrizmCardControl>();
                    if (LPrizmCard == null || LPrizmCard.IsLoaded || LPrizmCard.IsIdling)
                    {
                        lCount++;
                    }
                }
            }

            // Each entry adds at most one to the count, so this is true only when every card is
            // ready.
            return lCount >= _PrizmCardInstList.Count;
        }
    }

    /// <summary>
    /// Only OnAnimationEndEvent reads this, to pick the button layout, so it must be set before the
    /// gauge animation ends.
    /// </summary>
    public NextGachaButtonType NextButtonType { get { return _NextButtonType; } set { _NextButtonType = value; } }

    /// <summary>
    /// ガシャの結果リストをもらう
    /// </summary>
    public void LoadResources(List<GachaResultListItem> gachaResults)
    {
        // Release also deactivates this object, clears the reveal queue and detaches the gauge
        // handlers, which is why the object is reactivated right after.
        Release();

        // ルートのオブジェクトのセット
        gameObject.SetActive(true);

        _GaugeMax.SetActive(false);

        if (_EquipmentModel != null)
        {
            Destroy(_EquipmentModel);
            _EquipmentModel = null;
        }

        int index = 0;
        int gachaSize = gachaResults.Count;

        foreach (var r in gachaResults)
        {
            if (r.ItemType == RewardType.Unit)
            {
                MstUnit.Param param = MstUnit.instance.Search(r.PickUpID);
                // A single result is drawn at 2.5 times scale. Any larger pull uses unit scale so
                // the cards fit the grid.
                PrizmCardControl LCard = CreateElement(gachaSize == 1);
                if (LCard != null)
                {
                    LCard.LoadCard(param, r.IsNew, r.IsBonusItem, r.IsEventItem, gameObject);

                    // Bonus items are never revealed. For example, a new rarity-2 unit is queued,
                    // a duplicate rarity-5 unit is queued, and a bonus rarity-5 unit is not.
                    if (r.IsBonusItem == false)
                    {
                        if (r.IsNew || param.rarity >= 4)
                        {
                            _PopupList.Add(LCard);
                        }
                    }
                }
            }
            else if (r.ItemType == RewardType.Weapon)
            {
                MstWeapon.Param param = MstWeapon.instance.Search(r.PickUpID);
                PrizmCardControl LCard = CreateElement(gachaSize == 1);
                if (LCard != null)
                {
                    LCard.LoadCard(param, r.IsNew, r.IsBonusItem, r.IsEventItem, gameObject);

                    if (r.IsBonusItem == false)
                    {
                        if (r.IsNew || param.rarity >= 4)
                        {
                            _PopupList.Add(LCard);
                        }
                    }
                }
            }
            else if (r.ItemType == RewardType.Avatar)
            {
                MstAvatar.Param param = MstAvatar.instance.Search(r.PickUpID);
                PrizmCardControl LCard = CreateElement(gachaSize == 1);
                if (LCard != null)
                {
                    LCard.LoadCard(param, r.IsNew, r.IsBonusItem, r.IsEventItem, gameObject);

                    if (r.IsBonusItem == false)
                    {
                        if (r.IsNew || param.rarity >= 4)
                        {
                            _PopupList.Add(LCard);
                        }
                    }
                }
            }
            else if (r.ItemType == RewardType.Item)
            {
                // Items take no new flag and are never queued for the reveal effect. They appear
                // only in the grid.
                MstItem.Param param = MstItem.instance.Search(r.PickUpID);
                PrizmCardControl LCard = CreateElement(gachaSize == 1);
                if (LCard != null)
                {
                    LCard.LoadCard(param, r.IsBonusItem, r.IsEventItem, gameObject);
                }
            }
            else
            {
                // Any other reward type gets no card at all and is only logged.
                print("********** Other:" + r.PickUpID);
            }


            index++;
        }

    }

    /// <summary>
    /// ロード完了初期化
    /// </summary>
    public void Begin(Gachalist gachalist)
    {
        // All bottom buttons start hidden and the reveal background is shown. The buttons appear
        // only when OnAnimationEndEvent runs.
        _OneMoreButton.Initialize(gachalist);

        _CardEffectBackground.SetActive(true);
        _CardAnchor.SetActive(false);
        _BackButton.SetActive(false);
        _OneMoreButton.gameObject.SetActive(false);
        _BonusButton.SetActive(false);

        gameObject.SetActive(true);

        // 演出用のカードがあれば演出モードに入る
        if (_PopupList.Count > 0)
        {
            // Only the head of the queue is shown now. Each later card is shown as
            // OnEffectPrizmCardClicked removes the current one.
            PopupEffectPrizmCard(_PopupList[0]);
        }
        else
        {
            // With nothing to reveal, the effect sound still plays once and the screen jumps
            // straight to the grid and gauge.
            _EffectCardClip.Play();

            OnEffectSkipClicked();
        }

        // These handlers are removed again in Release, which LoadResources calls before the next
        // run.
        if (_GaugeOn)
        {
            _ExpBar.OnAnimationEndEvent += OnAnimationEndEvent;
            _ExpBar.OnLevelUpEvent += OnLevelUpEvent;
        }
        else
        {
            // With no gauge, the bar is hidden and the buttons are laid out immediately, because
            // no animation will end to trigger it.
            _ExpBar.gameObject.SetActive(false);
            OnAnimationEndEvent();
        }

        _UIRoot.SetActive(true);
    }

    /// <summary>
    /// 解放
    /// </summary>
    public void Release()
    {
        // Runs from LoadResources and OnDestroy. It destroys every grid card, closes any popup,
        // empties the reveal queue, unhooks the gauge events and hides the screen.
        _CardAnchor.SetActive(false);

        foreach (GameObject elm in _PrizmCardInstList)
        {
            if (elm != null)
            {
                Destroy(elm);
            }
        }

        _PrizmCardInstList.Clear();

        ClosePrizmCard();

        _PopupList.Clear();

        // Removing a handler that was never added has no effect on a C# event, so this also works
        // when GaugeOn was false.
        _ExpBar.OnAnimationEndEvent -= OnAnimationEndEvent;
        _ExpBar.OnLevelUpEvent -= OnLevelUpEvent;

        gameObject.SetActive(false);
    }

    /// <summary>
    /// レベルアップ時
    /// </summary>
    void OnLevelUpEvent(int level)
    {
        // Plays the max-gauge sound, shows the max marker (LoadResources hides it again) and
        // spawns the level-up effect as a child of the bar.
        _MaxGaugeClip.Play();

        _GaugeMax.SetActive(true);
        // 花火エフェクト
        Util.Instantiate(_UpLevelPrefab, _ExpBar.transform);
    }

    /// <summary>
    /// Gaugeが終わった時点で呼ばれる
    /// ボタン状態オン
    /// </summary>
    void OnAnimationEndEvent()
    {
        // There are three layouts. SpecialGaugeOn shows only the bonus button. OneMore places back
        // and one-more side by side at x -148 and 148. Any other value shows the back button
        // centred at x 0.
        if (_NextButtonType == NextGachaButtonType.SpecialGaugeOn)
        {
            _BackButton.SetActive(false);
            _OneMoreButton.gameObject.SetActive(false);
            _BonusButton.SetActive(true);
        }
        else if (_NextButtonType == NextGachaButtonType.OneMore)
        {
            _BackButton.transform.localPosition = new Vector3(-148, 0, 0);
            _BackButton.SetActive(true);
            _OneMoreButton.transform.localPosition = new Vector3(148, 0, 0);
            _OneMoreButton.gameObject.SetActive(true);
            _BonusButton.SetActive(false);
        }
        else
        {
            _BackButton.transform.localPosition = new Vector3(0, 0, 0);
            _BackButton.SetActive(true);
            _OneMoreButton.gameObject.SetActive(false);
            _BonusButton.SetActive(false);
        }
    }

    /// <summary>
    /// カードの要素を作る
    /// </summary>
    private PrizmCardControl CreateElement(bool isScaling)
    {
        // The card is parented to the grid and recorded in _PrizmCardInstList, so Release destroys
        // it and IsResourceLoaded checks it. The return value is null if the prefab lacks
        // PrizmCardControl.
        GameObject LInst = Instantiate(_ResultIconPrefab) as GameObject;
        LInst.transform.parent = _Grid.transform;
        LInst.transform.localPosition = Vector3.zero;
        LInst.transform.localScale = !isScaling ? Vector3.one : new Vector3(2.5f, 2.5f, 2.5f);
        LInst.SetActive(true);
        _PrizmCardInstList.Add(LInst);
        return LInst.GetComponent<PrizmCardControl>();
    }

    /// <summary>
    /// プリザムカードを閉じる
    /// </summary>
    public void ClosePrizmCard()
    {
        if (_Blur != null)
        {
            _Blur.enabled = false;
        }

        // Stops a preview load that is still running, so its callback does not attach a model
        // after the popup is gone.
        if (_LoadModelCallBack != null)
        {
            UnitFactory.instance.StopCoroutine(_LoadModelCallBack);
            _LoadModelCallBack = null;
        }

        if (_InstCardDetail != null)
        {
            Destroy(_InstCardDetail);
            _InstCardDetail = null;
        }

        if (_InstCardEffect != null)
        {
            Destroy(_InstCardEffect);
            _InstCardEffect = null;
        }

        if (_EquipmentModel != null)
        {
            Destroy(_EquipmentModel);
            _EquipmentModel = null;
        }

        _UIModelRoot.SetActive(false);
        _UIModelCamera.SetActive(false);
        // The SNS button is shown whenever no detail popup is open; PopupSimplePrizmCard hides it.
        _SNSButton.SetActive(true);
    }

    /// <summary>
    /// 詳細画面
    /// </summary>
    private void PopupSimplePrizmCard(PrizmCardControl prizmCard)
    {
        // The blur is turned on behind the detail card, which is created under the detail anchor
        // and told about this object.
        if (_Blur != null)
        {
            _Blur.enabled = true;
        }

        // 詳細インスタンス
        _InstCardDetail = Util.Instantiate(_CardDetailPrefab, _DetailAnchor.transform);
        _InstCardDetail.transform.localPosition = Vector3.zero;
        _InstCardDetail.transform.localScale = Vector3.one;
        _InstCardDetail.GetComponent<PopupPrizmCard>().Initialize(prizmCard, gameObject);
        // Only weapons and avatars get a 3D preview. Their popup shows a loading state until the
        // load callback clears it. Other card types show the card alone.
        if (prizmCard.CardType == PrizmCardType.Weapon)
        {
            MstWeapon.Param param = MstWeapon.instance.Search(prizmCard.MasterID);
            _LoadModelCallBack = UnitFactory.instance.CreateWeaponForPreview(param.id, Vector3.zero, Quaternion.identity, OnLoadWeaponModel);
            _UIModelRoot.SetActive(true);

            _UIModelCamera.SetActive(true);
            _InstCardDetail.GetComponent<PopupPrizmCard>().LoadingEffect = true;
        }
        else if (prizmCard.CardType == PrizmCardType.Avatar)
        {
            MstAvatar.Param param = MstAvatar.instance.Search(prizmCard.MasterID);
            _LoadModelCallBack = UnitFactory.instance.CreateAvatarForPreview(param.id, Vector3.zero, Quaternion.identity, OnLoadClothModel);
            _UIModelRoot.SetActive(true);

            _UIModelCamera.SetActive(true);
            _InstCardDetail.GetComponent<PopupPrizmCard>().LoadingEffect = true;
        }

        _SNSButton.SetActive(false);
    }

    /// <summary>
    /// カードエフェクトを表示
    /// </summary>
    private void PopupEffectPrizmCard(PrizmCardControl prizmCard)
    {
        // Closing first keeps at most one effect popup, preview model and pending load alive as
        // the queue advances.
        ClosePrizmCard();

        _EffectCardClip.Play();

        // エフェクトインスタンス
        _InstCardEffect = Util.Instantiate(_CardEffectPrefab, _UICardRoot.transform);
        _InstCardEffect.transform.localPosition = Vector3.zero;
        _InstCardEffect.transform.localScale = Vector3.one;
        _InstCardEffect.GetComponent<PopupEffectPrizmCard>().Initialize(prizmCard, gameObject);
        _InstCardEffect.gameObject.SetActive(true);

        if (prizmCard.CardType == PrizmCardType.Weapon)
        {
            MstWeapon.Param param = MstWeapon.instance.Search(prizmCard.MasterID);
            _LoadModelCallBack = UnitFactory.instance.CreateWeaponForPreview(param.id, Vector3.zero, Quaternion.identity, OnLoadWeaponModel);
            _UIModelRoot.SetActive(true);
            _InstCardEffect.GetComponent<PopupPrizmCard>().LoadingEffect = true;
        }
        else if (prizmCard.CardType == PrizmCardType.Avatar)
        {
            MstAvatar.Param param = MstAvatar.instance.Search(prizmCard.MasterID);
            _LoadModelCallBack = UnitFactory.instance.CreateAvatarForPreview(param.id, Vector3.zero, Quaternion.identity, OnLoadClothModel);
            _UIModelRoot.SetActive(true);
            _InstCardEffect.GetComponent<PopupPrizmCard>().LoadingEffect = true;
        }

        // The model camera stays off during the reveal effect, even when a weapon or avatar
        // preview was started above; only the detail popup turns it on.
        _UIModelCamera.SetActive(false);
    }

    /// <summary>
    /// 破棄時
    /// </summary>
    private void OnDestroy()
    {
        // Cleans up the cards and popups when the screen object is destroyed.
        Release();
    }

    /// <summary>
    /// 武器モデルロード完了
    /// </summary>
    private void OnLoadWeaponModel(WeaponController wc)
    {
        // A null controller leaves everything as it was, including the popup's loading state.
        if (wc != null)
        {
            _EquipmentModel = wc.gameObject;
            _EquipmentModel.transform.parent = _ModelPivot.transform;
            _EquipmentModel.transform.localPosition = Vector3.zero;
            _EquipmentModel.transform.localScale = Vector3.one;
            _EquipmentModel.transform.localRotation = Quaternion.identity;
            var img = _EquipmentModel.GetComponent<ModelImageSetup>();
            if (img != null)
            {
                _ModelPivot.transform.localPosition = img.m_TargetCenter;
                // The scale is 0.33 divided by the negated camera depth. For example, a depth of
                // -3 gives 1/3 × 0.33 ≈ 0.11. A negative depth is what yields a positive scale.
                float rateSize = 1 / (img.m_CameraDepth * (-1)) * 0.33f;

                print("scaling : " + rateSize);
                _ModelRotate.transform.localScale = new Vector3(rateSize, rateSize, rateSize);
                _ModelRotate.transform.localRotation = Quaternion.Euler(img.m_TargetRotate);
            }

            // The loading state is cleared on whichever popup is open, detail or effect.
            if (_InstCardDetail != null)
            {
                _InstCardDetail.GetComponent<PopupPrizmCard>().LoadingEffect = false;
            }

            if (_InstCardEffect != null)
            {
                _InstCardEffect.GetComponent<PopupPrizmCard>().LoadingEffect = false;
            }
        }
    }

    /// <summary>
    /// あばたモデルロード完了
    /// </summary>
    private void OnLoadClothModel(GameObject go)
    {
        // Works like OnLoadWeaponModel, but it receives the object directly and sets the root
        // object's layer. Child objects keep their own layers.
        if (go != null)
        {
            _EquipmentModel = go;
            _EquipmentModel.layer = 17;
            _EquipmentModel.transform.parent = _ModelPivot.transform;
            _EquipmentModel.transform.localPosition = Vector3.zero;
            _EquipmentModel.transform.localScale = Vector3.one;
            _EquipmentModel.transform.localRotation = Quaternion.identity;
            var img = _EquipmentModel.GetComponent<ModelImageSetup>();
            if (img != null)
            {
                _ModelPivot.transform.localPosition = img.m_TargetCenter;
                float rateSize = 1 / (img.m_CameraDepth * (-1)) * 0.33f;

                print("scaling : " + rateSize);
                _ModelRotate.transform.localScale = new Vector3(rateSize, rateSize, rateSize);
                _ModelRotate.transform.localRotation = Quaternion.Euler(img.m_TargetRotate);
            }

            if (_InstCardDetail != null)
            {
                _InstCardDetail.GetComponent<PopupPrizmCard>().LoadingEffect = false;
            }

            if (_InstCardEffect != null)
            {
                _InstCardEffect.GetComponent<PopupPrizmCard>().LoadingEffect = false;
            }
        }
    }

    /// <summary>
    /// カードアイコンクリック
    /// </summary>
    void OnIconClicked(PrizmCardControl prizmCard)
    {
        // The flag blocks a second popup while one is open. Only OnCardDetailClicked clears it.
        if (!_IsPopupCard)
        {
            _IsPopupCard = true;

            PopupSimplePrizmCard(prizmCard);
        }
    }

    /// <summary>
    /// Popupカードクリック
    /// </summary>
    void OnCardDetailClicked()
    {
        // Closing is done only while the flag is set, so a stray click with no popup plays no
        // close sound.
        print("OnCardDetailClicked");

        // 詳細インスタンス
        if (_IsPopupCard)
        {
            ClosePrizmCard();

            _IsPopupCard = false;

            _CardClose.Play();
        }
    }

    /// <summary>
    /// エフェクトを飛ばす
    /// </summary>
    public void OnEffectSkipClicked()
    {
        // Emptying the queue ends the reveal sequence. The grid is then shown in place of the
        // effect background, and the gauge animates from the before percent to the after percent.
        _PopupList.Clear();

        ClosePrizmCard();
        _CardEffectBackground.SetActive(false);
        _CardAnchor.SetActive(true);

        _ExpBar.SetGaugeParamF(_BeforeGaugePercent, _AfterGaugePercent, true);
    }

    /// <summary>
    /// エフェクトカードが押された
    /// </summary>
    public void OnEffectPrizmCardClicked()
    {
        // Drops the card just revealed and shows the next one. For example, with two queued, the
        // first click shows the second and the second click empties the queue and falls through to
        // the skip.
        if (_PopupList.Count > 0)
        {
            _PopupList.RemoveAt(0);

            if (_PopupList.Count > 0)
            {
                PopupEffectPrizmCard(_PopupList[0]);
            }
        }

        // リストがなくなったらスキップ
        if (_PopupList.Count == 0)
        {
            OnEffectSkipClicked();
        }
    }
}
