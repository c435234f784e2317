// Stand-in for the Unity engine's Quaternion (not the engine's code): rotations with the engine's Euler order (z, then x, then y) in degrees.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float aX, float aY, float aZ, float aW)
		{
			x = aX;
			y = aY;
			z = aZ;
			w = aW;
		}

		public static Quaternion identity
		{
			get { return new Quaternion(0f, 0f, 0f, 1f); }
		}

		/// <summary>Rotation around z, then x, then y (degrees), each in 0..360 on reading.</summary>
		public Vector3 eulerAngles
		{
			get
			{
				float lM12 = 2f * (y * z - w * x);
				float lX;
				float lY;
				float lZ;
				if (Math.Abs(lM12) < 0.99999f)
				{
					lX = (float)Math.Asin(-lM12);
					lY = (float)Math.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
					lZ = (float)Math.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
				}
				else
				{
					lX = lM12 < 0f ? (float)Math.PI / 2f : -(float)Math.PI / 2f;
					lY = (float)Math.Atan2(-2f * (x * z - w * y), 1f - 2f * (y * y + z * z));
					lZ = 0f;
				}
				return new Vector3(Wrap(lX * Mathf.Rad2Deg), Wrap(lY * Mathf.Rad2Deg), Wrap(lZ * Mathf.Rad2Deg));
			}
			set { this = Euler(value); }
		}

		private static float Wrap(float aDegrees)
		{
			aDegrees %= 360f;
			return aDegrees < 0f ? aDegrees + 360f : aDegrees;
		}

		public static Quaternion Euler(Vector3 aEuler)
		{
			return AngleAxis(aEuler.y, new Vector3(0f, 1f, 0f)) * AngleAxis(aEuler.x, new Vector3(1f, 0f, 0f)) * AngleAxis(aEuler.z, new Vector3(0f, 0f, 1f));
		}

		public static Quaternion Euler(float aX, float aY, float aZ)
		{
			return Euler(new Vector3(aX, aY, aZ));
		}

		/// <summary>
		/// Internal here, while the engine's Quaternion.AngleAxis is public, so code outside this
		/// assembly cannot call it.
		/// </summary>
		internal static Quaternion AngleAxis(float aAngle, Vector3 aAxis)
		{
			Vector3 lAxis = Vector3.Normalize(aAxis);
			float lHalf = aAngle * Mathf.Deg2Rad * 0.5f;
			float lSin = (float)Math.Sin(lHalf);
			return new Quaternion(lAxis.x * lSin, lAxis.y * lSin, lAxis.z * lSin, (float)Math.Cos(lHalf));
		}

		/// <summary>The rotation whose forward (z) axis is the direction and whose up axis leans toward the given up.</summary>
		internal static Quaternion LookRotation(Vector3 aForward, Vector3 aUp)
		{
			// Internal here, unlike the engine's public Quaternion.LookRotation.
			Vector3 lForward = Vector3.Normalize(aForward);
			if (lForward.magnitude < 0.5f)
			{
				// A zero forward gives identity silently in this stub, while the engine also
				// returns identity but logs that the look rotation viewing vector is zero.
				return identity;
			}
			Vector3 lRight = Vector3.Normalize(Vector3.Cross(aUp, lForward));
			if (lRight.magnitude < 0.5f)
			{
				lRight = Vector3.Normalize(Vector3.Cross(Math.Abs(lForward.y) < 0.9f ? new Vector3(0f, 1f, 0f) : new Vector3(1f, 0f, 0f), lForward));
			}
			Vector3 lUp = Vector3.Cross(lForward, lRight);
			return FromAxes(lRight, lUp, lForward);
		}

		/// <summary>The rotation whose matrix has these three unit columns.</summary>
		private static Quaternion FromAxes(Vector3 aRight, Vector3 aUp, Vector3 aForward)
		{
			float lTrace = aRight.x + aUp.y + aForward.z;
			Quaternion lResult;
			if (lTrace > 0f)
			{
				float lS = (float)Math.Sqrt(lTrace + 1f) * 2f;
				lResult = new Quaternion((aUp.z - aForward.y) / lS, (aForward.x - aRight.z) / lS, (aRight.y - aUp.x) / lS, 0.25f * lS);
			}
			else if (aRight.x > aUp.y && aRight.x > aForward.z)
			{
				float lS = (float)Math.Sqrt(1f + aRight.x - aUp.y - aForward.z) * 2f;
				lResult = new Quaternion(0.25f * lS, (aUp.x + aRight.y) / lS, (aForward.x + aRight.z) / lS, (aUp.z - aForward.y) / lS);
			}
			else if (aUp.y > aForward.z)
			{
				float lS = (float)Math.Sqrt(1f + aUp.y - aRight.x - aForward.z) * 2f;
				lResult = new Quaternion((aUp.x + aRight.y) / lS, 0.25f * lS, (aForward.y + aUp.z) / lS, (aForward.x - aRight.z) / lS);
			}
			else
			{
				float lS = (float)Math.Sqrt(1f + aForward.z - aRight.x - aUp.y) * 2f;
				lResult = new Quaternion((aForward.x + aRight.z) / lS, (aForward.y + aUp.z) / lS, 0.25f * lS, (aRight.y - aUp.x) / lS);
			}
			return Normalized(lResult);
		}

		private static Quaternion Normalized(Quaternion aQ)
		{
			float lLength = (float)Math.Sqrt(aQ.x * aQ.x + aQ.y * aQ.y + aQ.z * aQ.z + aQ.w * aQ.w);
			return lLength < 1e-9f ? identity : new Quaternion(aQ.x / lLength, aQ.y / lLength, aQ.z / lLength, aQ.w / lLength);
		}

		/// <summary>
		/// Internal here, while the engine's Quaternion.Inverse is public.
		/// </summary>
		internal static Quaternion Inverse(Quaternion aQ)
		{
			float lNorm = aQ.x * aQ.x + aQ.y * aQ.y + aQ.z * aQ.z + aQ.w * aQ.w;
			return lNorm < 1e-9f ? identity : new Quaternion(-aQ.x / lNorm, -aQ.y / lNorm, -aQ.z / lNorm, aQ.w / lNorm);
		}

		/// <summary>Spherical interpolation along the shorter arc, t clamped to 0..1.</summary>
		public static Quaternion Slerp(Quaternion aA, Quaternion aB, float aT)
		{
			aT = Mathf.Clamp01(aT);
			float lCos = aA.x * aB.x + aA.y * aB.y + aA.z * aB.z + aA.w * aB.w;
			if (lCos < 0f)
			{
				lCos = -lCos;
				aB = new Quaternion(-aB.x, -aB.y, -aB.z, -aB.w);
			}
			float lWeightA = 1f - aT;
			float lWeightB = aT;
			if (lCos < 0.9995f)
			{
				float lAngle = (float)Math.Acos(lCos);
				float lSin = (float)Math.Sin(lAngle);
				lWeightA = (float)Math.Sin((1f - aT) * lAngle) / lSin;
				lWeightB = (float)Math.Sin(aT * lAngle) / lSin;
			}
			return Normalized(new Quaternion(aA.x * lWeightA + aB.x * lWeightB, aA.y * lWeightA + aB.y * lWeightB, aA.z * lWeightA + aB.z * lWeightB, aA.w * lWeightA + aB.w * lWeightB));
		}

		/// <summary>The rotation aRight followed by aLeft.</summary>
		public static Quaternion operator *(Quaternion aLeft, Quaternion aRight)
		{
			return new Quaternion(
				aLeft.w * aRight.x + aLeft.x * aRight.w + aLeft.y * aRight.z - aLeft.z * aRight.y,
				aLeft.w * aRight.y + aLeft.y * aRight.w + aLeft.z * aRight.x - aLeft.x * aRight.z,
				aLeft.w * aRight.z + aLeft.z * aRight.w + aLeft.x * aRight.y - aLeft.y * aRight.x,
				aLeft.w * aRight.w - aLeft.x * aRight.x - aLeft.y * aRight.y - aLeft.z * aRight.z);
		}

		/// <summary>The point rotated.</summary>
		public static Vector3 operator *(Quaternion aRotation, Vector3 aPoint)
		{
			Vector3 lAxis = new Vector3(aRotation.x, aRotation.y, aRotation.z);
			Vector3 lT = Vector3.Cross(lAxis, aPoint) * 2f;
			return aPoint + lT * aRotation.w + Vector3.Cross(lAxis, lT);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}
	}
}
