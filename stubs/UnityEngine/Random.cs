// Stand-in for UnityEngine.Random: numbers from one generator seeded by the setting RANDOM_SEED (default 1), so runs repeat.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_rnd = new System.Random(int.TryParse(Environment.GetEnvironmentVariable("RANDOM_SEED"), out int n) ? n : 1);

		/// <summary>A float in [min, max].</summary>
		public static float Range(float min, float max) { return min + (float)s_rnd.NextDouble() * (max - min); }

		/// <summary>An int in [min, max), or min when max is not above it.</summary>
		public static int Range(int min, int max) { return max > min ? s_rnd.Next(min, max) : min; }

		public static Vector2 insideUnitCircle
		{
			get
			{
				double a = s_rnd.NextDouble() * Math.PI * 2, r = Math.Sqrt(s_rnd.NextDouble());
				return new Vector2((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r));
			}
		}
	}
}
