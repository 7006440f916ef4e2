// Stand-in for the host IDE SDK: helpers of the output service.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;

namespace Artech.Architecture.Common.Services
{
    public static class OutputService2Extensions
    {
        public static string GetDefaultOutputId(this IOutputService output) => OutputService.DefaultOutputId;
    }
}
