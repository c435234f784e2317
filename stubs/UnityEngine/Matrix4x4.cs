// Stand-in for the Unity engine's Matrix4x4 (not the engine's code): 4x4 transform matrices (translation, rotation, scale).
using System;

namespace UnityEngine
{
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 lMatrix = new Matrix4x4();
				lMatrix.m00 = lMatrix.m11 = lMatrix.m22 = lMatrix.m33 = 1f;
				return lMatrix;
			}
		}

		/// <summary>Element at row, column.</summary>
		public float this[int aRow, int aColumn]
		{
			get { return this[aRow + aColumn * 4]; }
			set { this[aRow + aColumn * 4] = value; }
		}

		/// <summary>Element by index, column after column (index = row + column * 4).</summary>
		public float this[int aIndex]
		{
			get
			{
				switch (aIndex)
				{
					case 0: return m00;
					case 1: return m10;
					case 2: return m20;
					case 3: return m30;
					case 4: return m01;
					case 5: return m11;
					case 6: return m21;
					case 7: return m31;
					case 8: return m02;
					case 9: return m12;
					case 10: return m22;
					case 11: return m32;
					case 12: return m03;
					case 13: return m13;
					case 14: return m23;
					case 15: return m33;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set
			{
				switch (aIndex)
				{
					case 0: m00 = value; break;
					case 1: m10 = value; break;
					case 2: m20 = value; break;
					case 3: m30 = value; break;
					case 4: m01 = value; break;
					case 5: m11 = value; break;
					case 6: m21 = value; break;
					case 7: m31 = value; break;
					case 8: m02 = value; break;
					case 9: m12 = value; break;
					case 10: m22 = value; break;
					case 11: m32 = value; break;
					case 12: m03 = value; break;
					case 13: m13 = value; break;
					case 14: m23 = value; break;
					case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		/// <summary>Scale, then rotate, then translate.</summary>
		public static Matrix4x4 TRS(Vector3 aPosition, Quaternion aRotation, Vector3 aScale)
		{
			Vector3 lRight = aRotation * new Vector3(aScale.x, 0f, 0f);
			Vector3 lUp = aRotation * new Vector3(0f, aScale.y, 0f);
			Vector3 lForward = aRotation * new Vector3(0f, 0f, aScale.z);
			Matrix4x4 lMatrix = new Matrix4x4();
			lMatrix.m00 = lRight.x;
			lMatrix.m10 = lRight.y;
			lMatrix.m20 = lRight.z;
			lMatrix.m01 = lUp.x;
			lMatrix.m11 = lUp.y;
			lMatrix.m21 = lUp.z;
			lMatrix.m02 = lForward.x;
			lMatrix.m12 = lForward.y;
			lMatrix.m22 = lForward.z;
			lMatrix.m03 = aPosition.x;
			lMatrix.m13 = aPosition.y;
			lMatrix.m23 = aPosition.z;
			lMatrix.m33 = 1f;
			return lMatrix;
		}

		public static Matrix4x4 operator *(Matrix4x4 aLeft, Matrix4x4 aRight)
		{
			Matrix4x4 lResult = new Matrix4x4();
			for (int lRow = 0; lRow < 4; lRow++)
			{
				for (int lColumn = 0; lColumn < 4; lColumn++)
				{
					float lSum = 0f;
					for (int k = 0; k < 4; k++)
					{
						lSum += aLeft[lRow, k] * aRight[k, lColumn];
					}
					lResult[lRow, lColumn] = lSum;
				}
			}
			return lResult;
		}

		/// <summary>The point transformed, with the projective divide.</summary>
		public Vector3 MultiplyPoint(Vector3 aPoint)
		{
			Vector3 lResult = MultiplyPoint3x4(aPoint);
			float lW = m30 * aPoint.x + m31 * aPoint.y + m32 * aPoint.z + m33;
			// When w is zero this stub returns the point without the divide, while the engine's
			// MultiplyPoint divides by w anyway and so gives infinite or NaN components.
			return lW == 0f ? lResult : lResult / lW;
		}

		/// <summary>The point transformed by an affine matrix (last row ignored).</summary>
		public Vector3 MultiplyPoint3x4(Vector3 aPoint)
		{
			return new Vector3(
				m00 * aPoint.x + m01 * aPoint.y + m02 * aPoint.z + m03,
				m10 * aPoint.x + m11 * aPoint.y + m12 * aPoint.z + m13,
				m20 * aPoint.x + m21 * aPoint.y + m22 * aPoint.z + m23);
		}
	}
}
