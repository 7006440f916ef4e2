// Stand-in for the host IDE SDK: definitions of rules and their parameters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common.CustomTypes
{
    public static class RuleDefinition
    {
        public enum ParameterAccess
        {
            In = 0,
            Out = 1,
            InOut = 2,
            ACCESS_IN = In,
            IN = In,
            PARM_IN = In,
            PARM_INOUT = InOut
        }
    }
}
