// Stand-in for the Unity engine: Attributes. Plain implementations that let the game's scripts run here.
using System; using System.Collections; using System.Collections.Generic;
namespace UnityEngine {
  [AttributeUsage(AttributeTargets.All, AllowMultiple=true)] public class PropertyAttribute : Attribute { public int order {get;set;} }
  public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string h){} }
  public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max){} }
  public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string t){} }
  public class SpaceAttribute : PropertyAttribute { public SpaceAttribute(){} public SpaceAttribute(float h){} }
  public class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute(){} public TextAreaAttribute(int a, int b){} }
  public class MultilineAttribute : PropertyAttribute { public MultilineAttribute(){} public MultilineAttribute(int l){} }
  public class MinAttribute : PropertyAttribute { public MinAttribute(float m){} }
  public class ColorUsageAttribute : PropertyAttribute { public ColorUsageAttribute(bool a){} public ColorUsageAttribute(bool a, bool h){} public ColorUsageAttribute(bool a, bool h, float a1, float b1, float c1, float d1){} }
  [AttributeUsage(AttributeTargets.All)] public class HideInInspector : Attribute {}
  [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute {}
  [AttributeUsage(AttributeTargets.Class)] public class CreateAssetMenuAttribute : Attribute { public string fileName {get;set;} public string menuName {get;set;} public int order {get;set;} }
  [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute {} [AttributeUsage(AttributeTargets.Class)] public class ExecuteAlways : Attribute {} [AttributeUsage(AttributeTargets.Class)] public class DisallowMultipleComponent : Attribute {}
  [AttributeUsage(AttributeTargets.Class, AllowMultiple=true)] public class RequireComponent : Attribute { public RequireComponent(Type t){} public RequireComponent(Type t, Type t2){} public RequireComponent(Type t, Type t2, Type t3){} }
  [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string m){} public AddComponentMenu(string m, int o){} }
  [AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu(string n){} }
  [AttributeUsage(AttributeTargets.Field)] public class ContextMenuItemAttribute : PropertyAttribute { public ContextMenuItemAttribute(string n, string f){} }
  [AttributeUsage(AttributeTargets.Method)] public class RuntimeInitializeOnLoadMethodAttribute : Attribute {}
}
