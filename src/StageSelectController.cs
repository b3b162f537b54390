/*
 * Keeps one child per stage under this transform, each named by its stage id, and fills each with
 * a StageButton prefab. UpdateStageList syncs those children with the stages of worldId and
 * refills them. OnStageButtonClicked checks the choice and loads the map. StageButton reaches this
 * through instance, which Awake sets.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageSelectController : MonoBehaviour {
	public static StageSelectController instance { get; private set; }

	public int worldId;
	public GameObject stageButton;
	
	private void Awake()
	{
		instance = this;
	}
	
	private void Start()
	{
		InstantiateButton();
		
		UIDraggableCamera camera = (UIDraggableCamera)FindObjectOfType(typeof(UIDraggableCamera));
		foreach (var cameraButton in GetComponentsInChildren<UIDragCamera>()) {
			cameraButton.draggableCamera = camera;
		}
		SceneFade.instance.StartSceneWithFadeIn();
	}
	
	public void UpdateStageList()
	{
		// Only stages whose worldId matches this controller's are kept.
		List<MstStage.Param> stages = MstStage.instance.list.FindAll(delegate(MstStage.Param s) {
			return s.worldId == worldId;
		});
		
		Transform stageAnchor = transform;
		List<GameObject> buttonDestroyList = new List<GameObject>();
		// Every child's name must parse as an integer stage id; int.Parse throws otherwise.
		for (int i = 0; i < stageAnchor.childCount; i++) {
			Transform dummy = stageAnchor.GetChild(i);
			int buttonId = int.Parse(dummy.gameObject.name);
			
			// Destroy button if there is no corresponding stage.
			if (stages.Find(delegate(MstStage.Param s) { return s.id == buttonId; }) == null) {
				buttonDestroyList.Add(dummy.gameObject);
			}
		}
		
		// Children are destroyed after the scan, so GetChild indices do not shift during it.
		foreach (var destroyButton in buttonDestroyList) {
			Destroy(destroyButton);
		}
		
		foreach (var stage in stages) {
			// Each missing stage gets an empty child named by its id with an identity local
			// transform; InstantiateButton fills it.
			if (stageAnchor.Find(stage.id.ToString()) == null) {
				GameObject btnObject = new GameObject(stage.id.ToString());
				btnObject.transform.parent = stageAnchor;
				btnObject.transform.localPosition = Vector3.zero;
				btnObject.transform.localRotation = Quaternion.identity;
				btnObject.transform.localScale = Vector3.one;
			}
		}
		
		InstantiateButton();
	}
	
	/// <summary>
	/// For every child, this clears its contents and places a fresh prefab. A child whose id has no
	/// stage gives StageButton a null row.
	/// </summary>
	private void InstantiateButton()
	{
		Transform stageAnchor = transform;
		for (int i = 0; i < stageAnchor.childCount; i++) {
			Transform dummy = stageAnchor.GetChild(i);
			int buttonId = int.Parse(dummy.gameObject.name);
			
			Util.DeleteAllChildren(dummy);
			GameObject button = Util.Instantiate(stageButton, dummy);
			button.GetComponent<StageButton>().Initialize(MstStage.instance.Search(buttonId));
		}
	}
	
	public void OnStageButtonClicked(MstStage.Param mstStage)
	{
		// A button with no linked stage shows a message and loads nothing.
		if (mstStage == null) {
			Dialog.QueueMessage("ボタンにステージがリンクされていません");
			return;
		}
		
		if(MenuGameData.GetInstance() != null)
		{
			MenuGameData.GetInstance().StartersUnitIDs = null;
			MenuGameData.GetInstance().StartersFriendIDs = null;
		}
		
		// The leader is UnitPreviewController.selectedUnit; summon-type units are refused with a
		// message.
		MstUnit.Param player = MstUnit.instance.Search(UnitPreviewController.selectedUnit);
		if( player.type == UnitType.Summon ){
			Dialog.QueueMessage("召喚ユニットをリーダーにはできません");
			return;
		}
		// StageLoader's statics are set before LoadMap; mapOrder 0 starts at the first map.
		StageLoader.mstStage = mstStage;
		StageLoader.mapOrder = 0;
		LoadingController.currentInstance.LoadMap(mstStage.mapId);
	}
}
