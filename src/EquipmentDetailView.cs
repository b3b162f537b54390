/*
 * Shows the detail page for one focused weapon or cloth, chosen through the ForcusWeaponID and
 * ForcusClothID values shared in the MenuGameData singleton. BeginPageIn fills the matching detail
 * panel, the equipped-unit icon and the lock switch, and sets the sale button. It then asks
 * UnitFactory for a preview model and textures the card frame by rarity. The model arrives later
 * through OnLoadWeaponModel or OnLoadClothModel, which attach it under _Pivot and place the
 * camera. Lock toggles go to the server and refresh the page from Player data in the reply.
 * EndPageOut destroys the model, clears the card and releases the icon.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Plain holder for an equipment's id, master id, level and experience.
/// </summary>
public class EquipmentParams
{
	public long id;
	public int mst_id;
	public int level;
	public int exp;
}

public class EquipmentDetailView : SubPageContent
{
	[SerializeField]
	private MyRoomTop _MyRoomTop;

	[SerializeField]
	private Prizm _IcnPrizm = null;

	[SerializeField]
	private GameObject _ModelUIRoot = null;
	[SerializeField]
	private UICameraScrollViewportPerspective _PreviewCamera = null;
	[SerializeField]
	private Transform _TopLeft;
	[SerializeField]
	private Transform _BottomRight;
	[SerializeField]
	private GameObject _Rotate = null;
	[SerializeField]
	private GameObject _Pivot = null;
	[SerializeField]
	private WeaponDetailParams _WeaponView;
	[SerializeField]
	private ClothDetailParams _ClothView;

	private GameObject _EquipmentModel = null;
	/// <summary>
	/// Cache of card-frame prefabs indexed by rarity minus one. Its eight slots match the 1..8
	/// clamp in UpdateEquipmentModelCard. Each slot is loaded on first use and kept for later
	/// visits.
	/// </summary>
	private GameObject[] _UICardDataGo = new GameObject[8];

	[SerializeField]
	private EquipedUnitIcon _EquipedIcon;
	[SerializeField]
	private UIButton _ButtonEquipmentUnit;
	[SerializeField]
	private SwitchUI _LockIcon;
	/// <summary>
	/// Id of the unit that holds the focused item, or 0 when there is none. OnEquipedUnitClick
	/// navigates only when this is above 0.
	/// </summary>
	private long _EquipedUnitID = 0L;
	[SerializeField]
	private GameObject _ButtonEnhance;
	[SerializeField]
	private UIButton _ButtonSale;

	/// <summary>
	/// 更新開始.
	/// </summary>
	/// <param name="thisMoniker">This moniker.</param>
	public override void BeginPageIn(WinMoniker thisMoniker)
	{
		print ("begin simple: " + MenuGameData.GetInstance ().SimpleViewPage 
			+ " prev: " + MenuGameData.GetInstance ().PrevMoniker.Group
			+ " sub: " + MenuGameData.GetInstance ().PrevSubMoniker.Group);
		print ("ForcusWeaponID: " + MenuGameData.GetInstance ().ForcusWeaponID + " ForcusClothID: " + MenuGameData.GetInstance ().ForcusClothID);

		// Both the id and the button collider are reset before the status methods run. Those
		// methods set them again only when an equipping unit is found, so a unit left from the
		// previous item cannot stay clickable.
		_EquipedUnitID = 0L;
		_ButtonEquipmentUnit.GetComponent<BoxCollider> ().enabled = false;
		UpdateSaleButtonView();

		// A weapon id above 0 takes the weapon branch. Any other value takes the cloth path, which
		// reads cloth.id without a null check.
		if (MenuGameData.GetInstance ().ForcusWeaponID > 0) {
			// 武器
			Weapon weapon = Player.SearchWeapon (MenuGameData.GetInstance ().ForcusWeaponID);

			_WeaponView.SetView (weapon);
			_ClothView.Disabled ();
			SetWeaponStatus ((int)weapon.id);
		} else {
			// 防具
			Cloth cloth = Player.SearchCloth (MenuGameData.GetInstance ().ForcusClothID);

			_ClothView.SetView (cloth);
			_WeaponView.Disabled ();
			SetAvatarStatus ((int)cloth.id);
		}
		_ModelUIRoot.SetActive(true);

		// Drops the model from the previous visit before asking for a new one. The load callback
		// only overwrites the field, so an older object would otherwise stay under _Pivot.
		if (_EquipmentModel != null) {
			UnityEngine.Object.Destroy(_EquipmentModel);
			_EquipmentModel = null;
		}
		UpdateEquipmentModelCard();

		// The enhance button is visible only while Player.is_open_fusion_avater is true.
		if (_ButtonEnhance != null) {      
			_ButtonEnhance.SetActive (Player.is_open_fusion_avater);
		}
	}
	
	/// <summary>
	/// 更新終了.
	/// </summary>
	/// <param name="thisMoniker">This moniker.</param>
	public override void EndPageIn(WinMoniker thisMoniker)
	{

	}

	/// <summary>
	/// 消去開始.
	/// </summary>
	/// <param name="thisMoniker">This moniker.</param>
	public override void BeginPageOut(WinMoniker thisMoniker)
	{
		// In simple view, PrevMoniker keeps its earlier value. OnBackPrevSubMonikerClick can then
		// still tell where the full view came from.
		if (!MenuGameData.GetInstance ().SimpleViewPage) {
			MenuGameData.GetInstance ().PrevMoniker = thisMoniker;
		}
	}
	
	/// <summary>
	/// 消去終了.
	/// </summary>
	/// <param name="thisMoniker">This moniker.</param>
	public override void EndPageOut(WinMoniker thisMoniker)
	{
		// Clears the simple-view flag, so the next entry counts as a full view unless something
		// sets it again.
		MenuGameData.GetInstance ().SimpleViewPage = false;

		_ModelUIRoot.SetActive (false);

		if (_EquipmentModel != null) {
			UnityEngine.Object.Destroy(_EquipmentModel);
			_EquipmentModel = null;
		}

		ReleaseCard ();

		_EquipedIcon.Destory();
	}

	private void ReleaseCard()
	{
		Prizm.Clear (_IcnPrizm, true);
	}

	/// <summary>
	/// The icon is hidden first and shown again only when weapon.unit_id is above 0 and that unit
	/// exists. The lock switch follows protect == 1. Nothing changes when the weapon or
	/// _EquipedIcon is null.
	/// </summary>
	private void SetWeaponStatus(int weapon_id)
	{
        Weapon weapon = Player.SearchWeapon(weapon_id);
		if (weapon != null && _EquipedIcon != null) {
			_EquipedIcon.gameObject.SetActive(false);
			if (weapon.unit_id > 0L) {
				Unit unit = Player.SearchUnit(weapon.unit_id);
				if(unit != null) {
					_EquipedUnitID = unit.id;
					_ButtonEquipmentUnit.GetComponent<BoxCollider> ().enabled = true;
					_EquipedIcon.gameObject.SetActive(true);
					_EquipedIcon.Init(unit.mst_id);
				}
			}

			bool isLock = weapon.protect == 1;
			Debug.Log ("isLock=" + isLock);
			_LockIcon.SwitchChange (isLock);
		}
	}

	/// <summary>
	/// Same steps as SetWeaponStatus, reading the cloth's unit_id and protect.
	/// </summary>
	private void SetAvatarStatus(int cloth_id)
	{
		Cloth cloth = Player.SearchCloth(cloth_id);
		if (cloth != null && _EquipedIcon != null) {
			_EquipedIcon.gameObject.SetActive(false);
			if (cloth.unit_id > 0L) {
				Unit unit = Player.SearchUnit(cloth.unit_id);
				if(unit != null) {
					_EquipedUnitID = unit.id;
					_ButtonEquipmentUnit.GetComponent<BoxCollider> ().enabled = true;
					_EquipedIcon.gameObject.SetActive(true);
					_EquipedIcon.Init(unit.mst_id);
				}
			}

			bool isLock = cloth.protect == 1;
			Debug.Log ("isLock=" + isLock);
			_LockIcon.SwitchChange (isLock);
		}
	}

	/// <summary>
	/// The weapon wins if both ids resolve. The model is created asynchronously, but the card frame
	/// is textured right away from the rarity. When neither item is found, rarity stays 1.
	/// </summary>
	private void UpdateEquipmentModelCard()
	{
		Weapon weapon = Player.SearchWeapon (MenuGameData.GetInstance ().ForcusWeaponID);
		Cloth cloth = Player.SearchCloth (MenuGameData.GetInstance ().ForcusClothID);

		int rarity = 1;
		_PreviewCamera.topLeft = _TopLeft;
		_PreviewCamera.bottomRight = _BottomRight;
       
		if (weapon != null) {
			// 新しく生成
			UnitFactory.instance.CreateWeaponForPreview(weapon.mst_id, Vector3.zero, Quaternion.identity, this.OnLoadWeaponModel);

			var mstWeapon = MstWeapon.instance.Search (weapon.mst_id);
			// Clamps rarity into 1..8 so it can index _UICardDataGo. For example, rarity 10
			// becomes 8 and rarity 0 becomes 1.
			rarity = Mathf.Max (1, Mathf.Min (mstWeapon.rarity, 8));
		} else if (cloth != null) {
			// 新しく生成
			UnitFactory.instance.CreateAvatarForPreview(cloth.mst_id, Vector3.zero, Quaternion.identity, this.OnLoadClothModel);

			var mstCloth = MstAvatar.instance.Search (cloth.mst_id);
			rarity = Mathf.Max (1, Mathf.Min (mstCloth.rarity, 8));
		}

		// Card の更新
		var render = _IcnPrizm.gameObject.GetComponent<MeshRenderer> ();
		// Renderer.materials returns this renderer's own material instances, so the texture
		// changes below affect only this card. Slot 1 is left untouched.
		var material = render.materials;

		// Loads the frame prefab for this rarity only once and reuses it afterwards.
		if (_UICardDataGo [rarity-1] == null) {
			_UICardDataGo[rarity-1] = Resources.Load (ResourceNames.CardFrame (rarity)) as GameObject;
		}
		UICardData cardtex = _UICardDataGo[rarity-1].GetComponent<UICardData>();

		// ブロックの数
		_IcnPrizm.blockSize = cardtex.BlockSize;

		// カードフレーム背面
		material [0].SetTexture ("_MainTex", cardtex.TextureBaseRGB);
		material [0].SetTexture ("_MaskTex", cardtex.TextureBaseAAA);
		material [0].SetTexture ("_PrizmTex", cardtex.TexturePrizm);
		material [0].SetTexture ("_LookupTex", cardtex.TextureLockup);
		// カードフレーム表面
		material [2].SetTexture ("_MainTex", cardtex.TextureFrameRGB);
		material [2].SetTexture ("_MaskTex", cardtex.TextureFrameAAA);
		// カードフレームリバース
		material [3].SetTexture ("_MainTex", cardtex.TextureReverse);
	}
    
	private void OnLoadWeaponModel(WeaponController wc)
	{
		if (wc != null) {
			this._EquipmentModel = wc.gameObject;
			this._EquipmentModel.transform.parent = _Pivot.transform;
			this._EquipmentModel.transform.localPosition = Vector3.zero;
			this._EquipmentModel.transform.localScale = Vector3.one;
			this._EquipmentModel.transform.localRotation = Quaternion.identity;
			
			var ism = _EquipmentModel.GetComponent<ModelImageSetup>();
			if(ism != null) {
				// The camera depth is scaled by 825/640 and then by 1.25. For example,
				// m_CameraDepth 2 gives z = 2 × 1.2890625 × 1.25 ≈ 3.22.
				_PreviewCamera.transform.localPosition = new Vector3(0,0,ism.m_CameraDepth*825f/640f*1.25f);
				_Pivot.transform.localPosition = ism.m_TargetCenter;
				_Rotate.transform.localRotation = Quaternion.Euler (ism.m_TargetRotate);
			}
		}
	}

	/// <summary>
	/// Same setup as OnLoadWeaponModel, but this callback receives the GameObject directly and puts
	/// it on layer 17.
	/// </summary>
	private void OnLoadClothModel(GameObject go)
	{
		if (go != null) {
			this._EquipmentModel = go;
			this._EquipmentModel.layer = 17;
			this._EquipmentModel.transform.parent = _Pivot.transform;
			this._EquipmentModel.transform.localPosition = Vector3.zero;
			this._EquipmentModel.transform.localScale = Vector3.one;
			this._EquipmentModel.transform.localRotation = Quaternion.identity;
			
			var ism = _EquipmentModel.GetComponent<ModelImageSetup>();
			if(ism != null) {
				_PreviewCamera.transform.localPosition = new Vector3(0,0,ism.m_CameraDepth*825f/640f*1.25f);
				_Pivot.transform.localPosition = ism.m_TargetCenter;
				_Rotate.transform.localRotation = Quaternion.Euler (ism.m_TargetRotate);
			}
		}
	}

	//viewCameraをドラッグしたとき。
	void OnDrag(Vector2 delta){
		// Horizontal drag turns the model about its y axis in the opposite direction. Dragging 10
		// units right lowers the y angle by 10 degrees.
		Vector3 temp = _Rotate.transform.localRotation.eulerAngles;
		temp.y += -delta.x;
		_Rotate.transform.localRotation = Quaternion.Euler(temp);
	}

	//売却ボタンを更新
	private void UpdateSaleButtonView()
	{
		if (_ButtonSale == null) {
			return;
		}

		// This flag is true when the item is NOT protected, and that is when selling is allowed.
		bool canSell = false;
		// The weapon takes precedence. When no weapon is found, cloth.protect is read directly.
		Weapon weapon = Player.SearchWeapon (MenuGameData.GetInstance ().ForcusWeaponID);
		Cloth cloth = Player.SearchCloth (MenuGameData.GetInstance ().ForcusClothID);
		if (weapon != null) {
			canSell = weapon.protect == 0;
		} else {
			canSell = cloth.protect == 0;
		}

		// Disabling the collider blocks taps, and the Disabled state changes the button's look.
		// Both follow the same flag.
		_ButtonSale.GetComponent<BoxCollider> ().enabled = canSell;
		if (canSell) {
			_ButtonSale.GetComponent<UIButton> ().state = UIButtonColor.State.Normal;
		} else {
			_ButtonSale.GetComponent<UIButton> ().state = UIButtonColor.State.Disabled;
		}
	}
	
	/// <summary>
	/// Flips protect with (p + 1) % 2, so 0 becomes 1 and 1 becomes 0. The lock icon and sale
	/// button change only in the reply callback. That callback reads Player data again instead of
	/// using the sent value, so the page shows whatever Player holds after the post.
	/// </summary>
	public void OnLockClicked()
	{
		print ("OnLockClicked");
		List<Protect> itemList = new List<Protect>();
		Weapon weapon = Player.SearchWeapon (MenuGameData.GetInstance ().ForcusWeaponID);
		Cloth cloth = Player.SearchCloth (MenuGameData.GetInstance ().ForcusClothID);
		
		Protect item = new Protect ();
		if (weapon != null) {
			item.id = weapon.id;
			item.protect = (weapon.protect + 1) % 2;
		} else {
			item.id = cloth.id;
			item.protect = (cloth.protect + 1) % 2;
		}
		Debug.Log ("Item:ID=" + item.id + " | " + "protect=" + item.protect);
		itemList.Add (item);
		
		MenuNetworkManager.PostEquipmentProtect (
			this.gameObject, itemList.ToArray(), (JsonRpc.EquipmentProtectRes res) => {
				int protect = 0;
				
				weapon = Player.SearchWeapon (MenuGameData.GetInstance ().ForcusWeaponID);
				cloth = Player.SearchCloth (MenuGameData.GetInstance ().ForcusClothID);
				if (weapon != null) {
					protect = weapon.protect;
				} else {
					protect = cloth.protect;
				}
				
				bool isLock = (protect == 1);
				_LockIcon.SwitchChange(isLock);
				
				UpdateSaleButtonView ();
				Debug.Log("Lock Finish:" + isLock + " ," + "protect=" + protect);
			}
		);

	}

	public void OnEquipedUnitClick()
	{
		print ("OnEquipedUnitClick");
		if (_EquipedUnitID > 0L) {
			MenuGameData.GetInstance ().FocusUnitID = _EquipedUnitID;
			_MyRoomTop.OnTroopsUnitDetailViewClick ();
		}
	}

	public void OnEquipmentSaleClick()
	{
		List<EquipmentListItem> itemList = new List<EquipmentListItem>();
		// Hands the selling page a one-item pickup list that holds both focus ids.
		itemList.Add (new EquipmentListItem (MenuGameData.GetInstance ().ForcusWeaponID, MenuGameData.GetInstance ().ForcusClothID));
		MenuGameData.GetInstance().InitPickupEquipList(itemList);

		_MyRoomTop.OnTroopsEquipmentSellingClick ();
	}

	public void OnPrevPageButtonDown()
	{
		print ("OnPrevPageButtonDown");
	}
	
	public void OnNextPageButtonDown()
	{
		print ("OnNextPageButtonDown");
	}
	
	public void OnBackPrevMainMonikerClick()
	{
		_MyRoomTop.OnTroopsEquipmentListClick ();
	}
	
	public void OnBackPrevSubMonikerClick()
	{
		print ("OnBackPrevSubMonikerClick");
		WinMoniker prevSub = MenuGameData.GetInstance ().PrevSubMoniker;
		print ("simple: " + MenuGameData.GetInstance ().SimpleViewPage 
			+ " prev: " + MenuGameData.GetInstance ().PrevMoniker.Group
			+ " sub: " + MenuGameData.GetInstance ().PrevSubMoniker.Group);
		Debug.Log ("Group: " + prevSub.Group);

		// The checks run in order. UnitPassive returns to unit detail only in simple view, then
		// come unit enhance and equip enhance select. Any other origin goes back to the equipment
		// list.
		if (MenuGameData.GetInstance ().SimpleViewPage == true && prevSub.IsEqual (MonikerIndex.Troops, (int)TroopsMenu.UnitPassive)) {
			_MyRoomTop.OnTroopsUnitDetailViewClick ();
		} else if (prevSub.IsEqual (MonikerIndex.Troops, (int)TroopsMenu.Enhance)) {
			_MyRoomTop.OnTroopsUnitEnhanceViewClick ();
		} else if (prevSub.IsEqual (MonikerIndex.Troops, (int)TroopsMenu.EquipEnhanceSelect)) {
			_MyRoomTop.OnClick_TroopsEquipEnhaceSelect();
		}else {
			_MyRoomTop.OnTroopsEquipmentListClick ();
		}
	}

	public void OnClickButton_Enhance()
	{
		Debug.Log ("OnClickButton_Enhance");
		_MyRoomTop.OnClick_TroopsEquipEnhaceView ();
	}
	
}
