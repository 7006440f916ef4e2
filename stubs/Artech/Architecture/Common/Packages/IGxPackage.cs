// Stand-in for the host IDE SDK: a package (plug-in) loaded by the IDE.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Architecture.Common.Packages
{
    public interface IGxPackage
    {
        Guid Id { get; }
        string Name { get; }
    }
}
