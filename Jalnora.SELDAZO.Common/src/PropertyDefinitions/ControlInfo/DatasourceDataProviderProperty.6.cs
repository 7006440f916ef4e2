/*
 * Holds the "DataProvider" property name and finds the name of the output SDT returned by the data
 * provider referenced in a property bag.
 */
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;

using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class DatasourceDataProviderProperty : Property<KBObjectReference>
	{
		public static readonly string PropertyName = "DataProvider";

		public static string GetReturnSDTName(IPropertyBag properties)
		{
			// The result is null if any step in the chain yields null: there is no reference, the
			// object does not resolve, or it is not a DataProvider.
			var dataProvider = properties.GetPropertyValue<KBObjectReference>(PropertyName)?.GetKBObject(properties.GetModel()) as DataProvider;
			return dataProvider?.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(dataProvider.Model)?.Name;
		}
	}
}
