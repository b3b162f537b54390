// Example host: the home menu's screens that sit on a page's pivot or a button (the home page's notice ticker, the friends
// page's share button, the troops tab's work-reward mark) as the HomeMenu scene held them.
using System;
using System.Collections.Generic;
using UnityEngine;

static class HomeScreens
{
	internal static void Register()
	{
		// The notice ticker on the home page's pivot (it starts each time the page shows): the top board shows the operator's
		// notices (category 1), the middle one the player's own (2: a friend request waits); each label scrolls under its mask.
		HomeMenu.Part<TopPageControl>(t =>
		{
			var home = HomeMenu.Get<GameObject[]>(t, "m_PagePivots")[(int)MonikerIndex.Home];
			var ticker = Scenes.Child(home, "ElectricNoticeBoard", typeof(ElectricNoticeBoardController)).GetComponent<ElectricNoticeBoardController>();
			foreach (var (field, category) in new[] { ("_Top_Board", 1), ("_Center_Board", 2) })
			{
				var board = Scenes.Part(ticker, field, typeof(ElectricNoticeBoard)).GetComponent<ElectricNoticeBoard>();
				Scenes.Set(board, "_EffectiveCategories", new List<int> { category });
				var mask = Scenes.Part(board, "_Anchor");
				mask.SetActive(false);
				var label = Scenes.Child(mask, "_NoticeBoard", typeof(UILabel), typeof(TweenAlpha));
				label.GetComponent<TweenAlpha>().enabled = false;
				Scenes.Set(board, "_NoticeBoard", label.GetComponent<UILabel>());
			}
		});
		// The share button on the friends page's pivot: SNSShare beside the button it hides for the screenshot (the view's
		// _SNSButton), the button's label its caption; a tap runs OnButtonShare.
		HomeMenu.Part<FriendMenuView>(v =>
		{
			var friends = HomeMenu.Get<GameObject[]>(v.transform.parent.GetComponent<TopPageControl>(), "m_PagePivots")[(int)MonikerIndex.Friends];
			var share = Scenes.Child(friends, "SNSShare", typeof(SNSShare)).GetComponent<SNSShare>();
			var button = HomeMenu.Get<GameObject>(v, "_SNSButton");
			button.transform.parent = share.transform;
			Scenes.Set(share, "_SNSButton", button);
			Scenes.Set(share, "_ButtonLabel", Scenes.Child(button, "Label", typeof(UILabel)).GetComponent<UILabel>());
			HomeMenu.Button(share, "_SNSButton", "OnButtonShare");
		});
		// The troops tab's mark, shown while a work's reward waits (AutoWorkingManager.IsGetRewardCheck).
		HomeMenu.Part<MyRoomTop>(top =>
		{
			var troops = HomeMenu.Get<UIButtonHighlight>(top, "m_FooterButtonTroops").gameObject;
			Scenes.Set(troops.AddComponent<WorkRewardCheck>(), "_Target", Scenes.Child(troops, "WorkRewardMark"));
		});
	}
}
