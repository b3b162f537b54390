/*
 * Barracks menu page: it highlights its footer button, clips its UIPanel once to the area between
 * two marker transforms, and records itself as PrevMoniker when left, so the back buttons of other
 * pages can return here.
 */
using UnityEngine;

public class BarracksMenuView : SubPageContent
{
	[SerializeField]
	private UIButtonHighlight _SyncFooterButton;

	[SerializeField]
	private UIPanel _Panel;

	[SerializeField]
	private Transform _TopLeft;
	[SerializeField]
	private Transform _BottomRight;

	private bool _Init;

	void Update()
	{
		if (!_Init && _TopLeft != null) {
			_Init = true;
			//UIPanel クリップ部分の計算
			Vector3 tL = _Panel.transform.worldToLocalMatrix.MultiplyPoint(_TopLeft.position);
			Vector3 bR = _Panel.transform.worldToLocalMatrix.MultiplyPoint(_BottomRight.position);
			// Both corners are taken into panel space; the clip is centred at x 0 and midway in y,
			// sized by their distance. Example: corners (-100, 200) and (100, -100) give centre y
			// 50 and size 200 by 300.
			_Panel.baseClipRegion = new Vector4(0, tL.y - (tL.y - bR.y) / 2, bR.x - tL.x, tL.y - bR.y);
			_Panel.clipOffset = new Vector2(0, 0);
		}
	}

	public override void BeginPageIn(WinMoniker thisMoniker)
	{
		_SyncFooterButton.EnableHighlight();
	}

	public override void EndPageIn(WinMoniker thisMoniker)
	{
		MenuGameData.GetInstance().PrevSubMoniker.Clear();	// ショップからの遷移なので
	}

	public override void BeginPageOut(WinMoniker thisMoniker)
	{
		// 別画面から、最初に戻ってきたところを記録しておく
		MenuGameData.GetInstance().PrevMoniker = thisMoniker;
	}

	public override void EndPageOut(WinMoniker thisMoniker)
	{
	}

	public void OnShopClick()
	{
		ShopDialog.CreateDialog(null);
	}
}
