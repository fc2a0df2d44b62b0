// Stand-in for UnityEngine.Events (not Unity's code): runtime listeners, plus persistent ("inspector") listeners that Instantiate carries over.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        readonly List<Delegate> persistent = new List<Delegate>();
        readonly List<Delegate> listeners = new List<Delegate>();
        Delegate[] current;

        public int GetPersistentEventCount() => persistent.Count;
        public void RemoveAllListeners() => Change(() => listeners.Clear());

        internal void AddPersistent(Delegate call) => persistent.Add(call);
        protected void AddCall(Delegate call) => Change(() => listeners.Add(call));
        protected void RemoveCall(Delegate call) => Change(() => listeners.RemoveAll(d => d.Equals(call)));

        void Change(Action change)
        {
            change();
            current = null;
        }

        // Persistent calls first, then a snapshot of the runtime listeners.
        protected Delegate[] Prepare(object[] eventArgs)
        {
            foreach (Delegate call in persistent.ToArray())
                try
                {
                    call.DynamicInvoke(eventArgs);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            // The runtime snapshot is taken only after the persistent calls have run, so a runtime
            // listener that one of them adds is called in this same Invoke; Unity builds one list
            // of persistent and runtime calls before calling any of them.
            return current ??= listeners.ToArray();
        }

        // A fresh event for an Instantiate copy: no runtime listeners; persistent ones point at the copies.
        internal UnityEventBase CopyFresh(Func<object, object> remap)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (Delegate call in persistent)
            {
                object target = remap(call.Target);
                copy.persistent.Add(target == call.Target ? call : Delegate.CreateDelegate(call.GetType(), target, call.Method));
            }
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);

        public void Invoke()
        {
            foreach (UnityAction call in Prepare(Array.Empty<object>()))
                call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Prepare(new object[] { arg0 }))
                call(arg0);
        }
    }
}

// Stand-in for UnityEditor's UnityEventTools (not Unity's code): lets the host wire listeners the way the inspector does.
namespace UnityEditor.Events
{
    using UnityEngine.Events;

    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) => unityEvent.AddPersistent(call);
    }
}
