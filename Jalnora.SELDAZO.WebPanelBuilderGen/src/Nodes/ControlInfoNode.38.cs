/*
 * Describes one form field's input control (edit, check box, combo, list box, radio button or
 * switch) as a designer node whose settings live in the base property store.
 * GetControlInfoProperties turns those settings into a flat dictionary of generator keys, with one
 * private writer per control type, chosen by ControlType. The property grid calls
 * IsVisibleProperty, IsValid and GetDefaultValue with a property name and the grid's property bag;
 * each switches on that name and throws for any name it has no case for. InternalValidateData
 * checks switch support and the data provider setup before generation. GetVariables can add one
 * variable that holds a data provider's output.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef name "DataProviderSdtItem" is the same string GetVariables passes to each
	/// FormVariable it yields, so both must change together; "{InternalName}" in the template is
	/// filled per node, so each control gets its own variable name.
	/// </summary>
	[NodeDefinition("ControlInfo", false,
		"LanviRa.Resources.Icons, ControlInfo", typeof(Icons),
		InternalNameVisible = false, ImageProperties = "ControlType")]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.External, "DP_SDT_ITEM_{InternalName}", true)]
	public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
	{
		#region Properties
		/// <summary>
		/// Picks the branch GetControlInfoProperties runs and feeds almost every visibility and
		/// validity case below. It has no resolver attribute, so IsVisibleProperty has no case for
		/// it.
		/// </summary>
		[DefaultValue( LanviRaControlType_Enum.EditType)]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("")]
		public LanviRaControlType_Enum ControlType
		{
			// Every property here reads and writes the base store under a string equal to its own
			// name. The resolver methods look values up in the property bag by these same strings,
			// so renaming a property means changing the string, the attributes that name it and
			// every bag lookup together.
			get { return base.GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
			set { this.SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// Shown only for EditType. Any value other than None shows SuggestMaxItems, CaseSensitive,
		/// FilterOperator and SortDescriptions and makes ItemValues required. The edit branch
		/// writes it as an integer under "EditAutocomplete".
		/// </summary>
		[DefaultValue(ATT.Suggest_Enum.None)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public ATT.Suggest_Enum Suggest
		{
			get { return base.GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
			set { this.SetPropertyValue("Suggest", value); }
		}

		/// <summary>
		/// Has no resolver attribute and no case in IsVisibleProperty. Every control branch writes
		/// it except the switch branch.
		/// </summary>
		[DefaultValue(false)]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public bool NotifyContextChange
		{
			get { return base.GetPropertyValue<bool>("NotifyContextChange"); }
			set { this.SetPropertyValue("NotifyContextChange", value); }
		}

		/// <summary>
		/// For edits, the Descriptions value shows ItemValues and ItemDescriptions and makes both
		/// required. Together with a DataProvider source it also turns on the data provider checks
		/// in InternalValidateData.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.InputType_Enum InputType
		{
			get { return base.GetPropertyValue<ATT.InputType_Enum>("InputType"); }
			set { this.SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// Shown only for dynamic combo and list boxes. Attribute means item values and
		/// descriptions come from attributes; DataProvider means they are fields of the provider's
		/// output SDT. The dynamic branches write these as the strings "Attributes" and
		/// "DataProvider", and add no key for any other value.
		/// </summary>
		[Category("Control Info")]
		[DefaultValue(ATT.DataSourceFrom_Enum.Attribute)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return base.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { this.SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// Only DataProvider objects can be chosen. The reference is resolved against
		/// FormDesignerPart.Model, and the provider's "OutputSDT" property then gives the structure
		/// whose fields the DataProviderItem properties name.
		/// </summary>
		[Category("Control Info")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		public KBObjectReference DataProvider
		{
			get { return base.GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { this.SetPropertyValue("DataProvider", value); }
		}

		/// <summary>
		/// Shown only for dynamic controls fed by a data provider. Its Data text is written under
		/// "DataProviderParameters" whenever the value is set, whatever the source.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		public ObjectParametersType Parameters
		{
			get { return base.GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { this.SetPropertyValue("Parameters", value); }
		}

		/// <summary>
		/// Each property with a valid resolver attribute has a case in IsValid, and each with a
		/// default resolver attribute has a case in GetDefaultValue. A new attribute without a
		/// matching case makes that method throw. The branches write this value as the referenced
		/// attribute's name, and only when BasedOn is Attribute.
		/// </summary>
		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Control Info")]
		public BasedOnReference ItemValues
		{
			get { return base.GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { this.SetPropertyValue("ItemValues", value); }
		}

		/// <summary>
		/// Required for edits with InputType Descriptions and for dynamic controls whose source is
		/// Attribute. Written as the attribute's name under "ControlItemDescription".
		/// </summary>
		[Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[NodePropertyDefinition]
		public BasedOnReference ItemDescriptions
		{
			get { return base.GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { this.SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Holds the name of a field in the data provider's output SDT. The default is the first
		/// leaf field whose type matches the parent attribute or variable, so a change of provider
		/// can give a new default.
		/// </summary>
		[Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[NodePropertyDefinition]
		[Description("ItemValues")]
		public string DataProviderItemValues
		{
			get { return base.GetPropertyValue<string>("DataProviderItemValues"); }
			set { this.SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// Holds the name of an output SDT field. The default is the first VARCHAR leaf field, and
		/// InternalValidateData accepts only VARCHAR, CHARACTER or LONGVARCHAR fields here.
		/// </summary>
		[Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[NodePropertyDefinition]
		[Description("ItemDescriptions")]
		public string DataProviderItemDescriptions
		{
			get { return base.GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { this.SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		/// <summary>
		/// Written as "ControlSortDescription" by the edit and both dynamic branches. It is shown
		/// for dynamic controls, or for edits whose Suggest is not None.
		/// </summary>
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public bool SortDescriptions
		{
			get { return base.GetPropertyValue<bool>("SortDescriptions"); }
			set { this.SetPropertyValue("SortDescriptions", value); }
		}

		/// <summary>
		/// Shown only for edits with suggest, but the dynamic branches also write it as an integer
		/// whatever its visibility.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public ATT.FilterOperator_Enum FilterOperator
		{
			get { return base.GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
			set { this.SetPropertyValue("FilterOperator", value); }
		}

		/// <summary>
		/// Written by the edit and dynamic list box branches only; the dynamic combo branch leaves
		/// it out.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		public bool CaseSensitive
		{
			get { return base.GetPropertyValue<bool>("CaseSensitive"); }
			set { this.SetPropertyValue("CaseSensitive", value); }
		}

		/// <summary>
		/// Written as "MaxItems" by the edit branch only. The default is 5 records.
		/// </summary>
		[DefaultValue(5)]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[NodePropertyDefinition]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[Category("Control Info")]
		public int SuggestMaxItems
		{
			get { return base.GetPropertyValue<int>("SuggestMaxItems"); }
			set { this.SetPropertyValue("SuggestMaxItems", value); }
		}

		/// <summary>
		/// Shown for dynamic combo, dynamic list box, combo, list box and radio button. Its value
		/// decides whether EmptyItemText is shown, and in the static and radio branches whether it
		/// is written.
		/// </summary>
		[Category("Control Info")]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[NodePropertyDefinition]
		public bool EmptyItem
		{
			get { return base.GetPropertyValue<bool>("EmptyItem"); }
			set { this.SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// Shown only when EmptyItem is true on one of the five item-list control types. The
		/// dynamic branches write it even when EmptyItem is false.
		/// </summary>
		[DefaultValue("GX_EmptyItemText")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[Category("Control Info")]
		public string EmptyItemText
		{
			get { return base.GetPropertyValue<string>("EmptyItemText"); }
			set { this.SetPropertyValue("EmptyItemText", value); }
		}

		/// <summary>
		/// Shown only for check boxes. The check box branch writes it only when it is not null.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string ControlTitle
		{
			get { return base.GetPropertyValue<string>("ControlTitle"); }
			set { this.SetPropertyValue("ControlTitle", value); }
		}

		/// <summary>
		/// Used by the switch branch only, where it goes into an XML property list as
		/// "CheckedValue"; an empty value is left out of that list.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("Checked Value")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string SwitchCheckedValue
		{
			get { return base.GetPropertyValue<string>("SwitchCheckedValue"); }
			set { this.SetPropertyValue("SwitchCheckedValue", value); }
		}

		/// <summary>
		/// Goes into the switch property list under "UncheckedValue", a key that differs from this
		/// property's name.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("Unchecked Value")]
		public string SwitchUncheckedValue
		{
			get { return base.GetPropertyValue<string>("SwitchUncheckedValue"); }
			set { this.SetPropertyValue("SwitchUncheckedValue", value); }
		}

		/// <summary>
		/// For check boxes IsValid requires a non-empty value. For any other control type every
		/// value is valid.
		/// </summary>
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public string CheckedValue
		{
			get { return base.GetPropertyValue<string>("CheckedValue"); }
			set { this.SetPropertyValue("CheckedValue", value); }
		}

		/// <summary>
		/// The check box branch writes it as "ControlUnCheckValue" even when it is null or empty.
		/// </summary>
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public string UncheckValue
		{
			get { return base.GetPropertyValue<string>("UncheckValue"); }
			set { this.SetPropertyValue("UncheckValue", value); }
		}

		/// <summary>
		/// Shown only for radio buttons. The radio branch writes it as an integer under
		/// "ControlDirection".
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.RadioDirection_Enum RadioDirection
		{
			get { return base.GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
			set { this.SetPropertyValue("RadioDirection", value); }
		}

		/// <summary>
		/// Its Data text is written as "ControlWhere". The edit and dynamic list box branches skip
		/// it when the text is blank after trimming; the dynamic combo branch writes it whenever
		/// Conditions is set.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public ConditionType Conditions
		{
			get { return base.GetPropertyValue<ConditionType>("Conditions"); }
			set { this.SetPropertyValue("Conditions", value); }
		}

		/// <summary>
		/// Its Data text is written under "ControlRestrictedBy" by the edit and both dynamic
		/// branches whenever the value is set.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return base.GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { this.SetPropertyValue("InstantiatedAttributes", value); }
		}

		/// <summary>
		/// Fixed item list for radio buttons, list boxes and combo boxes. It is turned into a
		/// string through the TypeDescriptor converter registered for its type before being written
		/// as "ControlValues".
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public CT_GXTXVAL_type Values
		{
			get { return base.GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { this.SetPropertyValue("Values", value); }
		}
		#endregion
		#region Miembros de UDMNode

		/// <summary>
		/// Adds this control's generator keys to the caller's dictionary. Dictionary.Add throws on
		/// a key that is already there, so the dictionary must not yet hold any of them, and the
		/// method runs once per dictionary. A ControlType with no case adds nothing. For example, a
		/// CheckBoxType control adds ControlType, ControlCheckValue, ControlUnCheckValue and
		/// NotifyContextChange, plus ControlTitle when it is set.
		/// </summary>
		internal void GetControlInfoProperties(Dictionary<string, object> properties)
		{
			switch (ControlType)
			{
				case LanviRaControlType_Enum.EditType:
					this.SetEditControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.CheckBoxType:
					this.SetCheckBoxControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.ComboBoxType:
					this.SetComboBoxControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.DynamicComboBoxType:
					this.SetDynamicComboBoxControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.DynamicListBoxType:
					this.SetDynamicListBoxControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.ListBoxType:
					this.SetListBoxControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.RadioButtonType:
					this.SetRadioButtonControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.SwitchType:
					this.SetSwitchControlInfo(ref properties);
					break;
			}
		}

		/// <summary>
		/// Unlike every other branch, this writes ControlType as the text "Switch", not as the
		/// enum's integer, and writes no NotifyContextChange. Both switch values are packed into
		/// one "WebUserControlProperties" string.
		/// </summary>
		private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Switch");

			// If both values are empty, no "WebUserControlProperties" key is added at all. For
			// example, a checked value with an empty unchecked value gives a <Properties> block
			// holding only the CheckedValue entry.
			if (!string.IsNullOrEmpty(SwitchCheckedValue) || !string.IsNullOrEmpty(SwitchUncheckedValue))
			{
				StringBuilder propertyStr = new StringBuilder();

				propertyStr.Append("<Properties>");

				// add switch checked value to internal properties
				if (!String.IsNullOrEmpty(SwitchCheckedValue))
				{
					propertyStr.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("CheckedValue", SwitchCheckedValue));
				}

				// add switch unchecked value to internal properties
				if (!String.IsNullOrEmpty(SwitchUncheckedValue))
				{
					propertyStr.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("UncheckedValue", SwitchUncheckedValue));
				}

				propertyStr.Append("</Properties>");

				properties.Add("WebUserControlProperties", propertyStr.ToString());
			}
		}

		/// <summary>
		/// AddEmptyItem is always written, but EmptyItemText only when EmptyItem is true, so the
		/// generator sees that key only for lists that have an empty item.
		/// </summary>
		private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("AddEmptyItem", EmptyItem);

			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);

			properties.Add("NotifyContextChange", NotifyContextChange);

			if (Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
		}

		/// <summary>
		/// Both the attribute keys and the data provider keys are written whenever their values
		/// exist, whatever DataSourceFrom is. The DataSourceFrom key tells the generator which set
		/// applies.
		/// </summary>
		private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);

			if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attribute)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");

			if (DataProvider != null)
				properties.Add("DataProvider", DataProvider);

			if (Parameters != null)
				properties.Add("DataProviderParameters", Parameters.Data);

			// An item reference based on anything other than an attribute adds no key. An
			// attribute reference is looked up in FormDesignerPart.Model by its key so that the
			// generator receives the attribute's name.
			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);

			// Trim makes conditions made only of whitespace count as empty, so no "ControlWhere"
			// key is written for them.
			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data.Trim()))
				properties.Add("ControlWhere", Conditions.Data);

			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

			// A null check, not an emptiness check, so an empty field name is still written.
			if (DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);

			if (DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);

			// These keys are written for every dynamic list box, even when the data they describe
			// is not used.
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// Follows the dynamic list box writer with two differences: CaseSensitive is not written,
		/// and ControlWhere is written whenever Conditions is set, even if its text is blank.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);

			if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attribute)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");

			if (DataProvider != null)
				properties.Add("DataProvider", DataProvider);

			if (Parameters != null)
				properties.Add("DataProviderParameters", Parameters.Data);

			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);

			if (DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);

			if (DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);

			if (Conditions != null)
				properties.Add("ControlWhere", Conditions.Data);

			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// Has the same keys and conditions as the list box writer; only the ControlType integer
		/// differs.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType",  (int)ControlType);
			properties.Add("AddEmptyItem", EmptyItem);

			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);

			properties.Add("NotifyContextChange", NotifyContextChange);

			if (Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
		}

		/// <summary>
		/// CheckedValue and UncheckValue are written even when null, so both keys are always
		/// present for check boxes. IsValid is where an empty value is reported.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);

			if (ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);

			properties.Add("ControlCheckValue", CheckedValue);
			properties.Add("ControlUnCheckValue", UncheckValue);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// Uses the same item list and empty-item keys as the combo box, plus the layout direction
		/// as an integer.
		/// </summary>
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);

			if (Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));

			properties.Add("ControlDirection", (int)RadioDirection);
			properties.Add("NotifyContextChange", NotifyContextChange);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
		}

		/// <summary>
		/// Writes the edit and suggest keys; no data provider keys are written for edits. The item
		/// lookups and the trimmed-conditions rule work as in the dynamic list box writer.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("EditAutocomplete", (int)Suggest);
			properties.Add("InputType", (int)InputType);

			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);

			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data.Trim()))
				properties.Add("ControlWhere", Conditions.Data);

			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}
		#endregion


		#region IOpenNodeDesignerProperty Members
		/// <summary>
		/// Validate if the node has to be visible in the Properties window grid (for the specified property name).
		/// </summary>
		/// <param name="propertyName">Current property</param>
		/// <param name="propertyBag">PropertyGrid's property bag</param>
		/// <returns>True if the property is visible (within the property window grid), false otherwise</returns>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// Reads the dependency values from the bag the grid passes in, so visibility follows
			// edits that are still pending in the grid. For example, with EmptyItem true,
			// EmptyItemText is visible for ComboBoxType but hidden for EditType.
			switch (propertyName)
			{
				case "EmptyItemText":
					{
						LanviRaControlType_Enum controlType =  propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
						return propertyBag.GetPropertyValue<bool>("EmptyItem") &&
							(controlType == LanviRaControlType_Enum.DynamicComboBoxType || controlType == LanviRaControlType_Enum.DynamicListBoxType || controlType == LanviRaControlType_Enum.ComboBoxType || controlType == LanviRaControlType_Enum.ListBoxType || controlType == LanviRaControlType_Enum.RadioButtonType);
					}

				case "Suggest":
				case "InputType":
					{
						LanviRaControlType_Enum controlType = propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
						return controlType == LanviRaControlType_Enum.EditType;
					}

				// These three depend on Suggest too. An edit with Suggest None hides them all,
				// even though the edit branch still writes their values.
				case "SuggestMaxItems":
				case "CaseSensitive":
				case "FilterOperator":
					{
						LanviRaControlType_Enum controlType = propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
						return controlType == LanviRaControlType_Enum.EditType && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None;
					}

				case "EmptyItem":
					{
						LanviRaControlType_Enum controlType = propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
						return controlType == LanviRaControlType_Enum.DynamicComboBoxType || controlType == LanviRaControlType_Enum.DynamicListBoxType || controlType == LanviRaControlType_Enum.ComboBoxType || controlType == LanviRaControlType_Enum.ListBoxType || controlType == LanviRaControlType_Enum.RadioButtonType;
					}

				// Dynamic controls always show this. An edit shows it only with Suggest other than
				// None.
				case "SortDescriptions":
					{
						LanviRaControlType_Enum controlType = propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
						return controlType == LanviRaControlType_Enum.DynamicComboBoxType || controlType == LanviRaControlType_Enum.DynamicListBoxType ||
							(controlType == LanviRaControlType_Enum.EditType && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None);
					}

				case "Values":
					{
						LanviRaControlType_Enum controlType = propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
						return controlType == LanviRaControlType_Enum.RadioButtonType || controlType == LanviRaControlType_Enum.ListBoxType || controlType == LanviRaControlType_Enum.ComboBoxType;
					}

				case "CheckedValue":
				case "UncheckValue":
				case "ControlTitle":
					{
						LanviRaControlType_Enum controlType = propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
						return controlType == LanviRaControlType_Enum.CheckBoxType;
					}

				case "SwitchCheckedValue":
				case "SwitchUncheckedValue":
					{
						LanviRaControlType_Enum controlType = propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
						return controlType == LanviRaControlType_Enum.SwitchType;
					}

				case "RadioDirection":
					{
						LanviRaControlType_Enum controlType = propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
						return controlType == LanviRaControlType_Enum.RadioButtonType;
					}

				// For an edit, either suggest or InputType Descriptions shows it. For dynamic
				// controls it is shown unless the source is DataProvider, so a source value other
				// than Attribute and DataProvider still shows it. Any other control type hides it.
				case "ItemValues":
					{
						ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
						LanviRaControlType_Enum controlType = propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
						if (controlType == LanviRaControlType_Enum.EditType)
							return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
						return (controlType == LanviRaControlType_Enum.DynamicComboBoxType || controlType == LanviRaControlType_Enum.DynamicListBoxType) && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
					}

				// Unlike ItemValues, an edit shows this only for InputType Descriptions; suggest
				// alone is not enough.
				case "ItemDescriptions":
					{
						ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
						LanviRaControlType_Enum controlType = propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
						if (controlType == LanviRaControlType_Enum.EditType)
							return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
						return (controlType == LanviRaControlType_Enum.DynamicComboBoxType || controlType == LanviRaControlType_Enum.DynamicListBoxType) && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
					}

				// These four are shown only together: a dynamic combo or list box whose source is
				// DataProvider.
				case "DataProviderItemDescriptions":
				case "DataProviderItemValues":
				case "DataProvider":
				case "Parameters":
					{
						LanviRaControlType_Enum controlType = propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
						ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
						return (controlType == LanviRaControlType_Enum.DynamicComboBoxType || controlType == LanviRaControlType_Enum.DynamicListBoxType) && dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider;
					}

				case "Conditions":
				case "InstantiatedAttributes":
					{
						LanviRaControlType_Enum controlType =  propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
						if (controlType == LanviRaControlType_Enum.DynamicComboBoxType || controlType == LanviRaControlType_Enum.DynamicListBoxType)
							return DataSourceFrom == ATT.DataSourceFrom_Enum.Attribute;
						return controlType == LanviRaControlType_Enum.EditType && (Suggest != ATT.Suggest_Enum.None || InputType == ATT.InputType_Enum.Descriptions);
					}

				case "DataSourceFrom":
					{
						LanviRaControlType_Enum controlType = propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
						return (controlType == LanviRaControlType_Enum.DynamicComboBoxType || controlType == LanviRaControlType_Enum.DynamicListBoxType);
					}
			}

			// Reached for any property name without a case above. A property marked with the
			// visible resolver attribute must have a case here, or opening it in the grid throws.
			throw new WebPanelDesignerException( string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}


		/// <summary>
		/// Validate if an object is valid.
		/// </summary>
		/// <param name="propertyName">Current property</param>
		/// <param name="propertyBag">Container's property bag</param>
		/// <returns>True if the object is valid, false otherwise</returns>
		public bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
		{
			// The value argument is the candidate value, while the other properties come from the
			// bag. A rule that does not apply to the current control type returns true rather than
			// false.
			switch (propertyName)
			{
				// A value that is not a string becomes null through the as cast and counts as
				// empty. For example, a check box with CheckedValue "" is invalid, while a combo
				// box with the same value is valid.
				case "CheckedValue":
				case "UncheckValue":
					{
						LanviRaControlType_Enum controlType = propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
						return controlType != LanviRaControlType_Enum.CheckBoxType || !string.IsNullOrEmpty(value as string);
					}
				// For an edit with suggest or Descriptions, and for a dynamic control whose source
				// is not DataProvider, a null reference is invalid. Every other combination
				// accepts null.
				case "ItemValues":
					{
						LanviRaControlType_Enum controlType = propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
						ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
						if (controlType == LanviRaControlType_Enum.EditType)
						{
							if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
								return value != null;
							return true;
						}
						if (controlType == LanviRaControlType_Enum.DynamicComboBoxType || controlType == LanviRaControlType_Enum.DynamicListBoxType)
							return dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider || value != null;
						return true;
					}
				case "ItemDescriptions":
					{
						LanviRaControlType_Enum controlType = propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
						ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
						if (controlType == LanviRaControlType_Enum.EditType)
							return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") != ATT.InputType_Enum.Descriptions || value != null;
						if (controlType == LanviRaControlType_Enum.DynamicComboBoxType || controlType == LanviRaControlType_Enum.DynamicListBoxType)
							return dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider || value != null;
						return true;
					}
				// Here null is valid and only a set value is checked. An empty field name under a
				// DataProvider source is reported by InternalValidateData instead. With no
				// provider chosen, the check in SDTDataProviderContainsItem also returns true.
				case "DataProviderItemValues":
					{
						ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
						if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider || value == null)
							return true;
						return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
					}
				case "DataProviderItemDescriptions":
					{
						ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
						if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider || value == null)
							return true;
						return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
					}
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}

		/// <summary>
		/// Collects every error it finds, not only the first, so one run can report both field
		/// problems of a data provider. Each error points at this node through
		/// FormDesignerPosition. The result is false if any check failed.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool valid = true;
			// A switch is accepted only when the root web form uses the XGXv2 generator; every
			// other generator gets SwitchOnlyAvailableInRWD.
			if (this.ControlType == LanviRaControlType_Enum.SwitchType && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.XGXv2)
			{
				output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				valid = false;
			}
			// The data provider checks apply to dynamic combo and list boxes and to edits with
			// InputType Descriptions, and only when the stored source is DataProvider.
			if ((ControlType == LanviRaControlType_Enum.DynamicComboBoxType || ControlType == LanviRaControlType_Enum.DynamicListBoxType ||
				(ControlType == LanviRaControlType_Enum.EditType && InputType == ATT.InputType_Enum.Descriptions)) &&
				this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
			{
				if (DataProvider == null)
				{
					output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					valid = false;
				}
				else
				{
					// The provider's output SDT is looked up in the provider's own model. A
					// missing SDT is reported and stops the field checks, since there is nothing
					// to search.
					Jalnora.Genexus.Common.Objects.DataProvider dataProvider = DataProvider.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
					SDT sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dataProvider.Model) as SDT;
					if (sdt == null)
					{
						output.Add(new OutputError(string.Format(Messages.DataProviderOutputSDTNotFound, dataProvider.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						valid = false;
					}
					else
					{
						string dpItemValue = DataProviderItemValues;
						if (string.IsNullOrEmpty(dpItemValue))
						{
							output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
							valid = false;
						}
						else if (!(sdt.SDTStructure.Root.Items.FirstOrDefault(item => item.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
						{
							output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dataProvider.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
							valid = false;
						}

						// The description field is checked on its own, whatever happened to the
						// value field, so both can be reported at once.
						string dpItemDescription = DataProviderItemDescriptions;
						if (string.IsNullOrEmpty(dpItemDescription))
						{
							output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
							valid = false;
						}
						else
						{
							SDTItem descriptionItem = sdt.SDTStructure.Root.Items.FirstOrDefault(item => item.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
							if (descriptionItem == null)
							{
								output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dataProvider.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
								valid = false;
							}
							else if (descriptionItem.Type != eDBType.VARCHAR && descriptionItem.Type != eDBType.CHARACTER && descriptionItem.Type != eDBType.LONGVARCHAR)
							{
								output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
								valid = false;
							}
						}
					}
				}
			}

			return valid;
		}

		/// <summary>
		/// Supports IsValid. A null provider counts as containing the item, so an unchosen provider
		/// never blocks a field name. A provider without a resolvable output SDT returns false. The
		/// name is matched through the root's GetItem with value.ToString().
		/// </summary>
		private bool SDTDataProviderContainsItem(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
				return true;
			else
			{
				SDT sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
				return sdt != null && sdt.SDTStructure.Root.GetItem(value.ToString()) != null;
			}
		}

		/// <summary>
		/// A null reference, or one that resolves to an object that is not a DataProvider, gives
		/// null. Callers treat null as meaning no provider.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			return objectReference == null ? null : objectReference.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
		}
		#endregion

		#region Miembros de IGetTypedObject

		/// <summary>
		/// Gets type information from the parent, which must be a variable or an attribute node;
		/// any other parent throws. A variable gives the object it is based on (null when unset or
		/// when the object has no type). An attribute node gives its attribute, or null when none
		/// is set.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if (Parent is VariableNode)
			{
				VariableNode variableNode = Parent as VariableNode;
				if (variableNode.BasedOn == null)
					return null;
				return KBObject.Get(FormDesignerPart.Model, variableNode.BasedOn.ObjKey) as ITypedObject;
			}
			else if (!(Parent is AttributeNode))
				throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
			else
			{
				AttributeNode attributeNode = Parent as AttributeNode;
				if (attributeNode.Attribute != null)
					return attributeNode.Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject;
				return null;
			}
		}

		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Returns true for every name it handles, even when the default it produces is null. Names
		/// it does not handle throw instead of returning false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ItemValues":
					// Only a variable parent based on an attribute gets a default: a reference to
					// that attribute's key. Attribute parents and other variables get null.
					VariableNode variableNode = Parent as VariableNode;
					if (variableNode != null && variableNode.IsBasedOnAttribute())
						value = new BasedOnReference(variableNode.BasedOn.ObjKey);
					else
						value = null;
					break;
				// Matches the parent's data type against the provider's output fields. For
				// example, a numeric parent attribute picks the first numeric leaf field, and null
				// is the result if none exists. A parent that is neither an attribute nor a
				// variable makes GetDataType throw.
				case "DataProviderItemValues":
					Jalnora.Genexus.Common.Objects.DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					if (dataProvider != null)
					{
						eDBType dbType = GetDataType(Parent as BaseDesignerNode);
						value = GetFirstSDTItemByType(dataProvider, dbType);
					}
					break;
				case "DataProviderItemDescriptions":
					dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					if (dataProvider != null)
						value = GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return true;
		}

		/// <summary>
		/// Walks the output SDT's items in structure order and returns the name of the first leaf
		/// item of the given type. The order of fields in the SDT therefore decides the default,
		/// and null is returned when no leaf matches.
		/// </summary>
		private object GetFirstSDTItemByType(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, eDBType type)
		{
			foreach (SDTItem sdtItemNode in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
				if (sdtItemNode.IsLeafItem && sdtItemNode.Type == type)
					return sdtItemNode.Name;
			return null;
		}

		/// <summary>
		/// For an attribute node, returns the attribute's type. For a variable, returns the type of
		/// what it is based on, or UNDEFINED when it is based on nothing, so the
		/// DataProviderItemValues default then matches only UNDEFINED leaves. Other node kinds
		/// throw.
		/// </summary>
		private Jalnora.Genexus.Common.eDBType GetDataType(BaseDesignerNode node)
		{
			if (node is AttributeNode)
				return ((Jalnora.Genexus.Common.Objects.Attribute)((AttributeNode)node).Attribute.GetKBObject(FormDesignerPart.Model)).Type;
			else if (node is VariableNode)
			{
				VariableNode variable = (VariableNode)node;
				if (variable.BasedOn == null)
					return eDBType.UNDEFINED;
				Jalnora.Genexus.Common.ITypedObject typeObject = (Jalnora.Genexus.Common.ITypedObject) variable.BasedOn.GetTypedObject(FormDesignerPart.Model);
				return typeObject.Type;
			}
			else
				throw new WebPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
		}
		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// An iterator, so nothing runs until the caller enumerates it. It yields at most one
		/// variable: only for a dynamic combo or list box inside an AdvancedFilters ancestor, with
		/// a DataProvider source and a provider set.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if ((ControlType == LanviRaControlType_Enum.DynamicComboBoxType || ControlType == LanviRaControlType_Enum.DynamicListBoxType) &&
				this.GetParent<AdvancedFilters>() != null && DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider && DataProvider != null)
			{
				Jalnora.Genexus.Common.Objects.DataProvider dataProvider = DataProvider.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
				SDT outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
				Variable variable = new Variable(varPart);
				// A provider whose output is a collection gets a variable typed as the whole SDT.
				// Otherwise the variable is typed on the SDT level named by the root's
				// CollectionItemName.
				if (dataProvider.GetPropertyValue<bool>("OutputCollection"))
					CommonHelpers.DefineVariableOnSDT(variable, outputSDT);
				else
					CommonHelpers.DefineVariableOnSDTLevel(variable, outputSDT, outputSDT.SDTStructure.Root.CollectionItemName);
				yield return new FormVariable(variable, "DataProviderSdtItem");
			}
		}
		#endregion

		#region Miembros de BaseObject
		/// <summary>
		/// Returns a fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}

		#endregion
	}
}
