// Stand-in for the Unity engine's Rect, Ray, RaycastHit and Plane (not the engine's code): simple geometry records.
using System;

namespace UnityEngine
{
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float aX, float aY, float aWidth, float aHeight)
		{
			x = aX;
			y = aY;
			width = aWidth;
			height = aHeight;
		}

		public override string ToString()
		{
			return "(x:" + x + ", y:" + y + ", width:" + width + ", height:" + height + ")";
		}
	}

	public struct Ray
	{
		internal Vector3 m_Origin;
		internal Vector3 m_Direction;

		/// <summary>The direction is normalised.</summary>
		public Ray(Vector3 aOrigin, Vector3 aDirection)
		{
			m_Origin = aOrigin;
			m_Direction = Vector3.Normalize(aDirection);
		}

		public Vector3 GetPoint(float aDistance)
		{
			return m_Origin + m_Direction * aDistance;
		}
	}

	public struct RaycastHit
	{
		internal Transform m_Transform;

		/// <summary>The Transform of the collider that was hit.</summary>
		public Transform transform
		{
			get { return m_Transform; }
		}
	}

	public struct Plane
	{
		private Vector3 m_Normal;
		private float m_Distance;

		public Plane(Vector3 aInNormal, Vector3 aInPoint)
		{
			m_Normal = Vector3.Normalize(aInNormal);
			m_Distance = -Vector3.Dot(m_Normal, aInPoint);
		}

		/// <summary>Distance along the ray to the plane; false when the ray is parallel or the plane is behind it.</summary>
		public bool Raycast(Ray aRay, out float aEnter)
		{
			float lFacing = Vector3.Dot(aRay.m_Direction, m_Normal);
			float lToPlane = -Vector3.Dot(aRay.m_Origin, m_Normal) - m_Distance;
			if (Math.Abs(lFacing) < 1e-6f)
			{
				aEnter = 0f;
				return false;
			}
			aEnter = lToPlane / lFacing;
			return aEnter > 0f;
		}
	}
}
