/*
 * Resolves the name of the output structured type of the data provider that a control's
 * "DataProvider" property refers to.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Artech.Common.Properties;
using LanviRa.Utils;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.BL.Framework;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class DatasourceDataProviderProperty : Property<KBObjectReference>
    {
		static DatasourceDataProviderProperty()
		{
			PropertyName = "DataProvider";
		}

		/// <summary>
		/// Follows property bag, data provider reference, its "OutputSDT" reference, then the
		/// referenced object; any missing link yields null instead of an exception.
		/// </summary>
		public static string GetReturnSDTName(IPropertyBag properties)
		{
			KBObjectReference dataProviderRef = properties.GetPropertyValue<KBObjectReference>(PropertyName);
			if (dataProviderRef == null)
				return null;

			// Resolved in the model taken from the property bag; an object that is not a
			// DataProvider also gives null.
			DataProvider dataProvider = dataProviderRef.GetKBObject(ResolverHelper.GetModel(properties)) as DataProvider;
			if (dataProvider == null)
				return null;

			KBObjectReference dataProviderSDTRef = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");
			if (dataProviderSDTRef == null)
				return null;

			KBObject dataProviderSDT = dataProviderSDTRef.GetKBObject(dataProvider.Model);
			if (dataProviderSDT == null)
				return null;

			return dataProviderSDT.Name;
		}
	}
}
