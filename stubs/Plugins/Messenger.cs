// Stand-in for the Messenger event hub the game's plugins ship: named events without arguments.
using System;
using System.Collections.Generic;

public static class Messenger
{
    static readonly Dictionary<string, Action> s_events = new Dictionary<string, Action>();

    public static void AddListener(string eventType, Action handler)
    {
        s_events.TryGetValue(eventType, out Action a);
        s_events[eventType] = a + handler;
    }

    public static void RemoveListener(string eventType, Action handler)
    {
        if (s_events.TryGetValue(eventType, out Action a))
            s_events[eventType] = a - handler;
    }

    public static void Broadcast(string eventType)
    {
        if (s_events.TryGetValue(eventType, out Action a))
            a?.Invoke();
    }

    internal static void Reset()
    {
        s_events.Clear();
    }
}
