// Stand-in for UnityEngine's Random: a seeded xorshift128 generator, so a given seed repeats its sequence.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static uint x, y, z, w;
		static int _seed;
		static Random() { InitState(0); }

		public static void InitState(int s)
		{
			_seed = s;
			x = (uint)s; y = x * 1812433253u + 1u; z = y * 1812433253u + 1u; w = z * 1812433253u + 1u;
		}

		public static int seed { get => _seed; set => InitState(value); }

		static uint Next()
		{
			uint t = x ^ (x << 11);
			x = y; y = z; z = w;
			return w = w ^ (w >> 19) ^ t ^ (t >> 8);
		}

		// 0..1 inclusive, as Unity's value is
		public static float value => (Next() & 0x7FFFFFu) / 8388607f;

		public static float Range(float min, float max) => min + (max - min) * value;

		// max exclusive; with min > max the result lies in (max, min]
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (min < max) return (int)(min + Next() % (uint)((long)max - min));
			return (int)(min - Next() % (uint)((long)min - max));
		}

		public static Vector2 insideUnitCircle {
			get {
				float a = value * 2f * Mathf.PI, r = Mathf.Sqrt(value);
				return new Vector2(r * Mathf.Cos(a), r * Mathf.Sin(a));
			}
		}
	}
}
