// Stand-in for the Unity engine: Coroutine and the yield instructions (WaitForSeconds, WaitForEndOfFrame), with the scheduler that resumes them each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Runs coroutines by hand. Start steps a routine at once to its first yield, and nested
	/// enumerators go on a per-coroutine stack. Each frame phase passed to Run resumes only those
	/// coroutines whose wait is met. Invokes calls named methods by reflection once Time.time
	/// reaches their due time, and reschedules repeating ones by their rate. Stopped or finished
	/// entries are only flagged, then dropped at the end of the next Run.
	/// </summary>
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Root;
		internal string m_Method;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal float m_Until;
		internal int m_Frame, m_Phase;
		internal bool m_Done;
	}

	// The scheduler. A wait resumes at the first matching phase after the yield.
	internal static class Coroutines
	{
		internal const int PStart = 0, PFixed = 1, PUpdate = 2, PResume = 3, PLate = 4, PEnd = 5, POut = 6;
		internal static int phase = POut;
		static readonly List<Coroutine> s_Running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour b, IEnumerator e, string method)
		{
			if (e == null)
				throw new NullReferenceException("routine is null");
			if (!b.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + b.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { m_Owner = b, m_Root = e, m_Method = method };
			c.m_Stack.Push(e);
			s_Running.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			while (!c.m_Done)
			{
				var top = c.m_Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
					c.m_Done = true;
					return;
				}
				if (c.m_Done)
					return;
				if (!more)
				{
					c.m_Stack.Pop();
					if (c.m_Stack.Count == 0)
						c.m_Done = true;
					continue;
				}
				var y = top.Current;
				if (y is IEnumerator nested)
				{
					c.m_Stack.Push(nested);
					continue;
				}
				c.m_Wait = y;
				c.m_Frame = Time.frameCount;
				c.m_Phase = phase;
				if (y is WaitForSeconds w)
					c.m_Until = Time.time + w.m_Seconds;
				return;
			}
		}

		static bool Ready(Coroutine c, int p)
		{
			if (c.m_Wait is WaitForEndOfFrame)
				return p == PEnd && (c.m_Frame < Time.frameCount || c.m_Phase < p);
			if (p != PResume || c.m_Frame >= Time.frameCount)
				return false;
			switch (c.m_Wait)
			{
				case WaitForSeconds _: return Time.time >= c.m_Until;
				case Coroutine other: return other.m_Done;
				case WWW www: return www.isDone;
				case AsyncOperation op: return op.isDone;
				default: return true;
			}
		}

		internal static void Run(int p)
		{
			phase = p;
			foreach (var c in s_Running.ToArray())
				if (!c.m_Done && Ready(c, p))
					Advance(c);
			s_Running.RemoveAll(c => c.m_Done);
		}

		internal static void Stop(MonoBehaviour b, Predicate<Coroutine> match)
		{
			foreach (var c in s_Running)
				if (ReferenceEquals(c.m_Owner, b) && match(c))
					c.m_Done = true;
		}

		internal static void Reset()
		{
			foreach (var c in s_Running)
				c.m_Done = true;
			s_Running.Clear();
			phase = POut;
		}
	}

	// Invoke / InvokeRepeating timers (scaled time).
	internal static class Invokes
	{
		sealed class Entry { public MonoBehaviour b; public string name; public float time, rate; public bool dead; }
		static readonly List<Entry> s_List = new List<Entry>();

		internal static void Add(MonoBehaviour b, string name, float time, float rate) { s_List.Add(new Entry { b = b, name = name, time = Time.time + time, rate = rate }); }
		internal static void Cancel(MonoBehaviour b, string name)
		{
			foreach (var e in s_List)
				if (ReferenceEquals(e.b, b) && (name == null || e.name == name))
					e.dead = true;
		}
		internal static void Run()
		{
			foreach (var e in s_List.ToArray())
			{
				if (e.dead || e.b.m_Destroyed)
				{
					e.dead = true;
					continue;
				}
				if (Time.time < e.time)
					continue;
				if (e.rate > 0f)
					e.time += e.rate;
				else
					e.dead = true;
				var m = Engine.FindMessage(e.b.GetType(), e.name, null);
				if (m == null)
					Debug.LogError("Trying to Invoke method: " + e.b.GetType().Name + "." + e.name + " couldn't be called.");
				else
					Engine.Call(e.b, m, null);
			}
			s_List.RemoveAll(e => e.dead);
		}
		internal static void Reset() { s_List.Clear(); }
	}
}
