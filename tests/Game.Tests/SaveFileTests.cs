using System.IO;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SaveFileTests
{
	// A restart: the game forgets what it holds in memory and reads save.bin again.
	static void ForgetPrefs()
	{
		RuleHarness.Set(typeof(SPlayerPrefs), "m_Vals", null);
	}

	[Fact]
	public void PrefsSurviveARestart()
	{
		RuleHarness.Fresh();
		ForgetPrefs();
		SPlayerPrefs.SetString("rule:s", "アカウント");
		SPlayerPrefs.SetInt("n", -5);
		SPlayerPrefs.SetFloat("f", 0.25f);
		SPlayerPrefs.Save();
		ForgetPrefs();
		Assert.Equal("アカウント", SPlayerPrefs.GetString("rule:s"));
		Assert.Equal(-5, SPlayerPrefs.GetInt("n"));
		Assert.Equal(0.25f, SPlayerPrefs.GetFloat("f"));
		ForgetPrefs();
	}

	// A save.bin whose signature no longer reads is refused and the previous save (save.binold) is used.
	[Fact]
	public void TamperedSaveFallsBackToThePreviousOne()
	{
		RuleHarness.Fresh();
		ForgetPrefs();
		SPlayerPrefs.SetString("k", "first");
		SPlayerPrefs.Save();
		SPlayerPrefs.SetString("k", "second");
		SPlayerPrefs.Save();
		string path = Application.persistentDataPath + "/save.bin";
		byte[] bytes = File.ReadAllBytes(path);
		bytes[0] ^= 0x55;
		File.WriteAllBytes(path, bytes);
		ForgetPrefs();
		Assert.Equal("first", SPlayerPrefs.GetString("k"));
		ForgetPrefs();
	}

	// game.bin holds an interrupted battle; it opens only with the account and continue id it was saved for.
	[Theory]
	[InlineData("7", 10203)]
	[InlineData("8", 0)]
	public void BattleStateOpensOnlyForItsContinueId(string continueId, int stageId)
	{
		RuleHarness.Fresh();
		string hash;
		GameStateSave.SaveState("aid", "uid", "m", "7", "2020-01-01 00:00:00", new GameInfo { stageId = 10203, units = new long[] { 5 } }, out hash);
		Assert.True(GameStateSave.lastSaveSuccess);
		Assert.Equal(GameStateSave.StageCode(new GameInfo { stageId = 10203, units = new long[] { 5 } }), hash);
		GameInfo info = GameStateSave.LoadState("aid", "uid", "m", continueId);
		Assert.Equal(stageId, info == null ? 0 : info.stageId);
	}

	[Fact]
	public void OptionsSurviveARestart()
	{
		RuleHarness.Fresh();
		GameOptionManager.VolumeBGM = 30;
		GameOptionManager.GetGameOption().TutorialFlag["Home"] = 1;
		GameOptionManager.GetGameOption().SetSortMenuData(GameOption.SortMenuType.EquipList, 5, 1, 4);
		EngineHost.Reset();
		GameOption option = GameOptionManager.GetGameOption();
		Assert.Equal(30, GameOptionManager.VolumeBGM);
		Assert.Equal(1, option.TutorialFlag["Home"]);
		Assert.Equal(5, option.GetSortMask(GameOption.SortMenuType.EquipList));
		Assert.Equal(4, option.GetSortType(GameOption.SortMenuType.EquipList));
	}
}
