// Stand-in for UnityEngine.Time (no engine here): game time, advanced only by Engine.Step.
namespace UnityEngine
{
	public class Time
	{
		internal static double timeD;

		public static float deltaTime { get; private set; }
		public static float time { get { return (float)timeD; } }
		public static int frameCount { get; private set; }

		/// <summary>
		/// Unlike Unity, dt is not capped at maximumDeltaTime.
		/// </summary>
		internal static void Advance(float dt)
		{
			deltaTime = dt;
			timeD += dt;
			frameCount++;
		}

		internal static void Reset()
		{
			deltaTime = 0;
			timeD = 0;
			frameCount = 0;
		}
	}
}
