// Stand-in for the game's server: the players it holds in memory and what they own.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace GameServer
{
	// One account (a guest from auth/nologin has no name). Owned things are rows keyed as the client's reply classes.
	public class Player
	{
		public long Id;
		public string Name;
		public long Gender;
		public string Aid;
		public string Skey;
		public string LoggedInAt;
		public string SessionToken;
		public string MelratorUid;
		public int LastActivity;
		public string LastBonusAt;
		public long BonusDays;
		public long TutorialProgress;
		public string SaveHash = string.Empty;
		public Dictionary<string, object> User = new Dictionary<string, object>();
		public List<Dictionary<string, object>> Units = new List<Dictionary<string, object>>();
		public List<Dictionary<string, object>> Weapons = new List<Dictionary<string, object>>();
		public List<Dictionary<string, object>> Cloths = new List<Dictionary<string, object>>();
		public List<Dictionary<string, object>> Items = new List<Dictionary<string, object>>();
		public List<Dictionary<string, object>> Quests = new List<Dictionary<string, object>>();
		public List<long> Friends = new List<long>();
		public List<long> Offerees = new List<long>();
		// What the home menu's jobs hold (HandlersJobs.cs), made on first use.
		public JobState Jobs;
		// Posts on this player's board, newest first.
		public List<Dictionary<string, object>> Board = new List<Dictionary<string, object>>();
		private static long s_NextId = 1000;

		// The packet key: the first 16 chars of lowercase hex MD5(aid + skey + logged_in_at), as UTF-8 bytes.
		public byte[] Key
		{
			get { return Encoding.UTF8.GetBytes(Server.Hex(MD5.HashData(Encoding.UTF8.GetBytes(Aid + Skey + LoggedInAt))).Substring(0, 16)); }
		}

		// Ids of owned things (units, equipment, items, quests), unique on the server.
		public long NewId()
		{
			return Interlocked.Increment(ref s_NextId);
		}

		public long Level
		{
			get { return Server.L(User["level"]); }
		}

		public Dictionary<string, object> Unit(long id)
		{
			return Units.Find(it => Server.L(it["id"]) == id);
		}

		// A new unit at level 1 and full HP, with its master weapon and default outfit equipped.
		public Dictionary<string, object> AddUnit(MasterData data, long mstId, long partyId)
		{
			string now = Server.Now();
			long id = NewId();
			Dictionary<string, object> unit = Server.Row("id", id, "mst_id", mstId, "level", 1L, "additional_level", 0L, "exp", 0L,
				"hp", data.Int("mst_units", mstId, "hp"), "last_hp_at", now, "tiredness", 0L, "protect", 0L, "last_tiredness_at", now,
				"party_id", partyId, "weapon", 0L, "cloths", new List<object>());
			Units.Add(unit);
			long weapon = data.Int("mst_units", mstId, "weapon");
			if (weapon != 0)
			{
				unit["weapon"] = AddEquipment(Weapons, weapon, id);
			}
			foreach (string part in new[] { "head", "upper", "downer" })
			{
				long avatar = data.Int("mst_default_avatars", mstId, part);
				if (avatar != 0)
				{
					((List<object>)unit["cloths"]).Add(AddEquipment(Cloths, avatar, id));
				}
			}
			return unit;
		}

		public long AddEquipment(List<Dictionary<string, object>> list, long mstId, long unitId)
		{
			long id = NewId();
			list.Add(Server.Row("id", id, "mst_id", mstId, "level", 1L, "exp", 0L, "unit_id", unitId, "protect", 0L));
			return id;
		}

		// Gives a reward (RewardType: 1 item, 2 unit, 3 weapon, 4 avatar, 5 gold).
		public void Grant(MasterData data, long type, long target, long amount)
		{
			switch (type)
			{
				case 1:
					Dictionary<string, object> item = Items.Find(it => Server.L(it["mst_item_id"]) == target);
					if (item == null)
					{
						Items.Add(Server.Row("id", NewId(), "mst_item_id", target, "amount", amount));
					}
					else
					{
						item["amount"] = Server.L(item["amount"]) + amount;
					}
					break;
				case 2:
					for (long i = 0; i < amount; i++)
					{
						AddUnit(data, target, 0);
					}
					break;
				case 3:
				case 4:
					for (long i = 0; i < amount; i++)
					{
						AddEquipment(type == 3 ? Weapons : Cloths, target, 0);
					}
					break;
				case 5:
					User["zec"] = Server.L(User["zec"]) + amount;
					break;
			}
		}
	}

	public class Players
	{
		public readonly List<Player> All = new List<Player>();
		private long m_NextUserId = 100001;

		public Player ByAid(string aid)
		{
			return aid == null ? null : All.Find(it => it.Aid == aid);
		}

		public Player ById(long id)
		{
			return All.Find(it => it.Id == id && it.Name != null);
		}

		// A new account with a random auth id and salt key.
		public Player Add()
		{
			Player player = new Player { Id = m_NextUserId++, Aid = Server.Hex(RandomNumberGenerator.GetBytes(16)), Skey = Server.Hex(RandomNumberGenerator.GetBytes(16)) };
			All.Add(player);
			return player;
		}
	}
}
