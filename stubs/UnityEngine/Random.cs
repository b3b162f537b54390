// Stand-in for the Unity engine: Random, a pseudo-random source.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();

		// Integers: min inclusive, max exclusive (min when the range is empty).
		public static int Range(int min, int max)
		{
			if (min == max)
				return min;
			return min < max ? min + (int)(rng.NextDouble() * ((long)max - min)) : max + 1 + (int)(rng.NextDouble() * ((long)min - max));
		}

		// Floats: both ends inclusive.
		public static float Range(float min, float max) { return min + (max - min) * (float)rng.NextDouble(); }

		[Obsolete("Use Random.Range instead")]
		public static int RandomRange(int min, int max) { return Range(min, max); }
		[Obsolete("Use Random.Range instead")]
		public static float RandomRange(float min, float max) { return Range(min, max); }
	}
}
