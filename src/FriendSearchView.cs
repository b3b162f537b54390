/*
 * Friend search page. A random search, or an id typed into a dialog, is sent through
 * PostFriendSearch; the results fill MenuGameData.PickupFriendIDs and the list is resized to them.
 * Rows can send a friend offer or open a profile, which is first stored as the focused profile.
 * The id dialog is created once from a prefab and reused, then destroyed in BeginPageOut, which
 * also records this page's moniker as PrevMoniker.
 */
using UnityEngine;
using System.Linq;
using System;

public class FriendSearchView : SubPageContent
{
    [SerializeField]
    MyRoomTop           _MyRoomTop;
    [SerializeField]
    GameObject          _UIRoot;
    [SerializeField]
    CameraListView      _CameraListView;
    [SerializeField]
    UIFractionBoard     _FractionBoard;
    [SerializeField]
    UIButtonHighlight   _ButtonID;
    [SerializeField]
    UIButtonHighlight   _ButtonRandom;
    [SerializeField]
    GameObject          _DialogAnchor;
    [SerializeField]
    GameObject          _FriendSearchPrefab;

    /// <summary>
    /// Id search dialog, created on first use by OnFriendIDSearchClicked. OnInputSearchClicked
    /// reads it and needs it to exist.
    /// </summary>
    GameObject          _DialogInstance;

    // INNER

    /// <summary> ページ開始時処理 </summary>
    public override void BeginPageIn(WinMoniker thisMoniker)
    {
        _UIRoot.SetActive(true);
        _CameraListView.gameObject.SetActive(true);

        // When the previous page has group 3, the list keeps the earlier results. Any other entry
        // starts empty with both search buttons unhighlighted.
        if (MenuGameData.GetInstance().PrevMoniker.Group == 3)
        {
            _CameraListView.ResetScrollArea(MenuGameData.GetInstance().PickupFriendIDs.Count);
        }
        else
        {
            _CameraListView.ResetScrollArea(0);

            _ButtonID.DisableHighlight();
            _ButtonRandom.DisableHighlight();
        }

        UpdateListCount();
    }

    /// <summary> ページ終了時処理 </summary>
    public override void EndPageIn(WinMoniker thisMoniker)
    {
    }

    /// <summary> ページ開始時処理 </summary>
    public override void BeginPageOut(WinMoniker thisMoniker)
    {
        MenuGameData.GetInstance().PrevMoniker = thisMoniker;

        if (_DialogInstance != null)
        {
            GameObject.Destroy(_DialogInstance);
            _DialogInstance = null;
        }
    }

    /// <summary> ページ終了時処理 </summary>
    public override void EndPageOut(WinMoniker thisMoniker)
    {
        _CameraListView.ResetScrollArea(0);

        _UIRoot.SetActive(false);
        _CameraListView.gameObject.SetActive(false);
    }

    private void UpdateListCount()
    {
        // On this page the count board is only ever hidden, here and after a search.
        _FractionBoard.gameObject.SetActive(false);
    }

    void PostFriendSearch(Int64 target_id = 0)
    {
        // An id of 0 or less, as in the random search, uses the Identifier type; a positive id
        // uses the Name type.
        FriendSearchType type = target_id <= 0 ? FriendSearchType.Identifier : FriendSearchType.Name;

        MenuNetworkManager.PostFriendSearch(type, target_id, this.gameObject, (JsonRpc.FriendSearchRes res) =>
        {
            // No results shows a red message in the dialog if it is open, while a random search
            // with no dialog shows nothing. Results close the dialog, redraw the list, size it to
            // PickupFriendIDs and update the scroll bar.
            if (res.friends == null || res.friends.Length == 0)
            {
                if (_DialogInstance != null)
                {
                    _DialogInstance.GetComponent<FriendIDSearchDialog>().SetComment(Color.red, "該当するユーザーはいませんでした");
                }
            }
            else
            {
                if (_DialogInstance != null)
                {
                    _DialogInstance.GetComponent<FriendIDSearchDialog>().Close();
                }

                print("***** PickupFriendIDs.Count: " + MenuGameData.GetInstance().PickupFriendIDs.Count);

                _CameraListView.ContentUpdate();
                _CameraListView.ResetScrollArea(MenuGameData.GetInstance().PickupFriendIDs.Count);
                if (_CameraListView.draggableCamera != null)
                    _CameraListView.draggableCamera.OnScrollBar();
                _FractionBoard.gameObject.SetActive(false);
            }
        });
    }

