/*
 * The table and checks that the Messenger classes share: each event name holds one delegate of a
 * single signature; adding or removing another signature, or broadcasting in REQUIRE_LISTENER mode
 * to a name nobody listens to, throws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// These are the four signatures a listener may have. Each name stores a delegate of one type, so a
/// Callback&lt;int&gt; and a Callback&lt;string&gt; can't share a name.
/// </summary>
public delegate void Callback();
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);
public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);

public enum MessengerMode
{
    DONT_REQUIRE_LISTENER,
    REQUIRE_LISTENER,
}

public static class MessengerInternal
{
    /// <summary>
    /// A name keeps a null value between OnListenerAdding and the caller storing the combined
    /// delegate. OnListenerRemoved drops the key once the value is null again.
    /// </summary>
    public static readonly Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();
    public static readonly MessengerMode DEFAULT_MODE = MessengerMode.DONT_REQUIRE_LISTENER;

    public static void OnListenerAdding(string eventType, Delegate listenerBeingAdded)
    {
        if (!eventTable.ContainsKey(eventType))
        {
            // The null entry ensures that the indexer just below never throws for a new name.
            eventTable.Add(eventType, null);
        }

        Delegate d = eventTable[eventType];
        // A null entry accepts any delegate type. Otherwise the types must match exactly, so a
        // Callback<float> entry refuses a Callback<int>.
        if (d != null && d.GetType() != listenerBeingAdded.GetType())
        {
            throw new ListenerException("Messenger.AddListener " + eventType + ": holds " + d.GetType().Name + ", refused " + listenerBeingAdded.GetType().Name);
        }
    }

    public static void OnListenerRemoving(string eventType, Delegate listenerBeingRemoved)
    {
        if (!eventTable.ContainsKey(eventType))
        {
            throw new ListenerException("Messenger.RemoveListener " + eventType + ": unknown event");
        }

        Delegate d = eventTable[eventType];
        // An entry whose listeners have all been taken out but whose key is still present also
        // throws here.
        if (d == null || d.GetType() != listenerBeingRemoved.GetType())
        {
            throw new ListenerException("Messenger.RemoveListener " + eventType + ": holds " + (d == null ? "null" : d.GetType().Name) + ", refused " + listenerBeingRemoved.GetType().Name);
        }
    }

    /// <summary>
    /// This runs after the caller stores the reduced delegate. A name that was never added throws
    /// KeyNotFoundException at the indexer.
    /// </summary>
    public static void OnListenerRemoved(string eventType)
    {
        if (eventTable[eventType] == null)
        {
            eventTable.Remove(eventType);
        }
    }

    public static void OnBroadcasting(string eventType, MessengerMode mode)
    {
        // In DONT_REQUIRE_LISTENER mode, which is DEFAULT_MODE, an unknown name passes. A key
        // whose value is still null passes in either mode.
        if (mode == MessengerMode.REQUIRE_LISTENER && !eventTable.ContainsKey(eventType))
        {
            throw new BroadcastException("Messenger.Broadcast " + eventType + ": no listener");
        }
    }

    /// <summary>
    /// The exception is returned, not thrown, so the caller throws it where it detects the
    /// mismatch.
    /// </summary>
    public static BroadcastException CreateBroadcastSignatureException(string eventType)
    {
        return new BroadcastException("Messenger.Broadcast " + eventType + ": listeners take other arguments");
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
