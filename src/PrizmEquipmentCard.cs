/*
 * Shows a 3D weapon preview inside a Prizm card area. LoadCard sizes the plate and places two
 * corner transforms that the preview camera uses as its viewport. It then asks UnitFactory to
 * build the weapon asynchronously. The callback parents the model under the pivot and applies the
 * camera depth, centre and rotation from the model's ModelImageSetup. ReleaseCard clears the
 * plate, hides the model root and destroys the model.
 */
using UnityEngine;

public class PrizmEquipmentCard : MonoBehaviour {
    [SerializeField]
    private Prizm _IcnPrizm;
    [SerializeField]
    private Transform _TopLeft;
    [SerializeField]
    private Transform _BottomRight;
    [SerializeField]
    private GameObject _ModelUIRoot;
    [SerializeField]
    private UICameraScrollViewportPerspective _PreviewCamera;
    [SerializeField]
    private GameObject _Rotate;
    [SerializeField]
    private GameObject _Pivot;

    private GameObject _Model = null;

    public void LoadCard(Weapon weapon, int width=0, int height=0) {
        // A width or height of zero or less keeps the plate's current size.
        if (width <= 0) width = _IcnPrizm.width;
        if (height <= 0) height = _IcnPrizm.height;
        _IcnPrizm.width = width;
        _IcnPrizm.height = height;
        // The top-left corner uses integer division and the bottom-right corner uses float
        // division. For example, a width of 101 gives x = -50 and x = 50.5.
        _TopLeft.localPosition =  new Vector3(-(width/2), (height/2), 0);
        _BottomRight.localPosition = new Vector3(width/2.0f, -(height/2.0f), 0);

        _ModelUIRoot.SetActive(true);
        _PreviewCamera.topLeft = _TopLeft;
        _PreviewCamera.bottomRight = _BottomRight;
        UnitFactory.instance.CreateWeaponForPreview( weapon.mst_id, Vector3.zero, Quaternion.identity, new System.Action<WeaponController>(OnLoadWeaponModel) );
        // The old model is destroyed right after the request, and the callback also destroys
        // whatever _Model holds before it replaces it.
        if(_Model != null) {
            Destroy(_Model);
            _Model = null;
        }
    }

    public void ReleaseCard() {
        Prizm.Clear(_IcnPrizm, true);

        _ModelUIRoot.SetActive(false);
        if(_Model != null) {
            Destroy(_Model);
            _Model = null;
        }
    }

    private void OnLoadWeaponModel(WeaponController wc)
    {
        if ( wc != null ) {
            if(_Model != null) {
                Destroy(_Model);
            }
            _Model = wc.gameObject;
            _Model.transform.parent = _Pivot.transform;
            _Model.transform.localPosition = Vector3.zero;
            _Model.transform.localScale = Vector3.one;
            _Model.transform.localRotation = Quaternion.identity;
            ModelImageSetup mis = _Model.GetComponent<ModelImageSetup>();
            if ( mis != null ) {
                // The depth scale is 825 / 640 * 1.25, about 1.611, so an m_CameraDepth of 10 puts
                // the camera at z of about 16.11.
                _PreviewCamera.transform.localPosition = new Vector3(0,0,mis.m_CameraDepth*825f/640*1.25f); // 画面高さから720で割るのがGUIToWorldなので、強引に修正している
                _Pivot.transform.localPosition = mis.m_TargetCenter;
                _Rotate.transform.localRotation = Quaternion.Euler(mis.m_TargetRotate);
            }
        }
    }

} // end of class
