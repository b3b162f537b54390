// Stand-in for the game's server: the presents (list, receive) and the missions (list, reward).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		public const int PresentsPerPage = 20;

		// One page (from 0) of the unexpired presents of the categories (RewardType 1-4) and rarities given, by date.
		private Dictionary<string, object> PresentPage(Call c, Dictionary<string, object> r)
		{
			JobState j = Jobs(c.Player);
			j.Presents.RemoveAll(it => Since(it["end_at"]) >= 0);
			long[] categories = c.Longs("category"), rarities = c.Longs("rarity");
			List<Dictionary<string, object>> list = j.Presents.FindAll(it => (categories.Length == 0 || Array.IndexOf(categories, L(it["type_id"])) >= 0)
				&& (rarities.Length == 0 || Array.IndexOf(rarities, RarityOf(L(it["type_id"]), L(it["target_id"]))) >= 0));
			if (c.Long("sort") == 1)
			{
				list.Reverse();
			}
			int from = (int)Math.Max(0, c.Long("page")) * PresentsPerPage;
			r["presents"] = list.GetRange(Math.Min(from, list.Count), Math.Max(0, Math.Min(PresentsPerPage, list.Count - from)));
			r["count"] = (long)list.Count;
			r["perpage"] = (long)PresentsPerPage;
			return r;
		}

		// A mission's progress in %: category 1 clear stage param1, 2 user level, 3 units owned, 4 friends; threshold reached is 100.
		private long Progress(Player p, Dictionary<string, object> m)
		{
			long kind = L(m["category"]), target = Math.Max(1, L(m["threshold"]));
			long value = kind == 1 ? p.Quests.FindAll(it => L(it["mst_id"]) == L(m["param1"]) && it["cleared"] is bool b && b).Count
				: kind == 2 ? p.Level : kind == 3 ? p.Units.Count : kind == 4 ? p.Friends.Count : 0;
			return Math.Min(100, value * 100 / target);
		}

		private List<object> Missions(Player p)
		{
			List<object> rows = new List<object>();
			foreach (Dictionary<string, object> m in Data.Table("mst_missions"))
			{
				if (!Jobs(p).Missions.Contains(L(m["id"])) && InPeriod(m["startAt"], m["endAt"]))
				{
					long progress = Progress(p, m);
					rows.Add(Row("mid", m["id"], "progress", progress, "clear", progress >= 100 ? 1L : 0L, "end_at", m["endAt"], "event_type", m["eventType"], "rank", m["rank"], "new_flag", 0L));
				}
			}
			return rows;
		}

		private void AddPresentJobs()
		{
			Add("present", true, c => PresentPage(c, Row()));
			Add("present/receive", true, c =>
			{
				// Each present into the player's things; a unit or equipment with no room stays, rejected.
				Player p = c.Player;
				JobState j = Jobs(p);
				List<object> taken = new List<object>(), rejected = new List<object>();
				foreach (long id in c.Longs("ids"))
				{
					Dictionary<string, object> present = j.Presents.Find(it => L(it["id"]) == id);
					if (present != null && Since(present["end_at"]) < 0 && Give(p, L(present["type_id"]), L(present["target_id"]), L(present["amount"]), new Gain(), false))
					{
						j.Presents.Remove(present);
						taken.Add(id);
					}
					else
					{
						rejected.Add(id);
					}
				}
				return PresentPage(c, Row("receive_ids", taken, "reject_ids", rejected));
			});
			Add("mission", true, c => Row("mission", Missions(c.Player)));
			Add("mission/clear", true, c =>
			{
				// A reached mission's reward group (rewardid), once.
				Player p = c.Player;
				Dictionary<string, object> m = Data.Row("mst_missions", c.Long("mid"));
				if (m == null || Jobs(p).Missions.Contains(L(m["id"])) || Progress(p, m) < 100)
				{
					return Err(ErrNotYet);
				}
				Jobs(p).Missions.Add(L(m["id"]));
				Gain g = new Gain();
				GiveGroup(p, L(m["rewardid"]), g, true, "ミッション報酬");
				return Row("mission", Missions(p), "reward", g.List());
			});
		}
	}
}
