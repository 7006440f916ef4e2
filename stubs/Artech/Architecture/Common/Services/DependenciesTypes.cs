// Stand-in for the host IDE SDK: which references an export follows.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Architecture.Common.Services
{
    [Flags]
    public enum DependenciesTypes
    {
        None = 0,
        EventsDirectReferences = 1,
        EventsIndirectReferences = 2
    }
}
