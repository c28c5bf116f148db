// Stand-in for Odin Inspector and Serializer (Sirenix.OdinInspector, Sirenix.Serialization): there is no inspector
// here, so the attributes the game's members carry only hold their arguments; the Serialized* base classes are plain
// ScriptableObject/MonoBehaviour, whose dictionary fields the engine copies on Instantiate like any serialized field.
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public enum TitleAlignments { Left, Centered }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class BoxGroupAttribute : Attribute
    {
        public string GroupName;
        public bool ShowLabel = true;
        public BoxGroupAttribute(string group) { GroupName = group; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class TitleGroupAttribute : Attribute
    {
        public string GroupName, Subtitle;
        public TitleAlignments Alignment;
        public TitleGroupAttribute(string title, string subtitle = null, TitleAlignments alignment = TitleAlignments.Left)
        {
            GroupName = title; Subtitle = subtitle; Alignment = alignment;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class LabelTextAttribute : Attribute
    {
        public string Text;
        public LabelTextAttribute(string text) { Text = text; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class HideLabelAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ButtonAttribute : Attribute { }

    public class SerializedScriptableObject : ScriptableObject { }

    public class SerializedMonoBehaviour : MonoBehaviour { }
}

namespace Sirenix.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class OdinSerializeAttribute : Attribute { }
}
