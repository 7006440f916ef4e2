// Stand-in for the host IDE SDK: property names and values of the AS/400 data store.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Properties
{
    public static partial class DS_AS400NATIVE
    {
        public const string DateDataTypeDefinition_DisplayName = "DateDataTypeDefinition";

        public enum DateDataTypeDefinition_Enum
        {
            DB = 0,
            DB2_NATIVE_AS400 = 1,
        }

        /// <summary>The stored text of each DateDataTypeDefinition_Enum value, in the same order.</summary>
        public static class DateDataTypeDefinition_Values
        {
            public const string DB = "DB";
            public const string DB2_NATIVE_AS400 = "DB2_NATIVE_AS400";
        }
    }
}
