// Stand-in for the Unity engine's colliders, Rigidbody, Physics queries and Collision (not the engine's code): simple spheres and boxes, velocity integration.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode
	{
		VelocityChange
	}

	/// <summary>A plain collider is a sphere of radius 0.5 (times the largest scale) around the object's position.</summary>
	public class Collider : Component
	{
		internal virtual Vector3 WorldCenter
		{
			get { return transform.position; }
		}

		internal virtual float WorldRadius
		{
			get { return 0.5f * MaxScale(); }
		}

		internal float MaxScale()
		{
			Vector3 lScale = transform.lossyScale;
			return Math.Max(Math.Abs(lScale.x), Math.Max(Math.Abs(lScale.y), Math.Abs(lScale.z)));
		}

		internal virtual bool Overlaps(Vector3 aCenter, float aRadius)
		{
			return Vector3.Distance(WorldCenter, aCenter) <= WorldRadius + aRadius;
		}

		/// <summary>Distance along the ray to the surface; a ray starting inside does not hit, as in the engine.</summary>
		internal virtual bool Intersect(Ray aRay, out float aDistance)
		{
			Vector3 lToCenter = WorldCenter - aRay.m_Origin;
			float lAlong = Vector3.Dot(lToCenter, aRay.m_Direction);
			float lRadius = WorldRadius;
			float lOffAxis = Vector3.Dot(lToCenter, lToCenter) - lAlong * lAlong;
			aDistance = lAlong - (float)Math.Sqrt(Math.Max(0f, lRadius * lRadius - lOffAxis));
			return lOffAxis <= lRadius * lRadius && aDistance >= 0f;
		}
	}

	/// <summary>A box (size and center in the object's space) tested as the world-aligned box around it.</summary>
	public class BoxCollider : Collider
	{
		private Vector3 m_Center;
		private Vector3 m_Size = Vector3.one;

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		public Vector3 size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		internal override Vector3 WorldCenter
		{
			get { return transform.localToWorldMatrix.MultiplyPoint3x4(m_Center); }
		}

		private Vector3 WorldExtents()
		{
			Matrix4x4 lMatrix = transform.localToWorldMatrix;
			Vector3 lHalf = m_Size * 0.5f;
			return new Vector3(
				Math.Abs(lMatrix.m00) * lHalf.x + Math.Abs(lMatrix.m01) * lHalf.y + Math.Abs(lMatrix.m02) * lHalf.z,
				Math.Abs(lMatrix.m10) * lHalf.x + Math.Abs(lMatrix.m11) * lHalf.y + Math.Abs(lMatrix.m12) * lHalf.z,
				Math.Abs(lMatrix.m20) * lHalf.x + Math.Abs(lMatrix.m21) * lHalf.y + Math.Abs(lMatrix.m22) * lHalf.z);
		}

		internal override bool Overlaps(Vector3 aCenter, float aRadius)
		{
			Vector3 lCenter = WorldCenter;
			Vector3 lExtents = WorldExtents();
			Vector3 lClosest = new Vector3(
				Mathf.Clamp(aCenter.x, lCenter.x - lExtents.x, lCenter.x + lExtents.x),
				Mathf.Clamp(aCenter.y, lCenter.y - lExtents.y, lCenter.y + lExtents.y),
				Mathf.Clamp(aCenter.z, lCenter.z - lExtents.z, lCenter.z + lExtents.z));
			return Vector3.Distance(lClosest, aCenter) <= aRadius;
		}

		internal override bool Intersect(Ray aRay, out float aDistance)
		{
			Vector3 lCenter = WorldCenter;
			Vector3 lExtents = WorldExtents();
			float lNear = float.NegativeInfinity;
			float lFar = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float lOrigin = i == 0 ? aRay.m_Origin.x : (i == 1 ? aRay.m_Origin.y : aRay.m_Origin.z);
				float lDirection = i == 0 ? aRay.m_Direction.x : (i == 1 ? aRay.m_Direction.y : aRay.m_Direction.z);
				float lMin = (i == 0 ? lCenter.x - lExtents.x : (i == 1 ? lCenter.y - lExtents.y : lCenter.z - lExtents.z));
				float lMax = (i == 0 ? lCenter.x + lExtents.x : (i == 1 ? lCenter.y + lExtents.y : lCenter.z + lExtents.z));
				if (Math.Abs(lDirection) < 1e-9f)
				{
					if (lOrigin < lMin || lOrigin > lMax)
					{
						aDistance = 0f;
						return false;
					}
					continue;
				}
				float lT1 = (lMin - lOrigin) / lDirection;
				float lT2 = (lMax - lOrigin) / lDirection;
				lNear = Math.Max(lNear, Math.Min(lT1, lT2));
				lFar = Math.Min(lFar, Math.Max(lT1, lT2));
			}
			aDistance = lNear;
			return lNear <= lFar && lNear >= 0f;
		}
	}

	/// <summary>Tested as a sphere of its radius (times the largest scale) around the object's position.</summary>
	public class CapsuleCollider : Collider
	{
		private float m_Radius = 0.5f;

		public float radius
		{
			get { return m_Radius; }
			set { m_Radius = value; }
		}

		internal override float WorldRadius
		{
			get { return m_Radius * MaxScale(); }
		}
	}

	/// <summary>Moves its object by its velocity each physics step (no gravity); drag slows it down; a kinematic body stays put.</summary>
	public class Rigidbody : Component
	{
		private Vector3 m_Velocity;
		private float m_Drag;
		private bool m_IsKinematic;

		public Vector3 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; }
		}

		public float drag
		{
			get { return m_Drag; }
			set { m_Drag = value; }
		}

		public bool isKinematic
		{
			get { return m_IsKinematic; }
			set { m_IsKinematic = value; }
		}

		/// <summary>VelocityChange adds the vector to the velocity at once, mass ignored; no effect on a kinematic body.</summary>
		public void AddForce(Vector3 aForce, ForceMode aMode)
		{
			if (!m_IsKinematic)
			{
				m_Velocity = m_Velocity + aForce;
			}
		}

		internal void Integrate(float aDelta)
		{
			if (m_IsKinematic)
			{
				return;
			}
			transform.position = transform.position + m_Velocity * aDelta;
			m_Velocity = m_Velocity * Math.Max(0f, 1f - m_Drag * aDelta);
		}
	}

	public class Physics
	{
		internal static void Step(float aDelta)
		{
			foreach (GameObject lObject in Engine.m_Objects.ToArray())
			{
				if (lObject.activeInHierarchy && lObject.GetComponent<Rigidbody>() is Rigidbody lBody)
				{
					lBody.Integrate(aDelta);
				}
			}
		}

		private static List<Collider> Candidates(int aLayerMask)
		{
			List<Collider> lList = new List<Collider>();
			foreach (GameObject lObject in Engine.m_Objects)
			{
				if ((aLayerMask & (1 << lObject.layer)) != 0 && lObject.activeInHierarchy)
				{
					foreach (Component lComponent in lObject.m_Components)
					{
						if (lComponent is Collider lCollider)
						{
							lList.Add(lCollider);
						}
					}
				}
			}
			return lList;
		}

		/// <summary>The active colliders on the mask's layers whose shape meets the sphere.</summary>
		public static Collider[] OverlapSphere(Vector3 aPosition, float aRadius, int aLayerMask)
		{
			return Candidates(aLayerMask).FindAll(aCollider => aCollider.Overlaps(aPosition, aRadius)).ToArray();
		}

		/// <summary>The nearest active collider on the mask's layers that the ray meets within the distance.</summary>
		public static bool Raycast(Ray aRay, out RaycastHit aHitInfo, float aDistance, int aLayerMask)
		{
			aHitInfo = new RaycastHit();
			float lBest = aDistance;
			bool lHit = false;
			foreach (Collider lCollider in Candidates(aLayerMask))
			{
				float lDistance;
				if (lCollider.Intersect(aRay, out lDistance) && lDistance <= lBest)
				{
					lBest = lDistance;
					aHitInfo.m_Transform = lCollider.transform;
					lHit = true;
				}
			}
			return lHit;
		}
	}

	public class Collision
	{
		private GameObject m_GameObject;

		/// <summary>Stand-in addition: the host builds the collision it delivers with SendMessage("OnCollisionEnter", ...).</summary>
		public Collision(GameObject aOther)
		{
			m_GameObject = aOther;
		}

		/// <summary>The other object of the collision.</summary>
		public GameObject gameObject
		{
			get { return m_GameObject; }
		}
	}
}
