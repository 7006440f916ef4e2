// Stand-in for the host IDE SDK: where the host runs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Core
{
    public enum EnvironmentType
    {
        IDE = 0,
        MSBuild = 1
    }
}
