// Stand-in for the host IDE SDK: the kind of a reference between entities.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Udm.Framework.References
{
    public enum ReferenceType
    {
        None = -1,
        Hard = 0,
        Weak = 1,
        WeakExternal = 2,
        BackwardDependentStrong = 3,
        Inherit = 4,
        Inner = 5,
        Link = 6,
        Self = 7,
        ConditionalAPI = 8,
        CALL = 9,
        Model = 10,
        SoftReference = 11,
        Undefined = 12,
    }
}
