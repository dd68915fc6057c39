// Stand-in for UnityEngine.Random: seedable xorshift128 generator with Unity's range rules.
// Unity seeds it from the clock at start; here it starts from a fixed seed so runs repeat.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static uint s_x, s_y, s_z, s_w;

		static Random() { InitState(0); }

		public static void InitState(int seed)
		{
			s_x = (uint)seed;
			s_y = s_x * 1812433253u + 1u;
			s_z = s_y * 1812433253u + 1u;
			s_w = s_z * 1812433253u + 1u;
		}

		static uint Next()
		{
			uint t = s_x ^ (s_x << 11);
			s_x = s_y; s_y = s_z; s_z = s_w;
			s_w = s_w ^ (s_w >> 19) ^ t ^ (t >> 8);
			return s_w;
		}

		// 0..1, both ends included.
		public static float value { get { return (Next() & 0x7FFFFFu) / 8388607f; } }

		// min..max, both ends included.
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// min..max-1 (max excluded); min when they are equal; max+1..min when max is below min.
		public static int Range(int min, int max)
		{
			if (min < max) return (int)(min + Next() % (uint)((long)max - min));
			if (min > max) return (int)(min - Next() % (uint)((long)min - max));
			return min;
		}
	}
}
