// Stand-in for the studio's Transform extension methods (not their code).
using UnityEngine;

namespace ExtensionsMethods
{
	public static class TransformExtensions
	{
		/// <summary>The first descendant of that name, depth first (a child's own children before its next sibling); null if none.</summary>
		public static Transform FindChildRecursively(this Transform aTransform, string aName)
		{
			for (int i = 0; i < aTransform.childCount; i++)
			{
				Transform lChild = aTransform.GetChild(i);
				if (lChild.name == aName)
				{
					return lChild;
				}
				Transform lFound = lChild.FindChildRecursively(aName);
				if (lFound != null)
				{
					return lFound;
				}
			}
			return null;
		}

		/// <summary>Puts the transform under aParent keeping its local position, rotation and scale (not its world ones).</summary>
		public static void SetParentKeepLocalInfo(this Transform aTransform, Transform aParent)
		{
			Vector3 lPosition = aTransform.localPosition;
			Quaternion lRotation = aTransform.localRotation;
			Vector3 lScale = aTransform.localScale;
			aTransform.parent = aParent;
			aTransform.localPosition = lPosition;
			aTransform.localRotation = lRotation;
			aTransform.localScale = lScale;
		}
	}
}
