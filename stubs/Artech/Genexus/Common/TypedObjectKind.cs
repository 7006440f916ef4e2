// Stand-in for the host IDE SDK: the kinds of typed object (attribute, variable, domain) a selection may offer.
using System;

namespace Artech.Genexus.Common
{
    [Flags]
    public enum TypedObjectKind
    {
        Attribute = 1,
        Variable = 2,
        Domain = 4
    }
}
