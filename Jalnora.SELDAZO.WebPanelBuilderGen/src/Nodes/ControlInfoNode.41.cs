/*
 * Holds the settings that describe how a form element is presented, such as edit, check box,
 * combo, list box, radio button or switch, and turns them into output for the generator. Every
 * setting is stored in the node's property bag under a string key. GetControlInfoProperties
 * branches on ControlType to one helper per control kind, and each helper copies the relevant
 * settings into a shared dictionary under output keys. IsVisibleProperty, IsValid and
 * GetDefaultValue answer per property name by reading ControlType, Suggest, InputType,
 * DataSourceFrom and DataProvider, and GetDefaultValue also reads the parent node and the data
 * provider's output SDT. InternalValidateData and GetVariables act on the node's own stored
 * values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using ATT = Jalnora.Genexus.Common.Properties.ATT;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Helpers.Structure;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The variable name "DataProviderSdtItem" declared here is the same name GetVariables passes
	/// to FormVariable, so the two must change together.
	/// </summary>
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Private, "DP_SDT_ITEM_{InternalName}", true)]
	public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
	{
		#region Properties

		/// <summary>
		/// ControlType selects the helper in GetControlInfoProperties and feeds nearly every
		/// visibility and validity decision below; its declared default is the Edit member.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[DefaultValue(ATT.ControlType_Enum.Edit)]
		[Description("")]
		public LanviRaControlType_Enum ControlType
		{
			// Every property reads and writes the property bag under a key equal to its own name,
			// and IsVisibleProperty, IsValid and GetDefaultValue switch on those same strings, so
			// renaming a property means renaming its case there too.
			get { return GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// Only Edit shows this; a value other than None makes SuggestMaxItems, CaseSensitive,
		/// FilterOperator and SortDescriptions visible and makes ItemValues required.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[DefaultValue(ATT.Suggest_Enum.None)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); }
		}

		/// <summary>
		/// Every per-type helper except the Switch one writes this flag.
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
		/// For Edit, the Descriptions value shows ItemDescriptions and makes it required, and it
		/// also brings the control into the data provider checks of InternalValidateData.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// Visible only for DynamicComboBox and DynamicListBox; the dynamic helpers write a
		/// "DataSourceFrom" key only for the Attributes and DataProvider values, and any other
		/// value writes no key.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
		public ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { SetPropertyValue("DataSourceFrom", value); }
		}

        /// <summary>
        /// Shown when a dynamic control takes its items from a data provider; InternalValidateData
        /// reports an error when it is null in that case, and GetVariables dereferences it without
        /// a null check.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

		/// <summary>
		/// Written as "DataProviderParameters" by both dynamic helpers whenever it is non-null,
		/// whatever the data source.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		public ObjectParametersType Parameters
		{
			get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { SetPropertyValue("Parameters", value); }
		}

        /// <summary>
        /// Its default comes from GetDefaultValue, which copies the parent variable's attribute
        /// reference, and IsValid requires a non-null value wherever IsVisibleProperty shows it.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public BasedOnReference ItemValues
        {
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); }
        }

		/// <summary>
		/// For Edit this is only visible and required with InputType Descriptions; Suggest alone is
		/// not enough, unlike ItemValues.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		public BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Holds the name of a field in the data provider's output SDT; the default is the first
		/// leaf item whose type equals the parent node's data type.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Description("ItemValues")]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// The default is the first CHARACTER leaf item of the output SDT, and InternalValidateData
		/// rejects fields that are not CHARACTER, VARCHAR or LONGVARCHAR.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Description("ItemDescriptions")]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		/// <summary>
		/// Written under the key "ControlSortDescription" by the Edit and both dynamic helpers.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue("SortDescriptions", value); }
		}

		/// <summary>
		/// The Edit and both dynamic helpers write this whatever the Suggest value, although it is
		/// only visible for Edit with suggest on.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		public ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); }
		}

		/// <summary>
		/// Written by the Edit and DynamicListBox helpers but not by the DynamicComboBox helper.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}

		/// <summary>
		/// Only the Edit helper writes this, under the key "MaxItems".
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[DefaultValue(5)]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}

		/// <summary>
		/// Combo, list and radio helpers write it as "AddEmptyItem"; IsVisibleProperty shows it for
		/// those five control kinds.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(false)]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// The dynamic helpers write this text even when EmptyItem is false, while the ComboBox,
		/// ListBox and RadioButton helpers write it only when EmptyItem is true.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[DefaultValue("GX_EmptyItemText")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}

		/// <summary>
		/// Only the CheckBox helper emits this, and only when it is non-null.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }

		}

		/// <summary>
		/// The switch helper folds this and SwitchUncheckedValue into one
		/// "WebUserControlProperties" string instead of writing them as separate keys.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Description("Checked Value")]
		public string SwitchCheckedValue
		{
			get { return GetPropertyValue<string>("SwitchCheckedValue"); }
			set { SetPropertyValue("SwitchCheckedValue", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Description("Unchecked Value")]
		public string SwitchUncheckedValue
		{
			get { return GetPropertyValue<string>("SwitchUncheckedValue"); }
			set { SetPropertyValue("SwitchUncheckedValue", value); }
		}

		/// <summary>
		/// IsValid requires a non-empty string here for CheckBox; the CheckBox helper writes it as
		/// "ControlCheckValue" even when null.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue("CheckedValue", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }

		}

		/// <summary>
		/// Written as "ControlDirection" by the RadioButton helper only.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[DefaultValue(SDTITEM.RadioDirection_Enum.Horizontal)]
        [BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}

		/// <summary>
		/// Written as "ControlWhere"; the Edit and DynamicListBox helpers skip it when its text is
		/// only whitespace, while the DynamicComboBox helper writes it whenever it is non-null.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		/// <summary>
		/// Written as "ControlRestrictedBy" by the Edit and both dynamic helpers whenever it is
		/// non-null.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue("InstantiatedAttributes", value); }
		}

		/// <summary>
		/// Turned into a single string through the TypeDescriptor converter for the value's type
		/// before it is stored as "ControlValues".
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); }
		}

		#endregion // Properties

		#region Internal Members

		/// <summary>
		/// Fills the caller's dictionary with the keys for the current control kind; a kind with no
		/// case adds nothing. Every helper uses Dictionary.Add, so a dictionary that already holds
		/// a key such as "ControlType" makes the call throw ArgumentException. The helpers never
		/// reassign the ref parameter, so they always fill the caller's own dictionary.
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
        /// Writes the literal string "Switch" as ControlType, where the other helpers store the
        /// enum value. When both switch values are empty, no "WebUserControlProperties" key is
        /// added at all.
        /// </summary>
        private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", "Switch");
            if (!String.IsNullOrEmpty(SwitchCheckedValue) || !String.IsNullOrEmpty(SwitchUncheckedValue))
            {
                // Each non-empty value adds one fragment, so a switch with only a checked value
                // yields "<Properties>", that single fragment and then "</Properties>".
                StringBuilder customProperty = new StringBuilder();
                customProperty.Append("<Properties>");
                if (!String.IsNullOrEmpty(SwitchCheckedValue))
                {
                    customProperty.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("CheckedValue", SwitchCheckedValue));
                }
                if (!String.IsNullOrEmpty(SwitchUncheckedValue))
                {
                    customProperty.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("UncheckedValue", SwitchUncheckedValue));

                }
                customProperty.Append("</Properties>");
                properties.Add("WebUserControlProperties", customProperty.ToString());
            }
        }

		/// <summary>
		/// Writes the same keys, in the same order, as SetComboBoxControlInfo.
		/// </summary>
		private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", ControlType);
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
        /// Covers both data sources in one pass: every attribute-side and data-provider-side
        /// setting is written when non-null, whichever DataSourceFrom is chosen.
        /// </summary>
        private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", ControlType);
			properties.Add("InputType", InputType);
			if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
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
			// An attribute-based reference is stored as the referenced object's Name, looked up by
			// key in the form's model; a reference based on anything else is left out.
			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			}
			// Whitespace-only conditions are dropped here, so "   " yields no "ControlWhere" key.
			if (Conditions != null && !String.IsNullOrEmpty(Conditions.Data.Trim()))
			{
				properties.Add("ControlWhere", Conditions.Data);
			}
			if (InstantiatedAttributes != null)
			{
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			}
			// The checks here are for null only, so an empty string is still written as the field
			// specifier.
			if (DataProviderItemValues != null)
			{
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			}
			if (DataProviderItemDescriptions != null)
			{
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
			}
			properties.Add("FilterOperator", FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("AddEmptyItem", EmptyItem);
			// Unlike the static list helpers, the text is written whether or not EmptyItem is set.
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

        
		/// <summary>
		/// Matches the DynamicListBox helper except that it omits CaseSensitive, writes Conditions
		/// without the whitespace check and writes the field specifiers before the conditions.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", ControlType);
			properties.Add("InputType", InputType);
			if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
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
			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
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
			properties.Add("FilterOperator", FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// Static combo items come from Values; no data source or attribute settings are written.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", ControlType);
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
        /// The check and uncheck values are written even when null; only the title is conditional.
        /// </summary>
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
			properties.Add("ControlType", ControlType);
			if (ControlTitle != null)
			{
				properties.Add("ControlTitle", ControlTitle);
			}
			properties.Add("ControlCheckValue", CheckedValue);
			properties.Add("ControlUnCheckValue", UncheckValue);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// EmptyItemText follows EmptyItem, while "AddEmptyItem" is always written.
		/// </summary>
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", ControlType);
			if (Values != null)
			{
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}
			properties.Add("ControlDirection", RadioDirection);
			properties.Add("NotifyContextChange", NotifyContextChange);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
		}

        /// <summary>
        /// Suggest is stored under the key "EditAutocomplete", and the suggest settings are written
        /// even when Suggest is None.
        /// </summary>
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
			properties.Add("ControlType", ControlType);
			properties.Add("EditAutocomplete", Suggest);
			properties.Add("InputType", InputType);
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
			properties.Add("FilterOperator", FilterOperator);
			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("NotifyContextChange", NotifyContextChange);
        }
        #endregion // Internal Members

        /// <summary>
        /// Overrides the base node's help page id with a fixed value.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }

        /// <summary>
        /// Answers from the candidate values in propertyBag rather than from this node, so the
        /// result follows the bag being edited. The Conditions and InstantiatedAttributes case is
        /// the exception: it reads DataSourceFrom, Suggest and InputType from this node's own
        /// stored values.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            ATT.ControlType_Enum controlType;
            ATT.DataSourceFrom_Enum dataSourceFrom;
            switch (propertyName)
            {
                case "DataSourceFrom":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    return controlType == ATT.ControlType_Enum.DynamicComboBox ||
                        controlType == ATT.ControlType_Enum.DynamicListBox;
                case "DataProvider":
                case "Parameters":
                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    return (controlType == ATT.ControlType_Enum.DynamicComboBox ||
                        controlType == ATT.ControlType_Enum.DynamicListBox)
                        && dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider;
                // For example, a DynamicComboBox with DataSourceFrom set to DataProvider hides
                // ItemValues, and the DataProviderItemValues case above shows the data provider
                // field instead.
                case "ItemValues":
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    if (controlType == ATT.ControlType_Enum.Edit)
                    {
                        return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None ||
                            propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
                    }
                    return (controlType == ATT.ControlType_Enum.DynamicComboBox ||
                        controlType == ATT.ControlType_Enum.DynamicListBox)
                        && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
                case "ItemDescriptions":
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    if (controlType == ATT.ControlType_Enum.Edit)
                    {
                        return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
                    }
                    return (controlType == ATT.ControlType_Enum.DynamicComboBox ||
                        controlType == ATT.ControlType_Enum.DynamicListBox)
                        && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
                // Only static item controls show a value list; dynamic ones take items from
                // attributes or a data provider.
                case "Values":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    return controlType == ATT.ControlType_Enum.ComboBox ||
                        controlType == ATT.ControlType_Enum.ListBox ||
                        controlType == ATT.ControlType_Enum.RadioButton;
                case "CheckedValue":
                case "UncheckValue":
                case "ControlTitle":
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.CheckBox;
                case "SwitchCheckedValue":
                case "SwitchUncheckedValue":
                    // Switch is compared through LanviRaControlType_Enum, while the other
                    // cases compare the same ControlType value through ATT.ControlType_Enum.
                    return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch;
                case "RadioDirection":
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.RadioButton;
                case "EmptyItem":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    return controlType == ATT.ControlType_Enum.DynamicComboBox ||
                        controlType == ATT.ControlType_Enum.DynamicListBox ||
                        controlType == ATT.ControlType_Enum.ComboBox ||
                        controlType == ATT.ControlType_Enum.ListBox ||
                        controlType == ATT.ControlType_Enum.RadioButton;
                // Needs both conditions, so EmptyItemText stays hidden for a ComboBox until
                // EmptyItem is turned on.
                case "EmptyItemText":
                    ATT.ControlType_Enum cardinallity = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    return propertyBag.GetPropertyValue<bool>("EmptyItem")
                        && (cardinallity == ATT.ControlType_Enum.DynamicComboBox
                        || cardinallity == ATT.ControlType_Enum.DynamicListBox
                        || cardinallity == ATT.ControlType_Enum.ComboBox
                        || cardinallity == ATT.ControlType_Enum.ListBox
                        || cardinallity == ATT.ControlType_Enum.RadioButton);
                case "SuggestMaxItems":
                case "CaseSensitive":
                case "FilterOperator":
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit
                        && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None;
                case "Suggest":
                case "InputType":
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit;
                // Shown for both dynamic kinds whatever their source, and for Edit only when
                // suggest is on.
                case "SortDescriptions":
                    return (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.DynamicComboBox ||
                        propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.DynamicListBox ||
                        (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit &&
                        propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None));
                // A dynamic control shows these only when its source is Attributes; an Edit shows
                // them when suggest is on or the input type is Descriptions.
                case "InstantiatedAttributes":
                case "Conditions":
                    cardinallity = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    if ((cardinallity == ATT.ControlType_Enum.DynamicComboBox ||
                        cardinallity == ATT.ControlType_Enum.DynamicListBox) &&
                        DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
                    {
                        return true;
                    }
                    if (cardinallity == ATT.ControlType_Enum.Edit)
                    {
                        return Suggest != ATT.Suggest_Enum.None || InputType == ATT.InputType_Enum.Descriptions;
                    }
                    return false;
                // Any property with a visible resolver attribute needs a case here; a missing case
                // throws when the designer asks about it, and the message carries the property
                // name and this node's Path.
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        /// <summary>
        /// value is the proposed value for propertyName, while the other settings come from
        /// propertyBag. Each case returns true wherever its rule does not apply.
        /// </summary>
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            ATT.ControlType_Enum cardinallity;
            ATT.DataSourceFrom_Enum dataSourceFrom;
            switch (propertyName)
            {
                case "CheckedValue":
                case "UncheckValue":
                    if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.CheckBox)
                    {
                        return !String.IsNullOrEmpty(value as string);
                    }
                    return true;
                // A null field name is accepted here; InternalValidateData reports the empty field
                // later. A missing data provider also passes, because SDTDataProviderContainsItem
                // returns true for null.
                case "DataProviderItemValues":
                    if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider)
                    {
                        if (value == null)
                        {
                            return true;
                        }
                        else
                        {
                            return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
                        }
                    }
                    return true;
                case "DataProviderItemDescriptions":
                    if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider)
                    {
                        if (value == null)
                        {
                            return true;
                        }
                        else
                        {
                            return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
                        }
                    }
                    return true;
                // Requires a non-null reference in exactly the cases where IsVisibleProperty shows
                // ItemValues.
                case "ItemValues":
                    cardinallity = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    if (cardinallity == ATT.ControlType_Enum.Edit)
                    {
                        if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None ||
                            propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                            return value != null;
                        return true;
                    }
                    if ((cardinallity == ATT.ControlType_Enum.DynamicComboBox ||
                        cardinallity == ATT.ControlType_Enum.DynamicListBox)
                        && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
                        return value != null;
                    return true;
                case "ItemDescriptions":
                    cardinallity = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    if (cardinallity == ATT.ControlType_Enum.Edit)
                    {
                        if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                            return value != null;
                        return true;
                    }
                    if ((cardinallity == ATT.ControlType_Enum.DynamicComboBox ||
                        cardinallity == ATT.ControlType_Enum.DynamicListBox)
                        && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
                        return value != null;
                    return true;
                // Asking about a property without a validity rule throws instead of passing it.
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
            }
        }

        /// <summary>
        /// Checks run one after another and each failure adds its own error, so one call can report
        /// several problems; the result is false when any check failed.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool result = true;
            if (ControlType == LanviRaControlType_Enum.Switch)
            {
                // Switch is refused when the web form generator is SELDAZO. The root element is
                // cast to WebFormNode, so this check assumes the form root is always a
                // WebFormNode.
                if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SELDAZO)
                {
                    result = false;
                    output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                }
            }
            // For an Edit with InputType Descriptions, the stored DataSourceFrom still decides
            // whether the data provider checks run, even though IsVisibleProperty hides
            // DataSourceFrom for Edit.
            if (ControlType == LanviRaControlType_Enum.DynamicComboBox ||
                ControlType == LanviRaControlType_Enum.DynamicListBox ||
                (ControlType == LanviRaControlType_Enum.Edit && InputType == ATT.InputType_Enum.Descriptions))
            {
                if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
                {
                    if (DataProvider == null)
                    {
                        result = false;
                        output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    }
                    else
                    {
                        DataProvider dataProvider = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;

                        // The items are checked against the SDT named by the data provider's
                        // OutputSDT property, resolved in the data provider's own model.
                        SDT sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dataProvider.Model) as SDT;

                        if (sdt == null)
                        {
                            result = false;
                            output.Add(new OutputError(String.Format(Messages.DataProviderOutputSDTNotFound, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                        }
                        else
                        {
                            string dpItemValue = DataProviderItemValues;
                            if (String.IsNullOrEmpty(dpItemValue))
                            {
                                result = false;
                                output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
                            }
                            else if (!(sdt.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is Jalnora.Genexus.Common.Parts.SDT.SDTItem))
                            {
                                result = false;
                                output.Add(new OutputError(String.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                            }
                            // The description check runs even when the value check failed, so both
                            // errors can be reported together.
                            string dpItemDescription = DataProviderItemDescriptions;
                            if (String.IsNullOrEmpty(dpItemDescription))
                            {
                                result = false;
                                output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
                            }
                            else
                            {
                                Jalnora.Genexus.Common.Parts.SDT.SDTItem item = sdt.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as Jalnora.Genexus.Common.Parts.SDT.SDTItem;
                                if (item == null)
                                {
                                    result = false;
                                    output.Add(new OutputError(String.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                                }
                                else if (item.Type != eDBType.CHARACTER && item.Type != eDBType.LONGVARCHAR && item.Type != eDBType.VARCHAR)
                                {
                                    result = false;
                                    output.Add(new OutputError(String.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new FormDesignerPosition(this)));
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// A null data provider counts as containing the item. Otherwise the result is true only
        /// when the output SDT resolves and its root finds an item named by value.ToString().
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
                return true;

            SDT sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
            return sdt != null && sdt.SDTStructure.Root.GetItem(value.ToString()) != null;
        }

        /// <summary>
        /// Returns null both for a null reference and for a reference whose object is not a
        /// DataProvider.
        /// </summary>
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            if (objectReference == null)
                return null;

            return objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
        }
        #region IGetTypedObject Members

        /// <summary>
        /// Type information comes from the parent: the object a variable is based on, or the
        /// attribute an attribute node points at. It returns null when that link is unset and
        /// throws for any other parent.
        /// </summary>
        public ITypedObject GetTypedObject()
        {
            if (this.Parent is VariableNode)
            {
                if ((Parent as VariableNode).BasedOn != null)
                {
                    return KBObject.Get(FormDesignerPart.Model, (Parent as VariableNode).BasedOn.ObjKey) as ITypedObject;
                }
                return null;
            }
            else if (this.Parent is AttributeNode)
            {
                if ((Parent as AttributeNode).Attribute != null)
                {
                    return (Parent as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject;
                }
                return null;
            }
            else
            {
                throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
            }
        }

        #endregion
        /// <summary>
        /// Always returns true; the out value may still be null, for example when no data provider
        /// is set or no SDT item matches.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            Jalnora.Genexus.Common.Objects.DataProvider dataProvider;
            switch (propertyName)
            {
                case "DataProviderItemDescriptions":
                    dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    value = null;
                    if (dataProvider != null)
                    {
                        value = GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
                    }
                    break;
                case "DataProviderItemValues":
                    dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    value = null;
                    if (dataProvider != null)
                    {
                        // The type to match comes from the parent node; for a variable based on
                        // nothing, GetDataType gives NUMERIC, so the first numeric leaf item is
                        // picked.
                        value = GetFirstSDTItemByType(dataProvider, GetDataType(Parent as BaseDesignerNode));
                    }
                    break;
                case "ItemValues":
                    // Defaults only for a parent variable based on an attribute; any other parent
                    // gets null.
                    VariableNode variable = this.Parent as VariableNode;
                    if (variable != null && variable.IsBasedOnAttribute())
                    {
                        value = new BasedOnReference(variable.BasedOn.ObjKey);
                    }
                    else
                    {
                        value = null;
                    }
                    break;
                default:
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
            return true;
        }

        /// <summary>
        /// Walks the output SDT items in the order GetItems returns them, skipping groups and
        /// requiring an exact type match. For items Id (NUMERIC) and Name (CHARACTER), a CHARACTER
        /// request returns "Name", while a VARCHAR item would not match a CHARACTER request.
        /// </summary>
        private object GetFirstSDTItemByType(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, Jalnora.Genexus.Common.eDBType type)
        {
            SDT sdt = dataProvider.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
            if (sdt == null)
                return null;
            foreach (Jalnora.Genexus.Common.Parts.SDT.SDTItem item in sdt.SDTStructure.Root.GetItems<Jalnora.Genexus.Common.Parts.SDT.SDTItem>())
            {
                if (!item.IsLeafItem)
                    continue;
                if (item.Type != type)
                    continue;
                return item.Name;
            }
            return null;
        }

        /// <summary>
        /// An attribute parent gives its attribute's type, a variable gives the type of its base
        /// object or NUMERIC when it has none, and any other node throws.
        /// </summary>
        private eDBType GetDataType(BaseDesignerNode node)
        {
            VariableNode variable;
            if (node is AttributeNode)
            {
                return ((node as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            }
            else if (node is VariableNode)
            {
                variable = node as VariableNode;
                if (variable.BasedOn != null)
                {
                    return variable.BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
                }
                else
                {
                    return eDBType.NUMERIC;
                }
            }
            else
            {
                throw new WebPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
            }
        }
        #region IVariablesGenerator Members

        /// <summary>
        /// This iterator yields at most one variable, and only for a dynamic combo or list box that
        /// has an AdvancedFilters ancestor and takes its items from a data provider. Nothing runs
        /// until the caller enumerates the result.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
        {
            if ((ControlType == LanviRaControlType_Enum.DynamicComboBox || ControlType == LanviRaControlType_Enum.DynamicListBox)
                && GetParent<AdvancedFilters>() != null)
            {
                Jalnora.Genexus.Common.Objects.SDT dataProviderSDT;
                if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
                {
                    dataProviderSDT = DataProvider.GetKBObject(FormDesignerPart.Model).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
                    // When the data provider's OutputCollection is true, the variable is defined
                    // on the SDT itself; otherwise it is defined on the SDT level named by the
                    // root's CollectionItemName.
                    bool generateCollection = DataProvider.GetKBObject(FormDesignerPart.Model).GetPropertyValue<bool>("OutputCollection");
                    Variable dpSdtItemVar = new Variable(varPart);
                    if (generateCollection)
                        CommonHelpers.DefineVariableOnSDT(dpSdtItemVar, dataProviderSDT);
                    else
                        CommonHelpers.DefineVariableOnSDTLevel(dpSdtItemVar, dataProviderSDT, dataProviderSDT.SDTStructure.Root.CollectionItemName);
                    yield return new FormVariable(dpSdtItemVar, "DataProviderSdtItem");
                }
            }
        }

        #endregion
    }
}
