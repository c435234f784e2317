// Stand-in for the studio framework's coroutine helper (not its code): one coroutine that waits for several.
using System.Collections;
using UnityEngine;

namespace FrimaEngine
{
	public static class MultiRoutine
	{
		/// <summary>Starts, on aOwner, a coroutine that ends once every given coroutine (null ones count as done) is done.</summary>
		public static Coroutine StartCoroutines(MonoBehaviour aOwner, Coroutine[] aRoutines)
		{
			return aOwner.StartCoroutine(WaitForAll(aRoutines == null ? new Coroutine[0] : (Coroutine[])aRoutines.Clone()));
		}

		private static IEnumerator WaitForAll(Coroutine[] aRoutines)
		{
			foreach (Coroutine lRoutine in aRoutines)
			{
				while (lRoutine != null && !lRoutine.isDone)
				{
					yield return null;
				}
			}
		}
	}
}
