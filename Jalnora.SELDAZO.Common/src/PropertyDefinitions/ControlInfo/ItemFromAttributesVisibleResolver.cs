/*
 * Decides when the extra per-item properties (image, detail, trailing text, category) are shown
 * for attribute and data provider sources. The attribute resolver requires one of four LanviRa
 * control types and an Attributes data source. It reads both under overridable names that also
 * form its dependency list. The image variant adds nothing, and the category variant excludes the
 * suggest control. The data provider resolver builds on the extended-control resolver and requires
 * a DataProvider source whose output SDT is not K2BT_ExtendedControlValues.
 */
using System;
using System.Linq;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using LanviRa.Resources;
using Artech.Genexus.Common.Services;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	/// <summary>
	/// Attribute-based item extras (image, detail, trailing text) apply only to these LanviRa
	/// control types, and only when the data source is Attributes.
	/// </summary>
	public class ItemFromAttributesVisibleResolver : IVisibleResolver
	{
		private static readonly LanviRaControlType_Enum[] SupportedControlTypes = new[]
		{
			LanviRaControlType_Enum.DynamicComboBoxLanviRa,
			LanviRaControlType_Enum.ToggleLanviRa,
			LanviRaControlType_Enum.SuggestLanviRa,
			LanviRaControlType_Enum.DynamicListBoxLanviRa
		};

		/// <summary>
		/// Names the control type and data source are read under; a subclass may use its own.
		/// Used by part 008 (GarmeLin.SELDAZO.Common).
		/// </summary>
		protected virtual string GetControlTypePropertyName()
		{
			return "ControlType";
		}
		protected virtual string GetDataSourceFromPropertyName()
		{
			return DatasourceFromProperty.PropertyName;
		}
		protected virtual LanviRaControlType_Enum GetControlType(IPropertyBag properties)
		{
			return properties.GetPropertyValue<LanviRaControlType_Enum>(GetControlTypePropertyName());
		}
		protected virtual ControlDataSourceFrom_Enum LoadDataSourceFromString(IPropertyBag properties)
		{
			return properties.GetPropertyValue<ControlDataSourceFrom_Enum>(GetDataSourceFromPropertyName());
		}

		public virtual string[] GetDependencies()
		{
			// Uses the same overridable names the getters read, so an override changes both the
			// reading and the dependencies.
			return new[] { GetControlTypePropertyName(), GetDataSourceFromPropertyName() };
		}
		public virtual bool IsVisible(IPropertyBag properties)
		{
			// Example: ToggleLanviRa with an Attributes source is visible; with a DataProvider
			// source, or as any type not in the list, it is hidden.
			return SupportedControlTypes.Contains(GetControlType(properties)) &&
				LoadDataSourceFromString(properties) == ControlDataSourceFrom_Enum.Attributes;
		}

	}
	public class ItemImageFromAttributesVisibleResolver : ItemFromAttributesVisibleResolver
	{
    }
	public class ItemCategoryFromAttributesVisibleResolver : ItemFromAttributesVisibleResolver
	{
		public override bool IsVisible(IPropertyBag properties)
		{
			// Example: SuggestLanviRa with Attributes passes the base check but is hidden here.
			return base.IsVisible(properties) && GetControlType(properties) != LanviRaControlType_Enum.SuggestLanviRa;
		}
	}

	public class ItemFromDataproviderVisibleResolver : DynamicExtendedControlLanviRaPropertiesVisibleResolver
	{
		protected virtual string GetDataSourceFromPropertyName()
		{
			return DatasourceFromProperty.PropertyName;
		}
		protected virtual string GetDataProviderPropertyName()
		{
			return "DataProvider";
		}
		protected virtual ControlDataSourceFrom_Enum LoadDataSourceFromString(IPropertyBag properties)
		{
			return properties.GetPropertyValue<ControlDataSourceFrom_Enum>(GetDataSourceFromPropertyName());
		}
		/// <summary>
		/// The data provider property a subclass reads the provider from; null (the default) reads
		/// it under GetDataProviderPropertyName(). Used by part 008 (GarmeLin.SELDAZO.Common).
		/// </summary>
		protected virtual DatasourceDataProviderProperty GetDataProviderProperty()
		{
			return null;
		}

		public override string[] GetDependencies()
		{
			// Adds the data source and provider names to the inherited dependencies; LINQ Append
			// builds a new sequence and leaves the inherited array unchanged.
			return base.GetDependencies().Append(GetDataSourceFromPropertyName()).Append(GetDataProviderPropertyName()).ToArray();
		}
		public override bool IsVisible(IPropertyBag properties)
		{
			// Reads the provider under the hook's property name if one is given, otherwise under
			// GetDataProviderPropertyName(). The name check hides the extras when the provider
			// returns K2BT_ExtendedControlValues.
			return base.IsVisible(properties) && (LoadDataSourceFromString(properties) == ControlDataSourceFrom_Enum.DataProvider) 
                && 
				(DataProviderPropertyBase.GetReturnSDTName(properties, GetDataProviderProperty()?.Name ?? GetDataProviderPropertyName()) != "K2BT_ExtendedControlValues");
		}
	}
}
