/*
 * Drives the title screen and the way from it into play. Start clears any critical error, shows
 * one of two voice objects at random, builds the version label and fades in. The login buttons set
 * the API endpoint and call TryLogin or TryEasyLogin. Those either fetch past accounts to restore
 * or create a player, or offer to resume a saved battle, or log in directly. Each successful path
 * runs Preload on the shared progress bar before moving on, and every failure goes to OnError.
 */
using UnityEngine;
using System.Collections;
using static Avatar;
using System.Collections.Generic;

public class TitleController : MonoBehaviour {
  /// <summary>
  /// Start reads these Resources text files, and all three must exist for the version text to be
  /// built.
  /// </summary>
  const string buildVersionFilePath = "BuildVersion";
  const string clientVersionFilePath = "ClientVersion";
  const string buildStageFilePath = "BuildStage";
  const string tapMessage = "タップスタート";

  public UILabel version;
  public UILabel melratorDebug;
  public UILabel dowloadDebug;
  public GameObject debugPanel;
  public GameObject debugButton;
  public GameObject snsButton;
  public GameObject voice1;
  public GameObject voice2;

  public GameObject m_TapCursor;
  public UILabel m_Message;

  public GameObject _LoadingAnimation;

  public ProgressGauge m_ProgressBar;

  /// <summary>
  /// TryLogin sets this when a saved battle is found. ContinueGame and DoToGame read it, so they
  /// are only reached after that load.
  /// </summary>
  GameInfo continueGameInfo;

  System.Action m_StartupRoutine;

  void Awake () {
    Time.timeScale = 1;
    // The default server is applied only when no asset server address is set yet, so an address
    // chosen earlier is kept.
    if (string.IsNullOrEmpty(ServerAddress.AssetServerAddress)) {
      ServerAddress.SetDefaultServer1(string.Empty);
    }
  }

  void Start () {
    if (JsonRpc.instance.CriticalErrorCode != 0) {
      JsonRpc.instance.CriticalErrorCode = 0;
    }

    // Each of the two voice objects has an even chance of being shown.
    if (Random.Range(0f, 1f) < 0.5f) {
      voice1.SetActive(true);
    }
    else {
      voice2.SetActive(true);
    }

    if (!BuildConfig.ServerSelectable()) {
      debugButton.SetActive(false);
    }
    snsButton.SetActive(!ServerAddress.disableMelratorSns());

    m_ProgressBar.ProgressReset();

    TextAsset txtBuild = Resources.Load(buildVersionFilePath) as TextAsset;
    TextAsset txtClient = Resources.Load(clientVersionFilePath) as TextAsset;
    TextAsset txtStage = Resources.Load (buildStageFilePath) as TextAsset;
    // Client "1.2", build "34" and stage "dev" give "ver 1.2 build 34 dev".
    string versionText = "ver " + txtClient.text.Trim() + " build " + txtBuild.text.Trim() + " " + txtStage.text.Trim ();
    ErrorLog.SSetVersion(versionText);

    version.text = versionText;

    BannerOpen();

    QualitySettings.vSyncCount = 0;
    Application.targetFrameRate = Player.DEFAULTFRAMERATE;
    SceneFade.instance.StartSceneWithFadeIn();
    SoundManager.PlayBGM(SoundManager.BGM_OPENING);
  }

  /// <summary>
  /// The endpoint settings are copied into the RPC client and the login controller before TryLogin
  /// sends any request.
  /// </summary>
  public void OnDevelopmentServer1ButtonClicked () {
    JsonRpc.instance.DomainName = ServerAddress.APIServerAddress;
    JsonRpc.instance.ForceHTTP = ServerAddress.ForceHTTP;
    LoginController.messagepack = ServerAddress.UseMessagePack;

    WaitingAnimation.instance.SetConnecting(true);
    if (_LoadingAnimation)
      _LoadingAnimation.SetActive(true);

    TryLogin();
  }

  /// <summary>
  /// Sets up the same endpoint as the normal button, but TryEasyLogin marks the login as a debug
  /// start.
  /// </summary>
  public void OnEasyLogonDevelopmentServer1ButtonClicked () {
    JsonRpc.instance.DomainName = ServerAddress.APIServerAddress;
    JsonRpc.instance.ForceHTTP = ServerAddress.ForceHTTP;
    LoginController.messagepack = ServerAddress.UseMessagePack;

    WaitingAnimation.instance.SetConnecting(true);
    if (_LoadingAnimation)
      _LoadingAnimation.SetActive(true);

    TryEasyLogin();
  }

  public void OnOfflineButtonClicked () {
    StageSelect.g_HomeMenu = true;
    SceneFade.instance.ChangeScene("HomeMenu");
  }

  public void OnDefaultDevelopmentServerButtonClicked() {
    VelnelinHandler.CloseBanner();
    OnDevelopmentServer1ButtonClicked();
  }
  
