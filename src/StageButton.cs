/*
 * One stage button. Initialize stores the stage row and labels the button, and a click passes that
 * row, which may be null, to StageSelectController.instance.
 */
using UnityEngine;

public class StageButton : MonoBehaviour {
	
	public GameObject stageButton;
	public int stageId;
	
	private MstStage.Param mstStage;
	
	public void Initialize(MstStage.Param mstStage)
	{
		this.mstStage = mstStage;
		if (mstStage != null) {
			// A stage named "Forest" with id 3 is labelled "Forest" above "(3)".
			GetComponentInChildren<UILabel>().text = mstStage.name + "\n(" + mstStage.id +")";
		}
	}
	
	private void OnClick()
	{
		StageSelectController.instance.OnStageButtonClicked(mstStage);
	}
}
