// Stand-in for BBGamelib's ccUtils: pixel <-> Unity unit conversion (100 pixels a unit) and the draw counter.
using UnityEngine;

namespace BBGamelib
{
	public static class ccUtils
	{
		internal const float kPixelsPerUnit = 100f;
		internal static int numberOfDraws;

		public static Vector3 UnitsToPixels(Vector3 units)
		{
			return new Vector3(units.x * kPixelsPerUnit, units.y * kPixelsPerUnit, units.z * kPixelsPerUnit);
		}

		public static Vector2 PixelsToUnits(Vector2 pixels)
		{
			return new Vector2(pixels.x / kPixelsPerUnit, pixels.y / kPixelsPerUnit);
		}

		public static void CC_INCREMENT_GL_DRAWS(int n)
		{
			numberOfDraws += n;
		}
	}
}
