// Stand-in for the host IDE SDK: the cardinality of a relation between transactions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common
{
    public enum RelationCardinality
    {
        Cardinality_1 = 0,
        Cardinality_1_N = 1,
        Cardinality_N_1 = 2,
        Cardinality_N_N = 3
    }
}
