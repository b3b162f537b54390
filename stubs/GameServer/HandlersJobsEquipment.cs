// Stand-in for the game's server: the equipment jobs (equip, protect, sale, enhance).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		private void AddEquipmentJobs()
		{
			Add("equipment/equip", true, c =>
			{
				// Each row is a unit's whole outfit: what it wore comes off, what another unit wore is taken from it.
				Player p = c.Player;
				List<object> done = new List<object>();
				foreach (Dictionary<string, object> row in Objects(c, "equipment_list"))
				{
					Dictionary<string, object> unit = p.Unit(L(row.GetValueOrDefault("unit_id")));
					List<Dictionary<string, object>> gears = new List<Dictionary<string, object>>();
					foreach (object id in List(row.GetValueOrDefault("equipment_ids")))
					{
						Dictionary<string, object> gear = Gear(p, L(id));
						if (gear == null || gears.Contains(gear) || (p.Weapons.Contains(gear) && gears.Exists(p.Weapons.Contains)))
						{
							return Err(ErrTarget);
						}
						gears.Add(gear);
					}
					if (unit == null)
					{
						return Err(ErrTarget);
					}
					List<Dictionary<string, object>> worn = p.Weapons.FindAll(it => L(it["unit_id"]) == L(unit["id"]));
					worn.AddRange(p.Cloths.FindAll(it => L(it["unit_id"]) == L(unit["id"])));
					worn.ForEach(it => TakeOff(p, it));
					unit["weapon"] = 0L;
					unit["cloths"] = new List<object>();
					List<object> ids = new List<object>();
					foreach (Dictionary<string, object> gear in gears)
					{
						TakeOff(p, gear);
						gear["unit_id"] = unit["id"];
						if (p.Weapons.Contains(gear))
						{
							unit["weapon"] = gear["id"];
						}
						else
						{
							((List<object>)unit["cloths"]).Add(gear["id"]);
						}
						ids.Add(gear["id"]);
					}
					done.Add(Row("unit_id", unit["id"], "equipment_ids", ids));
				}
				return Row("equipment_list", done);
			});
			Add("equipment/protect", true, c =>
			{
				foreach (Dictionary<string, object> it in Objects(c, "equipments"))
				{
					Dictionary<string, object> gear = Gear(c.Player, L(it.GetValueOrDefault("id")));
					if (gear == null)
					{
						return Err(ErrTarget);
					}
					gear["protect"] = L(it.GetValueOrDefault("protect")) != 0 ? 1L : 0L;
				}
				return Row("equipments", Equipments(c.Player));
			});
			Add("equipment/sale", true, c =>
			{
				// Price: the master selling prices; what a unit wore comes off it.
				Player p = c.Player;
				List<Dictionary<string, object>> gears = Gears(p, c.Longs("equipment_ids"));
				if (gears == null || gears.Count == 0)
				{
					return Err(ErrTarget);
				}
				if (gears.Exists(it => L(it["protect"]) != 0))
				{
					return Err(ErrProtected);
				}
				long price = 0;
				gears.ForEach(it => price += Data.Int(p.Weapons.Contains(it) ? "mst_weapons" : "mst_avatars", L(it["mst_id"]), "sellingPrice"));
				gears.ForEach(it => RemoveGear(p, it));
				p.User["zec"] = L(p.User["zec"]) + price;
				return Row("sale_zec", price, "user", p.User, "equipments", Equipments(p));
			});
			Add("fusion_equipment/check", true, c => GearFusion(c, false));
			Add("fusion_equipment/start", true, c => GearFusion(c, true));
		}

		// The equipment of ids, or null when one is not the player's (or given twice).
		public static List<Dictionary<string, object>> Gears(Player p, long[] ids)
		{
			List<Dictionary<string, object>> gears = new List<Dictionary<string, object>>();
			foreach (long id in ids)
			{
				Dictionary<string, object> gear = Gear(p, id);
				if (gear == null || gears.Contains(gear))
				{
					return null;
				}
				gears.Add(gear);
			}
			return gears;
		}

		// Enhance: the materials' exp raises the base's level (mst_equipment_level_exps) up to its rarity's maxLevel.
		private Dictionary<string, object> GearFusion(Call c, bool start)
		{
			Player p = c.Player;
			Dictionary<string, object> gear = Gear(p, c.Long("base_id"));
			List<Dictionary<string, object>> gears = Gears(p, c.Longs("fusion_ids"));
			if (gear == null || gears == null || gears.Count == 0 || gears.Contains(gear) || gears.Exists(it => L(it["protect"]) != 0))
			{
				return Err(ErrTarget);
			}
			bool weapon = p.Weapons.Contains(gear);
			long rarity = Data.Int(weapon ? "mst_weapons" : "mst_avatars", L(gear["mst_id"]), "rarity");
			Dictionary<string, object> lv = Data.Table("mst_equipment_levels").Find(it => L(it["rarity"]) == rarity) ?? new Dictionary<string, object>();
			long exp = L(gear["exp"]), zec = 50 * gears.Count;
			gears.ForEach(it => exp += GearExp(p, it));
			long level = LevelOf("mst_equipment_level_exps", exp, Math.Max(1, L(lv.GetValueOrDefault("maxLevel", 1L))));
			if (L(p.User["zec"]) < zec)
			{
				return Err(ErrZec);
			}
			if (start)
			{
				gears.ForEach(it => RemoveGear(p, it));
				gear["exp"] = exp;
				gear["level"] = level;
				p.User["zec"] = L(p.User["zec"]) - zec;
			}
			return Row("equipment", Row("id", gear["id"], "type", weapon ? 3L : 4L, "target_id", gear["mst_id"], "level", level, "exp", exp),
				"fusion_ids", new List<object>(Array.ConvertAll(c.Longs("fusion_ids"), it => (object)it)), "use_zec", zec, "success", 1L);
		}
	}
}
