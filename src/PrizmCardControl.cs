/*
 * Base component for a card drawn on a Prizm plate. Each LoadCard overload resets the badge flags,
 * stores the name and stats from a master record, and picks a frame by rarity to texture the
 * plate. It then asks IconManager for an image asynchronously. Unit cards receive a full card
 * image in OnLoadCard, which writes into plate material slot 1. Weapons, avatars and items receive
 * a small icon in OnLoadIcon, which shows it on the separate icon renderer. Clone replays the same
 * callbacks with another card's data so that a second card looks identical. Clear and OnDestroy
 * unlink both callbacks from IconManager.
 */
using UnityEngine;

public class PrizmCardControl : MonoBehaviour {

    /// <summary>
    /// The state is None until a LoadCard call sets it to Loading, and either load callback sets it
    /// to Loaded. Clear sets it back to None.
    /// </summary>
    public enum State {
        None,
        Loading,
        Loaded,
    }

    [SerializeField]
    protected Prizm _CardPlate;

    [SerializeField]
    protected MeshRenderer _CardIcon;

    [SerializeField]
    protected UISprite _NewIcon;

    [SerializeField]
    protected UISprite _BonusIcon;

    [SerializeField]
    protected GameObject _Event;

    protected GameObject _Owner;
    private bool _IsCard;
    private bool _IsNew;
    private bool _IsBonus;
    private bool _IsEvent;
    private string _Name;
    private int _Life;
    private int _Attack;
    private int _Defense;
    private int _Cost;
    private State _State;
    private int _MasterID;
    private PrizmCardType _CardType;
    private IconDataRef _IconData;
    private UICardData _CardData;
    /// <summary>
    /// Per-instance cache of card frame prefabs, indexed by rarity - 1 with the rarity clamped to
    /// 1..8.
    /// </summary>
    private GameObject[] _UICardDataGo = new GameObject[8];

    public bool IsCardIcon { get { return _IsCard; } }
    public bool IsNew { get { return _IsNew; } }
    public bool IsBonus { get { return _IsBonus; } }
    public bool IsEvent { get { return _IsEvent; } }
    public string Name { get { return _Name; } }
    public int Life { get { return _Life; } }
    public int Attack { get { return _Attack; } }
    public int Defense { get { return _Defense; } }
    public int Cost { get { return _Cost; } }
    public bool IsIdling { get { return _State == State.None; } }
    public bool IsLoading { get { return _State == State.Loading; } }
    public bool IsLoaded { get { return _State == State.Loaded; } }
    public int MasterID { get { return _MasterID; } }
    public PrizmCardType CardType { get { return _CardType; } }
    public IconDataRef IconData { get { return _IconData; } }
    public UICardData CardData { get { return _CardData; } }

    /// <summary>
    /// Clone replays the source card's load callback with its IconDataRef. The callback is chosen
    /// by IsCardIcon, so a unit image goes to plate slot 1 and other icons go to the icon renderer.
    /// It then copies the badge visibility and the frame textures. The name and stat fields are not
    /// copied, so callers read them from the source card.
    /// </summary>
    public void Clone( PrizmCardControl prizmCard ) {
        if (prizmCard.IsCardIcon) {
            OnLoadCard( prizmCard.IconData );
        }
        else {
            OnLoadIcon( prizmCard.IconData );
        }
        if (_NewIcon != null) {
            _NewIcon.gameObject.SetActive( prizmCard.IsNew );
        }
        if (_BonusIcon != null) {
            _BonusIcon.gameObject.SetActive( prizmCard.IsBonus );
        }
        if (_Event != null) {
            _Event.SetActive( prizmCard.IsEvent );
        }
        SetTexture( prizmCard.CardData );
    }

    private void SetParameter(string name, int life, int attack, int defense, int cost) {
        _Name = name;
        _Life = life;
        _Attack = attack;
        _Defense = defense;
        _Cost = cost;
    }

    /// <summary>
    /// Called first by every LoadCard overload. It drops any earlier icon reference before the new
    /// request is made.
    /// </summary>
    private void InitLoading(bool isNew, bool isBonus, bool isEvent, GameObject owner) {
        _IconData = null;
        _Owner = owner;
        _IsNew = isNew;
        _IsBonus = isBonus;
        _IsEvent = isEvent;
    }

