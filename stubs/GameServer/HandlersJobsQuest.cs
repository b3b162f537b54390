// Stand-in for the game's server: battles (quest, VS against friends, matching and event opponents), continue and the quest list.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		// Starts a battle with the player's units at their current HP; null when a unit is not theirs.
		private Battle Begin(Player p, string kind, long[] unitIds, long questId, long stageId)
		{
			List<Dictionary<string, object>> units = Owned(p, unitIds);
			if (units == null || units.Count == 0)
			{
				return null;
			}
			units.ForEach(it => SetHp(it, Hp(p, it)));
			Battle b = new Battle { Kind = kind, Code = Random.Shared.Next(1, int.MaxValue), Units = unitIds, QuestId = questId, StageId = stageId };
			Jobs(p).Battle = b;
			return b;
		}

		private static List<object> UnitRows(Player p, long[] ids)
		{
			List<object> rows = new List<object>();
			foreach (long id in ids)
			{
				if (p.Unit(id) != null)
				{
					rows.Add(p.Unit(id));
				}
			}
			return rows;
		}

		// Ends the battle of kind that quest_code names: HP as reported; cleared, every defeated enemy gives
		// (level x expRate / 10) exp to each unit and the user, and 10 zec. Null when no such battle runs.
		private Battle End(Call c, string kind, out long exp, out long gold)
		{
			Player p = c.Player;
			Battle b = Jobs(p).Battle;
			exp = gold = 0;
			if (b == null || b.Kind != kind || b.Code != c.Long("quest_code"))
			{
				return null;
			}
			Jobs(p).Battle = null;
			foreach (Dictionary<string, object> it in Objects(c, "units"))
			{
				Dictionary<string, object> unit = p.Unit(L(it.GetValueOrDefault("id")));
				if (unit != null && Array.IndexOf(b.Units, L(unit["id"])) >= 0)
				{
					SetHp(unit, L(it.GetValueOrDefault("finish_hp")));
				}
			}
			if (c.Long("cleared") == 0)
			{
				return b;
			}
			foreach (long id in c.Longs("enemy_ids"))
			{
				Dictionary<string, object> e = Data.Row("mst_map_enemies", id);
				exp += e == null ? 10 : Math.Max(1, Math.Max(1, L(e["level"])) * L(e["expRate"]) / 10);
			}
			exp = exp * (100 + Data.Int("mst_stages", b.StageId, "expOffset")) / 100;
			gold = 10 * c.Longs("enemy_ids").Length;
			foreach (long id in b.Units)
			{
				if (p.Unit(id) != null)
				{
					AddUnitExp(p.Unit(id), exp);
				}
			}
			AddUserExp(p, exp);
			p.User["zec"] = L(p.User["zec"]) + gold;
			return b;
		}

		private Dictionary<string, object> Quest(Player p, long id)
		{
			return p.Quests.Find(it => L(it["id"]) == id);
		}

		// Adds the player's quest rows for stages that become open: requireStage cleared (or 0 when free).
		public void OpenStages(Player p, Func<Dictionary<string, object>, bool> which)
		{
			foreach (Dictionary<string, object> stage in Data.Table("mst_stages"))
			{
				long id = L(stage["id"]), need = L(stage.GetValueOrDefault("requireStage"));
				if (which(stage) && !p.Quests.Exists(it => L(it["mst_id"]) == id) && (need == 0 || p.Quests.Exists(it => L(it["mst_id"]) == need && it["cleared"] is bool b && b)))
				{
					p.Quests.Add(Row("id", p.NewId(), "mst_id", id, "event_flag", 0L, "normal_status", 1L, "hard_status", 0L, "veryhard_status", 0L,
						"cleared", false, "stage_signal", L(stage.GetValueOrDefault("stageSignal")), "last_start_at", ZeroTime, "restart_at", ZeroTime));
				}
			}
		}

		// A stage row's world type (WorldType: 0 normal ... 6 matching).
		public long WorldType(long mstStage)
		{
			return Data.Int("mst_worlds", Data.Int("mst_stages", mstStage, "worldId"), "worldType");
		}

		// A VS opponent's party as the enemy team: the party's units (at most five) at full HP.
		private List<object> Team(Player target)
		{
			List<object> team = new List<object>();
			foreach (Dictionary<string, object> unit in target.Units.FindAll(it => L(it["party_id"]) != 0))
			{
				if (team.Count < 5)
				{
					Dictionary<string, object> weapon = target.Weapons.Find(it => L(it["id"]) == L(unit["weapon"]));
					List<object> cloths = new List<object>();
					target.Cloths.FindAll(it => L(it["unit_id"]) == L(unit["id"])).ForEach(it => cloths.Add(Row("mst_id", it["mst_id"], "level", it["level"])));
					team.Add(Row("id", unit["id"], "mst_id", unit["mst_id"], "level", unit["level"], "hp", MaxHp(unit),
						"weapon", weapon == null ? null : Row("mst_id", weapon["mst_id"], "level", weapon["level"]), "cloths", cloths));
				}
			}
			return team;
		}

		// The action points a start takes: the party's cost, at least the difficulty's floor (as ActiveCostIndicator shows it).
		private long PartyAp(Call c, long mst, long difficulty = 0)
		{
			long cost = Data.Int("mst_stages", mst, new[] { "leastCost", "hardLeastCost", "veryHardLeastCost" }[difficulty]);
			(Owned(c.Player, c.Longs("unit_ids")) ?? new List<Dictionary<string, object>>()).ForEach(u => cost += Data.Int("mst_units", L(u["mst_id"]), "cost"));
			return cost;
		}

		private void AddQuestJobs()
		{
			Add("quest/reload", true, c => Row("stages", c.Player.Quests, "user", c.Player.User));
			Add("quest/start", true, c =>
			{
				// stage_id is the player's quest row; the party's cost in action points is taken. A stage with raidRate
				// may offer its mstRaidStageGroupId stage as a boss to find.
				Player p = c.Player;
				Dictionary<string, object> quest = Quest(p, c.Long("stage_id"));
				long difficulty = c.Long("difficulty");
				if (quest == null || difficulty < 0 || difficulty > 2 || L(quest[new[] { "normal_status", "hard_status", "veryhard_status" }[difficulty]]) == 0)
				{
					return Err(ErrTarget);
				}
				long mst = L(quest["mst_id"]), cost = PartyAp(c, mst, difficulty);
				if (Since(quest["restart_at"]) < 0)
				{
					return Err(ErrClosed);
				}
				if (Ap(p) < cost)
				{
					return Err(ErrAp);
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
				Battle b = Begin(p, "quest", c.Longs("unit_ids"), L(quest["id"]), mst);
				if (b == null)
				{
					return Err(ErrTarget);
				}
				b.Difficulty = difficulty;
				b.Helpers = helpers;
				if (Random.Shared.Next(100) < Data.Int("mst_stages", mst, "raidRate") && Data.Row("mst_stages", Data.Int("mst_stages", mst, "mstRaidStageGroupId")) != null)
				{
					b.RaidOffer = Data.Int("mst_stages", mst, "mstRaidStageGroupId");
					b.RaidLv = p.Level + Data.Int("mst_stages", mst, "levelOffset");
				}
				SetAp(p, Ap(p) - cost);
				quest["last_start_at"] = Now();
				quest["restart_at"] = After(60 * Data.Int("mst_stages", mst, "wait"));
				return Row("units", UnitRows(p, b.Units), "friends", helpers.ConvertAll(it => (object)Profile(it, false)), "treasures", new List<object>(),
					"raid_mst_stage_id", b.RaidOffer, "raid_boss_lv", b.RaidLv, "active_point", p.User["active_point"], "last_quest_start_at", quest["last_start_at"],
					"party_skill", PartySkill(p), "quest_code", b.Code);
			});
			Add("quest/finish", true, c =>
			{
				// Cleared: the difficulty's status 2, the next difficulty open, stages that need this one open,
				// the first clear's reward group, 10 respect per helper to both sides, a found boss when taken.
				Player p = c.Player;
				long exp, gold;
				Battle b = End(c, "quest", out exp, out gold);
				if (b == null)
				{
					return Err(ErrBattle);
				}
				Dictionary<string, object> quest = Quest(p, b.QuestId);
				Gain first = new Gain();
				long respect = 0, raidId = 0, points = 0, got = 0;
				List<object> eventRewards = new List<object>();
				if (c.Long("cleared") != 0 && quest != null)
				{
					string[] keys = { "normal_status", "hard_status", "veryhard_status" };
					bool firstClear = L(quest[keys[b.Difficulty]]) != 2;
					quest[keys[b.Difficulty]] = 2L;
					if (b.Difficulty < 2 && L(quest[keys[b.Difficulty + 1]]) == 0)
					{
						quest[keys[b.Difficulty + 1]] = 1L;
					}
					quest["cleared"] = true;
					if (firstClear)
					{
						GiveGroup(p, Data.Int("mst_stages", b.StageId, new[] { "firstMstRewardGroupId", "hardFirstMstRewardGroupId", "veryHardFirstMstRewardGroupId" }[b.Difficulty]), first, true, "初回クリア報酬");
					}
					OpenStages(p, it => L(it.GetValueOrDefault("requireStage")) == b.StageId);
					foreach (Player f in b.Helpers)
					{
						respect += 10;
						f.User["respect_point"] = L(f.User["respect_point"]) + 10;
					}
					p.User["respect_point"] = L(p.User["respect_point"]) + respect;
					if (b.RaidOffer > 0 && c.Long("raid_mst_stage_id") == b.RaidOffer)
					{
						raidId = FoundRaid(p, b.StageId, b.RaidOffer, b.RaidLv);
					}
					Dictionary<string, object> ev = EventOf(Data.Int("mst_stages", b.StageId, "worldId"));
					if (ev != null)
					{
						got = 10 * c.Longs("enemy_ids").Length;
						points = AddEventPoints(p, L(ev["id"]), got, eventRewards);
					}
				}
				return Row("user", p.User, "units", UnitRows(p, b.Units), "rewards", new List<object>(), "first_rewards", first.Rewards, "exp", exp, "gold", gold,
					"my_respect_point", respect, "friend_respect_point", b.Helpers.Count > 0 ? 10L : 0L, "raid_stage_id", raidId, "event_point", points,
					"get_event_point", got, "event_rewards", eventRewards, "is_perfect_cleared", c.Long("cleared") != 0 && c.Long("base_hp_finish") >= c.Long("base_hp_max"));
			});
			Add("quest/timecrunch", true, c =>
			{
				// The stage's wait ends now, for item 6, a ticket (item 100000) or 80 vel.
				Player p = c.Player;
				Dictionary<string, object> quest = p.Quests.Find(it => L(it["mst_id"]) == c.Long("mst_stage_id"));
				long code = quest == null ? ErrTarget : Pay(p, c.Long("use"), 6, 80);
				if (code != 0)
				{
					return Err(code);
				}
				quest["restart_at"] = ZeroTime;
				return Row("user", p.User, "items", p.Items);
			});
			Add("continue", true, c =>
			{
				Battle b = Jobs(c.Player).Battle;
				return Row("user", c.Player.User, "phase", b == null ? 0L : b.Continues, "need_vel", RuleAt("continue", 0));
			});
			Add("continue/execute", true, c =>
			{
				// status 1 when paid (the battle's state hash kept), 2 (ShortVel) when the vel is short.
				Player p = c.Player;
				Battle b = Jobs(p).Battle;
				if (b == null || b.Code != c.Long("quest_code"))
				{
					return Err(ErrBattle);
				}
				long need = RuleAt("continue", 0);
				if (L(p.User["vel"]) < need || c.Long("use_vel") < need)
				{
					return Row("status", 2L);
				}
				p.User["vel"] = L(p.User["vel"]) - need;
				b.Continues++;
				p.SaveHash = c.Str("save_hash") ?? string.Empty;
				return Row("status", 1L);
			});
			Add("friendbattle/entry", true, c =>
			{
				if (Owned(c.Player, c.Longs("unit_ids")) == null)
				{
					return Err(ErrTarget);
				}
				Jobs(c.Player).VsParty = c.Longs("unit_ids");
				return Row();
			});
			Add("friendbattle/start", true, c => VsStart(c, "friendbattle"));
			Add("matchingbattle/start", true, c => VsStart(c, "matchingbattle"));
			Add("eventbattle/start", true, c => VsStart(c, "eventbattle"));
			Add("friendbattle/finish", true, c => VsFinish(c, "friendbattle"));
			Add("matchingbattle/finish", true, c => Jobs(c.Player).Battle != null && Jobs(c.Player).Battle.Kind == "eventcapture" ? CaptureFinish(c) : VsFinish(c, "matchingbattle"));
			Add("eventbattle/finish", true, c => VsFinish(c, "eventbattle"));
			Add("matchingbattle", true, c =>
			{
				Player p = c.Player;
				JobState j = Jobs(p);
				Opponents(p, 0, false);
				return Row("matching_list", j.Opponents[0], "end_at", Jst().Date.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss"),
					"daily_status", Row("win", j.Daily[0], "lose", j.Daily[1], "keep_win", j.Daily[2]), "weekly_status", Row("win", j.Weekly[0], "lose", j.Weekly[1], "keep_win", j.Weekly[2]));
			});
			Add("matchingbattle/debug", true, c =>
			{
				Opponents(c.Player, 0, true);
				return Row();
			});
			Add("matchingbattle/reset", true, c =>
			{
				// New opponents for item 6, a ticket or 80 vel.
				long code = Pay(c.Player, c.Long("use"), 6, 80);
				if (code != 0)
				{
					return Err(code);
				}
				Opponents(c.Player, 0, true);
				return Row("user", c.Player.User, "items", c.Player.Items);
			});
		}

		// The opponents of VS list (0: matching, else an event): up to five other players, drawn again when
		// asked or when empty. Daily and weekly counts start again with the day and week.
		private List<Dictionary<string, object>> Opponents(Player p, long list, bool redraw)
		{
			JobState j = Jobs(p);
			string day = Jst().ToString("yyyy-MM-dd"), week = Jst().AddDays(-(int)Jst().DayOfWeek).ToString("yyyy-MM-dd");
			if (j.BattleDay != day)
			{
				j.Daily = new long[3];
				j.BattleDay = day;
			}
			if (j.BattleWeek != week)
			{
				j.Weekly = new long[3];
				j.BattleWeek = week;
			}
			List<Dictionary<string, object>> rows;
			if (redraw || !j.Opponents.TryGetValue(list, out rows) || rows.Count == 0)
			{
				List<Player> others = Players.All.FindAll(it => it.Name != null && it != p);
				rows = new List<Dictionary<string, object>>();
				while (others.Count > 0 && rows.Count < 5)
				{
					Player o = others[Random.Shared.Next(others.Count)];
					others.Remove(o);
					Dictionary<string, object> row = Profile(o, false);
					row["npc"] = 0L;
					row["result"] = 0L;
					row["leader_mst_unit_id"] = row["leader_unit"] is Dictionary<string, object> leader ? leader["mst_id"] : 0L;
					rows.Add(row);
				}
				j.Opponents[list] = rows;
			}
			return rows;
		}

		// A VS battle against target_user_id's party (an event battle takes one event action point of the
		// stage's world's event).
		private Dictionary<string, object> VsStart(Call c, string kind)
		{
			Player p = c.Player;
			Player target = Players.ById(c.Long("target_user_id"));
			Dictionary<string, object> quest = Quest(p, c.Long("stage_id"));
			if (target == null || target == p || quest == null || (kind == "friendbattle" && !p.Friends.Contains(target.Id)))
			{
				return Err(ErrTarget);
			}
			Dictionary<string, object> ev = EventOf(Data.Int("mst_stages", L(quest["mst_id"]), "worldId"));
			long eventId = kind == "eventbattle" && ev != null ? L(ev["id"]) : 0;
			if (kind == "eventbattle" && eventId == 0)
			{
				return Err(ErrClosed);
			}
			if (eventId != 0 && !UseEventAp(p, eventId))
			{
				return Err(ErrAp);
			}
			Battle b = Begin(p, kind, c.Longs("unit_ids"), L(quest["id"]), L(quest["mst_id"]));
			if (b == null)
			{
				return Err(ErrTarget);
			}
			b.Target = target.Id;
			b.EventId = eventId;
			return Row("units", UnitRows(p, b.Units), "enemies", Team(target), "quest_code", b.Code);
		}

		// A VS battle's end: won or lost goes into the opponent list and the daily/weekly counts; an event
		// battle adds 10 event points a win plus 5 per win in a row.
		private Dictionary<string, object> VsFinish(Call c, string kind)
		{
			Player p = c.Player;
			JobState j = Jobs(p);
			long exp, gold;
			Battle b = End(c, kind, out exp, out gold);
			if (b == null)
			{
				return Err(ErrBattle);
			}
			bool won = c.Long("cleared") != 0;
			long list = kind == "eventbattle" ? b.EventId : 0, got = 0, bonus = 0;
			List<Dictionary<string, object>> rows;
			if (kind != "friendbattle" && j.Opponents.TryGetValue(list, out rows))
			{
				rows.FindAll(it => L(it["id"]) == b.Target).ForEach(it => it["result"] = won ? 1L : 2L);
			}
			if (kind == "eventbattle")
			{
				j.KeepWin = won ? j.KeepWin + 1 : 0;
			}
			if (kind == "matchingbattle")
			{
				foreach (long[] s in new[] { j.Daily, j.Weekly })
				{
					s[won ? 0 : 1]++;
					s[2] = won ? s[2] + 1 : 0;
				}
			}
			Dictionary<string, object> r = Row("user", p.User, "rewards", new List<object>(), "units", UnitRows(p, b.Units), "exp", exp);
			if (kind == "eventbattle")
			{
				List<object> eventRewards = new List<object>();
				got = won ? 10 : 0;
				bonus = won ? 5 * (j.KeepWin - 1) : 0;
				r["event_point"] = AddEventPoints(p, b.EventId, got + bonus, eventRewards);
				r["get_event_point"] = got;
				r["keepwin_bonus_point"] = bonus;
				r["event_rewards"] = eventRewards;
			}
			return r;
		}
	}
}
