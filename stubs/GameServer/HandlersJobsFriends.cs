// Stand-in for the game's server: friends (search, offers and their answers, parting, helpers for a quest, profiles).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		// A player's Offerees are those they have offered friendship to; an offer waits there until answered.
		private void AddFriendJobs()
		{
			Add("friend/search", true, c =>
			{
				// list_type (FriendSearchType): 0 friends, 1 offers sent, 2 offers received, 3 candidates at random,
				// 4 the player whose id (friend code) is target_id.
				Player p = c.Player;
				long type = c.Long("list_type");
				List<Player> found = Players.All.FindAll(o => o.Name != null && o != p && (type == 0 ? p.Friends.Contains(o.Id)
					: type == 1 ? p.Offerees.Contains(o.Id) : type == 2 ? o.Offerees.Contains(p.Id) : type == 4 ? o.Id == c.Long("target_id")
					: type == 3 && !p.Friends.Contains(o.Id) && !p.Offerees.Contains(o.Id) && !o.Offerees.Contains(p.Id)));
				while (type == 3 && found.Count > 10)
				{
					found.RemoveAt(Random.Shared.Next(found.Count));
				}
				return Row("friends", found.ConvertAll(o => (object)Profile(o, false)));
			});
			Add("friend/offer", true, c =>
			{
				Player p = c.Player, o = Players.ById(c.Long("target_user_id"));
				if (o == null || o == p || p.Friends.Contains(o.Id))
				{
					return Err(o == null || o == p ? 1004 : ErrTarget);
				}
				if (p.Offerees.Contains(o.Id))
				{
					return Err(ErrOffered);
				}
				if (Full(p) || Full(o))
				{
					return Err(ErrFriendMax);
				}
				if (o.Offerees.Remove(p.Id))
				{
					// Offered to each other: friends at once.
					p.Friends.Add(o.Id);
					o.Friends.Add(p.Id);
				}
				else
				{
					p.Offerees.Add(o.Id);
				}
				return Row();
			});
			Add("friend/accept", true, c =>
			{
				// accept 1 makes both friends (the new friend comes back), 2 refuses; either ends the offer.
				Player p = c.Player, o = Players.ById(c.Long("target_user_id"));
				if (o == null || !o.Offerees.Contains(p.Id))
				{
					return Err(1004);
				}
				bool yes = c.Long("accept") == 1;
				if (yes && (Full(p) || Full(o)))
				{
					return Err(ErrFriendMax);
				}
				o.Offerees.Remove(p.Id);
				p.Offerees.Remove(o.Id);
				if (yes)
				{
					p.Friends.Add(o.Id);
					o.Friends.Add(p.Id);
				}
				return Row("friends", yes ? new List<object> { Profile(o, false) } : new List<object>());
			});
			Add("friend/cancel", true, c =>
			{
				return c.Player.Offerees.Remove(c.Long("target_user_id")) ? Row() : Err(1004);
			});
			Add("friend/discord", true, c =>
			{
				Player p = c.Player, o = Players.ById(c.Long("target_user_id"));
				if (o == null || !p.Friends.Remove(o.Id))
				{
					return Err(1004);
				}
				o.Friends.Remove(p.Id);
				return Row();
			});
			Add("friend/quest", true, c =>
			{
				// Helpers for a quest: the friends (friend_flag 1) and up to five other players (0).
				Player p = c.Player;
				List<object> rows = new List<object>();
				List<Player> others = Players.All.FindAll(o => o.Name != null && o != p && !p.Friends.Contains(o.Id));
				foreach (Player o in Players.All.FindAll(o => p.Friends.Contains(o.Id) && o.Name != null))
				{
					Dictionary<string, object> row = Profile(o, false);
					row["friend_flag"] = 1L;
					rows.Add(row);
				}
				while (others.Count > 0 && rows.Count < p.Friends.Count + 5)
				{
					Player o = others[Random.Shared.Next(others.Count)];
					others.Remove(o);
					Dictionary<string, object> row = Profile(o, false);
					row["friend_flag"] = 0L;
					rows.Add(row);
				}
				return Row("friends", rows);
			});
			Add("profile", true, c =>
			{
				Player o = Players.ById(c.Long("target_user_id"));
				if (o == null)
				{
					return Err(1004);
				}
				Dictionary<string, object> row = Profile(o, false);
				row["is_friend"] = c.Player.Friends.Contains(o.Id);
				return Row("profile", row);
			});
		}

		private bool Full(Player p)
		{
			return p.Friends.Count >= Data.Int("mst_user_level_exps", p.Level, "maxFriend");
		}
	}
}
