// Stand-in for the host IDE SDK: folders of the IDE.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Helpers.IO
{
    public static class PathHelper
    {
        public static string StartupPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory;
        public static string PackagesPath { get; set; } = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Packages");
    }
}
