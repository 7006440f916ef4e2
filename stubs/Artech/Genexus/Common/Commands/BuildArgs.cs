// Stand-in for the host IDE SDK: what to build.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;

namespace Artech.Genexus.Common.Commands
{
    public class BuildArgs
    {
        public BuildArgs(DevelopmentWorkingSet workingSet, BuildOptions options, IEnumerable<EntityKey> objects)
        {
            WorkingSet = workingSet;
            Options = options;
            Objects = objects.ToList();
        }

        public DevelopmentWorkingSet WorkingSet { get; }
        public BuildOptions Options { get; }
        public IList<EntityKey> Objects { get; }
    }
}
