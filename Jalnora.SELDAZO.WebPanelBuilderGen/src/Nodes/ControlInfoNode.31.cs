/*
 * Holds the settings of one form control as named designer properties and turns them into a flat
 * dictionary of control properties for generation. The control can be a switch, check box, combo,
 * list, radio group, dynamic combo or list, or an edit with suggest. The designer asks
 * IsVisibleProperty, IsValid and GetDefaultValue per property name; each reads sibling values from
 * the property bag it is given. InternalValidateData checks the whole node, including the fields
 * of a data provider's output SDT. GetTypedObject and the default resolvers take type information
 * from the parent attribute or variable node, and GetVariables adds one SDT-typed variable for
 * dynamic controls under advanced filters.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Diagnostics;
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
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
    using Artech.Udm.Framework;

    /// <summary>
    /// The variable tag "DataProviderSdtItem" declared here is the same tag GetVariables attaches
    /// to the variable it yields, so the two must change together.
    /// </summary>
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Show, "DP_SDT_ITEM_{InternalName}", true)]
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    public class ControlInfoNode : BaseDesignerNode,
    INodeIsVisibleProperty,
    INodeValidProperty,
    INodeGetDefaultValue,
    IGetTypedObject,
    IVariablesGenerator {
        /// <summary>
        /// The stored value picks which Set*ControlInfo branch GetControlInfoProperties runs and
        /// drives most visibility, validity and default resolvers below.
        /// </summary>
        [NodePropertyDefinition]
        [Description("")]
        [Category("Control Info")]
        [DefaultValue(ATT.ControlType_Enum.Edit)]
        public LanviRaControlType_Enum ControlType {
            get => GetPropertyValue<LanviRaControlType_Enum>("ControlType");
            set => SetPropertyValue("ControlType", value);
        }

        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        [DefaultValue(ATT.Suggest_Enum.None)]
        public ATT.Suggest_Enum Suggest {
            get => GetPropertyValue<ATT.Suggest_Enum>("Suggest");
            set => SetPropertyValue("Suggest", value);
        }

        [Category("Control Info")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool NotifyContextChange {
            get => GetPropertyValue<bool>("NotifyContextChange");
            set => SetPropertyValue("NotifyContextChange", value);
        }

        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        public ATT.InputType_Enum InputType {
            get => GetPropertyValue<ATT.InputType_Enum>("InputType");
            set => SetPropertyValue("InputType", value);
        }

        /// <summary>
        /// Only the Attributes and DataProvider values produce a "DataSourceFrom" entry in the
        /// dynamic combo and list branches; any other value leaves that key out.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
        [Category("Control Info")]
        [NodePropertyDefinition]
        public ATT.DataSourceFrom_Enum DataSourceFrom {
            get => GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
            set => SetPropertyValue("DataSourceFrom", value);
        }

        /// <summary>
        /// Checked by InternalValidateData only when the control draws items from a data provider;
        /// a null reference there is reported as an error.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        public KBObjectReference DataProvider {
            get => GetPropertyValue<KBObjectReference>("DataProvider");
            set => SetPropertyValue("DataProvider", value);
        }

        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        public ObjectParametersType Parameters {
            get => GetPropertyValue<ObjectParametersType>("Parameters");
            set => SetPropertyValue("Parameters", value);
        }

        /// <summary>
        /// Emitted as "ControlSortDescription" by the edit and dynamic combo and list branches,
        /// whatever the suggest setting.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public bool SortDescriptions {
            get => GetPropertyValue<bool>("SortDescriptions");
            set => SetPropertyValue("SortDescriptions", value);
        }

        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        public ATT.FilterOperator_Enum FilterOperator {
            get => GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator");
            set => SetPropertyValue("FilterOperator", value);
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [Category("Control Info")]
        [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        public bool CaseSensitive {
            get => GetPropertyValue<bool>("CaseSensitive");
            set => SetPropertyValue("CaseSensitive", value);
        }

        /// <summary>
        /// Emitted as "MaxItems" only by SetEditControlInfo; no other branch reads it.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Maximum number of records used in suggest")]
        [DefaultValue(5)]
        [Category("Control Info")]
        [NodePropertyDefinition]
        public int SuggestMaxItems {
            get => GetPropertyValue<int>("SuggestMaxItems");
            set => SetPropertyValue("SuggestMaxItems", value);
        }

        /// <summary>
        /// For combo, list and radio branches this also decides whether "EmptyItemText" is emitted;
        /// the dynamic branches emit the text even when this is false.
        /// </summary>
        [Category("Control Info")]
        [DefaultValue(false)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        public bool EmptyItem {
            get => GetPropertyValue<bool>("EmptyItem");
            set => SetPropertyValue("EmptyItem", value);
        }

        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        [DefaultValue("GX_EmptyItemText")]
        [NodePropertyDefinition]
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        [Category("Control Info")]
        public string EmptyItemText {
            get => GetPropertyValue<string>("EmptyItemText");
            set => SetPropertyValue("EmptyItemText", value);
        }

        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public string ControlTitle {
            get => GetPropertyValue<string>("ControlTitle");
            set => SetPropertyValue("ControlTitle", value);
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Description("Checked Value")]
        [Category("Control Info")]
        public string SwitchCheckedValue {
            get => GetPropertyValue<string>("SwitchCheckedValue");
            set => SetPropertyValue("SwitchCheckedValue", value);
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Description("Unchecked Value")]
        [Category("Control Info")]
        public string SwitchUncheckedValue {
            get => GetPropertyValue<string>("SwitchUncheckedValue");
            set => SetPropertyValue("SwitchUncheckedValue", value);
        }

        /// <summary>
        /// IsValid rejects a null or empty value here only while the control type is CheckBox.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        [Category("Control Info")]
        public string CheckedValue {
            get => GetPropertyValue<string>("CheckedValue");
            set => SetPropertyValue("CheckedValue", value);
        }

        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition]
        [BaseDesignerNodeValidResolver("ControlType")]
        [Category("Control Info")]
        public string UncheckValue {
            get => GetPropertyValue<string>("UncheckValue");
            set => SetPropertyValue("UncheckValue", value);
        }

        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        [DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
        public ATT.RadioDirection_Enum RadioDirection {
            get => GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection");
            set => SetPropertyValue("RadioDirection", value);
        }

        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        public ConditionType Conditions {
            get => GetPropertyValue<ConditionType>("Conditions");
            set => SetPropertyValue("Conditions", value);
        }

        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [NodePropertyDefinition]
        [Category("Control Info")]
        public ParseAttributesList InstantiatedAttributes {
            get => GetPropertyValue<ParseAttributesList>("InstantiatedAttributes");
            set => SetPropertyValue("InstantiatedAttributes", value);
        }

        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition]
        [Category("Control Info")]
        public CT_GXTXVAL_type Values {
            get => GetPropertyValue<CT_GXTXVAL_type>("Values");
            set => SetPropertyValue("Values", value);
        }

        /// <summary>
        /// The default comes from the parent variable's based-on attribute through GetDefaultValue.
        /// The generator emits this property only when BasedOn is an attribute, resolving it to
        /// that attribute's name.
        /// </summary>
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        public BasedOnReference ItemValues {
            get => GetPropertyValue<BasedOnReference>("ItemValues");
            set => SetPropertyValue("ItemValues", value);
        }

        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [NodePropertyDefinition]
        public BasedOnReference ItemDescriptions {
            get => GetPropertyValue<BasedOnReference>("ItemDescriptions");
            set => SetPropertyValue("ItemDescriptions", value);
        }

        /// <summary>
        /// Holds the name of a field in the data provider's output SDT. Its default is the first
        /// leaf field whose type equals the parent attribute's or variable's type.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [Description("ItemValues")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        public string DataProviderItemValues {
            get => GetPropertyValue<string>("DataProviderItemValues");
            set => SetPropertyValue("DataProviderItemValues", value);
        }

        /// <summary>
        /// Defaults to the first character-typed leaf field of the output SDT; InternalValidateData
        /// also requires a character, varchar or long varchar field.
        /// </summary>
        [Description("ItemDescriptions")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        public string DataProviderItemDescriptions {
            get => GetPropertyValue<string>("DataProviderItemDescriptions");
            set => SetPropertyValue("DataProviderItemDescriptions", value);
        }

        /// <summary>
        /// Dispatches on ControlType to one Set*ControlInfo helper, which adds keys with
        /// Dictionary.Add. The caller's dictionary must not already hold those keys, since Add
        /// throws on a duplicate. Control types without a case here add nothing.
        /// </summary>
        internal void GetControlInfoProperties(System.Collections.Generic.Dictionary<string, object> properties) {
            switch (ControlType) {
            case LanviRaControlType_Enum.EditWithSuggest: {
                this.SetEditControlInfo(ref properties);
                break;
            }

            case LanviRaControlType_Enum.CheckBox: {
                this.SetCheckBoxControlInfo(ref properties);
                break;
            }

            case LanviRaControlType_Enum.ComboBox: {
                this.SetComboBoxControlInfo(ref properties);
                break;
            }

            case LanviRaControlType_Enum.DynamicComboBox: {
                this.SetDynamicComboBoxControlInfo(ref properties);
                break;
            }

            case LanviRaControlType_Enum.DynamicListBox: {
                this.SetDynamicListBoxControlInfo(ref properties);
                break;
            }

            case LanviRaControlType_Enum.ListBox: {
                this.SetListBoxControlInfo(ref properties);
                break;
            }

            case LanviRaControlType_Enum.RadioButton: {
                this.SetRadioButtonControlInfo(ref properties);
                break;
            }

            case LanviRaControlType_Enum.Switch: {
                this.SetSwitchControlInfo(ref properties);
                break;
            }
            }
        }

        private void SetSwitchControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties) {
            // Switch is the only branch that writes ControlType as a string; every other branch
            // writes the enum's integer value.
            properties.Add("ControlType", "Switch");

            // With both values empty, only "ControlType" is added and no
            // "WebUserControlProperties" entry exists.
            if (string.IsNullOrEmpty(this.SwitchCheckedValue) && string.IsNullOrEmpty(this.SwitchUncheckedValue)) {
                return;
            }

            // Builds one XML-like block. For example, with only SwitchCheckedValue set, the result
            // is "<Properties>", then the CheckedValue fragment, then "</Properties>".
            var userControlDataBuilder = new System.Text.StringBuilder();

            userControlDataBuilder.Append("<Properties>");

            if (!string.IsNullOrEmpty(this.SwitchCheckedValue)) {
                userControlDataBuilder.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("CheckedValue", this.SwitchCheckedValue));
            }

            if (!string.IsNullOrEmpty(this.SwitchUncheckedValue)) {
                userControlDataBuilder.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("UncheckedValue", this.SwitchUncheckedValue));
            }

            userControlDataBuilder.Append("</Properties>");

            // The block is added only when at least one value is set; an empty value is left out
            // of the block rather than written as an empty fragment.
            properties.Add("WebUserControlProperties", userControlDataBuilder.ToString());
        }

        private void SetListBoxControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties) {
            // The combo branch writes the same keys as this one; the two differ only in the
            // control type value.
            properties.Add("ControlType", (int)this.ControlType);
            properties.Add("AddEmptyItem", this.EmptyItem);

            // "EmptyItemText" is added only when the empty item is enabled, so readers must treat
            // a missing key as no text.
            if (this.EmptyItem) {
                properties.Add("EmptyItemText", this.EmptyItemText);
            }

            properties.Add("NotifyContextChange", this.NotifyContextChange);

            // The values collection is serialized to a string with its registered TypeConverter;
            // when Values is null, "ControlValues" is omitted.
            if ((this.Values != null)) {
                properties.Add("ControlValues", System.ComponentModel.TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
            }
        }

        /// <summary>
        /// Reads both data sources in one pass. Attribute-based item values and descriptions are
        /// emitted as attribute names, and data-provider field names are emitted as given,
        /// whichever source is selected.
        /// </summary>
        private void SetDynamicListBoxControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties) {
            properties.Add("ControlType", (int)this.ControlType);
            properties.Add("InputType", (int)this.InputType);

            if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes) {
                properties.Add("DataSourceFrom", "Attributes");
            } else if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider) {
                properties.Add("DataSourceFrom", "DataProvider");
            }

            if (this.DataProvider != null) {
                properties.Add("DataProvider", this.DataProvider);
            }

            if (this.Parameters != null) {
                properties.Add("DataProviderParameters", this.Parameters.Data);
            }

            // Looks up the attribute in the form's model by key and writes its name. A reference
            // based on anything other than an attribute is skipped.
            if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute) {
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
            }

            if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute) {
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
            }

            // Conditions whose text is blank after trimming are not emitted here; the dynamic
            // combo branch emits them regardless.
            if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim())) {
                properties.Add("ControlWhere", this.Conditions.Data);
            }

            if (this.InstantiatedAttributes != null) {
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            }

            // A null field name is skipped, but an empty string is still added.
            if (DataProviderItemValues != null) {
                properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
            }

            if (DataProviderItemDescriptions != null) {
                properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
            }

            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("CaseSensitive", this.CaseSensitive);
            // Unlike the static list, the empty item flag and its text are both always written.
            properties.Add("AddEmptyItem", this.EmptyItem);
            properties.Add("EmptyItemText", this.EmptyItemText);
            properties.Add("NotifyContextChange", this.NotifyContextChange);
        }

        /// <summary>
        /// Writes the same keys as the dynamic list branch except "CaseSensitive". The order of the
        /// attribute and data-provider lookups differs, which does not matter for a dictionary.
        /// </summary>
        private void SetDynamicComboBoxControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties) {

            properties.Add("ControlType", (int)this.ControlType);
            properties.Add("InputType", (int)this.InputType);

            if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes) {
                properties.Add("DataSourceFrom", "Attributes");
            } else if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider) {
                properties.Add("DataSourceFrom", "DataProvider");
            }

            if (this.DataProvider != null) {
                properties.Add("DataProvider", this.DataProvider);
            }

            if (this.Parameters != null) {
                properties.Add("DataProviderParameters", this.Parameters.Data);
            }

            if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute) {
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
            }

            if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute) {
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
            }

            if (DataProviderItemValues != null) {
                properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
            }

            if (DataProviderItemDescriptions != null) {
                properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
            }

            // Any non-null Conditions object is emitted, including one whose text is blank.
            if (this.Conditions != null) {
                properties.Add("ControlWhere", this.Conditions.Data);
            }

            if (this.InstantiatedAttributes != null) {
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            }

            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("AddEmptyItem", this.EmptyItem);
            properties.Add("EmptyItemText", this.EmptyItemText);
            properties.Add("NotifyContextChange", this.NotifyContextChange);
        }

        private void SetComboBoxControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties) {
            properties.Add("ControlType", (int)ControlType);
            properties.Add("AddEmptyItem", this.EmptyItem);

            if (this.EmptyItem) {
                properties.Add("EmptyItemText", this.EmptyItemText);
            }

            properties.Add("NotifyContextChange", this.NotifyContextChange);

            if (this.Values != null) {
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
            }
        }

        /// <summary>
        /// ControlTitle is optional, but both check values are always written, even when null.
        /// </summary>
        private void SetCheckBoxControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties) {
            properties.Add("ControlType", (int)this.ControlType);

            if (this.ControlTitle != null) {
                properties.Add("ControlTitle", this.ControlTitle);
            }

            properties.Add("ControlCheckValue", this.CheckedValue);
            properties.Add("ControlUnCheckValue", this.UncheckValue);

            properties.Add("NotifyContextChange", this.NotifyContextChange);
        }

        /// <summary>
        /// "ControlDirection" carries the RadioDirection enum as an integer.
        /// </summary>
        private void SetRadioButtonControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties) {
            properties.Add("ControlType", (int)this.ControlType);

            if (this.Values != null) {
                properties.Add("ControlValues", System.ComponentModel.TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
            }

            properties.Add("ControlDirection", (int)this.RadioDirection);
            properties.Add("NotifyContextChange", this.NotifyContextChange);
            properties.Add("AddEmptyItem", this.EmptyItem);

            if (this.EmptyItem) {
                properties.Add("EmptyItemText", this.EmptyItemText);
            }
        }

        /// <summary>
        /// Serves the edit-with-suggest control type. The suggest mode goes out under the key
        /// "EditAutocomplete" as an integer, and no data provider keys are written.
        /// </summary>
        private void SetEditControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties) {
            properties.Add("ControlType", (int)this.ControlType);
            properties.Add("EditAutocomplete", (int)this.Suggest);
            properties.Add("InputType", (int)this.InputType);

            if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute) {
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
            }

            if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute) {
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
            }

            if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim())) {
                properties.Add("ControlWhere", this.Conditions.Data);
            }

            if (this.InstantiatedAttributes != null) {
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            }

            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("MaxItems", this.SuggestMaxItems);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("CaseSensitive", this.CaseSensitive);
            properties.Add("NotifyContextChange", this.NotifyContextChange);
        }

        /// <summary>
        /// Decides which properties the designer shows. The stored ControlType is read here as
        /// ATT.ControlType_Enum, while the node property is LanviRaControlType_Enum. These
        /// comparisons therefore depend on the two enums sharing the same underlying values.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag) {
            // Each case returns whether the named property is shown for the current bag values.
            // Every property carrying a visible resolver attribute must have a case here, or the
            // call throws below.
            switch (propertyName) {
            case "Suggest":
            case "InputType":
                return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit;

            case "SuggestMaxItems":
            case "FilterOperator":
            case "CaseSensitive":
                // Suggest tuning is shown only for edits whose Suggest is not None; for example,
                // an Edit with Suggest None hides all three.
                return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None;

            case "DataSourceFrom": {
                    var controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    return controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox;
                }

            case "Values": {
                    var controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    return controlType == ATT.ControlType_Enum.Combo || controlType == ATT.ControlType_Enum.List || controlType == ATT.ControlType_Enum.RadioButtons;
                }

            case "CheckedValue":
            case "UncheckValue":
            case "ControlTitle":
                return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.CheckBox;

            // For an Edit, item values are shown when suggest is on or input type is Descriptions.
            // For dynamic combo or list, they are shown unless the source is a data provider,
            // where DataProviderItemValues replaces them.
            case "ItemValues": {
                    var dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    var controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");

                    if (controlType == ATT.ControlType_Enum.Edit) {
                        return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
                    }

                    if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox) {
                        return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
                    }

                    return false;
                }

            // Unlike ItemValues, an Edit shows descriptions only for input type Descriptions;
            // suggest alone does not show them.
            case "ItemDescriptions": {
                    var dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    var controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");

                    if (controlType == ATT.ControlType_Enum.Edit) {
                        return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
                    }

                    if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox) {
                        return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
                    }

                    return false;
                }

            // These four appear together, and only for dynamic combo or list controls whose source
            // is DataProvider.
            case "DataProvider":
            case "Parameters":
            case "DataProviderItemValues":
            case "DataProviderItemDescriptions": {
                    var controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    var dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

                    return (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox) &&
                                                  dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider;
                }

            case "SortDescriptions": {
                    var controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    return controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox ||
                                                  (controlType == ATT.ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None);
                }

            case "RadioDirection":
                return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.RadioButtons;

            // Empty item settings apply to list-style controls only; check boxes, switches and
            // edits never show them.
            case "EmptyItem": {
                    var controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    return controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox || controlType == ATT.ControlType_Enum.Combo ||
                                                  controlType == ATT.ControlType_Enum.List || controlType == ATT.ControlType_Enum.RadioButtons;
                }

            // The flag is checked first, so the text stays hidden whenever EmptyItem is false,
            // regardless of control type.
            case "EmptyItemText": {
                    var controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    if (!propertyBag.GetPropertyValue<bool>("EmptyItem")) {
                        return false;
                    }

                    return controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox || controlType == ATT.ControlType_Enum.Combo ||
                                                  controlType == ATT.ControlType_Enum.List || controlType == ATT.ControlType_Enum.RadioButtons;
                }

            case "InstantiatedAttributes":
            case "Conditions": {
                    // The data source, suggest and input type in this case are read from this
                    // node's own properties, while the control type is read from the bag.
                    var controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    if ((controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox) && this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes) {
                        return true;
                    }

                    if (controlType != ATT.ControlType_Enum.Edit) {
                        return false;
                    }

                    return this.Suggest != ATT.Suggest_Enum.None || this.InputType == ATT.InputType_Enum.Descriptions;
                }

            // The Switch case reads ControlType as LanviRaControlType_Enum, because Switch
            // is compared through that enum.
            case "SwitchCheckedValue":
            case "SwitchUncheckedValue":
                return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch;
            }

            // Reached for any property name without a case; the message is formatted with the
            // property name and this node's path.
            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Returns whether a candidate value is acceptable for the named property. Required-ness
        /// follows the same conditions as visibility, so hidden properties always pass. Names
        /// without a case throw.
        /// </summary>
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value) {
            switch (propertyName) {
            case "CheckedValue":
            case "UncheckValue": {
                    var controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    // For any type other than CheckBox these values are not required and always
                    // pass.
                    if (controlType != ATT.ControlType_Enum.CheckBox) {
                        return true;
                    }

                    return !string.IsNullOrEmpty(value as string);
                }

            case "ItemValues": {
                    var controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    var dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

                    // An Edit with suggest or with Descriptions input needs a non-null reference;
                    // otherwise any value, including null, passes.
                    if (controlType == ATT.ControlType_Enum.Edit) {
                        if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None ||
                        propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions) {
                            return value != null;
                        }

                        return true;
                    }

                    if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox) {
                        // For example, a dynamic combo with source Attributes and a null value
                        // fails, while the same combo with source DataProvider passes, because
                        // DataProviderItemValues applies there.
                        return dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider || value != null;
                    }

                    return true;
                }

            case "ItemDescriptions": {
                    var controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    var dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

                    if (controlType == ATT.ControlType_Enum.Edit) {
                        if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions) {
                            return value != null;
                        }

                        return true;
                    }

                    if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox) {
                        return dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider || value != null;
                    }

                    return true;
                }

            case "DataProviderItemValues": {
                    var dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

                    // Passes when the source is not a data provider or no field is given.
                    // Otherwise the field name must exist in the selected provider's output SDT;
                    // with no provider selected, it passes.
                    return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider || value == null || SDTDataProviderContainsItem(this.KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
                }

            case "DataProviderItemDescriptions": {
                    var dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

                    return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider || value == null || SDTDataProviderContainsItem(this.KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
                }
            }

            // Reached for any property name without a case; the message is formatted with the
            // property name.
            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECUnableToValidateProperty, propertyName));
        }

        /// <summary>
        /// Whole-node check run by the designer; each problem is added to output as an error
        /// positioned at this node. Some checks continue after an error so that several are
        /// reported, while others return at once.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output) {
            bool isValid = true;

            // A switch is accepted only when the root form node uses the responsive generator.
            // This check runs before, and independently of, the data provider checks.
            if (this.ControlType == LanviRaControlType_Enum.Switch && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive) {
                output.Add(new OutputError(LanviRa.Resources.Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                isValid = false;
            }

            // Item source checks apply to dynamic combo and list controls, and to edits with
            // suggest whose input type is Descriptions.
            bool usesItemSource = this.ControlType == LanviRaControlType_Enum.DynamicComboBox || this.ControlType == LanviRaControlType_Enum.DynamicListBox ||
                (this.ControlType == LanviRaControlType_Enum.EditWithSuggest && this.InputType == ATT.InputType_Enum.Descriptions);

            // Controls without an item source, or with a source other than DataProvider, finish
            // here with only the switch result.
            if (!usesItemSource || this.DataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider) {
                return isValid;
            }

            // Without a provider the remaining lookups cannot run, so this returns immediately.
            if (this.DataProvider == null) {
                output.Add(new OutputError(LanviRa.Resources.Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            // Resolves the provider in the form's model, then its OutputSDT reference in the
            // provider's model; a missing SDT is reported and ends validation.
            var dataProvider = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
            var dataProviderSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dataProvider.Model) as SDT;

            if (dataProviderSdt == null) {
                output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.DataProviderOutputSDTNotFound, dataProvider.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            // Field names are searched in the SDT root's Items list, comparing names ignoring case
            // in the invariant culture.
            var sdtItems = ((StructureItem<SDTLevelEntity>)dataProviderSdt.SDTStructure.Root).Items;

            // An empty value field is an error, and so is a name whose first match is not an
            // SDTItem. For example, "id" matches an item named "Id". Validation continues so the
            // description is also checked.
            string dpItemValue = this.DataProviderItemValues;
            if (string.IsNullOrEmpty(dpItemValue)) {
                output.Add(new OutputError(LanviRa.Resources.Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                isValid = false;
            } else if (!(sdtItems.FirstOrDefault(item => item.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem)) {
                output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FieldNotFoundInDataProvider, dpItemValue, dataProvider.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                isValid = false;
            }

            // An empty description name ends validation at once; the value field error, if any,
            // was already reported.
            string dpItemDescription = this.DataProviderItemDescriptions;
            if (string.IsNullOrEmpty(dpItemDescription)) {
                output.Add(new OutputError(LanviRa.Resources.Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            // The same case-insensitive lookup is used for the description field; a match that is
            // not an SDTItem counts as not found.
            var descriptionItem = sdtItems.FirstOrDefault(item => item.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
            if (descriptionItem == null) {
                output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FieldNotFoundInDataProvider, dpItemDescription, dataProvider.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            // Descriptions must be text: CHARACTER, VARCHAR or LONGVARCHAR. A numeric field, for
            // example, fails with an error naming the field.
            if (descriptionItem.Type != eDBType.CHARACTER && descriptionItem.Type != eDBType.LONGVARCHAR && descriptionItem.Type != eDBType.VARCHAR) {
                output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            // Reaching here means the description passed, so the result reflects only the switch
            // and value field checks.
            return isValid;
        }

        /// <summary>
        /// Membership test used by IsValid. With no provider it returns true so a field cannot be
        /// rejected yet; with a provider whose output SDT cannot be resolved it returns false.
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar) {
            if (dataProvider == null) {
                return true;
            }

            var outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;
            // Looks the item up with the root's GetItem on the value's string form, not with the
            // Items search used by InternalValidateData.
            return outputSdt != null && outputSdt.SDTStructure.Root.GetItem(value.ToString()) != null;
        }

        /// <summary>
        /// Returns null for a null reference and for a reference to an object that is not a
        /// DataProvider, so callers treat both cases as no provider.
        /// </summary>
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference) {
            if (objectReference == null) {
                return null;
            }

            return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
        }

        /// <summary>
        /// Gives the type source for this control: the parent attribute's object, or the object the
        /// parent variable is based on.
        /// </summary>
        public ITypedObject GetTypedObject() {
            if (this.Parent is AttributeNode) {
                if ((this.Parent as AttributeNode).Attribute == null) {
                    return null;
                }

                return ((this.Parent as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model)) as ITypedObject;
            }

            // A variable parent without BasedOn falls through and returns null; any parent that is
            // neither an attribute nor a variable throws.
            if (this.Parent is VariableNode) {
                if ((this.Parent as VariableNode).BasedOn != null) {
                    return KBObject.Get(this.FormDesignerPart.Model, (this.Parent as VariableNode).BasedOn.ObjKey) as ITypedObject;
                }
            } else {
                throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo);
            }

            return null;
        }

        /// <summary>
        /// Fills value for the three properties with default resolvers and always returns true,
        /// even when the value is null; other names throw.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value) {
            DataProvider dataProvider;

            switch (propertyName) {
            case "DataProviderItemValues": {
                    dataProvider = this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    if (dataProvider != null) {
                        // The value field default matches the parent's type. For example, a parent
                        // variable with no BasedOn counts as NUMERIC, so the first numeric leaf
                        // field of the output SDT is chosen.
                        eDBType type = GetDataType((BaseDesignerNode)this.Parent);
                        value = GetFirstSDTItemByType(dataProvider, type);
                    } else {
                        value = null;
                    }

                    break;
                }

            case "DataProviderItemDescriptions": {
                    dataProvider = this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    if (dataProvider != null) {
                        // Descriptions default to the first CHARACTER leaf; VARCHAR and
                        // LONGVARCHAR fields are not considered here, though validation accepts
                        // them.
                        value = GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
                    } else {
                        value = null;
                    }
                }

                break;
            // Defaults to a reference to the attribute the parent variable is based on; attribute
            // parents and unbased variables get null.
            case "ItemValues": {
                    VariableNode variable = this.Parent as VariableNode;
                    if (variable != null && variable.IsBasedOnAttribute()) {
                        value = new BasedOnReference(variable.BasedOn.ObjKey);
                    } else {
                        value = null;
                    }

                    break;
                }

            default:
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            return true;
        }

        /// <summary>
        /// Walks the output SDT root's items in order and returns the first leaf item's name whose
        /// type equals the given type, or null when none matches.
        /// </summary>
        private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type) {
            object name = null;
            foreach (SDTItem item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>()) {
                // Non-leaf items are skipped, since only leaf fields carry a scalar type usable as
                // a value or description.
                if (!item.IsLeafItem) {
                    continue;
                }

                if (item.Type == type) {
                    name = item.Name;
                    break;
                }
            }

            return name;
        }

        /// <summary>
        /// Returns the parent attribute's type, or the type of the object a variable is based on. A
        /// variable with no BasedOn is treated as NUMERIC, and any other node type throws.
        /// </summary>
        private eDBType GetDataType(BaseDesignerNode node) {
            VariableNode variable;
            if (node is AttributeNode) {
                return ((node as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            } else if (node is VariableNode) {
                variable = node as VariableNode;
                if (variable.BasedOn != null) {
                    return variable.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
                } else {
                    return eDBType.NUMERIC;
                }
            }

            throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECErrorInGetNodeDataType);
        }

        /// <summary>
        /// Runs lazily as an iterator and yields at most one variable: only for dynamic combo or
        /// list controls inside an AdvancedFilters ancestor whose source is a data provider.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart) {
            var node = this;

            if (node.ControlType != LanviRaControlType_Enum.DynamicComboBox && node.ControlType != LanviRaControlType_Enum.DynamicListBox) {
                yield break;
            }

            // Without an AdvancedFilters ancestor, or with a source other than DataProvider,
            // nothing is yielded, even for dynamic controls.
            if (node.GetParent<AdvancedFilters>() == null || node.DataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider) {
                yield break;
            }

            var dataProvider = node.DataProvider.GetKBObject(node.FormDesignerPart.Model) as DataProvider;
            var dataProviderSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(node.FormDesignerPart.Model) as SDT;
            var variable = new Variable(varPart);
            // When the provider's OutputCollection flag is set, the variable is defined on the
            // whole output SDT. Otherwise it is defined on the SDT level named by the root's
            // CollectionItemName.
            if (dataProvider.GetPropertyValue<bool>("OutputCollection")) {
                CommonHelpers.DefineVariableOnSDT(variable, dataProviderSdt);
            } else {
                CommonHelpers.DefineVariableOnSDTLevel(variable, dataProviderSdt, (string)dataProviderSdt.SDTStructure.Root.CollectionItemName);
            }

            // The tag must match the VariableDef attribute on this class, which names the variable
            // from this node's internal name.
            yield return new FormVariable(variable, "DataProviderSdtItem");
        }


        public override int GetHelpPageId() {
            return 20028;
        }
    }
}
