// Stand-in for the host IDE SDK: the state of an item being edited.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common
{
    public enum Mode
    {
        None = 0,
        New = 1,
        Update = 2,
        Delete = 3,
        Create = 4,
        Remove = 5
    }
}