    /// <summary>
    /// Stores the row's item as the focused profile, then opens the profile page that reads it.
    /// </summary>
    void OnFriendDetailClick(FriendPickupListContent content)
    {
        print("OnFriendDetailClick : " + content.Index);

        MenuGameData.GetInstance().ForcusProfile = PlayerUtils.ConvertFriendToProfile(content.GetContentItem());
        _MyRoomTop.OnFriendsProfileClick();
    }

    public void OnFriendOfferClick(FriendListContent content)
    {
        // Only positive ids are offered. On success the list is redrawn and resized to the row's
        // item count, and errors are ignored.
        Int64 id = content.GetContentItemID();
        if (id > 0)
        {
            MenuNetworkManager.PostFriendOffer(id, this.gameObject, (JsonRpc.FriendOfferRes res) =>
            {
                _CameraListView.ContentUpdate();
                _CameraListView.ResetScrollArea(content.GetContentItemCount());

                if (_CameraListView.draggableCamera != null)
                    _CameraListView.draggableCamera.OnScrollBar();
                UpdateListCount();
            },
            (int error_code) =>
            {
                return;
            });
        }
    }

    public void OnFriendOfferSelfClick(FriendListContent content)
    {
        // Sends the offer with the player's own id; the row is only used for the item count
        // afterwards.
        Int64 id = Player.user.id;
        if (id > 0)
        {
            MenuNetworkManager.PostFriendOffer(id, this.gameObject, (JsonRpc.FriendOfferRes res) =>
            {
                _CameraListView.ContentUpdate();
                _CameraListView.ResetScrollArea(content.GetContentItemCount());

                if (_CameraListView.draggableCamera != null)
                    _CameraListView.draggableCamera.OnScrollBar();
                UpdateListCount();
            },
            (int error_code) =>
            {
                return;
            });
        }
    }

    /// <summary> INPUT DIALOG ランダム検索通信 </summary>
    public void OnRandomSearchClicked()
    {
        PostFriendSearch();
    }

    /// <summary> INPUT DIALOG ID検索ダイヤログ開く </summary>
    public void OnFriendIDSearchClicked()
    {
        if (_DialogInstance == null)
        {
            // Created once and reused on later opens. Open shows the player's own id in the
            // dialog.
            _DialogInstance = Util.Instantiate(_FriendSearchPrefab, _DialogAnchor.transform);
        }
        _DialogInstance.GetComponent<FriendIDSearchDialog>().Open(this.gameObject, "あなたのID: " + Player.user.id.ToString());
    }

    /// <summary> 好友検索画面ボタン押下 </summary>
    void OnInputSearchClicked()
    {
        print("OnInputSearchClicked");

        // Reads the dialog created by OnFriendIDSearchClicked.
        FriendIDSearchDialog dialog = _DialogInstance.GetComponent<FriendIDSearchDialog>();
        if (!string.IsNullOrEmpty(dialog.UIInput.value))
        {
            print("Input.value : " + dialog.UIInput.value);
            // The input is parsed as an Int64 and zero-padded to ten digits, so 123 becomes
            // 0000000123; non-numeric text makes Int64.Parse throw.
            dialog.UIInput.value = string.Format("{0, 8:D10}", Int64.Parse(dialog.UIInput.value));
        }

        // After padding, only a ten-digit value is searched. Empty input, or an id longer than ten
        // digits, shows the invalid-id message instead.
        if (dialog.UIInput.value.ToString().Length == 10)
        {
            PostFriendSearch(Int64.Parse(dialog.UIInput.value));
        }
        else
        {
            dialog.SetComment(Color.red, "無効なIDです。");
        }
    }

} // FriendSearchView
