/*
 * Keeps one UnityEvent per event name. It is created by the first StartListening call for that
 * name and is never removed, so every listener added under a name shares that event and
 * TriggerEvent calls them all.
 */
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// Game events by name (EventName): listeners start and stop listening, TriggerEvent calls them.
/// </summary>
public static class EventManager
{
    private static readonly Dictionary<string, UnityEvent> events = new Dictionary<string, UnityEvent>();

    public static void StartListening(string eventName, UnityAction listener)
    {
        UnityEvent evt;
        if (!events.TryGetValue(eventName, out evt))
        {
            evt = new UnityEvent();
            events.Add(eventName, evt);
        }
        evt.AddListener(listener);
    }

    public static void StopListening(string eventName, UnityAction listener)
    {
        UnityEvent evt;
        if (events.TryGetValue(eventName, out evt))
        {
            evt.RemoveListener(listener);
        }
    }

    /// <summary>
    /// A name that nobody has listened to is skipped without error. A name whose listeners were all
    /// removed still invokes its now empty event.
    /// </summary>
    public static void TriggerEvent(string eventName)
    {
        UnityEvent evt;
        if (events.TryGetValue(eventName, out evt))
        {
            evt.Invoke();
        }
    }
}
