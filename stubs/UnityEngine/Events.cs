// Stand-in for the Unity engine: UnityEngine.Events. UnityEvent calls its listeners in the order they were added.
using System;
using System.Collections.Generic;
namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 a);
    public delegate void UnityAction<T0, T1>(T0 a, T1 b);
    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized, so a clone made by Instantiate starts without them, as in Unity.
        [NonSerialized] List<Delegate> listeners;
        internal List<Delegate> calls => listeners ??= new List<Delegate>();
        public void RemoveAllListeners() => calls.Clear();
        // A copy is walked, so a listener may add or remove listeners while being called.
        internal Delegate[] Snapshot() => calls.ToArray();
        // Listeners set up with the scene (in the editor, in the engine): saved with the object, so a clone calls its own target.
        [Serializable]
        class PersistentCall
        {
            public Object target;
            public string method;
        }
        List<PersistentCall> persistent = new List<PersistentCall>();
        public void HostAddPersistentListener(Object target, string method) => persistent.Add(new PersistentCall { target = target, method = method });
        protected void InvokePersistent(object arg)
        {
            foreach (var p in persistent.ToArray())
            {
                var m = p.target.GetType().GetMethod(p.method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                try
                {
                    m.Invoke(p.target, m.GetParameters().Length == 0 ? null : new[] { arg });
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }
    }
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction a) => calls.Add(a);
        public void RemoveListener(UnityAction a) => calls.RemoveAll(d => d.Equals(a));
        public void Invoke()
        {
            InvokePersistent(null);
            foreach (UnityAction a in Snapshot())
                a();
        }
    }
    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> a) => calls.Add(a);
        public void Invoke(T0 arg)
        {
            InvokePersistent(arg);
            foreach (UnityAction<T0> a in Snapshot())
                a(arg);
        }
    }
}
