// Stand-in for the host IDE SDK: a build to run.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common.Commands
{
    public class BuildCommand
    {
        public BuildCommand(BuildArgs args)
        {
            Args = args;
        }

        public BuildArgs Args { get; }

        /// <summary>Runs the build through the host's builder; false when the host has none or it fails.</summary>
        public bool Do() => BuildCommandFactory.Builder != null && BuildCommandFactory.Builder(Args);
    }
}
