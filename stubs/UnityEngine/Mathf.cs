// Stand-in for UnityEngine's Mathf and Random (no engine here): the float maths the code calls; Random.Range with Unity's bounds (int max exclusive, float max inclusive).
using System;

namespace UnityEngine
{
	public struct Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI * 2f / 360f;
		public const float Rad2Deg = 1f / Deg2Rad;

		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Abs(float f) { return Math.Abs(f); }

		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }

		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Round(float f) { return (float)Math.Round(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }

		public static float Clamp01(float value) { return value < 0f ? 0f : value > 1f ? 1f : value; }
	}

	public static class Random
	{
		static System.Random _random = new System.Random();

		/// <summary>
		/// A seed starts a System.Random sequence here, so the numbers drawn differ from those
		/// Unity draws for the same seed.
		/// </summary>
		public static void InitState(int seed) { _random = new System.Random(seed); }

		// max exclusive (min when max <= min)
		public static int Range(int minInclusive, int maxExclusive)
		{
			return maxExclusive <= minInclusive ? minInclusive : _random.Next(minInclusive, maxExclusive);
		}

		// max inclusive
		public static float Range(float minInclusive, float maxInclusive)
		{
			return minInclusive + (maxInclusive - minInclusive) * value;
		}

		public static float value { get { return (float)(_random.Next(0, 0x1000001) / (double)0x1000000); } }
	}
}
