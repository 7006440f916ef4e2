// Stand-in for the host IDE SDK: folders of the IDE.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Helpers.IO
{
    public static class PathHelper
    {
        /// <summary>The IDE's folder, ending with a separator (callers append names to it).</summary>
        public static string StartupPath { get; set; } = NormalizeDirectory(AppDomain.CurrentDomain.BaseDirectory);
        public static string PackagesPath { get; set; } = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Packages");
        public static string DataPathCompanyName { get; set; } = "Artech";
        public static string DataPathProductName { get; set; } = "GeneXus";
        public static string DataPathProductVersion { get; set; } = "18";
        public static string DataProductFlavor { get; set; } = string.Empty;

        /// <summary>The directory with a single trailing separator.</summary>
        /// <summary>The directory path with (or, when endWithSeparator is false, without) a trailing separator.</summary>
        public static string NormalizeDirectory(string path, bool endWithSeparator) => endWithSeparator || string.IsNullOrEmpty(path) ? NormalizeDirectory(path) : path.TrimEnd('\\', '/');

        public static string NormalizeDirectory(string path) => string.IsNullOrEmpty(path) ? path : path.TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar;
    }
}
