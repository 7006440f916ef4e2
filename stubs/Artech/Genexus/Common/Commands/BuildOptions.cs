// Stand-in for the host IDE SDK: what a build does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common.Commands
{
    [Flags]
    public enum BuildOptions
    {
        None = 0,
        Build = 1,
        BuildFramework = 2,
        GenerateInline = 4,
        JeniffOnPrincipalObjectFile = 8
    }
}
