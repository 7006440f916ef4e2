// Stand-in for the host IDE SDK: the descriptor of a part type (its id and name).
using System;

namespace Artech.Architecture.Common.Descriptors
{
    [AttributeUsage(AttributeTargets.Class)]
    public class KBObjectPartDescriptor : Attribute
    {
        /// <summary>Declares a part class: its name (the type is the class's [Guid]).</summary>
        public KBObjectPartDescriptor(string name)
        {
            Name = name;
        }

        public KBObjectPartDescriptor(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        public Guid Id { get; }
        public string Name { get; }
        public string Description { get; set; }
    }
}
