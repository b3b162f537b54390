/*
 * Shows the reward screen for the event selected in MenuGameData in advance mode. On page-in it
 * resets the point labels and, when online, fetches the event's reward lists, stores them in the
 * shared EventReward, and picks which list layout to show from which lists are non-empty. Offline
 * it shows only the full list with a fixed 15 rows. A header banner whose world id matches the
 * event replaces the title when BannerList has one. Page-out stores the moniker in PrevMoniker,
 * hides every list root and removes the banner.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// アドバンスモードのイベント専用画面
/// </summary>
public class AdvancePanelEventView : SubPageContent {

    [SerializeField] private MyRoomTop _MyRoomTop;
    [SerializeField] private UILabel _TitleName;
    [SerializeField] private GameObject _UIFullRoot;
    [SerializeField] private GameObject _UIIndividualRoot;
    [SerializeField] private GameObject _UIOverallListRoot;
    [SerializeField] private CameraListView _FullListView;
    [SerializeField] private CameraListView _IndividualListView;
    [SerializeField] private CameraListView _OverallListView;
    [SerializeField] private UILabel _FullPoint;
    [SerializeField] private UILabel _IndividualPoint;
    [SerializeField] private UILabel _OverallPoint;
    [SerializeField] private GameObject _IndividualEmpty;
    [SerializeField] private GameObject _OverallEmpty;
    [SerializeField] private UITexture _Texture;
    [SerializeField] private GameObject _HeaderBanner;
    [SerializeField] private GameObject _HeaderBannerRoot;
    [SerializeField] private GameObject _HeaderTitle;
    [SerializeField] private GameObject _NoticeBannerPrefb;
    /// <summary>
    /// Holds the banner created by SetEventBannerData so the next call or page-out can destroy it;
    /// stays null until a banner matches.
    /// </summary>
    private NoticeLinkBanner _NoticeLinkBanner;

    #region ページ挙動
    // ページイン
    public override void BeginPageIn(WinMoniker thisMoniker)
    {
        // Reset before the asynchronous reply so values from an earlier visit never show while it
        // is pending.
        _IndividualEmpty.SetActive(false);
        _OverallEmpty.SetActive(false);
        _HeaderTitle.SetActive(true);
        _HeaderBanner.SetActive(false);

        _FullPoint.text = "0";
        _IndividualPoint.text = "0";
        _OverallPoint.text = "0";

        int mst_event_id = MenuGameData.GetInstance().SelectEvent;

        // Offline mode skips the title lookup and the reward request entirely.
        if (!Player.offline)
        {
            MstEvent.Param param = MstEvent.instance.Search(mst_event_id);
            if (param != null)
            {
                _TitleName.text = param.name;
            }

            Player.GetEventRewardlist(mst_event_id,
                res =>
                {
                    if (res != null)
                    {
                        // Stores the reply in the shared EventReward; every count checked below is
                        // read back from it.
                        MenuGameData.GetInstance().EventReward.Initialize(res.private_event_point, res.all_event_point, res.private_list, res.all_list);
                        // Becomes true when the overall list is empty, so the individual list
                        // moves into the wide full layout. Example: overall 0 and individual 5
                        // gives _FullListView with 5 rows; overall 3 and individual 5 gives the
                        // overall and individual views side by side.
                        bool exceptFullRoot = false;

                        if (MenuGameData.GetInstance().EventReward.OverallList.Count > 0)
                        {
                            _OverallListView.gameObject.SetActive(true);
                            _OverallListView.ResetScrollArea(MenuGameData.GetInstance().EventReward.OverallList.Count);
                            _OverallListView.draggableCamera.OnScrollBar();
                            _UIOverallListRoot.SetActive(true);
                        }
                        else
                        {
                            exceptFullRoot = true;
                        }

                        if (MenuGameData.GetInstance().EventReward.IndividualList.Count > 0)
                        {
                            if (exceptFullRoot)
                            {
                                _FullListView.gameObject.SetActive(true);
                                _FullListView.ResetScrollArea(MenuGameData.GetInstance().EventReward.IndividualList.Count);
                                _UIFullRoot.SetActive(true);
                            }
                            else
                            {
                                _IndividualListView.gameObject.SetActive(true);
                                _IndividualListView.ResetScrollArea(MenuGameData.GetInstance().EventReward.IndividualList.Count);
                                _UIIndividualRoot.SetActive(true);
                            }
                        }

                        // Full and individual labels both get the private point because only one
                        // of those two layouts is active.
                        _FullPoint.text = res.private_event_point.ToString();
                        _IndividualPoint.text = res.private_event_point.ToString();
                        _OverallPoint.text = res.all_event_point.ToString();

                        // When both lists are empty no list root is activated and both empty
                        // markers show.
                        _IndividualEmpty.SetActive(MenuGameData.GetInstance().EventReward.IndividualList.Count == 0);
                        _OverallEmpty.SetActive(MenuGameData.GetInstance().EventReward.OverallList.Count == 0);

                        SetBaseParameter(res.reward_banner);
                    }
                },
                e => { });
        }
        else
        {
            // Offline preview: 15 rows with the scrollbar set back to the top.
            _UIFullRoot.SetActive(true);
            _FullListView.ResetScrollArea(15);
            _FullListView.gameObject.SetActive(true);
            _FullListView.ResetVerticalScrollBar(0);
        }

        // Runs in both modes and right away, before any reward reply arrives.
        this.SetEventBannerData(mst_event_id);
    }

    public override void EndPageIn(WinMoniker thisMoniker)
    {
    }

    #endregion

    private void SetEventBannerData(int mst_event_id)
    {
        // Removes a banner left from an earlier call before a new one can be added.
        if (_NoticeLinkBanner != null)
            GameObject.Destroy(_NoticeLinkBanner.gameObject);

        MstEvent.Param eventData = MstEvent.instance.Search(mst_event_id);

        if (eventData == null)
            return;

        // Only the first banner whose world id matches the event is used, because of the break.
        foreach (var banner in MenuGameData.GetInstance().BannerList)
        {
            if (eventData.mstWorldId == banner.mst_world_id)
            {
                _HeaderBanner.SetActive(true);
                _HeaderTitle.SetActive(false);
                var obj = Util.Instantiate(_NoticeBannerPrefb, _HeaderBannerRoot.transform);
                _NoticeLinkBanner = obj.GetComponent<NoticeLinkBanner>();
                _NoticeLinkBanner.Init(null, banner, gameObject, "OnNoticeLinkBannerClicked");
                break;
            }
        }
    }

    public void SetBaseParameter(string texturePath)
    {
        // Turns the placeholder into the real streaming assets path.
        texturePath = texturePath.Replace("[StreamingAssets]", Application.streamingAssetsPath);

        if (texturePath.StartsWith("file://") && 0 < texturePath.IndexOf("jar:file://"))
        {
            texturePath = texturePath.Substring( 7 );
        }

        // A path with no scheme is a Resources asset; for example "ev01" loads "Banner/ev01".
        if (texturePath.IndexOf("://") < 0)
        {
            try
            {
                // Assigns only when no texture is set yet; nothing in this class clears it.
                if (_Texture.mainTexture == null)
                {
                    _Texture.mainTexture = (Texture)Resources.Load("Banner/" + texturePath);
                }
            }
            catch (System.Exception e)
            {
                Debug.Log(e.ToString());
            }
        }
        else
        {
            // URL banners are downloaded only when online; offline they stay blank.
            if (!Player.offline)
            {
                JsonRpc.instance.DownloadSignleFile(texturePath,
                    (WWW www) =>
                    {
                        try
                        {
                            if (_Texture.mainTexture == null)
                            {
                                _Texture.mainTexture = www.texture;
                            }
                        }
                        catch (System.Exception e)
                        {
                            Debug.Log(e.ToString());
                        }
                    }, null);
            }
        }
    }

    #region ページ挙動
    // ページアウト
    public override void BeginPageOut(WinMoniker thisMoniker)
    {
        // OnBackButtonClicked chooses its destination from the PrevMoniker value present while
        // this page is shown.
        MenuGameData.GetInstance().PrevMoniker = thisMoniker;
        _UIIndividualRoot.SetActive(false);
        _UIOverallListRoot.SetActive(false);
        _UIFullRoot.SetActive(false);
        // Zero rows, so the next page-in starts from empty lists.
        _IndividualListView.ResetScrollArea(0);
        _OverallListView.ResetScrollArea(0);
        _FullListView.ResetScrollArea(0);

        if (_NoticeLinkBanner != null)
            GameObject.Destroy(_NoticeLinkBanner.gameObject);
    }

    public override void EndPageOut(WinMoniker thisMoniker)
    {
    }
    #endregion

    public void OnJumpExchangeItemPage()
    {
        print("+++++ OnJumpExchangeItemPage");
        // Delegates the jump to MyRoomTop.
        _MyRoomTop.OnBarracksItemExchangeClick();
    }

    public void OnBackButtonClicked()
    {
        print("+++++ OnBackButtonClicked " + MenuGameData.GetInstance().PrevMoniker.Index + "/" + MenuGameData.GetInstance().PrevMoniker.Group);

        // The previous moniker decides the target: Advance with group 2 opens the map, Advance
        // with group 8 opens the event VS screen, and anything else returns to the advance top.
        if (MenuGameData.GetInstance().PrevMoniker.Index == (int)MonikerIndex.Advance && MenuGameData.GetInstance().PrevMoniker.Group == 2)
        {
            _MyRoomTop.OnAdvanceMapClick();
        }
        else if (MenuGameData.GetInstance().PrevMoniker.Index == (int)MonikerIndex.Advance && MenuGameData.GetInstance().PrevMoniker.Group == 8)
        {
            _MyRoomTop.OnAdvanceEventVSClick();
        }
        else
        {
            _MyRoomTop.OnAdvanceClick();
        }
    }
}
