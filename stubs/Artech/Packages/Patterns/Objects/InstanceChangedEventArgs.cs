// Stand-in for the host IDE SDK: the arguments of a pattern part's InstanceChanged event: the instance whose element
// tree changed.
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
