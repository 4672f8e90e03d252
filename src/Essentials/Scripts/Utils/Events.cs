/*
 * Keeps one multicast delegate per event type in a static dictionary. Adding and removing rebuild
 * that delegate, and Raise does nothing when the type has no entry or its entry was emptied.
 */
using System;
using System.Collections.Generic;

// A global event bus: Raise<T> calls every listener added for exactly T.
public static class Events
{
	private static readonly Dictionary<Type, Delegate> listeners = new Dictionary<Type, Delegate>();

	public static void AddListener<T>(Action<T> listener)
	{
		listeners.TryGetValue(typeof(T), out Delegate current);
		// With no entry, current is null and Combine stores the listener itself; adding the same
		// listener twice makes it run twice per Raise.
		listeners[typeof(T)] = Delegate.Combine(current, listener);
	}

	public static void RemoveListener<T>(Action<T> listener)
	{
		if (listeners.TryGetValue(typeof(T), out Delegate current))
		{
			listeners[typeof(T)] = Delegate.Remove(current, listener);
		}
	}

	public static void Raise<T>(T ev)
	{
		if (listeners.TryGetValue(typeof(T), out Delegate current))
		{
			(current as Action<T>)?.Invoke(ev);
		}
	}
}
