/*
 * Defines the "DataProvider" property, which holds a KBObjectReference, and works out from it the
 * name of the output SDT of the referenced data provider.
 */
using System.Drawing.Design;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class DatasourceDataProviderProperty : LanviRa.Utils.Property<KBObjectReference>
	{
		static DatasourceDataProviderProperty()
		{
			PropertyName = "DataProvider";
		}

		/// <summary>
		/// Follows a chain of lookups: property bag, then reference, then DataProvider, then its
		/// "OutputSDT" reference, then that object. It returns null as soon as a step yields
		/// nothing or the first object is not a DataProvider.
		/// </summary>
		public static string GetReturnSDTName(IPropertyBag properties)
		{
			KBObjectReference sourceDataProvider = properties.GetPropertyValue<KBObjectReference>(PropertyName);
			if (sourceDataProvider == null)
				return null;

			object dataProviderObject = sourceDataProvider.GetKBObject(ResolverHelper.GetModel(properties));
			DataProvider sourceDataProviderObject = dataProviderObject as DataProvider;
			if (sourceDataProviderObject == null)
				return null;

			KBObjectReference outputSDT = sourceDataProviderObject.GetPropertyValue<KBObjectReference>("OutputSDT");
			if (outputSDT == null)
				return null;

			// The SDT is resolved in the data provider's own model, not in the model derived from
			// the property bag.
			object sdt = outputSDT.GetKBObject(sourceDataProviderObject.Model);
			if (sdt == null)
				return null;

			// A non-null object that is not an Entity makes this cast throw instead of returning
			// null.
			return ((Entity)sdt).Name;
		}
	}
}
