// Stand-in for UnityEngine.Screen (no engine here): the window size and full-screen flag that the player sets.
namespace UnityEngine
{
	public class Screen
	{
		const int defaultWidth = 1136, defaultHeight = 640;

		public static int width { get; private set; } = defaultWidth;
		public static int height { get; private set; } = defaultHeight;
		public static bool fullScreen { get; set; } = true;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}

		internal static void Reset() { SetResolution(defaultWidth, defaultHeight, true); }
	}
}
