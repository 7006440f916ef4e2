// Stand-in for the host IDE SDK: an assembly attribute that registers a type of the assembly.
using System;

namespace Artech.Common.Helpers.Assemblies
{
    public abstract class AssemblyTypeAttribute : Attribute
    {
        protected AssemblyTypeAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; }
    }
}
