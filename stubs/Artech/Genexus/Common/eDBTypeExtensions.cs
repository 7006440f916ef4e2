// Stand-in for the host IDE SDK: questions asked of a data type (string, time based).
using System;

namespace Artech.Genexus.Common
{
    public static class eDBTypeExtensions
    {
        public static bool IsStringDataType(this eDBType type) => eDBTypeConstants.IsString(type);

        public static bool IsTimeBasedDataType(this eDBType type) =>
            type == eDBType.DATE || type == eDBType.DATETIME || type == eDBType.DATE_TIME || type == eDBType.DBTIME || type == eDBType.GX_DATE_TIME || type == eDBType.GX_TIME;
    }
}
