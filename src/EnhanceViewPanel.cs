/*
 * Panel for the enhance and evolution screens that holds price, comment and experience widgets.
 * SetViewMode chooses which of two anchors is visible.
 */
using UnityEngine;

public class EnhanceViewPanel : MonoBehaviour {

	[SerializeField]
	GameObject _MaxLevelUpAnchor;
	[SerializeField]
	GameObject _NextExpAnchor;

	public enum ViewMode {
		Enhance,
		Evolution,
	}

	public UILabel PriceLabel;
	public UILabel Comment;
	public UILabel ExpLabel;
	public MasteryGauge ExpBar;

	// 次のレベルアップまでの経験値の表示
	public UILabel NextExp;

	public void SetViewMode (ViewMode mode)
	{
		// Enhance shows the next-level experience anchor and hides the max-level anchor; Evolution
		// does the opposite.
		if(mode == ViewMode.Enhance)
		{
			_MaxLevelUpAnchor.SetActive(false);
			_NextExpAnchor.SetActive(true);
		}
		else
		{
	 		_MaxLevelUpAnchor.SetActive(true);
			_NextExpAnchor.SetActive(false);
		}
	}
}
