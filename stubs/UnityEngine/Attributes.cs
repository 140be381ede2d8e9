// Stand-in for the Unity engine: Attributes. Plain implementations that let the game's scripts run here.
using System;
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine
{
    /// <summary>
    /// Markers only: each constructor here drops its arguments, so unlike Unity's attributes these
    /// keep no values, such as a Range's min and max.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class PropertyAttribute : Attribute
    {
    }
    public class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string h)
        {
        }
    }
    public class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }
    public class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string t)
        {
        }
    }
    public class ColorUsageAttribute : PropertyAttribute
    {
        public ColorUsageAttribute(bool a, bool h, float a1, float b1, float c1, float d1)
        {
        }
    }
    [AttributeUsage(AttributeTargets.All)]
    public class HideInInspector : Attribute
    {
    }
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }
    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute
    {
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type t)
        {
        }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string m)
        {
        }
    }
}
