/*
 * Maps text to a ControlDataSourceFrom_Enum member, falling back to Values when the text does not
 * parse.
 */
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using System;
using System.Runtime.CompilerServices;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class DatasourceFromProperty : Property<ControlDataSourceFrom_Enum>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ControlDataSourceFrom_Enum GetDataSourceFrom(string dataSourceFrom)
        {
            ControlDataSourceFrom_Enum retValue;
            // TryParse matches member names case-sensitively and also accepts numeric text; null,
            // empty or unknown names fail, so "Foo" yields Values.
            if (Enum.TryParse<ControlDataSourceFrom_Enum>(dataSourceFrom, out retValue))
            {
                return retValue;
            }

            return ControlDataSourceFrom_Enum.Values;
        }
    }
}
