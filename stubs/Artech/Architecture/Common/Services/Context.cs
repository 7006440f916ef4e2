// Stand-in for the host IDE SDK: the environment of the running IDE.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;

namespace Artech.Architecture.Common.Services
{
    public static class Context
    {
        /// <summary>The folder the IDE runs from.</summary>
        public static string InstallDirectory { get; set; } = AppDomain.CurrentDomain.BaseDirectory;
    }
}
