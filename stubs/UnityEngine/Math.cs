// Stand-in for the Unity engine: Math. Plain implementations that let the game's scripts run here.
using System; using System.Collections; using System.Collections.Generic;
namespace UnityEngine {
  public struct Vector2 {
    public float x, y; public Vector2(float x, float y){this.x=x;this.y=y;}
    public float this[int i] {get=>0;set{}}
    public static Vector2 zero=>default; public static Vector2 one=>default; public static Vector2 up=>default; public static Vector2 down=>default; public static Vector2 left=>default; public static Vector2 right=>default;
    public float magnitude=>0; public float sqrMagnitude=>0; public Vector2 normalized=>default; public void Normalize(){} public void Set(float x, float y){}
    public static float Distance(Vector2 a, Vector2 b)=>0; public static float Dot(Vector2 a, Vector2 b)=>0; public static Vector2 Lerp(Vector2 a, Vector2 b, float t)=>default; public static Vector2 LerpUnclamped(Vector2 a, Vector2 b, float t)=>default;
    public static Vector2 MoveTowards(Vector2 a, Vector2 b, float d)=>default; public static float SqrMagnitude(Vector2 a)=>0; public static float Angle(Vector2 a, Vector2 b)=>0; public static float SignedAngle(Vector2 a, Vector2 b)=>0;
    public static Vector2 Perpendicular(Vector2 a)=>default; public static Vector2 Reflect(Vector2 a, Vector2 n)=>default; public static Vector2 Scale(Vector2 a, Vector2 b)=>default; public static Vector2 ClampMagnitude(Vector2 a, float m)=>default; public static Vector2 Min(Vector2 a, Vector2 b)=>default; public static Vector2 Max(Vector2 a, Vector2 b)=>default;
    public static Vector2 operator+(Vector2 a, Vector2 b)=>default; public static Vector2 operator-(Vector2 a, Vector2 b)=>default; public static Vector2 operator-(Vector2 a)=>default;
    public static Vector2 operator*(Vector2 a, float d)=>default; public static Vector2 operator*(float d, Vector2 a)=>default; public static Vector2 operator/(Vector2 a, float d)=>default; public static Vector2 operator*(Vector2 a, Vector2 b)=>default; public static Vector2 operator/(Vector2 a, Vector2 b)=>default;
    public static bool operator==(Vector2 a, Vector2 b)=>true; public static bool operator!=(Vector2 a, Vector2 b)=>true; public override bool Equals(object o)=>true; public override int GetHashCode()=>0; public override string ToString()=>null; public string ToString(string f)=>null;
    public static implicit operator Vector2(Vector3 v)=>default; public static implicit operator Vector3(Vector2 v)=>default;
  }
  public struct Vector2Int { public int x, y; public Vector2Int(int x, int y){this.x=x;this.y=y;} }
  public struct Vector3 {
    public float x, y, z; public Vector3(float x, float y, float z){this.x=x;this.y=y;this.z=z;} public Vector3(float x, float y){this.x=x;this.y=y;this.z=0;}
    public float this[int i] {get=>0;set{}}
    public static Vector3 zero=>default; public static Vector3 one=>default; public static Vector3 up=>default; public static Vector3 down=>default; public static Vector3 left=>default; public static Vector3 right=>default; public static Vector3 forward=>default; public static Vector3 back=>default;
    public float magnitude=>0; public float sqrMagnitude=>0; public Vector3 normalized=>default; public void Normalize(){} public static Vector3 Normalize(Vector3 v)=>default; public void Set(float x, float y, float z){}
    public static float Distance(Vector3 a, Vector3 b)=>0; public static float Dot(Vector3 a, Vector3 b)=>0; public static Vector3 Cross(Vector3 a, Vector3 b)=>default; public static Vector3 Lerp(Vector3 a, Vector3 b, float t)=>default; public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t)=>default; public static Vector3 Slerp(Vector3 a, Vector3 b, float t)=>default;
    public static Vector3 MoveTowards(Vector3 a, Vector3 b, float d)=>default; public static Vector3 SmoothDamp(Vector3 c, Vector3 t, ref Vector3 v, float s)=>default; public static Vector3 SmoothDamp(Vector3 c, Vector3 t, ref Vector3 v, float s, float m, float dt)=>default;
    public static float Angle(Vector3 a, Vector3 b)=>0; public static Vector3 Project(Vector3 a, Vector3 n)=>default; public static Vector3 ProjectOnPlane(Vector3 a, Vector3 n)=>default; public static Vector3 Scale(Vector3 a, Vector3 b)=>default; public static Vector3 ClampMagnitude(Vector3 a, float m)=>default; public static float SqrMagnitude(Vector3 a)=>0; public static Vector3 Min(Vector3 a, Vector3 b)=>default; public static Vector3 Max(Vector3 a, Vector3 b)=>default;
    public static Vector3 operator+(Vector3 a, Vector3 b)=>default; public static Vector3 operator-(Vector3 a, Vector3 b)=>default; public static Vector3 operator-(Vector3 a)=>default;
    public static Vector3 operator*(Vector3 a, float d)=>default; public static Vector3 operator*(float d, Vector3 a)=>default; public static Vector3 operator/(Vector3 a, float d)=>default;
    public static bool operator==(Vector3 a, Vector3 b)=>true; public static bool operator!=(Vector3 a, Vector3 b)=>true; public override bool Equals(object o)=>true; public override int GetHashCode()=>0; public override string ToString()=>null; public string ToString(string f)=>null;
  }
  public struct Vector3Int { public int x, y, z; }
  public struct Vector4 {
    public float x, y, z, w; public Vector4(float x, float y, float z, float w){this.x=x;this.y=y;this.z=z;this.w=w;}
    public static Vector4 zero=>default; public static implicit operator Vector4(Vector3 v)=>default; public static implicit operator Vector3(Vector4 v)=>default; public static implicit operator Vector4(Vector2 v)=>default; public static implicit operator Vector2(Vector4 v)=>default;
  }
  public struct Quaternion {
    public float x, y, z, w; public Quaternion(float x, float y, float z, float w){this.x=x;this.y=y;this.z=z;this.w=w;}
    public static Quaternion identity=>default; public Vector3 eulerAngles {get;set;}
    public static Quaternion Euler(float x, float y, float z)=>default; public static Quaternion Euler(Vector3 e)=>default; public static Quaternion AngleAxis(float a, Vector3 axis)=>default; public static Quaternion LookRotation(Vector3 f)=>default; public static Quaternion LookRotation(Vector3 f, Vector3 up)=>default;
    public static Quaternion FromToRotation(Vector3 a, Vector3 b)=>default; public static Quaternion Lerp(Quaternion a, Quaternion b, float t)=>default; public static Quaternion Slerp(Quaternion a, Quaternion b, float t)=>default; public static Quaternion RotateTowards(Quaternion a, Quaternion b, float d)=>default; public static float Angle(Quaternion a, Quaternion b)=>0; public static Quaternion Inverse(Quaternion a)=>default;
    public static Quaternion operator*(Quaternion a, Quaternion b)=>default; public static Vector3 operator*(Quaternion a, Vector3 b)=>default;
    public static bool operator==(Quaternion a, Quaternion b)=>true; public static bool operator!=(Quaternion a, Quaternion b)=>true; public override bool Equals(object o)=>true; public override int GetHashCode()=>0;
  }
  public struct Matrix4x4 { public static Matrix4x4 identity=>default; public static Matrix4x4 TRS(Vector3 p, Quaternion q, Vector3 s)=>default; public Vector3 MultiplyPoint(Vector3 v)=>default; public Vector3 MultiplyPoint3x4(Vector3 v)=>default; public Vector3 MultiplyVector(Vector3 v)=>default; }
  public struct Color {
    public float r, g, b, a; public Color(float r, float g, float b){this.r=r;this.g=g;this.b=b;this.a=1;} public Color(float r, float g, float b, float a){this.r=r;this.g=g;this.b=b;this.a=a;}
    public static Color red=>default; public static Color green=>default; public static Color blue=>default; public static Color white=>default; public static Color black=>default; public static Color yellow=>default; public static Color cyan=>default; public static Color magenta=>default; public static Color gray=>default; public static Color grey=>default; public static Color clear=>default;
    public static Color Lerp(Color a, Color b, float t)=>default; public static void RGBToHSV(Color c, out float h, out float s, out float v){h=s=v=0;} public static Color HSVToRGB(float h, float s, float v)=>default;
    public static Color operator*(Color a, float b)=>default; public static Color operator*(Color a, Color b)=>default; public static Color operator+(Color a, Color b)=>default; public static Color operator-(Color a, Color b)=>default;
    public static bool operator==(Color a, Color b)=>true; public static bool operator!=(Color a, Color b)=>true; public override bool Equals(object o)=>true; public override int GetHashCode()=>0;
    public static implicit operator Color(Color32 c)=>default; public static implicit operator Vector4(Color c)=>default; public static implicit operator Color(Vector4 c)=>default;
  }
  public struct Color32 { public byte r, g, b, a; public Color32(byte r, byte g, byte b, byte a){this.r=r;this.g=g;this.b=b;this.a=a;} public static implicit operator Color32(Color c)=>default; }
  public struct Rect {
    public Rect(float x, float y, float w, float h){} public Rect(Vector2 p, Vector2 s){} public float x {get;set;} public float y {get;set;} public float width {get;set;} public float height {get;set;}
    public float xMin {get;set;} public float yMin {get;set;} public float xMax {get;set;} public float yMax {get;set;} public Vector2 center {get;set;} public Vector2 size {get;set;} public Vector2 position {get;set;} public Vector2 min {get;set;} public Vector2 max {get;set;}
    public bool Contains(Vector2 p)=>false; public bool Contains(Vector3 p)=>false; public bool Overlaps(Rect r)=>false;
  }
  public struct Bounds {
    public Bounds(Vector3 c, Vector3 s){} public Vector3 center {get;set;} public Vector3 extents {get;set;} public Vector3 size {get;set;} public Vector3 min {get;set;} public Vector3 max {get;set;}
    public void Encapsulate(Vector3 p){} public void Encapsulate(Bounds b){} public bool Contains(Vector3 p)=>false; public bool Intersects(Bounds b)=>false; public void Expand(float a){} public Vector3 ClosestPoint(Vector3 p)=>default; public void SetMinMax(Vector3 a, Vector3 b){}
  }
  public struct Ray { public Ray(Vector3 o, Vector3 d){} public Vector3 origin {get;set;} public Vector3 direction {get;set;} public Vector3 GetPoint(float d)=>default; }
  public struct Plane { public Plane(Vector3 n, Vector3 p){} public Plane(Vector3 n, float d){} public Plane(Vector3 a, Vector3 b, Vector3 c){} public bool Raycast(Ray r, out float e){e=0;return false;} public Vector3 normal {get;set;} public float distance {get;set;} public float GetDistanceToPoint(Vector3 p)=>0; }
  public struct Keyframe { public Keyframe(float t, float v){} public float time {get;set;} public float value {get;set;} }
  public struct GradientColorKey { public GradientColorKey(Color c, float t){color=c;time=t;} public Color color; public float time; }
  public struct GradientAlphaKey { public GradientAlphaKey(float a, float t){alpha=a;time=t;} public float alpha; public float time; }
  public class Gradient { public GradientColorKey[] colorKeys {get;set;} public GradientAlphaKey[] alphaKeys {get;set;} public void SetKeys(GradientColorKey[] c, GradientAlphaKey[] a){} public Color Evaluate(float t)=>default; public GradientMode mode {get;set;} }
  public enum GradientMode { Blend, Fixed }
  public class AnimationCurve { public AnimationCurve(){} public AnimationCurve(params Keyframe[] k){} public float Evaluate(float t)=>0; public Keyframe[] keys {get;set;} public int length=>0; public int AddKey(float t, float v)=>0; public static AnimationCurve Linear(float a, float b, float c, float d)=>null; public static AnimationCurve EaseInOut(float a, float b, float c, float d)=>null; }
  public struct Mathf {
    public const float PI=3.14159274F, Infinity=float.PositiveInfinity, NegativeInfinity=float.NegativeInfinity, Deg2Rad=PI/180f, Rad2Deg=180f/PI; public static readonly float Epsilon=float.Epsilon;
    public static float Sin(float f)=>0; public static float Cos(float f)=>0; public static float Tan(float f)=>0; public static float Asin(float f)=>0; public static float Acos(float f)=>0; public static float Atan(float f)=>0; public static float Atan2(float y, float x)=>0; public static float Sqrt(float f)=>0; public static float Abs(float f)=>0; public static int Abs(int f)=>0;
    public static float Min(float a, float b)=>0; public static float Min(params float[] v)=>0; public static int Min(int a, int b)=>0; public static int Min(params int[] v)=>0; public static float Max(float a, float b)=>0; public static float Max(params float[] v)=>0; public static int Max(int a, int b)=>0; public static int Max(params int[] v)=>0;
    public static float Pow(float f, float p)=>0; public static float Exp(float p)=>0; public static float Log(float f, float p)=>0; public static float Log(float f)=>0; public static float Log10(float f)=>0; public static float Ceil(float f)=>0; public static float Floor(float f)=>0; public static float Round(float f)=>0; public static int CeilToInt(float f)=>0; public static int FloorToInt(float f)=>0; public static int RoundToInt(float f)=>0; public static float Sign(float f)=>0;
    public static float Clamp(float v, float a, float b)=>0; public static int Clamp(int v, int a, int b)=>0; public static float Clamp01(float v)=>0; public static float Lerp(float a, float b, float t)=>0; public static float LerpUnclamped(float a, float b, float t)=>0; public static float LerpAngle(float a, float b, float t)=>0; public static float InverseLerp(float a, float b, float v)=>0;
    public static float MoveTowards(float c, float t, float d)=>0; public static float MoveTowardsAngle(float c, float t, float d)=>0; public static float SmoothStep(float a, float b, float t)=>0; public static float SmoothDamp(float c, float t, ref float v, float s)=>0; public static float SmoothDamp(float c, float t, ref float v, float s, float m, float dt)=>0;
    public static float SmoothDampAngle(float c, float t, ref float v, float s)=>0; public static float SmoothDampAngle(float c, float t, ref float v, float s, float m)=>0; public static float SmoothDampAngle(float c, float t, ref float v, float s, float m, float dt)=>0;
    public static bool Approximately(float a, float b)=>false; public static float Repeat(float t, float l)=>0; public static float PingPong(float t, float l)=>0; public static float DeltaAngle(float a, float b)=>0; public static float PerlinNoise(float x, float y)=>0; public static bool IsPowerOfTwo(int v)=>false; public static int NextPowerOfTwo(int v)=>0; public static int ClosestPowerOfTwo(int v)=>0;
  }
  public sealed class Random { public static float Range(float a, float b)=>0; public static int Range(int a, int b)=>0; public static float value=>0; public static Vector2 insideUnitCircle=>default; public static Vector3 insideUnitSphere=>default; public static Vector3 onUnitSphere=>default; public static Quaternion rotation=>default; public static void InitState(int s){} public static int seed {get;set;} public static Color ColorHSV()=>default; }
}
