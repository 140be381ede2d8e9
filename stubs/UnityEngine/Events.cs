// Stand-in for the Unity engine: UnityEngine.Events. UnityEvent calls its listeners in the order they were added.
using System; using System.Collections.Generic;
namespace UnityEngine.Events {
  public delegate void UnityAction(); public delegate void UnityAction<T0>(T0 a); public delegate void UnityAction<T0,T1>(T0 a, T1 b);
  [Serializable] public abstract class UnityEventBase {
    // Runtime listeners are not serialized, so a clone made by Instantiate starts without them, as in Unity.
    [NonSerialized] List<Delegate> listeners;
    internal List<Delegate> calls => listeners ??= new List<Delegate>();
    public void RemoveAllListeners() => calls.Clear();
    // A copy is walked, so a listener may add or remove listeners while being called.
    internal Delegate[] Snapshot() => calls.ToArray();
  }
  [Serializable] public class UnityEvent : UnityEventBase {
    public void AddListener(UnityAction a) => calls.Add(a); public void RemoveListener(UnityAction a) => calls.RemoveAll(d => d.Equals(a));
    public void Invoke() { foreach (UnityAction a in Snapshot()) a(); }
  }
  [Serializable] public abstract class UnityEvent<T0> : UnityEventBase {
    public void AddListener(UnityAction<T0> a) => calls.Add(a);
    public void Invoke(T0 arg) { foreach (UnityAction<T0> a in Snapshot()) a(arg); }
  }
}
