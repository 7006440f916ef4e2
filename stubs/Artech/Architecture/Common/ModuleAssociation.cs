// Stand-in for the host IDE SDK: how an object type belongs to modules.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Architecture.Common
{
    /// <summary>The default (an object of the type sits in a module) comes first, as KBObjectUtils.New reads it.</summary>
    public enum ModuleAssociation
    {
        Module = 0,
        None = 1,
        Optional = 2,
        External = 3,
        SpecifyAtRunTime = 4,
        SpecificPackage = 5
    }
}
