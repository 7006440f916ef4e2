// Stand-in for the host IDE SDK: the key of an IDE command.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Framework.Commands
{
    public class CommandKey
    {
        public CommandKey(Guid package, string name)
        {
            Package = package;
            Name = name;
        }

        public Guid Package { get; }
        public string Name { get; }
        public override bool Equals(object obj) => obj is CommandKey k && k.Package == Package && k.Name == Name;
        public override int GetHashCode() => Package.GetHashCode() ^ (Name?.GetHashCode() ?? 0);
        public static bool operator ==(CommandKey a, CommandKey b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        public static bool operator !=(CommandKey a, CommandKey b) => !(a == b);
        public override string ToString() => Name;
    }
}
