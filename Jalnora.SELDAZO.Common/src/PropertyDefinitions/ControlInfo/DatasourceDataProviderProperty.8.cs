/*
 * Finds the name of the structured type returned by the data provider that a bag's DataProvider
 * property points to. It returns null as soon as any link in that chain is missing.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Artech.Udm.Framework;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class DatasourceDataProviderProperty : Property<KBObjectReference>
	{
		static DatasourceDataProviderProperty()
		{
			PropertyName = "DataProvider";
		}
		
		
		public static string GetReturnSDTName(IPropertyBag properties)
		{
			KBObjectReference objectReference = properties.GetPropertyValue<KBObjectReference>(PropertyName);

			if (objectReference == null)
				return null;

			// The reference is resolved in the model taken from the bag; if the object is not a
			// DataProvider, the cast gives null.
			DataProvider	dataProvider = objectReference.GetKBObject(ResolverHelper.GetModel(properties)) as DataProvider;

			if (dataProvider == null)
				return null;

			// OutputSDT -> Reference to the returned SDT.
			KBObjectReference	returnSDTReference = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");

			if (returnSDTReference == null)
				return null;

			// The output type is resolved in the data provider's own model, not in the bag's
			// model.
			KBObject	returnSDT = returnSDTReference.GetKBObject(dataProvider.Model);

			if (returnSDT == null)
				return null;

			return (string)returnSDT.Name;
		}
	}
}
