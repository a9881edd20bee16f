using System;
using System.Collections.Generic;
using System.Collections;


/// <summary>
/// The registry behind every Messenger form: one combined delegate per (object, event name hash).
/// </summary>
public static class MessengerInternal
{
    public static Dictionary<KeyValuePair<UnityEngine.GameObject, int>, Delegate> s_EventRegistry = new Dictionary<KeyValuePair<UnityEngine.GameObject, int>, Delegate>();

    /// <summary>
    /// Combines the handler into the key's delegate; a handler of another signature throws.
    /// </summary>
    public static void OnListenerAdding(KeyValuePair<UnityEngine.GameObject, int> EventKey, Delegate ListenerBeingAdded)
    {
        Delegate CurrentHandler;
        if (s_EventRegistry.TryGetValue(EventKey, out CurrentHandler) && CurrentHandler.GetType() != ListenerBeingAdded.GetType())
        {
            throw new Exception(string.Format("Attempting to add listener with inconsistent signature for event {0}. Current listeners have type {1} and listener being added has type {2}", EventKey.Value, CurrentHandler.GetType().Name, ListenerBeingAdded.GetType().Name));
        }
        s_EventRegistry[EventKey] = Delegate.Combine(CurrentHandler, ListenerBeingAdded);
    }

    /// <summary>
    /// Removes the handler; the key goes when its last handler does. Removing an unknown handler
    /// does nothing.
    /// </summary>
    public static void OnListenerRemoving(KeyValuePair<UnityEngine.GameObject, int> EventKey, Delegate ListenerBeingRemoved)
    {
        Delegate CurrentHandler;
        if (!s_EventRegistry.TryGetValue(EventKey, out CurrentHandler))
        {
            return;
        }
        if (CurrentHandler.GetType() != ListenerBeingRemoved.GetType())
        {
            throw new Exception(string.Format("Attempting to remove listener with inconsistent signature for event {0}. Current listeners have type {1} and listener being removed has type {2}", EventKey.Value, CurrentHandler.GetType().Name, ListenerBeingRemoved.GetType().Name));
        }
        CurrentHandler = Delegate.Remove(CurrentHandler, ListenerBeingRemoved);
        if (null == CurrentHandler)
        {
            s_EventRegistry.Remove(EventKey);
        }
        else
        {
            s_EventRegistry[EventKey] = CurrentHandler;
        }
    }

    /// <summary>
    /// Gathers the delegates of every object registered under the event name; Handlers stays null
    /// when there are none. Objects destroyed without removing their listeners are skipped.
    /// </summary>
    public static void OnBroadcastToAll(string EventName, ref ArrayList Handlers)
    {
        int EventHash = EventName.GetHashCode();
        foreach (KeyValuePair<KeyValuePair<UnityEngine.GameObject, int>, Delegate> Entry in s_EventRegistry)
        {
            if (Entry.Key.Value == EventHash && null != Entry.Key.Key)
            {
                if (null == Handlers)
                {
                    Handlers = new ArrayList();
                }
                Handlers.Add(Entry.Value);
            }
        }
    }
}