    /// <summary>
    /// Unit overload. It requests a full card image from IconManager, so the result arrives in
    /// OnLoadCard.
    /// </summary>
    public void LoadCard(MstUnit.Param mstUnit, bool isNew, bool isBonus, bool isEvent, GameObject owner) {
        InitLoading(isNew, isBonus, isEvent, owner);

        _CardType = PrizmCardType.Unit;
        _MasterID = mstUnit.id;
        _State = State.Loading;
        _CardIcon.gameObject.SetActive(false);
        if (_NewIcon != null) {
            _NewIcon.gameObject.SetActive(isNew);
        }
        if (_BonusIcon != null) {
            _BonusIcon.gameObject.SetActive(isBonus);
        }
        if (_Event != null) {
            _Event.SetActive(isEvent);
        }

        // Units have no defense stat, so 0 is stored for it.
        SetParameter(mstUnit.name, mstUnit.hp, mstUnit.attack, 0, mstUnit.cost);
        // Rarity is clamped before it becomes an array index. For example, 0 becomes 1 (slot 0),
        // and 12 becomes 8 (slot 7).
        SetupMaterialTexture(Mathf.Max(1, Mathf.Min(mstUnit.rarity, 8)));
        // A model of 0 falls back to the unit id. For example, model 0 with id 5 loads
        // ModelCard(5), while model 7 loads ModelCard(7).
        IconManager.GetInstance().LoadCard(ResourceNames.ModelCard(mstUnit.model!=0?mstUnit.model:mstUnit.id), string.Empty, OnLoadCard);
    }

    /// <summary>
    /// Weapon overload. Life is stored as 0, and the icon arrives through OnLoadIcon.
    /// </summary>
    public void LoadCard(MstWeapon.Param mstWeapon, bool isNew, bool isBonus, bool isEvent, GameObject owner) {
        InitLoading(isNew, isBonus, isEvent, owner);

        _CardType = PrizmCardType.Weapon;
        _MasterID = mstWeapon.id;
        _State = State.Loading;
        _CardIcon.gameObject.SetActive(false);
        if (_NewIcon != null) {
            _NewIcon.gameObject.SetActive(isNew);
        }
        if (_BonusIcon != null) {
            _BonusIcon.gameObject.SetActive(isBonus);
        }
        if (_Event != null) {
            _Event.SetActive(isEvent);
        }

        SetParameter(mstWeapon.name, 0, mstWeapon.attack, mstWeapon.defense, mstWeapon.cost);
        SetupMaterialTexture(Mathf.Max(1, Mathf.Min(mstWeapon.rarity, 8)));
        IconManager.GetInstance().LoadIcon(ResourceNames.WeaponIcon(mstWeapon.id), string.Empty, OnLoadIcon);
    }

    /// <summary>
    /// Avatar overload. It works like the weapon overload but uses the avatar icon path.
    /// </summary>
    public void LoadCard(MstAvatar.Param mstAvatar, bool isNew, bool isBonus, bool isEvent, GameObject owner) {
        InitLoading(isNew, isBonus, isEvent, owner);

        _CardType = PrizmCardType.Avatar;
        _MasterID = mstAvatar.id;
        _State = State.Loading;
        _CardIcon.gameObject.SetActive(false);
        if (_NewIcon != null) {
            _NewIcon.gameObject.SetActive(isNew);
        }
        if (_BonusIcon != null) {
            _BonusIcon.gameObject.SetActive(isBonus);
        }
        if (_Event != null) {
            _Event.SetActive(isEvent);
        }

        SetParameter(mstAvatar.name, 0, mstAvatar.attack, mstAvatar.defense, mstAvatar.cost);
        SetupMaterialTexture(Mathf.Max(1, Mathf.Min(mstAvatar.rarity, 8)));
        IconManager.GetInstance().LoadIcon(ResourceNames.AvatarIcon(mstAvatar.id), string.Empty, OnLoadIcon);
    }

    /// <summary>
    /// Item overload. It takes no isNew parameter and passes false, and it reads the fields after
    /// InitLoading, so the new badge is always hidden for items. All stats are stored as 0.
    /// </summary>
    public void LoadCard(MstItem.Param mstItem, bool isBonus, bool isEvent, GameObject owner) {
        InitLoading(false, isBonus, isEvent, owner);

        _CardType = PrizmCardType.Item;
        _MasterID = mstItem.id;
        _State = State.Loading;
        _CardIcon.gameObject.SetActive(false);
        if (_NewIcon != null) {
            _NewIcon.gameObject.SetActive(_IsNew);
        }
        if (_BonusIcon != null) {
            _BonusIcon.gameObject.SetActive(_IsBonus);
        }
        if (_Event != null) {
            _Event.SetActive(isEvent);
        }

        SetupMaterialTexture(Mathf.Max(1, Mathf.Min(mstItem.rarity, 8)));
        SetParameter(mstItem.name, 0, 0, 0, 0);
        IconManager.GetInstance().LoadIcon(ResourceNames.ItemIcon(mstItem.id), string.Empty, OnLoadIcon);
    }

