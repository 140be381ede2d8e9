// Stand-in for the Unity engine: Core. Plain implementations that let the game's scripts run here.
using System; using System.Collections; using System.Collections.Generic;
namespace UnityEngine {
  public class Object {
    public string name {get;set;} public HideFlags hideFlags {get;set;}
    public int GetInstanceID()=>0;
    public static void Destroy(Object o){} public static void Destroy(Object o, float t){} public static void DestroyImmediate(Object o){} public static void DontDestroyOnLoad(Object o){}
    public static Object Instantiate(Object o)=>null; public static T Instantiate<T>(T o) where T:Object=>null; public static T Instantiate<T>(T o, Transform parent) where T:Object=>null;
    public static T Instantiate<T>(T o, Transform parent, bool worldPositionStays) where T:Object=>null;
    public static T Instantiate<T>(T o, Vector3 pos, Quaternion rot) where T:Object=>null; public static T Instantiate<T>(T o, Vector3 pos, Quaternion rot, Transform parent) where T:Object=>null;
    public static Object Instantiate(Object o, Vector3 pos, Quaternion rot)=>null; public static Object Instantiate(Object o, Transform parent)=>null;
    public static T FindObjectOfType<T>() where T:Object=>null; public static T[] FindObjectsOfType<T>() where T:Object=>null; public static Object FindObjectOfType(Type t)=>null; public static Object[] FindObjectsOfType(Type t)=>null;
    public static implicit operator bool(Object o)=>o!=null;
    public static bool operator==(Object a, Object b)=>true; public static bool operator!=(Object a, Object b)=>true; public override bool Equals(object o)=>true; public override int GetHashCode()=>0;
  }
  public enum HideFlags { None }
  public class Component : Object {
    public Transform transform=>null; public GameObject gameObject=>null; public string tag {get;set;}
    public T GetComponent<T>()=>default; public Component GetComponent(Type t)=>null; public Component GetComponent(string s)=>null;
    public T GetComponentInChildren<T>()=>default; public T GetComponentInChildren<T>(bool includeInactive)=>default; public T GetComponentInParent<T>()=>default;
    public T[] GetComponents<T>()=>null; public T[] GetComponentsInChildren<T>()=>null; public T[] GetComponentsInChildren<T>(bool includeInactive)=>null; public void GetComponentsInChildren<T>(List<T> r){} public void GetComponentsInChildren<T>(bool i, List<T> r){} public T[] GetComponentsInParent<T>()=>null;
    public bool CompareTag(string t)=>false; public void SendMessage(string m){} public void BroadcastMessage(string m){}
  }
  public class Behaviour : Component { public bool enabled {get;set;} public bool isActiveAndEnabled=>false; }
  public class MonoBehaviour : Behaviour {
    public Coroutine StartCoroutine(IEnumerator r)=>null; public Coroutine StartCoroutine(string s)=>null; public void StopCoroutine(Coroutine c){} public void StopCoroutine(IEnumerator c){} public void StopCoroutine(string c){} public void StopAllCoroutines(){}
    public void Invoke(string m, float t){} public void InvokeRepeating(string m, float t, float r){} public void CancelInvoke(){} public bool IsInvoking(string m)=>false;
    public static void print(object o){} public bool useGUILayout {get;set;}
  }
  public class ScriptableObject : Object { public static T CreateInstance<T>() where T:ScriptableObject=>null; public static ScriptableObject CreateInstance(Type t)=>null; public static ScriptableObject CreateInstance(string t)=>null; }
  public sealed class GameObject : Object {
    public GameObject(){} public GameObject(string n){} public GameObject(string n, params Type[] c){}
    public Transform transform=>null; public GameObject gameObject=>null; public int layer {get;set;} public bool activeSelf=>false; public bool activeInHierarchy=>false; public string tag {get;set;} public bool isStatic {get;set;}
    public void SetActive(bool b){} public T AddComponent<T>() where T:Component=>null; public Component AddComponent(Type t)=>null;
    public T GetComponent<T>()=>default; public Component GetComponent(Type t)=>null; public T GetComponentInChildren<T>()=>default; public T GetComponentInChildren<T>(bool i)=>default; public T GetComponentInParent<T>()=>default;
    public T[] GetComponents<T>()=>null; public T[] GetComponentsInChildren<T>()=>null; public T[] GetComponentsInChildren<T>(bool i)=>null; public bool CompareTag(string t)=>false;
    public static GameObject Find(string n)=>null; public static GameObject FindWithTag(string t)=>null; public static GameObject FindGameObjectWithTag(string t)=>null; public static GameObject[] FindGameObjectsWithTag(string t)=>null;
    public static GameObject CreatePrimitive(PrimitiveType t)=>null; public void SendMessage(string m){} public UnityEngine.SceneManagement.Scene scene=>default;
  }
  public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
  public class Transform : Component, IEnumerable {
    public Vector3 position {get;set;} public Vector3 localPosition {get;set;} public Quaternion rotation {get;set;} public Quaternion localRotation {get;set;}
    public Vector3 eulerAngles {get;set;} public Vector3 localEulerAngles {get;set;} public Vector3 localScale {get;set;} public Vector3 lossyScale=>default;
    public Vector3 forward {get;set;} public Vector3 up {get;set;} public Vector3 right {get;set;}
    public Transform parent {get;set;} public Transform root=>null; public int childCount=>0; public Transform GetChild(int i)=>null; public Transform Find(string n)=>null;
    public void SetParent(Transform p){} public void SetParent(Transform p, bool w){} public void SetAsLastSibling(){} public void SetAsFirstSibling(){} public void SetSiblingIndex(int i){} public int GetSiblingIndex()=>0;
    public void Translate(Vector3 v){} public void Translate(Vector3 v, Space s){} public void Rotate(Vector3 e){} public void Rotate(float x, float y, float z){} public void Rotate(Vector3 axis, float angle){} public void RotateAround(Vector3 p, Vector3 axis, float a){}
    public void LookAt(Transform t){} public void LookAt(Vector3 t){} public Vector3 TransformPoint(Vector3 v)=>default; public Vector3 InverseTransformPoint(Vector3 v)=>default; public Vector3 TransformDirection(Vector3 v)=>default; public Vector3 InverseTransformDirection(Vector3 v)=>default;
    public void DetachChildren(){} public bool IsChildOf(Transform p)=>false; public Matrix4x4 localToWorldMatrix=>default; public Matrix4x4 worldToLocalMatrix=>default;
    public IEnumerator GetEnumerator()=>null;
  }
  public enum Space { World, Self }
  public sealed class RectTransform : Transform {
    public Vector2 anchorMin {get;set;} public Vector2 anchorMax {get;set;} public Vector2 anchoredPosition {get;set;} public Vector3 anchoredPosition3D {get;set;} public Vector2 sizeDelta {get;set;} public Vector2 pivot {get;set;}
    public Vector2 offsetMin {get;set;} public Vector2 offsetMax {get;set;} public Rect rect=>default; public void GetWorldCorners(Vector3[] c){} public void SetSizeWithCurrentAnchors(RectTransform.Axis a, float s){}
    public enum Axis { Horizontal, Vertical }
  }
  public sealed class Coroutine : YieldInstruction {} public class YieldInstruction {} public abstract class CustomYieldInstruction : IEnumerator { public abstract bool keepWaiting {get;} public object Current=>null; public bool MoveNext()=>keepWaiting; public void Reset(){} }
  public sealed class WaitForSeconds : YieldInstruction { public WaitForSeconds(float s){} } public sealed class WaitForEndOfFrame : YieldInstruction {} public sealed class WaitForFixedUpdate : YieldInstruction {}
  public class WaitForSecondsRealtime : CustomYieldInstruction { public WaitForSecondsRealtime(float t){} public override bool keepWaiting=>false; public float waitTime {get;set;} }
  public sealed class WaitUntil : CustomYieldInstruction { public WaitUntil(Func<bool> p){} public override bool keepWaiting=>false; } public sealed class WaitWhile : CustomYieldInstruction { public WaitWhile(Func<bool> p){} public override bool keepWaiting=>false; }
  public class AsyncOperation : YieldInstruction { public bool isDone=>false; public float progress=>0; public bool allowSceneActivation {get;set;} public event Action<AsyncOperation> completed; }
  public sealed class ResourceRequest : AsyncOperation { public Object asset=>null; }
  public sealed class Resources { public static T Load<T>(string p) where T:Object=>null; public static Object Load(string p)=>null; public static Object Load(string p, Type t)=>null; public static T[] LoadAll<T>(string p) where T:Object=>null; public static Object[] LoadAll(string p)=>null; public static Object[] LoadAll(string p, Type t)=>null; public static T[] FindObjectsOfTypeAll<T>() where T:Object=>null; public static Object[] FindObjectsOfTypeAll(Type t)=>null; public static ResourceRequest LoadAsync(string p)=>null; public static void UnloadAsset(Object o){} public static AsyncOperation UnloadUnusedAssets()=>null; }
  public class Time { public static float time=>0; public static float deltaTime=>0; public static float unscaledDeltaTime=>0; public static float unscaledTime=>0; public static float timeScale {get;set;} public static float fixedDeltaTime {get;set;} public static float fixedTime=>0; public static float realtimeSinceStartup=>0; public static int frameCount=>0; public static float timeSinceLevelLoad=>0; public static float smoothDeltaTime=>0; public static float maximumDeltaTime {get;set;} public static float fixedUnscaledDeltaTime=>0; }
}
namespace UnityEngine {
  // The host's side of the engine: the frame loop that the start program and the tests run.
  public static class EngineHost {
    public static bool quitRequested;
    public static void Tick(int frames = 1) { }
  }
}
