// Stand-in for Unity's UnityEngine.Time: a fixed frame time of 1/30 s advanced by the Engine stand-in's frames,
// so that runs repeat exactly; realtimeSinceStartup follows the frames too.
namespace UnityEngine
{
	public class Time
	{
		internal const double FrameSeconds = 1.0 / 30.0;

		internal static double s_time;
		static int s_frameCount;

		public static float time
		{
			get { return (float)s_time; }
		}

		public static float deltaTime
		{
			get { return (float)FrameSeconds; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)s_time; }
		}

		public static int frameCount
		{
			get { return s_frameCount; }
		}

		internal static void Advance()
		{
			s_frameCount++;
			s_time += FrameSeconds;
		}

		internal static void Reset()
		{
			s_time = 0;
			s_frameCount = 0;
		}
	}
}
