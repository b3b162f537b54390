// Stand-in for the game's server: events (points, ranking, rewards, action points, capture battles, VS lists) and raid bosses.
using System;
using System.Collections.Generic;

namespace GameServer
{
	// A raid boss found by a player: its RaidStage row, who sees it, who hit it for how much, who took the reward.
	public class Raid
	{
		public Dictionary<string, object> Row;
		public long EventId;
		public HashSet<long> Viewers = new HashSet<long>(), Rewarded = new HashSet<long>();
		public Dictionary<long, long> Damage = new Dictionary<long, long>();

		// The boss loses the damage (at most its hp left), counted as the player's.
		public void Hit(long playerId, long damage)
		{
			damage = Math.Max(0, Math.Min(Server.L(Row["hp"]), damage));
			Row["hp"] = Server.L(Row["hp"]) - damage;
			Damage[playerId] = Damage.GetValueOrDefault(playerId) + damage;
		}
	}

	public partial class Server
	{
		public readonly List<Raid> Raids = new List<Raid>();
		private static readonly DateTime s_Epoch = new DateTime(1970, 1, 1);

		// The valid event in its period whose world is worldId (0 for an event id given directly).
		public Dictionary<string, object> EventOf(long worldId, long eventId = 0)
		{
			return Data.Table("mst_events").Find(it => (eventId != 0 ? L(it["id"]) == eventId : L(it["mstWorldId"]) == worldId)
				&& L(it["valid"]) != 0 && InPeriod(it["startAt"], it["endAt"]));
		}

		// Adds event points; private rewards (data/jobs.json event_rewards) newly reached go to the presents.
		public long AddEventPoints(Player p, long eventId, long add, List<object> rewards)
		{
			JobState j = Jobs(p);
			long before = j.EventPoints.GetValueOrDefault(eventId), after = before + Math.Max(0, add);
			j.EventPoints[eventId] = after;
			foreach (object it in List(Job("event_rewards")))
			{
				Dictionary<string, object> r = Map(it);
				if (L(r["event_id"]) == eventId && (string)r["kind"] == "private" && L(r["point"]) > before && L(r["point"]) <= after)
				{
					Present(p, L(r["type"]), L(r["mst_id"]), L(r["amount"]), "イベント報酬");
					rewards.Add(Row("type", r["type"], "mst_id", r["mst_id"], "amount", r["amount"], "treasure", 0L));
				}
			}
			return after;
		}

		// Event action points: rules event_ap {max, seconds per point}; {points now, when last set}.
		private long[] EventAp(Player p, long eventId)
		{
			long now = (long)(Jst() - s_Epoch).TotalSeconds, max = RuleAt("event_ap", 0), step = Math.Max(1, RuleAt("event_ap", 1));
			long[] ap;
			if (!Jobs(p).EventAp.TryGetValue(eventId, out ap))
			{
				ap = Jobs(p).EventAp[eventId] = new long[] { max, now };
			}
			return new long[] { ap[0] >= max ? ap[0] : Math.Min(max, ap[0] + (now - ap[1]) / step), ap[1] };
		}

		private bool UseEventAp(Player p, long eventId)
		{
			long ap = EventAp(p, eventId)[0];
			Jobs(p).EventAp[eventId] = new long[] { ap - 1, (long)(Jst() - s_Epoch).TotalSeconds };
			return ap >= 1;
		}

		// A boss of raid stage mst (its map's boss enemy, else the first) at level lv, seen by the finder.
		public long FoundRaid(Player p, long fromStage, long mst, long lv)
		{
			long map = Data.Int("mst_stages", mst, "mapId");
			List<Dictionary<string, object>> enemies = Data.Table("mst_map_enemies").FindAll(it => L(it["mapId"]) == map);
			Dictionary<string, object> boss = enemies.Find(it => it["boss"] is bool b && b) ?? (enemies.Count > 0 ? enemies[0] : null);
			long unit = boss == null ? 0 : L(boss["unitId"]);
			Dictionary<string, object> hp = Row("mst_id", unit, "level", Math.Max(1, lv));
			Dictionary<string, object> ev = Data.Table("mst_events").Find(it => L(it["mstRaidEventId"]) != 0 && L(it["mstRaidEventId"]) == Data.Int("mst_stages", fromStage, "mstRaidEventId"));
			Raid raid = new Raid { EventId = ev == null ? 0 : L(ev["id"]) };
			raid.Row = Row("id", p.NewId(), "mst_stage_id", mst, "mst_unit_id", unit, "hp", unit == 0 ? 1000L : MaxHp(hp), "lv", Math.Max(1, lv),
				"found_user_id", p.Id, "found_user_name", p.Name, "restart_at", ZeroTime, "end_at", After(3600 * Math.Max(1, L(Rule("raid_hours")))), "request", 1L);
			raid.Viewers.Add(p.Id);
			Raids.Add(raid);
			return L(raid.Row["id"]);
		}

