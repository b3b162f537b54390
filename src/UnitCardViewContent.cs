/*
 * Draws the focused unit's card on a prism mesh that has four material slots. On page entry it
 * resolves a master unit ID and picks a frame prefab by rarity. The prefab's textures fill the
 * background, frame and reverse slots, and the art slot is cleared. It then asks IconManager to
 * load the card art, and OnLoadCard puts that art into slot 1. OnDestroy clears the prism and
 * unlinks the load callback from IconManager.
 */
using UnityEngine;

public class UnitCardViewContent : SubPageContent { 
	[SerializeField] MyRoomTop m_MyRoomTop			= null;
	[SerializeField] Prizm		m_IcnPrizm			= null;
	[SerializeField] GameObject	_RootView2D			= null;
	[SerializeField] GameObject	_RootView3D			= null;

	private IconDataRef m_CardData = null;

	private GameObject[] m_UICardDataGo = new GameObject[8];


	private void OnDestroy() {

		Prizm.Clear(m_IcnPrizm, false);

		m_CardData = null;
		IconManager.GetInstance().DelegateUnlink(OnLoadCard);
	}

	public override void BeginPageIn(WinMoniker thisMoniker) {
		int masterUnitID = 0;
		// This uses the same precedence as the model view: a positive master unit ID wins over the
		// player's focused unit.
		if( MenuGameData.GetInstance().ForcusMasterUnitID > 0 ){
			masterUnitID	= (int)MenuGameData.GetInstance().ForcusMasterUnitID;
		} else {
			Unit masterUnit = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
			masterUnitID	= masterUnit.mst_id;		
		}
	
		MstUnit.Param	mstUnit	= MstUnit.instance.Search(masterUnitID); 

		m_CardData = null;

		//二枚貼りカード用背景の設定
		MeshRenderer mr			 = m_IcnPrizm.gameObject.GetComponent<MeshRenderer>();
		Material[]   materialArray = mr.materials;
		// Rarity is clamped to 1..8 so it can index the eight cached frame prefabs. Rarity 0 uses
		// frame 1 at index 0, rarity 5 uses index 4, and rarity 12 uses frame 8 at index 7.
		int iconCardDataNumber	  =  Mathf.Max(1, Mathf.Min(mstUnit.rarity, 8));
		// Each frame prefab is loaded from Resources once and reused on later page entries.
		if (m_UICardDataGo[ (iconCardDataNumber -1 )] == null) {
			m_UICardDataGo[(iconCardDataNumber - 1)] = Resources.Load(ResourceNames.CardFrame(iconCardDataNumber)) as GameObject;
		}
		UICardData	cd			= m_UICardDataGo[(iconCardDataNumber - 1)].GetComponent<UICardData>();
		m_IcnPrizm.blockSize	= cd.BlockSize;
		
		materialArray[0].SetTexture("_MainTex", cd.TextureBaseRGB);
		materialArray[0].SetTexture("_MaskTex", cd.TextureBaseAAA); 
		materialArray[0].SetTexture("_PrizmTex", cd.TexturePrizm);		
		materialArray[0].SetTexture("_LookupTex", cd.TextureLockup);
		
		// Slot 1 is emptied so the previous unit's art is not shown while the new card loads.
		materialArray[1].SetTexture("_MainTex", null);
		materialArray[1].SetTexture("_MaskTex", null);
		
		materialArray[2].SetTexture("_MainTex", cd.TextureFrameRGB);
		materialArray[2].SetTexture("_MaskTex", cd.TextureFrameAAA);
		
		materialArray[3].SetTexture("_MainTex", cd.TextureReverse);
		


		// A nonzero model number selects the card art; otherwise the unit's own ID does.
		IconManager.GetInstance().LoadCard( ResourceNames.ModelCard((mstUnit.model != 0) ? mstUnit.model : mstUnit.id), string.Empty, OnLoadCard);
	}

	public override void EndPageIn(WinMoniker thisMoniker) {
	}


	public override void BeginPageOut(WinMoniker thisMoniker) {
	}

	public override void EndPageOut(WinMoniker thisMoniker) {
	}

	void OnLoadCard(IconDataRef icon) {
		m_CardData = icon;

		// A null result leaves slot 1 empty, as BeginPageIn cleared it.
		if (m_CardData != null) {
			MeshRenderer mr = m_IcnPrizm.gameObject.GetComponent<MeshRenderer>();
			Material[] materialArray = mr.materials;
			
			materialArray[ 1 ].SetTexture("_MainTex", m_CardData.Data.TextureRGB);
			materialArray[ 1 ].SetTexture("_MaskTex", m_CardData.Data.TextureAAA);
		}
	}
}
