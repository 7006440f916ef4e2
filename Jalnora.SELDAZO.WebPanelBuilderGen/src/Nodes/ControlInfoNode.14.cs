/*
 * Exposes one control's settings as typed properties of a designer node. The values are stored in
 * two ways. Properties marked with NodePropertyDefinition and no Definition type go through the
 * base GetPropertyValue and SetPropertyValue methods, keyed by a string. The remaining properties
 * forward to static definition objects in ControlInfoPropertiesDefinitions or
 * WebPanelPropertiesDefinitions, which read and write the node's Properties collection. Attributes
 * give the designer each property's category, default and description, and most properties carry a
 * visibility resolver whose argument names ControlType. Nothing here orders the calls: each
 * accessor reads or writes its own stored value.
 */
using System.ComponentModel;

using Artech.Genexus.Common.Properties;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;

using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Registers the node under the name "ControlInfo" with an icon type from
	/// LanviRa.Resources.Icons. ImageProperties names ControlType as the property tied to the
	/// node's image, and InternalNameVisible is false.
	/// </summary>
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, IGetTypedObject
	{
		[NodePropertyDefinition()]
		[Description("")]
		[Category("Control Info")]
		[DefaultValue(ATT.ControlType_Enum.Edit)]
		public LanviRaControlType_Enum ControlType
		{
			// The key string matches the property name, as it does in every key-based accessor
			// here. Renaming the property without changing the key leaves it reading the old
			// stored entry.
			get { return GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// Suggest carries the plain "ControlType" resolver argument, not the compound form used by
		/// the Suggest category further down.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(ATT.Suggest_Enum.No)]
		public ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); }
		}

		[NodePropertyDefinition()]
		[Category("Control Info")]
		[DefaultValue(false)]
		public bool NotifyContextChange
		{
			get { return GetPropertyValue<bool>("NotifyContextChange"); }
			set { SetPropertyValue("NotifyContextChange", value); }
		}

		/// <summary>
		/// InputType has no DefaultValue attribute, so its starting value comes from whatever
		/// GetPropertyValue returns for an unset key.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// DataSourceFrom has no designer attributes. Its value lives in the Properties collection
		/// through the ControlInfoPropertiesDefinitions entry, so code holding that definition
		/// reads the same value.
		/// </summary>
		public Jalnora.SELDAZO.Common.ControlDataSourceFrom_Enum DataSourceFrom
		{
			get { return ControlInfoPropertiesDefinitions.DataSourceFrom.GetValue(Properties); }
			set { ControlInfoPropertiesDefinitions.DataSourceFrom.SetValue(Properties, value); }
		}

		/// <summary>
		/// DataProvider is stored as a KBObjectReference through its definition object, not under a
		/// local string key.
		/// </summary>
		public Jalnora.Architecture.Common.Objects.KBObjectReference DataProvider
		{
			get { return ControlInfoPropertiesDefinitions.DataProvider.GetValue(Properties); }
			set { ControlInfoPropertiesDefinitions.DataProvider.SetValue(Properties, value); }
		}

		public Jalnora.Genexus.Common.CustomTypes.ObjectParametersType Parameters
		{
			get { return ControlInfoPropertiesDefinitions.Parameters.GetValue(Properties); }
			set
			{
				// The setter only forwards the value to the definition entry, the same as the
				// single-line setters around it.
				ControlInfoPropertiesDefinitions.Parameters.SetValue(Properties, value);
			}
		}

		/// <summary>
		/// ItemValues and ItemDescriptions share the BasedOnReference type but are kept as separate
		/// definition entries.
		/// </summary>
		public Jalnora.SELDAZO.Common.Types.BasedOnReference ItemValues
		{
			get { return ControlInfoPropertiesDefinitions.ItemValues.GetValue(Properties); }
			set { ControlInfoPropertiesDefinitions.ItemValues.SetValue(Properties, value); }
		}

		public Jalnora.SELDAZO.Common.Types.BasedOnReference ItemDescriptions
		{
			get { return ControlInfoPropertiesDefinitions.ItemDescriptions.GetValue(Properties); }
			set { ControlInfoPropertiesDefinitions.ItemDescriptions.SetValue(Properties, value); }
		}

		/// <summary>
		/// The designer metadata comes from ItemImagesProperty, but the value is read and written
		/// through WebPanelPropertiesDefinitions. The same split applies to ItemDetails,
		/// ItemTrailingText and ItemCategory.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ItemImagesProperty))]
		public Jalnora.SELDAZO.Common.Types.BasedOnReference ItemImages
		{
			get { return WebPanelPropertiesDefinitions.ItemImages.GetValue(Properties); }
			set { WebPanelPropertiesDefinitions.ItemImages.SetValue(Properties, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ItemDetailsProperty))]
		public Jalnora.SELDAZO.Common.Types.BasedOnReference ItemDetails
		{
			get { return WebPanelPropertiesDefinitions.ItemDetails.GetValue(Properties); }
			set { WebPanelPropertiesDefinitions.ItemDetails.SetValue(Properties, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ItemTrailingTextProperty))]
		public Jalnora.SELDAZO.Common.Types.BasedOnReference ItemTrailingText
		{
			get { return WebPanelPropertiesDefinitions.ItemTrailingText.GetValue(Properties); }
			set { WebPanelPropertiesDefinitions.ItemTrailingText.SetValue(Properties, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ItemCategoryProperty))]
		public Jalnora.SELDAZO.Common.Types.BasedOnReference ItemCategory
		{
			get { return WebPanelPropertiesDefinitions.ItemCategory.GetValue(Properties); }
			set { WebPanelPropertiesDefinitions.ItemCategory.SetValue(Properties, value); }
		}

		/// <summary>
		/// The DataProvider* string properties pair with the BasedOnReference item properties
		/// above. The first two go through ControlInfoPropertiesDefinitions, the later three
		/// through WebPanelPropertiesDefinitions.
		/// </summary>
		public string DataProviderItemValues
		{
			get { return ControlInfoPropertiesDefinitions.DataProviderItemValues.GetValue(Properties); }
			set { ControlInfoPropertiesDefinitions.DataProviderItemValues.SetValue(Properties, value); }
		}

		public string DataProviderItemDescriptions
		{
			get { return ControlInfoPropertiesDefinitions.DataProviderItemDescriptions.GetValue(Properties); }
			set { ControlInfoPropertiesDefinitions.DataProviderItemDescriptions.SetValue(Properties, value); }
		}

		/// <summary>
		/// The Definition type is spelled DataproviderItemImagesProperty, with a lower-case p,
		/// while the property is DataProviderItemImages. Keep that spelling when referring to the
		/// type.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(DataproviderItemImagesProperty))]
		public string DataProviderItemImages
		{
			get { return WebPanelPropertiesDefinitions.DataProviderItemImages.GetValue(Properties); }
			set { WebPanelPropertiesDefinitions.DataProviderItemImages.SetValue(Properties, value); }
		}

		[NodePropertyDefinition(Definition = typeof(DataproviderItemDetailsProperty))]
		public string DataProviderItemDetails
		{
			get { return WebPanelPropertiesDefinitions.DataProviderItemDetails.GetValue(Properties); }
			set { WebPanelPropertiesDefinitions.DataProviderItemDetails.SetValue(Properties, value); }
		}

		[NodePropertyDefinition(Definition = typeof(DataproviderItemTrailingTextProperty))]
		public string DataProviderItemTrailingText
		{
			get { return WebPanelPropertiesDefinitions.DataProviderItemTrailingText.GetValue(Properties); }
			set { WebPanelPropertiesDefinitions.DataProviderItemTrailingText.SetValue(Properties, value); }
		}

		/// <summary>
		/// SortDescriptions has no designer attributes and is stored through its
		/// ControlInfoPropertiesDefinitions entry.
		/// </summary>
		public bool SortDescriptions
		{
			get { return ControlInfoPropertiesDefinitions.SortDescriptions.GetValue(Properties); }
			set { ControlInfoPropertiesDefinitions.SortDescriptions.SetValue(Properties, value); }
		}

		/// <summary>
		/// The resolver argument "ControlType:Suggest" names two properties, unlike the plain
		/// "ControlType" used elsewhere. This argument is shared by FilterOperator, CaseSensitive
		/// and SuggestMaxItems.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Suggest")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); }
		}

		[NodePropertyDefinition()]
		[Category("Suggest")]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}

		/// <summary>
		/// SuggestMaxItems defaults to 5. No range check is made here, so zero or negative values
		/// pass through the setter unchanged.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Suggest")]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[DefaultValue(5)]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}

		/// <summary>
		/// EmptyItem defaults to false and uses the plain ControlType resolver argument.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Control Info")]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// The resolver argument "ControlType:EmptyItem" pairs this text with EmptyItem. The
		/// default "GX_EmptyItemText" is a literal string, not a value looked up here.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Control Info")]
		[DefaultValue("GX_EmptyItemText")]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}

		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}

		/// <summary>
		/// SwitchCheckedValue and SwitchUncheckedValue carry only a visibility resolver.
		/// CheckedValue and UncheckValue below also carry a BaseDesignerNodeValidResolver.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Description("Checked Value")]
		public string SwitchCheckedValue
		{
			get { return GetPropertyValue<string>("SwitchCheckedValue"); }
			set { SetPropertyValue("SwitchCheckedValue", value); }
		}

		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Description("Unchecked Value")]
		public string SwitchUncheckedValue
		{
			get { return GetPropertyValue<string>("SwitchUncheckedValue"); }
			set { SetPropertyValue("SwitchUncheckedValue", value); }
		}

		/// <summary>
		/// Adds BaseDesignerNodeValidResolver keyed on ControlType as well as the visibility
		/// resolver. This and UncheckValue are the only properties here with a valid resolver.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue("CheckedValue", value); }
		}

		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string UncheckValue
		{
			// The key is "UncheckValue", not "UncheckedValue". Stored data is found only under
			// this exact string.
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }
		}

		/// <summary>
		/// RadioDirection uses the plain ControlType resolver argument, and its default is taken
		/// from an SDTITEM enum member.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
		public ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}

		/// <summary>
		/// Conditions and InstantiatedAttributes have no designer attributes and are stored through
		/// their definition entries.
		/// </summary>
		public ConditionType Conditions
		{
			get { return ControlInfoPropertiesDefinitions.Conditions.GetValue(Properties); }
			set { ControlInfoPropertiesDefinitions.Conditions.SetValue(Properties, value); }
		}

		public ParseAttributesList InstantiatedAttributes
		{
			get { return ControlInfoPropertiesDefinitions.InstantiatedAttributes.GetValue(Properties); }
			set { ControlInfoPropertiesDefinitions.InstantiatedAttributes.SetValue(Properties, value); }
		}

		/// <summary>
		/// Values holds a CT_GXTXVAL_type under the "Values" key and uses the plain ControlType
		/// resolver argument.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); }
		}

		/// <summary>
		/// The category "Control Info\Stepper" is shared by StepperStep, StepperMinValue and
		/// StepperMaxValue. The step is kept as a string, with "1" as its fixed default.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Control Info\\Stepper")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue("1")]
		public string StepperStep
		{
			get { return GetPropertyValue<string>("StepperStep"); }
			set { SetPropertyValue("StepperStep", value); }
		}

		/// <summary>
		/// The minimum has no fixed DefaultValue. Its default is supplied by
		/// StepperMinValueResolver through DefaultResolverType, and the value is kept as a string.
		/// </summary>
		[NodePropertyDefinition(DefaultResolverType = typeof(StepperMinValueResolver))]
		[Category("Control Info\\Stepper")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string StepperMinValue
		{
			get { return GetPropertyValue<string>("StepperMinValue"); }
			set { SetPropertyValue("StepperMinValue", value); }
		}

		/// <summary>
		/// The maximum mirrors the minimum, taking its default from StepperMaxValueResolver. No
		/// check here keeps it above StepperMinValue.
		/// </summary>
		[NodePropertyDefinition(DefaultResolverType = typeof(StepperMaxValueResolver))]
		[Category("Control Info\\Stepper")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string StepperMaxValue
		{
			get { return GetPropertyValue<string>("StepperMaxValue"); }
			set { SetPropertyValue("StepperMaxValue", value); }
		}
	}
}
