// Stand-in for the host IDE SDK: a target platform of the Work With Devices settings.
using Artech.Architecture.Common.Objects;

namespace Artech.Packages.Patterns.WorkWithDevices
{
    public class Platform
    {
        public string Name { get; set; }
        public KBObject Theme { get; set; }
        /// <summary>The operating system of the platform (e.g. "Android", "Apple").</summary>
        public string OS { get; set; }
        /// <summary>The screen size of the platform (e.g. "Small", "Medium", "Large").</summary>
        public string Size { get; set; }
        public string NavigationStyle { get; set; }
    }
}
