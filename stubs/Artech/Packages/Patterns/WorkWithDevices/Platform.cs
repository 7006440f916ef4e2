// Stand-in for the host IDE SDK: a target platform of the Work With Devices settings.
using Artech.Architecture.Common.Objects;

namespace Artech.Packages.Patterns.WorkWithDevices
{
    public class Platform
    {
        public string Name { get; set; }
        public KBObject Theme { get; set; }
    }
}
