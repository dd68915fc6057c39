// Stands in for UnityEngine.Time: frame time, advanced by the frame driver in fixed steps so runs repeat exactly.
namespace UnityEngine
{
	public sealed class Time
	{
		static double s_time, s_realtime;

		public static float time { get { return (float)s_time; } }
		public static float deltaTime { get; private set; } = 1f / 30f;
		// No wall clock: advances with the frames like time.
		public static float realtimeSinceStartup { get { return (float)s_realtime; } }
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			frameCount++;
			deltaTime = dt;
			s_time += dt;
			s_realtime += dt;
		}

		internal static void Reset(float dt)
		{
			s_time = s_realtime = 0;
			frameCount = 0;
			deltaTime = dt;
		}
	}
}
