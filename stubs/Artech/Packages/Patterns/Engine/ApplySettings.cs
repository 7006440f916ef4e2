// Stand-in for the host IDE SDK: options of a pattern application.
namespace Artech.Packages.Patterns.Engine
{
    public class ApplySettings
    {
        public bool ForceApply { get; set; }
        public bool UpdateOnly { get; set; }
        public bool ForceSave { get; set; }
    }
}
