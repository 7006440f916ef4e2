/*
 * Declares an abstract enum-valued property and a helper that parses a string into
 * ControlDataSourceFrom_Enum.
 */
using System;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class DatasourceFromProperty : Property<ControlDataSourceFrom_Enum>
	{
		public static ControlDataSourceFrom_Enum GetDataSourceFrom(string dataSourceFrom)
		{
            if (Enum.TryParse(dataSourceFrom, out ControlDataSourceFrom_Enum value))
				return value;

			// Null or unparsable input falls back to Values, so callers always get a value and the
			// method never throws.
			return ControlDataSourceFrom_Enum.Values;
		}
	}
}
