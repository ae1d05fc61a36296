// Stand-in for BBGamelib's FloatUtils: float/double comparisons with an epsilon (EB >=, ES <=, EQ ==, NEQ !=).
using System;

namespace BBGamelib
{
	public static class FloatUtils
	{
		const float kEpsilon = 0.0001f;
		const double kEpsilonD = 0.0001;

		public static bool EQ(float a, float b) { return Math.Abs(a - b) < kEpsilon; }
		public static bool NEQ(float a, float b) { return !EQ(a, b); }
		public static bool EB(float a, float b) { return a > b || EQ(a, b); }
		public static bool ES(float a, float b) { return a < b || EQ(a, b); }

		public static bool EQ(double a, double b) { return Math.Abs(a - b) < kEpsilonD; }
		public static bool EB(double a, double b) { return a > b || EQ(a, b); }
	}
}
