// Stand-in for the host IDE SDK: which dependencies an export includes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Architecture.Common.Services
{
    public enum DependencyType
    {
        None = 0,
        ExportedObject = 1,
        All = 2
    }
}
