/*
 * Declares the data-provider-based item properties, which name fields of the output SDT as
 * strings, and the resolver chain that sets their visibility and defaults.
 * ControlInfoDataProviderItemResolver shows a property when the control type is one
 * DatasourceFromProperty lists and the data source is DataProvider. It reads both values through
 * overridable hooks. DataProviderItemValueDescriptionResolver adds a lookup for the first leaf
 * field of a given type in the selected provider's output SDT. It also hides the property when a
 * control that supports extended output uses K2BT_ExtendedControlValues. The value and description
 * resolvers use that lookup for their defaults.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using LanviRa.Utils;
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class DataproviderItemImagesProperty : Property<string>
	{
		protected DataproviderItemImagesProperty() : base("DataproviderItemImages", "ItemImages")
		{
			Category = "item\\Datasource";
			Description = "SDT field used as the image for items when control type = LanviRa Dynamic Combo Box";
			// These extra fields use ItemFromDataproviderVisibleResolver. It requires a
			// DataProvider source whose output SDT is not K2BT_ExtendedControlValues.
			VisibleResolver = new ItemFromDataproviderVisibleResolver();
		}
	}

	public abstract class DataProviderItemValuesProperty : Property<string>
	{
		public static readonly string PropertyName = "DataProviderItemValues";

		/// <summary>
		/// The subclass supplies the resolver because the value field's type comes from its
		/// GetDataType.
		/// </summary>
		protected DataProviderItemValuesProperty(DataProviderItemValuesResolver resolver) : base(PropertyName, "Item Value")
		{
			Category = "item\\Datasource";
			Description = "SDT Field used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.";
			VisibleResolver = resolver;
			DefaultResolver = resolver;
		}
	}

    public abstract class DataProviderItemDescriptionsProperty : Property<string>
    {
        public static readonly string PropertyName = "DataProviderItemDescriptions";

        protected DataProviderItemDescriptionsProperty() : base(PropertyName, "Item Description")
        {
            Category = "item\\Datasource";
            Description = "SDT Field used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.";
            // Description fields always use one fixed type, so this property builds its own
            // resolver instead of taking one from a subclass.
            var resolver = new DataProviderItemDescriptionsResolver();
            VisibleResolver = resolver;
            DefaultResolver = resolver;
        }
    }

    public abstract class DataproviderItemDetailsProperty : Property<string>
	{
		protected DataproviderItemDetailsProperty() : base("DataproviderItemDetails", "ItemDetails")
		{
			Category = "item\\Datasource";
			Description = "SDT field used as the detail for items when control type = LanviRa Dynamic Combo Box";
			VisibleResolver = new ItemFromDataproviderVisibleResolver();
		}
	}

	public abstract class DataproviderItemTrailingTextProperty : Property<string>
	{
		protected DataproviderItemTrailingTextProperty() : base("DataproviderItemTrailingText", "ItemTrailingText")
		{
			Category = "item\\Datasource";
			Description = "SDT field used as the trailing text for items when control type = LanviRa Dynamic Combo Box";
			VisibleResolver = new ItemFromDataproviderVisibleResolver();
		}
	}

	public abstract class DataproviderItemCategoryProperty : Property<string>
	{
		protected DataproviderItemCategoryProperty() : base("DataproviderItemCategory", "DataproviderItemCategory")
		{
			// Unlike the other extra fields, this one starts from a fixed field name.
			DefaultValue = "K2BT_Search";
			Category = "item\\Datasource";
			Description = "SDT field used as the category for items when control type = LanviRa Dynamic Combo Box";
			VisibleResolver = new ItemFromDataproviderVisibleResolver();
		}
	}
    public abstract class DataProviderItemValuesResolver : DataProviderItemValueDescriptionResolver, IDefaultResolver
    {
        /// <summary>
        /// Always returns true. value stays null when no provider is selected or when no direct
        /// leaf field of the requested type exists.
        /// </summary>
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            var dataProvider = GetSelectedDataProvider(properties);
            value = null;
            if (dataProvider != null)
            {
                var type = GetDataType(properties);
                value = GetFirstSDTItemByType(dataProvider, type);
            }

            return true;
        }

        /// <summary>
        /// The type of the value field to look for; each subclass decides it from the bag.
        /// </summary>
        protected abstract eDBType? GetDataType(IPropertyBag properties);
    }
    public class DataProviderItemDescriptionsResolver : DataProviderItemValueDescriptionResolver, IDefaultResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            var dataProvider = GetSelectedDataProvider(properties);
            value = null;
            if (dataProvider != null)
            {
                // Example: with direct leaf fields Id (not VARCHAR) and then Name (VARCHAR), the
                // default is "Name".
                value = GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);
            }

            return true;
        }
    }

    public class ControlInfoDataProviderItemResolver : IVisibleResolver
    {
		public virtual string[] GetDependencies()
		{
			// Names the properties the default hooks read: the provider, the data source and the
			// control type.
			return new[] { "DataProvider", DatasourceFromProperty.PropertyName, "ControlType" };
		}

		public virtual bool IsVisible(IPropertyBag properties)
		{
			// Both conditions must hold: for example, a listed control type with an Attributes
			// source stays hidden.
			return DatasourceFromProperty.ControlTypesWherePropertyApplies.Contains(GetControlType(properties)) &&
				GetDataSourceFrom(properties) == ControlDataSourceFrom_Enum.DataProvider;
		}

        protected static DataProvider GetDataProvider(IPropertyBag properties)
		{
			return GetDataProvider(properties, "DataProvider");
		}

		/// <summary>
		/// Same, reading the reference under dataProviderPropertyName. Used by part 008
		/// (GarmeLin.SELDAZO.Common).
		/// </summary>
		protected static DataProvider GetDataProvider(IPropertyBag properties, string dataProviderPropertyName)
		{
			// Resolves the stored reference in the bag's model; a missing reference, or an object
			// that is not a DataProvider, yields null.
			return properties.GetPropertyValue<KBObjectReference>(dataProviderPropertyName)
				?.GetKBObject(ResolverHelper.GetModel(properties)) as DataProvider;
		}

		/// <summary>
		/// The data provider property a subclass reads the provider from; null (the default) reads
		/// it under "DataProvider". Used by part 008 (GarmeLin.SELDAZO.Common).
		/// </summary>
		protected virtual DatasourceDataProviderProperty GetDatasourceDataproviderProperty()
		{
			return null;
		}

		/// <summary>
		/// The selected data provider, read through GetDatasourceDataproviderProperty().
		/// </summary>
		protected DataProvider GetSelectedDataProvider(IPropertyBag properties)
		{
			// Falls back to "DataProvider" when the hook returns null, so by default this reads
			// the same property as the one-argument overload.
			return GetDataProvider(properties, GetDatasourceDataproviderProperty()?.Name ?? "DataProvider");
		}

		/// <summary>
		/// The datasource property a subclass reads the data source from; null (the default) reads the
		/// value stored under DatasourceFromProperty.PropertyName. Used by part 008 (GarmeLin.SELDAZO.Common).
		/// </summary>
		protected virtual DatasourceFromProperty GetDatasourceFromProperty()
		{
			return null;
		}

		protected ControlDataSourceFrom_Enum GetDataSourceFrom(IPropertyBag properties)
		{
			DatasourceFromProperty datasourceFromProperty = GetDatasourceFromProperty();
			if (datasourceFromProperty != null)
				return datasourceFromProperty.GetValue(properties);
			return properties.GetPropertyValue<ControlDataSourceFrom_Enum>(DatasourceFromProperty.PropertyName);
		}
		protected virtual LanviRaControlType_Enum GetControlType(IPropertyBag properties)
		{
			return properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
		}
    }
    public class DataProviderItemValueDescriptionResolver : ControlInfoDataProviderItemResolver
    {
        /// <summary>
        /// Scans only the root's direct items in declaration order and returns the first leaf
        /// match. Returns null when the output SDT reference is not set or is not an SDT.
        /// </summary>
        protected string GetFirstSDTItemByType(DataProvider dataProvider, eDBType? type)
        {
            // Resolves the output SDT in the provider's own model, not through the property bag.
            var sdt = dataProvider
                .GetPropertyValue<KBObjectReference>("OutputSDT")
                ?.GetKBObject(dataProvider.Model) as SDT;
            if (sdt == null)
                return null;
            foreach (SDTItem sdtItem in sdt
                .SDTStructure.Root.GetItems<SDTItem>())
            {
                // Group items are skipped and the first match wins. Example: items Group (not a
                // leaf), then Code and Name of the requested type, return "Code".
                if (sdtItem.IsLeafItem && sdtItem.Type == type)
                {
                    return sdtItem.Name;
                }
            }
            return null;
        }

        public override bool IsVisible(IPropertyBag properties)
        {
            // Only control types that support extended SDT output get the extra check; the others
            // use the base rule unchanged.
            if (ControlInfoPropertiesHelper.ControlTypeSupportsDataproviderWithExtendedSDTOutput(GetControlType(properties)))
            {
                var dataProvider = GetSelectedDataProvider(properties);
                // With no provider selected the ?. chain gives null, which never equals the name,
                // so visibility falls back to the base rule.
                return base.IsVisible(properties) &&
                       dataProvider?.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetName(dataProvider?.Model) !=
                       "K2BT_ExtendedControlValues";
            }
            else
                return base.IsVisible(properties);
        }
    }

}
