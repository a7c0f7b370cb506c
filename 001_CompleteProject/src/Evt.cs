using System;
using System.Collections.Generic;

namespace Evt
{
    public delegate void EvtDelegate();
    public delegate void EvtDelegate<T>(T arg);

    /// <summary>
    /// Handlers of one delegate type, by event name.
    /// </summary>
    public static class EvtBase<TDelegate> where TDelegate : class
    {
        private static readonly Dictionary<string, Delegate> handlers = new Dictionary<string, Delegate>();

        public static void Register(string eventName, TDelegate handler)
        {
            Delegate current;
            handlers.TryGetValue(eventName, out current);
            handlers[eventName] = Delegate.Combine(current, handler as Delegate);
        }

        public static void Unregister(string eventName, TDelegate handler)
        {
            Delegate current;
            if (handlers.TryGetValue(eventName, out current))
            {
                handlers[eventName] = Delegate.Remove(current, handler as Delegate);
            }
        }

        public static TDelegate Get(string eventName)
        {
            Delegate current;
            handlers.TryGetValue(eventName, out current);
            return current as TDelegate;
        }
    }
}

namespace GarraVel
{
    /// <summary>
    /// Sends an event to the EvtDelegate handlers registered under its name.
    /// </summary>
    public static class Evt
    {
        public static void Dispatch(string eventName)
        {
            global::Evt.EvtDelegate handler = global::Evt.EvtBase<global::Evt.EvtDelegate>.Get(eventName);
            if (handler != null)
            {
                handler();
            }
        }
    }

    /// <summary>
    /// Sends an event with an argument to the EvtDelegate&lt;T&gt; handlers registered under its name.
    /// </summary>
    public static class Evt<T>
    {
        public static void Dispatch(string eventName, T arg)
        {
            global::Evt.EvtDelegate<T> handler = global::Evt.EvtBase<global::Evt.EvtDelegate<T>>.Get(eventName);
            if (handler != null)
            {
                handler(arg);
            }
        }
    }
}
