/*
 * Shows an evolution confirmation panel: the success rate, up to five material icons, and prizm
 * card icons for the unit before evolution, the normal result and an optional special result.
 * SetEvolutionParam fills everything and then activates the object. Card frames are set at once
 * from the unit's rarity, while the unit artwork arrives later through IconManager callbacks that
 * write into material slot 1. Update keeps the before and after groups at fixed vertical viewport
 * positions under the UI camera. Close, also run on destroy, clears the icons and unlinks any
 * pending callbacks.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitEvolutionConfContent : MonoBehaviour {

	[SerializeField]
	private Prizm		_IconBefore;
	[SerializeField]
	private Prizm		_IconAfter;
	[SerializeField]
	private Prizm		_IconSpecial;
	[SerializeField]
	private GameObject	_Before;
	[SerializeField]
	private GameObject	_After;
	[SerializeField]
	private GameObject	_Normal;
	[SerializeField]
	private GameObject	_Special;
	[SerializeField]
	private UILabel		_SuccessRate;
	[SerializeField]
	private UIMaterialIcon[]	_MaterialIcons;

	IconDataRef	_BeforeCardData;
	IconDataRef	_AfterCardData;
	IconDataRef	_SpecialCardData;
	Camera		_UICamera;
	MstUnitEvolution.Param	_MstUnitEvolution;

	/// <summary>
	/// Caches loaded card frame prefabs, indexed by rarity minus one, so each of the eight frames
	/// is loaded from Resources at most once per instance.
	/// </summary>
	GameObject[]	_UICardDataGo = new GameObject[8];

	// 進化Parameter
	public MstUnitEvolution.Param	MstUnitEvolution {
		get { return _MstUnitEvolution; }
	}

	public void SetEvolutionParam(GameObject owner, Camera uiCamera, MstUnitEvolution.Param mstEvolution, List<EvolutionMaterialListItem> materials) {
		_UICamera = uiCamera;
		_MstUnitEvolution = mstEvolution;

		_SuccessRate.text = EvolutionMaterial.GetEvolutionSuccessRate().ToString();

		int materialIconNum = 0;
		// All five slots are closed, and only materials with a positive Amount are reopened,
		// packed from slot 0 upward. Example: amounts 2, 0, 1 open slots 0 and 1. Materials past
		// the fifth are not shown.
		for (int i = 0; i < 5; i++) {
			_MaterialIcons[i].Close();
			if( i < materials.Count ) {
				if (materials[i].Amount > 0) {

					_MaterialIcons[materialIconNum].Open(materials[i].MstItemID, materials[i].Amount);
					materialIconNum++;
				}
			}
		}

		LoadPrizmCard(_IconBefore, mstEvolution.mstUnitId, OnLoadBeforeCard);
		LoadPrizmCard(_IconAfter, mstEvolution.newUnitId, OnLoadAfterCard);
		LoadPrizmCard(_IconSpecial, mstEvolution.newSpecialUnitId,OnLoadSpecialCard);

		// A newSpecialUnitId of 0 means no special result: the normal group is centred and the
		// special group hidden. Otherwise the normal group moves 128 units left to make room.
		if( mstEvolution.newSpecialUnitId == 0 ) {
			_Normal.transform.localPosition = Vector3.zero;
			_Special.SetActive(false);
		} else {
			_Normal.transform.localPosition = new Vector3(-128f, 0f, 0f);
			_Special.SetActive(true);
		}

		gameObject.SetActive(true);
	}

	private void Update() {
		if (_UICamera != null) {
			// Keeps the object's horizontal viewport position but forces y to 0.75 for the before
			// group and 0.25 for the after group, whatever the panel's own height.
			Vector3 pos = _UICamera.WorldToViewportPoint(transform.position);
			pos.y = 0.75f;
			_Before.transform.position = _UICamera.ViewportToWorldPoint(pos);
			pos.y = 0.25f;
			_After.transform.position = _UICamera.ViewportToWorldPoint(pos);
		}
	}

	private void LoadPrizmCard(Prizm icon, int mst_unit_id, IconData.OnLoadIcon onLoad) {
		MstUnit.Param conf = MstUnit.instance.Search(mst_unit_id);
		if( icon != null && conf != null ) {
			MeshRenderer mr	= icon.gameObject.GetComponent<MeshRenderer>();
			Material[] mats	= mr.materials;
			// Rarity is clamped to 1..8 to index the frame cache; e.g. rarity 0 uses frame 1 and
			// rarity 10 uses frame 8.
			int rarity = Mathf.Max(1, Mathf.Min(conf.rarity, 8));
			if( _UICardDataGo[rarity-1] == null) {
				_UICardDataGo[rarity - 1] = Resources.Load(ResourceNames.CardFrame(rarity) ) as GameObject;
			}
			UICardData cardData = _UICardDataGo[rarity-1].GetComponent<UICardData>();
			icon.blockSize = cardData.BlockSize;

			// Material slots: 0 holds the base and prizm layers, 1 the unit artwork (cleared here
			// until the load callback supplies it), 2 the frame and 3 the card back.
			mats[0].SetTexture("_MainTex", cardData.TextureBaseRGB);
			mats[0].SetTexture("_MaskTex", cardData.TextureBaseAAA);
			mats[0].SetTexture("_PrizmTex",	cardData.TexturePrizm);
			mats[0].SetTexture("_LookupTex",cardData.TextureLockup);

			mats[1].SetTexture("_MainTex",	null);
			mats[1].SetTexture("_MaskTex",	null);

			mats[2].SetTexture("_MainTex", cardData.TextureFrameRGB);
			mats[2].SetTexture("_MaskTex", cardData.TextureFrameAAA);

			mats[3].SetTexture("_MainTex", cardData.TextureReverse);

			// The card model is conf.model when it is non-zero, otherwise the unit's own id.
			IconManager.GetInstance().LoadCard(ResourceNames.ModelCard(conf.model != 0 ? conf.model : conf.id), string.Empty, onLoad );
		}
	}

	public void Close() {
		_BeforeCardData = null;
		_AfterCardData = null;
		_SpecialCardData = null;
		Prizm.Clear(_IconBefore, false);
		Prizm.Clear(_IconAfter, false);
		Prizm.Clear(_IconSpecial, false);

		// Unlinking the three callbacks stops a load that finishes after Close or destroy from
		// writing into these materials.
		IconManager.GetInstance().DelegateUnlink(this.OnLoadBeforeCard);
		IconManager.GetInstance().DelegateUnlink(this.OnLoadAfterCard);
		IconManager.GetInstance().DelegateUnlink(this.OnLoadSpecialCard);
	}

	void OnDestroy() {
		Close();
	}

	/// <summary>
	/// Stores the returned reference and, when it is not null, puts its RGB and mask textures on
	/// material slot 1 of the before icon. The after and special handlers do the same for their own
	/// icons.
	/// </summary>
	private void OnLoadBeforeCard(IconDataRef icon) {
		_BeforeCardData = icon;
		if( _BeforeCardData != null ) {
			MeshRenderer mr	= _IconBefore.gameObject.GetComponent<MeshRenderer>();
			Material[] mats	= mr.materials;
			mats[1].SetTexture("_MainTex", _BeforeCardData.Data.TextureRGB);
			mats[1].SetTexture("_MaskTex", _BeforeCardData.Data.TextureAAA);
		}
	}

	private void OnLoadAfterCard(IconDataRef icon) {
		_AfterCardData = icon;
		if( _AfterCardData != null ) {
			MeshRenderer mr	= _IconAfter.gameObject.GetComponent<MeshRenderer>();
			Material[] mats	= mr.materials;
			mats[1].SetTexture("_MainTex", _AfterCardData.Data.TextureRGB);
			mats[1].SetTexture("_MaskTex", _AfterCardData.Data.TextureAAA);
		}
	}

	private void OnLoadSpecialCard(IconDataRef icon) {
		_SpecialCardData = icon;
		if( _SpecialCardData != null ) {
			MeshRenderer mr	= _IconSpecial.gameObject.GetComponent<MeshRenderer>();
			Material[] mats	= mr.materials;
			mats[1].SetTexture("_MainTex", _SpecialCardData.Data.TextureRGB);
			mats[1].SetTexture("_MaskTex", _SpecialCardData.Data.TextureAAA);
		}
	}
}
