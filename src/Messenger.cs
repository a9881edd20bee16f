/*
 * Routes named events with two to five typed, by-reference arguments to handlers keyed on a
 * GameObject. Each class builds the same key, the GameObject paired with the event name's hash
 * code, and hands it to MessengerInternal to add or remove a handler. Broadcast looks that key up
 * in MessengerInternal.s_EventRegistry, then walks the target's Transform children depth first.
 * The two-argument form can be told to skip the children. BroadcastToAllListeners ignores the
 * object filter and runs whatever handler list MessengerInternal.OnBroadcastToAll supplies for the
 * name. Arguments pass by ref, so a change made by one handler is seen by every later handler and
 * by the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections;


/// <summary>
/// Enables events to be broadcast to non-MonoBehaviour objects.
/// Objects can receive events on one or more signatures with
/// public void ___(int iValue, object Param1, object Param2 = null, object Param3 = null) {}
/// and register for messages with
/// Messenger.AddListener( gameObject, "blah", ___ );
/// where gameobject defines the filter for the message.
/// </summary>

public static class Messenger<Type1, Type2>
{
    /// <summary>
    /// Adds a Messenger listener.
    /// </summary>
    public static void AddListener(UnityEngine.GameObject GameObject, string EventName, Callback<Type1, Type2> Handler)
    {
        // The key stores only EventName.GetHashCode(), so names are told apart by their hash codes
        // alone. A null EventName throws NullReferenceException here before anything is
        // registered.
        KeyValuePair<UnityEngine.GameObject, int> EventKey = new KeyValuePair<UnityEngine.GameObject, int>(GameObject, EventName.GetHashCode());
        // A handler added here is found by any Broadcast on the same key, but only a Broadcast
        // with these same type arguments can call it; any other arity or argument type throws at
        // the cast in Broadcast.
        MessengerInternal.OnListenerAdding(EventKey, Handler);
    }

    /// <summary>
    /// Removes a Messenger listener.
    /// </summary>
    public static void RemoveListener(UnityEngine.GameObject GameObject, string EventName, Callback<Type1, Type2> Handler)
    {
        // The key is rebuilt the same way as in AddListener, so pass the same GameObject and event
        // name that were used when adding.
        KeyValuePair<UnityEngine.GameObject, int> EventKey = new KeyValuePair<UnityEngine.GameObject, int>(GameObject, EventName.GetHashCode());
        MessengerInternal.OnListenerRemoving(EventKey, Handler);
    }

    /// <summary>
    /// Broadcast event to listeners.
    /// </summary>

    public static bool Broadcast(UnityEngine.GameObject GameObject, string EventName, ref Type1 Argument1, ref Type2 Argument2, bool IgnoreChildren = false)
    {
        // Reports only whether a handler ran on this GameObject itself; the results of the
        // recursive calls for children are discarded.
        bool bWasBroadcast = false;

        KeyValuePair<UnityEngine.GameObject, int> EventKey = new KeyValuePair<UnityEngine.GameObject, int>(GameObject, EventName.GetHashCode());
        Delegate MatchingHandler;
        // A missing key is not an error: nothing runs for this object and the walk still continues
        // into the children.
        if (MessengerInternal.s_EventRegistry.TryGetValue(EventKey, out MatchingHandler))
        {
            // The registry holds a plain Delegate, so this as-cast is the check that the
            // listener's signature matches these type arguments.
            Callback<Type1, Type2> TempHandler = MatchingHandler as Callback<Type1, Type2>;
            if (TempHandler != null)
            {
                TempHandler(ref Argument1, ref Argument2);
                bWasBroadcast = true;
            }
            else
            {
                // A key that is present but holds a mismatched delegate type throws instead of
                // being skipped. The message shows EventKey.Value, which is the name's hash code,
                // not the name.
                throw new Exception(string.Format("Broadcasting message {0} but listeners have a different signature than the broadcaster.", EventKey.Value));
            }
        }

        // This is apparently super gross and super slow
        if (!IgnoreChildren)
        {
            // The recursive call leaves IgnoreChildren at its default of false, so the flag only
            // decides whether to descend at all; with true, only the given object is checked.
            // Example: root R has child A, and A has child B. Broadcast(R) runs the handlers on R,
            // then A, then B, and returns true only if R had one.
            foreach (UnityEngine.Transform Child in GameObject.transform)
            {
                Broadcast(Child.gameObject, EventName, ref Argument1, ref Argument2);
            }
        }

        return bWasBroadcast;
    }

    public static bool BroadcastToAllListeners(string EventName, ref Type1 Argument1, ref Type2 Argument2)
    {
        bool bWasBroadcast = false;

        // Filled through the ref argument by MessengerInternal.OnBroadcastToAll; it stays null
        // when that call supplies no list.
        ArrayList UberHandlers = null;

        MessengerInternal.OnBroadcastToAll(EventName, ref UberHandlers);

        if (UberHandlers != null)
        {
            // A foreach over an ArrayList casts each element to this Callback type. An element of
            // another delegate type throws InvalidCastException partway through, after the earlier
            // handlers have already run.
            foreach (Callback<Type1, Type2> UberHandler in UberHandlers)
            {
                UberHandler(ref Argument1, ref Argument2);
            }
            // True whenever a list came back, even an empty one where no handler ran.
            bWasBroadcast = true;
        }
        return bWasBroadcast;
    }

}

/// <summary>
/// Same key scheme as the two-argument form, with three ref arguments. Here Broadcast has no
/// IgnoreChildren option and always descends into every child.
/// </summary>
public static class Messenger<Type1, Type2, Type3>
{
    /// <summary>
    /// Adds a Messenger listener.
    /// </summary>
    public static void AddListener(UnityEngine.GameObject GameObject, string EventName, Callback<Type1, Type2, Type3> Handler)
    {
        KeyValuePair<UnityEngine.GameObject, int> EventKey = new KeyValuePair<UnityEngine.GameObject, int>(GameObject, EventName.GetHashCode());
        MessengerInternal.OnListenerAdding(EventKey, Handler);
    }

    /// <summary>
    /// Removes a Messenger listener.
    /// </summary>
    public static void RemoveListener(UnityEngine.GameObject GameObject, string EventName, Callback<Type1, Type2, Type3> Handler)
    {
        KeyValuePair<UnityEngine.GameObject, int> EventKey = new KeyValuePair<UnityEngine.GameObject, int>(GameObject, EventName.GetHashCode());
        MessengerInternal.OnListenerRemoving(EventKey, Handler);
    }

    /// <summary>
    /// Broadcast event to listeners.
    /// </summary>

    public static bool Broadcast(UnityEngine.GameObject GameObject, string EventName, ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3)
    {
        // As in the two-argument form, the result covers only this GameObject, not its children.
        bool bWasBroadcast = false;

        KeyValuePair<UnityEngine.GameObject, int> EventKey = new KeyValuePair<UnityEngine.GameObject, int>(GameObject, EventName.GetHashCode());
        Delegate MatchingHandler;
        if (MessengerInternal.s_EventRegistry.TryGetValue(EventKey, out MatchingHandler))
        {
            Callback<Type1, Type2, Type3> TempHandler = MatchingHandler as Callback<Type1, Type2, Type3>;
            if (TempHandler != null)
            {
                TempHandler(ref Argument1, ref Argument2, ref Argument3);
                bWasBroadcast = true;
            }
            else
            {
                throw new Exception(string.Format("Broadcasting message {0} but listeners have a different signature than the broadcaster.", EventKey.Value));
            }
        }

        // This is apparently super gross and super slow
        foreach (UnityEngine.Transform Child in GameObject.transform)
        {
            // Always recurses; this overload cannot be limited to the given object.
            Broadcast(Child.gameObject, EventName, ref Argument1, ref Argument2, ref Argument3);
        }

        return bWasBroadcast;
    }

    public static bool BroadcastToAllListeners(string EventName, ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3)
    {
        bool bWasBroadcast = false;

        ArrayList UberHandlers = null;

        MessengerInternal.OnBroadcastToAll(EventName, ref UberHandlers);

        if (UberHandlers != null)
        {
            // Same cast rule as above: an element that is not a Callback of these three types
            // throws InvalidCastException during the loop.
            foreach (Callback<Type1, Type2, Type3> UberHandler in UberHandlers)
            {
                UberHandler(ref Argument1, ref Argument2, ref Argument3);
            }
            bWasBroadcast = true;
        }
        return bWasBroadcast;
    }

}

/// <summary>
/// Four-argument variant of the same scheme; Broadcast always visits all descendants, as in the
/// three-argument form.
/// </summary>
public static class Messenger<Type1, Type2, Type3, Type4>
{
    /// <summary>
    /// Adds a Messenger listener.
    /// </summary>
    public static void AddListener(UnityEngine.GameObject GameObject, string EventName, Callback<Type1, Type2, Type3, Type4> Handler)
    {
        KeyValuePair<UnityEngine.GameObject, int> EventKey = new KeyValuePair<UnityEngine.GameObject, int>(GameObject, EventName.GetHashCode());
        MessengerInternal.OnListenerAdding(EventKey, Handler);
    }

    /// <summary>
    /// Removes a Messenger listener.
    /// </summary>
    public static void RemoveListener(UnityEngine.GameObject GameObject, string EventName, Callback<Type1, Type2, Type3, Type4> Handler)
    {
        KeyValuePair<UnityEngine.GameObject, int> EventKey = new KeyValuePair<UnityEngine.GameObject, int>(GameObject, EventName.GetHashCode());
        MessengerInternal.OnListenerRemoving(EventKey, Handler);
    }

    /// <summary>
    /// Broadcast event to listeners.
    /// </summary>

    public static bool Broadcast(UnityEngine.GameObject GameObject, string EventName, ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3, ref Type4 Argument4)
    {
        bool bWasBroadcast = false;

        KeyValuePair<UnityEngine.GameObject, int> EventKey = new KeyValuePair<UnityEngine.GameObject, int>(GameObject, EventName.GetHashCode());
        Delegate MatchingHandler;
        // A key registered through another arity of Messenger is found here too, and then fails
        // the cast below and throws.
        if (MessengerInternal.s_EventRegistry.TryGetValue(EventKey, out MatchingHandler))
        {
            Callback<Type1, Type2, Type3, Type4> TempHandler = MatchingHandler as Callback<Type1, Type2, Type3, Type4>;
            if (TempHandler != null)
            {
                TempHandler(ref Argument1, ref Argument2, ref Argument3, ref Argument4);
                bWasBroadcast = true;
            }
            else
            {
                throw new Exception(string.Format("Broadcasting message {0} but listeners have a different signature than the broadcaster.", EventKey.Value));
            }
        }

        // This is apparently super gross and super slow
        foreach (UnityEngine.Transform Child in GameObject.transform)
        {
            Broadcast(Child.gameObject, EventName, ref Argument1, ref Argument2, ref Argument3, ref Argument4);
        }

        return bWasBroadcast;
    }

    public static bool BroadcastToAllListeners(string EventName, ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3, ref Type4 Argument4)
    {
        bool bWasBroadcast = false;

        ArrayList UberHandlers = null;

        MessengerInternal.OnBroadcastToAll(EventName, ref UberHandlers);

        if (UberHandlers != null)
        {
            foreach (Callback<Type1, Type2, Type3, Type4> UberHandler in UberHandlers)
            {
                UberHandler(ref Argument1, ref Argument2, ref Argument3, ref Argument4);
            }
            bWasBroadcast = true;
        }
        return bWasBroadcast;
    }

}

/// <summary>
/// Five-argument variant; it behaves like the four-argument form apart from the extra ref argument.
/// </summary>
public static class Messenger<Type1, Type2, Type3, Type4, Type5>
{
    /// <summary>
    /// Adds a Messenger listener.
    /// </summary>
    public static void AddListener(UnityEngine.GameObject GameObject, string EventName, Callback<Type1, Type2, Type3, Type4, Type5> Handler)
    {
        KeyValuePair<UnityEngine.GameObject, int> EventKey = new KeyValuePair<UnityEngine.GameObject, int>(GameObject, EventName.GetHashCode());
        MessengerInternal.OnListenerAdding(EventKey, Handler);
    }

    /// <summary>
    /// Removes a Messenger listener.
    /// </summary>
    public static void RemoveListener(UnityEngine.GameObject GameObject, string EventName, Callback<Type1, Type2, Type3, Type4, Type5> Handler)
    {
        KeyValuePair<UnityEngine.GameObject, int> EventKey = new KeyValuePair<UnityEngine.GameObject, int>(GameObject, EventName.GetHashCode());
        MessengerInternal.OnListenerRemoving(EventKey, Handler);
    }

    /// <summary>
    /// Broadcast event to listeners.
    /// </summary>

    public static bool Broadcast(UnityEngine.GameObject GameObject, string EventName, ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3, ref Type4 Argument4, ref Type5 Argument5)
    {
        bool bWasBroadcast = false;

        KeyValuePair<UnityEngine.GameObject, int> EventKey = new KeyValuePair<UnityEngine.GameObject, int>(GameObject, EventName.GetHashCode());
        Delegate MatchingHandler;
        if (MessengerInternal.s_EventRegistry.TryGetValue(EventKey, out MatchingHandler))
        {
            Callback<Type1, Type2, Type3, Type4, Type5> TempHandler = MatchingHandler as Callback<Type1, Type2, Type3, Type4, Type5>;
            if (TempHandler != null)
            {
                TempHandler(ref Argument1, ref Argument2, ref Argument3, ref Argument4, ref Argument5);
                bWasBroadcast = true;
            }
            else
            {
                throw new Exception(string.Format("Broadcasting message {0} but listeners have a different signature than the broadcaster.", EventKey.Value));
            }
        }

        // This is apparently super gross and super slow
        foreach (UnityEngine.Transform Child in GameObject.transform)
        {
            Broadcast(Child.gameObject, EventName, ref Argument1, ref Argument2, ref Argument3, ref Argument4, ref Argument5);
        }

        return bWasBroadcast;
    }

    public static bool BroadcastToAllListeners(string EventName, ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3, ref Type4 Argument4, ref Type5 Argument5)
    {
        bool bWasBroadcast = false;

        ArrayList UberHandlers = null;

        MessengerInternal.OnBroadcastToAll(EventName, ref UberHandlers);

        if (UberHandlers != null)
        {
            // The result is true for any non-null list, and an element of another delegate type
            // throws InvalidCastException during the loop.
            foreach (Callback<Type1, Type2, Type3, Type4, Type5> UberHandler in UberHandlers)
            {
                UberHandler(ref Argument1, ref Argument2, ref Argument3, ref Argument4, ref Argument5);
            }
            bWasBroadcast = true;
        }
        return bWasBroadcast;
    }

}
