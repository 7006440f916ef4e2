/*
 * Defines a form-designer node that holds the control settings of a web panel attribute or
 * variable and turns them into generation properties. Each setting lives in the node's property
 * bag, read and written through GetPropertyValue and SetPropertyValue under a key equal to the
 * property name. GetControlInfoProperties picks one Set*ControlInfo helper by ControlType, and
 * that helper adds the keys for its control kind to a dictionary the caller passes in. The
 * designer calls IsVisibleProperty, IsValid and GetDefaultValue, each of which switches on a
 * property name and throws for names it does not handle. InternalValidateData checks the whole
 * node against the data provider's output SDT, and GetVariables can add a data provider item
 * variable for dynamic controls.
 */
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;
using LanviRa.Resources;
using Artech.Genexus.Common.CustomTypes;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Artech.Udm.Framework;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties ="ControlType")]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Internal, "DP_SDT_ITEM_{InternalName}", true)]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
	{
		#region Properties
		/// <summary>
		/// Drives most of the node: GetControlInfoProperties dispatches on it, and nearly every
		/// case in IsVisibleProperty and IsValid reads it from the property bag. Each
		/// Set*ControlInfo helper writes it under the key "ControlType" as its integer value,
		/// except the Switch helper, which writes the string "Switch".
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(Genexus.Common.Properties.ATT.ControlType_Enum.Edit)]
		[Description("")]
		[Category("Control Info")]
		public LanviRaControlType_Enum ControlType
		{
			get { return GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}



		/// <summary>
		/// Shown only for Edit controls. SetEditControlInfo writes it as an integer under
		/// "EditAutocomplete". Any value other than None makes SortDescriptions, CaseSensitive,
		/// SuggestMaxItems, FilterOperator and ItemValues visible for an Edit, and it also makes
		/// IsValid require ItemValues.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(Genexus.Common.Properties.ATT.Suggest_Enum.None)]
		[Category("Control Info")]
		public Genexus.Common.Properties.ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); }
		}


		/// <summary>
		/// Written under its own name by every helper except the Switch one, whatever the other
		/// settings are.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool NotifyContextChange
		{
			get { return GetPropertyValue<bool>("NotifyContextChange"); }
			set { SetPropertyValue("NotifyContextChange", value); }
		}


		/// <summary>
		/// Shown only for Edit, but the Edit helper and both dynamic helpers write it as an
		/// integer. For an Edit, the Descriptions value makes ItemDescriptions visible and
		/// required, and it brings the Edit into the data provider checks of InternalValidateData.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public Genexus.Common.Properties.ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}



		/// <summary>
		/// Shown only for dynamic combo and list boxes. The dynamic helpers write it as the text
		/// "Attributes" or "DataProvider", and any other value leaves the key out. Choosing
		/// DataProvider hides ItemValues and ItemDescriptions and shows DataProvider, Parameters
		/// and the two DataProvider* field names instead.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)]
		[Category("Control Info")]
		public Genexus.Common.Properties.ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// Reference to a data provider object. KBObjectReferenceToDataProvider resolves it against
		/// the form part's model. The output SDT of that data provider supplies the field names
		/// that are defaulted and checked for DataProviderItemValues and
		/// DataProviderItemDescriptions.
		/// </summary>
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}


		/// <summary>
		/// Only its Data is passed on, under "DataProviderParameters", and only by the dynamic
		/// helpers when the value is not null.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		[Category("Control Info")]
		public ObjectParametersType Parameters
		{
			get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { SetPropertyValue("Parameters", value); }
		}

		/// <summary>
		/// Passed on as "ControlItemValues" only when it is based on an attribute, and then as the
		/// name of the object its key resolves to in the model. GetDefaultValue supplies its
		/// default, copying the parent variable's attribute when the variable is based on one.
		/// </summary>
		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public BasedOnReference ItemValues
		{
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); }
		}



		/// <summary>
		/// Handled like ItemValues but written as "ControlItemDescription". For an Edit it is shown
		/// and required only when InputType is Descriptions. For dynamic controls it is shown and
		/// required only when the source is not a data provider.
		/// </summary>
		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		public BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue("ItemDescriptions", value); }
		}


		/// <summary>
		/// Name of a field in the data provider's output SDT, written as
		/// "DPItemValuesFieldSpecifier" when not null. Its default is the first leaf item whose
		/// type equals the parent attribute or variable type. InternalValidateData requires it to
		/// match a root item name, ignoring case.
		/// </summary>
		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Description("ItemValues")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[Category("Control Info")]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { SetPropertyValue("DataProviderItemValues", value); }
		}


		/// <summary>
		/// Works like DataProviderItemValues, with three differences: it is written as
		/// "DPItemDescriptionFieldSpecifier", its default is the first CHARACTER leaf, and
		/// validation requires a character, varchar or long varchar item.
		/// </summary>
		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Description("ItemDescriptions")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[Category("Control Info")]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		/// <summary>
		/// Written as "ControlSortDescription" by the Edit helper and both dynamic helpers. Shown
		/// for dynamic combo and list boxes, and for an Edit only when a suggest mode is set.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[DefaultValue(true)]
		[Category("Control Info")]
		public bool SortDescriptions 
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue("SortDescriptions", value); }
		}



		/// <summary>
		/// Written as an integer by the Edit helper and both dynamic helpers, although
		/// IsVisibleProperty shows it only for an Edit with a suggest mode.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		[Category("Control Info")]
		public Genexus.Common.Properties.ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<Genexus.Common.Properties.ATT.FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); }
		}


		/// <summary>
		/// Written by the Edit helper and the dynamic list box helper. The dynamic combo box helper
		/// leaves it out.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[Category("Control Info")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}


		/// <summary>
		/// Only the Edit helper writes it, under "MaxItems". Defaults to 5.
		/// </summary>
		[NodePropertyDefinition]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DefaultValue(5)]
		[Category("Control Info")]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}

		/// <summary>
		/// Written as "AddEmptyItem" by the combo box, list box, radio button and dynamic helpers.
		/// The static combo box, list box and radio button helpers add EmptyItemText only when this
		/// is true. The dynamic helpers always add the text.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[DefaultValue(false)]
		[Category("Control Info")]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}


		/// <summary>
		/// Shown only when EmptyItem is true and the control is one of the five item-list kinds.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[DefaultValue("GX_EmptyItemText")]
		[Category("Control Info")]
		public string EmptyItemText 
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}

		/// <summary>
		/// Used only by the check box helper, which skips it when null.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}


		/// <summary>
		/// Used by the Switch helper. This value and SwitchUncheckedValue are wrapped into one
		/// "WebUserControlProperties" block, and that key is not added when both are null or empty.
		/// </summary>
		[Description("Checked Value")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string SwitchCheckedValue
		{
			get { return GetPropertyValue<string>("SwitchCheckedValue"); }
			set { SetPropertyValue("SwitchCheckedValue", value); }
		}


		[Description("Unchecked Value")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string SwitchUncheckedValue
		{
			get { return GetPropertyValue<string>("SwitchUncheckedValue"); }
			set { SetPropertyValue("SwitchUncheckedValue", value); }
		}

		/// <summary>
		/// The check box helper writes it as "ControlCheckValue" even when empty. IsValid rejects a
		/// null or empty value only while ControlType is CheckBox.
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


		/// <summary>
		/// Counterpart of CheckedValue, written as "ControlUnCheckValue" and validated under the
		/// same rule.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }
		}

		/// <summary>
		/// The radio button helper writes it as an integer under "ControlDirection". Shown only for
		/// RadioButton.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[DefaultValue(Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Horizontal)]
		public Genexus.Common.Properties.ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<Genexus.Common.Properties.ATT.RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}


		/// <summary>
		/// Its Data is written as "ControlWhere". The Edit and dynamic list box helpers skip it
		/// when Data is blank after trimming. The dynamic combo box helper adds it whenever
		/// Conditions is not null.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[Category("Control Info")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		/// <summary>
		/// When not null, its Data is written as "ControlRestrictedBy" by the Edit helper and both
		/// dynamic helpers.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[Category("Control Info")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue("InstantiatedAttributes", value); }
		}

		/// <summary>
		/// Converted to a string through its TypeDescriptor converter and written as
		/// "ControlValues" by the combo box, list box and radio button helpers.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Adds the keys for the current control kind to the caller's dictionary. A ControlType
		/// value with no case adds nothing. Every helper uses Dictionary.Add, so the dictionary
		/// must not already hold any key the chosen helper writes, or Add throws ArgumentException.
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
		/// Example: SwitchCheckedValue "Y" with an empty SwitchUncheckedValue gives ControlType
		/// "Switch" and a WebUserControlProperties string. That string is "&lt;Properties&gt;",
		/// then the helper's output for CheckedValue and Y, then "&lt;/Properties&gt;". Unlike the
		/// other helpers, this one writes the control type as text and adds no NotifyContextChange.
		/// </summary>
		private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Switch");

			// With neither value set, only the control type is written, so no empty Properties
			// block is produced.
			if (String.IsNullOrEmpty(SwitchCheckedValue) && String.IsNullOrEmpty(SwitchUncheckedValue))
				return;

			StringBuilder properties_cdata = new StringBuilder();
			properties_cdata.Append("<Properties>");
			if (!String.IsNullOrEmpty(SwitchCheckedValue))
				properties_cdata.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("CheckedValue", SwitchCheckedValue));
			if (!String.IsNullOrEmpty(SwitchUncheckedValue))
				properties_cdata.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("UncheckedValue", SwitchUncheckedValue));
			properties_cdata.Append("</Properties>");

			properties.Add("WebUserControlProperties", properties_cdata.ToString());
		}

		/// <summary>
		/// Same keys and rules as SetComboBoxControlInfo. The two differ only in the ControlType
		/// value they write.
		/// </summary>
		private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("AddEmptyItem", EmptyItem);

			// EmptyItemText is written only when the empty item is enabled.
			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);

			properties.Add("NotifyContextChange", NotifyContextChange);

			// The string form comes from whatever TypeConverter TypeDescriptor finds for the
			// runtime type of Values.
			if (Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
		}

		/// <summary>
		/// Writes the fullest key set: source selection, data provider fields, attribute-based item
		/// values and descriptions, filters, sorting, case sensitivity and the empty item.
		/// Attribute inputs and data provider inputs are each added whenever they are set, whatever
		/// DataSourceFrom holds, so a node that switched source can carry keys for both.
		/// </summary>
		private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);

			// Only the two known sources map to text. Any other value leaves "DataSourceFrom" out
			// of the dictionary.
			if (DataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");

			if (DataProvider != null)
				properties.Add("DataProvider", DataProvider);

			if (Parameters != null)
				properties.Add("DataProviderParameters", Parameters.Data);

			// Only attribute-based references are resolved. KBObject.Get looks up the key in the
			// form part's model, and the found object's Name is written.
			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey).Name);

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);

			// Blank or whitespace-only conditions are skipped, so no empty "ControlWhere" entry is
			// written.
			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data.Trim()))
				properties.Add("ControlWhere", Conditions.Data);

			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

			if (DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);

			if (DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);

			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
			// Unlike the static list helpers, this one writes EmptyItemText even when EmptyItem is
			// false.
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", this.NotifyContextChange);

		}

		/// <summary>
		/// Mirrors SetDynamicListBoxControlInfo with two differences: CaseSensitive is not written,
		/// and Conditions is added whenever it is not null, even when blank.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);

			if (DataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");

			if (DataProvider != null)
				properties.Add("DataProvider", DataProvider);

			if (Parameters != null)
				properties.Add("DataProviderParameters", Parameters.Data);

			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey).Name);

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);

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
            properties.Add("NotifyContextChange", this.NotifyContextChange);

        }

		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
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
		/// CheckedValue and UncheckValue are added as stored, null included. Empty values for check
		/// boxes are rejected in IsValid, not here.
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
		/// Writes Values, direction and the empty item. EmptyItemText is added only when EmptyItem
		/// is true, as in the static combo box and list box helpers.
		/// </summary>
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);

			if (Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));

			properties.Add("ControlDirection", (int)RadioDirection);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
			properties.Add("AddEmptyItem", EmptyItem);

			if(EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);
		}

		/// <summary>
		/// Writes the suggest settings and the attribute-based item sources. Values, data provider
		/// keys and empty item keys do not apply to an Edit and are not written.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("EditAutocomplete", (int)Suggest);
			properties.Add("InputType", (int)InputType);

			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey).Name);

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);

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

		/// <summary>
		/// Decides whether the named property is shown, reading the other settings from propertyBag
		/// and not from the node. Any property name without a case throws
		/// WebPanelDesignerException, formatted with the property name and this node's Path.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			ATT.ControlType_Enum controlType;
			switch (propertyName)
			{
				// Always shown for dynamic combo and list boxes. For any other kind it is shown
				// only for an Edit whose Suggest is not None. For example, an Edit with Suggest
				// None hides it.
				case "SortDescriptions":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
						return true;
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit
						&& propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None;

				// The four data provider inputs appear only for dynamic controls whose source is
				// DataProvider. For example, a DynamicComboBox with an Attributes source hides all
				// four.
				case "Parameters":
				case "DataProvider":
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					return (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
						&& propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider;

				// The empty item applies to the five item-list kinds. Edit, CheckBox and Switch
				// never show it.
				case "EmptyItem":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					return controlType == ATT.ControlType_Enum.DynamicComboBox
						|| controlType == ATT.ControlType_Enum.DynamicListBox
						|| controlType == ATT.ControlType_Enum.ComboBox
						|| controlType == ATT.ControlType_Enum.ListBox
						|| controlType == ATT.ControlType_Enum.RadioButton;

				// Hidden whenever EmptyItem is false, even for a list kind; otherwise the same
				// kind test as EmptyItem applies.
				case "EmptyItemText":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
						return false;
					return controlType == ATT.ControlType_Enum.DynamicComboBox
						|| controlType == ATT.ControlType_Enum.DynamicListBox
						|| controlType == ATT.ControlType_Enum.ComboBox
						|| controlType == ATT.ControlType_Enum.ListBox
						|| controlType == ATT.ControlType_Enum.RadioButton;

				case "RadioDirection":
					return propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.RadioButton;

				case "CheckedValue":
				case "ControlTitle":
				case "UncheckValue":
					return propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.CheckBox;

                // Switch is read through LanviRaControlType_Enum, the type the ControlType
                // property is declared with.
                case "SwitchCheckedValue":
                case "SwitchUncheckedValue":
                    return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch;

				case "Suggest":
				case "InputType":
					return propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit;

				// Dynamic controls show conditions only with an Attributes source. An Edit shows
				// them when a suggest mode is set or InputType is Descriptions. Every other kind
				// hides them.
				case "Conditions":
				case "InstantiatedAttributes":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if ((controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
						&& DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
						return true;
					if (controlType != ATT.ControlType_Enum.Edit)
						return false;
					return Suggest != ATT.Suggest_Enum.None || InputType == ATT.InputType_Enum.Descriptions;

				// These three suggest tuning settings apply only to an Edit with a suggest mode.
				case "CaseSensitive":
				case "SuggestMaxItems":
				case "FilterOperator":
					return propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit
						&& propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.None;

				// Only static item lists take fixed Values. Dynamic kinds get their items from
				// attributes or a data provider instead.
				case "Values":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					return controlType == ATT.ControlType_Enum.ComboBox
						|| controlType == ATT.ControlType_Enum.ListBox
						|| controlType == ATT.ControlType_Enum.RadioButton;

				// Example: an Edit with Suggest None and InputType Descriptions shows ItemValues.
				// A DynamicListBox with a DataProvider source hides it. A ComboBox never shows it.
				case "ItemValues":
				{
					ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (controlType == ATT.ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None
							|| propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
					if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
						return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
					return false;
				}

				// For an Edit, a suggest mode alone is not enough; ItemDescriptions appears only
				// with Descriptions input.
				case "ItemDescriptions":
				{
					ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (controlType == ATT.ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
					if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
						return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
					return false;
				}

				case "DataSourceFrom":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					return controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox;

				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Checks a candidate value for the named property against the other settings in
		/// propertyBag. A property that does not apply to the current control kind or source is
		/// always valid. Unknown names throw WebPanelDesignerException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			ATT.ControlType_Enum controlType;
			ATT.DataSourceFrom_Enum dataSourceFrom;

			switch (propertyName)
			{
				// Only check boxes need both values; for any other kind, empty values are
				// accepted. A value that is not a string counts as empty, because the as cast
				// yields null.
				case "CheckedValue":
				case "UncheckValue":
					if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") != ATT.ControlType_Enum.CheckBox)
						return true;
					return !string.IsNullOrEmpty(value as string);

				// Example: an Edit with a suggest mode needs a non-null value. An Edit without a
				// suggest mode needs one only with Descriptions input. A dynamic control with a
				// DataProvider source accepts null.
				case "ItemValues":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType == ATT.ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None)
							return value != null;
						if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") != ATT.InputType_Enum.Descriptions)
							return true;
						return value != null;
					}
					if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
						return dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider || value != null;
					return true;

				case "ItemDescriptions":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType == ATT.ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") != ATT.InputType_Enum.Descriptions || value != null;
					if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
						return dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider || value != null;
					return true;

				// A data provider field name is checked only when the source is DataProvider and a
				// value is given. Otherwise the value passes, null included.
				case "DataProviderItemValues":
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider || value == null)
						return true;
					// If the DataProvider reference does not resolve, SDTDataProviderContainsItem
					// returns true. That problem is reported by InternalValidateData as an empty
					// data provider.
					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")),
						value, false);

				case "DataProviderItemDescriptions":
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider || value == null)
						return true;
					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")),
						value, true);

				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}

		/// <summary>
		/// Collects every problem into output, each positioned at this node, instead of stopping at
		/// the first one. Returns false if any error was added.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool returnvalue = true;

            // A Switch requires the generator of the root web form to be ResponsiveWebDesign.
            if (ControlType == ControlInfoNode.LanviRaControlType_Enum.Switch)
            {
				WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
				if (webFormNode.WebFormGenerator != WebFormGenerators_Enum.ResponsiveWebDesign)
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
					returnvalue = false;
				}
            }

			// The data provider checks apply to dynamic combo and list boxes and to an Edit with
			// Descriptions input, and only when DataSourceFrom is DataProvider.
			if (ControlType == ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox
				|| ControlType == ControlInfoNode.LanviRaControlType_Enum.DynamicListBox
				|| (ControlType == ControlInfoNode.LanviRaControlType_Enum.Edit && InputType == ATT.InputType_Enum.Descriptions))
			{
				if (DataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
				{
					if (DataProvider == null || KBObjectReferenceToDataProvider(DataProvider) == null)
					{
						output.Add(new OutputError(LanviRa.Resources.Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
						returnvalue = false;
					}
					else
					{
						// The reference resolved in the check above, so dp is set here. OutputSDT
						// is resolved in dp's own model, and the null-conditional yields null when
						// that reference is unset.
						DataProvider dp = DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
						SDT outputSdt = dp.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(dp.Model) as SDT;
						if (outputSdt == null)
						{
							output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.DataProviderOutputSDTNotFound, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
							returnvalue = false;
						}
						else
                        {
							// The values field and the description field are checked
							// independently, so both errors can be reported together. Names match
							// root items ignoring case; for example, "customerid" matches an item
							// named CustomerId.
							string dpItemValue = DataProviderItemValues;
							if (String.IsNullOrEmpty(dpItemValue))
							{
								output.Add(new OutputError(LanviRa.Resources.Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
								returnvalue = false;
							}
							else if (!(outputSdt.SDTStructure.Root.Items
								.FirstOrDefault(i => i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
							{
								output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FieldNotFoundInDataProvider, dpItemValue, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
								returnvalue = false;
							}

							string dpItemDescription = DataProviderItemDescriptions;
							if (String.IsNullOrEmpty(dpItemDescription))
							{
								output.Add(new OutputError(LanviRa.Resources.Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
								returnvalue = false;
							}
							else
							{
								SDTItem itemDesc = outputSdt.SDTStructure.Root.Items
									.FirstOrDefault(i => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;

								if (itemDesc == null)
								{
									output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FieldNotFoundInDataProvider, dpItemDescription, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
									returnvalue = false;
								}
								else if (itemDesc.Type != eDBType.CHARACTER && itemDesc.Type != eDBType.VARCHAR && itemDesc.Type != eDBType.LONGVARCHAR)
								{
									output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new FormDesignerPosition(this)));
									returnvalue = false;
								}
							}
						}
					}
				}
			}

			return returnvalue;
		}

		/// <summary>
		/// A missing data provider counts as a match, so IsValid does not flag it. Otherwise the
		/// output SDT must resolve and its root's GetItem must find the string form of the value.
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
				return true;

			KBObjectReference sdtRef = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");
			SDT outputSdt = sdtRef == null ? null : sdtRef.GetKBObject(this.FormDesignerPart.Model) as SDT;
			return outputSdt != null && outputSdt.SDTStructure.Root.GetItem(value.ToString()) != null;
		}

		/// <summary>
		/// Returns null for a null reference or for an object that is not a DataProvider.
		/// </summary>
		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
				return null;

			return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
		}

		/// <summary>
		/// Resolves the typed object behind the parent node, looked up in the form part's model.
		/// For a variable parent it is the object the variable is based on; for an attribute node
		/// it is the attribute. Returns null when the parent has nothing set, and throws for any
		/// other parent type.
		/// </summary>
		public Genexus.Common.ITypedObject GetTypedObject()
		{
			if (this.Parent is VariableNode)
			{
				if ((this.Parent as VariableNode).BasedOn != null)
				{
					return KBObject.Get(this.FormDesignerPart.Model, (this.Parent as VariableNode).BasedOn.ObjKey) as ITypedObject;
				}
				return null;
			}
			else if (this.Parent is AttributeNode)
			{
				if ((this.Parent as AttributeNode).Attribute != null)
				{
					return (this.Parent as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as ITypedObject;
				}
				return null;
			}
			throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

		/// <summary>
		/// Supplies defaults for three properties and returns true for each of them, even when
		/// value ends up null because no default can be derived. Any other name throws
		/// WebPanelDesignerException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			DataProvider dataProvider = null;
			switch (propertyName)
			{
				// A parent variable based on an attribute gets ItemValues as a new reference to
				// the same attribute key. Every other parent gets null.
				case "ItemValues":
					if (this.Parent is VariableNode)
					{
						VariableNode var = this.Parent as VariableNode;
						if (var.IsBasedOnAttribute())
						{
							value = new BasedOnReference(var.BasedOn.ObjKey);
							return true;
						}
					}
					value = null;
					return true;
				// Picks the first leaf item whose type equals the parent's data type. Example: a
				// NUMERIC parent attribute with leaves Id (NUMERIC) and Name (CHARACTER) gives
				// "Id", and the descriptions default below gives "Name". The parent must be a
				// BaseDesignerNode for the cast to succeed.
				case "DataProviderItemValues":
					dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					if (dataProvider != null)
					{
						eDBType type = GetDataType((BaseDesignerNode)this.Parent);
						value = GetFirstSDTItemByType(dataProvider, type);
					}
					return true;
                case "DataProviderItemDescriptions":
                    dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
                    if (dataProvider != null)
                        value = GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
                    return true;
            }

			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Walks the output SDT root's items in GetItems order and returns the name of the first
		/// leaf whose type equals the given type exactly, or null if there is none. Requires
		/// OutputSDT to be set and to resolve to an SDT.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
		{
			foreach (SDTItem item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
			{
				if (item.IsLeafItem)
					if (item.Type == type)
						return item.Name;
			}
			return null;
		}


		/// <summary>
		/// An attribute node gives its attribute's type. A variable with BasedOn gives the typed
		/// object's type. A variable without BasedOn falls back to NUMERIC. Any other node throws.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
		{
			if (node is AttributeNode)
			{
				return ((node as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute).Type;
			}
			if (!(node is VariableNode))
				throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECErrorInGetNodeDataType);

			VariableNode var = node as VariableNode;
			if (var.BasedOn != null)
			{
				return (var.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as ITypedObject).Type;
			}
			else
				return eDBType.NUMERIC;
		}
		#endregion

		#region IVariablesGenerator


		/// <summary>
		/// Yields at most one variable, registered as "DataProviderSdtItem", the entry the class's
		/// VariableDef attribute names DP_SDT_ITEM_{InternalName}. The variable is produced only
		/// for a dynamic combo or list box with a data provider source, and only when
		/// GetParent&lt;AdvancedFilters&gt;() finds an AdvancedFilters parent. As an iterator, the
		/// method does nothing until it is enumerated.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			ControlInfoNode node = this;
			if (node.ControlType == LanviRaControlType_Enum.DynamicComboBox || node.ControlType == LanviRaControlType_Enum.DynamicListBox)
			{
				if (node.GetParent<AdvancedFilters>() != null && node.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				{
					SDT sdt = node.DataProvider.GetKBObject(node.FormDesignerPart.Model).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(node.FormDesignerPart.Model) as SDT;
					bool outputCollection = (node.DataProvider.GetKBObject(node.FormDesignerPart.Model)).GetPropertyValue<bool>("OutputCollection");
					Variable var = new Variable(varPart);
					// A collection output defines the variable on the whole SDT. Otherwise the
					// variable is defined on the SDT level named by the root's CollectionItemName.
					if (outputCollection)
						CommonHelpers.DefineVariableOnSDT(var, sdt);
					else
						CommonHelpers.DefineVariableOnSDTLevel(var, sdt, (string)sdt.SDTStructure.Root.CollectionItemName);

					yield return new FormVariable(var, "DataProviderSdtItem");
				}
			}
		}

		#endregion

		#region CommandSource
		/// <summary>
		/// Returns a fixed help page id for this node.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}

		#endregion
	}
}
