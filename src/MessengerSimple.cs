using System;
using System.Collections.Generic;
using System.Collections;


/// <summary>
/// The forms without arguments and with one argument, in the same scheme as Messenger.cs.
/// </summary>
public static class Messenger
{
    /// <summary>
    /// Adds a Messenger listener.
    /// </summary>
    public static void AddListener(UnityEngine.GameObject GameObject, string EventName, Callback Handler)
    {
        KeyValuePair<UnityEngine.GameObject, int> EventKey = new KeyValuePair<UnityEngine.GameObject, int>(GameObject, EventName.GetHashCode());
        MessengerInternal.OnListenerAdding(EventKey, Handler);
    }

    /// <summary>
    /// Removes a Messenger listener.
    /// </summary>
    public static void RemoveListener(UnityEngine.GameObject GameObject, string EventName, Callback Handler)
    {
        KeyValuePair<UnityEngine.GameObject, int> EventKey = new KeyValuePair<UnityEngine.GameObject, int>(GameObject, EventName.GetHashCode());
        MessengerInternal.OnListenerRemoving(EventKey, Handler);
    }

    /// <summary>
    /// Broadcast event to listeners on the object and, unless IgnoreChildren, on all its
    /// descendants.
    /// </summary>
    public static bool Broadcast(UnityEngine.GameObject GameObject, string EventName, bool IgnoreChildren = false)
    {
        bool bWasBroadcast = false;

        KeyValuePair<UnityEngine.GameObject, int> EventKey = new KeyValuePair<UnityEngine.GameObject, int>(GameObject, EventName.GetHashCode());
        Delegate MatchingHandler;
        if (MessengerInternal.s_EventRegistry.TryGetValue(EventKey, out MatchingHandler))
        {
            Callback TempHandler = MatchingHandler as Callback;
            if (TempHandler != null)
            {
                TempHandler();
                bWasBroadcast = true;
            }
            else
            {
                throw new Exception(string.Format("Broadcasting message {0} but listeners have a different signature than the broadcaster.", EventKey.Value));
            }
        }

        if (!IgnoreChildren)
        {
            foreach (UnityEngine.Transform Child in GameObject.transform)
            {
                Broadcast(Child.gameObject, EventName);
            }
        }

        // True only if this object itself had a handler.
        return bWasBroadcast;
    }

    /// <summary>
    /// Broadcast event to every listener of the name; false when nobody heard it.
    /// </summary>
    public static bool BroadcastToAllListeners(string EventName)
    {
        bool bWasBroadcast = false;

        ArrayList UberHandlers = null;

        MessengerInternal.OnBroadcastToAll(EventName, ref UberHandlers);

        if (UberHandlers != null)
        {
            foreach (Callback UberHandler in UberHandlers)
            {
                UberHandler();
            }
            bWasBroadcast = true;
        }
        return bWasBroadcast;
    }

}

public static class Messenger<Type1>
{
    /// <summary>
    /// Adds a Messenger listener.
    /// </summary>
    public static void AddListener(UnityEngine.GameObject GameObject, string EventName, Callback<Type1> Handler)
    {
        KeyValuePair<UnityEngine.GameObject, int> EventKey = new KeyValuePair<UnityEngine.GameObject, int>(GameObject, EventName.GetHashCode());
        MessengerInternal.OnListenerAdding(EventKey, Handler);
    }

    /// <summary>
    /// Removes a Messenger listener.
    /// </summary>
    public static void RemoveListener(UnityEngine.GameObject GameObject, string EventName, Callback<Type1> Handler)
    {
        KeyValuePair<UnityEngine.GameObject, int> EventKey = new KeyValuePair<UnityEngine.GameObject, int>(GameObject, EventName.GetHashCode());
        MessengerInternal.OnListenerRemoving(EventKey, Handler);
    }

    /// <summary>
    /// Broadcast event to listeners on the object and, unless IgnoreChildren, on all its
    /// descendants.
    /// </summary>
    public static bool Broadcast(UnityEngine.GameObject GameObject, string EventName, ref Type1 Argument1, bool IgnoreChildren = false)
    {
        bool bWasBroadcast = false;

        KeyValuePair<UnityEngine.GameObject, int> EventKey = new KeyValuePair<UnityEngine.GameObject, int>(GameObject, EventName.GetHashCode());
        Delegate MatchingHandler;
        if (MessengerInternal.s_EventRegistry.TryGetValue(EventKey, out MatchingHandler))
        {
            Callback<Type1> TempHandler = MatchingHandler as Callback<Type1>;
            if (TempHandler != null)
            {
                TempHandler(ref Argument1);
                bWasBroadcast = true;
            }
            else
            {
                throw new Exception(string.Format("Broadcasting message {0} but listeners have a different signature than the broadcaster.", EventKey.Value));
            }
        }

        if (!IgnoreChildren)
        {
            foreach (UnityEngine.Transform Child in GameObject.transform)
            {
                Broadcast(Child.gameObject, EventName, ref Argument1);
            }
        }

        // True only if this object itself had a handler.
        return bWasBroadcast;
    }

    /// <summary>
    /// Broadcast event to every listener of the name; false when nobody heard it.
    /// </summary>
    public static bool BroadcastToAllListeners(string EventName, ref Type1 Argument1)
    {
        bool bWasBroadcast = false;

        ArrayList UberHandlers = null;

        MessengerInternal.OnBroadcastToAll(EventName, ref UberHandlers);

        if (UberHandlers != null)
        {
            foreach (Callback<Type1> UberHandler in UberHandlers)
            {
                UberHandler(ref Argument1);
            }
            bWasBroadcast = true;
        }
        return bWasBroadcast;
    }

}
