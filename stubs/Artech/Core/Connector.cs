// Stand-in for the host IDE SDK: the connection of the host to its environment.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Core
{
    public static class Connector
    {
        public static EnvironmentType EnvironmentType { get; set; } = EnvironmentType.IDE;
    }
}
