/*
 * Lets code publish and subscribe to named events carrying zero to three typed arguments. All four
 * classes share one dictionary from MessengerInternal, so each event name is tied to a single
 * callback signature across every variant. AddListener and RemoveListener call MessengerInternal
 * hooks before changing the stored delegate. Broadcast calls a hook, looks up the name and invokes
 * the delegate synchronously, in the order listeners were added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public static class Messenger
{
    static private Dictionary<string, Delegate> eventTable = MessengerInternal.eventTable;
    static public void AddListener(string eventType, Callback handler)
    {
        MessengerInternal.OnListenerAdding(eventType, handler);
        // The indexer throws KeyNotFoundException unless the name is already in the table by this
        // point. The cast throws InvalidCastException if a different signature is stored. A stored
        // null adds cleanly, and adding the same handler twice makes it run twice per broadcast.
        eventTable[eventType] = (Callback)eventTable[eventType] + handler;
    }

    static public void RemoveListener(string eventType, Callback handler)
    {
        MessengerInternal.OnListenerRemoving(eventType, handler);   
        // Subtraction removes the last occurrence of the handler. Removing the only one yields
        // null, which is stored before OnListenerRemoved runs.
        eventTable[eventType] = (Callback)eventTable[eventType] - handler;
        MessengerInternal.OnListenerRemoved(eventType);
    }

    static public void Broadcast(string eventType)
    {
        Broadcast(eventType, MessengerInternal.DEFAULT_MODE);
    }

    static public void Broadcast(string eventType, MessengerMode mode)
    {

        MessengerInternal.OnBroadcasting(eventType, mode);
        
        Delegate d;
        // A name with no entry is not an error; the method simply calls nothing.
        if (eventTable.TryGetValue(eventType, out d))
        {
            Callback callback = d as Callback;

            if (callback != null)
            {
                callback();
            }
            else
            {
                // Reached when a different signature is stored, such as a Callback<int> under a
                // name broadcast with no argument, and also when the stored value is null.
                throw MessengerInternal.CreateBroadcastSignatureException(eventType);
            }
        }
    }
}


/// <summary>
/// Works like Messenger, except that one argument is passed unchanged to every listener.
/// </summary>
static public class Messenger<T>
{
    /// <summary>
    /// Each closed generic type, such as Messenger&lt;int&gt;, has its own copy of this field, but
    /// every copy refers to the same dictionary.
    /// </summary>
    static private Dictionary<string, Delegate> eventTable = MessengerInternal.eventTable;

    static public void AddListener(string eventType, Callback<T> handler)
    {
        MessengerInternal.OnListenerAdding(eventType, handler);
        eventTable[eventType] = (Callback<T>)eventTable[eventType] + handler;
    }

    static public void RemoveListener(string eventType, Callback<T> handler)
    {
        MessengerInternal.OnListenerRemoving(eventType, handler);
        eventTable[eventType] = (Callback<T>)eventTable[eventType] - handler;
        MessengerInternal.OnListenerRemoved(eventType);
    }

    static public void Broadcast(string eventType, T arg1)
    {
        Broadcast(eventType, arg1, MessengerInternal.DEFAULT_MODE);
    }

    static public void Broadcast(string eventType, T arg1, MessengerMode mode)
    {
        MessengerInternal.OnBroadcasting(eventType, mode);

        Delegate d;
        if (eventTable.TryGetValue(eventType, out d))
        {
            Callback<T> callback = d as Callback<T>;

            if (callback != null)
            {
                // If a listener throws, the exception reaches the broadcaster, and the listeners
                // after it in the invocation list do not run.
                callback(arg1);
            }
            else
            {
                throw MessengerInternal.CreateBroadcastSignatureException(eventType);
            }
        }
    }

}

/// <summary>
/// The same flow with two arguments, so the name must have been registered as Callback&lt;T, U&gt;
/// with exactly these types.
/// </summary>
static public class Messenger<T, U>
{
    static private Dictionary<string, Delegate> eventTable = MessengerInternal.eventTable;

    static public void AddListener(string eventType, Callback<T, U> handler)
    {
        MessengerInternal.OnListenerAdding(eventType, handler);
        eventTable[eventType] = (Callback<T, U>)eventTable[eventType] + handler;
    }

    static public void RemoveListener(string eventType, Callback<T, U> handler)
    {
        MessengerInternal.OnListenerRemoving(eventType, handler);
        eventTable[eventType] = (Callback<T, U>)eventTable[eventType] - handler;
        MessengerInternal.OnListenerRemoved(eventType);
    }

    static public void Broadcast(string eventType, T arg1, U arg2)
    {
        Broadcast(eventType, arg1, arg2, MessengerInternal.DEFAULT_MODE);
    }

    static public void Broadcast(string eventType, T arg1, U arg2, MessengerMode mode)
    {
        MessengerInternal.OnBroadcasting(eventType, mode);

        Delegate d;
        if (eventTable.TryGetValue(eventType, out d))
        {
            Callback<T, U> callback = d as Callback<T, U>;

            if (callback != null)
            {
                callback(arg1, arg2);
            }
            else
            {
                throw MessengerInternal.CreateBroadcastSignatureException(eventType);
            }
        }
    }

}

/// <summary>
/// The same flow with three arguments; a name registered under another type list throws on add or
/// broadcast.
/// </summary>
static public class Messenger<T, U, V>
{
    static private Dictionary<string, Delegate> eventTable = MessengerInternal.eventTable;

    static public void AddListener(string eventType, Callback<T, U, V> handler)
    {
        MessengerInternal.OnListenerAdding(eventType, handler);
        eventTable[eventType] = (Callback<T, U, V>)eventTable[eventType] + handler;
    }

    static public void RemoveListener(string eventType, Callback<T, U, V> handler)
    {
        MessengerInternal.OnListenerRemoving(eventType, handler);
        eventTable[eventType] = (Callback<T, U, V>)eventTable[eventType] - handler;
        MessengerInternal.OnListenerRemoved(eventType);
    }

    static public void Broadcast(string eventType, T arg1, U arg2, V arg3)
    {
        Broadcast(eventType, arg1, arg2, arg3, MessengerInternal.DEFAULT_MODE);
    }

    static public void Broadcast(string eventType, T arg1, U arg2, V arg3, MessengerMode mode)
    {
        MessengerInternal.OnBroadcasting(eventType, mode);

        Delegate d;
        if (eventTable.TryGetValue(eventType, out d))
        {
            Callback<T, U, V> callback = d as Callback<T, U, V>;

            if (callback != null)
            {
                callback(arg1, arg2, arg3);
            }
            else
            {
                throw MessengerInternal.CreateBroadcastSignatureException(eventType);
            }
        }
    }

}
