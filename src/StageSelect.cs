using UnityEngine;


public class StageSelect : MonoBehaviour
{
	// Table that has the list of stages.
	[SerializeField]
	private UITable stageTable;

	// Button prefab.
	[SerializeField]
	private GameObject stageButton;
	//unit
	private GameObject unit;

	//home
	public static bool g_HomeMenu = false;

	/// <summary>
	/// Builds the preview unit only after the unit database finishes loading.
	/// </summary>
	private void Start()
	{
		UnitDatabase.Initialize(UpdateUnit);
	}

	private void OnUnitPreviewButtonClicked()
	{
		SceneFade.instance.ChangeScene("UnitPreview");
	}

	// Called when back button was pressed. 
	private void OnMenuButtonClicked()
	{
		// Go back to previous submenu.
		if(!g_HomeMenu){
			SceneFade.instance.ChangeScene("Menu");
		}else{
			SceneFade.instance.ChangeScene("HomeMenu");
		}
	}

	// Called when stage buttons were pressed.
	private void OnStageButtonClicked(GameObject sender)
	{
		// Clears any starter unit and friend ids left from an earlier run before a map loads.
		if(MenuGameData.GetInstance() != null)
		{
			MenuGameData.GetInstance().StartersUnitIDs = null;
			MenuGameData.GetInstance().StartersFriendIDs = null;
		}
		
		// Find the stage from DB by its ID and start loading.
		int stageId = int.Parse(sender.name);
		StageLoader.mstStage = MstStage.instance.Search(stageId);
		StageLoader.mapOrder = 0;
		LoadingController.currentInstance.LoadMap(StageLoader.mstStage.mapId);
	}
	
	// Create unit for preview.
	private void UpdateUnit()
	{
		// Create the selected unit.
		Destroy(unit);

		UnitFactory.instance.CreateUnitForPreview(
			UnitPreviewController.selectedUnit,
			Vector3.zero, Quaternion.identity, true, null, UnitPreviewController.avatar,
			delegate(UnitController uc) {
				// Set created unit to show.
				if (uc != null) {
					// Kept only when creation succeeds, so a failed build leaves no preview.
					unit = uc.gameObject;
				}
			}
		);
	}
}
