// Stand-in for the Unity engine's Mathf and Random (not the engine's code): float helpers and a seeded random source.
using System;

namespace UnityEngine
{
	public struct Mathf
	{
		public const float Infinity = float.PositiveInfinity;
		internal const float Deg2Rad = (float)(Math.PI / 180.0);
		internal const float Rad2Deg = (float)(180.0 / Math.PI);

		public static float Abs(float aF)
		{
			return Math.Abs(aF);
		}

		public static int Abs(int aValue)
		{
			return Math.Abs(aValue);
		}

		public static int Clamp(int aValue, int aMin, int aMax)
		{
			return aValue < aMin ? aMin : (aValue > aMax ? aMax : aValue);
		}

		internal static float Clamp(float aValue, float aMin, float aMax)
		{
			return aValue < aMin ? aMin : (aValue > aMax ? aMax : aValue);
		}

		internal static float Clamp01(float aValue)
		{
			return Clamp(aValue, 0f, 1f);
		}

		public static float Floor(float aF)
		{
			return (float)Math.Floor(aF);
		}

		/// <summary>From a to b, t clamped to 0..1.</summary>
		public static float Lerp(float aA, float aB, float aT)
		{
			return aA + (aB - aA) * Clamp01(aT);
		}

		public static float Max(float aA, float aB)
		{
			return aA > aB ? aA : aB;
		}

		public static int Max(int aA, int aB)
		{
			return aA > aB ? aA : aB;
		}

		public static float Min(float aA, float aB)
		{
			return aA < aB ? aA : aB;
		}

		public static int Min(int aA, int aB)
		{
			return aA < aB ? aA : aB;
		}

		/// <summary>Goes from 0 up to length and back down as t grows.</summary>
		public static float PingPong(float aT, float aLength)
		{
			float lPeriod = aLength * 2f;
			float lT = aT - (float)Math.Floor(aT / lPeriod) * lPeriod;
			return aLength - Math.Abs(lT - aLength);
		}

		/// <summary>Nearest integer, halves to the even one.</summary>
		public static int RoundToInt(float aF)
		{
			return (int)Math.Round(aF);
		}

		/// <summary>1 for zero or positive, -1 for negative.</summary>
		public static float Sign(float aF)
		{
			return aF >= 0f ? 1f : -1f;
		}
	}

	public sealed class Random
	{
		private static System.Random m_Source = new System.Random(0);

		/// <summary>Back to the same fixed seed, so a test run is repeatable.</summary>
		internal static void Reset()
		{
			m_Source = new System.Random(0);
		}

		/// <summary>min included, max excluded (min when max is not above it).</summary>
		public static int Range(int aMin, int aMax)
		{
			return aMax > aMin ? m_Source.Next(aMin, aMax) : aMin;
		}

		/// <summary>Between min and max, both included.</summary>
		public static float Range(float aMin, float aMax)
		{
			return aMin + (aMax - aMin) * value;
		}

		public static float value
		{
			get { return (float)m_Source.Next(0, 16777217) / 16777216f; }
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					Vector2 lPoint = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
					if (lPoint.x * lPoint.x + lPoint.y * lPoint.y <= 1f)
					{
						return lPoint;
					}
				}
			}
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 lPoint = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (lPoint.magnitude <= 1f)
					{
						return lPoint;
					}
				}
			}
		}
	}
}
