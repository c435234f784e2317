// Stand-in for the studio framework's event bus (not its code): named events with no or one typed
// argument; listeners stay across level loads and are cleared when the host resets the world.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FrimaEngine
{
	public static class Messenger
	{
		static readonly Dictionary<string, Delegate> s_Listeners = new Dictionary<string, Delegate>();

		static Messenger()
		{
			EngineHost.OnReset += s_Listeners.Clear;
		}

		static void Add(string aEventType, Delegate aHandler)
		{
			Delegate lCurrent;
			s_Listeners.TryGetValue(aEventType, out lCurrent);
			s_Listeners[aEventType] = Delegate.Combine(lCurrent, aHandler);
		}

		static void Remove(string aEventType, Delegate aHandler)
		{
			Delegate lCurrent;
			if (s_Listeners.TryGetValue(aEventType, out lCurrent))
			{
				lCurrent = Delegate.Remove(lCurrent, aHandler);
				if (lCurrent == null)
				{
					s_Listeners.Remove(aEventType);
				}
				else
				{
					s_Listeners[aEventType] = lCurrent;
				}
			}
		}

		public static void AddListener(string aEventType, Action aHandler)
		{
			Add(aEventType, aHandler);
		}

		public static void AddListener<T>(string aEventType, Action<T> aHandler)
		{
			Add(aEventType, aHandler);
		}

		public static void RemoveListener(string aEventType, Action aHandler)
		{
			Remove(aEventType, aHandler);
		}

		public static void RemoveListener<T>(string aEventType, Action<T> aHandler)
		{
			Remove(aEventType, aHandler);
		}

		public static void Broadcast(string aEventType)
		{
			Delegate lHandler;
			if (s_Listeners.TryGetValue(aEventType, out lHandler) && lHandler is Action)
			{
				((Action)lHandler)();
			}
		}

		public static void Broadcast<T>(string aEventType, T aArg1)
		{
			Delegate lHandler;
			if (s_Listeners.TryGetValue(aEventType, out lHandler) && lHandler is Action<T>)
			{
				((Action<T>)lHandler)(aArg1);
			}
		}
	}
}
