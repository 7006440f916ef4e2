/*
 * Holds the settings of one form field's input control (edit, check box, combo, list, radio
 * button, switch and their dynamic variants) in the node's property bag. GetControlInfoProperties
 * picks one Set*ControlInfo method by ControlType, and each method writes its own set of keys into
 * a caller-supplied dictionary. IsVisibleProperty, IsValid and GetDefaultValue are looked up by
 * property name through the resolver attributes on the properties; they mostly read the bag passed
 * in rather than the node, and they throw for names they have no case for. Validation, default
 * values and variable generation all reach a data provider's fields the same way: the form
 * designer part's model, then the provider's OutputSDT reference, then the SDT root level.
 * GetVariables yields one SDT-based variable for dynamic combo or list boxes that sit under an
 * AdvancedFilters node and are fed by a data provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Collections;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.CustomTypes;

using Artech.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declares the variable kind "DataProviderSdtItem" that GetVariables tags its FormVariable
	/// with; the name template embeds the node's {InternalName}, so each control gets its own
	/// variable name.
	/// </summary>
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.InterfaceAndObject, "DP_SDT_ITEM_{InternalName}", true)]
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
	{
		/// <summary>
		/// Give the Control Info properties
		/// </summary>
		internal void GetControlInfoProperties(Dictionary<string, object> properties)
		{
			// Only these eight control types write anything; any other ControlType value leaves
			// the dictionary untouched. Every branch uses Dictionary.Add, which throws on an
			// existing key, so the caller must pass a dictionary that does not yet hold any of
			// these keys.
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

		private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
		{
			// Unlike every other branch, Switch stores ControlType as the literal text "Switch"
			// instead of the numeric enum value, and it writes no NotifyContextChange key.
			properties.Add("ControlType", "Switch");
			// The XML block is built only when at least one of the two values is set. For example,
			// with only SwitchCheckedValue set, the block holds "<Properties>", then the
			// CheckedValue property string, then "</Properties>", and no UncheckedValue entry.
			if (!String.IsNullOrEmpty(this.SwitchCheckedValue) || !String.IsNullOrEmpty(this.SwitchUncheckedValue))
			{
				StringBuilder xmlProperties = new StringBuilder();
				xmlProperties.Append("<Properties>");
				if (!String.IsNullOrEmpty(SwitchCheckedValue))
				{
					xmlProperties.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("CheckedValue", this.SwitchCheckedValue));
				}
				if (!String.IsNullOrEmpty(this.SwitchUncheckedValue))
				{
					xmlProperties.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("UncheckedValue", this.SwitchUncheckedValue));
				}
				xmlProperties.Append("</Properties>");
				// Both values travel to the consumer inside this one XML string under
				// WebUserControlProperties, not as separate dictionary keys.
				properties.Add("WebUserControlProperties", xmlProperties.ToString());
			}
			return;
		}
		private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			// ControlType is written as its integer value. The reader on the other side has to map
			// it back through the same enum numbering.
			properties.Add("ControlType", (int)ControlType);
			properties.Add("AddEmptyItem", EmptyItem);
			// EmptyItemText is written only when EmptyItem is true, so the key is absent rather
			// than defaulted when the empty item is off.
			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
			// The static value list is turned into its string form by whatever TypeConverter is
			// registered for its type. When Values is null, ControlValues is left out entirely.
			if (Values != null)
			{
				TypeConverter typeConverter = TypeDescriptor.GetConverter(Values);
				properties.Add("ControlValues", typeConverter.ConvertToString(Values));
			}
			return;
		}
		private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			// Dynamic list boxes write the widest key set of all types, because they can take
			// their items either from attributes or from a data provider.
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);
			// DataSourceFrom is written by name only for its two known values. Any other value
			// writes no DataSourceFrom key at all.
			if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");
			if (DataProvider != null)
				properties.Add("DataProvider", DataProvider);
			// Parameters are passed as their raw Data object, not converted to a string the way
			// Values is.
			if (Parameters != null)
				properties.Add("DataProviderParameters", Parameters.Data);
			// ItemValues and ItemDescriptions are written only when they are based on a data
			// property. The stored ObjKey is resolved through the form part's model and only the
			// object's Name is written.
			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.DataProperty)
				properties.Add("ControlItemValues", KBObject.Get(((KBObjectPart)FormDesignerPart).Model, ItemValues.ObjKey).Name);
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.DataProperty)
				properties.Add("ControlItemDescription", KBObject.Get(((KBObjectPart)FormDesignerPart).Model, ItemDescriptions.ObjKey).Name);
			// ControlWhere is added only when the condition text is non-blank after trimming. A
			// condition holding only spaces writes no key.
			if (Conditions != null && !string.IsNullOrEmpty((((string)(((ParseableString)Conditions).Data)).Trim())))
				properties.Add("ControlWhere", ((ParseableString)Conditions).Data);
			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", ((ParseableString)InstantiatedAttributes).Data);
			if (DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			if (DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
			// From here on each key is written every time, even when the property still holds its
			// default value.
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("AddEmptyItem", EmptyItem);
			// Here EmptyItemText is written whether EmptyItem is on or not, unlike the static list
			// box branch.
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
		}
		/// <summary>
		/// Writes the same keys as the dynamic list box, with two differences: it writes no
		/// CaseSensitive key, and it writes ControlWhere whenever Conditions is non-null, even when
		/// the text is blank.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);
			if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");
			if (DataProvider != null)
				properties.Add("DataProvider", DataProvider);
			if (Parameters != null)
				properties.Add("DataProviderParameters", Parameters.Data);
			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.DataProperty)
				properties.Add("ControlItemValues", KBObject.Get(((KBObjectPart)FormDesignerPart).Model, ItemValues.ObjKey).Name);
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.DataProperty)
				properties.Add("ControlItemDescription", KBObject.Get(((KBObjectPart)FormDesignerPart).Model, ItemDescriptions.ObjKey).Name);
			if (DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			if (DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
			if (Conditions != null)
				properties.Add("ControlWhere", ((ParseableString)Conditions).Data);
			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", ((ParseableString)InstantiatedAttributes).Data);
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
		}
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			// Combo box output is identical to the static list box: ControlType, the empty-item
			// pair, NotifyContextChange and the converted Values.
			properties.Add("ControlType", (int)ControlType);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
			if (Values != null)
			{
				TypeConverter typeConverter = TypeDescriptor.GetConverter(Values);
				properties.Add("ControlValues", typeConverter.ConvertToString(Values));
			}
		}
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			// ControlTitle is written only when it is non-null. The checked and unchecked values
			// below are written even when null; IsValid is what requires them for check boxes.
			if (ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);
			properties.Add("ControlCheckValue", CheckedValue);
			properties.Add("ControlUnCheckValue", UncheckValue);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
		}
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			if (Values != null)
			{
				TypeConverter typeConverter = TypeDescriptor.GetConverter(Values);
				properties.Add("ControlValues", typeConverter.ConvertToString(Values));
			}
			// RadioDirection is written as its integer value under ControlDirection.
			properties.Add("ControlDirection", (int)RadioDirection);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);
		}
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			// Edit controls carry the suggest settings. Suggest is written as EditAutocomplete and
			// SuggestMaxItems as MaxItems, which defaults to 5.
			properties.Add("ControlType", (int)ControlType);
			properties.Add("EditAutocomplete", (int)Suggest);
			properties.Add("InputType", (int)InputType);
			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.DataProperty)
				properties.Add("ControlItemValues", KBObject.Get(((KBObjectPart)FormDesignerPart).Model, ItemValues.ObjKey).Name);
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.DataProperty)
				properties.Add("ControlItemDescription", KBObject.Get(((KBObjectPart)FormDesignerPart).Model, ItemDescriptions.ObjKey).Name);
			if (Conditions != null && !string.IsNullOrEmpty((((string)(((ParseableString)Conditions).Data)).Trim())))
				properties.Add("ControlWhere", ((ParseableString)Conditions).Data);
			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", ((ParseableString)InstantiatedAttributes).Data);
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
		}


		#region Properties
		
		/// <summary>
		/// The default is declared with ATT.ControlType_Enum while the property type is
		/// LanviRaControlType_Enum. The resolvers below read the same bag value as
		/// ATT.ControlType_Enum, so the numeric values of the two enums must line up.
		/// </summary>
		[DefaultValue(ATT.ControlType_Enum.Edit)]
		[Category("Control Info")]
		[NodePropertyDefinition]
		[Description("")]
		public LanviRaControlType_Enum ControlType
		{
			get { return GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
			set { this.SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// Defaults to None. It is visible only for Edit controls, and a value other than None is
		/// what unlocks SuggestMaxItems, FilterOperator, CaseSensitive and, for edits,
		/// SortDescriptions and ItemValues.
		/// </summary>
		[DefaultValue(ATT.Suggest_Enum.None)]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		public ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
			set { this.SetPropertyValue("Suggest", value); }
		}

		/// <summary>
		/// Written by every control type except Switch.
		/// </summary>
		[DefaultValue(false)]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public bool NotifyContextChange
		{
			get { return GetPropertyValue<bool>("NotifyContextChange"); }
			set { this.SetPropertyValue("NotifyContextChange", value); }
		}

		/// <summary>
		/// Has no DefaultValue attribute. For Edit controls, the value Descriptions brings
		/// ItemDescriptions, Conditions and the data provider checks in InternalValidateData into
		/// play.
		/// </summary>
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		public Jalnora.Genexus.Common.Properties.ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType"); }
			set { this.SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// Defaults to Attributes. Only dynamic combo and list boxes show it, and DataProvider
		/// switches visibility from the attribute-based item properties to the DataProvider group.
		/// </summary>
		[DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		public ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { this.SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// Reference to the data provider whose OutputSDT supplies the fields named by
		/// DataProviderItemValues and DataProviderItemDescriptions; the reference settings limit it
		/// to data provider objects.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
		[Category("Control Info")]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { this.SetPropertyValue("DataProvider", value); }
		}

		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		[NodePropertyDefinition]
		public ObjectParametersType Parameters
		{
			get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { this.SetPropertyValue("Parameters", value); }
		}
		
		/// <summary>
		/// Default comes from GetDefaultValue, which copies the parent variable's based-on
		/// attribute. IsValid requires a value whenever this property is visible.
		/// </summary>
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom"),
		Category("Control Info"),
		BaseDesignerNodeVisibleResolver("ControlType:Suggest"),
		NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		public BasedOnReference ItemValues
		{
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { this.SetPropertyValue("ItemValues", value); }
		}

		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom"),
		NodePropertyDefinition(),
		Category("Control Info"),
		BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom"),
		DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { this.SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Name of a field on the root level of the provider's output SDT. The default is the first
		/// leaf field whose type matches the parent's data type.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom"),
		BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider"),
		BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider"),
		DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes."),
		NodePropertyDefinition(),
		Category("Control Info"),
		Description("ItemValues")]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { this.SetPropertyValue("DataProviderItemValues", value); }
		}
		/// <summary>
		/// Name of a field on the provider's output SDT root level. The default is the first leaf
		/// CHARACTER field, and InternalValidateData accepts only CHARACTER, VARCHAR or LONGVARCHAR
		/// fields here.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom"),
		BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider"),
		BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider"),
		DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes."),
		NodePropertyDefinition(),
		Category("Control Info"),
		Description("ItemDescriptions")]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { this.SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		/// <summary>
		/// Defaults to true. Shown for dynamic combo and list boxes, and for edits only when
		/// Suggest is not None.
		/// </summary>
		[DefaultValue(true)]
		[Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[NodePropertyDefinition()]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { this.SetPropertyValue("SortDescriptions", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum>("FilterOperator"); }
			set { this.SetPropertyValue("FilterOperator", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { this.SetPropertyValue("CaseSensitive", value); }
		}

		/// <summary>
		/// Defaults to 5 and is emitted as MaxItems only by SetEditControlInfo.
		/// </summary>
		[DefaultValue(5)]
		[Category("Control Info")]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { this.SetPropertyValue("SuggestMaxItems", value); }
		}

		/// <summary>
		/// Shown only for combo, list and radio controls, static or dynamic. Turning it on also
		/// reveals EmptyItemText.
		/// </summary>
		[DefaultValue(false)]
		[Category("Control Info")]
		[NodePropertyDefinition]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { this.SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// The default is the literal "GX_EmptyItemText". It is hidden unless EmptyItem is true in
		/// the bag.
		/// </summary>
		[System.ComponentModel.DefaultValue("GX_EmptyItemText")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { this.SetPropertyValue("EmptyItemText", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { this.SetPropertyValue("ControlTitle", value); }
		}

		/// <summary>
		/// Read only by SetSwitchControlInfo, where it goes into the CheckedValue entry of the XML
		/// property block.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[System.ComponentModel.Description("Checked Value")]
		public string SwitchCheckedValue
		{
			get { return GetPropertyValue<string>("SwitchCheckedValue"); }
			set { this.SetPropertyValue("SwitchCheckedValue", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[System.ComponentModel.Description("Unchecked Value")]
		public string SwitchUncheckedValue
		{
			get { return GetPropertyValue<string>("SwitchUncheckedValue"); }
			set { this.SetPropertyValue("SwitchUncheckedValue", value); }
		}

		/// <summary>
		/// For check boxes IsValid rejects a null or empty value; for every other control type any
		/// value passes.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { this.SetPropertyValue("CheckedValue", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { this.SetPropertyValue("UncheckValue", value); }
		}

		/// <summary>
		/// The default is declared through SDTITEM.RadioDirection_Enum while the property type is
		/// ATT.RadioDirection_Enum, so the two enums must share numeric values for the default to
		/// map to Horizontal.
		/// </summary>
		[DefaultValue(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Horizontal)]
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum>("RadioDirection"); }
			set { this.SetPropertyValue("RadioDirection", value); }
		}

		/// <summary>
		/// Its Data is written as ControlWhere. Both dynamic branches and the edit branch cast it
		/// to ParseableString to read that Data.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { this.SetPropertyValue("Conditions", value); }
		}

		/// <summary>
		/// Its Data is written as ControlRestrictedBy, read through the same ParseableString cast
		/// as Conditions.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom"),
			NodePropertyDefinition,
			Category("Control Info")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { this.SetPropertyValue("InstantiatedAttributes", value); }
		}

		/// <summary>
		/// The fixed item list for static combo boxes, list boxes and radio buttons, serialized
		/// through its TypeConverter.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { this.SetPropertyValue("Values", value); }
		}
		#endregion

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// Visibility is worked out from the bag passed in, so it follows values that have not yet
		/// been stored on the node. Every property that carries a visible resolver needs a case
		/// here, because an unknown name throws.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			ATT.ControlType_Enum controlType;
			ATT.DataSourceFrom_Enum dataSource;
			switch (propertyName)
			{
				case "ControlTitle":
				case "CheckedValue":
				case "UncheckValue":
					// The check box title and its checked and unchecked values appear only for
					// CheckBox controls.
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.CheckBox;
				case "SwitchCheckedValue":
				case "SwitchUncheckedValue":
					// Switch exists only in LanviRaControlType_Enum, so this is the one case that
					// reads ControlType through that enum.
					return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch;
				case "RadioDirection":
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.RadioButton;
				case "Suggest":
				case "InputType":
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit;
				case "SuggestMaxItems":
				case "FilterOperator":
				case "CaseSensitive":
					// Two conditions must hold: the control is an Edit and Suggest is not None.
					// For example, an Edit with Suggest None hides all three properties.
					if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") != ATT.ControlType_Enum.Edit)
						return false;
					return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None;
				case "SortDescriptions":
					// Dynamic combo and list boxes always show sorting; for other types the rule
					// is the same as for the suggest options.
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
						return true;
					if (controlType != ATT.ControlType_Enum.Edit)
						return false;
					return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None;
				case "InstantiatedAttributes":
				case "Conditions":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					// This case reads DataSourceFrom, Suggest and InputType from the node's stored
					// values rather than from the bag, unlike the cases around it.
					if ((controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
						&& DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
						return true;
					if (controlType != ATT.ControlType_Enum.Edit)
						return false;
					return Suggest != ATT.Suggest_Enum.None || InputType == ATT.InputType_Enum.Descriptions;
				case "DataProvider":
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
				case "Parameters":
					// The data provider group is visible only for dynamic combo or list boxes
					// whose source is DataProvider; every other control type hides it.
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					dataSource = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
						return dataSource == ATT.DataSourceFrom_Enum.DataProvider;
					return false;
				case "ItemValues":
					dataSource = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					// For edits, item values are needed when there is a suggest or when input is
					// by descriptions. Dynamic controls need them only while the source is not a
					// data provider.
					if (controlType == ATT.ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None
							|| propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
					if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
						return dataSource != ATT.DataSourceFrom_Enum.DataProvider;
					return false;
				case "ItemDescriptions":
					dataSource = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					// For edits, descriptions appear only with InputType Descriptions; Suggest
					// alone does not show them.
					if (controlType == ATT.ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
					if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
						return dataSource != ATT.DataSourceFrom_Enum.DataProvider;
					return false;
				case "EmptyItem":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					switch (controlType)
					{
						case ATT.ControlType_Enum.DynamicComboBox:
						case ATT.ControlType_Enum.DynamicListBox:
						case ATT.ControlType_Enum.ComboBox:
						case ATT.ControlType_Enum.ListBox:
						case ATT.ControlType_Enum.RadioButton:
							return true;
						default:
							return false;
					}
				case "EmptyItemText":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					// EmptyItem is checked first, so EmptyItemText stays hidden for any control
					// type while EmptyItem is false.
					if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
						return false;
					switch (controlType)
					{
						case ATT.ControlType_Enum.DynamicComboBox:
						case ATT.ControlType_Enum.DynamicListBox:
						case ATT.ControlType_Enum.ComboBox:
						case ATT.ControlType_Enum.ListBox:
						case ATT.ControlType_Enum.RadioButton:
							return true;
						default:
							return false;
					}
				case "Values":
					// Only the static list controls use a fixed value list; dynamic controls take
					// their items from attributes or a data provider.
					switch (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType"))
					{
						case ATT.ControlType_Enum.ComboBox:
						case ATT.ControlType_Enum.ListBox:
						case ATT.ControlType_Enum.RadioButton:
							return true;
						default:
							return false;
					}
				case "DataSourceFrom":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					return controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox;
				default:
					// Any property with a visible resolver but no case here makes the designer
					// raise this exception, with the property name and node path.
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}
		#endregion

		#region INodeValidProperty Members

		/// <summary>
		/// Checks a candidate value against the other settings in the bag. Each case returns true
		/// whenever its property is not in use, so hidden properties never fail.
		/// </summary>
		public bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
		{
			ATT.ControlType_Enum controlType;
			ATT.DataSourceFrom_Enum dataSource;
			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					// Only check boxes require both values. For example, a ComboBox with an empty
					// CheckedValue still passes.
					if (controlType != ATT.ControlType_Enum.CheckBox)
						return true;
					return !String.IsNullOrEmpty(value as string);
				case "ItemValues":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					dataSource = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					// Mirrors the ItemValues visibility rule. Where the property is shown, a null
					// value is rejected; where it is hidden, anything passes.
					if (controlType == ATT.ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None
							|| propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
							return value != null;
						return true;
					}
					if ((controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
						&& dataSource != ATT.DataSourceFrom_Enum.DataProvider)
						return value != null;
					return true;
				case "ItemDescriptions":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					dataSource = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType == ATT.ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
							return value != null;
						return true;
					}
					if ((controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
						&& dataSource != ATT.DataSourceFrom_Enum.DataProvider)
						return value != null;
					return true;
				case "DataProviderItemValues":
					dataSource = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					// A field name is looked up only when the source is DataProvider and a value
					// is given. A null value passes, and InternalValidateData reports it as empty
					// instead.
					if (dataSource != ATT.DataSourceFrom_Enum.DataProvider || value == null)
						return true;
					// If the provider reference or its output SDT cannot be resolved, the lookup
					// helper returns true, so an unresolved provider never marks the field name
					// invalid here.
					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
				case "DataProviderItemDescriptions":
					dataSource = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (dataSource != ATT.DataSourceFrom_Enum.DataProvider || value == null)
						return true;
					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
				default:
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}


		/// <summary>
		/// Collects every problem into output instead of stopping at the first one, and returns
		/// false if any error was added.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool retVal = true;
			// A Switch passes only when the root WebFormNode's WebFormGenerator equals the enum's
			// default value. Any other generator value adds an error.
			if (ControlType == LanviRaControlType_Enum.Switch)
			{
				WebFormNode webForm = ((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode;
				if (webForm.WebFormGenerator != default(Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum))
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition((BaseDesignerNode)this)));
					retVal = false;
				}
			}
			// The data provider checks cover dynamic combo and list boxes and Edit controls with
			// Descriptions input, and run only when DataSourceFrom is DataProvider.
			if (ControlType == LanviRaControlType_Enum.DynamicComboBox
				|| ControlType == LanviRaControlType_Enum.DynamicListBox
				|| (ControlType == LanviRaControlType_Enum.Edit && InputType == ATT.InputType_Enum.Descriptions))
			{
				if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				{
					if (DataProvider == null)
					{
						output.Add(new OutputError(LanviRa.Resources.Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition((BaseDesignerNode)this)));
						retVal = false;
					}
					else
					{
						// The DataProvider reference is resolved through the form part's model,
						// and its OutputSDT reference through the provider's own model.
						Jalnora.Genexus.Common.Objects.DataProvider dataProvider = DataProvider.GetKBObject(((KBObjectPart)FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.DataProvider;
						Jalnora.Genexus.Common.Objects.SDT sdt = ((KBObjectReference)((Jalnora.Common.Properties.PropertiesObject)dataProvider).GetPropertyValue<KBObjectReference>("OutputSDT")).GetKBObject(dataProvider.Model) as Jalnora.Genexus.Common.Objects.SDT;
						if (sdt == null)
						{
							output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.DataProviderOutputSDTNotFound, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition((BaseDesignerNode)this)));
							retVal = false;
						}
						else
						{
							// Both field names are matched by name only against the items directly
							// on the SDT's root level, ignoring case with the invariant culture.
							SDTLevel items = sdt.SDTStructure.Root;
							string dpItemValue = DataProviderItemValues;
							if (string.IsNullOrEmpty(dpItemValue))
							{
								output.Add(new OutputError(LanviRa.Resources.Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
								retVal = false;
							}
							else if (!(items.Items.FirstOrDefault(i => i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
							{
								output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FieldNotFoundInDataProvider, dpItemValue, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
								retVal = false;
							}

							// The description checks run even when the value check failed, so a
							// single pass can report both fields.
							string dpItemDescription = DataProviderItemDescriptions;
							if (string.IsNullOrEmpty(dpItemDescription))
							{
								output.Add(new OutputError(LanviRa.Resources.Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
								retVal = false;
							}
							else
							{
								SDTItem sdtItem = items.Items.FirstOrDefault(i => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
								if (sdtItem == null)
								{
									output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FieldNotFoundInDataProvider, dpItemDescription, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
									retVal = false;
								}
								else if (sdtItem.Type != Jalnora.Genexus.Common.eDBType.CHARACTER
									   && sdtItem.Type != Jalnora.Genexus.Common.eDBType.VARCHAR
									   && sdtItem.Type != Jalnora.Genexus.Common.eDBType.LONGVARCHAR)
								{
									output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new FormDesignerPosition(this)));
									retVal = false;
								}
							}
						}
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Reports whether the provider's output SDT root level has an item named by
		/// value.ToString(). It returns true when the provider or its SDT cannot be resolved, so
		/// missing objects are left to InternalValidateData.
		/// </summary>
		private bool SDTDataProviderContainsItem(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
				return true;
			else
			{
				Jalnora.Genexus.Common.Objects.SDT sdt = ((KBObjectReference)((Jalnora.Common.Properties.PropertiesObject)dataProvider).GetPropertyValue<KBObjectReference>("OutputSDT")).GetKBObject(((Jalnora.Architecture.Common.Objects.KBObjectPart)FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.SDT;
				if (sdt == null)
					return true;
				SDTLevel items = sdt.SDTStructure.Root;
				return items.GetItem(value.ToString()) != null;
			}
		}

		/// <summary>
		/// Returns null for a null reference, and also for a referenced object that is not a data
		/// provider, because of the "as" cast.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
				return null;
			else
				return objectReference.GetKBObject(((Jalnora.Architecture.Common.Objects.KBObjectPart)FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.DataProvider;
		}

		#endregion

		/// <summary>
		/// Resolves the typed object behind the parent node: a variable's based-on object or an
		/// attribute node's attribute. Either one returns null when the parent has no such
		/// reference, and any other parent type throws.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if (this.Parent is VariableNode)
			{
				if ((this.Parent as VariableNode).BasedOn != null)
					return KBObject.Get(((KBObjectPart)FormDesignerPart).Model, ((BasedOnReference)(this.Parent as VariableNode).BasedOn).ObjKey) as ITypedObject;
				else
					return null;
			}
			else if (this.Parent is AttributeNode)
			{
				if ((this.Parent as AttributeNode).Attribute != null)
					return ((KBObjectReference)((AttributeNode)this.Parent).Attribute).GetKBObject(((Jalnora.Architecture.Common.Objects.KBObjectPart)FormDesignerPart).Model) as ITypedObject;
				else
					return null;
			}
			throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

		/// <summary>
		/// Returns true for every handled name, even when no default could be found and value is
		/// null. Unknown names throw, like the visibility resolver.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			Jalnora.Genexus.Common.Objects.DataProvider dataProvider;
			switch (propertyName)
			{
				case "ItemValues":
					VariableNode variable = this.Parent as VariableNode;
					if (variable != null && variable.IsBasedOnAttribute())
					{
						// A parent variable based on an attribute gets a new BasedOnReference to
						// the same ObjKey. Any other parent, an attribute node included, gets
						// null.
						value = new BasedOnReference(((BasedOnReference)variable.BasedOn).ObjKey);
						return true;
					}
					value = null;
					return true;
				case "DataProviderItemValues":
					dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					if (dataProvider != null)
						value = GetFirstSDTItemByType(dataProvider, GetDataType((BaseDesignerNode)this.Parent));
					return true;
				case "DataProviderItemDescriptions":
					dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					if (dataProvider != null)
						value = GetFirstSDTItemByType(dataProvider, Jalnora.Genexus.Common.eDBType.CHARACTER);
					return true;
				default:
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Returns the Name of the first leaf item of the given type in the order GetItems yields
		/// them, or null when the SDT or a matching item is missing.
		/// </summary>
		private object GetFirstSDTItemByType(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, Jalnora.Genexus.Common.eDBType type)
		{
			Jalnora.Genexus.Common.Objects.SDT sdt = ((KBObjectReference)((Jalnora.Common.Properties.PropertiesObject)dataProvider).GetPropertyValue<KBObjectReference>("OutputSDT")).GetKBObject(((Jalnora.Architecture.Common.Objects.KBObjectPart)FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.SDT;
			if (sdt == null)
				return null;
			foreach (SDTItem item in sdt.SDTStructure.Root.GetItems<SDTItem>())
			{
				if (item.IsLeafItem && item.Type == type)
					return item.Name;
			}
			return null;
		}

		/// <summary>
		/// Gives the parent's data type: an attribute node's attribute type, or a variable's
		/// based-on type. A variable with no BasedOn falls back to NUMERIC, and any other node type
		/// throws.
		/// </summary>
		private Jalnora.Genexus.Common.eDBType GetDataType(BaseDesignerNode node)
		{
			if (node is AttributeNode)
				return ((Jalnora.Genexus.Common.Objects.Attribute)((KBObjectReference)(((AttributeNode)node)).Attribute).GetKBObject(((Jalnora.Architecture.Common.Objects.KBObjectPart)FormDesignerPart).Model)).Type;
			else if (node is VariableNode)
			{
				VariableNode variable = node as VariableNode;
				if (variable.BasedOn != null)
				{
					return ((Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference)variable.BasedOn).GetTypedObject(((KBObjectPart)FormDesignerPart).Model).Type;
				}
				else return eDBType.NUMERIC;
			}
			throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECErrorInGetNodeDataType);
		}

		/// <summary>
		/// Runs as an iterator, so nothing is resolved until the result is enumerated. It yields at
		/// most one variable, and only when every condition in the guard holds.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			ControlInfoNode node = this;
			if ((node.ControlType == LanviRaControlType_Enum.DynamicComboBox ||
				 node.ControlType == LanviRaControlType_Enum.DynamicListBox) &&
				 node.GetParent<AdvancedFilters>() != null &&
				 node.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider &&
				 node.DataProvider != null)
			{
				KBModel model = ((Jalnora.Architecture.Common.Objects.KBObjectPart)node.FormDesignerPart).Model;
				// This assumes DataProvider is set. The null case is reported by
				// InternalValidateData, and this method yields nothing for it.
				KBObject dataProvider = node.DataProvider.GetKBObject(model);
				Jalnora.Genexus.Common.Objects.SDT sdt = ((KBObjectReference)((Jalnora.Common.Properties.PropertiesObject)dataProvider).GetPropertyValue<KBObjectReference>("OutputSDT")).GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
				// The provider's OutputCollection setting chooses how the variable is defined.
				// When true, the variable is defined on the SDT itself; when false, on the level
				// named by the root's CollectionItemName.
				bool outputCollection = ((Jalnora.Common.Properties.PropertiesObject)dataProvider).GetPropertyValue<bool>("OutputCollection");
				Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varPart);
				if (outputCollection)
				{
					CommonHelpers.DefineVariableOnSDT(var, sdt);
				}
				else
				{
					string sdtItemName = sdt.SDTStructure.Root.CollectionItemName;
					CommonHelpers.DefineVariableOnSDTLevel(var, sdt, sdtItemName);
				}
				// The kind name matches the VariableDef attribute on the class, which ties this
				// variable to that definition.
				yield return new FormVariable(var, "DataProviderSdtItem");
			}
		}

		/// <summary>
		/// Returns a fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}
	}
}
