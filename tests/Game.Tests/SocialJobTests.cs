/*
 * Drives the home menu's social features end to end against an in-process game server. Each test
 * builds a StartHarness, signs up one or two players through the local Home helper, and may edit
 * their server records before the last one logs in from the title, so the client reads that state
 * when the home menu arrives. Taps then walk pages through Open, Friends, Barracks and Input.
 * Settled waits over frames until both the client's state (MenuGameData, Player) and the server's
 * records (Offerees, Friends, Board, Jobs) show the result. Disposing the harness resets the
 * engine and stops the server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static StartHarness;
using ServerPlayer = GameServer.Player;

// The social jobs of the home menu, each started by its taps: friends (search, offer, accept, cancel, parting, the list,
// a profile's board), the home page (board, login bonus), missions, profile words and name, options, serial and invite,
// the tutorial's step.
[Collection("Engine")]
public class SocialJobTests
{
	[Fact]
	public void FriendOfferShowsOnTheOtherPlayersRequests()
	{
		// Disposal at the end of the test resets the engine and stops the server; the next test
		// starts a server of its own on a free port.
		using var h = new StartHarness();
		var (me, aki) = Home(h, "Mio", "Aki");
		// Friends opens the friends' tab first, and each Open waits until the title bar shows the
		// caption and the page has come fully in.
		Friends("tap FriendMenuView OnFriendSearchClick", "FriendsSearch");
		StartHarness.Tap("tap _ButtonRandom");
		Assert.True(StartHarness.Settled(() => Row("FriendPickupListContent(Clone)")));
		// Single throws unless exactly one candidate is listed, so the random search must list Aki
		// alone.
		Assert.Equal(aki.Id, MenuGameData.GetInstance().PickupFriendIDs.Single().id);
		StartHarness.Tap("tap FriendPickupListContent(Clone) OnFriendOfferClick");
		// Aki's request list (friend/search 2) holds those whose offers name Aki; the result row is gone.
		Assert.True(StartHarness.Settled(() => me.Offerees.Contains(aki.Id) && MenuGameData.GetInstance().PickupFriendIDs.Count == 0));
	}

	[Fact]
	public void FriendIsFoundById()
	{
		using var h = new StartHarness();
		var (me, aki) = Home(h, "Mio", "Aki");
		Friends("tap FriendMenuView OnFriendSearchClick", "FriendsSearch");
		StartHarness.Tap("tap _ButtonID");
		Assert.True(StartHarness.Opened("_FriendSearchPrefab(Clone)"));
		// Ten digits past int's range are a valid id: friend/search answers that nobody has it.
		StartHarness.Tap("type _FriendSearchPrefab(Clone) 3000000000");
		StartHarness.Tap("tap _FriendSearchPrefab(Clone) OnInputSearchClicked");
		var dialog = Find<FriendIDSearchDialog>();
		// The reply arrives over several frames, so the label is polled until the server's answer
		// is shown.
		Assert.True(StartHarness.Settled(() => Field<UILabel>(dialog, "_Comment").text == "該当するユーザーはいませんでした"));
		// The search dialog stays open after the miss, so the second search runs from the same
		// dialog.
		StartHarness.Tap("type _FriendSearchPrefab(Clone) " + aki.Id);
		StartHarness.Tap("tap _FriendSearchPrefab(Clone) OnInputSearchClicked");
		Assert.True(StartHarness.Settled(() => Row("FriendPickupListContent(Clone)")));
		Assert.Equal("Aki", MenuGameData.GetInstance().PickupFriendIDs.Single().name);
	}

	[Fact]
	public void EmptyFriendIdIsRefused()
	{
		using var h = new StartHarness();
		Home(h, "Mio", "Aki");
		Friends("tap FriendMenuView OnFriendSearchClick", "FriendsSearch");
		StartHarness.Tap("tap _ButtonID");
		Assert.True(StartHarness.Opened("_FriendSearchPrefab(Clone)"));
		// Nothing is typed, so the search is sent with an empty field.
		StartHarness.Tap("tap _FriendSearchPrefab(Clone) OnInputSearchClicked");
		var dialog = Find<FriendIDSearchDialog>();
		Assert.True(StartHarness.Settled(() => Field<UILabel>(dialog, "_Comment").text == "無効なIDです。"));
		Assert.Empty(MenuGameData.GetInstance().PickupFriendIDs);
	}

	[Fact]
	public void FriendRequestIsAccepted()
	{
		using var h = new StartHarness();
		// Aki's offer to Mio is put on the server after both sign-ups and before Mio logs in, so
		// it is already pending when the home menu loads.
		var (me, aki) = Home(h, "Mio", "Aki", (me, aki) => aki.Offerees.Add(me.Id));
		// The waiting request comes on the notice board: the friends' page shows its accept button.
		Assert.True(StartHarness.Settled(PlayerManager.IsFriendAcceptPending));
		Friends("tap _ButtonAccept", "FriendsRequestView");
		Assert.True(StartHarness.Settled(() => Row("FriendPickupListContent(Clone)")));
		StartHarness.Tap("tap FriendPickupListContent(Clone) OnFriendAgreeEnterClick");
		Assert.True(StartHarness.Settled(() => Player.SearchFriend(aki.Id) != null));
		// Mio's list followed by Aki's: each player holds exactly the other's id.
		Assert.Equal(new[] { aki.Id, me.Id }, me.Friends.Concat(aki.Friends));
		// The offer Aki made is used up by the acceptance.
		Assert.Empty(aki.Offerees);
	}

	[Fact]
	public void FriendOfferIsCancelled()
	{
		using var h = new StartHarness();
		// Mio starts with an outgoing offer to Aki, and the offer view lists it.
		var (me, aki) = Home(h, "Mio", "Aki", (me, aki) => me.Offerees.Add(aki.Id));
		Friends("tap FriendMenuView OnFriendListViewClick", "FriendsListView");
		Open("tap FriendListView OnFriendOfferViewClick", "FriendsOfferView");
		Assert.True(StartHarness.Settled(() => Row("FriendPickupListContent(Clone)")));
		StartHarness.Tap("tap FriendPickupListContent(Clone) OnFriendCancelClick");
		Assert.True(StartHarness.Settled(() => me.Offerees.Count == 0 && MenuGameData.GetInstance().PickupFriendIDs.Count == 0));
	}

	[Fact]
	public void FriendIsDiscorded()
	{
		using var h = new StartHarness();
		// Befriend fits the setup's two-player signature, so it is passed as a method group.
		var (me, aki) = Home(h, "Mio", "Aki", Befriend);
		Friends("tap FriendMenuView OnFriendListViewClick", "FriendsListView");
		Assert.True(StartHarness.Settled(() => Row("FriendListContent(Clone)")));
		StartHarness.Tap("tap FriendListContent(Clone) OnFriendDiscordClick");
		// Parting asks for confirmation first; only the OK tap sends it.
		Assert.True(StartHarness.Opened("MessageDialogSimple(Clone)"));
		StartHarness.Tap("tap MessageDialogSimple(Clone) OnClickOKButton");
		// The player's friends and the menu's friend ids must both empty before the server records
		// are checked.
		Assert.True(StartHarness.Settled(() => Player.friends.Length == 0 && MenuGameData.GetInstance().FriendIDs.Count == 0));
		Assert.Empty(me.Friends.Concat(aki.Friends));
	}

	[Fact]
	public void FriendListIsReloaded()
	{
		using var h = new StartHarness();
		var (me, aki) = Home(h, "Mio", "Aki");
		Friends("tap FriendMenuView OnFriendListViewClick", "FriendsListView");
		Assert.Empty(MenuGameData.GetInstance().FriendIDs);
		Befriend(me, aki);	// Aki accepts elsewhere
		// Tapping the list's own tab again fetches the list from the server.
		StartHarness.Tap("tap FriendListView OnFriendListViewClick");	// the list's tab: friend
		Assert.True(StartHarness.Settled(() => MenuGameData.GetInstance().FriendIDs.SequenceEqual(new[] { aki.Id })));
		// The page shows the new list when it comes in again.
		Open("tap FriendListView OnFriendOfferViewClick", "FriendsOfferView");
		// Leaving for the offer view and returning makes the list page rebuild its rows from the
		// refreshed ids.
		Open("tap FriendOfferListView OnFriendListViewClick", "FriendsListView");
		Assert.True(StartHarness.Settled(() => Row("FriendListContent(Clone)")));
		Assert.Equal("Aki", Find<FriendListContent>().GetContentUserName());
	}

	[Fact]
	public void FriendsBoardIsReadAndWrittenOnTheProfile()
	{
		using var h = new StartHarness();
		var (me, aki) = Home(h, "Mio", "Aki", (me, aki) =>
		{
			Befriend(me, aki);
			// Numbers are boxed as long (0L), because the test unboxes with (long), and unboxing a
			// boxed int as long throws.
			aki.Board.Add(new Dictionary<string, object> { ["uid"] = aki.Id, ["name"] = "Aki", ["leader_user_unit"] = 0L, ["text"] = "Hi", ["write_type"] = 0L, ["created_at"] = GameServer.Server.Now() });
		});
		Friends("tap FriendMenuView OnFriendListViewClick", "FriendsListView");
		Assert.True(StartHarness.Settled(() => Row("FriendListContent(Clone)")));
		Open("tap FriendListContent(Clone) OnFriendDetailClick", "FriendsProfile");
		// bbs: Aki's board on the profile.
		Assert.True(StartHarness.Settled(() => MenuGameData.GetInstance().PickupFriendBBS.Count == 1 && Row("FriendBBSListContent(Clone)")));
		StartHarness.Tap("type FriendProfileView Hello");
		StartHarness.Tap("tap FriendProfileView OnBBSWriting");
		// bbs/write: the post on Aki's board, the profile's list with it.
		Assert.True(StartHarness.Settled(() => aki.Board.Count == 2 && MenuGameData.GetInstance().PickupFriendBBS.Count == 2));
		// The new post is at index 0, ahead of Aki's own "Hi", and carries Mio's id, not Aki's.
		Assert.Equal(("Hello", me.Id), ((string)aki.Board[0]["text"], (long)aki.Board[0]["uid"]));
	}

	[Fact]
	public void HomeBoardIsReadAndWritten()
	{
		using var h = new StartHarness();
		// With no other player, the setup's second argument is null, so it is discarded.
		var (me, _) = Home(h, "Mio", null, (me, _) => me.Board.Add(new Dictionary<string, object> { ["uid"] = me.Id, ["name"] = "Mio", ["leader_user_unit"] = 0L, ["text"] = "Old", ["write_type"] = 0L, ["created_at"] = GameServer.Server.Now() }));
		// bbs: the home page reads the player's board.
		Assert.True(StartHarness.Settled(() => Player.bbsData.Count == 1 && Row("BBSListContent(Clone)")));
		StartHarness.Tap("type BBSListView Hello all");
		StartHarness.Tap("tap BBSListView OnBBSWriting");
		Assert.True(StartHarness.Opened("BBSRequestDialog(Clone)"));
		StartHarness.Tap("tap BBSRequestDialog(Clone) OnClickOKButton");	// to the own board
		Assert.True(StartHarness.Settled(() => Player.bbsData.Count == 2));
		Assert.Contains(Player.bbsData.list, b => b.text == "Hello all");
	}

	[Fact]
	public void EmptyBoardPostIsRefused()
	{
		using var h = new StartHarness();
		Home(h, "Mio", null);
		// The field is left empty: a simple message dialog opens and the request dialog never
		// does.
		StartHarness.Tap("tap BBSListView OnBBSWriting");
		Assert.True(StartHarness.Opened("MessageDialogSimple(Clone)"));
		Assert.Null(GameObject.Find("BBSRequestDialog(Clone)"));
	}

	[Fact]
	public void LoginBonusIsGivenOnTheHomePage()
	{
		using var h = new StartHarness();
		var (me, _) = Home(h, "Mio", null, (me, _) => Clear(me, 10003));	// the bonus comes once the tutorial's stages are cleared
		// BonusDays of 1 marks this as the first bonus day.
		Assert.True(StartHarness.Settled(() => GameObject.Find("_LoginBonusPrefb(Clone)") != null && me.BonusDays == 1));
		var daily = Find<LoginBonusDailyView>();
		// The daily view shows the first total day and a 1000 G reward.
		Assert.Equal(("合計1日目", "1000 G"), (Field<UILabelIndirect>(daily, "_TotalDay").text, Field<UILabelIndirect>(daily, "_ResultItemName").text));
		// A tap opens today's box and shows what it held, the next closes the window.
		StartHarness.Tap("tap _LoginBonusPrefb(Clone) OnTapScreen");
		Assert.True(StartHarness.Settled(() => Field<GameObject>(daily, "_ResultPanel").activeSelf));
		StartHarness.Tap("tap _LoginBonusPrefb(Clone) OnTapScreen");
		Assert.True(StartHarness.Settled(() => GameObject.Find("_LoginBonusPrefb(Clone)") == null));
	}

	[Fact]
	public void MissionRewardIsCollected()
	{
		using var h = new StartHarness();
		// Stage 10001 is marked cleared before login, so the mission list has a row to collect.
		var (me, _) = Home(h, "Mio", null, (me, _) => Clear(me, 10001));
		Open("tap MyRoomTop OnMissionListClick", "HomeMission");
		Assert.True(StartHarness.Settled(() => Row("MissionListContent(Clone)")));
		// Item 5 may sit in several stacks, so their amounts are summed.
		int Herbs() => Player.items.Where(i => i.mst_item_id == 5).Sum(i => i.amount);
		// Taken before the reward so that the gain can be checked as a difference.
		var herbs = Herbs();
		StartHarness.Tap("tap MissionListContent(Clone) OnIconClick");
		Assert.Equal(1, Field<MissionList>(Find<MissionDetailDialog>(), "_Mission").mid);
		StartHarness.Tap("tap _DetailDialogPrefab(Clone) OnGetRewardClick");
		// A collected mission leaves the player's mission list.
		Assert.True(StartHarness.Settled(() => Player.missions.All(m => m.mid != 1)));
		Assert.True(StartHarness.Settled(() => Herbs() == herbs + 2));	// synced after the reward
	}

	// The profile page: profile/words with the comment, then the rename (changename, the dialog, the name, its OK) for 100 vel.
	[Fact]
	public void ProfileCommentIsSavedAndThePlayerRenamed()
	{
		using var h = new StartHarness();
		// With 150 vel, the 100-vel rename leaves 50, the value checked at the end.
		Home(h, "Mio", null, (me, _) => me.User["vel"] = 150L);
		Open("tap MyRoomTop OnMyProfileClick", "HomeProfile");
		StartHarness.Tap("type _InputProfile Hi there");
		StartHarness.Tap("tap MyProfileView OnProfileCommentWriting");
		Assert.True(StartHarness.Settled(() => Player.user.comment == "Hi there"));
		StartHarness.Tap("tap MyProfileView OnRenameWriting");
		Assert.True(StartHarness.Opened("RenameDialog(Clone)"));
		StartHarness.Tap("type RenameDialog(Clone) Sora");
		StartHarness.Tap("tap RenameDialog(Clone) OnClickEnter");
		// The rename first shows a confirmation dialog; the name changes only after its OK.
		Assert.True(StartHarness.Opened("MessageDialog(Clone)"));
		StartHarness.Tap("tap MessageDialog(Clone) OnClickOKButton");
		Assert.True(StartHarness.Settled(() => Player.user.name == "Sora"));
		Assert.Equal(("Sora", 50), (Field<UILabel>(Find<MyProfileView>(), "_UserName").text, Player.user.vel));
	}

	[Fact]
	public void OptionsAreKeptInTheCacheFile()
	{
		using var h = new StartHarness();
		Home(h, "Mio", null);
		Barracks();
		Open("tap BarracksSystemView OnOptionClick", "BarracksOption");
		Assert.False(GameOptionManager.GetGameOption().MuteBGM);
		// Muting alone is not applied; the option counts only once the panel's enter button is
		// tapped.
		StartHarness.Tap("tap _OptionPanel OnBGMMute");
		StartHarness.Tap("tap _OptionPanel OnEnterClicked");
		Assert.True(GameOptionManager.GetGameOption().MuteBGM);
		// Index 1 reads the file's second line, where the saved options show MuteBGM as true.
		Assert.Contains("\"MuteBGM\":true", File.ReadAllLines(Path.Combine(Application.temporaryCachePath, GameOptionManager.OptionDataFileName))[1]);
	}

	[Fact]
	public void SerialCodeGivesItsPresents()
	{
		using var h = new StartHarness();
		Home(h, "Mio", null);
		Barracks();
		Input("tap _SerialButton", "1234567890123456");
		Assert.Contains("受け取り所に送られました", Dialog("MessageDialogSimple(Clone)"));
		StartHarness.Tap("tap MessageDialogSimple(Clone) OnClickOKButton");
		// This one serial code puts two presents titled with the serial-code caption into the box.
		Assert.Equal(2, GoodsJobTests.PresentBox(6).Count(p => p.title == "シリアルコード"));
	}

	[Fact]
	public void EmptySerialIsRefused()
	{
		using var h = new StartHarness();
		var (me, _) = Home(h, "Mio", null);
		Barracks();
		Input("tap _SerialButton", null);
		Assert.Contains("シリアルが入力されていません。", Dialog("MessageDialogSimple(Clone)"));
		// Jobs may still be null if no job ran, and the empty set stands in so that either way no
		// serial is recorded.
		Assert.Empty(me.Jobs?.Serials ?? new HashSet<string>());
	}

	[Fact]
	public void InviteCodeGivesItsPresent()
	{
		using var h = new StartHarness();
		var (me, aki) = Home(h, "Mio", "Aki");
		Barracks();
		// invite: the dialog shows the player's own code; invite/post with Aki's.
		StartHarness.Tap("tap _InviteButton");
		// The pattern binds the dialog only once it exists, then compares its label with the
		// server's code for Mio.
		Assert.True(StartHarness.Settled(() => Find<FriendInviteDialog>() is FriendInviteDialog d && d._MyInviteCode_Label.text == GameServer.Server.InviteCode(me)));
		Input("tap _InviteDialogPrefab(Clone) Open_InputDialog", GameServer.Server.InviteCode(aki));
		// Entering Aki's code shows a message that three items were received.
		Assert.Contains("を3個受け取りました", Dialog("MessageDialogSimple(Clone)"));
		StartHarness.Tap("tap MessageDialogSimple(Clone) OnClickOKButton");
		Assert.Contains(GoodsJobTests.PresentBox(5), p => p.title == "招待");
	}

	[Fact]
	public void EmptyInviteCodeIsRefused()
	{
		using var h = new StartHarness();
		var (me, aki) = Home(h, "Mio", "Aki");
		Barracks();
		StartHarness.Tap("tap _InviteButton");
		Assert.True(StartHarness.Settled(() => GameObject.Find("_InviteDialogPrefab(Clone)") != null));
		Input("tap _InviteDialogPrefab(Clone) Open_InputDialog", null);
		Assert.Contains("招待コードが入力されていません。", Dialog("MessageDialogSimple(Clone)"));
		// An empty code records no inviter, so InvitedBy stays 0.
		Assert.Equal(0L, me.Jobs.InvitedBy);
	}

	[Fact]
	public void ReviewIsSentAndLeadsToTheStore()
	{
		using var h = new StartHarness();
		var (me, _) = Home(h, "Mio", null, (me, _) => Clear(me, 30000));	// the review button shows once 1-3 is cleared
		Barracks();
		StartHarness.Tap("tap _ReviewButton");
		Assert.True(StartHarness.Opened("EvaluationDialog(Clone)"));
		var dialog = Find<EvaluationDialog>();
		StartHarness.Tap("tap EvaluationDialog(Clone) StarButton5");
		StartHarness.Tap("tap EvaluationDialog(Clone) ButtonReview");
		// customer/review with five stars: the next page asks for a store review.
		Assert.True(StartHarness.Settled(() => Field<UILabel>(dialog, "_ButtonEvaluationResult").text == "レビュー"));
		// The server records the five-star rating, and the dialog's second message asks for a
		// store review.
		Assert.Equal((5L, "よろしければレビューを書いてください。"), (me.Jobs.Review, Field<UILabel[]>(dialog, "_Message")[1].text));
		StartHarness.Tap("tap EvaluationDialog(Clone) ButtonEvaluationResult");
		// customer/accept: the last page (the store opened).
		Assert.True(StartHarness.Settled(() => Field<GameObject[]>(dialog, "_PageObject")[2].activeSelf && Field<UILabel[]>(dialog, "_Title")[2].text == "ありがとうございます"));
	}

	[Fact]
	public void TutorialAdvancesOnTheHomeMenu()
	{
		using var h = new StartHarness();
		var (me, _) = Home(h, "Mio", null, (me, _) => Clear(me, 10001));
		// Both the server's tutorial step and the locally saved posted step must reach 1.
		Assert.True(StartHarness.Settled(() => me.TutorialProgress == 1 && SPlayerPrefs.GetInt("PostedTutorialProgress", 0) == 1));
	}

	// Players signed up as the avatar screen signs them up (the other first), the server's setup, the last one logged in
	// from the title: the home menu.
	static (ServerPlayer me, ServerPlayer other) Home(StartHarness h, string name, string other, Action<ServerPlayer, ServerPlayer> setup = null)
	{
		// The other player signs up first, so the named player, signed up last, is the one logged
		// in from the title.
		ServerPlayer o = other == null ? null : h.SignUp(other);
		// The setup sees the other player through the closure; o is null when no other name is
		// given.
		return (h.Home(name, p => setup?.Invoke(p, o)), o);
	}

	// The stage cleared on the server (its quest row made if the player has none).
	static void Clear(ServerPlayer p, long stage)
	{
		// Quest rows are dictionaries, and mst_id is unboxed as long, so rows must store it as
		// long.
		var quest = p.Quests.Find(q => (long)q["mst_id"] == stage);
		if (quest == null)
			p.Quests.Add(quest = new Dictionary<string, object>(p.Quests[0]) { ["id"] = p.NewId(), ["mst_id"] = stage });
		quest["cleared"] = true;
	}

	// The friends' tab, then the tap to the page with the caption.
	static void Friends(string tap, string caption)
	{
		Open("tap Button_Friends", "Friends");
		Open(tap, caption);
	}

	static void Barracks()
	{
		Open("tap Button_Barracks", "Barracks");
		Open("tap MyRoomTop OnBarracksSystemClick", "BarracksSystem");
	}

	// The tap that opens the input dialog, the text typed (null: none), its OK.
	static void Input(string tap, string text)
	{
		StartHarness.Tap(tap);
		Assert.True(StartHarness.Opened("InputDialog(Clone)"));
		// A null text skips typing, so OK is tapped with the field empty, which the refusal tests
		// rely on.
		if (text != null)
			StartHarness.Tap("type InputDialog(Clone) " + text);
		StartHarness.Tap("tap InputDialog(Clone) OnInputEnterClicked");
	}

	/// <summary>
	/// GameObject.Find returns only active objects, so a hidden row counts as absent.
	/// </summary>
	static bool Row(string name) { return GameObject.Find(name) != null; }
}
