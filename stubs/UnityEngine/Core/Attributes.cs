// Stand-in for the Unity engine (UnityEngine): the script attributes. Not the engine; written for this
// project's scripts. SerializeField marks a private field that Instantiate copies; RequireComponent is
// honoured by AddComponent; the others only annotate.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
