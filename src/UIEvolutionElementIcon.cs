/*
 * Shows a required item's icon and how many the player owns. LoadIcon fills the count and requests
 * the icon, whose callback marks it face-only and assigns it; Release clears the icon and
 * unregisters that callback.
 */
using UnityEngine;

public class UIEvolutionElementIcon : MonoBehaviour
{
	[SerializeField] private UIIcon _Icon;
	/// @cond
	[SerializeField] private UILabel _Possession;

	/// アイコン.
	public UIIcon Icon { get { return this._Icon; } }
	/// @endcond
	/// 所持数
	public UILabel Possession  { get { return this._Possession; } }
	/// <summary>
	/// 所持アイテムの読み込み.
	/// </summary>
	public void LoadIcon(int mstItemID)
	{
		base.gameObject.SetActive(true);
		{
			int iPossession = PlayerManager.GetPossessionItemAmount( mstItemID );
			// The count is read once here, when loading, and is not refreshed afterwards by this
			// class.
			_Possession.text = iPossession.ToString();
		}

		// アイコンの読み込み
		IconManager.GetInstance().LoadIcon(ResourceNames.ItemIcon(mstItemID), string.Empty, OnLoadRequiredIcon);
	}
///@cond
	/// <summary>
	/// アイコンの解放.
	/// </summary>
	public void Release()
	{
		// アイコンデータの破棄.
		if(this._Icon != null) {
			this._Icon.IconDataRef = null;
		}
		// The manager may already be gone, for example after DestroyManager, so it is checked
		// before unregistering.
		if(IconManager.GetInstance() != null) {
			IconManager.GetInstance().DelegateUnlink(OnLoadRequiredIcon);
		}
	}

	/// <summary>
	/// [Delegate] アイコン読み込み完了.
	/// </summary>
	private void OnLoadRequiredIcon(IconDataRef icon)
	{
		if(icon != null) {
			icon.Data.SetFaceOnly(true);
			if(this._Icon != null) {
				this._Icon.IconDataRef = icon;
			}
		}
	}
    /// @endcond
}