		private static bool Alive(Raid r)
		{
			return L(r.Row["hp"]) > 0 && Since(r.Row["end_at"]) < 0;
		}

		// The raids a player sees: alive ones, and beaten ones whose reward they may still take.
		private List<Raid> RaidsOf(Player p, long eventId)
		{
			return Raids.FindAll(r => r.EventId == eventId && r.Viewers.Contains(p.Id) && (Alive(r) || (L(r.Row["hp"]) <= 0 && r.Damage.ContainsKey(p.Id) && !r.Rewarded.Contains(p.Id))));
		}

		private Raid RaidOf(Player p, long id)
		{
			return Raids.Find(r => L(r.Row["id"]) == id && r.Viewers.Contains(p.Id));
		}

		// The player's quest rows of an event's capture world, with the capture state.
		private List<object> CaptureStages(Player p, Dictionary<string, object> ev, long only)
		{
			long world = L(ev["mstWorldId"]);
			OpenStages(p, it => L(it["worldId"]) == world);
			List<object> rows = new List<object>();
			foreach (Dictionary<string, object> q in p.Quests.FindAll(it => Data.Int("mst_stages", L(it["mst_id"]), "worldId") == world && (only == 0 || L(it["id"]) == only)))
			{
				Dictionary<string, object> row = new Dictionary<string, object>(q);
				long held = Players.All.FindAll(o => Holder(o, L(q["mst_id"]))).Count;
				row["stage_name"] = Data.Row("mst_stages", L(q["mst_id"]))["name"];
				row["challenge"] = Jobs(p).Challenges.GetValueOrDefault(L(q["id"]));
				row["rate"] = held * 100 / Math.Max(1, Players.All.FindAll(o => o.Name != null).Count);
				row["capture"] = Jobs(p).Captured.GetValueOrDefault(L(q["id"]));
				rows.Add(row);
			}
			return rows;
		}

		private bool Holder(Player o, long mst)
		{
			Dictionary<string, object> q = o.Jobs == null ? null : o.Quests.Find(it => L(it["mst_id"]) == mst);
			return q != null && o.Jobs.Captured.GetValueOrDefault(L(q["id"])) != 0;
		}

