// Stand-in for the host IDE SDK: marks a pattern assembly whose assembly version serves as the version of what it writes in the knowledge base.
using System;

namespace Artech.Packages.Patterns
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class KBVersionAsAssemblyVersionAttribute : Attribute
    {
        public KBVersionAsAssemblyVersionAttribute(int value)
        {
            Value = value;
        }

        /// <summary>The number the assembly gives.</summary>
        public int Value { get; }
    }
}
