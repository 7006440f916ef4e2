/*
 * Holds the control-info settings of a panel designer node and turns them into a flat property
 * map. Each setting is stored by name through GetPropertyValue and SetPropertyValue. The control
 * type in ControlType decides which of the other settings matter: IsVisibleProperty shows or hides
 * them, and IsValid checks the required ones. GetDefaultValue fills defaults from the parent
 * attribute or variable node, or from the output SDT of a referenced data provider.
 * SetControlInfoProperties is the export step: it writes the control type name, then only the
 * entries that belong to that control type, into a dictionary the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible=false, ImageProperties="ControlType") ]
	public partial class ControlInfoNode : ObjectDesigner.UDM.BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
	{
		/// <summary>
		/// Every case in IsVisibleProperty reads this value, so changing the control type can show
		/// or hide almost every other setting. Each property's name string is also the key used in
		/// the property bag lookups below, so renaming one side alone breaks the lookup.
		/// </summary>
		[Category("Control Info")]
		[Description("")]
		[NodePropertyDefinition]
		public ControlInfoNode.ControlType_Enum ControlType
		{
			get { return GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType"); }
			set { this.SetPropertyValue("ControlType",  value); }
		}
		
		/// <summary>
		/// Defaults to False. Every rule in this class compares against False only, so any other
		/// member of the enum turns on the suggest-related settings.
		/// </summary>
		[DefaultValue(ATT.Suggest_Enum.False)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
			set { this.SetPropertyValue("Suggest",  value); }
		}
		
		/// <summary>
		/// Only visible for Edit controls. The Descriptions value also makes ItemValues and
		/// ItemDescriptions visible and required.
		/// </summary>
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		public ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
			set { this.SetPropertyValue("InputType",  value); }
		}
		
		/// <summary>
		/// Defaults to Attributes. Only a DynamicComboBox shows it, and choosing DataProvider swaps
		/// the attribute-based item settings for the data-provider ones.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
		public ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { this.SetPropertyValue("DataSourceFrom",  value); }
		}
		
		/// <summary>
		/// Data provider whose output SDT supplies both the default names and the validation of
		/// DataProviderItemValues and DataProviderItemDescriptions.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		public KBObjectReference DataProvider
		{
			get {return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set {SetPropertyValue("DataProvider", value); }
		}
		
		/// <summary>
		/// Visible only for a DynamicComboBox whose DataSourceFrom is DataProvider. On export its
		/// Data text is written as DataProviderParameters.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		[Category("Control Info")]
		public ObjectParametersType Parameters
		{
			get {return GetPropertyValue<ObjectParametersType>("Parameters"); }
			set {SetPropertyValue("Parameters", value); }
		}
		
		/// <summary>
		/// When the parent is a VariableNode based on an attribute, GetDefaultValue fills this with
		/// a reference to that attribute. IsValid requires a non-null value whenever
		/// IsVisibleProperty would show it.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public BasedOnReference ItemValues
		{
			get {return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set {SetPropertyValue("ItemValues", value); }
		}
		
		/// <summary>
		/// Item description attribute. It is required for Edit controls with Descriptions input,
		/// and for dynamic combo boxes fed from attributes.
		/// </summary>
		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		public BasedOnReference ItemDescriptions
		{
			get {return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set {SetPropertyValue("ItemDescriptions", value); }
		}
		
		/// <summary>
		/// Holds the name of an item of the data provider's output SDT, not an attribute reference.
		/// IsValid checks the name exists in that SDT, and the default is the first leaf item whose
		/// type matches the parent's data type.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Description("ItemValues")]
		public string DataProviderItemValues
		{
			get {return GetPropertyValue<string>("DataProviderItemValues"); }
			set {SetPropertyValue("DataProviderItemValues", value); }
		}
		
		/// <summary>
		/// Same as DataProviderItemValues, except the default is the first leaf SDT item of type
		/// VARCHAR, whatever the parent's type.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Description("ItemDescriptions")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public string DataProviderItemDescriptions
		{
			get {return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set {SetPropertyValue("DataProviderItemDescriptions", value); }
		}
		
		/// <summary>
		/// Defaults to true. Visible for every DynamicComboBox and for Edit controls with suggest
		/// on.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DefaultValue(true)]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { this.SetPropertyValue("SortDescriptions",  value); }
		}
		
		[NodePropertyDefinition]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		public ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
			set { this.SetPropertyValue("FilterOperator",  value); }
		}
		
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[NodePropertyDefinition]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { this.SetPropertyValue("CaseSensitive",  value); }
		}
		
		/// <summary>
		/// Defaults to 5. Only Edit controls export it, under the key MaxItems.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[NodePropertyDefinition]
		[DefaultValue(5)]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[Category("Control Info")]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { this.SetPropertyValue("SuggestMaxItems",  value); }
		}
		
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[DefaultValue(false)]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { this.SetPropertyValue("EmptyItem",  value); }
		}
		
		/// <summary>
		/// Visible only when EmptyItem is true. Its default comes from GetDefaultValue and depends
		/// on whether the parent is a FilterNode.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { this.SetPropertyValue("EmptyItemText",  value); }
		}
		
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { this.SetPropertyValue("ControlTitle",  value); }
		}
		
		/// <summary>
		/// For a CheckBox, IsValid rejects null or empty text. Both this and UncheckValue are
		/// exported even when null.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { this.SetPropertyValue("CheckedValue",  value); }
		}
		
		[BaseDesignerNodeValidResolver("ControlType")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { this.SetPropertyValue("UncheckValue",  value); }
		}
		
		[Category("Control Info")]
		[DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		public ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
			set { this.SetPropertyValue("RadioDirection",  value); }
		}
		
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { this.SetPropertyValue("Conditions",  value); }
		}
		
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { this.SetPropertyValue("InstantiatedAttributes",  value); }
		}
		
		/// <summary>
		/// Fixed item list for ComboBox and RadioButton controls. On export it is turned into a
		/// string by its TypeDescriptor converter.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { this.SetPropertyValue("Values",  value); }
		}
		
		/// <summary>
		/// Always returns true unless the property name is unknown. A null value in the out
		/// parameter means no default could be derived.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
		// Every branch that finds no default leaves this null.
		value = null;
		DataProvider dataProvider;
			
		// The default is only derived when the parent is a VariableNode based on an attribute.
		// Other parents, or a variable without a BasedOn, give null.
		if(propertyName == "ItemValues")
		{
			// Value property
			VariableNode node = Parent as VariableNode;
			
			if(node == null || node.BasedOn == null || node.BasedOn.BasedOn != BasedOnType.Attribute)
				return true;
			
				// Wraps the attribute key of the parent variable's BasedOn, so the item values
				// point at the same attribute the variable is based on.
				value = new BasedOnReference(node.BasedOn.ObjKey);
				return true;
		}
		else if(propertyName == "DataProviderItemValues")
		{
			// DataProvider Value property
			dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
			// GetDataType throws for any other parent type, so it is only called after this type
			// check. With no data provider or another parent, the value stays null.
			if(dataProvider != null && (Parent is AttributeNode || Parent is VariableNode))
				value = GetFirstSDTItemByType(dataProvider, GetDataType((ObjectDesigner.UDM.BaseDesignerNode)Parent));
			// Example: if the output SDT root holds leaf items Code and Title, and only Title has
			// the parent's type, the default is "Title".
			return true;
		}
		else if(propertyName == "DataProviderItemDescriptions")
		{
			// DataProvider Value property
			dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
			// Descriptions always look for the first VARCHAR leaf, so a parent of any data type
			// gets the same default.
			if(dataProvider != null)
				value = GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);
			return true;
		}
		else if(propertyName == "EmptyItemText")
		{
			// Filter property
			if(Parent is FilterNode)
			{
				// Under a FilterNode the empty entry stands for all items, so it gets a different
				// text key than a plain control.
				value = "GX_AllItems";
				return true;
			}
			// Control Property
			value = "GX_EmptyItemText";
			// Unknown property names throw, so each property that gets a default needs its own
			// branch here.
			return true;
		}
		else
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
	}
		
	/// <summary>
	/// Derives each property's visibility from the current values in the property bag rather than
	/// from this node's stored values. Any name without a case throws.
	/// </summary>
	public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
	{
		ControlInfoNode.ControlType_Enum type;
		ATT.DataSourceFrom_Enum dataFrom;

		switch(propertyName)
		{
			case "InputType":
			case "Suggest":
				// Input type and suggest only apply to Edit controls.
				return propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.Edit;
			case "DataSourceFrom":
				// Only a DynamicComboBox can choose between attributes and a data provider.
				return propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.DynamicComboBox;
			case "ControlTitle":
				type = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
				return type == ControlInfoNode.ControlType_Enum.CheckBox || type == ControlInfoNode.ControlType_Enum.RadioButton;
			case "ItemValues":
			{
				// Edit: visible when suggest is not False or input is Descriptions.
				// DynamicComboBox: visible only when not fed by a data provider. Every other type
				// hides it.
				dataFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
				type = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");

				if(type == ControlInfoNode.ControlType_Enum.Edit)
					return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.False || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;

				return type == ControlInfoNode.ControlType_Enum.DynamicComboBox && dataFrom != ATT.DataSourceFrom_Enum.DataProvider;
			}
			// Same as ItemValues, except suggest alone does not show descriptions for an Edit;
			// InputType must be Descriptions.
			case "ItemDescriptions":
			{
				dataFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
				type = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");

				if(type == ControlInfoNode.ControlType_Enum.Edit)
					return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;

				return type == ControlInfoNode.ControlType_Enum.DynamicComboBox && dataFrom != ATT.DataSourceFrom_Enum.DataProvider;
			}
			// A DynamicComboBox always shows these, whatever its data source. An Edit shows them
			// under the same conditions as ItemValues.
			case "Conditions":
			case "InstantiatedAttributes":
			{
				type = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");

				if(type == ControlInfoNode.ControlType_Enum.DynamicComboBox)
					return true;
				if(type != ControlInfoNode.ControlType_Enum.Edit)
					return false;

				return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.False || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
			}
			// This group is the data-provider counterpart of ItemValues and ItemDescriptions. It
			// is shown only when a DynamicComboBox takes its data from a data provider.
			case "Parameters":
			case "DataProvider":
			case "DataProviderItemValues":
			case "DataProviderItemDescriptions":
			{
				type = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
				dataFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

				return type == ControlInfoNode.ControlType_Enum.DynamicComboBox && dataFrom == ATT.DataSourceFrom_Enum.DataProvider;
			}
			case "Values":
			{
				type = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
		
				return (type == ControlInfoNode.ControlType_Enum.ComboBox || type == ControlInfoNode.ControlType_Enum.RadioButton);
			}
			// Always visible for a DynamicComboBox. For an Edit it needs suggest on, and it is
			// hidden for all other types.
			case "SortDescriptions":
				if(propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.DynamicComboBox)
					return true;
				if(propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") != ControlInfoNode.ControlType_Enum.Edit)
					return false;
				return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.False;
			case "FilterOperator":
			case "CaseSensitive":
			case "SuggestMaxItems":
				// Suggest tuning options apply only to an Edit with suggest not False.
				return propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.False;
			case "EmptyItem":
				type = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
				// EmptyItem applies to the list-type controls: DynamicComboBox, ComboBox and
				// RadioButton.
				return type == ControlInfoNode.ControlType_Enum.DynamicComboBox || type == ControlInfoNode.ControlType_Enum.ComboBox || type == ControlInfoNode.ControlType_Enum.RadioButton;
			case "EmptyItemText":
				type = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
				// EmptyItemText needs both EmptyItem set and a list-type control.
				if(!propertyBag.GetPropertyValue<bool>("EmptyItem"))
					return false;
				return type == ControlInfoNode.ControlType_Enum.DynamicComboBox || type == ControlInfoNode.ControlType_Enum.ComboBox || type == ControlInfoNode.ControlType_Enum.RadioButton;
			case "CheckedValue":
			case "UncheckValue":
				return propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.CheckBox;
			case "RadioDirection":
				return propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.RadioButton;
			// Any property name not listed above, including ControlType itself, throws here.
			default:
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}
	}
		
	/// <summary>
	/// Checks a candidate value against the other settings in the bag. Rules mirror the visibility
	/// rules, so a hidden property is always reported valid.
	/// </summary>
	public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
	{
		switch(propertyName)
		{
			case "CheckedValue":
			case "UncheckValue":
			{
				ControlInfoNode.ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");

				// Check values are only required for CheckBox controls; for any other type any
				// value passes.
				if(controlType != ControlInfoNode.ControlType_Enum.CheckBox)
					return true;

				// A null value or a non-string value counts as empty here and fails.
				return !string.IsNullOrEmpty(value as string);
			}
			case "ItemValues":
			{
				ControlInfoNode.ControlType_Enum type = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
				ATT.DataSourceFrom_Enum dataFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

				// For an Edit, an item value is required only when suggest is on or input is
				// Descriptions. Otherwise null is accepted.
				if(type == ControlInfoNode.ControlType_Enum.Edit)
				{
					if(propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.False || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
						return value != null;
					return true;
				}

				// A DynamicComboBox fed from attributes needs an item value; one fed by a data
				// provider uses DataProviderItemValues instead.
				if(type == ControlInfoNode.ControlType_Enum.DynamicComboBox && dataFrom != ATT.DataSourceFrom_Enum.DataProvider)
					return value != null;

				return true;
			}
			case "ItemDescriptions":
			{
				ControlInfoNode.ControlType_Enum type = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
				ATT.DataSourceFrom_Enum dataFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

				// Unlike ItemValues, suggest alone does not make descriptions required for an
				// Edit.
				if(type == ControlInfoNode.ControlType_Enum.Edit)
				{
					if(propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
						return value != null;
					return true;
				}

				if(type == ControlInfoNode.ControlType_Enum.DynamicComboBox && dataFrom != ATT.DataSourceFrom_Enum.DataProvider)
					return value != null;

				return true;
			}
			case "DataProviderItemValues":
			{
				ATT.DataSourceFrom_Enum dataFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

				// Only checked when the data comes from a data provider. An empty (null) selection
				// is accepted.
				if(dataFrom != ATT.DataSourceFrom_Enum.DataProvider || value == null)
					return true;

				// Valid when the named item exists in the data provider's output SDT, or when no
				// data provider can be resolved.
				return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
			}
			case "DataProviderItemDescriptions":
			{
				ATT.DataSourceFrom_Enum dataFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

				if(dataFrom != ATT.DataSourceFrom_Enum.DataProvider || value == null)
					return true;

				return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
			}
			// Any property without a validation rule throws.
			default:
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
		}
	}
		
	/// <summary>
	/// Looks up the value's string form as an item name under the root of the SDT referenced by the
	/// data provider's OutputSDT property. Example: value "Title" is valid only if the root has an
	/// item named Title.
	/// </summary>
	private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
	{
		// With no data provider there is nothing to check against, so the value is accepted.
		if(dataProvider == null)
			return true;

		return ((dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItem(value.ToString())) != null;
	}
		
	private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
	{
		// A missing reference gives null, which callers treat as "no data provider".
		if(objectReference == null)
			return null;
		
		// A reference to an object that is not a DataProvider also yields null through the as
		// cast.
		return objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
	}
		
	/// <summary>
	/// Returns the name of the first leaf item of the given type under the output SDT's root, or
	/// null when none matches.
	/// </summary>
	private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
	{
		object value;
		
		foreach(SDTItem item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
		{			
			// Only leaf items are considered, so a nested group never becomes the default even if
			// its type matches.
			if(item.IsLeafItem && item.Type == type)
			{
				value = item.Name;
				
				return value;
			}
		}

		return null;
	}
		
	/// <summary>
	/// Reads the data type from the attribute behind an AttributeNode, or from the typed object
	/// behind a VariableNode's BasedOn. Any other node type throws.
	/// </summary>
	private eDBType GetDataType(ObjectDesigner.UDM.BaseDesignerNode node)
	{
		if(node is AttributeNode)
			return ((node as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
		else if(node is VariableNode)
			return ((node as VariableNode).BasedOn.GetTypedObject(FormDesignerPart.Model) as ITypedObject).Type;

		throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
	}
		
	/// <summary>
	/// Export step. ControlType must not already be a key in the dictionary, because Dictionary.Add
	/// throws on a duplicate key.
	/// </summary>
	internal void SetControlInfoProperties(Dictionary<string, object> properties)
	{
		// The control type is stored as a display name. For an enum value with no name mapping,
		// this stores null and no further entries are added.
		properties.Add("ControlType", GetControlTypeValue(ControlType));

		switch(ControlType)
		{
			case ControlInfoNode.ControlType_Enum.Edit:
				SetEditControlInfo(ref properties);
				break;
			case ControlInfoNode.ControlType_Enum.CheckBox:
				SetCheckBoxControlInfo(ref properties);
				break;
			case ControlInfoNode.ControlType_Enum.ComboBox:
				SetComboBoxControlInfo(ref properties);
				break;
			case ControlInfoNode.ControlType_Enum.DynamicComboBox:
				SetDynamicComboBoxControlInfo(ref properties);
				break;
			case ControlInfoNode.ControlType_Enum.RadioButton:
				SetRadioButtonControlInfo(ref properties);
				break;
		}
	}
		
	/// <summary>
	/// Maps the control type to the text written on export. Any value not listed gives null.
	/// </summary>
	private string GetControlTypeValue(ControlInfoNode.ControlType_Enum controlType_Enum)
	{
		switch(controlType_Enum)
		{
			case ControlInfoNode.ControlType_Enum.CheckBox:
				return "Check Box";
			case ControlInfoNode.ControlType_Enum.ComboBox:
				return "Combo Box";
			case ControlInfoNode.ControlType_Enum.DynamicComboBox:
				return "Dynamic Combo Box";
			case ControlInfoNode.ControlType_Enum.Edit:
				return "Edit";
			case ControlInfoNode.ControlType_Enum.RadioButton:
				return "Radio Button";
			default:
				return null;
		}
	}
		
	/// <summary>
	/// Writes every dynamic combo box setting. Optional references are skipped when null, but the
	/// filter, sort and empty-item entries are always written.
	/// </summary>
	private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
	{
		// Enum values are exported as their integer values, not as names.
		properties.Add("InputType", (int)InputType);

		// DataSourceFrom is written as text only for the two values handled here. Any other value
		// leaves the key out.
		if(DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
			properties.Add("DataSourceFrom", "Attributes");
		else if(DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
			properties.Add("DataSourceFrom", "DataProvider");

		if(DataProvider != null)
			properties.Add("DataProvider", DataProvider);

		if(Parameters != null)
			properties.Add("DataProviderParameters", Parameters.Data);

		// The attribute reference is replaced by the name of the KB object it points to, looked up
		// in the designer model.
		if(ItemValues != null)
			properties.Add("ControlItemValues", Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
				
		// Descriptions are only exported when based on an attribute. ItemValues above has no such
		// check.
		if(ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
			properties.Add("ControlItemDescription", Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);

		// Data provider item names are plain strings and are exported as they are.
		if(DataProviderItemValues != null)								
			properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
					
		if(DataProviderItemDescriptions != null)
			properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);

		if(Conditions != null)
			properties.Add("ControlWhere", Conditions.Data);
				
		if(InstantiatedAttributes != null)
			properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			
		// These four entries are added even when suggest or EmptyItem is off. EmptyItemText may
		// therefore carry its default text or null.
		properties.Add("FilterOperator", (int)FilterOperator);
		properties.Add("ControlSortDescription", SortDescriptions);			
		properties.Add("AddEmptyItem", EmptyItem);
		properties.Add("EmptyItemText", EmptyItemText);
	}
		
	/// <summary>
	/// Combo boxes write their title, empty-item flag and fixed values list.
	/// </summary>
	private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
	{
		if(ControlTitle != null)
			properties.Add("ControlTitle", ControlTitle);

		properties.Add("AddEmptyItem", EmptyItem);

		// Unlike the dynamic combo box, the empty-item text is only exported when EmptyItem is
		// true.
		if(EmptyItem)
			properties.Add("EmptyItemText", EmptyItemText);

		// The values collection is serialized to text by the converter that TypeDescriptor finds
		// for it.
		if(Values != null)
			properties.Add("ControlValues", System.ComponentModel.TypeDescriptor.GetConverter(Values).ConvertToString(Values));
	}
		
	/// <summary>
	/// Check boxes always export both check values, even when null.
	/// </summary>
	private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
	{
		if(ControlTitle != null)
			properties.Add("ControlTitle", ControlTitle);
		properties.Add("ControlCheckValue", CheckedValue);
		properties.Add("ControlUnCheckValue", UncheckValue);
	}
		
	/// <summary>
	/// Radio buttons write the title, the values list, the direction and the empty-item settings.
	/// </summary>
	private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
	{
		if(ControlTitle != null)
			properties.Add("ControlTitle", ControlTitle);
			
		if(Values != null)
			properties.Add("ControlValues", System.ComponentModel.TypeDescriptor.GetConverter(Values).ConvertToString(Values));

		// The direction is exported as the integer value of the enum.
		properties.Add("ControlDirection", (int)RadioDirection);
		properties.Add("AddEmptyItem", EmptyItem);

		if(EmptyItem)
			properties.Add("EmptyItemText", EmptyItemText);
	}
		
	/// <summary>
	/// Writes the Edit settings. Suggest goes under EditAutocomplete as an integer, and
	/// attribute-based item references are resolved to KB object names.
	/// </summary>
	private void SetEditControlInfo(ref Dictionary<string, object> properties)
	{
		properties.Add("EditAutocomplete", (int)Suggest);
		properties.Add("InputType", (int)InputType);

		// Only attribute-based references are exported, so any other BasedOn kind is left out.
		if(ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
			properties.Add("ControlItemValues", Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
				
		if(ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
			properties.Add("ControlItemDescription", Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);

		// A condition made only of whitespace, such as "   ", is left out rather than exported as
		// an empty where clause.
		if(Conditions != null && !string.IsNullOrEmpty(Conditions.Data.Trim()))
				properties.Add("ControlWhere", Conditions.Data);
		if(InstantiatedAttributes != null)
			properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
						
		// Suggest tuning values are always written for an Edit, even when suggest is False.
		properties.Add("FilterOperator", (int)FilterOperator);
		properties.Add("MaxItems", SuggestMaxItems);
		properties.Add("ControlSortDescription", SortDescriptions);
		properties.Add("CaseSensitive", CaseSensitive);
	}
		
	/// <summary>
	/// Resolves the typed object behind the parent node. It returns null when the parent's
	/// reference is missing and throws for any parent that is neither a VariableNode nor an
	/// AttributeNode.
	/// </summary>
	public ITypedObject GetTypedObject ()
	{
		if (Parent is VariableNode) {
			// The variable's BasedOn key is looked up directly in the designer model. The result
			// is null if that object is not an ITypedObject.
			if( (Parent as VariableNode).BasedOn != null)
				return (Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, (Parent as VariableNode).BasedOn.ObjKey) as ITypedObject);
			else return null;
		} else if (Parent is AttributeNode) {
			// An AttributeNode resolves its own attribute reference in the designer model.
			if( (Parent as AttributeNode).Attribute != null)
				return ((Parent as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject);
			else return null;
		} else throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
	}
		
	public override int GetHelpPageId() {
	return 20028; }}}
