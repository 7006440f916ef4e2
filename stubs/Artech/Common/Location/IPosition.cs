// Stand-in for the host IDE SDK: a position in the knowledge base that a message points at.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Location
{
    public interface IPosition
    {
        string Description { get; }
    }
}
