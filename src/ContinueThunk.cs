/*
 * On its first Update, restores the menu selection from the stored game info and its stage record,
 * marks the game continued, loads the current map and starts the stage music.
 */
using UnityEngine;

public class ContinueThunk : MonoBehaviour {
	private int Init = 0;
	void Update () {
		Init++;
		// Init counts Updates, so this block runs once; later frames only increment it.
		if(1 == Init)
		{
			MstStage.Param param = MstStage.instance.Search(StageLoader.gameInfo.stageId);
			MenuGameData.GetInstance().SelectTarget = 0;
			MenuGameData.GetInstance().SelectRaid   = StageLoader.gameInfo.raidId;
			MenuGameData.GetInstance().SelectWorld  = param.worldId;
			MenuGameData.GetInstance().SelectStage  = param.id;
			MenuGameData.GetInstance().SelectEvent  = StageLoader.gameInfo.raid_event_id;
			StageLoader.gameInfo.continued = true;
			LoadingController.currentInstance.LoadMap(StageLoader.gameInfo.maps[StageLoader.mapOrder].mapId, false);
			SoundManager.PlayBGM(param.bgmId);
		}
	}
}
