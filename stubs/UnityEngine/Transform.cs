// Stand-in for the Unity engine's Transform (not the engine's code): the parent/child hierarchy with real local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;

		internal Transform()
		{
		}

		/// <summary>Iterates over a snapshot of the direct children.</summary>
		public IEnumerator GetEnumerator()
		{
			return m_Children.ToArray().GetEnumerator();
		}

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 position
		{
			get { return m_Parent is null ? m_LocalPosition : m_Parent.localToWorldMatrix.MultiplyPoint3x4(m_LocalPosition); }
			set { m_LocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent is null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		internal Vector3 lossyScale
		{
			get { return m_Parent is null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 forward
		{
			get { return rotation * new Vector3(0f, 0f, 1f); }
		}

		public Vector3 right
		{
			get { return rotation * new Vector3(1f, 0f, 0f); }
		}

		/// <summary>Setting the parent keeps the world position, rotation and (approximately) scale, as the engine does.</summary>
		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				if (ReferenceEquals(value, m_Parent))
				{
					return;
				}
				if (value is not null && value.IsChildOf(this))
				{
					Debug.LogError("Cannot make " + name + " a child of its own descendant.");
					return;
				}
				Vector3 lPosition = position;
				Quaternion lRotation = rotation;
				Vector3 lScale = lossyScale;
				m_Parent?.m_Children.Remove(this);
				m_Parent = value;
				m_Parent?.m_Children.Add(this);
				position = lPosition;
				rotation = lRotation;
				Vector3 lParentScale = m_Parent is null ? Vector3.one : m_Parent.lossyScale;
				m_LocalScale = new Vector3(Divide(lScale.x, lParentScale.x), Divide(lScale.y, lParentScale.y), Divide(lScale.z, lParentScale.z));
				Engine.SyncRegistration(m_GameObject);
				Engine.RefreshActivation(m_GameObject);
			}
		}

		private static float Divide(float aValue, float aBy)
		{
			return aBy == 0f ? aValue : aValue / aBy;
		}

		public Transform root
		{
			get
			{
				Transform lCurrent = this;
				while (lCurrent.m_Parent is not null)
				{
					lCurrent = lCurrent.m_Parent;
				}
				return lCurrent;
			}
		}

		public int childCount
		{
			get { return m_Children.Count; }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 lLocal = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				return m_Parent is null ? lLocal : m_Parent.localToWorldMatrix * lLocal;
			}
		}

		/// <summary>The exact inverse of the chain of parent transforms, applied to a world point.</summary>
		internal Vector3 InverseTransformPoint(Vector3 aPoint)
		{
			Vector3 lLocal = m_Parent is null ? aPoint : m_Parent.InverseTransformPoint(aPoint);
			lLocal = Quaternion.Inverse(m_LocalRotation) * (lLocal - m_LocalPosition);
			return new Vector3(Divide(lLocal.x, m_LocalScale.x), Divide(lLocal.y, m_LocalScale.y), Divide(lLocal.z, m_LocalScale.z));
		}

		public Transform GetChild(int aIndex)
		{
			return m_Children[aIndex];
		}

		/// <summary>A direct child by name (inactive ones too), or a path of child names separated by '/'.</summary>
		public Transform Find(string aName)
		{
			Transform lCurrent = this;
			foreach (string lPart in aName.Split('/'))
			{
				if (lPart.Length == 0)
				{
					continue;
				}
				Transform lFound = null;
				foreach (Transform lChild in lCurrent.m_Children)
				{
					if (lChild.m_GameObject.m_Name == lPart)
					{
						lFound = lChild;
						break;
					}
				}
				if (lFound is null)
				{
					return null;
				}
				lCurrent = lFound;
			}
			return lCurrent;
		}

		public Transform FindChild(string aName)
		{
			return Find(aName);
		}

		/// <summary>True when this transform is the given one or sits anywhere under it.</summary>
		public bool IsChildOf(Transform aParent)
		{
			for (Transform lCheck = this; lCheck is not null; lCheck = lCheck.m_Parent)
			{
				if (ReferenceEquals(lCheck, aParent))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>Turns the forward axis toward the point, keeping the up axis as close to the given one as possible.</summary>
		public void LookAt(Vector3 aWorldPosition, Vector3 aWorldUp)
		{
			Vector3 lDirection = aWorldPosition - position;
			if (lDirection.magnitude > 1e-6f)
			{
				rotation = Quaternion.LookRotation(lDirection, aWorldUp);
			}
		}

		/// <summary>Rotates around the object's own axes (Euler angles in degrees).</summary>
		public void Rotate(Vector3 aEulerAngles)
		{
			m_LocalRotation = m_LocalRotation * Quaternion.Euler(aEulerAngles);
		}

		public void Rotate(float aX, float aY, float aZ)
		{
			Rotate(new Vector3(aX, aY, aZ));
		}

		/// <summary>Rotates by the angle (degrees) around an axis given in the object's own space.</summary>
		public void Rotate(Vector3 aAxis, float aAngle)
		{
			m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(aAngle, aAxis);
		}
	}
}
