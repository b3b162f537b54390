// Stand-in for the game's server: gacha draws, the item exchange, serial and invite codes, review, profile words and rename.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		private void AddShopJobs()
		{
			Add("gacha/draw", true, c =>
			{
				// Pays the row's use_type (1 vel, 2 item use_item_id, 3 respect) use_count, then draws number_of_times
				// at random over data/jobs.json gacha_pools[id] by weight; no room sends the draw to the presents.
				Player p = c.Player;
				Dictionary<string, object> gacha = (Dictionary<string, object>)List(Data.File("gacha")).Find(it => L(Map(it).GetValueOrDefault("id")) == c.Long("gacha_id"));
				List<object> pool = List(Map(Job("gacha_pools")).GetValueOrDefault(c.Long("gacha_id").ToString()));
				if (gacha == null || pool.Count == 0 || !InPeriod(gacha["start_at"], gacha["end_at"]))
				{
					return Err(gacha == null || pool.Count == 0 ? ErrTarget : ErrClosed);
				}
				long use = L(gacha["use_type"]), cost = L(gacha["use_count"]);
				string key = use == 1 ? "vel" : use == 3 ? "respect_point" : null;
				if (key != null ? L(p.User[key]) < cost : use == 2 && Count(p, L(gacha["use_item_id"])) < cost)
				{
					return Err(use == 1 ? ErrVel : ErrItem);
				}
				if (key != null)
				{
					p.User[key] = L(p.User[key]) - cost;
				}
				else if (use == 2)
				{
					Take(p, L(gacha["use_item_id"]), cost);
				}
				long total = 0;
				pool.ForEach(it => total += L(Map(it)["weight"]));
				Gain g = new Gain();
				List<object> results = new List<object>();
				for (long n = Math.Max(1, L(gacha["number_of_times"])); n > 0; n--)
				{
					long pick = Random.Shared.NextInt64(Math.Max(1, total));
					Dictionary<string, object> hit = Map(pool.Find(it => (pick -= L(Map(it)["weight"])) < 0) ?? pool[0]);
					long type = L(hit["type"]), id = L(hit["mst_id"]), rare = RarityOf(type, id);
					Give(p, type, id, L(hit["amount"]), g, true, "召喚");
					results.Add(Row("rare", rare, "type_id", type, "target_id", id, "name", NameOf(type, id), "gacha_type", rare >= 4 ? 2L : 1L, "amount", hit["amount"], "event_flag", 0L));
				}
				long gauge = L(gacha["gauge_now"]);
				return Row("gacha_result", results, "bonus", new List<object>(), "old_gauge", gauge, "add_gauge", 0L, "new_gauge", gauge, "max_gauge", gacha["gauge_max"],
					"one_more", 0L, "reward", g.List(), "gacha_list", Data.File("gacha"), "user", p.User, "item_list", p.Items);
			});
			Add("exchangeshop", true, c =>
			{
				List<object> rows = new List<object>();
				foreach (object it in List(Job("exchange")))
				{
					Dictionary<string, object> row = new Dictionary<string, object>(Map(it));
					row["set_num"] = Jobs(c.Player).Exchanged.GetValueOrDefault(L(row["id"]));
					if (InPeriod(row["start_at"], row["end_at"]))
					{
						rows.Add(row);
					}
				}
				return Row("exchange_list", rows);
			});
			Add("exchangeshop/exchange", true, c =>
			{
				// amount sets of need_amount of the need item (vel, respect or zec for those subTypes) for the goods, sent to the presents.
				Player p = c.Player;
				JobState j = Jobs(p);
				Dictionary<string, object> row = (Dictionary<string, object>)List(Job("exchange")).Find(it => L(Map(it)["id"]) == c.Long("list_id"));
				long sets = c.Long("amount");
				if (row == null || sets < 1 || (L(row["max_set_num"]) >= 0 && j.Exchanged.GetValueOrDefault(L(row["id"])) + sets > L(row["max_set_num"])))
				{
					return Err(ErrTarget);
				}
				long need = L(row["need_mst_item_id"]), cost = L(row["need_amount"]) * sets, sub = Data.Int("mst_items", need, "subType");
				string key = sub == 1 ? "vel" : sub == 2 ? "respect_point" : sub == 3 ? "zec" : null;
				if (key != null ? L(p.User[key]) < cost : !Take(p, need, cost))
				{
					return Err(sub == 1 ? ErrVel : sub == 3 ? ErrZec : ErrItem);
				}
				if (key != null)
				{
					p.User[key] = L(p.User[key]) - cost;
				}
				j.Exchanged[L(row["id"])] = j.Exchanged.GetValueOrDefault(L(row["id"])) + sets;
				Present(p, L(row["exchange_type"]), L(row["exchange_mst_id"]), L(row["exchange_amount"]) * sets, (string)row["title"]);
				return Row("user", p.User, "items", p.Items);
			});
			Add("serial", true, c =>
			{
				// A code of data/jobs.json serials, once per player: its reward group goes to the presents.
				Player p = c.Player;
				string code = (c.Str("serial") ?? string.Empty).Trim().ToUpperInvariant();
				object group;
				if (!Map(Job("serials")).TryGetValue(code, out group) || !Jobs(p).Serials.Add(code))
				{
					return Err(ErrSerial);
				}
				List<object> items = new List<object>();
				foreach (object it in List(Map(Job("reward_groups")).GetValueOrDefault(L(group).ToString())))
				{
					Dictionary<string, object> r = Map(it);
					Present(p, L(r["type"]), L(r["mst_id"]), L(r["amount"]), "シリアルコード");
					items.Add(Row("name", NameOf(L(r["type"]), L(r["mst_id"])), "amount", r["amount"]));
				}
				return Row("progress", 0L, "serial_items", items);
			});
			Add("invite", true, c => Row("serial", InviteCode(c.Player), "receive", Jobs(c.Player).Invites, "invite", Jobs(c.Player).InvitedBy != 0 ? 1L : 0L));
			Add("invite/post", true, c =>
			{
				// Another player's code, once: the rules' invite reward goes to both players' presents.
				Player p = c.Player;
				string code = (c.Str("serial") ?? string.Empty).Trim().ToUpperInvariant();
				Player from = Players.All.Find(it => it.Name != null && InviteCode(it) == code);
				if (from == null || from == p || Jobs(p).InvitedBy != 0)
				{
					return Err(ErrSerial);
				}
				Jobs(p).InvitedBy = from.Id;
				Jobs(from).Invites++;
				long type = RuleAt("invite", 0), id = RuleAt("invite", 1), amount = RuleAt("invite", 2);
				Present(p, type, id, amount, "招待");
				Present(from, type, id, amount, "招待");
				return Row("invite_item", Row("name", NameOf(type, id), "type_id", type, "target_id", id, "amount", amount));
			});
			Add("customer/review", true, c =>
			{
				Jobs(c.Player).Review = Math.Max(1, Math.Min(5, c.Long("star")));
				return Row("free_vel", c.Player.User["vel"]);
			});
			Add("customer/accept", true, c => Row("free_vel", c.Player.User["vel"]));
			Add("changename", true, c => Row("user", c.Player.User, "need_vel", RuleAt("rename", 0)));
			Add("changename/execute", true, c =>
			{
				Player p = c.Player;
				string name = (c.Str("username") ?? string.Empty).Trim();
				if (name.Length == 0)
				{
					return Err(1001);
				}
				if (L(p.User["vel"]) < RuleAt("rename", 0))
				{
					return Err(ErrVel);
				}
				p.User["vel"] = L(p.User["vel"]) - RuleAt("rename", 0);
				p.Name = name;
				p.User["name"] = name;
				return Row("user", p.User);
			});
			Add("profile/words", true, c =>
			{
				// ProfileWordsType: 0 comment, 1 entry, 2 skill, 3 help, 4 death.
				long type = c.Long("type");
				if (type < 0 || type > 4)
				{
					return Err(ErrTarget);
				}
				c.Player.User[new[] { "comment", "entry_words", "skill_words", "help_words", "death_words" }[type]] = c.Str("words") ?? string.Empty;
				return Row();
			});
		}

		public static string InviteCode(Player p)
		{
			return "K" + (p.Id * 7919 % 1000003).ToString("D7") + p.Id.ToString("X");
		}
	}
}
