// Stand-in for the host IDE SDK: how an object type belongs to modules.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Architecture.Common
{
    public enum ModuleAssociation
    {
        None = 0,
        Module = 1,
        Optional = 2,
        External = 3,
        SpecifyAtRunTime = 4,
        SpecificPackage = 5
    }
}
