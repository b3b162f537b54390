/*
 * Barracks main page: it highlights the sync footer button each time the page comes in, stores
 * this page's moniker in MenuGameData as PrevMoniker when it starts going out, and opens the shop
 * dialog on click.
 */
using UnityEngine;

/// <summary>
/// 兵舎メイン画面コンポーネント
/// </summary>
public class BarracksMainView : SubPageContent
{
    // 同期ボタンに鎧帯中エフェクトをつけるため
    [SerializeField] private UIButtonHighlight _SyncFooterButton;

	public override void BeginPageIn( WinMoniker thisMoniker )
	{
        _SyncFooterButton.EnableHighlight();
	}

	public override void EndPageIn( WinMoniker thisMoniker )
	{
	}

	public override void BeginPageOut( WinMoniker thisMoniker )
	{
		MenuGameData.GetInstance(). PrevMoniker = thisMoniker;
	}

	public override void EndPageOut( WinMoniker thisMoniker )
	{
	}

    // ショップボタンがクリックされたらショップダイアログを開く
    public void OnShopClick()
    {
        ShopDialog.CreateDialog();
    }
}
