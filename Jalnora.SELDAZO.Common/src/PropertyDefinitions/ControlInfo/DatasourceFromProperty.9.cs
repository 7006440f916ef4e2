/*
 * Turns text into a ControlDataSourceFrom_Enum value for this property type.
 */
using System;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class DatasourceFromProperty : LanviRa.Utils.Property<ControlDataSourceFrom_Enum>
	{
		/// <summary>
		/// This TryParse overload is case-sensitive, so null, empty or differently cased text falls
		/// back to Values.
		/// </summary>
		public static ControlDataSourceFrom_Enum GetDataSourceFrom(string dataSourceFrom)
		{
			if (Enum.TryParse<ControlDataSourceFrom_Enum>(dataSourceFrom, out ControlDataSourceFrom_Enum result))
				return result;
			// Default value.
			return ControlDataSourceFrom_Enum.Values;
		}
	}
}