  public void OnNetTestButtonClicked () {
    VelnelinHandler.CloseBanner();
    debugPanel.SetActive(!debugPanel.activeSelf);
    melratorDebug.text = LoginController.melratorUserID + "/" + LoginController.melratorAccessToken + "/" + LoginController.melratorAppId;
  }

  public void OnDelUUIDButtonClicked () {
    LoginController.DeleteUUID();
  }

  public void OnDelTutorialButtonClicked () {
    // Resets SaveFlag0 to SaveFlag19 to 0, the same 20-flag range that DoToMenu sets.
    for (int i=0; i<20; i++) {
      TutorialController.SetTutorialFlag("SaveFlag" + i, 0);
    }
  }

  public void OnShopTestClicked () {
    ShopDialog.CreateDialog(null);
  }

  public void OnMelraTorButtonClicked () {
    VelnelinHandler.CloseBanner();
    MelratorJacket.RequestNavigateToMypage();
  }

  /// <summary>
  /// A client that has not signed up fetches its past accounts first. A signed-up client looks for
  /// a saved battle under the current ids. If one is found, the dialog calls ContinueGame or
  /// StartLogin by name; otherwise StartLogin runs directly.
  /// </summary>
  void TryLogin () {
    LoginController.debugStart = false;

    m_Message.text = "サーバに接続中";
    m_TapCursor.SetActive(false);

    if (!LoginController.isSignuped) {
      WaitingAnimation.instance.SetConnecting(true);
      if (_LoadingAnimation)
        _LoadingAnimation.SetActive(true);

      LoginController.Pastlogin(
        CheckPlayerHistory,
        OnError
      );
    } else {
      continueGameInfo = GameStateSave.LoadState(LoginController.authid,
                                                 LoginController.melratorUserID,
                                                 ServerAddress.MaintenanceID.ToString(),
                                                 ServerAddress.ContinueID.ToString());

      string title = "確認";
      string message = "戦闘の中断が見つかりました。\n\n再開を試みますか？";
      if (continueGameInfo != null) {
        MessageDialogSimple.instance.BeginOpen(title, message, 0.25f, gameObject, "ContinueGame", "StartLogin");
      }
      else
      {
        StartLogin();
      }
    }
  }

  void TryEasyLogin () {
    LoginController.debugStart = true;

    m_Message.text = "サーバに接続中";
    m_TapCursor.SetActive(false);

    if (!LoginController.isSignuped) {
      WaitingAnimation.instance.SetConnecting(true);
      if (_LoadingAnimation)
        _LoadingAnimation.SetActive(true);

      LoginController.Pastlogin(
        CheckPlayerHistory,
        OnError
      );
    } else {
      StartEasyDebugLogin();
    }
  }

  void CheckPlayerHistory(JsonRpc.AuthPastloginRes res) {
    WaitingAnimation.instance.SetConnecting(false);
    if (_LoadingAnimation)
      _LoadingAnimation.SetActive(false);

    // An empty account list, or the inNextServer setting, goes straight to creating a player.
    // Otherwise the history dialog is shown and receives this controller to report the player's
    // choice.
    if (res.account_list.Length == 0 || ServerAddress.inNextServer) {
      StartCreatePlayer();
    }
    else {
      PlayerHistoryDialog dialog = PlayerHistoryDialog.CreateDialog();
      dialog.Init(this, res.account_list);
    }
  }

  /// <summary>
  /// Clears the menu data and the tutorial progress keys and saves them, so a restored or new
  /// player starts without the previous local state.
  /// </summary>
  void DeleteAllPlayerPrefs () {
    MenuGameData.DeleteAllPlayerPrefs();
    SPlayerPrefs.DeleteKey("PostedTutorialProgress");
    SPlayerPrefs.DeleteKey("TutorialProgress");
    SPlayerPrefs.DeleteKey("TutorialFlag");
    SPlayerPrefs.Save();
  }

  /// <summary>
  /// A chosen account replaces the stored auth id and salt key. The two reset flags make DoToMenu
  /// rebuild world history and tutorial flags after login. A null account means the player starts
  /// fresh.
  /// </summary>
  public void RestoryPlayer (AccountList account) {
    if (account != null) {
      DeleteAllPlayerPrefs();
      LoginController.authid = account.aid;
      LoginController.saltkey = account.skey;

      PlayerPrefs.SetInt("history_reset", 1);
      PlayerPrefs.SetInt("tutorial_reset", 1);
      PlayerPrefs.Save();

      StartLogin();
    }   
    else {
      StartCreatePlayer();
    }
  }