		private void AddEventJobs()
		{
			Add("event", true, c => Row("event_point", Jobs(c.Player).EventPoints.GetValueOrDefault(c.Long("event_id")),
				"raid_stage_exist", RaidsOf(c.Player, c.Long("event_id")).Exists(Alive) ? 1L : 0L));
			Add("event/ranking", true, c =>
			{
				// Players with points in the event, most first: the top ten and the five either side of the player.
				long ev = c.Long("event_id");
				List<Player> ranked = Players.All.FindAll(o => o.Name != null && o.Jobs != null && o.Jobs.EventPoints.GetValueOrDefault(ev) > 0);
				ranked.Sort((a, b) => b.Jobs.EventPoints[ev].CompareTo(a.Jobs.EventPoints[ev]));
				List<object> upper = new List<object>(), near = new List<object>();
				int me = ranked.IndexOf(c.Player);
				for (int i = 0; i < ranked.Count; i++)
				{
					Dictionary<string, object> leader = ranked[i].Unit(L(ranked[i].User["leader_unit_id"]));
					Dictionary<string, object> row = Row("rank", (long)i + 1, "user_id", ranked[i].Id, "name", ranked[i].Name,
						"leader_mst_unit_id", leader == null ? 0L : leader["mst_id"], "event_point", ranked[i].Jobs.EventPoints[ev]);
					if (i < 10)
					{
						upper.Add(row);
					}
					if (me >= 0 && Math.Abs(i - me) <= 5)
					{
						near.Add(row);
					}
				}
				return Row("upper_users", upper, "near_users", near);
			});
			Add("event/rewardlist", true, c =>
			{
				// Rewards of the event for everyone's points together (all) and for the player's own (private).
				long ev = c.Long("event_id"), mine = Jobs(c.Player).EventPoints.GetValueOrDefault(ev), all = 0;
				Players.All.ForEach(o => all += o.Jobs == null ? 0 : o.Jobs.EventPoints.GetValueOrDefault(ev));
				List<object> allList = new List<object>(), privateList = new List<object>();
				foreach (object it in List(Job("event_rewards")))
				{
					Dictionary<string, object> r = Map(it);
					if (L(r["event_id"]) == ev)
					{
						bool own = (string)r["kind"] == "private";
						(own ? privateList : allList).Add(Row("type", r["type"], "mst_id", r["mst_id"], "amount", r["amount"], "point", r["point"],
							"achieved", (own ? mine : all) >= L(r["point"]) ? 1L : 0L));
					}
				}
				Dictionary<string, object> row = Data.Row("mst_events", ev);
				return Row("all_list", allList, "private_list", privateList, "all_event_point", all, "private_event_point", mine,
					"reward_banner", row == null ? string.Empty : row["rewardBanner"]);
			});
			Add("user/event_recovery", true, c =>
			{
				// The event's action points to the maximum, for item 4 or 80 vel.
				Player p = c.Player;
				long code = EventOf(0, c.Long("event_id")) == null ? ErrClosed : Pay(p, c.Long("use"), 4, 80);
				if (code != 0)
				{
					return Err(code);
				}
				Jobs(p).EventAp[c.Long("event_id")] = new long[] { RuleAt("event_ap", 0), (long)(Jst() - s_Epoch).TotalSeconds };
				return Row("user", p.User, "items", p.Items);
			});
			Add("eventbattle", true, c =>
			{
				// The event's opponents; beating them all gives complete_bonus (20 points) and new ones.
				Player p = c.Player;
				JobState j = Jobs(p);
				Dictionary<string, object> ev = EventOf(0, c.Long("event_id"));
				if (ev == null)
				{
					return Err(ErrClosed);
				}
				long id = L(ev["id"]), bonus = 0;
				List<object> rewards = new List<object>();
				List<Dictionary<string, object>> rows;
				if (j.Opponents.TryGetValue(id, out rows) && rows.Count > 0 && rows.TrueForAll(it => L(it["result"]) == 1))
				{
					bonus = 20;
					AddEventPoints(p, id, bonus, rewards);
				}
				long[] ap = EventAp(p, id);
				return Row("matching_list", Opponents(p, id, bonus > 0), "end_at", ev["endAt"], "keep_win", j.KeepWin, "event_point", j.EventPoints.GetValueOrDefault(id),
					"event_active_point", ap[0], "max_event_active_point", RuleAt("event_ap", 0), "last_event_active_point_at", s_Epoch.AddSeconds(ap[1]).ToString("yyyy-MM-dd HH:mm:ss"),
					"event_active_point_recover_interval", RuleAt("event_ap", 1), "complete_bonus", bonus, "event_rewards", rewards);
			});
			Add("eventbattle/reset", true, c =>
			{
				long code = EventOf(0, c.Long("event_id")) == null ? ErrClosed : Pay(c.Player, c.Long("use"), 6, 80);
				if (code != 0)
				{
					return Err(code);
				}
				Opponents(c.Player, c.Long("event_id"), true);
				return Row("user", c.Player.User, "items", c.Player.Items);
			});
			Add("eventcapture", true, c =>
			{
				Dictionary<string, object> ev = EventOf(0, c.Long("event_id"));
				return ev == null ? Err(ErrClosed) : Row("capture_stages", CaptureStages(c.Player, ev, 0));
			});
			Add("eventcapture/status", true, c =>
			{
				Dictionary<string, object> ev = EventOf(0, c.Long("event_id"));
				return ev == null ? Err(ErrClosed) : Row("capture_stages", CaptureStages(c.Player, ev, c.Long("stage_id")));
			});
			Add("eventcapture/giveup", true, c =>
			{
				Jobs(c.Player).Captured.Remove(c.Long("stage_id"));
				return Row();
			});
			Add("eventcapture/start", true, c =>
			{
				// A capture stage (the player's quest row) for its action point cost; a point another player holds
				// is fought against their party.
				Player p = c.Player;
				Dictionary<string, object> quest = Quest(p, c.Long("stage_id"));
				long mst = quest == null ? 0 : L(quest["mst_id"]);
				if (quest == null || EventOf(Data.Int("mst_stages", mst, "worldId")) == null)
				{
					return Err(quest == null ? ErrTarget : ErrClosed);
				}
				if (Ap(p) < PartyAp(c, mst))
				{
					return Err(ErrAp);
				}
				Player holder = Players.All.Find(o => o != p && Holder(o, mst));
				Battle b = Begin(p, "eventcapture", c.Longs("unit_ids"), L(quest["id"]), mst);
				if (b == null)
				{
					return Err(ErrTarget);
				}
				SetAp(p, Ap(p) - PartyAp(c, mst));
				Jobs(p).Challenges[b.QuestId] = Jobs(p).Challenges.GetValueOrDefault(b.QuestId) + 1;
				b.Target = holder == null ? 0 : holder.Id;
				return Row("units", UnitRows(p, b.Units), "enemies", holder == null ? new List<object>() : Team(holder), "quest_code", b.Code);
			});
			Add("eventcapture/finish", true, CaptureFinish);
			AddRaidJobs();
		}

