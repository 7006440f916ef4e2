/*
 * Declares an abstract ControlDataSourceFrom_Enum property and a static helper that parses text
 * into that enum.
 */
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using System;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class DatasourceFromProperty : Property<ControlDataSourceFrom_Enum>
    {
        public static ControlDataSourceFrom_Enum GetDataSourceFrom(string dataSourceFrom)
        {
            ControlDataSourceFrom_Enum value;

            if (Enum.TryParse(dataSourceFrom, out value))
            {
                return value;
            }

            // Null, empty or unmatched text falls back to Values, and TryParse is case-sensitive
            // here.
            return ControlDataSourceFrom_Enum.Values;
        }
    }
}
