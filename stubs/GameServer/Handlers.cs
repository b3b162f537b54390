// Stand-in for the game's server: the start flow's calls (boot check, sign-in, new player, master data).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
	public partial class Server
	{
		// require_client_*_version "min..max": any version the client's ParseVersion can hold.
		public string ClientVersions = "0.0.0..127.255.65535";

		public string Word(long id)
		{
			Dictionary<string, object> row = Data.Row("mst_error_words", id);
			return row == null ? string.Empty : (string)row["word"];
		}

		private void AddStartHandlers()
		{
			Add("boot/check", false, c =>
			{
				string api = Address + "index.php/";
				Dictionary<string, object> r = Row("maintenance", MaintenanceMessage != null, "maintenance_message", MaintenanceMessage ?? string.Empty,
					"require_client_version", ClientVersions, "require_client_android_version", ClientVersions, "require_client_ios_version", ClientVersions,
					"ios_download_url", Address, "android_download_url", Address, "current_api_server", api, "current_assets_url", Address,
					"next_api_server", api, "next_assets_url", Address, "jobs_flag", "0", "maintenance_id", (long)MaintenanceId, "continue_id", 1L);
				foreach (string flag in new[] { "customer_review", "customer_reward", "friend_invite", "serial", "melrator_sns", "tutorial_shortcut" })
				{
					r[flag + "_ios"] = 0L;
					r[flag + "_android"] = 0L;
				}
				return r;
			});
			Add("auth/request_token", false, c =>
			{
				string token = c.Str("melratorRequestToken");
				return Row("melrator_token", string.IsNullOrEmpty(token) ? "(error)" : Hex(MD5.HashData(Encoding.UTF8.GetBytes(c.Str("melratorUid") + ":" + token))));
			});
			Add("auth/pastlogin", false, c =>
			{
				string uid = c.Str("melratorUid");
				List<object> accounts = new List<object>();
				foreach (Player p in Players.All)
				{
					if (p.Name != null && !string.IsNullOrEmpty(uid) && p.MelratorUid == uid)
					{
						accounts.Add(Row("user_id", p.Id, "name", p.Name, "logged_in_at", p.LoggedInAt ?? ZeroTime, "aid", p.Aid, "skey", p.Skey));
					}
				}
				return accounts.Count == 0 ? Fail(9, "アカウントがありません。") : Row("account_list", accounts);
			});
			Add("auth/nologin", false, c =>
			{
				Player p = Players.Add();
				p.MelratorUid = c.Str("melratorUid");
				p.LoggedInAt = Now();
				p.LastActivity = 1;
				c.Cookie = p.Aid;
				return Row("aid", p.Aid, "skey", p.Skey, "logged_in_at", p.LoggedInAt, "last_activity", (long)p.LastActivity);
			});
			Add("auth/signup", false, c =>
			{
				string name = (c.Str("name") ?? string.Empty).Trim();
				if (name.Length == 0)
				{
					return Fail(1001, Word(1001));
				}
				Player p = Players.Add();
				p.Name = name;
				p.Gender = c.Long("gender");
				p.MelratorUid = c.Str("melratorUid");
				NewPlayer(p);
				return Row("aid", p.Aid, "skey", p.Skey);
			});
			Add("auth/login", false, c =>
			{
				Player p = Players.ByAid(c.Str("aid"));
				if (p == null || p.Name == null)
				{
					throw new ProtocolException(3);
				}
				p.LoggedInAt = Now();
				p.SessionToken = Hex(RandomNumberGenerator.GetBytes(16));
				p.LastActivity = 1;
				p.User["logged_in_at"] = p.LoggedInAt;
				c.Cookie = p.Aid;
				return Row("name", p.Name, "cuid", p.Id, "session_token", p.SessionToken, "logged_in_at", p.LoggedInAt, "last_activity", (long)p.LastActivity);
			});
			Add("session/check", true, c => Row("message", string.Empty));
			Add("master/startup", true, c => Row("data_dl_url", Address + MasterData.FilePath, "data_dl_key", Convert.ToBase64String(Data.Key)));
			Add("master/download", true, c =>
			{
				Dictionary<string, object> r = Row();
				foreach (KeyValuePair<string, List<Dictionary<string, object>>> table in Data.Tables)
				{
					r[table.Key] = table.Value;
				}
				return r;
			});
		}

		// What a new player starts with: data/newplayer.json (user defaults, units per gender, items, open stages).
		private void NewPlayer(Player p)
		{
			Dictionary<string, object> start = (Dictionary<string, object>)Data.File("newplayer");
			string now = Now();
			p.User = new Dictionary<string, object>((Dictionary<string, object>)start["user"]);
			long maxAp = Data.Int("mst_user_level_exps", 1, "maxActivePoint");
			foreach (KeyValuePair<string, object> kv in Row("id", p.Id, "name", p.Name, "level", 1L, "exp", 0L, "active_point", maxAp, "last_active_point_at", now,
				"max_active_point", maxAp, "leader_unit_id", 0L, "fairy_unit_id", 0L, "additional_unit", 0L, "additional_equipment", 0L,
				"update_mission_cleared_at", now, "past_ranking", 0L, "logged_in_at", now))
			{
				p.User[kv.Key] = kv.Value;
			}
			object units;
			if (((Dictionary<string, object>)start["units"]).TryGetValue(p.Gender.ToString(), out units))
			{
				foreach (object mstId in (List<object>)units)
				{
					Dictionary<string, object> unit = p.AddUnit(Data, L(mstId), 1);
					if (L(p.User["leader_unit_id"]) == 0)
					{
						p.User["leader_unit_id"] = unit["id"];
					}
				}
			}
			foreach (object it in (List<object>)start["items"])
			{
				Dictionary<string, object> item = (Dictionary<string, object>)it;
				p.Grant(Data, 1, L(item["mst_item_id"]), L(item["amount"]));
			}
			foreach (object stage in (List<object>)start["quests"])
			{
				p.Quests.Add(Row("id", p.NewId(), "mst_id", L(stage), "event_flag", 0L, "normal_status", 1L, "hard_status", 0L, "veryhard_status", 0L,
					"cleared", false, "stage_signal", Data.Int("mst_stages", L(stage), "stageSignal"), "last_start_at", ZeroTime, "restart_at", ZeroTime));
			}
		}
	}
}
