// Stand-in for the Unity engine's Vector2, Vector3 and Vector4 (not the engine's code): plain vector arithmetic.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float aX, float aY, float aZ)
		{
			x = aX;
			y = aY;
			z = aZ;
		}

		public static Vector3 zero
		{
			get { return new Vector3(0f, 0f, 0f); }
		}

		public static Vector3 one
		{
			get { return new Vector3(1f, 1f, 1f); }
		}

		public static Vector3 up
		{
			get { return new Vector3(0f, 1f, 0f); }
		}

		public float magnitude
		{
			get { return (float)Math.Sqrt(x * x + y * y + z * z); }
		}

		public static float Distance(Vector3 aA, Vector3 aB)
		{
			return (aA - aB).magnitude;
		}

		/// <summary>Straight-line interpolation, t clamped to 0..1.</summary>
		public static Vector3 Lerp(Vector3 aA, Vector3 aB, float aT)
		{
			aT = Mathf.Clamp01(aT);
			return new Vector3(aA.x + (aB.x - aA.x) * aT, aA.y + (aB.y - aA.y) * aT, aA.z + (aB.z - aA.z) * aT);
		}

		/// <summary>Turns the direction along the arc between the two and interpolates the length, t clamped to 0..1.</summary>
		public static Vector3 Slerp(Vector3 aA, Vector3 aB, float aT)
		{
			aT = Mathf.Clamp01(aT);
			float lLengthA = aA.magnitude;
			float lLengthB = aB.magnitude;
			if (lLengthA < 1e-6f || lLengthB < 1e-6f)
			{
				return Lerp(aA, aB, aT);
			}
			Vector3 lFrom = aA / lLengthA;
			Vector3 lTo = aB / lLengthB;
			float lAngle = (float)Math.Acos(Mathf.Clamp(Dot(lFrom, lTo), -1f, 1f));
			float lLength = lLengthA + (lLengthB - lLengthA) * aT;
			if (lAngle < 1e-4f)
			{
				return Normalize(Lerp(lFrom, lTo, aT)) * lLength;
			}
			Vector3 lAxis = Cross(lFrom, lTo);
			if (lAxis.magnitude < 1e-6f)
			{
				lAxis = Cross(lFrom, Math.Abs(lFrom.x) < 0.9f ? new Vector3(1f, 0f, 0f) : new Vector3(0f, 1f, 0f));
			}
			return Quaternion.AngleAxis(lAngle * aT * Mathf.Rad2Deg, lAxis) * lFrom * lLength;
		}

		public static Vector3 MoveTowards(Vector3 aCurrent, Vector3 aTarget, float aMaxDistanceDelta)
		{
			Vector3 lDelta = aTarget - aCurrent;
			float lDistance = lDelta.magnitude;
			if (lDistance <= aMaxDistanceDelta || lDistance == 0f)
			{
				return aTarget;
			}
			return aCurrent + lDelta / lDistance * aMaxDistanceDelta;
		}

		/// <summary>The unit vector in the same direction, or zero for a (nearly) zero vector.</summary>
		public static Vector3 Normalize(Vector3 aValue)
		{
			float lLength = aValue.magnitude;
			return lLength > 1e-5f ? aValue / lLength : zero;
		}

		public void Normalize()
		{
			this = Normalize(this);
		}

		/// <summary>
		/// Dot, Cross and Scale are internal in this stub, unlike Unity, where these static methods
		/// are public.
		/// </summary>
		internal static float Dot(Vector3 aA, Vector3 aB)
		{
			return aA.x * aB.x + aA.y * aB.y + aA.z * aB.z;
		}

		internal static Vector3 Cross(Vector3 aA, Vector3 aB)
		{
			return new Vector3(aA.y * aB.z - aA.z * aB.y, aA.z * aB.x - aA.x * aB.z, aA.x * aB.y - aA.y * aB.x);
		}

		internal static Vector3 Scale(Vector3 aA, Vector3 aB)
		{
			return new Vector3(aA.x * aB.x, aA.y * aB.y, aA.z * aB.z);
		}

		public static Vector3 operator +(Vector3 aA, Vector3 aB)
		{
			return new Vector3(aA.x + aB.x, aA.y + aB.y, aA.z + aB.z);
		}

		public static Vector3 operator -(Vector3 aA, Vector3 aB)
		{
			return new Vector3(aA.x - aB.x, aA.y - aB.y, aA.z - aB.z);
		}

		/// <summary>
		/// Only vector times float is defined here; Unity also defines float times vector, and
		/// Unity's == and != on Vector3 have no counterpart in this stub.
		/// </summary>
		public static Vector3 operator *(Vector3 aA, float aD)
		{
			return new Vector3(aA.x * aD, aA.y * aD, aA.z * aD);
		}

		public static Vector3 operator /(Vector3 aA, float aD)
		{
			return new Vector3(aA.x / aD, aA.y / aD, aA.z / aD);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}

	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float aX, float aY)
		{
			x = aX;
			y = aY;
		}

		public static Vector2 zero
		{
			get { return new Vector2(0f, 0f); }
		}

		public static Vector2 up
		{
			get { return new Vector2(0f, 1f); }
		}

		public static Vector2 right
		{
			get { return new Vector2(1f, 0f); }
		}

		public static Vector2 operator *(Vector2 aA, float aD)
		{
			return new Vector2(aA.x * aD, aA.y * aD);
		}

		public static Vector2 operator *(float aD, Vector2 aA)
		{
			return new Vector2(aA.x * aD, aA.y * aD);
		}

		/// <summary>Drops z.</summary>
		public static explicit operator Vector2(Vector3 aV)
		{
			// The conversion is explicit in this stub, unlike Unity, where a Vector3 converts to a
			// Vector2 implicitly.
			return new Vector2(aV.x, aV.y);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
		}
	}

	public struct Vector4
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4(float aX, float aY, float aZ, float aW)
		{
			x = aX;
			y = aY;
			z = aZ;
			w = aW;
		}
	}
}
