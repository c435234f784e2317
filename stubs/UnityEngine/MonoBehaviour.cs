// Stand-in for the Unity engine's MonoBehaviour, Coroutine and yield instructions (not the engine's code): lifecycle state, coroutines, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;
		internal bool m_Live;

		/// <summary>Awake once when the object is first active, then OnEnable/OnDisable as it goes live or not; deactivation stops coroutines.</summary>
		internal override void RefreshState()
		{
			if (m_Destroyed || m_GameObject is null)
			{
				return;
			}
			bool lActive = m_GameObject.activeInHierarchy;
			if (lActive && !m_Awoken)
			{
				m_Awoken = true;
				Engine.CallMethod(this, "Awake");
				lActive = m_GameObject.activeInHierarchy;
			}
			bool lLive = lActive && m_Enabled && !m_Destroyed;
			if (lLive && !m_Live)
			{
				m_Live = true;
				Engine.CallMethod(this, "OnEnable");
			}
			else if (!lLive && m_Live)
			{
				m_Live = false;
				Engine.CallMethod(this, "OnDisable");
			}
			if (!lActive)
			{
				Engine.StopCoroutines(this, null);
			}
		}

		internal bool CallByName(string aMethodName, object aValue, bool aHasValue, out object aResult)
		{
			aResult = null;
			MethodInfo lMethod = Engine.FindMethod(GetType(), aMethodName, aValue, aHasValue);
			if (lMethod == null)
			{
				return false;
			}
			aResult = Engine.Invoke(this, lMethod, aValue);
			if (aResult is IEnumerator lRoutine)
			{
				aResult = Engine.StartCoroutine(this, lRoutine, aMethodName);
			}
			return true;
		}

		/// <summary>Runs the routine's first step now; it then resumes as its yields say, until done or stopped.</summary>
		public Coroutine StartCoroutine(IEnumerator aRoutine)
		{
			return Engine.StartCoroutine(this, aRoutine, null);
		}

		public Coroutine StartCoroutine(string aMethodName)
		{
			return StartNamed(aMethodName, null, false);
		}

		public Coroutine StartCoroutine(string aMethodName, object aValue)
		{
			return StartNamed(aMethodName, aValue, true);
		}

		private Coroutine StartNamed(string aMethodName, object aValue, bool aHasValue)
		{
			MethodInfo lMethod = Engine.FindMethod(GetType(), aMethodName, aValue, aHasValue);
			if (lMethod == null || !typeof(IEnumerator).IsAssignableFrom(lMethod.ReturnType))
			{
				Debug.LogError("Coroutine '" + aMethodName + "' couldn't be started!");
				return new Coroutine(null, null, null, true);
			}
			return Engine.StartCoroutine(this, (IEnumerator)Engine.Invoke(this, lMethod, aValue), aMethodName);
		}

		/// <summary>Stops the coroutines of this behaviour that were started with that method name.</summary>
		public void StopCoroutine(string aMethodName)
		{
			Engine.StopCoroutines(this, aMethodName);
		}

		public void StopAllCoroutines()
		{
			Engine.StopCoroutines(this, null);
		}

		/// <summary>Calls the method (private too) once Time.time has advanced by the given seconds, no earlier than the next frame.</summary>
		public void Invoke(string aMethodName, float aTime)
		{
			Engine.m_Invokes.Add(new Engine.PendingInvoke(this, aMethodName, Time.time + aTime));
		}

		public static void print(object aMessage)
		{
			Debug.Log(aMessage);
		}
	}

	public sealed class Coroutine
	{
		internal enum Wait
		{
			NextFrame,
			Seconds,
			EndOfFrame,
			Routine
		}

		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal Wait m_Wait;
		internal float m_ResumeTime;
		internal int m_YieldFrame;
		internal Coroutine m_WaitFor;
		internal Coroutine m_Nested;
		internal List<Coroutine> m_Waiters = new List<Coroutine>();
		private bool m_Done;

		internal Coroutine(MonoBehaviour aOwner, IEnumerator aRoutine, string aMethodName, bool aDone)
		{
			m_Owner = aOwner;
			m_Routine = aRoutine;
			m_MethodName = aMethodName;
			m_Done = aDone;
		}

		/// <summary>Stand-in addition (not in the engine's API): true once the routine has ended or was stopped.</summary>
		public bool isDone
		{
			get { return m_Done; }
		}

		internal void Resume()
		{
			if (m_Done)
			{
				return;
			}
			bool lMore;
			try
			{
				lMore = m_Routine.MoveNext();
			}
			catch (Exception lException)
			{
				Debug.LogError("Exception in coroutine of " + m_Owner.GetType().Name + ": " + lException);
				lMore = false;
			}
			if (m_Done)
			{
				return;
			}
			if (!lMore)
			{
				Finish();
				return;
			}
			m_YieldFrame = Engine.m_Frame;
			m_WaitFor = null;
			m_Nested = null;
			object lYield = m_Routine.Current;
			if (lYield is WaitForSeconds lSeconds)
			{
				m_Wait = Wait.Seconds;
				m_ResumeTime = Time.time + lSeconds.m_Seconds;
			}
			else if (lYield is WaitForEndOfFrame)
			{
				m_Wait = Wait.EndOfFrame;
			}
			else if (lYield is IEnumerator lInner)
			{
				m_Nested = Engine.StartCoroutine(m_Owner, lInner, null);
				WaitOn(m_Nested);
			}
			else if (lYield is Coroutine lOther)
			{
				WaitOn(lOther);
			}
			else
			{
				m_Wait = Wait.NextFrame;
			}
		}

		private void WaitOn(Coroutine aOther)
		{
			if (aOther.m_Done)
			{
				m_Wait = Wait.NextFrame;
				return;
			}
			m_Wait = Wait.Routine;
			m_WaitFor = aOther;
			aOther.m_Waiters.Add(this);
		}

		/// <summary>Whether a routine waiting for a frame, for time or for another routine may resume in this frame.</summary>
		internal bool IsDue(int aFrame)
		{
			switch (m_Wait)
			{
				case Wait.NextFrame:
					return m_YieldFrame < aFrame;
				case Wait.Seconds:
					return m_YieldFrame < aFrame && Time.time >= m_ResumeTime;
				case Wait.Routine:
					return m_WaitFor.m_Done;
				default:
					return false;
			}
		}

		/// <summary>Ends the routine and resumes at once the routines that were waiting for it.</summary>
		private void Finish()
		{
			m_Done = true;
			Engine.m_Coroutines.Remove(this);
			foreach (Coroutine lWaiter in m_Waiters.ToArray())
			{
				if (!lWaiter.m_Done && lWaiter.m_WaitFor == this && Engine.IsRunnable(lWaiter.m_Owner))
				{
					lWaiter.Resume();
				}
			}
			m_Waiters.Clear();
		}

		internal void Stop()
		{
			if (m_Done)
			{
				return;
			}
			m_Done = true;
			Engine.m_Coroutines.Remove(this);
			if (m_Nested != null)
			{
				m_Nested.Stop();
			}
		}
	}

	public sealed class WaitForSeconds
	{
		internal float m_Seconds;

		/// <summary>Resumes the coroutine once that much scaled time has passed.</summary>
		public WaitForSeconds(float aSeconds)
		{
			m_Seconds = aSeconds;
		}
	}

	public sealed class WaitForEndOfFrame
	{
	}
}
