// Stand-in for the game's server: the calls the home menu makes on start (player data, friends, quests, bonus, banners, board).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		public const int BoardMax = 20;

		private void AddHomeHandlers()
		{
			Add("user", true, c =>
			{
				Player p = c.Player;
				// Open to a new player (Player.cs: 1 or 2 is open): evolution (2, evolution) and the troops' work (1).
				return Row("user", p.User, "equipments", Row("cloths", p.Cloths, "weapons", p.Weapons), "units", p.Units, "items", p.Items,
					"update_news_at", StartedAt, "last_quest_start_at", ZeroTime, "save_hash", p.SaveHash, "login_bonus", 0L, "present_count", (long)Jobs(p).Presents.Count,
					"event_shop", 0L, "fusion_unit_evolution", 2L, "event_panel", 0L, "fusion_avater", 0L, "work_shop", 0L, "autoWork_valid", 1L,
					"active_levels", Row("fusion_avater_level", 0L, "fusion_unit_evolution_level", 0L, "auto_work_level", 0L));
			});
			Add("friend", true, c =>
			{
				long uid = c.Long("user_id");
				Player target = uid == 0 ? c.Player : Players.ById(uid);
				if (target == null)
				{
					return Fail(1004, Word(1004));
				}
				List<object> friends = new List<object>();
				foreach (long id in target.Friends)
				{
					Player f = Players.ById(id);
					if (f != null)
					{
						friends.Add(Profile(f, false));
					}
				}
				List<object> offerees = new List<object>();
				foreach (long id in uid == 0 ? target.Offerees : new List<long>())
				{
					Player f = Players.ById(id);
					if (f != null)
					{
						offerees.Add(Profile(f, false));
					}
				}
				return Row("friends", friends, "offerees", offerees, "friend_self", Profile(target, true));
			});
			Add("quest", true, c =>
			{
				// The player's stages in one world (world_id), or in every world of world_type when world_id is 0.
				long type = c.Long("world_type");
				long world = c.Long("world_id");
				List<Dictionary<string, object>> stages = c.Player.Quests.FindAll(q =>
				{
					long w = Data.Int("mst_stages", L(q["mst_id"]), "worldId");
					return world != 0 ? w == world : Data.Row("mst_worlds", w) != null && Data.Int("mst_worlds", w, "worldType") == type;
				});
				return Row("stages", stages, "user", c.Player.User);
			});
			Add("login", true, c =>
			{
				// The daily bonus: once a (JST) day, the next row of mst_login_bonuses, given at once (魔石 as vel, as Give does).
				Player p = c.Player;
				string now = Now();
				object daily = null;
				if (p.LastBonusAt == null || string.CompareOrdinal(p.LastBonusAt, 0, now, 0, 10) != 0)
				{
					List<Dictionary<string, object>> bonuses = Data.Table("mst_login_bonuses");
					if (bonuses.Count > 0)
					{
						Dictionary<string, object> bonus = bonuses[(int)(p.BonusDays % bonuses.Count)];
						p.BonusDays++;
						Give(p, L(bonus["typeId"]), L(bonus["targetId"]), L(bonus["amount"]), new Gain(), true, "ログインボーナス");
						daily = Row("id", bonus["id"], "day", p.BonusDays);
					}
					p.LastBonusAt = now;
				}
				return Row("login_bonus", Row("daily_bonus", daily, "special_bonus", new List<object>()), "last_update_at", p.LastBonusAt, "items", p.Items);
			});
			Add("banner/top", true, c =>
			{
				List<object> banners = new List<object>();
				foreach (Dictionary<string, object> b in Data.Table("mst_banners"))
				{
					if (L(b["valid"]) != 0)
					{
						banners.Add(Row("id", b["id"], "name", b["name"], "group", 0L, "mst_world_id", 0L, "img_url", b["bannerUrl"], "detail_url", b["detailUrl"],
							"type_url", 0L, "start_at", b["startAt"], "end_at", b["endAt"]));
					}
				}
				return Row("banner_list", banners, "gacha_icon_url", string.Empty);
			});
			Add("gacha", true, c => Row("gacha_list", Data.File("gacha")));
			Add("notice_board", true, c =>
			{
				// The notices of data/notices.json (category 1), and a friend request waiting for the player as a category-2 notice
				// (PlayerManager.IsFriendAcceptPending).
				List<object> notices = new List<object>((List<object>)Data.File("notices"));
				if (Players.All.Exists(o => o.Name != null && o.Offerees.Contains(c.Player.Id)))
				{
					notices.Add(Row("category", 2L, "text", "友軍申請が届いています。", "start_at", ZeroTime, "end_at", After(86400), "place", 0L, "decoration", 0L));
				}
				return Row("message", notices, "respect_point", c.Player.User["respect_point"]);
			});
			Add("bbs", true, c =>
			{
				long uid = c.Long("view_uid");
				Player target = uid == 0 || uid == c.Player.Id ? c.Player : Players.ById(uid);
				return target == null ? Fail(1004, Word(1004)) : Board(target, c.Str("request_time"));
			});
			Add("bbs/write", true, c =>
			{
				// To the player's own board, to another's (target_uid), or with 0 to every friend's board and the own one.
				Player p = c.Player;
				long uid = c.Long("target_uid");
				string text = c.Str("text");
				Player target = uid == 0 || uid == p.Id ? p : Players.ById(uid);
				if (target == null || string.IsNullOrEmpty(text))
				{
					return Fail(1004, Word(1004));
				}
				long type = uid == 0 ? 1 : target == p ? 0 : 2;
				Dictionary<string, object> post = Row("uid", p.Id, "name", p.Name, "leader_user_unit", p.User["leader_unit_id"], "text", text, "write_type", type, "created_at", Now());
				List<Player> boards = new List<Player> { target };
				if (uid == 0)
				{
					boards.AddRange(p.Friends.ConvertAll(Players.ById).FindAll(it => it != null));
				}
				foreach (Player b in boards)
				{
					b.Board.Insert(0, post);
					if (b.Board.Count > 100)
					{
						b.Board.RemoveAt(b.Board.Count - 1);
					}
				}
				return Board(target, c.Str("request_time"), post);	// with the post even when written in the second of request_time
			});
			Add("tutorial", true, c => Row("progress", c.Player.TutorialProgress));
			Add("tutorial/clear", true, c =>
			{
				c.Player.TutorialProgress = Math.Max(c.Player.TutorialProgress, c.Long("progress"));
				return Row("progress", c.Player.TutorialProgress);
			});
			Add("savestate/activate", true, c =>
			{
				c.Player.SaveHash = c.Str("save_hash") ?? string.Empty;
				return Row();
			});
			// Purchases are never paid here: the list is shown, an order is refused.
			Add("billing", true, c => Row("product_list", Data.File("products")));
			Add("billing/order", true, c => Fail(1707, Word(1707)));
		}

		// A board's posts newer than request_time (all when empty) and the one just written, newest first.
		private Dictionary<string, object> Board(Player target, string since, Dictionary<string, object> post = null)
		{
			List<Dictionary<string, object>> list = target.Board.FindAll(it => it == post || string.IsNullOrEmpty(since) || string.CompareOrdinal((string)it["created_at"], since) > 0);
			if (list.Count > BoardMax)
			{
				list.RemoveRange(BoardMax, list.Count - BoardMax);
			}
			return Row("bbs", Row("list", list, "request_time", Now(), "max_list", (long)BoardMax));
		}

		// A player as others see them (Friend), with the counts only the player's own view holds (FriendSelf).
		public Dictionary<string, object> Profile(Player p, bool self)
		{
			Dictionary<string, object> u = p.User;
			Dictionary<string, object> leader = p.Unit(L(u["leader_unit_id"]));
			Dictionary<string, object> r = Row("id", p.Id, "name", p.Name, "comment", u["comment"], "level", u["level"], "exp", u["exp"],
				"active_point", u["active_point"], "leader_unit", leader == null ? null : FriendUnit(p, leader), "entry_words", u["entry_words"],
				"skill_words", u["skill_words"], "help_words", u["help_words"], "death_words", u["death_words"], "past_ranking", u["past_ranking"],
				"friend_count", (long)p.Friends.Count, "friend_max", Data.Int("mst_user_level_exps", p.Level, "maxFriend"), "logged_in_at", p.LoggedInAt ?? ZeroTime,
				"code", p.Id.ToString());
			if (self)
			{
				r["quest_normal"] = (long)p.Quests.FindAll(q => L(q["normal_status"]) == 2).Count;
				r["quest_hard"] = (long)p.Quests.FindAll(q => L(q["hard_status"]) == 2).Count;
				r["quest_veryhard"] = (long)p.Quests.FindAll(q => L(q["veryhard_status"]) == 2).Count;
				r["mission"] = 0L;
				r["collection_unit"] = (long)new HashSet<long>(p.Units.ConvertAll(it => L(it["mst_id"]))).Count;
				r["event_ranking"] = 0L;
			}
			return r;
		}

		private static Dictionary<string, object> FriendUnit(Player p, Dictionary<string, object> unit)
		{
			Dictionary<string, object> weapon = p.Weapons.Find(it => L(it["id"]) == L(unit["weapon"]));
			List<object> cloths = new List<object>();
			foreach (object id in (List<object>)unit["cloths"])
			{
				Dictionary<string, object> cloth = p.Cloths.Find(it => L(it["id"]) == L(id));
				if (cloth != null)
				{
					cloths.Add(Row("mst_id", cloth["mst_id"], "level", cloth["level"], "exp", cloth["exp"]));
				}
			}
			return Row("id", unit["id"], "mst_id", unit["mst_id"], "level", unit["level"], "exp", unit["exp"], "hp", unit["hp"], "last_hp_at", unit["last_hp_at"],
				"tiredness", unit["tiredness"], "last_tiredness_at", unit["last_tiredness_at"],
				"weapon", weapon == null ? null : Row("mst_id", weapon["mst_id"], "level", weapon["level"], "exp", weapon["exp"]), "cloths", cloths);
		}
	}
}
