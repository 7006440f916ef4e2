/*
 * Declares the attribute-based item properties of data source controls: descriptions, images,
 * details, trailing text and category. It also declares the resolvers that decide when these
 * properties show. A property is visible for an Edit control with descriptions input (and, for
 * item values, with suggest). It is also visible when the data source is Attributes and the
 * control type is one DatasourceFromProperty lists. The description resolver acts as visibility,
 * default and validity resolver at once. Image, detail, trailing text and category use
 * ItemFromAttributesVisibleResolver or its subclasses instead.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Layout;
using Jalnora.SELDAZO.Common.Types;
using static Artech.Genexus.Common.Properties.ATT;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Helpers;
using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Jalnora.SELDAZO.Common.Resolvers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	/// <summary>
	/// Combined visibility, validity and default resolver for item values; each subclass supplies
	/// the default. Example: ControlType Edit with Suggest not No is visible for any InputType.
	/// ControlType Edit with Suggest No and an InputType other than Descriptions is hidden unless
	/// the Attributes branch matches.
	/// </summary>
	public abstract class ItemValueFromAttributesVisibleResolver : IVisibleResolver, IDefaultResolver, IValidResolver
	{
		protected LanviRaControlType_Enum GetControlType(IPropertyBag properties)
		{
			return properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
		}
		protected InputType_Enum GetInputType(IPropertyBag properties)
		{
			return properties.GetPropertyValue<InputType_Enum>("InputType");
		}
		protected Suggest_Enum GetSuggestValue(IPropertyBag properties)
		{
			return properties.GetPropertyValue<Suggest_Enum>("Suggest");
		}
		public string[] GetDependencies()
		{
			// Lists every property IsVisible reads, including Suggest, which the description
			// resolver does not use.
			return new[] { DatasourceFromProperty.PropertyName, "ControlType", "InputType", "Suggest" };
		}
		public bool IsVisible(IPropertyBag properties)
		{
			LanviRaControlType_Enum controlType = GetControlType(properties);
			return (controlType == LanviRaControlType_Enum.Edit && (GetInputType(properties) == InputType_Enum.Descriptions || GetSuggestValue(properties) != Suggest_Enum.No)) ||
				(properties.GetPropertyValue<ControlDataSourceFrom_Enum>(DatasourceFromProperty.PropertyName) == ControlDataSourceFrom_Enum.Attributes
					&& DatasourceFromProperty.ControlTypesWherePropertyApplies.Contains(controlType));
		}
		public bool IsValid(IPropertyBag propertyBag, object value)
		{
			// A hidden property is always valid; a visible one needs a non-null value.
			return !IsVisible(propertyBag) || value != null;
		}
		public abstract bool GetDefaultValue(IPropertyBag properties, out object value);
	}

	/// <summary>
	/// Suggest plays no part here, so an Edit control shows descriptions only when InputType is
	/// Descriptions.
	/// </summary>
	public class ItemDescriptionFromAttributesVisibleResolver : IVisibleResolver, IDefaultResolver, IValidResolver
	{

		public string[] GetDependencies()
		{
			return new[] { DatasourceFromProperty.PropertyName, "ControlType", "InputType"};
		}

		public bool IsVisible(IPropertyBag properties)
		{
			LanviRaControlType_Enum controlType = GetControlType(properties);
			return (controlType == LanviRaControlType_Enum.Edit && GetInputType(properties) == InputType_Enum.Descriptions) ||
				(GetDatasourceFrom(properties) == ControlDataSourceFrom_Enum.Attributes
					&& DatasourceFromProperty.ControlTypesWherePropertyApplies.Contains(controlType));
		}

		/// <summary>
		/// The datasource property a subclass reads the data source from; null (the default) reads the
		/// value stored under DatasourceFromProperty.PropertyName. Used by part 008 (GarmeLin.SELDAZO.Common).
		/// </summary>
		protected virtual DatasourceFromProperty GetDatasourceFromProperty()
		{
			return null;
		}

		/// <summary>
		/// Reads through the subclass's property when one is supplied, otherwise directly from the
		/// bag under the standard name.
		/// </summary>
		private ControlDataSourceFrom_Enum GetDatasourceFrom(IPropertyBag properties)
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
		protected virtual InputType_Enum GetInputType(IPropertyBag properties)
		{
			return properties.GetPropertyValue<InputType_Enum>("InputType");
		}

		/// <summary>
		/// The default is null and the method reports success, so a visible property left at this
		/// default fails IsValid until a value is set.
		/// </summary>
		public virtual bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = null;
			return true;
		}

		public bool IsValid(IPropertyBag propertyBag, object value)
		{
			return !IsVisible(propertyBag) || value != null;
		}
	}

	public abstract class ItemDescriptionsProperty : Property<BasedOnReference>
	{
		public const string PropertyName = "ItemDescriptions";

		protected ItemDescriptionsProperty(): base(PropertyName, "Item descriptions")
		{
			this.Category = "item\\Datasource";
			this.Description = "Attribute used as the description for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.";
			// A single instance fills all three roles, so visibility, default and validity agree
			// on when the property applies.
			ItemDescriptionFromAttributesVisibleResolver valueResolver = new ItemDescriptionFromAttributesVisibleResolver();
			VisibleResolver = valueResolver;
			DefaultResolver = valueResolver;
			ValidResolver = valueResolver;
			// Converts the SDTItemUsage.Description value through int into the framework's
			// ReturnDefaultOption type.
			ReturnDefault = (ReturnDefaultOption)(int)SDTItemUsage.Description;
		}
	}

	public abstract class ItemImagesProperty : Property<BasedOnReference>
	{
		protected ItemImagesProperty() : base("ItemImages", "ItemImages")
		{
			Category = "item\\Datasource";
			Description = "Attribute used as the image for items when control type = LanviRa Dynamic Combo Box";
			// Shown only for an Attributes data source on the LanviRa dynamic combo box, toggle,
			// suggest and dynamic list box types.
			VisibleResolver = new ItemImageFromAttributesVisibleResolver();
		}
	}

	public abstract class ItemDetailsProperty : Property<BasedOnReference>
	{
		protected ItemDetailsProperty() : base("ItemDetails", "ItemDetails")
		{
			Category = "item\\Datasource";
			Description = "Attribute used as the detail for items when control type = LanviRa Dynamic Combo Box";
			VisibleResolver = new ItemFromAttributesVisibleResolver();
		}
	}

	public abstract class ItemTrailingTextProperty : Property<BasedOnReference>
	{
		protected ItemTrailingTextProperty() : base("ItemTrailingText", "ItemTrailingText")
		{
			Category = "item\\Datasource";
			Description = "Attribute used as the trailing text for items when control type = LanviRa Dynamic Combo Box";
			VisibleResolver = new ItemFromAttributesVisibleResolver();
		}
	}

	public abstract class ItemCategoryProperty : Property<BasedOnReference>
	{
		protected ItemCategoryProperty() : base("ItemCategory", "ItemCategory")
		{
			Category = "item\\Datasource";
			Description = "Attribute used as the category for items when control type = LanviRa Dynamic Combo Box";
			// Same as the other attribute extras, but hidden for SuggestLanviRa.
			VisibleResolver = new ItemCategoryFromAttributesVisibleResolver();
		}
	}
}
