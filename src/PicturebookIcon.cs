/*
 * Shows one unit entry of a collection screen: a face icon, an unknown marker, a mask for ungained
 * entries and a selection ring. Set picks the state from the collection type and requests the face
 * from IconManager, which calls OnLoadIcon; OnDestroy drops the icon and unregisters that
 * callback.
 */
using UnityEngine;

public class PicturebookIcon:MonoBehaviour
{
    /// @cond

	[SerializeField] private UIIcon _IconFace;
	[SerializeField] private UISprite _Unknown;

	[SerializeField] private UISprite _MaskFilter;
	[SerializeField] private GameObject _SelectCircle;

	private MstUnit.Param _MasterUnit = null;
	private GameObject _Owner = null;

    /// @endcond


	/// <summary>
	/// 図鑑データの取得.
	/// </summary>
	public MstUnit.Param MasterUnitParam
	{
		get { return this._MasterUnit; }
	}

	/// <summary>
	/// アイコンの設定.
	/// </summary>
	/// <param name="master">図鑑データ</param>
	public void Set(MstUnit.Param master, CollectionType type, GameObject owner)
	{
		this._Owner = owner;
		this._MasterUnit = master;
		this._MaskFilter.gameObject.SetActive(false);
		this._Unknown.gameObject.SetActive(false);
		// The button starts disabled and is enabled only for entries that are neither invalid nor
		// ungained.
		this.GetComponent<UIButton>().enabled = false;

		if(type == CollectionType.Invalid) {
			this._IconFace.IconDataRef = null;
			this._Unknown.gameObject.SetActive(true);
		} else {
			if(type == CollectionType.Ungained) {
				// 未取得
				this._MaskFilter.gameObject.SetActive(true);
			} else {
				this.GetComponent<UIButton>().enabled = true;
			}
			// The empty placeholder stays until the load callback supplies the real icon, which
			// can happen during this call when cached.
			this._IconFace.IconData = IconManager.GetInstance().m_EmptyUnitIcon;
			IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(master.id), string.Empty, this.OnLoadIcon);
		}

		 this._SelectCircle.SetActive( (MenuGameData.GetInstance().ForcusMasterUnitID == this._MasterUnit.id));
	}

	/// <summary>
	/// 解放前処理.
	/// </summary>
	private void OnDestroy()
	{
		// マネージャーからの参照を解除
		if (this._IconFace != null) {
			this._IconFace.IconDataRef = null;
		}

		IconManager.GetInstance().DelegateUnlink(this.OnLoadIcon);
	}

	private void OnLoadIcon(IconDataRef icon)
	{
		if (icon != null) {
			this._IconFace.IconDataRef = icon;
		}
	}


	/// <summary>
	/// アイコン押した.
	/// </summary>
	public void OnPicturebookIconClick()
	{
		if (this._Owner != null)
		{
			// DontRequireReceiver keeps a missing handler on the owner from raising an error.
			this._Owner.SendMessage("OnPicturebookIconClick", this, SendMessageOptions.DontRequireReceiver);
		}

		if ( this._MasterUnit != null )
		this._SelectCircle.SetActive( (MenuGameData.GetInstance().ForcusMasterUnitID == this._MasterUnit.id));
	}
}
