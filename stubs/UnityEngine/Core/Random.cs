// Stand-in for Unity's UnityEngine.Random: a seeded generator (a fixed seed at start, so runs repeat; InitState
// sets another). Range(int, int) excludes max; Range(float, float) includes it.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_random = new System.Random(0);

		public static void InitState(int seed)
		{
			s_random = new System.Random(seed);
		}

		public static int Range(int min, int max)
		{
			if (max <= min)
				return min;
			return s_random.Next(min, max);
		}

		public static float Range(float min, float max)
		{
			return min + (float)s_random.NextDouble() * (max - min);
		}
	}
}
