// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvents holding listeners.
// Instantiate clones an event with each listener whose target is in the cloned hierarchy rebound
// to the clone's counterpart (Unity does this for the listeners it serializes).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        protected List<Delegate> listeners = new List<Delegate>();

        public void RemoveAllListeners() { listeners.Clear(); }

        protected void Call(params object[] args)
        {
            foreach (Delegate d in listeners.ToArray()) {
                try { d.DynamicInvoke(args); }
                catch (System.Reflection.TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }

        /// <summary>
        /// Every listener is copied, including those added by AddListener. Unity copies only
        /// persistent listeners set in the Inspector, so listeners added at runtime are not on a
        /// Unity clone.
        /// </summary>
        internal UnityEventBase CloneRemapped(Func<object, object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (Delegate d in listeners) {
                object target = map(d.Target);
                copy.listeners.Add(target == d.Target ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method));
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void Invoke() { Call(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void Invoke(T0 arg0) { Call(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { listeners.Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { Call(arg0, arg1); }
    }
}
