// Stand-in for the host IDE SDK: where MSBuild is found.
using System;
using System.IO;
using System.Linq;

namespace Artech.Common.Helpers.MSBuild
{
    public static class MSBuildHelper
    {
        /// <summary>The first msbuild found on the PATH (the name alone when none is).</summary>
        public static string FullMSBuildExePath()
        {
            string name = Environment.OSVersion.Platform == PlatformID.Win32NT ? "MSBuild.exe" : "msbuild";
            return (Environment.GetEnvironmentVariable("PATH") ?? string.Empty).Split(Path.PathSeparator)
                .Select(d => Path.Combine(d, name)).FirstOrDefault(File.Exists) ?? name;
        }
    }
}
