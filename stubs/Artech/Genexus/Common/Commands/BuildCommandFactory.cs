// Stand-in for the host IDE SDK: creates build commands; the host sets the builder that runs them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common.Commands
{
    public class BuildCommandFactory
    {
        public static BuildCommandFactory Factory { get; } = new BuildCommandFactory();

        /// <summary>What runs a build (set by the host; none means builds fail).</summary>
        public static Func<BuildArgs, bool> Builder { get; set; }

        public BuildCommand Create(BuildArgs args) => new BuildCommand(args);
    }
}
