/*
 * Runs the name-entry scene. Start fixes the frame rate, masks the screen and starts Loading,
 * which loads and spawns the background, hides Camera1, opens the rename dialog and fades in. When
 * the dialog confirms, OnRenameEnter hands the entered name to NextMovie. NextMovie stores the
 * name and gives a fixed stage's game info to the stage loader before loading that stage's map.
 */
using UnityEngine;
using System.Collections;
using static Avatar;

public class NamingwayController : MonoBehaviour {
  void Start () {
    QualitySettings.vSyncCount = 0;
    Application.targetFrameRate = Player.DEFAULTFRAMERATE;
    SceneFade.instance.StartMask();
    StartCoroutine(Loading());
  }

  IEnumerator Loading () {
    GameObject bgPrefb = null;
    yield return AssetBundleController.instance.LoadAsset(ResourceNames.OpeningBackground(), false,
        delegate(Object o) {
          bgPrefb = o as GameObject;
          return null;
        });
    Instantiate(bgPrefb);

    GameObject.Find("Camera1").SetActive(false);

    RenameDialog.Open(-1,
                      PopupDialogBase.MotionType.Motionless,
                      1.0f,
                      new Vector3(0f, 100f, 0f),
                      gameObject,
                      "OnRenameEnter",
                      string.Empty);

    SceneFade.instance.StartSceneWithFadeIn();
  }

  public void NextMovie(string inputName) {
    // The static fields carry the name and the stage setup into the map load, and the movie
    // callback name tells the loader what follows the movie.
    LoginController.startName = inputName;

    GameInfo gameInfo = new GameInfo {
        raidId = 0,
        stageId = 10102
    };

    MstStage.Param stageInfo = MstStage.instance.Search(gameInfo.stageId);
    gameInfo.BuildMovieInfo(1);
    gameInfo.BuildUnitState();
    StageLoader.mstStage = stageInfo;
    StageLoader.mapOrder = 0;
    StageLoader.gameInfo = gameInfo;
    StageLoader.movieCallback = "InitialAvatarSelect";
    LoadingController.currentInstance.LoadMap(stageInfo.mapId);
  }

  /// <summary>
  /// The rename dialog calls this by name through the callback string passed in Loading, so the two
  /// names must match.
  /// </summary>
  void OnRenameEnter (GameObject go) {
    print("OnRenameEnter : " + go.GetComponent<RenameDialog>().InputName);
    NextMovie(go.GetComponent<RenameDialog>().InputName);
  }
}
