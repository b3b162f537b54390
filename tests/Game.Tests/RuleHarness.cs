using System;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;

// Tiny harness for the rule tests: a fresh engine and data folder, master rows, and the game's private state set as a reply would.
static class RuleHarness
{
	static string s_Folder;

	// A fresh engine and an empty data folder (the previous test's is removed).
	public static void Fresh()
	{
		EngineHost.Reset();
		if (s_Folder != null && Directory.Exists(s_Folder))
			Directory.Delete(s_Folder, true);
		s_Folder = EngineHost.DataFolder = Path.Combine(Path.GetTempPath(), "ruletests-" + Guid.NewGuid().ToString("N"));
	}

	static FieldInfo Field(Type t, string name)
	{
		for (; t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly);
			if (f != null)
				return f;
		}
		throw new MissingFieldException(name);
	}

	// Sets a field, private or inherited, of an object (or a static one when o is a Type).
	public static void Set(object o, string name, object value)
	{
		FieldInfo f = Field(o as Type ?? o.GetType(), name);
		f.SetValue(f.IsStatic ? null : o, value);
	}

	// Keeps Player's held state and puts it back on Dispose, so other tests see what they left.
	sealed class Kept : IDisposable
	{
		readonly string[] m_Names = { "m_offline", "m_user", "m_units", "m_equipments" };
		readonly object[] m_Values;
		public Kept() { m_Values = Array.ConvertAll(m_Names, n => Field(typeof(Player), n).GetValue(null)); }
		public void Dispose() { for (int i = 0; i < m_Names.Length; i++) Set(typeof(Player), m_Names[i], m_Values[i]); }
	}

	public static IDisposable KeepPlayer()
	{
		return new Kept();
	}

	// Master units and stages (rows must be sorted by id: Search is a binary search).
	public static void Units(params MstUnit.Param[] rows)
	{
		MstUnit table = ScriptableObject.CreateInstance<MstUnit>();
		table.list.AddRange(rows);
		table.list.Sort();
	}

	public static MstUnit.Param U(int id, WeaponType weapon, UnitType type = UnitType.Unit, int rarity = 3, GenderType gender = GenderType.Male)
	{
		return new MstUnit.Param { id = id, weaponType = weapon, type = type, rarity = rarity, genderType = gender };
	}

	public static void Owned(params Unit[] units)
	{
		Array.Sort(units);
		Set(typeof(Player), "m_units", units);
	}

	// Runs frames until done() or the time is up.
	public static bool Pump(Func<bool> done, float dt = 0.5f, int ms = 15000)
	{
		DateTime end = DateTime.UtcNow.AddMilliseconds(ms);
		while (!done() && DateTime.UtcNow < end)
		{
			EngineHost.Step(dt);
			Thread.Sleep(2);
		}
		return done();
	}
}
