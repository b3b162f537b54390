/*
 * Drives the gacha page: on entry it switches the shared menu background to the gold gate, builds
 * the scroll panel's elements and starts its BGM; on leaving it restores the normal background and
 * releases the elements.
 */
using UnityEngine;

public class BarracksGachaView : SubPageContent
{
	[SerializeField]
	private MyRoomTop _MyRoomTop;

	[SerializeField]
	private MenuBackgroundController _Background;

	[SerializeField]
	private GachaScrollPanel _ScrollPanel;

	public override void BeginPageIn(WinMoniker thisMoniker)
	{
		_Background.gameObject.SetActive(true);
		_Background.NextBarrackType(MenuBackgroundController.BarrackType.GOLD_GATE);

		_ScrollPanel.CreateElements();

		SoundManager.PlayBGM(SoundManager.SOUND_ID_BGM.BGM_119);
	}

	public override void EndPageIn(WinMoniker thisMoniker)
	{
	}

	public override void BeginPageOut(WinMoniker thisMoniker)
	{
		_Background.NextNormalType();
	}

	public override void EndPageOut(WinMoniker thisMoniker)
	{
		_ScrollPanel.ReleaseElements();

		// Runs after the elements are released, so assets they held can be unloaded.
		Resources.UnloadUnusedAssets();
	}

	public void OnBackButtonClicked()
	{
		MenuGameData.GetInstance().PrevMoniker.DebugLog();

		// Goes home only when the previous screen was Home, otherwise to the barracks.
		if(MenuGameData.GetInstance().PrevMoniker.IsIndex(MonikerIndex.Home))
			_MyRoomTop.OnHomeClick();
		else
			_MyRoomTop.OnBarracksClick();
	}

	//魔石購入
	public void OnBuyStoneClicked()
	{
		ShopDialog.CreateDialog(null);
	}
	
	public void OnSpecifiedCommercialClicked()
	{
		WebViewManager.Instance.OpenBrowser(gameObject,"http://www.game-support.example/ingame/support/","サポート",WebViewPanel.FooterType.Default);
	}

	public void OnTapScreen()
	{
		print("+++ OnTapScreen");
	}
}
