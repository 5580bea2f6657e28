// Stand-in for Unity's Random: a seeded generator. Range of floats includes both ends, Range of
// ints excludes the maximum, value lies in [0, 1].
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random s_Generator = new System.Random();

		/// Starts the sequence again from a seed, for repeatable runs.
		public static void InitState(int seed) { s_Generator = new System.Random(seed); }

		public static float value
		{
			// Next() lies in [0, int.MaxValue - 1], so both 0 and 1 can come out.
			get { return (float)(s_Generator.Next() / (double)(int.MaxValue - 1)); }
		}

		public static float Range(float min, float max) { return min + (max - min) * value; }

		public static int Range(int min, int max)
		{
			if (min == max)
				return min;
			if (min < max)
				return s_Generator.Next(min, max);
			// Swapped bounds: the first stays included and the second excluded.
			return s_Generator.Next(max + 1, min + 1);
		}
	}
}
