/*
 * Declares abstract typed property definitions for a control's data source, most of which set
 * their lookup name in a static constructor. Two helpers stand out: one maps a string to the
 * source-from enum with a fallback, and the other follows a data provider reference to the name of
 * its output structure. The conditions property also overrides how its value is read.
 */
using Artech.Common.Properties;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class DatasourceFromProperty : Property<ControlDataSourceFrom_Enum>
	{
		/// <summary>
		/// Enum.TryParse accepts a member name (case-sensitive) or a numeric string. Null, empty or
		/// unmatched text falls back to Values instead of throwing.
		/// </summary>
		public static ControlDataSourceFrom_Enum GetDataSourceFrom(string dataSourceFrom)
		{
			if(Enum.TryParse(dataSourceFrom, out ControlDataSourceFrom_Enum sourceFrom))
				return sourceFrom;
			else
				return ControlDataSourceFrom_Enum.Values;
		}
	}

	public abstract class DatasourceDataProviderProperty : Property<KBObjectReference>
	{
		static DatasourceDataProviderProperty()
		{
			PropertyName = "DataProvider";
		}

		/// <summary>
		/// Walks two references in turn. First it resolves the bag's DataProvider reference in the
		/// bag's model, then the provider's OutputSDT reference in the provider's own model. A
		/// missing link at any step, or a resolved object that is not a DataProvider, returns null.
		/// </summary>
		public static string GetReturnSDTName(IPropertyBag properties)
		{
			KBObjectReference dataProviderReference = properties.GetPropertyValue<KBObjectReference>(PropertyName);
			DataProvider dataProvider = (dataProviderReference != null ? dataProviderReference.GetKBObject(ResolverHelper.GetModel(properties)) : null) as DataProvider;
			if (dataProvider == null)
				return null;
			KBObjectReference kBObjectReference = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");
			if (kBObjectReference == null)
				return null;
			object sDTObject = kBObjectReference.GetKBObject(dataProvider.Model);
			if (sDTObject == null)
				return null;
			// The final object is cast directly, so it must be an Entity, and its Name is returned
			// as the SDT name.
			return (string)((Jalnora.Udm.Framework.Entity)sDTObject).Name;
		}
	}

	public abstract class DatasourceDataproviderParametersProperty : Property<ObjectParametersType>
	{
		static DatasourceDataproviderParametersProperty()
		{
			PropertyName = "Parameters";
		}
	}

	public abstract class InstantiatedAttributesProperty : Property<ParseAttributesList>
	{
		static InstantiatedAttributesProperty()
		{
			PropertyName = "InstantiatedAttributes";
		}
	}

	public abstract class ConditionsProperty : Property<ConditionType>
	{
		static ConditionsProperty()
		{
			PropertyName = "Conditions";
		}

		/// <summary>
		/// Replaces the default read with ConditionType's own lookup under the Conditions name.
		/// </summary>
		public override ConditionType GetValue(IPropertyBag kbobject)
		{
			return ConditionType.GetConditionTypePropertyValue(kbobject, PropertyName);
		}
	}

	public abstract class SortDescriptionsProperty : Property<bool>
	{
	}
}
