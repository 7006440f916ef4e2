/*
 * Turns stored text into a ControlDataSourceFrom_Enum member and falls back to Values when the
 * text does not parse.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using System;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class DatasourceFromProperty : Property<ControlDataSourceFrom_Enum>
	{
		public static ControlDataSourceFrom_Enum GetDataSourceFrom(string dataSourceFrom)
		{
			ControlDataSourceFrom_Enum dataSourceFromEnum;

			// The match is case-sensitive, and a numeric string such as "1" also parses; null or
			// an unknown name fails.
			if (Enum.TryParse(dataSourceFrom, out dataSourceFromEnum))
				return dataSourceFromEnum;

			return ControlDataSourceFrom_Enum.Values;
		}
	}
}
