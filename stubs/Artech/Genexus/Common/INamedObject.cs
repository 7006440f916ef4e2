// Stand-in for the host IDE SDK: an object with a name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common
{
    public interface INamedObject
    {
        string Name { get; }
    }
}
