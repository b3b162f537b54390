/*
 * Shows a 3D preview of the focused unit under a pivot while the page is open, and lets horizontal
 * drags spin it. Page entry shows the UI root, destroys any leftover model and asks UnitFactory
 * for a new one. The factory hands the loaded controller to OnLoadModel, which parents it to the
 * pivot. Page exit hides the root and destroys the model again.
 */
using UnityEngine;

public class UnitCardModelViewContent : SubPageContent {
	[SerializeField] GameObject		m_ModelUIRoot = null;
	[SerializeField] GameObject		m_ModelPivot = null;

	private GameObject				m_Model = null;

	public override void BeginPageIn(WinMoniker thisMoniker) {
		m_ModelUIRoot.SetActive(true);

		if (m_Model != null) {
			GameObject.Destroy(m_Model);
		}

		m_Model = null;

		UpdateUnit();
	}

	public override void EndPageIn(WinMoniker thisMoniker) {
	}


	public override void BeginPageOut(WinMoniker thisMoniker) {
	}

	public override void EndPageOut(WinMoniker thisMoniker) {
		m_ModelUIRoot.SetActive(false);

		if (m_Model != null) {
			GameObject.Destroy(m_Model);
		}

		m_Model = null;
	}

	void UpdateUnit() {

		// A positive master unit ID takes priority. In that case the preview is built from master
		// data alone, with no weapon or avatar. Otherwise the player's own unit is dressed in its
		// weapon and clothing.
		if (MenuGameData.GetInstance().ForcusMasterUnitID > 0) {
			//
			// マスターモードに入っているユニットの情報
			//
			int mstUnitID = (int)MenuGameData.GetInstance().ForcusMasterUnitID;
			UnitFactory.instance.CreateUnitForPreview(mstUnitID, Vector3.zero, Quaternion.identity, true, null, null, OnLoadModel);

		}
		else {
			//
			// プレイヤーの情報
			//
			Unit masterUnit = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);

			Weapon weapon = Player.SearchWeapon( masterUnit.weapon );
			// When no equipped weapon is found, master weapon ID 0 is looked up instead.
			MstWeapon.Param mstWeapon = MstWeapon.instance.Search((weapon == null) ? 0 : weapon.mst_id);

			Avatar avatar = new Avatar();
			// The default inner upper and lower layers go in first at level 1. Each owned cloth is
			// then added at its own level.
			MstDefaultAvatar.Param mstDefAvatar = MstDefaultAvatar.instance.Search(masterUnit.mst_id);
			if (mstDefAvatar != null) {
				avatar.Add(mstDefAvatar.innerUpper, 1, AvatarType.Upper);
				avatar.Add(mstDefAvatar.innerDowner, 1, AvatarType.Downer);
			}
			if (masterUnit.cloths != null) {
				foreach (long clothID in masterUnit.cloths) {
					Cloth cloth = Player.SearchCloth(clothID);
					if (cloth == null) {
						continue;
					}
					MstAvatar.Param mstAvater = MstAvatar.instance.Search(cloth == null ? 0 : cloth.mst_id);
					// A cloth that SearchCloth cannot find is skipped before its level is read.
					avatar.Add(mstAvater, cloth.level);
				}
			}

			UnitFactory.instance.CreateUnitForPreview(masterUnit.mst_id, Vector3.zero, Quaternion.identity, false, mstWeapon, avatar, OnLoadModel);
			
		}
	}
	
	void OnLoadModel(UnitController uc) {
		if (uc != null) {
			m_Model = uc.gameObject;
			// The local transform is reset after parenting so the model sits exactly on the pivot,
			// with unit scale and no rotation. OnDrag turns the model by turning this pivot.
			m_Model.transform.parent		= m_ModelPivot.transform;
			m_Model.transform.localPosition	= Vector3.zero;
			m_Model.transform.localScale	= Vector3.one;
			m_Model.transform.localRotation	= Quaternion.identity;
		}
	}

	void OnDrag(Vector2 delta) {
		Vector3 euler = m_ModelPivot.transform.localRotation.eulerAngles;

		// A horizontal drag turns the pivot about Y in the opposite direction. For example, a
		// delta.x of 15 lowers the yaw by 15 degrees, while pitch and roll are kept from the
		// current euler angles.
		euler.y += -delta.x;

		m_ModelPivot.transform.localRotation = Quaternion.Euler(euler);
	}
}
