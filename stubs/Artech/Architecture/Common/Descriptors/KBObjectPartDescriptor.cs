// Stand-in for the host IDE SDK: the descriptor of a part type (its id and name).
using System;

namespace Artech.Architecture.Common.Descriptors
{
    public class KBObjectPartDescriptor
    {
        public KBObjectPartDescriptor(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        public Guid Id { get; }
        public string Name { get; }
    }
}
