// Stand-in for the host IDE SDK: the patterns package's messages.
using System;

namespace Artech.Packages.Patterns.Resources
{
    public static class Messages
    {
        public static string FormatImportingResource(string file, Version version) => string.Format("Importing resource '{0}' (version {1})...", file, version);
    }
}
