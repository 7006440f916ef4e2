// Stand-in for the host IDE SDK: the manager of the packages the IDE has loaded, as packages see it.
using System;
using System.Collections.Generic;

namespace Artech.Architecture.Common.Packages
{
    public interface IGxPackageManager
    {
        IEnumerable<IGxPackage> Packages { get; }

        IGxPackage GetPackage(Guid id);
    }
}
