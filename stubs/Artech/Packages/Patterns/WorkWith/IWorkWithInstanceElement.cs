// Stand-in for the host IDE's own Work With pattern: an element of a Work With instance.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.WorkWith
{
    public interface IWorkWithInstanceElement
    {
        PatternInstanceElement Element { get; }
        WorkWithInstance Instance { get; }
    }
}
