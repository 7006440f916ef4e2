/*
 * Holds the settings of one form control whose parent node is a variable or an attribute, and
 * turns them into a flat dictionary of control properties. Values live in the node's property bag
 * under string names, and the designer asks IsVisibleProperty, IsValid and GetDefaultValue by
 * those same names, so each case label there must match a name used by the getters and setters.
 * GetControlInfoProperties dispatches on ControlType to one builder per control kind.
 * InternalValidateData checks data-provider settings against the provider's output SDT.
 * GetVariables yields a hidden SDT variable for data-provider-driven dynamic controls that sit
 * under an AdvancedFilters ancestor.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Helpers.Structure;
using Artech.Common;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Node type for a control's settings. The VariableDef below declares the hidden variable under
	/// the key "DataProviderSdtItem", and GetVariables creates its FormVariable with that same key,
	/// so the two strings must stay equal.
	/// </summary>
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), ImageProperties = "ControlType", InternalNameVisible = false)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Hidden, "DP_SDT_ITEM_{InternalName}", true)]
	public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
	{
		#region NodeProperties
		/// <summary>
		/// Every property stores its value in the property bag under its own name string, and that
		/// string is the key the resolver methods switch on. Renaming a property without renaming
		/// the string, or the other way round, makes the resolvers throw WebPanelDesignerException
		/// for an unknown name.
		/// </summary>
		[DefaultValue(ATT.ControlType_Enum.Edit)]
		[NodePropertyDefinition()]
		[Description("")]
		[Category("Control Info")]
		public LanviRaControlType_Enum ControlType
		{
			get { return GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// Shown only for Edit controls. Any value other than None also reveals SuggestMaxItems,
		/// CaseSensitive, FilterOperator and SortDescriptions, and makes ItemValues required.
		/// </summary>
		[DefaultValue(ATT.Suggest_Enum.None)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); }
		}

		[DefaultValue(false)]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public bool NotifyContextChange
		{
			get { return GetPropertyValue<bool>("NotifyContextChange"); }
			set { SetPropertyValue("NotifyContextChange", value); }
		}

		/// <summary>
		/// Shown only for Edit controls. The Descriptions value reveals ItemDescriptions,
		/// Conditions and InstantiatedAttributes, makes ItemValues and ItemDescriptions required,
		/// and brings the control into the data-provider checks of InternalValidateData.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// Shown only for DynamicComboBox and DynamicListBox. The DataProvider value reveals the
		/// data-provider properties and hides ItemValues and ItemDescriptions.
		/// </summary>
		[DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// Shown only when the control is dynamic and DataSourceFrom is DataProvider. The builders
		/// copy the reference as is; it is resolved against the model only during validation and
		/// default lookup.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[Category("Control Info")]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		[Category("Control Info")]
		public ObjectParametersType Parameters
		{
			get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { SetPropertyValue("Parameters", value); }
		}

		/// <summary>
		/// The default comes from the "ItemValues" case of GetDefaultValue, validity from the
		/// matching case of IsValid, and visibility from the matching case of IsVisibleProperty.
		/// </summary>
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic " +
									"list boxes.")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolverAttribute("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeVisibleResolverAttribute("ControlType:Suggest")]
		[Category("Control Info")]
		public BasedOnReference ItemValues
		{
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); }
		}

		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic " +
									"list boxes.")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolverAttribute("ControlType:InputType:DataSourceFrom")]
		[Category("Control Info")]
		public BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Holds the name of an item in the data provider's output SDT, not an attribute reference.
		/// Its default is the first leaf item whose type equals the parent's data type.
		/// </summary>
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic " +
						   "list boxes.")]
		[Description("ItemValues")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeValidResolverAttribute("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[Category("Control Info")]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// Holds the name of an output SDT item used as the item description. Its default is the
		/// first leaf item of type CHARACTER. InternalValidateData also accepts VARCHAR and
		/// LONGVARCHAR for this item.
		/// </summary>
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic " +
						   "list boxes.")]
		[Description("ItemDescriptions")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolverAttribute("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Category("Control Info")]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic " +
						   "list boxes.")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue("SortDescriptions", value); }
		}

		[DescriptionHelper("Filter operator used to select suggest options.")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		public ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); }
		}

		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}

		[DefaultValue(5)]
		[NodePropertyDefinition]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}

		[DefaultValue(false)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[Category("Control Info")]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// Shown only while EmptyItem is true and the control is one of the five list-style kinds.
		/// </summary>
		[DefaultValue("GX_EmptyItemText")]
		[NodePropertyDefinition]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[Category("Control Info")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}

		//Switch ControlType
		[NodePropertyDefinition]
		[Description("Checked Value")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string SwitchCheckedValue
		{
			get { return GetPropertyValue<string>("SwitchCheckedValue"); }
			set { SetPropertyValue("SwitchCheckedValue", value); }
		}

		[NodePropertyDefinition]
		[Description("Unchecked Value")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string SwitchUncheckedValue
		{
			get { return GetPropertyValue<string>("SwitchUncheckedValue"); }
			set { SetPropertyValue("SwitchUncheckedValue", value); }
		}

		/// <summary>
		/// For CheckBox controls, IsValid rejects a null or empty string here. For every other
		/// control type any value passes.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue("CheckedValue", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }
		}

		[DefaultValue(SDTITEM.RadioDirection_Enum.Vertically)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[Category("Control Info")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue("InstantiatedAttributes", value); }
		}

		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); }
		}
		#endregion

		/// <summary>
		/// Fills the caller's dictionary with the properties of the current ControlType. A
		/// ControlType with no case below adds nothing. Each builder calls Add, and Dictionary.Add
		/// throws ArgumentException on a key that is already present, so the dictionary passed in
		/// must not already hold keys such as "ControlType".
		/// </summary>
		internal void GetControlInfoProperties(Dictionary<string, object> properties)
		{
			switch (ControlType)
			{ 
				case LanviRaControlType_Enum.Edit:
					SetEditControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.CheckBox:
					SetCheckBoxControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.ComboBox:
					SetComboBoxControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.DynamicComboBox:
					SetDynamicComboBoxControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.DynamicListBox:
					SetDynamicListBoxControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.ListBox:
					SetListBoxControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.RadioButton:
					SetRadioButtonControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.Switch:
					SetSwitchControlInfo(ref properties);
					break;
			}
			
		}

		/// <summary>
		/// Unlike the other builders, ControlType is stored here as the text "Switch" rather than
		/// as an integer. The two switch values travel as an XML-like string under
		/// WebUserControlProperties.
		/// </summary>
		private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Switch");

			// When both values are empty, only ControlType is written and no Properties string is
			// added at all.
			if (String.IsNullOrEmpty(SwitchCheckedValue) && String.IsNullOrEmpty(SwitchUncheckedValue))
				return;

			// Only the non-empty values are wrapped. For example, a checked value with an empty
			// unchecked value gives "<Properties>" followed by one CheckedValue entry and then
			// "</Properties>".
			StringBuilder builder = new StringBuilder();

			builder.Append("<Properties>");
			if (!String.IsNullOrEmpty(SwitchCheckedValue))
				builder.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("CheckedValue", SwitchCheckedValue));
			if (!String.IsNullOrEmpty(SwitchUncheckedValue))
				builder.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("UncheckedValue", SwitchUncheckedValue));
			builder.Append("</Properties>");

			properties.Add("WebUserControlProperties", builder.ToString());
		}
		
		/// <summary>
		/// Static list box: the items come from Values, which is serialized to text through its
		/// TypeDescriptor converter.
		/// </summary>
		private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
		{		
			properties.Add("ControlType", (int) ControlType);

			properties.Add("AddEmptyItem", EmptyItem);

			// EmptyItemText is written only when EmptyItem is on. AddEmptyItem itself is always
			// written, even when it is false.
			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);

			properties.Add("NotifyContextChange", NotifyContextChange);
			
			if (Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
		}

		/// <summary>
		/// Dynamic list box: it writes the data source together with whichever attribute-based or
		/// data-provider-based settings are present.
		/// </summary>
		private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int) ControlType);
			properties.Add("InputType", (int) InputType);

			// Any DataSourceFrom value other than these two writes no DataSourceFrom key.
			if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");

			if (DataProvider != null)
            {
				properties.Add("DataProvider", DataProvider);
			}

			if (Parameters != null)
				properties.Add("DataProviderParameters", Parameters.Data);
			
			// Only attribute-based references are exported, resolved through the model to the
			// attribute's name. A reference with any other BasedOn adds nothing.
			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			}

			// A blank or whitespace-only condition text is left out. Conditions.Data is trimmed
			// only for this test and is stored untrimmed.
			if (Conditions != null && !String.IsNullOrEmpty(Conditions.Data.Trim()))
			{
				properties.Add("ControlWhere", Conditions.Data);
			}

			if (InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			}

			// These are written even when empty, since only null is skipped.
			if(DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);

			if(DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);

			properties.Add("FilterOperator", (int) FilterOperator);

			properties.Add("ControlSortDescription", SortDescriptions);

			properties.Add("CaseSensitive", CaseSensitive);

			// AddEmptyItem and EmptyItemText are both written whatever EmptyItem is set to.
			properties.Add("AddEmptyItem", EmptyItem);

			properties.Add("EmptyItemText", EmptyItemText);

			properties.Add("NotifyContextChange", NotifyContextChange);			
		}

		/// <summary>
		/// Dynamic combo box: the same key set as the dynamic list box, except that it writes no
		/// CaseSensitive.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int) ControlType);
			properties.Add("InputType", (int) InputType);

			if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");

			if (DataProvider != null)
            {
				properties.Add("DataProvider", DataProvider);
			}
				
			if (Parameters != null)
				properties.Add("DataProviderParameters", Parameters.Data);

			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			}

			if(DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);

			if(DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);

			// Conditions is added whenever it is non-null, including when its text is blank.
			if (Conditions != null)
			{
				properties.Add("ControlWhere", Conditions.Data);
			}

			if (InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			}

			properties.Add("FilterOperator", (int) FilterOperator);

			properties.Add("ControlSortDescription", SortDescriptions);
			
			properties.Add("AddEmptyItem", EmptyItem);

			properties.Add("EmptyItemText", EmptyItemText);

			properties.Add("NotifyContextChange", NotifyContextChange);			
		}
		
		/// <summary>
		/// Static combo box: it writes the same keys as the static list box builder, with the items
		/// serialized from Values.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int) ControlType);
			
			properties.Add("AddEmptyItem", EmptyItem);
			
			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);
			
			properties.Add("NotifyContextChange", NotifyContextChange);		
			
			if (Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
		}
		
		/// <summary>
		/// ControlTitle is skipped only when it is null. The checked and unchecked values are
		/// always written, even when null; IsValid is what requires them for CheckBox.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int) ControlType);
			
			if (ControlTitle != null)
			{
				properties.Add("ControlTitle", ControlTitle);
			}
			
			properties.Add("ControlCheckValue", CheckedValue);
			properties.Add("ControlUnCheckValue", UncheckValue);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}
		
		/// <summary>
		/// The items come from Values, and RadioDirection is stored as its integer value.
		/// </summary>
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int) ControlType);
			
			if (Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			
			properties.Add("ControlDirection", (int) RadioDirection);
			
			properties.Add("NotifyContextChange", NotifyContextChange);		
			
			properties.Add("AddEmptyItem", EmptyItem);
			
			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);
		}
		
		/// <summary>
		/// The suggest settings are always written for Edit, even when Suggest is None; visibility
		/// only hides them in the designer.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int) ControlType);

			properties.Add("EditAutocomplete", (int) Suggest);

			properties.Add("InputType", (int) InputType);

			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}
			
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			}

			if (Conditions != null && !String.IsNullOrEmpty(Conditions.Data.Trim()))
			{
				properties.Add("ControlWhere", Conditions.Data);
			}

			if (InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			}

			// MaxItems carries SuggestMaxItems, which defaults to 5.
			properties.Add("FilterOperator", (int) FilterOperator);
			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);

			properties.Add("NotifyContextChange", NotifyContextChange);
        }

        #region INodeIsVisibleProperty Implementation
		/// <summary>
		/// Decides whether the designer shows a property, reading the current values from
		/// propertyBag. Any property name without a case throws, so a new property carrying a
		/// visible resolver attribute needs a case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			ATT.ControlType_Enum controlType;
			ATT.DataSourceFrom_Enum dataSource;

			switch (propertyName)
			{
				case "Suggest":
				case "InputType":
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit;

				// These need an Edit control with suggest on. For example, Edit with Suggest None
				// hides all three, and any non-Edit control hides them regardless of Suggest.
				case "SuggestMaxItems":
				case "CaseSensitive":
				case "FilterOperator":
					if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") != ATT.ControlType_Enum.Edit)
						return false;
					return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None;

				case "ControlTitle":
				case "CheckedValue":
				case "UncheckValue":
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.CheckBox;

				case "SwitchCheckedValue":
				case "SwitchUncheckedValue":
					// Switch is read through the LanviRa enum because the switch value is
					// checked against that enum rather than the ATT one.
					return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch;

				case "RadioDirection":
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.RadioButton;

				// Visible only when both conditions hold. For example, DynamicComboBox with
				// DataSourceFrom Attributes hides all four; switching to DataProvider shows them.
				case "DataProvider":
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
				case "Parameters":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					dataSource = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType != ATT.ControlType_Enum.DynamicComboBox &&
					    controlType != ATT.ControlType_Enum.DynamicListBox)
						return false;
					return dataSource == ATT.DataSourceFrom_Enum.DataProvider;

				// For dynamic controls these are visible only with an attribute data source. For
				// Edit they need suggest on or the Descriptions input type. Other control types
				// hide them.
				case "InstantiatedAttributes":
				case "Conditions":
					// DataSourceFrom, Suggest and InputType are read below from this node's own
					// properties, while ControlType is read from propertyBag.
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (controlType == ATT.ControlType_Enum.DynamicComboBox ||
					    controlType == ATT.ControlType_Enum.DynamicListBox)
						return DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes;
					if (controlType != ATT.ControlType_Enum.Edit)
						return false;
					return Suggest != ATT.Suggest_Enum.None || InputType == ATT.InputType_Enum.Descriptions;

				// On Edit this follows InputType Descriptions. On dynamic controls it is visible
				// unless the data source is DataProvider. Everything else hides it.
				case "ItemDescriptions":
					dataSource = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (controlType == ATT.ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
					if (controlType == ATT.ControlType_Enum.DynamicComboBox ||
					    controlType == ATT.ControlType_Enum.DynamicListBox)
						return dataSource != ATT.DataSourceFrom_Enum.DataProvider;
					return false;

				// Same as ItemDescriptions, except that on Edit a non-None Suggest also makes it
				// visible.
				case "ItemValues":
					dataSource = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (controlType == ATT.ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None ||
						       propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
					if (controlType == ATT.ControlType_Enum.DynamicComboBox ||
					    controlType == ATT.ControlType_Enum.DynamicListBox)
						return dataSource != ATT.DataSourceFrom_Enum.DataProvider;
					return false;

				// Always visible on dynamic controls. On Edit only with suggest on.
				case "SortDescriptions":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (controlType == ATT.ControlType_Enum.DynamicComboBox ||
					    controlType == ATT.ControlType_Enum.DynamicListBox)
						return true;
					if (controlType != ATT.ControlType_Enum.Edit)
						return false;
					return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None;

				// Static list-style controls take their items from Values; the dynamic kinds use
				// attributes or a data provider instead.
				case "Values":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					return controlType == ATT.ControlType_Enum.ComboBox ||
					       controlType == ATT.ControlType_Enum.ListBox ||
					       controlType == ATT.ControlType_Enum.RadioButton;

				// Only the five list-style kinds can carry an empty item. Edit, CheckBox and
				// Switch cannot.
				case "EmptyItem":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					return controlType == ATT.ControlType_Enum.DynamicComboBox || 
						   controlType == ATT.ControlType_Enum.DynamicListBox || 
						   controlType == ATT.ControlType_Enum.ComboBox ||
						   controlType == ATT.ControlType_Enum.ListBox ||
						   controlType == ATT.ControlType_Enum.RadioButton;

				case "EmptyItemText":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
						return false;
					return controlType == ATT.ControlType_Enum.DynamicComboBox || 
						   controlType == ATT.ControlType_Enum.DynamicListBox || 
						   controlType == ATT.ControlType_Enum.ComboBox ||
						   controlType == ATT.ControlType_Enum.ListBox ||
						   controlType == ATT.ControlType_Enum.RadioButton;

				case "DataSourceFrom":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					return controlType == ATT.ControlType_Enum.DynamicComboBox ||
					       controlType == ATT.ControlType_Enum.DynamicListBox;
			}
			
			// Reached only for a name with no case above.
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}
		#endregion
		
		#region INodeValidProperty Implementation
		/// <summary>
		/// Checks a candidate value before it is stored. Every case returns true when the property
		/// does not apply to the current settings, so a hidden property never blocks saving. Names
		/// without a case throw.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
		    ATT.DataSourceFrom_Enum DataSource;

			ATT.ControlType_Enum controlType;
			
			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (controlType != ATT.ControlType_Enum.CheckBox)
						return true;
					return !String.IsNullOrEmpty((value as String));

				// A reference is required only where ItemValues is shown. For example, Edit with
				// Suggest None and InputType other than Descriptions accepts null, while Edit with
				// any suggest rejects null.
				case "ItemValues":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					DataSource = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType == ATT.ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None ||
						    propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
						{
							return value != null;
						}
						return true;
					}
					if (controlType == ATT.ControlType_Enum.DynamicComboBox ||
					    controlType == ATT.ControlType_Enum.DynamicListBox)
					{
						if (DataSource == ATT.DataSourceFrom_Enum.DataProvider)
						{
							return true;
						}
						return value != null;
					}
					return true;
				
				// On Edit a value is required only with the Descriptions input type. On dynamic
				// controls it is required unless the data source is DataProvider.
				case "ItemDescriptions":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					DataSource = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType == ATT.ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
						{
							return value != null;
						}
						return true;
					}
					if (controlType == ATT.ControlType_Enum.DynamicComboBox ||
					    controlType == ATT.ControlType_Enum.DynamicListBox)
                    {
						if (DataSource == ATT.DataSourceFrom_Enum.DataProvider)
						{
							return true;
						}
						return value != null;
					}	   
                    
					return true;
				
				// A null value is accepted here; the emptiness check happens in
				// InternalValidateData. Otherwise the name must be found in the selected
				// provider's output SDT.
				case "DataProviderItemValues":
					DataSource = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if(DataSource != ATT.DataSourceFrom_Enum.DataProvider || value == null)
						return true;
					
					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);

				case "DataProviderItemDescriptions":
					DataSource = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if(DataSource != ATT.DataSourceFrom_Enum.DataProvider || value == null)
						return true;
					
					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
			}
			
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECUnableToValidateProperty,propertyName));
		}

		/// <summary>
		/// Whole-node validation that adds positioned errors to output. The Switch check records an
		/// error but continues. The data-provider checks apply only to DynamicComboBox,
		/// DynamicListBox, or Edit with the Descriptions input type, and only when DataSourceFrom
		/// is DataProvider.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid = true;

			if (ControlType == LanviRaControlType_Enum.Switch &&
			    (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RWD)
			{
				output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				isValid = false;
			}

			// Any other combination has no data-provider rules, so the result so far, which may
			// already be false from the Switch check, is returned.
			if (ControlType != LanviRaControlType_Enum.DynamicComboBox &&
			    ControlType != LanviRaControlType_Enum.DynamicListBox &&
			    (ControlType != LanviRaControlType_Enum.Edit || InputType != ATT.InputType_Enum.Descriptions))
				return isValid;

			if (DataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
				return isValid;

			// A missing reference and a reference that does not resolve to a DataProvider both
			// report the same message and stop at once.
			if (DataProvider == null)
			{
				output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			DataProvider dataProvider = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;
			// The DataProvider reference must resolve to a data provider in the model; otherwise,
			// as with a missing output SDT, an error is reported.
			if (dataProvider == null)
			{
				output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}
			// The provider's OutputSDT property must resolve to an SDT, because both item names
			// are looked up among its root items.
			SDT sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dataProvider.Model) as SDT;
			if (sdt == null)
			{
				output.Add(new OutputError(String.Format(Messages.DataProviderOutputSDTNotFound, dataProvider.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			// A problem with the item value records an error but does not return, so a description
			// error can still be reported in the same pass.
			string dpItemValue = DataProviderItemValues;
			if (String.IsNullOrEmpty(dpItemValue))
			{
				output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				isValid = false;
			}
			else if (!(sdt.SDTStructure.Root.Items.FirstOrDefault(item => item.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
			{
				output.Add(new OutputError(String.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dataProvider.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				isValid = false;
			}

			// From here on, each failure returns false at once.
			string dpItemDescription = DataProviderItemDescriptions;
			if (String.IsNullOrEmpty(dpItemDescription))
			{
				output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			SDTItem descriptionItem = sdt.SDTStructure.Root.Items.FirstOrDefault(item => item.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
			if (descriptionItem == null)
			{
				output.Add(new OutputError(String.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dataProvider.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			// The description item must be a string type. For example, an item of type NUMERIC is
			// rejected here even though it exists in the SDT.
			if (descriptionItem.Type != eDBType.CHARACTER &&
			    descriptionItem.Type != eDBType.VARCHAR &&
			    descriptionItem.Type != eDBType.LONGVARCHAR)
			{
				output.Add(new OutputError(String.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			return isValid;
		}
		
	    /// <summary>
	    /// Returns true when there is no provider or the output SDT cannot be resolved, leaving
	    /// those cases to InternalValidateData. Otherwise the value's text must name an item found
	    /// through the root's GetItem.
	    /// </summary>
	    private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
	    {
	    	if (dataProvider == null)
	    	{
				return true;
	    	}

            KBObjectReference outputSdtReference = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");
            SDT outputSdt = outputSdtReference == null ? null : outputSdtReference.GetKBObject(FormDesignerPart.Model) as SDT;
            if (outputSdt == null)
            {
                return true;
            }
            return (outputSdt.SDTStructure.Root.GetItem(value.ToString()) != null);
	    }
	    
	    /// <summary>
	    /// Null-tolerant conversion: a null reference, or one that resolves to something other than
	    /// a DataProvider, gives null.
	    /// </summary>
	    private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
	    {
	        if (objectReference == null)
	        {
	            return null;
	        }

			return objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
	    }
		#endregion

		#region IGetTypedObject Implementation
		/// <summary>
		/// Returns the typed object behind the parent node: the object the variable is based on, or
		/// the attribute itself. It returns null when that reference is unset and throws for any
		/// other kind of parent.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
            if (this.Parent is VariableNode)
            {
                if (((VariableNode) this.Parent).BasedOn != null)
                {
                    return (KBObject.Get(FormDesignerPart.Model, ((VariableNode) this.Parent).BasedOn.ObjKey) as ITypedObject);
                }

                return null;
            }
            else if (this.Parent is AttributeNode)
            {
                if (((AttributeNode)this.Parent).Attribute != null)
                {
                    return (((AttributeNode)this.Parent).Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject);
                }

                return null;
            }

			throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}
		#endregion

		#region INodeGetDefaultValue Implementation
		/// <summary>
		/// Supplies defaults for the three properties that carry a default resolver. Each case
		/// returns true even when value is null. Any other name throws.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			DataProvider dataProvider;
			VariableNode variableNode;
			eDBType type;
			switch (propertyName)
			{
				// A variable based on an attribute defaults ItemValues to that same attribute.
				// Every other parent gets null.
				case "ItemValues":
					if (this.Parent is VariableNode)
					{
						variableNode = this.Parent as VariableNode;
						if (variableNode.IsBasedOnAttribute())
						{
							value = new BasedOnReference(variableNode.BasedOn.ObjKey);
							return true;
						}
					}

					value = null;

					return true;
				// The default is the first leaf item of the output SDT whose type equals the
				// parent's data type. For example, with leaves Code (NUMERIC) and Name (CHARACTER)
				// and a NUMERIC parent, the result is "Code".
				case "DataProviderItemValues":
					dataProvider =
						KBObjectReferenceToDataProvider(
							properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					if (dataProvider != null)
					{
						type = GetDataType((BaseDesignerNode)this.Parent);
						value = GetFirstSDTItemByType(dataProvider, type);
					}

					return true;
				// Only an exact CHARACTER match is picked, so with leaves Code (NUMERIC) and Name
				// (CHARACTER) the default is "Name", and a provider with only VARCHAR leaves gets
				// null.
				case "DataProviderItemDescriptions":
					dataProvider =
						KBObjectReferenceToDataProvider(
							properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					if (dataProvider != null)
					{
						value = GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
					}

					return true;
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented,
				propertyName, Path));
		}

		/// <summary>
		/// Walks the output SDT's items in enumeration order and returns the first leaf whose type
		/// equals the requested one. It returns null when none matches.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
		{
			foreach (SDTItem item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
			{
				if (item.IsLeafItem && item.Type == type)
				{
					return item.Name;
				}
			}

			return null;
		}

		/// <summary>
		/// Gives the data type that item-value defaults are matched against. A variable with no
		/// BasedOn is treated as NUMERIC; any parent other than an attribute or a variable throws.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
		{
			if (node is AttributeNode)
			{
				return ((node as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			}
			else if (node is VariableNode)
			{
				VariableNode variableNode = node as VariableNode;

				if (variableNode.BasedOn == null)
					return eDBType.NUMERIC;

				return variableNode.BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
			}
			
			throw new WebPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
		}
		#endregion

		#region IVariableGenerator Members
		/// <summary>
		/// Yields at most one variable, and only for a DynamicComboBox or DynamicListBox under an
		/// AdvancedFilters ancestor whose data source is a set DataProvider. In every other case
		/// the sequence is empty.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			ControlInfoNode controlInfo = this;
			if((controlInfo.ControlType == LanviRaControlType_Enum.DynamicComboBox ||
				controlInfo.ControlType == LanviRaControlType_Enum.DynamicListBox) &&
				controlInfo.GetParent<AdvancedFilters>() != null &&
				controlInfo.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider &&
				controlInfo.DataProvider != null)
			{
				SDT sdt = controlInfo.DataProvider.GetKBObject(controlInfo.FormDesignerPart.Model).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(controlInfo.FormDesignerPart.Model) as SDT;

				bool outputCollection = controlInfo.DataProvider.GetKBObject(controlInfo.FormDesignerPart.Model).GetPropertyValue<bool>("OutputCollection");
				Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart);

				// When OutputCollection is true the variable is defined on the whole SDT.
				// Otherwise it is defined on the level named by the root's CollectionItemName.
				if (outputCollection)
					CommonHelpers.DefineVariableOnSDT(variable, sdt);
				else
				{
					string collectionItemName = sdt.SDTStructure.Root.CollectionItemName;
					CommonHelpers.DefineVariableOnSDTLevel(variable, sdt, collectionItemName);
				}

				FormVariable sdtItemVariable = new FormVariable(variable, "DataProviderSdtItem");
				yield return sdtItemVariable;
			}
			yield break;
		}
		#endregion

		#region INodeHelp Implementation

		/// <summary>
		/// Returns the fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}

		#endregion
	}
}
