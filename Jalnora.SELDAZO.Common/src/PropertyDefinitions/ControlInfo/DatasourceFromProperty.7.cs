/*
 * Abstract enum property for where a control's data source comes from, plus a string-to-enum
 * helper.
 */
using System;

using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class DatasourceFromProperty : Property<ControlDataSourceFrom_Enum>
	{
		/// <summary>
		/// Case-sensitive parse; null, empty or unknown text such as "abc" falls back to Values.
		/// </summary>
		public static ControlDataSourceFrom_Enum GetDataSourceFrom(string dataSourceFrom)
		{			
			ControlDataSourceFrom_Enum dataSourceFromEnum;
			if (Enum.TryParse(dataSourceFrom, out dataSourceFromEnum))
				return dataSourceFromEnum;

			return ControlDataSourceFrom_Enum.Values;
		}
	}
}
