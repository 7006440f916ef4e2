// Stand-in for the host IDE SDK: arguments of a change of a pattern instance's element tree.
using System;

namespace Artech.Packages.Patterns.Objects
{
    public class InstanceChangedEventArgs : EventArgs
    {
        public InstanceChangedEventArgs(PatternInstance instance)
        {
            Instance = instance;
        }

        public PatternInstance Instance { get; }
    }
}
