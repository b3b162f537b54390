/*
 * Shows another player's profile. On entry it reads the focused profile from MenuGameData and
 * fills the labels, the level bar and a preview model of the leader unit. It then picks which
 * friend buttons to show from the previous page's moniker. Friend requests, removal, accept,
 * reject and the message board go through MenuNetworkManager, and most of their callbacks return
 * to the previous page through OnBackMenuClicked. The model is created asynchronously and handed
 * to OnLoadUnitModel, and ReleaseModel clears it when a new one arrives or the page is left.
 * Tapping the model plays a random motion, and dragging turns its pivot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class FriendProfileView : SubPageContent
{
    [SerializeField] MyRoomTop          _MyRoomTop;
    [SerializeField] PrizmUnitCard      _FavoriteCard;
    [SerializeField] GameObject         _UIRoot;
    [SerializeField] CameraListView     _CameraListView;
    [SerializeField] UILabel            _FriendName;
    [SerializeField] UILabel            _UserRank;
    [SerializeField] UISprite           _RankBar;
    [SerializeField] UILabel            _UserID;
    [SerializeField] UILabel            _UserLastLogin;
    [SerializeField] UILabel            _UserCount;
    [SerializeField] UILabel            _MaxUserCount;
    [SerializeField] UILabel            _UserMessage;
    [SerializeField] UILabel            _HighestRank;
    [SerializeField] GameObject         _FriendTag;
    [SerializeField] GameObject         _NpcTag;
    [SerializeField] UIButton           _FriendRequestButton;
    [SerializeField] UIButton           _FriendCancelButton;
    [SerializeField] UIButton           _FriendDiscardButton;
    [SerializeField] UIButton           _FriendVersusButton;
    [SerializeField] UIButton           _FriendAgreeCancel;
    [SerializeField] UIButton           _FriendAgreeEnter;
    [SerializeField] UIInput            _InputBBS;
    [SerializeField] UnitModelViewController _ModelController;

    /// <summary>
    /// Id of the profile shown, copied in BeginPageIn. It is the board target, and OnBBSWriting
    /// refuses to post while it is zero or less.
    /// </summary>
    long                    _ForcusFriendID;
    /// <summary>
    /// Preview model and its controller are set together in OnLoadUnitModel and cleared together in
    /// ReleaseModel. A null _UnitController makes OnModelTap do nothing.
    /// </summary>
    GameObject              _ModelInstance;
    UnitController          _UnitController;
    /// <summary>
    /// Handle of the running OnAnimationStop wait, kept so ReleaseModel can stop it before the
    /// model is destroyed.
    /// </summary>
    Coroutine               _AnimationCoroutine;
    /// <summary>
    /// True from the start of a tap motion until OnAnimationStop returns the model to idle, and
    /// blocks further taps meanwhile.
    /// </summary>
    bool                    _IsAnimPlaying;
    /// <summary>
    /// Placeholder put into the board input in BeginPageIn. OnBBSWriting treats text equal to it as
    /// nothing typed.
    /// </summary>
    string                  _RegisteredBBS = "コメントを入力してください";

    // INNER


    /// <summary> ページ開始時処理 </summary>
    public override void BeginPageIn(WinMoniker thisMoniker)
    {
        // The list is hidden, reset to zero rows and refreshed, then shown again. This way rows of
        // a previously shown profile are gone before this profile's board is fetched.
        _UIRoot.SetActive(false);
        _CameraListView.gameObject.SetActive(false);

        _CameraListView.ResetScrollArea(0);
        _CameraListView.ContentUpdate();

        _UIRoot.SetActive(true);
        _CameraListView.gameObject.SetActive(true);

        _CameraListView.ResetScrollArea(0);

        Profile forcusProfile = MenuGameData.GetInstance().ForcusProfile;
        // Nothing below runs when no profile is focused, which leaves the page with an empty list.
        if (forcusProfile != null)
        {
            _ForcusFriendID = forcusProfile.id;

            _FriendTag.SetActive(forcusProfile.is_friend);

            // A past ranking of zero or less means none and is shown as a dash instead of a
            // number.
            if (_HighestRank != null)
                _HighestRank.text = forcusProfile.past_ranking <= 0 ? " ― 位" : forcusProfile.past_ranking.ToString() + "位";

            MstUnit.Param param;
            // Without a leader unit the favorite card keeps what it showed before, and no preview
            // model is made further down.
            if (forcusProfile.leader_unit != null)
            {
                param = MstUnit.instance.Search(forcusProfile.leader_unit.mst_id);
                _FavoriteCard.LoadCard(param);
            }

            // The last login text is only refreshed when JsonRpc.instance exists; otherwise the
            // label keeps its earlier text.
            if (JsonRpc.instance != null)
            {
                _UserLastLogin.text = PlayerUtils.DifferenceTimeString(forcusProfile.logged_in_at, DateTimeOffset.UtcNow);
            }

            _FriendName.text = forcusProfile.name == null ? "no name" : forcusProfile.name;
            string idstring = forcusProfile.id.ToString();

            // Ids shorter than ten digits are left-padded with zeros. For example, 123 has length
            // 3, gets 7 zeros and becomes 0000000123. Longer ids are shown unchanged.
            int idlen = forcusProfile.id.ToString().Length;
            if (idlen < 10)
            {
                for (int i = 0; i < 10 - idlen; ++i)
                {
                    idstring = "0" + idstring;
                }
            }
            _UserID.text = idstring;
            _UserRank.text = forcusProfile.level.ToString();
            if (_RankBar != null)
            {
                // The fill is the fraction of exp gained inside the current level. For level 3
                // with table exp 100 at level 3 and 250 at level 4, exp 175 gives (175 - 100) /
                // (250 - 100) = 0.5. A level of 0 or less is read as 1, and a zero or negative
                // span gives an empty bar.
                int level = forcusProfile.level <= 0 ? 1 : forcusProfile.level;
                float numerator = (float)(forcusProfile.exp - MstUserLevelExp.instance.Search(level).exp);
                float denominator = (float)(MstUserLevelExp.instance.Search(level + 1).exp - MstUserLevelExp.instance.Search(level).exp);
                _RankBar.fillAmount = denominator <= 0.0f ? 0 : numerator / denominator;
            }

            _UserCount.text = forcusProfile.friend_count.ToString();
            _MaxUserCount.text = forcusProfile.friend_max.ToString();

            _UserMessage.text = forcusProfile.comment;
            // The input label is reset to the placeholder on every entry, which is how
            // OnBBSWriting detects an untouched input.
            _InputBBS.label.text = _RegisteredBBS;

            // All six action buttons are hidden first, so only the ones chosen below end up
            // visible.
            _FriendRequestButton.gameObject.SetActive(false);
            _FriendCancelButton.gameObject.SetActive(false);
            _FriendDiscardButton.gameObject.SetActive(false);
            _FriendVersusButton.gameObject.SetActive(false);
            _FriendAgreeCancel.gameObject.SetActive(false);
            _FriendAgreeEnter.gameObject.SetActive(false);

            print("MenuGameData.GetInstance().PrevMoniker.Group : " + MenuGameData.GetInstance().PrevMoniker.Group);

            // The previous page decides the buttons. Friends with group 5 shows only offer cancel,
            // and Friends with group 6 shows accept and reject. Advance shows remove or request,
            // depending on whether the id is in the player's friend list. Any other page shows the
            // same pair plus the versus button.
            if (MenuGameData.GetInstance().PrevMoniker.IsIndex(MonikerIndex.Friends) && MenuGameData.GetInstance().PrevMoniker.Group == 5)
            {
                _FriendCancelButton.gameObject.SetActive(true);
            }
            else if (MenuGameData.GetInstance().PrevMoniker.IsIndex(MonikerIndex.Friends) && MenuGameData.GetInstance().PrevMoniker.Group == 6)
            {
                _FriendAgreeCancel.gameObject.SetActive(true);
                _FriendAgreeEnter.gameObject.SetActive(true);
            }
            else if (MenuGameData.GetInstance().PrevMoniker.IsIndex(MonikerIndex.Advance))
            {
                if (Player.SearchFriend(forcusProfile.id) != null)
                {
                    _FriendDiscardButton.gameObject.SetActive(true);
                }
                else
                {
                    _FriendRequestButton.gameObject.SetActive(true);
                }
            }
            else
            {
                if (Player.SearchFriend(forcusProfile.id) != null)
                {
                    _FriendDiscardButton.gameObject.SetActive(true);
                }
                else
                {
                    _FriendRequestButton.gameObject.SetActive(true);
                }

                // The versus button appears if any MstWorld entry has the friend battle type;
                // OnFriendVersus looks up that same world.
                foreach (var found_param in MstWorld.instance.list)
                {
                    if (found_param.worldType == WorldType.FriendBattle)
                    {
                        _FriendVersusButton.gameObject.SetActive(true);
                    }
                }
            }

            if (forcusProfile.leader_unit != null)
            {
                // モデルを生成して設定する

                MstWeapon.Param weapon = MstWeapon.instance.Search(forcusProfile.leader_unit.weapon == null ? 0 : forcusProfile.leader_unit.weapon.mst_id);
                // The avatar starts from the unit's default inner upper and lower parts at level 1
                // when a default entry exists, then each non-null cloth is added at its own level.
                // A missing weapon was looked up with id 0 above.
                Avatar avatar = new Avatar();
                MstDefaultAvatar.Param defAvatar = MstDefaultAvatar.instance.Search(forcusProfile.leader_unit.mst_id);
                if (defAvatar != null)
                {
                    avatar.Add(defAvatar.innerUpper, 1, AvatarType.Upper);
                    avatar.Add(defAvatar.innerDowner, 1, AvatarType.Downer);
                }

                if (forcusProfile.leader_unit.cloths != null)
                {
                    foreach (var cloth in forcusProfile.leader_unit.cloths)
                    {
                        // A null cloth is still looked up, with id 0, but is then skipped.
                        MstAvatar.Param innerState = MstAvatar.instance.Search(cloth == null ? 0 : cloth.mst_id);
                        if (cloth != null)
                            avatar.Add(innerState, cloth.level);
                    }
                }

                // Creation completes later in OnLoadUnitModel. The tap flag is cleared here so a
                // motion cut short on an earlier model does not block taps on the new one.
                UnitFactory.instance.CreateUnitForPreview(forcusProfile.leader_unit.mst_id, Vector3.zero, Quaternion.identity, false, weapon, avatar, OnLoadUnitModel);
                _IsAnimPlaying = false;
            }

            // The board is fetched last, and its response sizes the list that was emptied at the
            // top.
            PostReadFriendBBS();
        }
    }

    /// <summary> ページ終了時処理 </summary>
    public override void EndPageIn(WinMoniker thisMoniker)
    {
    }

    /// <summary> ページ開始時処理 </summary>
    public override void BeginPageOut(WinMoniker thisMoniker)
    {
    }

    /// <summary> ページ終了時処理 </summary>
    public override void EndPageOut(WinMoniker thisMoniker)
    {
        // Stops any pending return-to-idle wait and destroys the preview model before the UI is
        // switched off.
        ReleaseModel();

        // uiを再表示しても同じカメラが使われることになるのでexitでページを切り変えたときだけoffにする
        _UIRoot.SetActive(false);
        _CameraListView.gameObject.SetActive(false);
    }

    /// <summary>
    /// Callback from UnitFactory.CreateUnitForPreview. A null controller is ignored and the current
    /// model stays. Otherwise the old model is released first, so reloading through OnProfileClick
    /// does not leave two models. The new one is parented under the viewer pivot with local
    /// position, scale and rotation reset, so it sits at the pivot's origin and turns with OnDrag.
    /// </summary>
    void OnLoadUnitModel(UnitController uc)
    {
        if (uc != null)
        {
            ReleaseModel();

            _UnitController = uc;
            _ModelInstance = uc.gameObject;
            _ModelInstance.transform.parent = _ModelController.ModelPivot.transform;
            _ModelInstance.transform.localPosition = Vector3.zero;
            _ModelInstance.transform.localScale = Vector3.one;
            _ModelInstance.transform.localRotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Does nothing when no coroutine or model exists. Otherwise it stops the pending wait, then
    /// destroys the model and clears both references.
    /// </summary>
    void ReleaseModel()
    {
        if (_AnimationCoroutine != null)
            StopCoroutine(_AnimationCoroutine);

        if (_ModelInstance != null)
        {
            GameObject.Destroy(_ModelInstance);
            _ModelInstance = null;
            _UnitController = null;
        }
    }

    /// <summary>
    /// Asks the server for the board of _ForcusFriendID. On response the list is resized to the
    /// PickupFriendBBS count, the same collection OnProfileClick indexes.
    /// </summary>
    void PostReadFriendBBS()
    {
        MenuNetworkManager.PostReadBBS(this.gameObject, _ForcusFriendID, (JsonRpc.BbsRes res) =>
        {
            ContentListUpdate(MenuGameData.GetInstance().PickupFriendBBS.Count);
        });
    }

    private void ContentListUpdate(int contentCount)
    {
        // The scroll area is set to the row count before ContentUpdate redraws the rows.
        _CameraListView.ResetScrollArea(contentCount);
        _CameraListView.ContentUpdate();
    }

    /// <summary>
    /// OnFriendDiscard passes this method's name as a string to MessageDialog.Open, so the name
    /// must stay in step with that call. It removes the focused profile from friends, then returns
    /// to the previous page.
    /// </summary>
    void FriendDiscordEnter()
    {
        Debug.Log("FriendDiscordEnter");

        MenuNetworkManager.PostFriendDiscord(MenuGameData.GetInstance().ForcusProfile.id, this.gameObject, (JsonRpc.FriendDiscordRes res) =>
        {
            OnBackMenuClicked();
        });
    }

    /// <summary>
    /// Opens the profile of a board post's author inside this same page, and an index at or past
    /// the end of PickupFriendBBS is ignored. On response the focused profile is replaced, the list
    /// and its camera go back to the top, and BeginPageIn runs again with a null moniker.
    /// PrevMoniker is unchanged, so buttons and back navigation still follow the page that opened
    /// the first profile. Errors are ignored.
    /// </summary>
    public void OnProfileClick(FriendBBSListContent content)
    {
        print("OnProfileClick : " + content.Index + " count : " + Player.bbsData.list.Count);

        Bbs bbs = MenuGameData.GetInstance().PickupFriendBBS.Count <= content.Index ? null : MenuGameData.GetInstance().PickupFriendBBS[content.Index];
        if (bbs == null)
            return;

        print("uid : " + bbs.uid);

        MenuNetworkManager.PostFriendList(bbs.uid, (JsonRpc.FriendRes res) =>
        {
            MenuGameData.GetInstance().ForcusProfile = PlayerUtils.ConvertFriendToProfile(res.friend_self);

            _CameraListView.ResetScrollArea(0);
            _CameraListView.draggableCamera.transform.localPosition = Vector3.zero;

            this.BeginPageIn(null);
        },
        (int error) => 
        {
            return;
        });
    }

    public void OnFriendVersus()
    {
        // Takes the first friend battle world; the button calling this is only shown when one
        // exists. The waiting indicator stays on until the quest reply or the error arrives.
        MstWorld.Param param = MstWorld.instance.list.Find(it => it.worldType == WorldType.FriendBattle);

        WaitingAnimation.instance.SetConnecting(true);

        print("OnFriendVersus : " + param.id + "/" + param.name);

        print("----- タロー待ち -----");
        Player.GetQuestInfo(WorldType.FriendBattle, param.id, (JsonRpc.QuestRes qr) =>
        {
            WaitingAnimation.instance.SetConnecting(false);

            // With no stages the reply is dropped and the page stays. Otherwise the first stage
            // sets the world, stage and target, and the map selection opens.
            if (0 < qr.stages.Length)
            {
                MstStage.Param stageTopParam = MstStage.instance.Search(qr.stages[0].mst_id);

                MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().FriendWorlds[MenuGameData.GetInstance().SearchFriendWorld(stageTopParam.worldId)];

                MenuGameData.GetInstance().SelectTarget = MenuGameData.GetInstance().ForcusProfile.id;
                MenuGameData.GetInstance().SelectRaid = 0;

                MenuGameData.GetInstance().SelectWorld = stageTopParam.worldId;
                MenuGameData.GetInstance().SelectStage = stageTopParam.id;

                // Difficulty comes from the player's first quest matching the stage: nonzero very
                // hard status gives 2, else nonzero hard status gives 1, else 0. With no match it
                // stays 0.
                int level_type = 0;

                foreach (var quest in Player.quests)
                {
                    if (quest.mst_id == stageTopParam.id)
                    {
                        if (quest.veryhard_status != 0)
                        {
                            level_type = 2;
                        }
                        else if (quest.hard_status != 0)
                        {
                            level_type = 1;
                        }
                        break;
                    }
                }

                MenuGameData.GetInstance().SelectDifficulty = level_type;

                _MyRoomTop.OnAdvanceMapSelectClick();
            }
        },
        (string error) => 
        {
            WaitingAnimation.instance.SetConnecting(false);
            return;
        });
    }

    /// <summary> 解除ボタン押下 </summary>
    public void OnFriendDiscard()
    {
        // Only opens a confirmation; the removal itself is done by FriendDiscordEnter, named in
        // the call below.
        print("OnFriendDiscard");

        MessageDialog.Open("確認", _FriendName.text + "を\n友軍から解除します。", 0.1f,
            this.gameObject,
            "FriendDiscordEnter",
            string.Empty);
    }

    /// <summary> 好友申请ボタン押下 </summary>
    public void OnFriendRequestEnter()
    {
        print("OnFriendRequestEnter");

        Profile forcus = MenuGameData.GetInstance().ForcusProfile;
        // The request is only sent while the request button is visible. Success shows a dialog and
        // stays on the page, and failures are only logged.
        if (_FriendRequestButton.gameObject.activeSelf && forcus != null)
        {
            Int64 id = forcus.id;

            MenuNetworkManager.PostFriendOffer(id, this.gameObject, (JsonRpc.FriendOfferRes res) =>
            {
                MessageDialogSimple.OpenOK("確認", "友軍申請しました。", 0.1f, null, string.Empty);
            },
            (int error_code) =>
            {
                Debug.Log("友達申請ＮＧ:CODE=" + error_code);

                return;
            });
        }
    }

    /// <summary> 申請中止ボタン押下 </summary>
    public void OnFriendOfferCancel()
    {
        print("OnFriendOfferCancel");

        Profile forcus = MenuGameData.GetInstance().ForcusProfile;
        if (forcus != null)
        {
            // On success the notice board is refreshed and the page returns to where it came from.
            MenuNetworkManager.PostFriendCancel(forcus.id, this.gameObject, (JsonRpc.FriendCancelRes res) =>
            {
                MenuAsyncTransManager.UpdateElectricNoticeBoard(true);

                OnBackMenuClicked();
            });
        }
    }

    /// <summary> 許可ボタン押下 </summary>
    public void OnFriendAgreeEnter()
    {
        print("OnFriendAgreeEnter");

        Profile forcus = MenuGameData.GetInstance().ForcusProfile;
        if (forcus != null)
        {
            // Accept and reject both call PostFriendRequestAccept and differ only in the second
            // argument, 1 here and 2 in OnFriendAgreeCancel.
            MenuNetworkManager.PostFriendRequestAccept(forcus.id, 1, this.gameObject, (JsonRpc.FriendAcceptRes res) =>
            {
                MenuAsyncTransManager.UpdateElectricNoticeBoard(true);

                OnBackMenuClicked();
            });
        }
    }

    /// <summary> 拒否ボタン押下 </summary>
    public void OnFriendAgreeCancel()
    {
        print("OnFriendAgreeCancel");

        Profile forcus = MenuGameData.GetInstance().ForcusProfile;
        if (forcus != null)
        {
            MenuNetworkManager.PostFriendRequestAccept(forcus.id, 2, this.gameObject, (JsonRpc.FriendAcceptRes res) =>
            {
                MenuAsyncTransManager.UpdateElectricNoticeBoard(true);

                OnBackMenuClicked();
            });
        }
    }

	/// <summary> BBS書き込みの入力終了（送信） </summary>
	public void OnBBSWriting()
	{
        // Posting needs an online state, a logged-in player and a positive target id; otherwise it
        // is dropped with a log line.
        if (false == MenuNetworkManager.IsOnline || Player.user == null || _ForcusFriendID <= 0)
        {
            print("not writing");
            return;
        }

        String text = _InputBBS.label.text;
        // Empty text or the untouched placeholder is not sent. On success the list is resized to
        // the current PickupFriendBBS count.
        if (!String.IsNullOrEmpty(text) && (text != _RegisteredBBS))
        {
            MenuNetworkManager.PostWriteBBS(this.gameObject, _ForcusFriendID, _InputBBS.label.text, (JsonRpc.BbsWriteRes res) =>
            {
                ContentListUpdate(MenuGameData.GetInstance().PickupFriendBBS.Count);
            });
        }
        else
        {
            print("***** can't write.");
        }
	}

    /// <summary>
    /// Returns to the page recorded in PrevMoniker, checking Home first, then Advance with its own
    /// group cases. From Advance with an unmatched group, a positive SelectEvent leads to the
    /// ranking and otherwise to the friend list. For other pages the group alone picks search,
    /// list, offers or requests, with the friends top as the default.
    /// </summary>
    public void OnBackMenuClicked()
    {
        if (MenuGameData.GetInstance().PrevMoniker.IsIndex(MonikerIndex.Home))
        {
            _MyRoomTop.OnHomeClick();
        }
        else if (MenuGameData.GetInstance().PrevMoniker.IsIndex(MonikerIndex.Advance))
        {
            if (MenuGameData.GetInstance().PrevMoniker.Group == 4)
            {
                _MyRoomTop.OnAdvanceMapPartySelectClick();
            }
            else if (MenuGameData.GetInstance().PrevMoniker.Group == 7) // VS
            {
                _MyRoomTop.OnAdvanceMatchingVSClick();
            }
            else if (MenuGameData.GetInstance().PrevMoniker.Group == 8)
            {
                _MyRoomTop.OnAdvanceEventVSClick();
            }
            else if (0 < MenuGameData.GetInstance().SelectEvent)
            {
                _MyRoomTop.OnAdvanceRanking();
            }
            else
            {
                _MyRoomTop.OnFriendsListViewClick();
            }
        }
        else if (MenuGameData.GetInstance().PrevMoniker.Group == 3)
        {
            _MyRoomTop.OnFriendsSearchClick();
        }
        else if (MenuGameData.GetInstance().PrevMoniker.Group == 4)
        {
            _MyRoomTop.OnFriendsListViewClick();
        }
        else if (MenuGameData.GetInstance().PrevMoniker.Group == 5)
        {
            _MyRoomTop.OnFriendOfferViewClick();
        }
        else if (MenuGameData.GetInstance().PrevMoniker.Group == 6)
        {
            _MyRoomTop.OnFriendRequestViewClick();
        }
        else
        {
            _MyRoomTop.OnFriendsClick();
        }
    }

    public void OnModelTap()
    {
        if (_UnitController != null && !_IsAnimPlaying)
        {
            // Range with int bounds excludes the maximum, so type is 0, 1 or 2 with equal chance.
            int type = UnityEngine.Random.Range(0, 3);
            AnimationClip clip = null;

            if (type == 0)
            {
                clip = _UnitController.normalMotion.celebration;
            }
            else if (type == 1) 
            {
                clip = _UnitController.normalMotion.jump;
            }
            else
            {
                clip = _UnitController.normalMotion.knockback;
            }

            // A missing clip does nothing and leaves taps enabled. Otherwise the motion crossfades
            // in and the flag blocks taps for the clip's length.
            if (clip != null)
            {
                _UnitController.anim.CrossFade(Util.ClipName(clip));
                _AnimationCoroutine = StartCoroutine(OnAnimationStop(clip.length));
                _IsAnimPlaying = true;
            }
        }
    }

    /// <summary>
    /// After the clip length it crossfades back to idle and re-enables taps, unless the model was
    /// released meanwhile.
    /// </summary>
    private IEnumerator OnAnimationStop(float clip_length)
    {
        yield return new WaitForSeconds(clip_length);

        if (_UnitController != null)
        {
            _UnitController.anim.CrossFade(Util.ClipName(_UnitController.normalMotion.idle));
            _IsAnimPlaying = false;
        }
    }

    /// <summary>
    /// A horizontal drag turns the pivot about its vertical axis by one degree per unit, opposite
    /// to the drag; a delta.x of 10 turns it by -10 degrees.
    /// </summary>
    void OnDrag(Vector2 delta)
    {
        Vector3 angle = _ModelController.ModelPivot.transform.localRotation.eulerAngles;
        angle.y += -delta.x;
        _ModelController.ModelPivot.transform.localRotation = Quaternion.Euler(angle);
    }

} // FriendProfileView
