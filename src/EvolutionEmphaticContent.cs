/*
 * Shows one limit-break unit as a card. OpenEmphaticUnitContent first calls Release, then stores
 * the unit id and the message receiver and fills the status through SetUnitStatus. Next it sets up
 * the four prism materials from a frame prefab chosen by rarity and asks IconManager for the card
 * art. The art arrives later in OnLoadDetailCard, which fills the second material. Close releases
 * the view, clears the prism and unlinks that callback from IconManager. Clicks are sent with
 * SendMessage to the GameObject passed in as owner, and nothing is sent while none is set.
 */
using UnityEngine;

/// <summary>
/// 限界突破ユニットのUI表示ユニット.
/// </summary>
public class EvolutionEmphaticContent : UnitBaseContent
{
    [SerializeField]
    private UILabel _Percent; // 進化までのパーセンテージ.
    [SerializeField]
    private Prizm _IcnPrizm; // visual card effect.

    private GameObject _MessageReceiver; // Message send target.
    private long _UnitID; // 限界突破ユニットID.
    private IconDataRef _CardData; // カード画像.
    /// <summary>
    /// Frame prefabs loaded from Resources, indexed by rarity minus one, so each of the eight
    /// rarities is loaded at most once per instance.
    /// </summary>
    private GameObject[] _UICardDataGo = new GameObject[8];

    public GameObject MessageReceiver { get { return _MessageReceiver; } set { _MessageReceiver = value; } }
    public long UnitID { get { return _UnitID; } }

    /// <summary>
    /// 表示初期化.
    /// </summary>
    /// <param name="owner">送信先に使われる</param>
    /// <param name="unit_id">ユニットID</param>
    public void OpenEmphaticUnitContent(GameObject owner, long unit_id) {
        // Release runs before the new id and receiver are stored, so reopening the same content
        // for another unit starts from a released state.
        Release();

        _UnitID = unit_id;
        _MessageReceiver = owner;

        // ステータス更新.
        SetUnitStatus(unit_id);

        // The owned unit's master id looks up the master parameters, which supply the rarity and
        // model used below.
        Unit user_data = Player.SearchUnit(_UnitID);
        MstUnit.Param param = MstUnit.instance.Search(user_data.mst_id);
        // visual card effect.
        _CardData = null;
        if (_IcnPrizm != null) {
            MeshRenderer meshRenderer = _IcnPrizm.gameObject.GetComponent<MeshRenderer>();

            Material[] materials = meshRenderer.materials;
            // カードの色
            int rarity = Mathf.Max(1, Mathf.Min(param.rarity, 8));
            if (_UICardDataGo[rarity - 1] == null) {
                _UICardDataGo[rarity - 1] = Resources.Load(ResourceNames.CardFrame(rarity)) as GameObject;
            }
            UICardData ucd = _UICardDataGo[rarity - 1].GetComponent<UICardData>();
            _IcnPrizm.blockSize = ucd.BlockSize;
            materials[0].SetTexture("_MainTex", ucd.TextureBaseRGB);
            materials[0].SetTexture("_MaskTex", ucd.TextureBaseAAA);
            materials[0].SetTexture("_PrizmTex", ucd.TexturePrizm);
            materials[0].SetTexture("_LookupTex", ucd.TextureLockup);
            // Material 1 is emptied here and filled only when the card art load reports back in
            // OnLoadDetailCard.
            materials[1].SetTexture("_MainTex", null);
            materials[1].SetTexture("_MaskTex", null);
            materials[2].SetTexture("_MainTex", ucd.TextureFrameRGB);
            materials[2].SetTexture("_MaskTex", ucd.TextureFrameAAA);
            materials[3].SetTexture("_MainTex", ucd.TextureReverse);
           
            // A model of 0 means the art is loaded by the unit's own id: model 0 with id 120 loads
            // 120, and model 45 with id 120 loads 45.
            int modelID = (param.model != 0) ? param.model : param.id;
            IconManager.GetInstance().LoadCard(ResourceNames.ModelCard(modelID), string.Empty, OnLoadDetailCard);
        }

        gameObject.SetActive(true);
    }

    /// <summary>
    /// 進化までのパーセンテージ.
    /// </summary>
    /// <param name="percent"></param>
    public void SetEvolutionPercent(int percent) {
        _Percent.text = percent.ToString();
    }

    public void Close() {
        Release();
        Prizm.Clear(_IcnPrizm, false);
        _CardData = null;
        // Unlinking stops a pending card load from calling OnLoadDetailCard for this content after
        // Close.
        IconManager.GetInstance().DelegateUnlink(OnLoadDetailCard);
    }

    private void OnLoadDetailCard(IconDataRef icon) {
        _CardData = icon;
        // A null result leaves material 1 with the empty textures set in OpenEmphaticUnitContent.
        if(_CardData != null) {
            MeshRenderer rnd = _IcnPrizm.gameObject.GetComponent<MeshRenderer>();
            Material[] materials = rnd.materials;
            materials[1].SetTexture("_MainTex", _CardData.Data.TextureRGB);
            materials[1].SetTexture("_MaskTex", _CardData.Data.TextureAAA);
        }
    }

    public override void OnContentIconClick() {
        if (_MessageReceiver != null) {
            _MessageReceiver.SendMessage("OnContentIconClick", this, SendMessageOptions.DontRequireReceiver);
        }
    }
    public void OnUnitLimitBreakClick() {
        if (_MessageReceiver != null) {
            _MessageReceiver.SendMessage("OnUnitLimitBreakClick", this, SendMessageOptions.DontRequireReceiver);
        }
    }
}
