// Stand-in for the game's server: the home menu's jobs, their per-player state and the helpers they share.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameServer
{
	// What a player's jobs hold beyond the start-flow state.
	public class JobState
	{
		public List<Dictionary<string, object>> Presents = new List<Dictionary<string, object>>();
		public HashSet<long> Missions = new HashSet<long>();		// missions whose reward was taken
		public HashSet<long> Collected = new HashSet<long>();		// unit master ids ever owned
		public HashSet<string> Serials = new HashSet<string>();
		public Dictionary<long, long> Exchanged = new Dictionary<long, long>();	// exchange row -> sets taken
		public Battle Battle;
		public List<long> Workers = new List<long>();
		public string WorkSince;
		public Dictionary<long, long> EventPoints = new Dictionary<long, long>();
		public Dictionary<long, long[]> EventAp = new Dictionary<long, long[]>();	// event -> {points, seconds of JST when set}
		public Dictionary<long, long> Captured = new Dictionary<long, long>();	// capture quest id -> 1 held
		public Dictionary<long, long> Challenges = new Dictionary<long, long>();
		public Dictionary<long, List<Dictionary<string, object>>> Opponents = new Dictionary<long, List<Dictionary<string, object>>>();	// event (0: matching) -> list
		public long[] Daily = new long[3], Weekly = new long[3];	// win, lose, keep_win
		public long KeepWin;	// event battles won in a row
		public string BattleDay = string.Empty, BattleWeek = string.Empty;
		public long InvitedBy, Invites, Review;
		public long[] VsParty = new long[0];
	}

	// A battle started and not yet finished.
	public class Battle
	{
		public string Kind;
		public long Code, QuestId, StageId, Difficulty, Target, RaidId, EventId, RaidOffer, RaidLv, Continues;
		public long[] Units = new long[0];
		public List<Player> Helpers = new List<Player>();
	}

	// What one job gives: the reply's Rewardlist and Reward[] rows.
	public class Gain
	{
		public long Gold, Vel, Respect;
		public List<object> Items = new List<object>(), Units = new List<object>(), Weapons = new List<object>(), Cloths = new List<object>(), Presents = new List<object>(), Rewards = new List<object>();

		public Dictionary<string, object> List()
		{
			return Server.Row("gold", Gold, "vel", Vel, "respect", Respect, "items", Items, "units", Units, "equipments", Server.Row("cloths", Cloths, "weapons", Weapons), "presents", Presents);
		}
	}

	public partial class Server
	{
		// Error words this server answers with (rows of data/mst_error_words.json).
		public const long ErrOffered = 102, ErrProtected = 411, ErrZec = 1101, ErrVel = 1102, ErrItem = 1103, ErrAp = 1104, ErrTarget = 1105,
			ErrFull = 1106, ErrLimit = 1107, ErrFriendMax = 1108, ErrSerial = 1109, ErrNotYet = 1110, ErrClosed = 1111, ErrBattle = 1112;

		private void AddJobHandlers()
		{
			AddUnitJobs();
			AddEquipmentJobs();
			AddShopJobs();
			AddQuestJobs();
			AddEventJobs();
			AddFriendJobs();
			AddPresentJobs();
		}

		private Dictionary<string, object> Err(long code)
		{
			return Fail(code, Word(code));
		}

		// The player's job state; a named player starts with the presents of data/jobs.json.
		public JobState Jobs(Player p)
		{
			if (p.Jobs == null)
			{
				p.Jobs = new JobState();
				foreach (object it in List(Rule("new_presents")))
				{
					Present(p, L(Map(it)["type"]), L(Map(it)["mst_id"]), L(Map(it)["amount"]), "はじめてのプレゼント");
				}
			}
			return p.Jobs;
		}

		// data/jobs.json: rules, reward groups, gacha pools, exchange rows, serials, party skills, event rewards.
		public object Job(string key)
		{
			return Map(Data.File("jobs")).GetValueOrDefault(key);
		}

		public object Rule(string key)
		{
			return Map(Job("rules")).GetValueOrDefault(key);
		}

		public long RuleAt(string key, int i)
		{
			List<object> list = List(Rule(key));
			return i < list.Count ? L(list[i]) : 0;
		}

		public static List<object> List(object v)
		{
			return v as List<object> ?? new List<object>();
		}

		public static Dictionary<string, object> Map(object v)
		{
			return v as Dictionary<string, object> ?? new Dictionary<string, object>();
		}

		// ---- time (server time is JST, "yyyy-MM-dd HH:mm:ss") ----

		public static DateTime Jst()
		{
			return DateTime.UtcNow.AddHours(9);
		}

		public static double Since(object at)
		{
			DateTime t;
			return at is string s && DateTime.TryParseExact(s, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out t) ? (Jst() - t).TotalSeconds : 0;
		}

		public static string After(double seconds)
		{
			return Jst().AddSeconds(seconds).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		public static bool InPeriod(object start, object end)
		{
			return Since(start) >= 0 && (!(end is string e) || e.StartsWith("0000", StringComparison.Ordinal) || Since(end) < 0);
		}

		// ---- action points, HP, levels ----

		// Action points as the client counts them: one back per interval, up to the maximum.
		public long Ap(Player p)
		{
			Dictionary<string, object> u = p.User;
			long ap = L(u["active_point"]), max = L(u["max_active_point"]);
			double step = Math.Max(1, Convert.ToDouble(u["active_point_recover_interval"], CultureInfo.InvariantCulture));
			return ap >= max ? ap : Math.Min(max, ap + (long)(Since(u["last_active_point_at"]) / step));
		}

		public void SetAp(Player p, long ap)
		{
			p.User["active_point"] = ap;
			p.User["last_active_point_at"] = Now();
		}

		// The client's LerpByLevel over a unit's hp..maxHp up to its rarity's limitBreak level.
		public long MaxHp(Dictionary<string, object> unit)
		{
			long mst = L(unit["mst_id"]);
			long top = L(UnitLevelRow(mst).GetValueOrDefault("limitBreak", 1L)), min = Data.Int("mst_units", mst, "hp"), max = Data.Int("mst_units", mst, "maxHp");
			long level = Math.Max(1, Math.Min(L(unit["level"]), top));
			return top <= 1 ? min : (max - min) * (level - 1) / (top - 1) + min;
		}

		public long Hp(Player p, Dictionary<string, object> unit)
		{
			double step = Math.Max(0.001, Convert.ToDouble(p.User["unit_hp_recover_interval"], CultureInfo.InvariantCulture));
			return Math.Max(0, Math.Min(MaxHp(unit), L(unit["hp"]) + (long)(Since(unit["last_hp_at"]) / step)));
		}

		public void SetHp(Dictionary<string, object> unit, long hp)
		{
			unit["hp"] = Math.Max(0, Math.Min(hp, MaxHp(unit)));
			unit["last_hp_at"] = Now();
		}

		// The highest level of a *_level_exps table whose total exp is reached, at most cap.
		public long LevelOf(string table, long exp, long cap)
		{
			long level = 1;
			foreach (Dictionary<string, object> row in Data.Table(table))
			{
				if (L(row["exp"]) <= exp && L(row["level"]) > level)
				{
					level = L(row["level"]);
				}
			}
			return Math.Max(1, Math.Min(level, cap));
		}

		public Dictionary<string, object> UnitLevelRow(long mst)
		{
			return Data.Table("mst_unit_levels").Find(it => L(it["rarity"]) == Data.Int("mst_units", mst, "rarity")) ?? new Dictionary<string, object>();
		}

		public long UnitCap(Dictionary<string, object> unit)
		{
			return Math.Max(1, L(UnitLevelRow(L(unit["mst_id"])).GetValueOrDefault("maxLevel", 1L)) + L(unit["additional_level"]));
		}

		public void AddUnitExp(Dictionary<string, object> unit, long exp)
		{
			unit["exp"] = L(unit["exp"]) + exp;
			unit["level"] = LevelOf("mst_unit_level_exps", L(unit["exp"]), UnitCap(unit));
		}

		// User exp; a new level raises the action point maximum and fills the points.
		public void AddUserExp(Player p, long exp)
		{
			long before = p.Level;
			p.User["exp"] = L(p.User["exp"]) + exp;
			p.User["level"] = LevelOf("mst_user_level_exps", L(p.User["exp"]), long.MaxValue);
			if (p.Level > before)
			{
				p.User["max_active_point"] = Math.Max(L(p.User["max_active_point"]), Data.Int("mst_user_level_exps", p.Level, "maxActivePoint"));
				SetAp(p, Math.Max(Ap(p), L(p.User["max_active_point"])));
			}
		}

		public long UnitRoom(Player p)
		{
			return Data.Int("mst_user_level_exps", p.Level, "maxUnit") + L(p.User["additional_unit"]) - p.Units.Count;
		}

		public long EquipRoom(Player p)
		{
			return Data.Int("mst_user_level_exps", p.Level, "maxEquipment") + L(p.User["additional_equipment"]) - p.Weapons.Count - p.Cloths.Count;
		}

		// ---- things owned ----

		public static Dictionary<string, object> Equipments(Player p)
		{
			return Row("cloths", p.Cloths, "weapons", p.Weapons);
		}

		public static Dictionary<string, object> Gear(Player p, long id)
		{
			return p.Weapons.Find(it => L(it["id"]) == id) ?? p.Cloths.Find(it => L(it["id"]) == id);
		}

		// Takes equipment off its unit (a weapon leaves 0, a cloth leaves the list).
		public static void TakeOff(Player p, Dictionary<string, object> gear)
		{
			Dictionary<string, object> unit = p.Unit(L(gear["unit_id"]));
			if (unit != null)
			{
				if (L(unit["weapon"]) == L(gear["id"]))
				{
					unit["weapon"] = 0L;
				}
				((List<object>)unit["cloths"]).RemoveAll(it => L(it) == L(gear["id"]));
			}
			gear["unit_id"] = 0L;
		}

		public static void RemoveGear(Player p, Dictionary<string, object> gear)
		{
			TakeOff(p, gear);
			p.Weapons.Remove(gear);
			p.Cloths.Remove(gear);
		}

		// Removes units; what they wore stays, taken off.
		public static void RemoveUnits(Player p, List<Dictionary<string, object>> units)
		{
			foreach (Dictionary<string, object> unit in units)
			{
				foreach (Dictionary<string, object> gear in p.Weapons.FindAll(it => L(it["unit_id"]) == L(unit["id"])))
				{
					gear["unit_id"] = 0L;
				}
				foreach (Dictionary<string, object> gear in p.Cloths.FindAll(it => L(it["unit_id"]) == L(unit["id"])))
				{
					gear["unit_id"] = 0L;
				}
				p.Units.Remove(unit);
			}
			if (p.Jobs != null)
			{
				p.Jobs.Workers.RemoveAll(id => p.Unit(id) == null);
			}
		}

		public static long Count(Player p, long mstItem)
		{
			Dictionary<string, object> item = p.Items.Find(it => L(it["mst_item_id"]) == mstItem);
			return item == null ? 0 : L(item["amount"]);
		}

		public static bool Take(Player p, long mstItem, long amount)
		{
			Dictionary<string, object> item = p.Items.Find(it => L(it["mst_item_id"]) == mstItem);
			if (amount < 0 || (amount > 0 && (item == null || L(item["amount"]) < amount)))
			{
				return false;
			}
			if (item != null)
			{
				item["amount"] = L(item["amount"]) - amount;
				if (L(item["amount"]) == 0)
				{
					p.Items.Remove(item);
				}
			}
			return true;
		}

		// Pays for a job with CurrencyType use (1 item, 2 vel, 3 ticket item 100000); 0 or an error word.
		public long Pay(Player p, long use, long item, long vel)
		{
			if (use == 2)
			{
				if (L(p.User["vel"]) < vel)
				{
					return ErrVel;
				}
				p.User["vel"] = L(p.User["vel"]) - vel;
				return 0;
			}
			return use == 1 || use == 3 ? (Take(p, use == 3 ? 100000 : item, 1) ? 0 : ErrItem) : ErrTarget;
		}

		private static string Table(long type)
		{
			return type == 1 ? "mst_items" : type == 2 ? "mst_units" : type == 3 ? "mst_weapons" : type == 4 ? "mst_avatars" : string.Empty;
		}

		public string NameOf(long type, long id)
		{
			Dictionary<string, object> row = type == 5 ? null : Data.Row(Table(type), id);
			return type == 5 ? "ゼル" : row == null ? string.Empty : (string)row["name"];
		}

		public long RarityOf(long type, long id)
		{
			return type == 5 ? 1 : Data.Int(Table(type), id, "rarity");
		}

		// Gives a reward (RewardType 1 item, 2 unit, 3 weapon, 4 avatar, 5 gold) into g; items whose
		// subType is vel, respect or gold raise those balances. A unit or equipment with no room goes to
		// the presents when overflow, else nothing is given and false returned.
		public bool Give(Player p, long type, long id, long amount, Gain g, bool overflow, string title = "報酬")
		{
			long sub = type == 1 ? Data.Int("mst_items", id, "subType") : 0;
			if ((type == 2 && UnitRoom(p) < amount) || ((type == 3 || type == 4) && EquipRoom(p) < amount))
			{
				if (overflow)
				{
					g.Presents.Add(Present(p, type, id, amount, title));
				}
				return overflow;
			}
			g.Rewards.Add(Row("type", type, "mst_id", id, "amount", amount, "treasure", 0L));
			if (type == 5 || (type == 1 && sub == 3))
			{
				p.User["zec"] = L(p.User["zec"]) + amount;
				g.Gold += amount;
			}
			else if (type == 1 && (sub == 1 || sub == 2))
			{
				string key = sub == 1 ? "vel" : "respect_point";
				p.User[key] = L(p.User[key]) + amount;
				g.Vel += sub == 1 ? amount : 0;
				g.Respect += sub == 2 ? amount : 0;
			}
			else if (type == 1)
			{
				p.Grant(Data, 1, id, amount);
				g.Items.Add(Row("id", p.Items.Find(it => L(it["mst_item_id"]) == id)["id"], "mst_item_id", id, "amount", amount));
			}
			for (long i = 0; i < amount && type >= 2 && type <= 4; i++)
			{
				if (type == 2)
				{
					// With what the new unit wears.
					Dictionary<string, object> unit = p.AddUnit(Data, id, 0);
					g.Units.Add(unit);
					p.Weapons.FindAll(it => L(it["unit_id"]) == L(unit["id"])).ForEach(g.Weapons.Add);
					p.Cloths.FindAll(it => L(it["unit_id"]) == L(unit["id"])).ForEach(g.Cloths.Add);
					Jobs(p).Collected.Add(id);
				}
				else
				{
					List<Dictionary<string, object>> list = type == 3 ? p.Weapons : p.Cloths;
					long gid = p.AddEquipment(list, id, 0);
					(type == 3 ? g.Weapons : g.Cloths).Add(list.Find(it => L(it["id"]) == gid));
				}
			}
			return true;
		}

		// Gives every row of a reward group (data/jobs.json reward_groups: type, mst_id, amount, rate in %).
		public void GiveGroup(Player p, long group, Gain g, bool overflow, string title = "報酬")
		{
			foreach (object it in List(Map(Job("reward_groups")).GetValueOrDefault(group.ToString())))
			{
				Dictionary<string, object> r = (Dictionary<string, object>)it;
				if (Random.Shared.Next(100) < L(r.GetValueOrDefault("rate", 100L)))
				{
					Give(p, L(r["type"]), L(r["mst_id"]), L(r["amount"]), g, overflow, title);
				}
			}
		}

		public Dictionary<string, object> Present(Player p, long type, long id, long amount, string title)
		{
			Dictionary<string, object> present = Row("id", p.NewId(), "target_id", id, "type_id", type, "amount", amount, "title", title,
				"body", NameOf(type, id) + " x" + amount, "name", NameOf(type, id), "end_at", After(86400 * Math.Max(1, L(Rule("present_days")))), "date", Now());
			Jobs(p).Presents.Add(present);
			return present;
		}
	}
}