  /// <summary>
  /// Loads the preload assets in order, one at a time. It calls IncColony once per file and passes
  /// sub-progress to the bar. An asset with a PreloadAsset component saves itself with the file's
  /// CRC, which is read before the load starts. onSuccess runs only after the last file.
  /// </summary>
  IEnumerator Preload (System.Action onSuccess) {
    string[] files = AssetBundleController.instance.PreloadAssetList();
    for (int i = 0; i < files.Length; i++) {
      uint crc = AssetBundleController.instance.FileCRC(files[i]);
      yield return AssetBundleController.instance.LoadAsset(files[i], false,
          delegate(UnityEngine.Object o) {
            m_ProgressBar.IncColony();

            GameObject obj = o as GameObject;
            if (obj != null) {
              PreloadAsset preload = obj.GetComponent<PreloadAsset>();
              if (preload != null) {
                preload.SaveFile(crc);
              }
            }
            return null;
        },
        delegate (float progress) {
          m_ProgressBar.CellSubProgress(progress);
          return;
        });
    }
    onSuccess();
  }

  void ToCreatePlayer () {
    StartCoroutine(Preload(DoToCreatePlayer));
  }

  void DoToCreatePlayer () {
    WaitingAnimation.instance.SetConnecting(true);
    if (_LoadingAnimation)
      _LoadingAnimation.SetActive(false);

    DeleteAllPlayerPrefs();

    // The stage loader keeps this info and the callback name for use after the stage's movie.
    GameInfo gameInfo = new GameInfo {
        raidId = 0,
        stageId = 10101
    };

    MstStage.Param stageInfo = MstStage.instance.Search(gameInfo.stageId);
    gameInfo.BuildMovieInfo(1);
    gameInfo.BuildUnitState();
    StageLoader.mstStage = stageInfo;
    StageLoader.mapOrder = 0;
    StageLoader.gameInfo = gameInfo;
    StageLoader.movieCallback = "Namingway";
    LoadingController.currentInstance.LoadMap(stageInfo.mapId);
  }

  void ToMenu () {
    // Deletes any saved battle state before preloading, so the menu path never leaves a stale
    // resume behind.
    GameStateSave.DeleteState();
    StartCoroutine(Preload(DoToMenu));
  }

  void DoToMenu() {
    // Runs once after an account restore. For each quest whose required stage lies in a different
    // world of the DEFAULT type, that world's id is recorded once. For example, a quest in world 3
    // that needs a stage in default world 2 adds 2. The result is saved as world history.
    if (PlayerPrefs.GetInt("history_reset") != 0) {
      Dictionary<int, bool> worldHistory = new Dictionary<int, bool>();

      foreach (Quest q in Player.quests) {
        MstStage.Param mstStage = MstStage.instance.Search(q.mst_id);
        if (mstStage == null) {
          continue;
        }
        MstStage.Param require = MstStage.instance.Search(mstStage.requireStage);
        if (require == null) {
          continue;
        }
        if (mstStage.worldId == require.worldId) {
          continue;
        }
        MstWorld.Param mstWorld = MstWorld.instance.Search(require.worldId);
        if (mstWorld.worldType != WorldType.DEFAULT) {
          continue;
        }
        if (worldHistory.ContainsKey(mstWorld.id)) {
          continue;
        }
        worldHistory.Add(mstWorld.id, true);
      }

      PlayerPrefs.SetString("WorldHistory", MenuGameData.SerializeWorldHistory(worldHistory));
      PlayerPrefs.SetString("update_mission_cleared_at", Player.user_update_mission_cleared_at());
      PlayerPrefs.SetString("update_mission_cleared_at_eff", Player.user_update_mission_cleared_at());
      PlayerPrefs.SetInt("history_reset", 0);
      PlayerPrefs.Save();
    }

    // SaveFlag0 and SaveFlag1 are set only while stages 10003 and 10020 are uncleared; flags 2 to
    // 19 are set every time.
    if (PlayerPrefs.GetInt("tutorial_reset") != 0) {
      // バトルチュートリアルフラグ
      if (!PlayerManager.IsStageCleared(10003)) {
        TutorialController.SetTutorialFlag("SaveFlag0", 1);
      }
      if (!PlayerManager.IsStageCleared(10020)) {
        TutorialController.SetTutorialFlag("SaveFlag1", 1);
      }

      for(int i = 2; i < 20; i++) {
        TutorialController.SetTutorialFlag("SaveFlag" + i, 1);
      }
      PlayerPrefs.SetInt("tutorial_reset", 0);
      PlayerPrefs.Save();
    }

    // Keeps the effective timestamp in step with the player's current value, writing it only when
    // the two differ.
    if (PlayerPrefs.GetString("update_mission_cleared_at_eff", string.Empty).CompareTo(Player.user_update_mission_cleared_at()) != 0) {
      PlayerPrefs.SetString("update_mission_cleared_at_eff", Player.user_update_mission_cleared_at());
      PlayerPrefs.Save();
    }

    StageSelect.g_HomeMenu = true;
    LoadingController.currentInstance.LoadingScene(Application.loadedLevelName, "HomeMenu", false);
  }

