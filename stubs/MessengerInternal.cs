// Working replacement for MessengerInternal, the missing half of Messenger.cs: the listener table keyed by event name.
using System;
using System.Collections.Generic;
using System.Linq;

public static class MessengerInternal
{
	private static readonly Dictionary<string, Delegate> s_eventTable = new Dictionary<string, Delegate>();

	public static readonly MessengerMode DEFAULT_MODE = MessengerMode.REQUIRE_LISTENER;

	/// <summary>
	/// All listeners of one event share one delegate type; adding another type throws ListenerException.
	/// </summary>
	public static void AddListener(string eventType, Delegate handler)
	{
		Delegate current;
		if (s_eventTable.TryGetValue(eventType, out current) && current.GetType() != handler.GetType())
		{
			throw new ListenerException(string.Format("Attempting to add a listener of type {0} for event {1}, whose listeners have type {2}.",
				handler.GetType().Name, eventType, current.GetType().Name));
		}
		s_eventTable[eventType] = Delegate.Combine(current, handler);
	}

	/// <summary>
	/// Removing a listener that is not registered does nothing.
	/// </summary>
	public static void RemoveListener(string eventType, Delegate handler)
	{
		Delegate current;
		if (!s_eventTable.TryGetValue(eventType, out current) || current.GetType() != handler.GetType())
		{
			return;
		}

		Delegate rest = Delegate.Remove(current, handler);
		if (rest == null)
		{
			s_eventTable.Remove(eventType);
		}
		else
		{
			s_eventTable[eventType] = rest;
		}
	}

	public static void OnBroadcasting(string eventType, MessengerMode mode)
	{
		if (mode == MessengerMode.REQUIRE_LISTENER && !s_eventTable.ContainsKey(eventType))
		{
			throw new BroadcastException(string.Format("Broadcasting message {0} but no listener found.", eventType));
		}
	}

	/// <summary>
	/// A snapshot of the listeners, so a listener may be removed during the broadcast.
	/// Listeners of another delegate type than the broadcast's throw BroadcastException.
	/// </summary>
	public static IEnumerable<TDelegate> GetInvocationList<TDelegate>(string eventType)
	{
		Delegate current;
		if (!s_eventTable.TryGetValue(eventType, out current))
		{
			return new TDelegate[0];
		}
		if (!(current is TDelegate))
		{
			throw new BroadcastException(string.Format("Broadcasting message {0} as {1}, but its listeners have type {2}.",
				eventType, typeof(TDelegate).Name, current.GetType().Name));
		}
		return current.GetInvocationList().Cast<TDelegate>().ToArray();
	}

	public class BroadcastException : Exception
	{
		public BroadcastException(string msg) : base(msg)
		{
		}
	}

	public class ListenerException : Exception
	{
		public ListenerException(string msg) : base(msg)
		{
		}
	}
}
