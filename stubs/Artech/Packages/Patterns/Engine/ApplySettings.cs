// Stand-in for the host IDE SDK: options of a pattern application.
namespace Artech.Packages.Patterns.Engine
{
    public class ApplySettings
    {
        public bool ForceApply { get; set; }
        public bool UpdateOnly { get; set; }
        public bool ForceSave { get; set; }
        /// <summary>How much the build writes to the output (errors only unless set).</summary>
        public LogLevel OutputLevel { get; set; }
    }
}
