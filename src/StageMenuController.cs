/*
 * Routes the stage menu buttons. The scenario button fades to the StageSelect scene, while the
 * event, expedition and battle buttons switch MainMenuController to the matching menu component.
 */
using UnityEngine;

public class StageMenuController : MonoBehaviour {

    public StageMenuController()
    {
    }
    /// <summary>
    /// シナリオ選択ボタンがクリックされた時の処理
    /// </summary>
    public void OnStageScenarioButtonClicked()
    {
		// This is the only button that leaves the current scene.
		SceneFade.instance.ChangeScene("StageSelect");
	}

	/// <summary>
	/// イベント選択ボタンがクリックされた時の処理
	/// </summary>
	public void OnStageEventButtonClicked()
    {
        MainMenuController.instance.ChangeMenu(MenuComponent.StageEvent);
    }

    /// <summary>
    /// 遠征選択ボタンがクリックされた時の処理
    /// </summary>
    public void OnStageExpeditionButtonClicked()
    {
        MainMenuController.instance.ChangeMenu(MenuComponent.StageExpedition);
    }

    /// <summary>
    /// バトル選択ボタンがクリックされた時の処理
    /// </summary>
    public void OnStageBattleButtonClicked()
    {
        MainMenuController.instance.ChangeMenu(MenuComponent.StageBattle);
    }
}
