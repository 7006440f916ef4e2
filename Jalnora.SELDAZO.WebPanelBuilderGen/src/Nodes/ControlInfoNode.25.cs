/*
 * Holds the form-designer settings that decide how a field is shown and edited: its control type
 * plus the options each type uses, such as suggest behaviour, fixed value lists, data provider
 * sources, check box, switch and stepper values. Settings are stored either by name through
 * GetPropertyValue/SetPropertyValue or through shared property-definition instances over the
 * node's Attributes. While a user edits, IsVisibleProperty and IsValid decide which settings apply
 * to the chosen control type. InternalValidateData reports errors for the whole node.
 * GetControlInfoProperties turns the current settings into a flat name-to-value dictionary,
 * picking one Set method per control type.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.PropertyResolvers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyResolvers;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Designer node that sits under a variable, attribute or SDT variable node. GetTypedObject and
	/// the read-only check in InternalValidateData inspect that parent, so the node is only
	/// meaningful with one of those parents above it. It implements the visibility, validity and
	/// typed-object interfaces, and the designer drives it through those members rather than
	/// through the Set methods.
	/// </summary>
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public class ControlInfoNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeValidProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.IGetTypedObject
	{
		/// <summary>
		/// Drives nearly every other member: the switch in GetControlInfoProperties, most
		/// IsVisibleProperty cases and the branches of InternalValidateData all test it. Values
		/// come from the LanviRa enum. That enum includes Stepper, DynamicComboLanviRa and
		/// ToggleBarLanviRa, which the Set methods write as a display name plus a Properties string
		/// instead of an integer.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[System.ComponentModel.Description("")]
		[System.ComponentModel.DefaultValue(Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.Edit)]
		[System.ComponentModel.Category("Control Info")]
		public LanviRaControlType_Enum ControlType
		{
			get { return GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}
		/// <summary>
		/// Visible only for Edit. When it is not None it also makes FilterOperator, CaseSensitive
		/// and SuggestMaxItems visible. In IsValid it decides whether an Edit must have ItemValues:
		/// Suggest None with a non-Descriptions input type lets ItemValues stay empty.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[System.ComponentModel.Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		[System.ComponentModel.DefaultValue(Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.None)]
		public Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); }
		}
		/// <summary>
		/// Passed through unchanged by every built-in control's Set method: Edit, check box, both
		/// combos, both list boxes and radio button. The Switch, Stepper and two LanviRa-control
		/// methods do not write it.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[System.ComponentModel.Category("Control Info")]
		[System.ComponentModel.DefaultValue(false)]
		public bool NotifyContextChange
		{
			get { return GetPropertyValue<bool>("NotifyContextChange"); }
			set { SetPropertyValue("NotifyContextChange", value); }
		}
		/// <summary>
		/// For an Edit, the Descriptions value makes ItemDescriptions required in IsValid and pulls
		/// the node into the data provider checks of InternalValidateData. Edit and both dynamic
		/// controls write it as its integer value.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		[System.ComponentModel.Category("Control Info")]
		public InputType_Enum InputType
		{
			get { return GetPropertyValue<InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}
		/// <summary>
		/// Stored through DatasourceFromProperty on Attributes rather than the named bag, so
		/// IsValid and IsVisibleProperty read it from the node itself even while they read
		/// ControlType from the property bag. Only Attributes and DataProvider are mapped to
		/// strings by the dynamic Set methods; any other value adds no DataSourceFrom key.
		/// </summary>
		public ControlDataSourceFrom_Enum DataSourceFrom
		{
			get { return DatasourceFromProperty.Instance.GetValue(Attributes); }
			set { DatasourceFromProperty.Instance.SetValue(Attributes, value); }
		}
		/// <summary>
		/// Reference to the data provider object. InternalValidateData resolves it against
		/// FormDesignerPart.Model and then reads the provider's OutputSDT and OutputCollection
		/// properties. The dynamic Set methods add the reference object itself under DataProvider,
		/// not a name.
		/// </summary>
		public KBObjectReference DataProvider
		{
			get { return DatasourceDataProviderProperty.Instance.GetValue(Attributes); }
			set { DatasourceDataProviderProperty.Instance.SetValue(Attributes, value); }
		}
		/// <summary>
		/// Only its Data text is written, under the key DataProviderParameters, and only when the
		/// reference is non-null.
		/// </summary>
		public ObjectParametersType Parameters
		{
			get { return DatasourceDataproviderParametersProperty.Instance.GetValue(Attributes); }
			set { DatasourceDataproviderParametersProperty.Instance.SetValue(Attributes, value); }
		}
		/// <summary>
		/// The Set methods write this only when BasedOn is Attribute. They resolve ObjKey in the
		/// model and output that object's Name, so the dictionary receives an attribute name, never
		/// the reference.
		/// </summary>
		public BasedOnReference ItemValues
		{
			get { return ItemValuesProperty.Instance.GetValue(Attributes); }
			set { ItemValuesProperty.Instance.SetValue(Attributes, value); }
		}
		/// <summary>
		/// Handled like ItemValues, but written under ControlItemDescription. For an Edit with
		/// InputType Descriptions, IsValid flags a null value.
		/// </summary>
		public BasedOnReference ItemDescriptions
		{
			get { return ItemDescriptionsProperty.Instance.GetValue(Attributes); }
			set { ItemDescriptionsProperty.Instance.SetValue(Attributes, value); }
		}
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ItemImagesProperty))]
		public BasedOnReference ItemImages
		{
			get { return ItemImagesProperty.Instance.GetValue(Attributes); }
			set { ItemImagesProperty.Instance.SetValue(Attributes, value); }
		}
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ItemDetailsProperty))]
		public BasedOnReference ItemDetails
		{
			get { return ItemDetailsProperty.Instance.GetValue(Attributes); }
			set { ItemDetailsProperty.Instance.SetValue(Attributes, value); }
		}
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ItemTrailingTextProperty))]
		public BasedOnReference ItemTrailingText
		{
			get { return ItemTrailingTextProperty.Instance.GetValue(Attributes); }
			set { ItemTrailingTextProperty.Instance.SetValue(Attributes, value); }
		}
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ItemCategoryProperty))]
		public BasedOnReference ItemCategory
		{
			get { return ItemCategoryProperty.Instance.GetValue(Attributes); }
			set { ItemCategoryProperty.Instance.SetValue(Attributes, value); }
		}
		/// <summary>
		/// Name of the field in the data provider's output SDT that supplies item values. When the
		/// source is a data provider, InternalValidateData requires it and matches it
		/// case-insensitively against the items of the SDT root level. The Set methods write it as
		/// DPItemValuesFieldSpecifier when it is non-null.
		/// </summary>
		public string DataProviderItemValues
		{
			get { return DataProviderItemValuesProperty.Instance.GetValue(Attributes); }
			set { DataProviderItemValuesProperty.Instance.SetValue(Attributes, value); }
		}
		/// <summary>
		/// Counterpart for item descriptions. Besides having to exist in the SDT root, the matched
		/// field must be of type CHARACTER, VARCHAR or LONGVARCHAR.
		/// </summary>
		public string DataProviderItemDescriptions
		{
			get { return DataProviderItemDescriptionsProperty.Instance.GetValue(Attributes); }
			set { DataProviderItemDescriptionsProperty.Instance.SetValue(Attributes, value); }
		}
		/// <summary>
		/// Optional field name. When it is set, InternalValidateData checks only that a root field
		/// of that name exists; its type is not checked. The same holds for DataProviderItemDetails
		/// and DataProviderItemTrailingText.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.DataproviderItemImagesProperty))]
		public string DataProviderItemImages
		{
			get { return DataproviderItemImagesProperty.Instance.GetValue(Attributes); }
			set { DataproviderItemImagesProperty.Instance.SetValue(Attributes, value); }
		}
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.DataproviderItemDetailsProperty))]
		public string DataProviderItemDetails
		{
			get { return DataproviderItemDetailsProperty.Instance.GetValue(Attributes); }
			set { DataproviderItemDetailsProperty.Instance.SetValue(Attributes, value); }
		}
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.DataproviderItemTrailingTextProperty))]
		public string DataProviderItemTrailingText
		{
			get { return DataproviderItemTrailingTextProperty.Instance.GetValue(Attributes); }
			set { DataproviderItemTrailingTextProperty.Instance.SetValue(Attributes, value); }
		}
		/// <summary>
		/// Written as ControlSortDescription by SetEditControlInfo and by both dynamic Set methods.
		/// </summary>
		public bool SortDescriptions
		{
			get { return SortDescriptionsProperty.Instance.GetValue(Attributes); }
			set { SortDescriptionsProperty.Instance.SetValue(Attributes, value); }
		}
		/// <summary>
		/// Written as an integer by Edit and both dynamic controls. IsVisibleProperty shows it only
		/// for an Edit whose Suggest is not None.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.DescriptionHelper("Filter operator used to select suggest options.")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[System.ComponentModel.Category("Control Info")]
		public FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); }
		}
		/// <summary>
		/// Written by Edit and DynamicListBox only. SetDynamicComboBoxControlInfo does not include
		/// it.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[System.ComponentModel.Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}
		/// <summary>
		/// Defaults to 5. Only SetEditControlInfo writes it, under the key MaxItems.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[System.ComponentModel.Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.DescriptionHelper("Maximum number of records used in suggest")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[System.ComponentModel.DefaultValue(5)]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}
		/// <summary>
		/// The static combo, list box and radio methods always write AddEmptyItem, but add
		/// EmptyItemText only when this is true. The dynamic methods write both keys
		/// unconditionally. The two LanviRa controls put it in their Properties string as
		/// IncludeEmptyItem.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[System.ComponentModel.Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[System.ComponentModel.DefaultValue(false)]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}
		/// <summary>
		/// IsVisibleProperty shows it only when EmptyItem is on and the control type is one of the
		/// seven types that have an empty item.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[System.ComponentModel.DefaultValue("GX_EmptyItemText")]
		[System.ComponentModel.Category("Control Info")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}
		/// <summary>
		/// Check box only. It is added when non-null, so an empty string is still written as
		/// ControlTitle.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[System.ComponentModel.Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}
		/// <summary>
		/// Kept apart from CheckedValue. SetSwitchControlInfo writes these two into its Properties
		/// string as CheckedValue and UncheckedValue, and leaves out whichever one is null or
		/// empty.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		[System.ComponentModel.Category("Control Info")]
		[System.ComponentModel.Description("Checked Value")]
		public string SwitchCheckedValue
		{
			get { return GetPropertyValue<string>("SwitchCheckedValue"); }
			set { SetPropertyValue("SwitchCheckedValue", value); }
		}
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		[System.ComponentModel.Category("Control Info")]
		[System.ComponentModel.Description("Unchecked Value")]
		public string SwitchUncheckedValue
		{
			get { return GetPropertyValue<string>("SwitchUncheckedValue"); }
			set { SetPropertyValue("SwitchUncheckedValue", value); }
		}
		/// <summary>
		/// For check boxes, IsValid rejects a null or empty value. SetCheckBoxControlInfo writes it
		/// as ControlCheckValue without testing it, so an empty string passes straight through.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeValidResolver("ControlType")]
		[System.ComponentModel.Category("Control Info")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue("CheckedValue", value); }
		}
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeValidResolver("ControlType")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		[System.ComponentModel.Category("Control Info")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }
		}
		/// <summary>
		/// Written as an integer under ControlDirection, by radio buttons only.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[System.ComponentModel.DefaultValue(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Horizontal)]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		[System.ComponentModel.Category("Control Info")]
		public Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}
		/// <summary>
		/// Where-condition text. Edit and DynamicListBox skip it when Data is blank after trimming.
		/// DynamicComboBox adds it whenever the object is non-null, blank or not.
		/// </summary>
		public ConditionType Conditions
		{
			get { return ConditionsProperty.Instance.GetValue(Attributes); }
			set { ConditionsProperty.Instance.SetValue(Attributes, value); }
		}
		/// <summary>
		/// Its Data text is written as ControlRestrictedBy by Edit and both dynamic controls
		/// whenever the object is non-null.
		/// </summary>
		public ParseAttributesList InstantiatedAttributes
		{
			get { return InstantiatedAttributesProperty.Instance.GetValue(Attributes); }
			set { InstantiatedAttributesProperty.Instance.SetValue(Attributes, value); }
		}
		/// <summary>
		/// Fixed value list for combo box, list box and radio button. Each of those Set methods
		/// turns it into text through its TypeDescriptor converter and writes ControlValues only
		/// when the list is non-null.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		[System.ComponentModel.Category("Control Info")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); }
		}
		/// <summary>
		/// Stepper settings are kept as strings. InternalValidateData requires each one to be
		/// non-empty and numeric as judged by NumericHelper.IsNumericWithDecimals. It checks Step,
		/// then MinValue, then MaxValue, and stops at the first failure.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		[System.ComponentModel.Category("Control Info\\Stepper")]
		[System.ComponentModel.DefaultValue("1")]
		public string StepperStep
		{
			get { return GetPropertyValue<string>("StepperStep"); }
			set { SetPropertyValue("StepperStep", value); }
		}
		/// <summary>
		/// Its default comes from StepperMinValueResolver rather than a fixed DefaultValue.
		/// StepperMaxValue does the same with its own resolver.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(DefaultResolverType = typeof(StepperMinValueResolver))]
		[System.ComponentModel.Category("Control Info\\Stepper")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		public string StepperMinValue
		{
			get { return GetPropertyValue<string>("StepperMinValue"); }
			set { SetPropertyValue("StepperMinValue", value); }
		}
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(DefaultResolverType = typeof(StepperMaxValueResolver))]
		[System.ComponentModel.Category("Control Info\\Stepper")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		public string StepperMaxValue
		{
			get { return GetPropertyValue<string>("StepperMaxValue"); }
			set { SetPropertyValue("StepperMaxValue", value); }
		}
		/// <summary>
		/// Written into the Properties string of both LanviRa controls under its own name.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.NoResultsFoundTextProperty))]
		public string NoResultsFoundText
		{
			get { return NoResultsFoundTextProperty.Instance.GetValue(Attributes); }
			set { NoResultsFoundTextProperty.Instance.SetValue(Attributes, value); }
		}
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.IncludeSearchProperty))]
		public bool IncludeSearch
		{
			get { return GetPropertyValue<bool>("IncludeSearch"); }
			set { SetPropertyValue("IncludeSearch", value); }
		}
		/// <summary>
		/// Written into the LanviRa dynamic combo's Properties string under the name
		/// SearchFieldPlaceholder, not under its own property name.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.SearchFieldInviteMessageProperty))]
		public string SearchFieldInviteMessage
		{
			get { return SearchFieldInviteMessageProperty.Instance.GetValue(Attributes); }
			set { SearchFieldInviteMessageProperty.Instance.SetValue(Attributes, value); }
		}
		/// <summary>
		/// For a DynamicComboLanviRa, a true value makes InternalValidateData require
		/// NewItemComponent to be non-null.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.EnableAddItemProperty))]
		public bool EnableAddItem
		{
			get { return EnableAddItemProperty.Instance.GetValue(Attributes); }
			set { EnableAddItemProperty.Instance.SetValue(Attributes, value); }
		}
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.AddItemCaptionProperty))]
		public string AddItemCaption
		{
			get { return AddItemCaptionProperty.Instance.GetValue(Attributes); }
			set { AddItemCaptionProperty.Instance.SetValue(Attributes, value); }
		}
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.NewItemComponentProperty))]
		public KBObjectReference NewItemComponent
		{
			get { return NewItemComponentProperty.Instance.GetValue(Attributes); }
			set { NewItemComponentProperty.Instance.SetValue(Attributes, value); }
		}
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.NewItemComponentParametersProperty))]
		public ObjectParametersType NewItemParameters
		{
			get { return GetPropertyValue<ObjectParametersType>("NewItemParameters"); }
			set { SetPropertyValue("NewItemParameters", value); }
		}
		/// <summary>
		/// The toggle bar writes it by its enum member name, taken from ToString.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ToggleStyleProperty))]
		public Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ToggleStyle ToggleStyle
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ToggleStyle>("ToggleStyle"); }
			set { SetPropertyValue("ToggleStyle", value); }
		}
		/// <summary>
		/// Dispatches on ControlType to exactly one Set method, which adds its keys to the caller's
		/// dictionary. Every Set method uses Dictionary.Add, so the dictionary must not already
		/// hold any key the method writes, such as ControlType; otherwise Add throws
		/// ArgumentException. A ControlType that matches no case adds nothing at all. The methods
		/// only add entries and never replace the dictionary passed by ref.
		/// </summary>
		internal void GetControlInfoProperties(Dictionary<string, object> properties)
		{
			switch (ControlType)
			{
				case LanviRaControlType_Enum.Edit:
					{
						this.SetEditControlInfo(ref properties);
						break;
					}
				case LanviRaControlType_Enum.CheckBox:
					{
						this.SetCheckBoxControlInfo(ref properties);
						break;
					}
				case LanviRaControlType_Enum.ComboBox:
					{
						this.SetComboBoxControlInfo(ref properties);
						break;
					}
				case LanviRaControlType_Enum.DynamicComboBox:
					{
						this.SetDynamicComboBoxControlInfo(ref properties);
						break;
					}
				case LanviRaControlType_Enum.DynamicListBox:
					{
						this.SetDynamicListBoxControlInfo(ref properties);
						break;
					}
				case LanviRaControlType_Enum.ListBox:
					{
						this.SetListBoxControlInfo(ref properties);
						break;
					}
				case LanviRaControlType_Enum.RadioButton:
					{
						this.SetRadioButtonControlInfo(ref properties);
						break;
					}
				case LanviRaControlType_Enum.Switch:
					{
						this.SetSwitchControlInfo(ref properties);
						break;
					}
				case LanviRaControlType_Enum.Stepper:
					{
						this.SetStepperControlInfo(ref properties);
						break;
					}
				case LanviRaControlType_Enum.DynamicComboLanviRa:
					{
						this.SetLanviRaDynamicComboControlInfo(ref properties);
						break;
					}
				case LanviRaControlType_Enum.ToggleBarLanviRa:
					{
						this.SetLanviRaToggleControlInfo(ref properties);
						break;
					}
			}
		}
		/// <summary>
		/// LanviRa user controls get a ControlType display name plus one XML "&lt;Properties&gt;"
		/// string, not the integer ControlType with separate keys used for built-in controls.
		/// </summary>
		private void SetLanviRaToggleControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Toggle Bar LanviRa");
			System.Text.StringBuilder controlProperties = new System.Text.StringBuilder();
			controlProperties.Append("<Properties>");
			// IncludeEmptyItem and EmptyItemText are both always written here, whatever EmptyItem
			// holds. The built-in static combos, by contrast, drop the text when EmptyItem is off.
			controlProperties.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("IncludeEmptyItem", EmptyItem));
			controlProperties.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("EmptyItemText", EmptyItemText));
			controlProperties.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("NoResultsFoundText", NoResultsFoundText));
			controlProperties.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("ToggleStyle", ToggleStyle.ToString()));
			controlProperties.Append("</Properties>");
			properties.Add("WebUserControlProperties", controlProperties.ToString());
		}
		/// <summary>
		/// Builds the same kind of Properties string as the toggle bar, adding the search and
		/// add-item settings. The fragments appear in the order of the Append calls.
		/// </summary>
		private void SetLanviRaDynamicComboControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Dynamic Combo Box LanviRa");
			System.Text.StringBuilder controlProperties = new System.Text.StringBuilder();
			controlProperties.Append("<Properties>");
			controlProperties.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("IncludeSearch", IncludeSearch));
			controlProperties.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("EnableAddItem", EnableAddItem));
			controlProperties.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("IncludeEmptyItem", EmptyItem));
			controlProperties.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("EmptyItemText", EmptyItemText));
			controlProperties.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("NoResultsFoundText", NoResultsFoundText));
			controlProperties.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("AddItemCaption", AddItemCaption));
			controlProperties.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("SearchFieldPlaceholder", SearchFieldInviteMessage));
			controlProperties.Append("</Properties>");
			properties.Add("WebUserControlProperties", controlProperties.ToString());
		}
		/// <summary>
		/// Step, MinValue and MaxValue are written as the raw strings. Their numeric form is
		/// checked only by InternalValidateData, not here.
		/// </summary>
		private void SetStepperControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Stepper LanviRa");
			System.Text.StringBuilder controlProperties = new System.Text.StringBuilder();
			controlProperties.Append("<Properties>");
			controlProperties.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("Step", StepperStep));
			controlProperties.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("MinValue", StepperMinValue));
			controlProperties.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("MaxValue", StepperMaxValue));
			controlProperties.Append("</Properties>");
			properties.Add("WebUserControlProperties", controlProperties.ToString());
		}
		/// <summary>
		/// Always writes ControlType, but adds WebUserControlProperties only when at least one
		/// switch value is set. Example: checked "S" with an empty unchecked value gives a
		/// Properties string holding only CheckedValue; both empty gives ControlType alone.
		/// </summary>
		private void SetSwitchControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Switch");
			if (!string.IsNullOrEmpty(SwitchCheckedValue) || !string.IsNullOrEmpty(SwitchUncheckedValue))
			{
				System.Text.StringBuilder controlProperties = new System.Text.StringBuilder();
				controlProperties.Append("<Properties>");
				if (!string.IsNullOrEmpty(SwitchCheckedValue))
				{
					controlProperties.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("CheckedValue", SwitchCheckedValue));
				}
				if (!string.IsNullOrEmpty(SwitchUncheckedValue))
				{
					controlProperties.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("UncheckedValue", SwitchUncheckedValue));
				}
				controlProperties.Append("</Properties>");
				properties.Add("WebUserControlProperties", controlProperties.ToString());
			}
		}
		/// <summary>
		/// Writes the same keys in the same order as SetComboBoxControlInfo. The two results differ
		/// only in the integer ControlType.
		/// </summary>
		private void SetListBoxControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
			properties.Add("NotifyContextChange", NotifyContextChange);
			if (Values != null)
			{
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}
		}
		/// <summary>
		/// Writes the data source settings. These are the source kind as a string, the provider
		/// reference and its parameter text, attribute names for item values and descriptions when
		/// they are based on attributes, conditions, restrictions and the data provider field
		/// names. The fixed flags follow. Unlike the dynamic combo, it also writes CaseSensitive
		/// and skips a blank Conditions text.
		/// </summary>
		private void SetDynamicListBoxControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);
			if (DataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if (DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
			{
				properties.Add("DataSourceFrom", "DataProvider");
			}
			if (DataProvider != null)
			{
				properties.Add("DataProvider", DataProvider);
			}
			if (Parameters != null)
			{
				properties.Add("DataProviderParameters", Parameters.Data);
			}
			if (ItemValues != null)
			{
				if (ItemValues.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute)
				{
					// The cast to Entity and the Name read assume that ObjKey resolves to an
					// object in FormDesignerPart.Model. The output is that attribute's name.
					properties.Add("ControlItemValues", ((Entity)KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey)).Name);
				}
			}
			if (ItemDescriptions != null)
			{
				if (ItemDescriptions.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute)
				{
					properties.Add("ControlItemDescription", ((Entity)KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey)).Name);
				}
			}
			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data.Trim()))
			{
				properties.Add("ControlWhere", Conditions.Data);
			}
			if (InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			}
			if (DataProviderItemValues != null)
			{
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			}
			if (DataProviderItemDescriptions != null)
			{
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
			}
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("AddEmptyItem", EmptyItem);
			// Written even when EmptyItem is false, unlike the static combo, list box and radio
			// methods.
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}
		/// <summary>
		/// Mirrors SetDynamicListBoxControlInfo but adds the data provider field names before
		/// Conditions. It writes no CaseSensitive key and adds Conditions whenever the object is
		/// non-null.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);
			if (DataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if (DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
			{
				properties.Add("DataSourceFrom", "DataProvider");
			}
			if (DataProvider != null)
			{
				properties.Add("DataProvider", DataProvider);
			}
			if (Parameters != null)
			{
				properties.Add("DataProviderParameters", Parameters.Data);
			}
			if (ItemValues != null)
			{
				if (ItemValues.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute)
				{
					properties.Add("ControlItemValues", ((Entity)KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey)).Name);
				}
			}
			if (ItemDescriptions != null)
			{
				if (ItemDescriptions.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute)
				{
					properties.Add("ControlItemDescription", ((Entity)KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey)).Name);
				}
			}
			if (DataProviderItemValues != null)
			{
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			}
			if (DataProviderItemDescriptions != null)
			{
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
			}
			if (Conditions != null)
			{
				properties.Add("ControlWhere", Conditions.Data);
			}
			if (InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			}
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}
		/// <summary>
		/// Static combo. AddEmptyItem is always written, EmptyItemText only when EmptyItem is true,
		/// and ControlValues only when a value list exists.
		/// </summary>
		private void SetComboBoxControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
			properties.Add("NotifyContextChange", NotifyContextChange);
			if (Values != null)
			{
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}
		}
		/// <summary>
		/// ControlCheckValue and ControlUnCheckValue are written as they stand. IsValid is what
		/// flags them as empty for a check box.
		/// </summary>
		private void SetCheckBoxControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			if (ControlTitle != null)
			{
				properties.Add("ControlTitle", ControlTitle);
			}
			properties.Add("ControlCheckValue", CheckedValue);
			properties.Add("ControlUnCheckValue", UncheckValue);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}
		/// <summary>
		/// Radio buttons get the value list, direction and empty-item settings. EmptyItemText is
		/// added only when EmptyItem is on.
		/// </summary>
		private void SetRadioButtonControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			if (Values != null)
			{
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}
			properties.Add("ControlDirection", (int)RadioDirection);
			properties.Add("NotifyContextChange", NotifyContextChange);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
		}
		/// <summary>
		/// Suggest is written under the key EditAutocomplete. FilterOperator, MaxItems,
		/// ControlSortDescription and CaseSensitive are written even when Suggest is None. Item
		/// values and descriptions appear only when they are based on an attribute.
		/// </summary>
		private void SetEditControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("EditAutocomplete", (int)Suggest);
			properties.Add("InputType", (int)InputType);
			if (ItemValues != null && ItemValues.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute)
			{
				properties.Add("ControlItemValues", ((Entity)KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey)).Name);
			}
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute)
			{
				properties.Add("ControlItemDescription", ((Entity)KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey)).Name);
			}
			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data.Trim()))
			{
				properties.Add("ControlWhere", Conditions.Data);
			}
			if (InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			}
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}
		/// <summary>
		/// Answers, per property name, whether the setting applies to the current control. The
		/// Suggest, InputType, FilterOperator, CaseSensitive and SuggestMaxItems cases read
		/// ControlType, and Suggest where needed, from propertyBag as ControlType_Enum. Every other
		/// case reads this node's own ControlType, EmptyItem and DataSourceFrom. A name without a
		/// case throws WebPanelDesignerException carrying the name and this node's Path.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Suggest":
				case "InputType":
					{
						return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
					}
				case "FilterOperator":
				case "CaseSensitive":
				case "SuggestMaxItems":
					{
						// Example: an Edit with Suggest None returns false here, hiding
						// FilterOperator, CaseSensitive and SuggestMaxItems. Switching Suggest to
						// any other value shows all three.
						return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit &&
							propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None;
					}
				case "Values":
					{
						return ControlType == LanviRaControlType_Enum.ComboBox ||
							ControlType == LanviRaControlType_Enum.ListBox ||
							ControlType == LanviRaControlType_Enum.RadioButton;
					}
				case "ControlTitle":
				case "UncheckValue":
				case "CheckedValue":
					{
						return ControlType == LanviRaControlType_Enum.CheckBox;
					}
				case "SwitchUncheckedValue":
				case "SwitchCheckedValue":
					{
						return (ControlType == LanviRaControlType_Enum.Switch);
					}
				case "RadioDirection":
					{
						return (ControlType == LanviRaControlType_Enum.RadioButton);
					}
				case "EmptyItem":
					{
						// These are the seven control types that support an empty item.
						// EmptyItemText below repeats the list and also requires EmptyItem to be
						// true.
						return (ControlType == LanviRaControlType_Enum.DynamicComboBox || ControlType == LanviRaControlType_Enum.DynamicListBox ||
							ControlType == LanviRaControlType_Enum.ComboBox || ControlType == LanviRaControlType_Enum.ListBox ||
							ControlType == LanviRaControlType_Enum.RadioButton || ControlType == LanviRaControlType_Enum.DynamicComboLanviRa ||
							ControlType == LanviRaControlType_Enum.ToggleBarLanviRa);
					}
				case "EmptyItemText":
					{
						return EmptyItem &&
							(ControlType == LanviRaControlType_Enum.DynamicComboBox || ControlType == LanviRaControlType_Enum.DynamicListBox ||
							ControlType == LanviRaControlType_Enum.ComboBox || ControlType == LanviRaControlType_Enum.ListBox ||
							ControlType == LanviRaControlType_Enum.RadioButton || ControlType == LanviRaControlType_Enum.DynamicComboLanviRa ||
							ControlType == LanviRaControlType_Enum.ToggleBarLanviRa);
					}
				case "StepperStep":
				case "StepperMinValue":
				case "StepperMaxValue":
					{
						return ControlType == LanviRaControlType_Enum.Stepper;
					}
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
				case "DataProviderItemImages":
				case "DataProviderItemDetails":
				case "DataProviderItemTrailingText":
					{
						// Field names apply only to the three dynamic controls, and only when they
						// take their items from a data provider. For example, a DynamicComboBox
						// whose DataSourceFrom is Attributes hides all five.
						return (ControlType == LanviRaControlType_Enum.DynamicComboBox || ControlType == LanviRaControlType_Enum.DynamicListBox ||
							ControlType == LanviRaControlType_Enum.DynamicComboLanviRa) &&
							this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider;
					}
				default:
					{
						throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(
							string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
					}
			}
		}
		/// <summary>
		/// Returns true when value is acceptable for the named property and false to flag it. Names
		/// without a case throw WebPanelDesignerException. Control type, Suggest and InputType come
		/// from propertyBag, while DataSourceFrom is always read from the node itself.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			// IsValid reads ControlType from the property bag as the GeneXus ControlType_Enum, not
			// from this node's LanviRa enum. This lets it judge a value that is being edited
			// before it is stored. IsVisibleProperty does the same only for the suggest-related
			// names.
			ControlType_Enum type;
			switch (propertyName)
			{
				// Example: an Edit with Suggest None and InputType other than Descriptions returns
				// true even for a null value. If Suggest is set, or InputType is Descriptions, the
				// value must be non-null. Control types other than Edit and the two dynamic ones
				// always pass.
				case "ItemValues":
					{
						type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						if (type == ControlType_Enum.Edit)
						{
							if (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") == Suggest_Enum.None &&
								propertyBag.GetPropertyValue<InputType_Enum>("InputType") != InputType_Enum.Descriptions)
							{
								return true;
							}
							return value != null;
						}
						// With a data provider as source, items come from field names, so the
						// attribute reference may stay null. With any other source it is required.
						if (type == ControlType_Enum.DynamicComboBox || type == ControlType_Enum.DynamicListBox)
						{
							if (this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
							{
								return true;
							}
							return value != null;
						}
						return true;
					}
				case "ItemDescriptions":
					{
						type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						// For Edit, the description reference is required only when InputType is
						// Descriptions; Suggest plays no part here, unlike the ItemValues case.
						if (type == ControlType_Enum.Edit)
						{
							if (propertyBag.GetPropertyValue<InputType_Enum>("InputType") != InputType_Enum.Descriptions)
							{
								return true;
							}
							return value != null;
						}
						if (type == ControlType_Enum.DynamicComboBox || type == ControlType_Enum.DynamicListBox)
						{
							if (this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
							{
								return true;
							}
							return value != null;
						}
						return true;
					}
				case "CheckedValue":
				case "UncheckValue":
					{
						// Values for a non-check-box control always pass. For a check box, any
						// value that is not a non-empty string, including a non-string object,
						// fails.
						type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						if (type != ControlType_Enum.CheckBox)
						{
							return true;
						}
						return !string.IsNullOrEmpty(value as string);
					}
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
				case "DataProviderItemImages":
				case "DataProviderItemDetails":
				case "DataProviderItemTrailingText":
					{
						// A field that is hidden, not fed by a data provider, or null is never
						// flagged.
						if (!IsVisibleProperty(propertyName, propertyBag))
						{
							return true;
						}
						if (this.DataSourceFrom != ControlDataSourceFrom_Enum.DataProvider)
						{
							return true;
						}
						if (value == null)
						{
							return true;
						}
						// Looks up value with GetItem on the root level of the output SDT of the
						// DataProvider currently in the bag, not the one stored on the node. When
						// the bag holds no reference, or one that is not a DataProvider, the
						// helper gets null and the check passes.
						return this.SDTDataProviderContainsItem(this.KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")),
							value, false);
					}
				default:
					{
						throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(
							string.Format(LanviRa.Resources.Messages.PELRETECUnableToValidateProperty, propertyName));
					}
			}
		}
		/// <summary>
		/// Collects errors into output, each positioned at this node. Most failures set valid to
		/// false and keep going, so one pass can report several problems. The stepper value checks
		/// and the missing provider or SDT cases return false at once, because later checks depend
		/// on them. Example: a Stepper on a non-AbstractLayout form with an empty Step reports the
		/// layout error, then the empty-Step error, and returns before MinValue is examined.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool valid = true;
			if (this.ControlType == LanviRaControlType_Enum.Stepper)
			{
				// RootElement is read as a WebFormNode. A stepper requires its WebFormGenerator to
				// be AbstractLayout.
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractLayout)
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.StepperOnlyAvailableInRWD, MessageLevel.Error,
						new FormDesignerPosition(this)));
					valid = false;
				}
				// Only variable and SDT variable parents are checked for Readonly; an attribute
				// parent never triggers this error.
				if ((this.Parent is VariableNode && ((VariableNode)this.Parent).Readonly) ||
					(this.Parent is SDTVariableNode && ((SDTVariableNode)this.Parent).Readonly))
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.StepperCannotBeUsedInReadonlyAttributesOrVariables, MessageLevel.Error,
						new FormDesignerPosition(this)));
					valid = false;
				}
				// The stepper needs a user control with the qualified name K2BT_Stepper in this
				// node's model. A null lookup result means it is absent.
				if (Jalnora.Genexus.Common.Objects.UserControl.Get(this.Model, new QualifiedName("K2BT_Stepper")) == null)
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.StepperUserControlNotFoundInKB, MessageLevel.Error,
						new FormDesignerPosition(this)));
					valid = false;
				}
				// From here on, each stepper check returns immediately. An empty or non-numeric
				// value hides any problem in the values that follow it.
				if (string.IsNullOrEmpty(this.StepperStep))
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.StepPropertyCannotBeEmpty, MessageLevel.Error,
						new FormDesignerPosition(this)));
					return false;
				}
				if (!LanviRa.Utils.Helpers.NumericHelper.IsNumericWithDecimals(this.StepperStep))
				{
					output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.StepPropertyIsNotAValidNumber, this.StepperStep),
						MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
				if (string.IsNullOrEmpty(this.StepperMinValue))
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.MinValuePropertyCannotBeEmpty, MessageLevel.Error,
						new FormDesignerPosition(this)));
					return false;
				}
				if (!LanviRa.Utils.Helpers.NumericHelper.IsNumericWithDecimals(this.StepperMinValue))
				{
					output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.MinValuePropertyIsNotAValidNumber, this.StepperMinValue),
						MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
				if (string.IsNullOrEmpty(this.StepperMaxValue))
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.MaxValuePropertyCannotBeEmpty, MessageLevel.Error,
						new FormDesignerPosition(this)));
					return false;
				}
				if (!LanviRa.Utils.Helpers.NumericHelper.IsNumericWithDecimals(this.StepperMaxValue))
				{
					output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.MaxValuePropertyIsNotAValidNumber, this.StepperMaxValue),
						MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
			}
			if (this.ControlType == LanviRaControlType_Enum.DynamicComboLanviRa)
			{
				// The LanviRa dynamic combo has the same AbstractLayout requirement as the
				// stepper, but it keeps checking after this error.
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractLayout)
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.DynamicComboLanviRaOnlySupportedInRWD, MessageLevel.Error,
						new FormDesignerPosition(this)));
					valid = false;
				}
				// LanviRa dynamic combos may not sit anywhere under grid columns or free-style
				// sections, at any depth of ancestors.
				if (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>())
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.DynamicComboLanviRaNotSupportedInsideGrids, MessageLevel.Error,
						new FormDesignerPosition(this)));
					valid = false;
				}
				// Adding items needs a component to open. Without NewItemComponent, the add-item
				// option is reported as an error.
				if (this.EnableAddItem && this.NewItemComponent == null)
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error,
						new FormDesignerPosition(this)));
					valid = false;
				}
			}
			// Switches also require AbstractLayout. This check is independent of the blocks above,
			// so it can add to errors found there.
			if (this.ControlType == LanviRaControlType_Enum.Switch &&
				(this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractLayout)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error,
					new FormDesignerPosition(this)));
				valid = false;
			}
			// Only controls whose items come from a source reach the data provider checks. An Edit
			// joins only when its InputType is Descriptions.
			if (this.ControlType == LanviRaControlType_Enum.DynamicComboBox ||
				this.ControlType == LanviRaControlType_Enum.DynamicListBox ||
				this.ControlType == LanviRaControlType_Enum.DynamicComboLanviRa ||
				(this.ControlType == LanviRaControlType_Enum.Edit && this.InputType == InputType_Enum.Descriptions))
			{
				if (this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
				{
					if (this.DataProvider == null)
					{
						output.Add(new OutputError(LanviRa.Resources.Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error,
							new FormDesignerPosition(this)));
						return false;
					}
					// The output SDT is taken from the provider's OutputSDT property and resolved
					// in the provider's own model.
					Jalnora.Genexus.Common.Objects.DataProvider dp = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
					Jalnora.Genexus.Common.Objects.SDT dataProviderSDT = ((Jalnora.Common.Properties.PropertiesObject)dp).GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>(
						"OutputSDT").GetKBObject(dp.Model) as Jalnora.Genexus.Common.Objects.SDT;
					if (dataProviderSDT == null)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.DataProviderOutputSDTNotFound, ((Entity)dp).Name),
							MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					// Passes when either the provider is flagged OutputCollection or the SDT root
					// level is a collection. Only both being false is an error, and checking
					// continues after it.
					if (!((Jalnora.Common.Properties.PropertiesObject)dp).GetPropertyValue<bool>("OutputCollection") &&
						!((Jalnora.Genexus.Common.Parts.SDT.SDTLevel)(((Jalnora.Genexus.Common.Parts.SDTStructurePart)dataProviderSDT.SDTStructure).Root)).IsCollection)
					{
						output.Add(new OutputError(LanviRa.Resources.Messages.TheSDTReturnedByDataproviderMustBeCollection, MessageLevel.Error,
							new FormDesignerPosition(this)));
						valid = false;
					}
					// A DynamicComboLanviRa fed by K2BT_ExtendedControlValues returns right after
					// the collection check. Item value, description and the optional field checks
					// are skipped for that SDT, so no field names are required.
					if (this.ControlType == LanviRaControlType_Enum.DynamicComboLanviRa && ((Entity)dataProviderSDT).Name == "K2BT_ExtendedControlValues")
					{
						return valid;
					}
					// The configured name must match a root item case-insensitively, and that item
					// must be an SDTItem. Example: "id" matches an item named "Id", while a name
					// matching nothing, or a nested level, fails the "is SDTItem" test.
					string dataProviderItemValue = this.DataProviderItemValues;
					if (string.IsNullOrEmpty(dataProviderItemValue))
					{
						output.Add(new OutputError(LanviRa.Resources.Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error,
							new FormDesignerPosition(this)));
						valid = false;
					}
					else if (!(((Jalnora.Genexus.Common.Parts.SDT.SDTLevel)(((Jalnora.Genexus.Common.Parts.SDTStructurePart)dataProviderSDT.SDTStructure).Root)).Items.FirstOrDefault<
						Jalnora.Common.Helpers.Structure.IStructureItem>(i => i.Name.Equals(dataProviderItemValue,
						StringComparison.InvariantCultureIgnoreCase)) is Jalnora.Genexus.Common.Parts.SDT.SDTItem))
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FieldNotFoundInDataProvider, dataProviderItemValue,
							((Entity)dp).Name), MessageLevel.Error, new FormDesignerPosition(this)));
						valid = false;
					}
					// Same lookup as for item values, but the found field is kept so its type can
					// be checked.
					string dataProviderItemDescription = this.DataProviderItemDescriptions;
					if (string.IsNullOrEmpty(dataProviderItemDescription))
					{
						output.Add(new OutputError(LanviRa.Resources.Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error,
							new FormDesignerPosition(this)));
						valid = false;
					}
					else
					{
						Jalnora.Genexus.Common.Parts.SDT.SDTItem dataProviderField =
						((Jalnora.Genexus.Common.Parts.SDT.SDTLevel)(((Jalnora.Genexus.Common.Parts.SDTStructurePart)dataProviderSDT.SDTStructure).Root)).Items.FirstOrDefault<
						Jalnora.Common.Helpers.Structure.IStructureItem>(i => i.Name.Equals(dataProviderItemDescription,
						StringComparison.InvariantCultureIgnoreCase)) as Jalnora.Genexus.Common.Parts.SDT.SDTItem;
						if (dataProviderField == null)
						{
							output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FieldNotFoundInDataProvider, dataProviderItemDescription,
								((Entity)dp).Name), MessageLevel.Error, new FormDesignerPosition(this)));
							valid = false;
						}
						else if (dataProviderField.Type != Jalnora.Genexus.Common.eDBType.CHARACTER &&
							dataProviderField.Type != Jalnora.Genexus.Common.eDBType.LONGVARCHAR &&
							dataProviderField.Type != Jalnora.Genexus.Common.eDBType.VARCHAR)
						{
							output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.DataProviderItemDescriptionMustBeString,
								dataProviderItemDescription), MessageLevel.Error, new FormDesignerPosition(this)));
							valid = false;
						}
					}
					// The non-short-circuit & makes each optional field get validated and reported
					// even after earlier failures.
					valid = this.ValidateThatSDTFieldExists(output, dp, dataProviderSDT, this.DataProviderItemImages) & valid;
					valid = this.ValidateThatSDTFieldExists(output, dp, dataProviderSDT, this.DataProviderItemDetails) & valid;
					valid = this.ValidateThatSDTFieldExists(output, dp, dataProviderSDT, this.DataProviderItemTrailingText) & valid;
				}
			}
			return valid;
		}
		/// <summary>
		/// Returns true for a null or empty name, so optional fields are checked only once they are
		/// set. Otherwise it looks for a root item of that name case-insensitively; a missing item,
		/// or one that is not an SDTItem, adds an error and returns false.
		/// </summary>
		private bool ValidateThatSDTFieldExists(Jalnora.Common.Diagnostics.OutputMessages output, Jalnora.Genexus.Common.Objects.DataProvider dp,
		Jalnora.Genexus.Common.Objects.SDT dataProviderSDT, string fieldName)
		{
			if (string.IsNullOrEmpty(fieldName))
			{
				return true;
			}
			Jalnora.Genexus.Common.Parts.SDT.SDTItem dataProviderField =
			((Jalnora.Genexus.Common.Parts.SDT.SDTLevel)(((Jalnora.Genexus.Common.Parts.SDTStructurePart)dataProviderSDT.SDTStructure).Root)).Items.FirstOrDefault<
			Jalnora.Common.Helpers.Structure.IStructureItem>(i => i.Name.Equals(fieldName,
		StringComparison.InvariantCultureIgnoreCase)) as Jalnora.Genexus.Common.Parts.SDT.SDTItem;
			if (dataProviderField == null)
			{
				output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FieldNotFoundInDataProvider, fieldName, ((Entity)dp).Name),
					MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}
		/// <summary>
		/// Treats a null provider as containing the item. Otherwise it resolves the provider's
		/// OutputSDT in FormDesignerPart.Model and asks its root level for the item named by
		/// value's string form.
		/// </summary>
		private bool SDTDataProviderContainsItem(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
			{
				return true;
			}
			return
			((Jalnora.Genexus.Common.Parts.SDT.SDTLevel)
				((
					(
						((Jalnora.Common.Properties.PropertiesObject)dataProvider).GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").
					GetKBObject(this.FormDesignerPart.Model)
				) as Jalnora.Genexus.Common.Objects.SDT).SDTStructure
				).Root
			).GetItem(value.ToString()) != null;
		}
		/// <summary>
		/// Returns null both for a null reference and for one that resolves to something other than
		/// a DataProvider.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.DataProvider KBObjectReferenceToDataProvider(Jalnora.Architecture.Common.Objects.KBObjectReference objectReference)
		{
			if (objectReference == null)
			{
				return null;
			}
			return objectReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
		}
		/// <summary>
		/// Reports the type of the field this control belongs to, taken from the parent node. A
		/// variable without BasedOn, or an attribute node without an Attribute, gives null. An SDT
		/// variable always returns its TypeInfo. Any other parent throws WebPanelDesignerException.
		/// </summary>
		public Jalnora.Genexus.Common.ITypedObject GetTypedObject()
		{
			if (this.Parent is VariableNode)
			{
				VariableNode node = this.Parent as VariableNode;
				if (node.BasedOn != null)
				{
					return (Jalnora.Genexus.Common.ITypedObject)node.TypeInfo;
				}
				else
				{
					return null;
				}
			}
			if (this.Parent is AttributeNode)
			{
				if (((AttributeNode)this.Parent).Attribute != null)
				{
					return (Jalnora.Genexus.Common.ITypedObject)((AttributeNode)this.Parent).TypeInfo;
				}
				else
				{
					return null;
				}
			}
			if (this.Parent is SDTVariableNode)
			{
				return (Jalnora.Genexus.Common.ITypedObject)((SDTVariableNode)this.Parent).TypeInfo;
			}
			throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}
		/// <summary>
		/// Finds the database type of the given node. For an attribute node it resolves the
		/// attribute in the model and returns its Type. For a variable with BasedOn it returns the
		/// based-on object's Type, and for a variable without one it returns NUMERIC. Any other
		/// node kind, including an SDT variable, throws.
		/// </summary>
		private Jalnora.Genexus.Common.eDBType GetDataType(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node)
		{
			if (node is AttributeNode)
			{
				return
				(
					(((AttributeNode)node).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type
				);
			}
			else if (node is VariableNode)
			{
				VariableNode n = node as VariableNode;
				if (n.BasedOn != null)
				{
					return (n.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
				}
				else
				{
					return Jalnora.Genexus.Common.eDBType.NUMERIC;
				}
			}
			else
				throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECErrorInGetNodeDataType);
		}

		/// <summary>
		/// Overrides the base node's help page id with a fixed value shared by every ControlInfo
		/// node.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}
	}
}
