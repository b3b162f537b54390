// Stand-in for the game's server: the troops' jobs (party, sale, protect, leader, healing, fusion, picture book, barracks, work, skills).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		// The units of ids, or null when one is not the player's (or given twice).
		public static List<Dictionary<string, object>> Owned(Player p, long[] ids)
		{
			List<Dictionary<string, object>> units = new List<Dictionary<string, object>>();
			foreach (long id in ids)
			{
				Dictionary<string, object> unit = p.Unit(id);
				if (unit == null || units.Contains(unit))
				{
					return null;
				}
				units.Add(unit);
			}
			return units;
		}

		private void AddUnitJobs()
		{
			Add("party/entry", true, c => Party(c, 1));
			Add("party/release", true, c => Party(c, 0));
			Add("unit", true, c => Row("units", c.Player.Units));
			Add("item", true, c => Row("item_list", c.Player.Items));
			Add("unit/sale", true, c =>
			{
				// Price: the master selling prices times coeficent_default_zec in tenths, as the client shows it.
				Player p = c.Player;
				List<Dictionary<string, object>> units = Owned(p, c.Longs("unit_ids"));
				if (units == null || units.Count == 0 || units.Exists(it => L(it["id"]) == L(p.User["leader_unit_id"])))
				{
					return Err(ErrTarget);
				}
				if (units.Exists(it => L(it["protect"]) != 0))
				{
					return Err(ErrProtected);
				}
				long price = 0;
				units.ForEach(it => price += Data.Int("mst_units", L(it["mst_id"]), "sellingPrice"));
				price = price * L(p.User["coeficent_default_zec"]) / 10;
				RemoveUnits(p, units);
				p.User["zec"] = L(p.User["zec"]) + price;
				return Row("sale_zec", price, "user", p.User, "equipments", Equipments(p));
			});
			Add("unit/protect", true, c =>
			{
				List<object> done = new List<object>();
				foreach (Dictionary<string, object> it in Objects(c, "units"))
				{
					Dictionary<string, object> unit = c.Player.Unit(L(it.GetValueOrDefault("id")));
					if (unit == null)
					{
						return Err(ErrTarget);
					}
					unit["protect"] = L(it.GetValueOrDefault("protect")) != 0 ? 1L : 0L;
					done.Add(Row("id", unit["id"], "protect", unit["protect"]));
				}
				return Row("units", done);
			});
			Add("unit/leader", true, c =>
			{
				Dictionary<string, object> unit = c.Player.Unit(c.Long("unit_id"));
				if (unit == null)
				{
					return Err(ErrTarget);
				}
				c.Player.User["leader_unit_id"] = unit["id"];
				return Row("units", new List<object> { Row("id", unit["id"], "protect", unit["protect"]) }, "user", c.Player.User);
			});
			Add("unit/recovery", true, c =>
			{
				// Full HP: the units in items with one item 5 each, those in vels for 30 vel each. User, units and
				// items come back with any reply, error or not.
				Player p = c.Player;
				List<Dictionary<string, object>> byItem = Owned(p, c.Longs("items")), byVel = Owned(p, c.Longs("vels"));
				long code = byItem == null || byVel == null || byItem.Count + byVel.Count == 0 ? ErrTarget
					: Count(p, 5) < byItem.Count ? ErrItem : L(p.User["vel"]) < 30 * byVel.Count ? ErrVel : 0;
				if (code == 0)
				{
					Take(p, 5, byItem.Count);
					p.User["vel"] = L(p.User["vel"]) - 30 * byVel.Count;
					byItem.ForEach(it => SetHp(it, MaxHp(it)));
					byVel.ForEach(it => SetHp(it, MaxHp(it)));
				}
				Dictionary<string, object> r = code == 0 ? Row() : Err(code);
				r["user"] = p.User;
				r["units"] = p.Units;
				r["items"] = p.Items;
				return r;
			});
			Add("user/recovery", true, c =>
			{
				// Action points to the maximum, for item 4 or 80 vel; user and items come back even on error.
				Player p = c.Player;
				long code = Pay(p, c.Long("use"), 4, 80);
				if (code == 0)
				{
					SetAp(p, Math.Max(Ap(p), L(p.User["max_active_point"])));
				}
				Dictionary<string, object> r = code == 0 ? Row() : Err(code);
				r["user"] = p.User;
				r["items"] = p.Items;
				return r;
			});
			Add("fusion_unit/check", true, c => Fusion(c, false));
			Add("fusion_unit/start", true, c => Fusion(c, true));
			Add("fusion_unit/evolution", true, c =>
			{
				// Units that have an evolution row, with the success rate the player's items would give.
				List<object> units = new List<object>();
				foreach (Dictionary<string, object> unit in c.Player.Units)
				{
					Dictionary<string, object> evo = Evolution(L(unit["mst_id"]));
					if (evo != null)
					{
						long points = 0;
						for (int i = 1; i <= 5; i++)
						{
							long item = L(evo["mstItemId" + i]);
							points += item == 0 ? 0 : Count(c.Player, item) * Data.Int("mst_items", item, "param");
						}
						Dictionary<string, object> row = new Dictionary<string, object>(unit);
						row["rate"] = Math.Min(100, points * 100 / Math.Max(1, L(evo["needPoint"])));
						units.Add(row);
					}
				}
				return Row("units", units);
			});
			Add("collection/unit", true, c =>
			{
				// Every unit master id ever owned, with the best level and limit break held now.
				JobState j = Jobs(c.Player);
				c.Player.Units.ForEach(it => j.Collected.Add(L(it["mst_id"])));
				List<long> ids = new List<long>(j.Collected);
				ids.Sort();
				List<object> rows = new List<object>();
				foreach (long mst in ids)
				{
					long lv = 0, add = 0;
					foreach (Dictionary<string, object> unit in c.Player.Units.FindAll(it => L(it["mst_id"]) == mst))
					{
						lv = Math.Max(lv, L(unit["level"]));
						add = Math.Max(add, L(unit["additional_level"]));
					}
					Dictionary<string, object> levels = UnitLevelRow(mst);
					long step = Math.Max(1, L(levels.GetValueOrDefault("addAdditionalLevel", 1L)));
					// The milestones as flags: the rarity's max level reached, its limit-break level reached.
					long lvMax = lv >= L(levels.GetValueOrDefault("maxLevel")) ? 1 : 0, lvLimitBreakMax = lv >= L(levels.GetValueOrDefault("limitBreak")) ? 1 : 0;
					rows.Add(Row("mst_unit_id", mst, "category", 1L, "lv_max", lvMax, "lv_limit_break_max", lvLimitBreakMax, "limit_break_max", add / step));
				}
				return Row("units", rows);
			});
			Add("user/barrack_ext_confirm", true, c => Row("price", RuleAt("barrack", 0), "addnum", RuleAt("barrack", 1), "limit", RuleAt("barrack", 2)));
			Add("user/equip_ext_confirm", true, c => Row("price", RuleAt("equip", 0), "addnum", RuleAt("equip", 1), "limit", RuleAt("equip", 2)));
			Add("user/barrack_extension", true, c => Extend(c.Player, "barrack", "additional_unit"));
			Add("user/equip_extension", true, c => Extend(c.Player, "equip", "additional_equipment"));
			Add("party/skill", true, c =>
			{
				// Each skill's level grows with the user level (one per five levels), up to its maximum.
				Dictionary<string, object> r = Row();
				foreach (object it in List(Job("party_skills")))
				{
					Dictionary<string, object> s = (Dictionary<string, object>)it;
					string key = (string)s["key"];
					r[key + "_level"] = SkillLevel(c.Player, key);
					r[key + "_maxlevel"] = s["maxlevel"];
					r[key + "_title"] = s["title"];
					r[key + "_message"] = s["message"];
				}
				return r;
			});
			AddWorkJobs();
		}

		public long SkillLevel(Player p, string key)
		{
			Dictionary<string, object> s = (Dictionary<string, object>)List(Job("party_skills")).Find(it => (string)Map(it).GetValueOrDefault("key") == key);
			return s == null ? 0 : Math.Min(L(s["maxlevel"]), (p.Level - 1) / 5);
		}

		// The party skill levels a battle start sends.
		public Dictionary<string, object> PartySkill(Player p)
		{
			return Row("growth", SkillLevel(p, "growth"), "bargain", SkillLevel(p, "bargain"), "leader", SkillLevel(p, "leader"),
				"capacity", SkillLevel(p, "capacity"), "action", SkillLevel(p, "action"));
		}

		// The object rows of an array argument (nulls left out).
		public static List<Dictionary<string, object>> Objects(Call c, string name)
		{
			List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
			foreach (object it in List(c.Arg(name).ValueKind == System.Text.Json.JsonValueKind.Array ? MasterData.FromJson(c.Arg(name)) : null))
			{
				if (it is Dictionary<string, object> row)
				{
					list.Add(row);
				}
			}
			return list;
		}

		private Dictionary<string, object> Party(Call c, long party)
		{
			List<Dictionary<string, object>> units = Owned(c.Player, c.Longs("unit"));
			if (units == null || units.Count == 0)
			{
				return Err(ErrTarget);
			}
			units.ForEach(it => it["party_id"] = party);
			return Row();
		}

		private Dictionary<string, object> Extend(Player p, string rule, string key)
		{
			long add = Math.Max(1, RuleAt(rule, 1));
			if (L(p.User[key]) / add >= RuleAt(rule, 2))
			{
				return Err(ErrLimit);
			}
			if (L(p.User["vel"]) < RuleAt(rule, 0))
			{
				return Err(ErrVel);
			}
			p.User["vel"] = L(p.User["vel"]) - RuleAt(rule, 0);
			p.User[key] = L(p.User[key]) + add;
			return Row("user", p.User);
		}

		public Dictionary<string, object> Evolution(long mst)
		{
			return Data.Table("mst_unit_evolutions").Find(it => L(it["mstUnitId"]) == mst && it["valid"] is bool v && v);
		}

		// Exp a unit gives as material: its rarity's baseExp plus coefficient per level, or a special row's exp.
		private long MaterialExp(Dictionary<string, object> baseUnit, Dictionary<string, object> unit)
		{
			long mst = L(unit["mst_id"]);
			Dictionary<string, object> special = Data.Table("mst_unit_special_exps").Find(it => L(it["mstUnitId"]) == mst);
			if (special != null)
			{
				return L(special[L(special["weaponType"]) == Data.Int("mst_units", L(baseUnit["mst_id"]), "weaponType") ? "muchAddExp" : "defaultAddExp"]);
			}
			Dictionary<string, object> lv = UnitLevelRow(mst);
			return L(lv.GetValueOrDefault("baseExp")) + L(unit["level"]) * L(lv.GetValueOrDefault("coefficient"));
		}

		public long GearExp(Player p, Dictionary<string, object> gear)
		{
			long rarity = Data.Int(p.Weapons.Contains(gear) ? "mst_weapons" : "mst_avatars", L(gear["mst_id"]), "rarity");
			Dictionary<string, object> lv = Data.Table("mst_equipment_levels").Find(it => L(it["rarity"]) == rarity) ?? new Dictionary<string, object>();
			return L(lv.GetValueOrDefault("baseExp")) + L(gear["level"]) * L(lv.GetValueOrDefault("coefficient"));
		}

		// Enhance (type 0: units and equipment give exp), limit break (1: units of the same master raise the
		// level cap) or evolution (2: items' points against needPoint give the chance of the next unit).
		private Dictionary<string, object> Fusion(Call c, bool start)
		{
			Player p = c.Player;
			Dictionary<string, object> unit = p.Unit(c.Long("base_id"));
			List<Dictionary<string, object>> units = Owned(p, c.Longs("fusion_ids"));
			List<Dictionary<string, object>> gears = new List<Dictionary<string, object>>();
			foreach (long id in c.Longs("equipment_ids"))
			{
				Dictionary<string, object> gear = Gear(p, id);
				if (gear == null || gears.Contains(gear))
				{
					return Err(ErrTarget);
				}
				gears.Add(gear);
			}
			long type = c.Long("type");
			if (unit == null || units == null || units.Contains(unit) || units.Exists(it => L(it["protect"]) != 0 || L(it["id"]) == L(p.User["leader_unit_id"])))
			{
				return Err(ErrTarget);
			}
			Dictionary<string, long> items = new Dictionary<string, long>();
			foreach (Dictionary<string, object> it in Objects(c, "item_ids"))
			{
				string key = L(it.GetValueOrDefault("mst_item_id")).ToString();
				items[key] = items.GetValueOrDefault(key) + Math.Max(0, L(it.GetValueOrDefault("amount")));
			}
			foreach (KeyValuePair<string, long> it in items)
			{
				if (Count(p, long.Parse(it.Key)) < it.Value)
				{
					return Err(ErrItem);
				}
			}
			Dictionary<string, object> after = new Dictionary<string, object>(unit);
			after["cloths"] = new List<object>((List<object>)unit["cloths"]);
			long zec = 0, noMatch = 0, chance = 100, success = 1;
			if (type == 0)
			{
				long exp = 0;
				units.ForEach(it => exp += MaterialExp(unit, it));
				gears.ForEach(it => exp += GearExp(p, it));
				noMatch = units.Count + gears.Count == 0 ? 1 : 0;
				// As the enhance list shows it: rarity times level times coeficent_setting_zec per material.
				zec = (units.Count + gears.Count) * Data.Int("mst_units", L(unit["mst_id"]), "rarity") * L(unit["level"]) * L(p.User["coeficent_setting_zec"]);
				AddUnitExp(after, exp);
			}
			else if (type == 1)
			{
				Dictionary<string, object> lv = UnitLevelRow(L(unit["mst_id"]));
				long room = Math.Max(0, L(lv.GetValueOrDefault("limitBreak")) - L(lv.GetValueOrDefault("maxLevel")));
				noMatch = units.Count == 0 || units.Exists(it => L(it["mst_id"]) != L(unit["mst_id"])) ? 1 : 0;
				after["additional_level"] = Math.Min(room, L(unit["additional_level"]) + (noMatch == 0 ? units.Count * L(lv.GetValueOrDefault("addAdditionalLevel")) : 0));
				AddUnitExp(after, 0);
				zec = units.Count * 1000;
			}
			else
			{
				Dictionary<string, object> evo = Evolution(L(unit["mst_id"]));
				if (evo == null)
				{
					return Err(ErrTarget);
				}
				long points = 0;
				foreach (KeyValuePair<string, long> it in items)
				{
					bool used = false;
					for (int i = 1; i <= 5; i++)
					{
						used |= L(evo["mstItemId" + i]) == long.Parse(it.Key);
					}
					points += used ? it.Value * Data.Int("mst_items", long.Parse(it.Key), "param") : 0;
				}
				chance = points * 100 / Math.Max(1, L(evo["needPoint"]));
				success = Random.Shared.Next(100) < chance ? (Random.Shared.Next(100) < L(evo["specialEvolutionRate"]) && L(evo["newSpecialUnitId"]) != 0 ? 2 : 1) : 0;
				if (success != 0)
				{
					after["mst_id"] = success == 2 ? evo["newSpecialUnitId"] : evo["newUnitId"];
					after["level"] = 1L;
					after["exp"] = 0L;
					after["additional_level"] = 0L;
					SetHp(after, MaxHp(after));
				}
			}
			if (L(p.User["zec"]) < zec)
			{
				return Err(ErrZec);
			}
			Dictionary<string, object> r = Row("unit", start ? unit : after, "fusion_ids", new List<object>(Array.ConvertAll(c.Longs("fusion_ids"), it => (object)it)),
				"equipment_ids", new List<object>(Array.ConvertAll(c.Longs("equipment_ids"), it => (object)it)), "use_zec", zec, "no_match_flag", noMatch,
				"probability", Math.Min(100, chance), "coeficent_default_zec", p.User["coeficent_default_zec"], "coeficent_setting_zec", p.User["coeficent_setting_zec"]);
			if (start)
			{
				RemoveUnits(p, units);
				gears.ForEach(it => RemoveGear(p, it));
				foreach (KeyValuePair<string, long> it in items)
				{
					Take(p, long.Parse(it.Key), it.Value);
				}
				foreach (KeyValuePair<string, object> kv in after)
				{
					unit[kv.Key] = kv.Value;
				}
				Jobs(p).Collected.Add(L(unit["mst_id"]));
				p.User["zec"] = L(p.User["zec"]) - zec;
				r["success"] = success;
				r["equipments"] = Equipments(p);
				r["item_list"] = p.Items;
			}
			return r;
		}

		// Troops' work: the workers go out; each full work_minutes is one run, at most work_max, paying
		// work_exp to each worker and work_gold when the reward is taken.
		private long Runs(Player p)
		{
			JobState j = Jobs(p);
			return j.Workers.Count == 0 ? 0 : Math.Min(RuleAt("work", 1), (long)(Since(j.WorkSince) / 60 / Math.Max(1, RuleAt("work", 0))));
		}

		private void AddWorkJobs()
		{
			Add("autowork/get_worker", true, c => Row("workerunits", Jobs(c.Player).Workers));
			Add("autowork/get_reward_num", true, c => Row("rewardnum", Runs(c.Player)));
			Add("autowork/get_max_reward_num", true, c => Row("maxrewardnum", RuleAt("work", 1)));
			Add("autowork/is_autoWork_valid", true, c => Row("autoWork_valid", 1L));
			Add("autowork/check_reward", true, c =>
			{
				// Not working answers 1901, which the client takes as success; time_left is when the first run ends.
				JobState j = Jobs(c.Player);
				long runs = Runs(c.Player);
				Dictionary<string, object> r = j.Workers.Count == 0 ? Fail(1901, string.Empty) : Row();
				r["rewardflg"] = runs > 0;
				r["time_left"] = j.Workers.Count == 0 || runs > 0 ? string.Empty : After(RuleAt("work", 0) * 60 - Since(j.WorkSince));
				return r;
			});
			Add("autowork/set_worker", true, c =>
			{
				JobState j = Jobs(c.Player);
				List<Dictionary<string, object>> units = Owned(c.Player, c.Longs("workerunits"));
				if (units == null || units.Count == 0 || units.Count > 5 || j.Workers.Count > 0)
				{
					return Err(ErrTarget);
				}
				j.Workers = units.ConvertAll(it => L(it["id"]));
				j.WorkSince = Now();
				return Row();
			});
			Add("autowork/cancel_expedition", true, c =>
			{
				Jobs(c.Player).Workers.Clear();
				return Row();
			});
			Add("autowork/get_reward", true, c =>
			{
				Player p = c.Player;
				JobState j = Jobs(p);
				if (j.Workers.Count == 0)
				{
					return Err(ErrTarget);
				}
				long runs = Runs(p);
				List<long> workers = j.Workers;
				j.Workers = new List<long>();
				workers.ForEach(id => AddUnitExp(p.Unit(id), runs * RuleAt("work", 2)));
				p.User["zec"] = L(p.User["zec"]) + runs * RuleAt("work", 3);
				// The gold row counts runs: the client shows its amount times the gold a run.
				List<object> rewards = new List<object> { Row("type", 5L, "mst_id", 0L, "amount", runs, "treasure", 0L) };
				return Row("workerunits", workers, "user", p.User, "units", p.Units, "profile", Profile(p, false),
					"work_reward", new List<object> { Row("requestname", Rule("work_name"), "runcount", runs, "exp", RuleAt("work", 2), "gold", RuleAt("work", 3), "rewards", rewards) });
			});
		}
	}
}
