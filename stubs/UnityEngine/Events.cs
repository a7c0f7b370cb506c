// Stand-in for UnityEngine.Events: UnityEvent keeps runtime listeners and the persistent ones a view
// sets (what the inspector holds), and invokes the persistent ones, then the runtime ones, in order.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        readonly List<KeyValuePair<Object, string>> persistent = new List<KeyValuePair<Object, string>>();

        public abstract void RemoveAllListeners();

        /// <summary>A call set in the inspector: a method of a component or object, by name.</summary>
        public void AddPersistentListener(Object target, string method)
        {
            persistent.Add(new KeyValuePair<Object, string>(target, method));
        }

        /// <summary>A copy with the persistent calls only, their targets mapped (as Instantiate copies them).</summary>
        public UnityEventBase CopyPersistent(Func<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var call in persistent) copy.persistent.Add(new KeyValuePair<Object, string>(map(call.Key), call.Value));
            return copy;
        }

        protected void InvokePersistent(object[] args)
        {
            foreach (var call in persistent.ToArray())
            {
                if (call.Key == null) continue;
                MethodInfo m = call.Key.GetType().GetMethod(call.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                m.Invoke(call.Key, m.GetParameters().Length == 0 ? null : args);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public override void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction l in listeners.ToArray()) l();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public override void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg)
        {
            InvokePersistent(new object[] { arg });
            foreach (UnityAction<T0> l in listeners.ToArray()) l(arg);
        }
    }
}