    /// <summary>
    /// Clear unlinks the pending load callbacks before the plate is cleared, so a late load result
    /// is not delivered to this component.
    /// </summary>
    void OnDestroy() {
        Clear();

        Prizm.Clear( _CardPlate, false );
    }

    public void Clear() {
        _State = State.None;
        _IconData = null;
        IconManager.GetInstance().DelegateUnlink(OnLoadCard);
        IconManager.GetInstance().DelegateUnlink(OnLoadIcon);
    }

    /// <summary>
    /// Loads the rarity's frame prefab from Resources the first time that rarity is used by this
    /// instance. It then stores its UICardData and applies it to the plate.
    /// </summary>
    private void SetupMaterialTexture(int rarity)
    {
        _IconData = null;

        if( _UICardDataGo[ rarity - 1 ] == null )
        {
            _UICardDataGo[ rarity - 1 ] = Resources.Load(ResourceNames.CardFrame(rarity)) as GameObject;
        }
        _CardData = _UICardDataGo[ rarity - 1 ].GetComponent<UICardData>();
        SetTexture(_CardData);
    }

    /// <summary>
    /// The plate material slots are used as follows: slot 0 gets the base, mask, prizm and lookup
    /// textures, slot 2 gets the frame and slot 3 gets the reverse. Slot 1 is left for the unit
    /// image set by OnLoadCard.
    /// </summary>
    private void SetTexture(UICardData cd) {
        MeshRenderer plateMeshRenderer = _CardPlate.gameObject.GetComponent<MeshRenderer>();
        Material[] cardMaterials = plateMeshRenderer.materials;
        _CardPlate.blockSize = cd.BlockSize;
        if (cardMaterials!=null) {
            cardMaterials[0].SetTexture ("_MainTex", cd.TextureBaseRGB);
            cardMaterials[0].SetTexture ("_MaskTex", cd.TextureBaseAAA);
            cardMaterials[0].SetTexture ("_PrizmTex", cd.TexturePrizm);
            cardMaterials[0].SetTexture ("_LookupTex", cd.TextureLockup);
            cardMaterials[2].SetTexture ("_MainTex", cd.TextureFrameRGB);
            cardMaterials[2].SetTexture ("_MaskTex", cd.TextureFrameAAA);
            cardMaterials[3].SetTexture ("_MainTex", cd.TextureReverse);
        }
    }

    /// <summary>
    /// This callback marks the card Loaded even when the icon is null. The icon renderer is shown
    /// only when the icon has texture data. Setting _IsCard to false makes Clone use this path
    /// again.
    /// </summary>
    private void OnLoadIcon(IconDataRef icon) {
        _State = State.Loaded;
        _IconData  = icon;

        if (icon != null && _CardIcon != null) {
            _IsCard = false;
            if( _IconData.Data != null )
            {
                _CardIcon.gameObject.SetActive(true);
                _CardIcon.materials[0].SetTexture("_MainTex", _IconData.Data.TextureRGB);
                _CardIcon.materials[0].SetTexture("_MaskTex", _IconData.Data.TextureAAA);
            }
        }
    }

    /// <summary>
    /// The unit image is written to plate material slot 1 rather than the icon renderer, which
    /// stays hidden. Setting _IsCard to true makes Clone use this path again.
    /// </summary>
    private void OnLoadCard(IconDataRef icon) {
        _State = State.Loaded;
        _IconData = icon;
        if (icon != null && _IconData != null) {
            _IsCard = true;
            if( _IconData.Data != null )
            {
                MeshRenderer plateMeshRenderer = _CardPlate.gameObject.GetComponent<MeshRenderer>();
                Material[] cardMaterials = plateMeshRenderer.materials;
                Material mtr1 = cardMaterials[1];
                mtr1.SetTexture("_MainTex", _IconData.Data.TextureRGB);
                mtr1.SetTexture("_MaskTex", _IconData.Data.TextureAAA);
            }
        }
    }

    /// <summary>
    /// Sends this card as the argument. DontRequireReceiver avoids an error when the owner has no
    /// handler.
    /// </summary>
    public void OnIconClicked() {
        if (_Owner != null) {
            _Owner.SendMessage("OnIconClicked", this, SendMessageOptions.DontRequireReceiver);
        }
    }
}
