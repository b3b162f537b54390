// Example host: the parts of the social pages (friends, the home page's login bonus, barracks' system page) as the HomeMenu scene held them.
using System;
using UnityEngine;

static class HomeSocial
{
	internal static void Register()
	{
		// Friends: the accept button (shown while a request waits), the two searches, the profile's answer buttons.
		HomeMenu.Part<FriendMenuView>(v => HomeMenu.Button(v, "_ButtonAccept", "OnFriendAcceptClicked"));
		HomeMenu.Part<FriendSearchView>(v =>
		{
			HomeMenu.Button(v, "_ButtonRandom", "OnRandomSearchClicked");
			HomeMenu.Button(v, "_ButtonID", "OnFriendIDSearchClicked");
		});
		HomeMenu.Part<FriendProfileView>(v =>
		{
			foreach (var (field, method) in new[] { ("_FriendRequestButton", "OnFriendRequestEnter"), ("_FriendCancelButton", "OnFriendOfferCancel"),
				("_FriendDiscardButton", "OnFriendDiscard"), ("_FriendVersusButton", "OnFriendVersus"), ("_FriendAgreeEnter", "OnFriendAgreeEnter"), ("_FriendAgreeCancel", "OnFriendAgreeCancel") })
				HomeMenu.Button(v, field, method);
		});
		// The login bonus: nine places for the boxes, a box of each kind that opens with its "open" motion.
		HomeMenu.Part<LoginBonusDailyView>(v =>
		{
			HomeMenu.Many(v, "_BoxAnchors", 9);
			for (int i = 1; i <= 5; i++)
				Scenes.Set(v, "_PrefabBox0" + i, HomeMenu.Asset("Box0" + i, typeof(Animation), typeof(LoginBonusBoxElement)));
		});
		HomeMenu.Part<LoginBonusBoxElement>(b => b.GetComponent<Animation>().clip = new AnimationClip { name = "open", length = 1f });
		// The menu background is the object tagged Background2D (the login bonus relights it on closing).
		HomeMenu.Part<MyRoomTop>(t => HomeMenu.Get<MenuBackgroundController>(t, "_MenuBackground").gameObject.tag = "Background2D");
		// Barracks' system page: its buttons; the input dialog it opens (Prefabs/InputDialog) reads its field's label.
		HomeMenu.Part<BarracksSystemView>(v =>
		{
			HomeMenu.Button(v, "_SerialButton", "OnSerialCodeClick");
			HomeMenu.Button(v, "_InviteButton", "OnInviteClick");
			HomeMenu.Button(v, "_ReviewButton", "OnReviewButtonClick");
			EngineHost.Prefab(() => Dressed("Prefabs/InputDialog"));
		});
	}

	// A prefab loaded by name, dressed as the host's own (an input field's label).
	static GameObject Dressed(string path)
	{
		var prefab = (GameObject)Resources.Load(path);
		HomeMenu.Dress(prefab);
		return prefab;
	}
}
