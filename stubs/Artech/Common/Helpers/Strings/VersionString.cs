// Stand-in for the host IDE SDK: versions written as text ("1.2.3.4").
using System;

namespace Artech.Common.Helpers.Strings
{
    public static class VersionString
    {
        /// <summary>Version 0.0: no version.</summary>
        public static Version Zero => new Version(0, 0);

        /// <summary>The version the text holds; Zero when the text is missing or not a version.</summary>
        public static Version Parse(string text) => Version.TryParse(text, out Version version) ? version : Zero;
    }
}
