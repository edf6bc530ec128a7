// Stand-in for the Unity engine's Random: only Range, which the game calls; a fixed seed makes runs repeat.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random _rng = new System.Random(12345);

		// max is excluded; with min > max the result lies in (max, min].
		public static int Range(int min, int max)
		{
			if (min == max)
				return min;
			return min < max ? min + _rng.Next(max - min) : min - _rng.Next(min - max);
		}

		// Both ends can be returned.
		public static float Range(float min, float max)
		{
			return min + (max - min) * (_rng.Next(0x1000001) / (float)0x1000000);
		}
	}
}
