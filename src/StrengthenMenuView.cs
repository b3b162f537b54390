/*
 * Controls the strengthen menu page. On page-in it sets which fusion and evolution buttons are
 * visible and masked, and on its first Update it sizes the panel's clip region from two marker
 * transforms.
 */
using UnityEngine;

public class StrengthenMenuView : SubPageContent
{
	[SerializeField] private UIPanel _Panel;
	private bool _Init = false;
	[SerializeField] private Transform _TopLeft;
	[SerializeField] private Transform _BottomRight;

	[SerializeField] private GameObject _ButtonEquipFusion;
	[SerializeField] private GameObject _ButtonEvolution;

	public override void BeginPageIn(WinMoniker thisMoniker)
	{
		// Offline mode shows both buttons with masks off and rank 0. Online, visibility follows
		// the open flags, and masking follows the use-mask flags and their limit ranks.
		if (Player.offline)
		{
			_ButtonEquipFusion.SetActive(true);
			MaskChange(_ButtonEquipFusion, false, 0);
			_ButtonEvolution.SetActive(true);
			MaskChange(_ButtonEvolution, false, 0);
			return;
		}

		if (!Player.offline)
		{
			_ButtonEquipFusion.SetActive(Player.is_open_fusion_avater);
			MaskChange(_ButtonEquipFusion, Player.IsUseMask_FusionAvatar, Player.GetUseMask_FusionAvatar_LimitRank);

			_ButtonEvolution.SetActive(Player.is_open_unit_evolution);
			MaskChange(_ButtonEvolution, Player.IsUseMask_Evolution, Player.GetUseMask_Evolution_LimitRank);
		}
	}

	public override void EndPageIn(WinMoniker thisMoniker)
	{
	}

	public override void BeginPageOut(WinMoniker thisMoniker)
	{
	}

	public override void EndPageOut(WinMoniker thisMoniker)
	{
	}

	private void Update()
	{
		if (!_Init && _TopLeft != null)
		{
			_Init = true;
			Vector3 hitPos1, hitPos2;
			
			// The corners are converted to panel-local space. The region gets x centre 0, a y
			// centre midway between the corners, width x2-x1 and height y1-y2. For example, y1 =
			// 200 and y2 = -100 give height 300 and centre 150 + 200 - 300 = 50.
			hitPos1 = _Panel.transform.worldToLocalMatrix.MultiplyPoint(_TopLeft.position);
			hitPos2 = _Panel.transform.worldToLocalMatrix.MultiplyPoint(_BottomRight.position);
			_Panel.baseClipRegion = new Vector4(0.0f, (hitPos1.y - hitPos2.y) / 2.0f + hitPos1.y - (hitPos1.y - hitPos2.y), hitPos2.x - hitPos1.x, hitPos1.y - hitPos2.y);
			_Panel.clipOffset = new Vector2(0, 0);
		}
	}

	public void OnShopClick()
	{
		ShopDialog.CreateDialog(null);
	}

	/// <summary>
	/// Needs an ObjectList exposing "maskroot" and "label"; it returns with the button unchanged
	/// when the ObjectList, the mask root or the label component is missing.
	/// </summary>
	private void MaskChange( GameObject gameObject, bool isUseMask, int limitRank)
	{
		ObjectList objectList = gameObject.GetComponent<ObjectList>();
		if (objectList == null)
		{
			return;
		}

		string objid_maskroot = "maskroot";
		string objid_label = "label";

		GameObject objMaskRoot = objectList.GetGameObject(objid_maskroot);
		UILabel objLabel = objectList.GetGameObject(objid_label).GetComponent<UILabel>();
		if (objMaskRoot == null ||
		    objLabel == null)
		{
			return;
		}
		
		objMaskRoot.SetActive(isUseMask);
		objLabel.text = "Rank " + limitRank + " で解放";
	}

	public void OnHelpClicked()
	{
		WebViewManager.Instance.OpenBrowser( this.gameObject, "http://www.help-site.example/ingame/help/003.aspx", "強化について", WebViewPanel.FooterType.Default);
	}

}
