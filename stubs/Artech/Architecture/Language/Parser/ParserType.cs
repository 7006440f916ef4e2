// Stand-in for the host IDE SDK: the kinds of expression the parser checks.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Architecture.Language.Parser
{
    public enum ParserType
    {
        Condition = 0,
        ConditionList = 1,
        ObjectAssignment = 2,
        Expression = 3,
        Rules = 4,
        Events = 5,
        WwkPatternInstance = 6,
        Default = 7,
        Source = 8,
        GeneXus = 9
    }
}
