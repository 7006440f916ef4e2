// Stand-in for the host IDE SDK: the services the IDE offers to packages.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;

namespace Artech.Architecture.Common.Services
{
    public static class CommonServices
    {
        public static IOutputService Output { get; set; } = new OutputService();
    }
}
