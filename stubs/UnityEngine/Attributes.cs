// Stand-in for Unity's inspector attributes UnityEngine.PropertyAttribute, SerializeField and AddComponentMenu:
// markers only, nothing reads them here.
using System;

namespace UnityEngine
{
    public abstract class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }
}
