/*
 * Turns a stored string into a ControlDataSourceFrom_Enum for an abstract property of that enum
 * type, falling back to Values when parsing fails.
 */
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using System;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class DatasourceFromProperty : Property<ControlDataSourceFrom_Enum>
	{
		public static ControlDataSourceFrom_Enum GetDataSourceFrom(string dataSourceFrom)
		{
			ControlDataSourceFrom_Enum result;
			// Case-sensitive and also accepts numeric strings; null, empty or unmatched text
			// reaches the fallback.
			if (Enum.TryParse(dataSourceFrom, out result))
			{
				return result;
			}
			return ControlDataSourceFrom_Enum.Values;
		}
	}
}
