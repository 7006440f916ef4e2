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

        /// <summary>Whether the object is a transaction marked as a business component.</summary>
        public static bool GetBusinessComponent(KBObject obj) => obj is Objects.Transaction transaction && transaction.IsBusinessComponent;

        public enum UsedTo_Enum
        {
            ExecutionTime = 0,
            DesignTime = 1,
        }
    }
}
