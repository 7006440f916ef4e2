/*
 * Defines three property definitions for where a control's data comes from: the source kind, the
 * data provider reference and the provider's parameters. GetDataSourceFrom turns text into the
 * source-kind enum. GetReturnSDTName follows the DataProvider reference in a bag to that
 * provider's OutputSDT object and returns its name.
 */
using System;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Artech.Udm.Framework;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class DatasourceFromProperty : Property<ControlDataSourceFrom_Enum>
	{
		public static ControlDataSourceFrom_Enum GetDataSourceFrom(string dataSourceFrom)
		{
			ControlDataSourceFrom_Enum result;
			// Text that does not parse, including null or empty text, falls back to Values instead
			// of throwing.
			if (Enum.TryParse<ControlDataSourceFrom_Enum>(dataSourceFrom, out result))
			{
				return result;
			}
			return ControlDataSourceFrom_Enum.Values;
		}
	}

	public abstract class DatasourceDataProviderProperty : Property<KBObjectReference>
	{
		static DatasourceDataProviderProperty()
		{
			PropertyName = "DataProvider";
		}

		public static string GetReturnSDTName(IPropertyBag properties)
		{
			KBObjectReference propertyValue2 = properties.GetPropertyValue<KBObjectReference>(PropertyName);
			object providerObject = null;
			if (propertyValue2 != null)
			{
				providerObject = propertyValue2.GetKBObject(ResolverHelper.GetModel(properties));
			}
			DataProvider dataProvider = providerObject as DataProvider;
			// The result is null when the property is unset, the reference does not resolve, or
			// the object is not a DataProvider; each later missing link also gives null.
			if (dataProvider == null)
			{
				return null;
			}
			KBObjectReference propertyValue = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");
			if (propertyValue == null)
			{
				return null;
			}
			// The SDT reference is resolved against the provider's own model, not the bag's model.
			KBObject sdtObject = propertyValue.GetKBObject(dataProvider.Model);
			if (sdtObject == null)
			{
				return null;
			}
			return ((Entity)sdtObject).Name;
		}
	}

	public abstract class DatasourceDataproviderParametersProperty : Property<ObjectParametersType>
	{
		static DatasourceDataproviderParametersProperty()
		{
			PropertyName = "Parameters";
		}
	}
}
