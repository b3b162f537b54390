using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static StartHarness;

// The home menu's screens on a page or a button, each reached by its taps: the home page's notice ticker, the friends
// page's share button, the gacha page's possession counts, the troops tab's work-reward mark.
[Collection("Engine")]
public class HomeScreensTests
{
	[Fact]
	public void NoticeTickerShowsTheNoticeOnceQuest10020IsCleared()
	{
		using var h = new StartHarness();
		var me = h.Home("Mio", p =>
		{
			p.LastBonusAt = GameServer.Server.After(0);	// today's login bonus taken
			foreach (var id in new long[] { 10001, 10002, 10003, 10020 })
			{
				h.Server.OpenStages(p, s => (long)s["id"] == id);
				p.Quests.Single(q => (long)q["mst_id"] == id)["cleared"] = id != 10020;
			}
		});
		var ticker = Find<ElectricNoticeBoardController>();
		var top = Field<ElectricNoticeBoard>(ticker, "_Top_Board");
		// Before 10020 is cleared the notices come in (notice_board), but a second on the top board is still empty.
		int frames = 0;
		Assert.True(StartHarness.Until(() => MenuGameData.GetInstance().ElectricNoticeMessages.Count > 0 && ++frames > 30));
		Assert.Equal((false, ""), (Field<GameObject>(top, "_Anchor").activeSelf, Field<UILabel>(top, "_NoticeBoard").text));
		// 10020 cleared: the map's reload (quest/reload) takes it in, and the home page shown again starts the ticker.
		me.Quests.Single(q => (long)q["mst_id"] == 10020)["cleared"] = true;
		QuestsJobTests.ToWorld("m_ScenarioButtonPrefab(Clone)");
		StartHarness.Tap("tap AdvanceMapView OnButton_QuestReload");
		Assert.True(StartHarness.Settled(() => PlayerManager.IsStageCleared(10020)));
		StartHarness.Tap("tap MyRoomTop OnHomeClick");
		// notice_board's operator notice (category 1) scrolls on the top board; the middle board (2) has none and hides its mask.
		Assert.True(StartHarness.Settled(() => Field<GameObject>(top, "_Anchor").activeSelf));
		Assert.Equal(MenuGameData.GetInstance().ElectricNoticeMessages.Single(m => m.category == 1).text, Field<UILabel>(top, "_NoticeBoard").text);
		Assert.False(Field<GameObject>(Field<ElectricNoticeBoard>(ticker, "_Center_Board"), "_Anchor").activeSelf);
	}

	[Fact]
	public void ShareButtonSharesTheInviteMessageWithTheScreenshot()
	{
		using var h = new StartHarness();
		var log = new List<string>();
		EngineHost.LogHandler = (t, s) => log.Add(s);
		try
		{
			h.Home("Aoi");
			// invite: the player's code in message 10070, its title on the button.
			Open("tap Button_Friends", "Friends");
			var share = Find<SNSShare>();
			Assert.True(StartHarness.Settled(() => Field<UILabel>(share, "_ButtonLabel").text == "友達を誘う"));
			StartHarness.Tap("tap SNSShare OnButtonShare");
			Assert.True(StartHarness.Until(() => log.Any(l => l.StartsWith("SocialConnector: Share "))));
			Assert.Contains("招待コード " + MenuGameData.GetInstance()._FriendCode + " を", log.Single(l => l.StartsWith("SocialConnector: Share ")));
			Assert.True(Field<GameObject>(share, "_SNSButton").activeSelf);
		}
		finally { EngineHost.LogHandler = null; }
	}

	[Fact]
	public void GachaHeaderCountsTheTroopsBilletsAndEquipment()
	{
		using var h = new StartHarness();
		h.Home("Ren");
		Open("tap Button_Barracks", "Barracks");
		Open("tap MyRoomTop OnBarracksGachaClick", "BarracksGacha");
		var view = Find<GachaPossessionView>();
		string Count(string field) => Field<UILabel>(Field<UIFluctuationParam>(view, field), "_Numerator").text + "/" + Field<UILabel>(Field<UIFluctuationParam>(view, field), "_Denominator").text;
		Assert.Equal(Player.GetUnitTroopsNum() + "/" + PlayerManager.GetTroopsMaxCount(), Count("_Troops"));
		Assert.Equal(Player.GetUnitBilletNum() + "/" + PlayerManager.GetBarracksMaxCount(), Count("_Barracks"));
		Assert.Equal(Player.GetEquipmentNum() + "/" + PlayerManager.GetEquipmentMaxCount(), Count("_Equipments"));
	}

	[Fact]
	public void TroopsTabMarksAWorkRewardReady()
	{
		using var h = new StartHarness();
		h.Home("Uta", s =>
		{
			h.Server.Jobs(s).Workers.Add((long)s.Units[0]["id"]);
			h.Server.Jobs(s).WorkSince = GameServer.Server.After(-60);	// a run: a minute (jobs.json's work rule)
		});
		var mark = GameObject.Find("Button_Troops").transform.Find("WorkRewardMark").gameObject;
		Assert.True(StartHarness.Settled(() => mark.activeSelf));
	}
}