		// A capture battle's end (the client sends it as matchingbattle/finish): won, the point is the player's (the
		// holder loses it) and gives 20 event points plus 10 per enemy.
		private Dictionary<string, object> CaptureFinish(Call c)
		{
			Player p = c.Player;
			long exp, gold, got = 0, points = 0;
			Battle b = End(c, "eventcapture", out exp, out gold);
			if (b == null)
			{
				return Err(ErrBattle);
			}
			List<object> rewards = new List<object>();
			Dictionary<string, object> ev = EventOf(Data.Int("mst_stages", b.StageId, "worldId"));
			if (c.Long("cleared") != 0)
			{
				Player holder = Players.ById(b.Target);
				Dictionary<string, object> q = holder == null || holder.Jobs == null ? null : holder.Quests.Find(it => L(it["mst_id"]) == b.StageId);
				if (q != null)
				{
					holder.Jobs.Captured.Remove(L(q["id"]));
				}
				Jobs(p).Captured[b.QuestId] = 1;
				got = 20 + 10 * c.Longs("enemy_ids").Length;
			}
			if (ev != null)
			{
				points = AddEventPoints(p, L(ev["id"]), got, rewards);
			}
			return Row("user", p.User, "rewards", new List<object>(), "units", UnitRows(p, b.Units), "event_point", points, "get_event_point", got,
				"event_rewards", rewards, "exp", exp);
		}

