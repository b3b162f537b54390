/*
 * Draws a unit's card on a Prizm plate. LoadCard picks a frame prefab by the unit's rarity and
 * writes its textures into plate material slots 0, 2 and 3. It clears slot 1, then asks
 * IconManager for the unit's card image, which OnLoadCard writes into slot 1. ReleaseCard, which
 * also runs on destroy, clears the plate and unlinks the pending callback.
 */
using UnityEngine;

public class PrizmUnitCard : MonoBehaviour {
    [SerializeField]
    private Prizm _IcnPrizm;

    private IconDataRef _CardData;
    /// <summary>
    /// Per-instance cache of frame prefabs, indexed by rarity - 1 with the rarity clamped to 1..8.
    /// </summary>
    private GameObject[] _UICardDataGo = new GameObject[8];

    public void LoadCard(MstUnit.Param mstUnit) {
        if (mstUnit == null) {
            return;
        }

        _CardData = null;

        MeshRenderer plateMeshRenderer = _IcnPrizm.gameObject.GetComponent<MeshRenderer>();
        Material[] cardMaterials = plateMeshRenderer.materials;

        // Clamping keeps the index in range. For example, a rarity of 0 uses slot 0 and a rarity
        // of 9 uses slot 7.
        int rarity = Mathf.Max(1, Mathf.Min(mstUnit.rarity, 8));
        if( _UICardDataGo[ rarity - 1 ] == null )
        {
            _UICardDataGo[ rarity - 1 ] = Resources.Load(ResourceNames.CardFrame(rarity)) as GameObject;
        }

        UICardData cd = _UICardDataGo[ rarity - 1 ].GetComponent<UICardData>();

        if( cd != null )
        {
            _IcnPrizm.blockSize = cd.BlockSize;
            if (cardMaterials!=null) {
                cardMaterials[0].SetTexture ("_MainTex", cd.TextureBaseRGB);
                cardMaterials[0].SetTexture ("_MaskTex", cd.TextureBaseAAA);
                cardMaterials[0].SetTexture ("_PrizmTex", cd.TexturePrizm);
                cardMaterials[0].SetTexture ("_LookupTex", cd.TextureLockup);
                // Slot 1 is emptied so the previous unit's image does not show while the new one
                // loads.
                cardMaterials[1].SetTexture ("_MainTex", null);
                cardMaterials[1].SetTexture ("_MaskTex", null);
                cardMaterials[2].SetTexture ("_MainTex", cd.TextureFrameRGB);
                cardMaterials[2].SetTexture ("_MaskTex", cd.TextureFrameAAA);
                cardMaterials[3].SetTexture ("_MainTex", cd.TextureReverse);
            }
        }

        // A model of 0 falls back to the unit id when the card image is chosen.
        IconManager.GetInstance().LoadCard(ResourceNames.ModelCard(mstUnit.model!=0?mstUnit.model:mstUnit.id), string.Empty, OnLoadCard);
    }

    public void ReleaseCard() {
        Prizm.Clear( _IcnPrizm, false );
        _CardData = null;
        // Unlinking stops a pending load from calling OnLoadCard after release.
        IconManager.GetInstance().DelegateUnlink(OnLoadCard);
    }

    void OnDestroy() {
        ReleaseCard();
    }

    private void OnLoadCard(IconDataRef icon) {
        _CardData = icon;
        if ( _CardData != null )
        {
            MeshRenderer plateMeshRenderer = _IcnPrizm.gameObject.GetComponent<MeshRenderer>();
            Material[] cardMaterials = plateMeshRenderer.materials;
            // Slot 1 is the card image layer between the base (slot 0) and the frame (slot 2).
            cardMaterials[1].SetTexture("_MainTex", _CardData.Data.TextureRGB);
            cardMaterials[1].SetTexture("_MaskTex", _CardData.Data.TextureAAA);
        }
    }

} // end of class
