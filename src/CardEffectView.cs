/*
 * Plays a card cut-in for a unit, avatar or weapon master record. Each OpenView overload stores
 * the owner and offsets the anchor from its first saved position. It then turns effect objects on
 * or off for the given CardEffectType and fills the prism card's materials from the frame prefab
 * for the clamped rarity. Last, it asks IconManager to load the card art, and OnLoadCard puts that
 * art into material slot 1. Taps are forwarded to the owner, and OnDestroy clears the prism and
 * unlinks the load callback from IconManager.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////
/// ホーム画面のスキル開放カットイン管理スクリプト
////////////////////////////////////////////////////////////////////////////
public class CardEffectView : MonoBehaviour {
#region	Serialize プロパティ

	//プリズムカードレンダリング
	[SerializeField] private Prizm _IcnPrizm;
	//カードキャラ詳細表示
	[SerializeField] private PopupPrizmCard _CardDetail;
	//アンカー
	[SerializeField] private GameObject _Anchor;

	//ワイプエフェクト
	[SerializeField] private GameObject _EffectWipe;
	//スキル開放エフェクト
	[SerializeField] private GameObject _EffectSkill;
	//失敗エフェクト
	[SerializeField] private GameObject _EffectFailed;
	//成功エフェクト
	[SerializeField] private GameObject _EffectSuccess;
	//大成功エフェクト
	[SerializeField] private GameObject _EffectGreatSuccess;
	
#endregion
  
	//表示するカードデータ
	private IconDataRef _CardData;
	//オーナー
	private GameObject _Owner;
	//レア度ごとのカードフレームデータ
	private GameObject[] _UICardDataGo = new GameObject[8];
	//アンカーの基準座標
	private Vector3 _AnchorBasePosition;
	/// <summary>
	/// This stays true for the life of the component. If other code moves the anchor after the
	/// first call, later calls still put it at the first saved position plus the new offset.
	/// </summary>
	private bool _AnchorBaseSaved = false;

	/// -------------------------------------------------------------
	/// アンカーに座標補正値を適用する
	/// -------------------------------------------------------------
	private void ApplyCardCompensation(Vector3 cardCompensation) {
		if (!_AnchorBaseSaved) {
			_AnchorBasePosition = _Anchor.transform.position;
			_AnchorBaseSaved = true;
		}
		_Anchor.transform.position = _AnchorBasePosition + cardCompensation;
	}

	/// -------------------------------------------------------------
	/// カード演出開始（キャラクター）
	/// ＠param mstUnit カードに表示するキャラマスタデータ
	/// ＠param owner メッセージの返送先
	/// ＠param cardCompensation カードの表示座標補正値
	/// ＠param effectType カードの演出
	///-------------------------------------------------------------
	public void OpenView(MstUnit.Param mstUnit, GameObject owner, Vector3 cardCompensation, CardEffectType effectType) {
		//オーナー
		_Owner = owner;
		// The previous card is dropped before the new load starts, and OnLoadCard sets it again
		// when IconManager returns the art.
		_CardData = null;
		// The offset is applied to the anchor's original position, so repeated calls do not
		// move the anchor further each time.
		ApplyCardCompensation( cardCompensation );
		SetEffectSettings( effectType );
		// Rarity is clamped to 1..8 because SetCardFrame uses rarity - 1 as an index into the
		// eight-slot frame cache. For example, rarity 0 becomes 1 (slot 0) and rarity 10 becomes 8
		// (slot 7).
		SetCardFrame( Mathf.Max(1, Mathf.Min((int)mstUnit.rarity, 8 )));

		// A non-zero model value is used to name the card resource, and the unit id is used only
		// when model is 0.
		IconManager.GetInstance().LoadCard(ResourceNames.ModelCard(mstUnit.model != 0 ? mstUnit.model : mstUnit.id), string.Empty, OnLoadCard);
		// The detail popup loads the same record on its own, with this object passed as its last
		// argument.
		_CardDetail.LoadCard(mstUnit, false, false, false, this.gameObject);
	}

	/// -------------------------------------------------------------
	/// カード演出開始（アバター）
	/// ＠param mstAvatar カードに表示するアバターマスタデータ
	/// ＠param owner メッセージの返送先
	/// ＠param cardCompensation カードの表示座標補正値
	/// ＠param effectType カードの演出
	///-------------------------------------------------------------
	public void OpenView(MstAvatar.Param mstAvatar, GameObject owner, Vector3 cardCompensation, CardEffectType effectType) {
		//オーナー
		_Owner = owner;
		_CardData = null;
		ApplyCardCompensation( cardCompensation );
		SetEffectSettings( effectType );
		SetCardFrame( Mathf.Max( 1, Mathf.Min( (int)mstAvatar.rarity, 8 ) ) );

		// Avatars have no model override, so the resource name comes from the id alone.
		IconManager.GetInstance().LoadCard(ResourceNames.AvatarModel(mstAvatar.id), string.Empty, OnLoadCard);
		_CardDetail.LoadCard(mstAvatar, false, false, false, this.gameObject);
	}
	
	/// -------------------------------------------------------------
	/// カード演出開始（武器）
	/// ＠param mstWeapon カードに表示する武器マスタデータ
	/// ＠param owner メッセージの返送先
	/// ＠param cardCompensation カードの表示座標補正値
	/// ＠param effectType カードの演出
	///-------------------------------------------------------------
    public void OpenView( MstWeapon.Param mstWeapon, GameObject owner, Vector3 cardCompensation, CardEffectType effectType ) {
		//オーナー
		_Owner = owner;
		_CardData = null;
		ApplyCardCompensation( cardCompensation );
		SetEffectSettings( effectType );
		SetCardFrame( Mathf.Max( 1, Mathf.Min( (int)mstWeapon.rarity, 8 ) ) );

		// This uses the same model-over-id choice as the unit overload.
		IconManager.GetInstance().LoadCard(ResourceNames.WeaponModel(mstWeapon.model != 0 ? mstWeapon.model : mstWeapon.id), string.Empty, OnLoadCard );
		_CardDetail.LoadCard(mstWeapon, false, false, false, this.gameObject);
	}

	/// -------------------------------------------------------------
	/// カード演出の切り替え
	/// ＠param effectOn カードの演出
	/// -------------------------------------------------------------
	private void SetEffectSettings( CardEffectType effectOn ) {
		// All three result effects are switched off first, so only the one matching this call can
		// remain on from a previous open.
		_EffectFailed.SetActive( false );
		_EffectSuccess.SetActive( false );
		_EffectGreatSuccess.SetActive( false );
		// None, Success and GreatSuccess show the wipe and skill effects. Any other value,
		// including Failed, hides both of them.
		switch ( effectOn ) {
		case CardEffectType.None:
		case CardEffectType.Success:
		case CardEffectType.GreatSuccess:
			_EffectWipe.SetActive( true );
			_EffectSkill.SetActive( true );
			break;
			
		default :
			_EffectWipe.SetActive( false );
			_EffectSkill.SetActive( false );
			break;
		}
		// None turns on no result effect, and Failed shows its effect without the wipe or skill
		// effects.
		if( effectOn == CardEffectType.Failed ) {
			_EffectFailed.SetActive( true );
		} else if( effectOn == CardEffectType.Success ) {
			_EffectSuccess.SetActive( true );
		}else if ( effectOn == CardEffectType.GreatSuccess ) {
			_EffectGreatSuccess.SetActive( true );
		}
	}

	/// -------------------------------------------------------------
	/// カードのフレーム色を設定する
	/// ＠param rarity レア度
	/// -------------------------------------------------------------
	private void SetCardFrame(int rarity) {
		MeshRenderer mr = this._IcnPrizm.gameObject.GetComponent<MeshRenderer>();

		// Renderer.materials gives this renderer its own material instances, so the texture
		// changes below affect only this card.
		Material[] mats = mr.materials;
		//リソースを読んでいない時（プリズムカードの土台を読み込み
		if (_UICardDataGo[rarity - 1] == null) {
			// Each frame prefab is loaded from Resources the first time its rarity is shown, then
			// kept in the cache for the component's lifetime.
			_UICardDataGo[rarity - 1] = Resources.Load(ResourceNames.CardFrame(rarity)) as GameObject;
		}

		// The prefab is only read for its UICardData component and is never instantiated.
		UICardData frameData = _UICardDataGo[rarity - 1].GetComponent<UICardData>();

		this._IcnPrizm.blockSize = frameData.BlockSize;

		// Material slots are used by index. Slot 0 gets the base, mask, prism and lookup textures,
		// slot 2 gets the frame and slot 3 gets the reverse side. Slots past the array length are
		// skipped.
		if (mats.Length > 0) {
			mats[0].SetTexture("_MainTex", frameData.TextureBaseRGB);
			mats[0].SetTexture("_MaskTex", frameData.TextureBaseAAA);
			mats[0].SetTexture("_PrizmTex", frameData.TexturePrizm);
			mats[0].SetTexture("_LookupTex", frameData.TextureLockup);
		}
		if (mats.Length > 1) {
			// Slot 1 is emptied here so that art from an earlier OpenView does not show while
			// OnLoadCard's new art is loading.
			mats[1].SetTexture("_MainTex", null);
			mats[1].SetTexture("_MaskTex", null);
		}
		if (mats.Length > 2) {
			mats[2].SetTexture("_MainTex", frameData.TextureFrameRGB);
			mats[2].SetTexture("_MaskTex", frameData.TextureFrameAAA);
		}
		if (mats.Length > 3) {
			mats[3].SetTexture("_MainTex", frameData.TextureReverse);
		}
	}

	/// -------------------------------------------------------------
	///　タップされた時
	/// -------------------------------------------------------------
	public void OnTapScreen() {
		if ( _Owner != null ) {
			// No SendMessageOptions are passed, so Unity requires the owner to have an OnTapScreen
			// receiver.
			_Owner.SendMessage( "OnTapScreen" );
		}
	}

	/// -------------------------------------------------------------
	///　オブジェクト破棄
	/// -------------------------------------------------------------
	private void OnDestroy() {
		Prizm.Clear( _IcnPrizm, false );
		_CardData = null;
		IconManager.GetInstance().DelegateUnlink( OnLoadCard );
	}

	/// -------------------------------------------------------------
	/// カードが読み込まれたとき
	/// ＠paraｍ icon カードアイコンのデータ
	/// -------------------------------------------------------------
	private void OnLoadCard(IconDataRef icon) {
		_CardData = icon;
		// If the icon is null, material slot 1 stays as empty as SetCardFrame left it.
		if ( _CardData != null ) {
			MeshRenderer mr = this._IcnPrizm.gameObject.GetComponent<MeshRenderer>();
			Material[] mats = mr.materials;
			if ( mats.Length > 1 ) {
				mats[1].SetTexture( "_MainTex", _CardData.Data.TextureRGB );
				mats[1].SetTexture( "_MaskTex", _CardData.Data.TextureAAA );
			}
		}
	}
}
