// Stand-in for the Unity engine: UnityEngine.Events. Plain implementations that let the game's scripts run here.
using System; using System.Collections; using System.Collections.Generic;
namespace UnityEngine.Events {
  public delegate void UnityAction(); public delegate void UnityAction<T0>(T0 a); public delegate void UnityAction<T0,T1>(T0 a, T1 b); public delegate void UnityAction<T0,T1,T2>(T0 a, T1 b, T2 c);
  public abstract class UnityEventBase { public void RemoveAllListeners(){} public int GetPersistentEventCount()=>0; }
  public class UnityEvent : UnityEventBase { public void AddListener(UnityAction a){} public void RemoveListener(UnityAction a){} public void Invoke(){} }
  public abstract class UnityEvent<T0> : UnityEventBase { public void AddListener(UnityAction<T0> a){} public void RemoveListener(UnityAction<T0> a){} public void Invoke(T0 a){} }
  public abstract class UnityEvent<T0,T1> : UnityEventBase { public void AddListener(UnityAction<T0,T1> a){} public void RemoveListener(UnityAction<T0,T1> a){} public void Invoke(T0 a, T1 b){} }
}
