/*
 * Declares typed property definitions for a control's data source settings. Most of them only fix
 * their property name in a static constructor. Two carry logic: GetDataSourceFrom turns stored
 * text into the data-source enum and falls back to Values, and GetReturnSDTName follows the chosen
 * data provider to the name of the structured type it outputs. ConditionsProperty reads its value
 * through ConditionType's own helper.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Entities;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Util;
using Artech.Common.Localization;
using Jalnora.SELDAZO.Common.TildaTags;
using Jalnora.SELDAZO.Common.Win.TypeEditor;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	#region DataSource related properties

	public abstract class DatasourceFromProperty : Property<ControlDataSourceFrom_Enum>
	{
		/// <summary>
		/// Parsing is case-sensitive. A numeric string such as "5" parses to that number even if no
		/// member has it. Null, empty or unmatched text yields Values.
		/// </summary>
		public static ControlDataSourceFrom_Enum GetDataSourceFrom(string dataSourceFrom)
		{
			ControlDataSourceFrom_Enum result;
			if (Enum.TryParse<ControlDataSourceFrom_Enum>(dataSourceFrom, out result))
				return result;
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
		/// Returns null at each broken link: no reference in the bag, a referenced object that is
		/// not a DataProvider, no OutputSDT reference, or an output type that does not resolve.
		/// </summary>
		public static string GetReturnSDTName(IPropertyBag properties)
		{
			KBObjectReference dataProviderRef = properties.GetPropertyValue<KBObjectReference>(PropertyName);
			// The data provider reference is resolved against the model taken from the property
			// bag. The output type further down is resolved against the data provider's own model.
			object dataProviderObject = dataProviderRef != null ? dataProviderRef.GetKBObject(Genexus.Common.Resolvers.ResolverHelper.GetModel(properties)) : null;
			DataProvider dataProvider = dataProviderObject as DataProvider;
			if (dataProvider == null)
				return null;

			KBObjectReference outputSDTRef = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");
			if (outputSDTRef == null)
				return null;

			KBObject sdt = outputSDTRef.GetKBObject(dataProvider.Model);
			if (sdt != null)
				return sdt.Name;

			return null;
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

	public abstract class ConditionsProperty
		: Property<ConditionType>
	{
		static ConditionsProperty()
		{
			PropertyName = "Conditions";
		}

		/// <summary>
		/// Overrides the base read: it fetches the stored value through ConditionType's helper
		/// under this class's property name and casts the result to ConditionType.
		/// </summary>
		public override ConditionType GetValue(IPropertyBag kbobject)
		{
			return (ConditionType)ConditionType.GetConditionTypePropertyValue(kbobject, PropertyName);
		}
	}

	public abstract class SortDescriptionsProperty : Property<Boolean>
	{
		
	}

	public abstract class NoResultsFoundTextProperty : Property<string>
	{
		static NoResultsFoundTextProperty()
		{
			PropertyName = "NoResultsFoundText";
		}
	}

	public abstract class EnableAddItemProperty: Property<bool>
	{
		static EnableAddItemProperty()
		{
			PropertyName = "EnableAddItem";
		}
	}

	public abstract class AddItemCaptionProperty: Property<string>
	{

	}

	public abstract class NewItemComponentProperty: Property<KBObjectReference>
	{

	}

	public abstract class NewItemComponentParametersProperty: Property<ObjectParametersType>
	{

	}

	public abstract class IncludeSearchProperty: Property<bool>
	{
		static IncludeSearchProperty()
		{
			PropertyName = "IncludeSearch";
		}
	}

	public abstract class SearchFieldInviteMessageProperty: Property<string>
	{
		
	}

	public abstract class ItemValuesProperty: Property<BasedOnReference>
	{
		static ItemValuesProperty()
		{
			PropertyName = "ItemValues";
		}
	}

	#endregion
}
