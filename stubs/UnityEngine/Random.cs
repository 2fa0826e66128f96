// Stands in for Unity's UnityEngine.Random.
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random rng = new System.Random();

		public static float Range(float min, float max)
		{
			return min + (float)rng.NextDouble() * (max - min);
		}

		// max is excluded, as in Unity (and min is returned when max <= min).
		public static int Range(int min, int max)
		{
			return max <= min ? min : rng.Next(min, max);
		}
	}
}
