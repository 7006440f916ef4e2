// Stand-in for the host IDE SDK: marks a stored object reference of a pattern instance element with the type of object
// it must refer to (the IDE checks the reference when the instance is saved).
using System;

namespace Artech.Architecture.Language.BusinessObjects
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class CheckObjectReferenceAttribute : Attribute
    {
        public CheckObjectReferenceAttribute(Type objectType)
        {
            ObjectType = objectType;
        }

        public Type ObjectType { get; }
        public bool UseExplicitOn { get; set; }
    }
}
