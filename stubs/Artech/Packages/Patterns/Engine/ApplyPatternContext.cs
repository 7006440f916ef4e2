// Stand-in for the host IDE SDK: the context of one pattern application (the engine's Build): a bag where the
// pattern's code keeps what it computed for the length of the application.
using System.Collections.Generic;

namespace Artech.Packages.Patterns.Engine
{
    public class ApplyPatternContext
    {
        /// <summary>The application under way (null outside one).</summary>
        public static ApplyPatternContext Current { get; internal set; }

        public Dictionary<string, object> Bag { get; } = new Dictionary<string, object>();
    }
}
