// Stand-in for the host IDE SDK: property names and values of transactions.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Properties
{
    public static partial class TRN
    {
        public const string IsDynamicTransaction_DisplayName = "IsDynamicTransaction";
        public const string UsedTo_DisplayName = "UsedTo";

        public enum UsedTo_Enum
        {
            ExecutionTime = 0,
            DesignTime = 1,
        }
    }
}
