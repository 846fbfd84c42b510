// Stands in for Unity's Random: a seedable System.Random behind Unity's Range/value.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Rng = new System.Random();

		public static void InitState(int seed) { s_Rng = new System.Random(seed); }

		// In [0, 1], both ends included (24-bit steps).
		public static float value { get { return s_Rng.Next(0x1000001) / (float)0x1000000; } }

		// Both ends included.
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// max excluded; min when the range is empty; (max, min] when reversed, as Unity does.
		public static int Range(int min, int max)
		{
			if (min < max)
				return s_Rng.Next(min, max);
			return min == max ? min : max + 1 + (int)s_Rng.NextInt64(min - (long)max);
		}
	}
}
