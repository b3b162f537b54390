/*
 * Runs the room menu scene's setup. Awake resets timing, and Start fades in and shows a connecting
 * indicator until the unit database is initialized. On the first Update it reads the
 * StageLoader.gameInfo left by a finished stage. From it, it jumps MyRoomTop straight to the
 * screen for that stage's world type, or to the boss view after fetching raid info. Otherwise it
 * fires the normal tutorial initialize event.
 */
using UnityEngine;
using static JsonRpc;

public class MyRoomInitializer : MonoBehaviour
{
    [SerializeField] private MyRoomTop m_MyRoomTop;
    [SerializeField] private UIButtonHighlight m_SyncFooterButton;
    
    /// <summary>
    /// Set before the routing runs, so the routing happens on the first frame only.
    /// </summary>
    private bool m_Init;

    void Awake()
    {
        // Restores normal speed in case an earlier scene left time scaled or paused.
        Time.timeScale = 1f;
        // Unity ignores targetFrameRate while vSyncCount is nonzero, so vsync is turned off first.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = Player.DEFAULTFRAMERATE;
    }

    void Start()
    {
        SceneFade.instance.StartSceneWithFadeIn ();
        WaitingAnimation.instance.SetConnecting(true);
        // UpdateUnit is the completion callback; it clears the indicator turned on just above.
        UnitDatabase.Initialize(UpdateUnit);
        SoundManager.PlayBGM(SoundManager.BGM_MENU);
    }

    private void UpdateUnit()
    {
        WaitingAnimation.instance.SetConnecting(false);
    }

    private void Update()
    {
        if (!m_Init)
        {
            m_Init = true;

            // Continued game info is dropped, so the scene takes the plain Initialize path.
            if (StageLoader.gameInfo != null && StageLoader.gameInfo.continued)
            {
                StageLoader.gameInfo = null;
            }

            if (StageLoader.gameInfo != null && MenuGameData.GetInstance().ForcusWorld != null)
            {
                var currentStage = MstStage.instance.Search(StageLoader.gameInfo.stageId);
                // A stage id that finds no world leaves currentWorld null, which falls through to
                // the raid check.
                var currentWorld = (currentStage == null) ? null : MstWorld.instance.Search(currentStage.worldId);

                if (currentWorld != null)
                {
                    if (currentWorld.worldType == WorldType.FriendBattle)
                    {
                        print("return from FriendBattle");

                        m_MyRoomTop.OnFriendsClickSkipTransition();
                    }
                    else if (currentWorld.worldType == WorldType.MatchingBattle)
                    {
                        print("return from MatchingBattle");

                        m_MyRoomTop.OnAdvanceMatchingVSSkipTransition();
                    }
                    else if (currentWorld.worldType == WorldType.VersusEvent)
                    {
                        print("return from VersusEvent");

                        m_MyRoomTop.OnAdvanceEventVSSkipTransition ();
                    }
                    else
                    {
                        m_MyRoomTop.OnAdvanceMapClickSkipTransition();
                        m_SyncFooterButton.EnableHighlight();
                    }

                    // Only these world-type branches fire SkipInitialize; the raid branch fires no
                    // tutorial event.
                    TutorialController.instance.EventFire("MyRoomInitializer/SkipInitialize");
                }
                else if (0 < StageLoader.gameInfo.raidId)
                {
                    print("***** レイド戦後 " + StageLoader.gameInfo.raidStage);
                    m_MyRoomTop.OnAdvanceMapClickSkipTransition();

                    // The indicator is cleared by either callback, but the boss view and footer
                    // highlight follow only a successful reply.
                    WaitingAnimation.instance.SetConnecting(true);
                    Player.GetRaidInfo(StageLoader.gameInfo.raid_event_id,
                        (RaidRes res) =>  {
                            WaitingAnimation.instance.SetConnecting(false); 
                            m_MyRoomTop.OnAdvanceBossSkipTransition();
                            m_SyncFooterButton.EnableHighlight();
                        },
                        (string error) => { WaitingAnimation.instance.SetConnecting(false); });
                }
                else
                {
                    TutorialController.instance.EventFire("MyRoomInitializer/Initialize");
                }
            }
            else
            {
                TutorialController.instance.EventFire("MyRoomInitializer/Initialize");
            }
        }
    }
}
