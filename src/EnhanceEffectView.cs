/*
 * Shows one card on a prism mesh for a unit, avatar or weapon master record. Each OpenView clamps
 * the rarity to pick a frame prefab, cached per rarity, and copies its textures onto the prism's
 * materials. It then requests the card art asynchronously and fills the detail popup. OnLoadCard
 * puts the art into the second material when it arrives, and OnDestroy clears every texture and
 * unlinks that callback. Screen taps are passed on to the owner set by OpenView.
 */
using UnityEngine;

/// <summary>
/// 自動強化エフェクト - カードビュー
/// </summary>
public class EnhanceEffectView : MonoBehaviour
{
	/// <summary>
	/// プリズム - カード
	/// </summary>
	[SerializeField]
	private Prizm _IcnPrizm;

	// カード詳細
	[SerializeField]
	private PopupPrizmCard _CardDetail;

	// カードデータ
	private IconDataRef _CardData;

	// 親ゲームオブジェクト
	private GameObject _Owner = null;

	// カードテクスチャベースゲームオブジェクト(indexはレア度に依存)
	private GameObject[] _UICardDataGo = new GameObject[8];

	/// <summary>
	///	開く
	/// </summary>
	public void OpenView(MstUnit.Param mstUnit, GameObject owner)
	{
		// 親
		_Owner = owner;

		// カードデータ
		_CardData = null;

		// Rarity is clamped to 1–8 so that rarity - 1 indexes the 8-entry frame cache; for example
		// 0 becomes 1 and 10 becomes 8. A model of 0 falls back to the unit id for the art.
		SetCardFrame(Mathf.Max(1, Mathf.Min(mstUnit.rarity, 8)));

		// カード
		IconManager.GetInstance().LoadCard(ResourceNames.ModelCard(0 == mstUnit.model ? mstUnit.id : mstUnit.model), string.Empty, OnLoadCard);

		// カード情報
		_CardDetail.LoadCard(mstUnit, false, false, false, this.gameObject);
	}

	/// <summary>
	///	開く
	/// </summary>
	public void OpenView(MstAvatar.Param mstAvatar, GameObject owner)
	{
		// 親
		_Owner = owner;

		// カードデータ
		_CardData = null;

		SetCardFrame(Mathf.Max(1, Mathf.Min(mstAvatar.rarity, 8)));

		// カード
		IconManager.GetInstance().LoadCard(ResourceNames.AvatarModel(mstAvatar.id), string.Empty, OnLoadCard);

		// カード情報
		_CardDetail.LoadCard(mstAvatar, false, false, false, this.gameObject);
	}

	/// <summary>
	///	開く
	/// </summary>
	public void OpenView(MstWeapon.Param mstWeapon, GameObject owner)
	{
		// 親
		_Owner = owner;

		// カードデータ
		_CardData = null;

		// A weapon model of 0 falls back to the weapon id, the same rule as for units.
		SetCardFrame(Mathf.Max(1, Mathf.Min(mstWeapon.rarity, 8)));

		// カード
		IconManager.GetInstance().LoadCard(ResourceNames.WeaponModel(mstWeapon.model != 0 ? mstWeapon.model : mstWeapon.id), string.Empty, OnLoadCard);

		// カード情報
		_CardDetail.LoadCard(mstWeapon, false, false, false, this.gameObject);
	}

	/// <summary>
	/// カード枠の読み込み
	/// </summary>
	private void SetCardFrame(int rarity)
	{
		// プリズムの初期化
		MeshRenderer renderer = _IcnPrizm.gameObject.GetComponent<MeshRenderer>();
		// Renderer.materials returns this renderer's own material instances, so the SetTexture
		// calls below change only this card.
		Material[] materials = renderer.materials;

		// カードフレームをロードしてマスクを読み込む
		if (null == _UICardDataGo[rarity - 1])
		{
			// Each frame prefab is loaded from Resources once per rarity and reused by later
			// OpenView calls on this view.
			_UICardDataGo[rarity - 1] = Resources.Load(ResourceNames.CardFrame(rarity)) as GameObject;
		}
		UICardData goData = _UICardDataGo[rarity - 1].GetComponent<UICardData>();

		_IcnPrizm.blockSize = goData.BlockSize;

		// Each material slot is set only if it exists: 0 is the card base, 1 the art, 2 the frame
		// and 3 the reverse side.
		if (1 <= materials.Length)
		{
			// カード
			materials[0].SetTexture("_MainTex",    goData.TextureBaseRGB);
			materials[0].SetTexture("_MaskTex",    goData.TextureBaseAAA);
			materials[0].SetTexture("_PrizmTex",   goData.TexturePrizm);
			materials[0].SetTexture("_LookupTex",  goData.TextureLockup);
		}
		
		if (2 <= materials.Length)
		{
			// アーツ
			materials[1].SetTexture("_MainTex",    null);
			materials[1].SetTexture("_MaskTex",    null);
		}

		if (3 <= materials.Length)
		{
			// フレーム
			materials[2].SetTexture("_MainTex",    goData.TextureFrameRGB);
			materials[2].SetTexture("_MaskTex",    goData.TextureFrameAAA);
		}

		if (4 <= materials.Length)
		{
			// 裏面
			materials[3].SetTexture("_MainTex",    goData.TextureReverse);
		}
	}

	/// <summary>
	/// タップして閉じる
	/// </summary>
	public void OnTapScreen()
	{
		if (null != _Owner)
		{
			// SendMessage is called with its default options here.
			_Owner.SendMessage ("OnTapScreen");
		}
	}

	/// <summary>
	/// 破棄
	/// </summary>
	private void OnDestroy()
	{
		// プリズムの初期化
		MeshRenderer renderer = _IcnPrizm.gameObject.GetComponent<MeshRenderer>();
		Material[] materials = renderer.materials;
		if (1 <= materials.Length)
		{
			// カード
			materials[0].SetTexture("_MainTex",    null);
			materials[0].SetTexture("_MaskTex",    null);
			materials[0].SetTexture("_PrizmTex",   null);
			materials[0].SetTexture("_LookupTex",  null);
		}
		
		if (2 <= materials.Length)
		{
			// アーツ
			materials[1].SetTexture("_MainTex",    null);
			materials[1].SetTexture("_MaskTex",    null);
		}

		if (3 <= materials.Length)
		{
			// フレーム
			materials[2].SetTexture("_MainTex",    null);
			materials[2].SetTexture("_MaskTex",    null);
		}

		if (4 <= materials.Length)
		{
			// 裏面
			materials[3].SetTexture("_MainTex",    null);
		}

		// カードデータ
		_CardData = null;
		// Unlinking OnLoadCard drops any pending card load that still targets this view.
		IconManager.GetInstance().DelegateUnlink(OnLoadCard);
	}
	
	/// <summary>
	/// カード画像表示
	/// </summary>
	private void OnLoadCard(IconDataRef icon)
	{
		// カードデータ
		_CardData = icon;

		// メッシュのテクスチャ
		if (null != _CardData)
		{
			MeshRenderer renderer = _IcnPrizm.gameObject.GetComponent<MeshRenderer>();
			Material[] materials = renderer.materials;
			if (2 <= materials.Length)
			{
				// アーツ
				materials[1].SetTexture("_MainTex", _CardData.Data.TextureRGB);
				materials[1].SetTexture("_MaskTex", _CardData.Data.TextureAAA);
			}
		}
	}
}