		private void AddRaidJobs()
		{
			Add("raid", true, c => Row("raid_stages", RaidsOf(c.Player, c.Long("event_id")).ConvertAll(r => (object)r.Row)));
			Add("raid/status", true, c => Row("valid", 1L, "raid_stage_exist", RaidsOf(c.Player, c.Long("event_id")).Exists(Alive) ? 1L : 0L));
			Add("raid/start", true, c =>
			{
				// An alive boss the player sees; mst_item_id, when given, is used up and its param3 is the damage it deals:
				// taken off the boss's hp as the player's damage before the battle (raid_stage answers the hp after it).
				// No action points are taken: the client checks none for a normal-raid map or a boss without a restart
				// time, and the stand-in sets none.
				Player p = c.Player;
				Raid raid = RaidOf(p, c.Long("raid_stage_id"));
				if (raid == null || !Alive(raid) || Since(raid.Row["restart_at"]) < 0)
				{
					return Err(raid == null ? ErrTarget : ErrClosed);
				}
				long mst = L(raid.Row["mst_stage_id"]), item = c.Long("mst_item_id");
				if (item > 0 && Count(p, item) < 1)
				{
					return Err(ErrItem);
				}
				List<Player> helpers = new List<Player>();
				foreach (Dictionary<string, object> it in Objects(c, "friend_data"))
				{
					Player f = Players.ById(L(it.GetValueOrDefault("id")));
					if (f == null || f == p)
					{
						return Err(ErrTarget);
					}
					helpers.Add(f);
				}
				Battle b = Begin(p, "raid", c.Longs("unit_ids"), 0, mst);
				if (b == null)
				{
					return Err(ErrTarget);
				}
				b.RaidId = L(raid.Row["id"]);
				b.Helpers = helpers;
				Take(p, item, item > 0 ? 1 : 0);
				long itemDamage = item > 0 ? Data.Int("mst_items", item, "param3") : 0L;
				if (item > 0)
				{
					raid.Hit(p.Id, itemDamage);
				}
				List<object> help = new List<object>();
				foreach (KeyValuePair<long, long> d in raid.Damage)
				{
					Player h = Players.ById(d.Key);
					if (h != null && h != p)
					{
						Dictionary<string, object> f = Profile(h, false);
						help.Add(Row("name", h.Name, "damage", d.Value, "entry_words", f["entry_words"], "skill_words", f["skill_words"], "help_words", f["help_words"],
							"death_words", f["death_words"], "leader_unit", f["leader_unit"]));
					}
				}
				return Row("units", UnitRows(p, b.Units), "friends", helpers.ConvertAll(it => (object)Profile(it, false)), "treasures", new List<object>(),
					"active_point", p.User["active_point"], "raid_stage", raid.Row, "help_users", help, "item_damage", itemDamage,
					"party_skill", PartySkill(p), "quest_code", b.Code);
			});
			Add("raid/finish", true, c =>
			{
				// The boss loses begin_hp - finish_hp, counted as the player's damage.
				Player p = c.Player;
				long exp, gold;
				Battle b = End(c, "raid", out exp, out gold);
				Raid raid = b == null ? null : Raids.Find(r => L(r.Row["id"]) == b.RaidId);
				if (raid == null)
				{
					return Err(ErrBattle);
				}
				Dictionary<string, object> hit = Map(MasterData.FromJson(c.Arg("raid")));
				raid.Hit(p.Id, L(hit.GetValueOrDefault("begin_hp")) - L(hit.GetValueOrDefault("finish_hp")));
				return Row("user", p.User, "units", UnitRows(p, b.Units), "rewards", new List<object>(), "exp", exp, "gold", gold, "my_respect_point", 0L, "friend_respect_point", 0L);
			});
			Add("raid/reward", true, c =>
			{
				// A beaten boss the player hit, once: the raid stage's reward group, and event points (damage / 100,
				// 50 to the finder, 50 to the most damage).
				Player p = c.Player;
				Raid raid = RaidOf(p, c.Long("raid_stage_id"));
				if (raid == null || L(raid.Row["hp"]) > 0 || !raid.Damage.ContainsKey(p.Id) || !raid.Rewarded.Add(p.Id))
				{
					return Err(ErrNotYet);
				}
				Gain g = new Gain();
				GiveGroup(p, Data.Int("mst_stages", L(raid.Row["mst_stage_id"]), "firstMstRewardGroupId"), g, true, "レイド報酬");
				long found = L(raid.Row["found_user_id"]) == p.Id ? 50 : 0, best = 0;
				foreach (long d in raid.Damage.Values)
				{
					best = Math.Max(best, d);
				}
				long mvp = raid.Damage[p.Id] >= best ? 50 : 0, got = raid.Damage[p.Id] / 100;
				List<object> eventRewards = new List<object>(), help = new List<object>();
				long points = raid.EventId == 0 ? 0 : AddEventPoints(p, raid.EventId, got + found + mvp, eventRewards);
				foreach (KeyValuePair<long, long> d in raid.Damage)
				{
					Player h = Players.ById(d.Key);
					help.Add(Row("name", h == null ? string.Empty : h.Name, "damage", d.Value));
				}
				return Row("event_point", points, "stage_rewards", g.Rewards, "event_rewards", eventRewards, "get_event_point", got, "found_bonus_point", found,
					"mvp_bonus_point", mvp, "help_users", help);
			});
			Add("raid/request", true, c =>
			{
				// The finder asks their friends: the boss shows in the friends' raid lists.
				Player p = c.Player;
				Raid raid = RaidOf(p, c.Long("raid_stage_id"));
				if (raid == null || L(raid.Row["found_user_id"]) != p.Id)
				{
					return Err(ErrTarget);
				}
				p.Friends.ForEach(id => raid.Viewers.Add(id));
				raid.Row["request"] = 2L;
				return Row("request_num", (long)p.Friends.Count);
			});
			Add("raid/timecrunch", true, c =>
			{
				Raid raid = RaidOf(c.Player, c.Long("raid_stage_id"));
				long code = raid == null ? ErrTarget : Pay(c.Player, c.Long("use"), 6, 80);
				if (code != 0)
				{
					return Err(code);
				}
				raid.Row["restart_at"] = ZeroTime;
				return Row("user", c.Player.User, "items", c.Player.Items);
			});
		}
	}
}
