// Stand-in for the host IDE SDK: names the descriptor type of a pattern element class.
using System;

namespace Artech.Packages.Patterns.Objects
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PatternElementClassAttribute : Attribute
    {
        public PatternElementClassAttribute(Type descriptorType)
        {
            DescriptorType = descriptorType;
        }

        public Type DescriptorType { get; }
    }
}
