/*
 * Defines an abstract property typed as ControlDataSourceFrom_Enum, plus a static helper that
 * turns stored text back into that enum.
 */
using System;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using Artech.Common.Properties.Property_Types;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties.Serializers;
using Artech.Common.Integration;
using Artech.Common.Util;
using Artech.Architecture.Common.Objects;
using Artech.Common;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class DatasourceFromProperty : Property<ControlDataSourceFrom_Enum>
    {
        /// <summary>
        /// Parses with Enum.TryParse, which is case-sensitive here and also accepts numeric strings
        /// such as "99" even when no member has that value; only null, empty or other unparseable
        /// text falls back to Values, so "xyz" returns Values.
        /// </summary>
        public static ControlDataSourceFrom_Enum GetDataSourceFrom(string dataSourceFrom)
        {
            ControlDataSourceFrom_Enum result;
            if (Enum.TryParse(dataSourceFrom, out result))
            {
                return result;
            }
            return ControlDataSourceFrom_Enum.Values;
        }
    }
}