  void ToGame () {
    StartCoroutine(Preload(DoToGame));
  }

  /// <summary>
  /// Points the stage loader at the saved stage and map order from continueGameInfo, then loads the
  /// Continue scene.
  /// </summary>
  void DoToGame () {
    StageSelect.g_HomeMenu = true;
    MstStage.Param stageInfo = MstStage.instance.Search(continueGameInfo.stageId);
    StageLoader.mstStage = stageInfo;
    StageLoader.mapOrder = continueGameInfo.mapOrder;
    StageLoader.gameInfo = continueGameInfo;
    Application.LoadLevel("Continue");
  }

  void ContinueGame () {
    WaitingAnimation.instance.SetConnecting(true);
    if (_LoadingAnimation)
      _LoadingAnimation.SetActive(true);

    // The bar gets 9 fixed steps plus one per preload asset, because Preload advances it once per
    // file. With 12 assets it has 21 steps.
    m_ProgressBar.InitColony(9 + AssetBundleController.instance.PreloadAssetList().Length);
    // ToGame and ToMenu are passed as the two ways forward, and each preloads before leaving.
    LoginController.Continue(
      continueGameInfo,
      ToGame,
      ToMenu,
      OnError,
      m_ProgressBar
    );
  }

  void StartLogin () {
    GameStateSave.DeleteState();

    WaitingAnimation.instance.SetConnecting(true);
    if (_LoadingAnimation)
      _LoadingAnimation.SetActive(true);

    m_ProgressBar.InitColony(9 + AssetBundleController.instance.PreloadAssetList().Length);
    LoginController.Login(
      ToMenu,
      OnError,
      m_ProgressBar
    );
  }

  void StartEasyDebugLogin () {
    GameStateSave.DeleteState();

    WaitingAnimation.instance.SetConnecting(true);
    if (_LoadingAnimation)
      _LoadingAnimation.SetActive(true);

    // Uses one more fixed step than StartLogin.
    m_ProgressBar.InitColony(10 + AssetBundleController.instance.PreloadAssetList().Length);
    LoginController.EasyDebugLogin(
      ToMenu,
      OnError,
      m_ProgressBar
    );
  }

  void StartCreatePlayer () {
    WaitingAnimation.instance.SetConnecting(true);
    if (_LoadingAnimation)
      _LoadingAnimation.SetActive(true);

    // Creating a player reserves 5 fixed steps plus one per preload asset.
    m_ProgressBar.InitColony(5 + AssetBundleController.instance.PreloadAssetList().Length);
    LoginController.Nologin(
      ToCreatePlayer,
      OnError,
      m_ProgressBar
    );
  }

  /// <summary>
  /// Returns the screen to its idle state so the player can try again. It hides the loading
  /// indicators, queues the error text, shows the tap prompt and resets the bar.
  /// </summary>
  void OnError (string error) {
    WaitingAnimation.instance.SetConnecting(false);
    if (_LoadingAnimation)
      _LoadingAnimation.SetActive(false);

    Dialog.QueueMessage(error);

    m_TapCursor.SetActive(true);
    m_Message.text = tapMessage;
    m_ProgressBar.ProgressReset();
  }

  public void BannerOpen() {
    Vector2 bannerSize = VelnelinHandler.GetBannerSize();
    // Centres the banner across the top. A 1080-pixel-wide screen with a 640-wide banner puts it
    // at x 220.
    VelnelinHandler.OpenBanner((Screen.width - bannerSize.x) / 2f, 0);
  }

  public void OnButton_OfficialSite() {
    print("OnButton_OfficialSite");

    string title = "確認";
    string message = "姫王と最後の騎士団\n公式サイトを\nブラウザで開きますか？";

    // The dialog calls OpenBrowser by name on confirm; no cancel handler name is given.
    MessageDialogSimple.instance.BeginOpen(title, message, 0.25f, gameObject, "OpenBrowser", string.Empty);
  }

  public void OnButton_ClearCache() {
    MessageDialogSimple.Open("キャッシュクリア",
                             "キャッシュデータを削除しますか？",
                             0.15f,
                             gameObject,
                             "ClearCacheOk",
                             "ClearCacheCancel");
  }

  /// <summary>
  /// Drops the saved battle state and destroys the shared managers before switching to the
  /// cache-clearing scene.
  /// </summary>
  void ClearCacheOk () {
    GameStateSave.DeleteState();
    MenuGameData.DestroyManager();
    SoundManager.DestroyManager();
    AssetBundleController.DestroyManager();
    IconManager.DestroyManager();
    SceneFade.instance.ChangeScene("ClearCache");
  }

  void ClearCacheCancel () {
  }

  public void OpenBrowser() {
    Application.OpenURL("http://official-site.example/");
  }
}
