/*
 * Defines the designer node that holds the control settings of a form field whose parent is a
 * variable or attribute node, and turns them into generator input. Every property is stored by
 * name in the base node's property store, and the resolver attributes name the properties that the
 * designer's callbacks read. The designer asks IsVisibleProperty, IsValid and GetDefaultValue for
 * those named properties, and each reads the related ControlType, Suggest, InputType and
 * DataSourceFrom values from the property bag it is given. GetControlInfoProperties flattens the
 * settings into a dictionary keyed per control type. InternalValidateData checks the data provider
 * choices. GetVariables adds a data-provider SDT variable when a dynamic list sits under advanced
 * filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Properties;
using System.ComponentModel;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The variable definition name "DataProviderSdtItem" is the same string GetVariables passes to
    /// each FormVariable it yields, so the two must be renamed together.
    /// </summary>
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.HideProperties, "DP_SDT_ITEM_{InternalName}", true)]
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
    {
        #region Properties
        /// <summary>
        /// The default is written as an ATT enum value, but the property is typed
        /// LanviRaControlType_Enum. The two enums must keep matching numeric values, or the
        /// default and the generator output will not line up.
        /// </summary>
        [DefaultValue(ATT.ControlType_Enum.Edit)]
        [NodePropertyDefinition]
        [Description("")]
        [Category("Control Info")]
        public LanviRaControlType_Enum ControlType
        {
            // Properties are read and written by their name as a string, so this key, the resolver
            // attribute lists and the property-bag lookups in the resolver methods must all use
            // the same spelling.
            get { return GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
            set { this.SetPropertyValue("ControlType", value); }
        }

        /// <summary>
        /// Suggest is shown only for Edit controls (see the InputType/Suggest case of
        /// IsVisibleProperty), and any Suggest value other than numeric 0 turns on the suggest-only
        /// properties further down.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        [DefaultValue(ATT.Suggest_Enum.NoSuggest)]
        public ATT.Suggest_Enum Suggest
        {
            get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
            set { this.SetPropertyValue("Suggest", value); }
        }

        /// <summary>
        /// NotifyContextChange has no visibility resolver, so it needs no case in
        /// IsVisibleProperty; every control-type branch except Switch writes it to the generator
        /// dictionary.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool NotifyContextChange
        {
            get { return GetPropertyValue<bool>("NotifyContextChange"); }
            set { this.SetPropertyValue("NotifyContextChange", value); }
        }

        /// <summary>
        /// InputType has no default attribute; it is visible only for Edit, and its Descriptions
        /// value makes ItemValues, ItemDescriptions and the data provider checks in
        /// InternalValidateData apply to Edit controls.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        public ATT.InputType_Enum InputType
        {
            get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
            set { this.SetPropertyValue("InputType", value); }
        }

        /// <summary>
        /// DataSourceFrom is visible only for DynamicComboBox and DynamicList; the dynamic branches
        /// write it as the text "Attributes" or "DataProvider" rather than as a number.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
        [Category("Control Info")]
        [NodePropertyDefinition]
        public ATT.DataSourceFrom_Enum DataSourceFrom
        {
            get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
            set { this.SetPropertyValue("DataSourceFrom", value); }
        }

        /// <summary>
        /// The resolver lists only DataSourceFrom, but the IsVisibleProperty case for DataProvider
        /// also reads ControlType, so DataProvider appears only for dynamic controls whose source
        /// is DataProvider.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [Category("Control Info")]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { this.SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// When set, Parameters is written as its Data text under the "DataProviderParameters" key
        /// by both dynamic branches.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        public ObjectParametersType Parameters
        {
            get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
            set { this.SetPropertyValue("Parameters", value); }
        }

        /// <summary>
        /// The "OnParentChange" default resolver leads to the ItemValues case of GetDefaultValue,
        /// which fills this from the parent variable when that variable is based on an attribute.
        /// </summary>
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public BasedOnReference ItemValues
        {
            get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
            set { this.SetPropertyValue("ItemValues", value); }
        }

        /// <summary>
        /// Item descriptions are required for Edit with Descriptions input and for dynamic controls
        /// fed by attributes; IsValid then rejects a null value.
        /// </summary>
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [Category("Control Info")]
        public BasedOnReference ItemDescriptions
        {
            get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
            set { this.SetPropertyValue("ItemDescriptions", value); }
        }

        /// <summary>
        /// The default is the name of the first leaf item of the data provider's output SDT whose
        /// type equals the parent's data type (see GetDefaultValue and GetDataType); IsValid checks
        /// that a non-null value names an item of that SDT.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [Description("ItemValues")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [Category("Control Info")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public string DataProviderItemValues
        {
            get { return GetPropertyValue<string>("DataProviderItemValues"); }
            set { this.SetPropertyValue("DataProviderItemValues", value); }
        }

        /// <summary>
        /// The default is the name of the first leaf SDT item of type CHARACTER;
        /// InternalValidateData also accepts VARCHAR and LONGVARCHAR items here.
        /// </summary>
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Description("ItemDescriptions")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [Category("Control Info")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        public string DataProviderItemDescriptions
        {
            get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { this.SetPropertyValue("DataProviderItemDescriptions", value); }
        }

        /// <summary>
        /// Written under the key "ControlSortDescription" by the Edit and both dynamic branches.
        /// </summary>
        [DefaultValue(true)]
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public bool SortDescriptions
        {
            get { return GetPropertyValue<bool>("SortDescriptions"); }
            set { this.SetPropertyValue("SortDescriptions", value); }
        }

        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        public ATT.FilterOperator_Enum FilterOperator
        {
            get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
            set { this.SetPropertyValue("FilterOperator", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [Category("Control Info")]
        [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        public bool CaseSensitive
        {
            get { return GetPropertyValue<bool>("CaseSensitive"); }
            set { this.SetPropertyValue("CaseSensitive", value); }
        }

        /// <summary>
        /// Written under "MaxItems" only by the Edit branch, and shown only for Edit with a
        /// non-zero Suggest.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Maximum number of records used in suggest")]
        [DefaultValue(5)]
        [Category("Control Info")]
        [NodePropertyDefinition]
        public int SuggestMaxItems
        {
            get { return GetPropertyValue<int>("SuggestMaxItems"); }
            set { this.SetPropertyValue("SuggestMaxItems", value); }
        }


        /// <summary>
        /// Shown for DynamicComboBox, DynamicList, ComboBox, Listbox and RadioButton only; those
        /// same five branches write it as "AddEmptyItem".
        /// </summary>
        [Category("Control Info")]
        [DefaultValue(false)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        public bool EmptyItem
        {
            get { return GetPropertyValue<bool>("EmptyItem"); }
            set { this.SetPropertyValue("EmptyItem", value); }
        }

        /// <summary>
        /// Shown only while EmptyItem is true; the ComboBox, Listbox and RadioButton branches write
        /// it only when EmptyItem is set, while both dynamic branches write it every time.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        [DefaultValue("GX_EmptyItemText")]
        [NodePropertyDefinition]
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        [Category("Control Info")]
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
        /// The Switch control has its own checked/unchecked pair, separate from
        /// CheckedValue/UncheckValue, and these are packed into a properties XML string instead of
        /// being written as plain keys.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Description("Checked Value")]
        [Category("Control Info")]
        public string SwitchCheckedValue
        {
            get { return GetPropertyValue<string>("SwitchCheckedValue"); }
            set { this.SetPropertyValue("SwitchCheckedValue", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Description("Unchecked Value")]
        [Category("Control Info")]
        public string SwitchUncheckedValue
        {
            get { return GetPropertyValue<string>("SwitchUncheckedValue"); }
            set { this.SetPropertyValue("SwitchUncheckedValue", value); }
        }

        /// <summary>
        /// For a CheckBox, IsValid requires a non-empty string here; for other control types any
        /// value passes.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        [BaseDesignerNodeValidResolver("ControlType")]
        public string CheckedValue
        {
            get { return GetPropertyValue<string>("CheckedValue"); }
            set { this.SetPropertyValue("CheckedValue", value); }
        }

        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        public string UncheckValue
        {
            get { return GetPropertyValue<string>("UncheckValue"); }
            set { this.SetPropertyValue("UncheckValue", value); }
        }

        /// <summary>
        /// The default is given as an SDTITEM enum value while the property is typed
        /// ATT.RadioDirection_Enum, so the default depends on the numeric value of Horizontal; the
        /// RadioButton branch writes it as an int under "ControlDirection".
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        [DefaultValue(SDTITEM.RadioDirection_Enum.Horizontal)]
        public ATT.RadioDirection_Enum RadioDirection
        {
            get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
            set { this.SetPropertyValue("RadioDirection", value); }
        }

        /// <summary>
        /// Conditions feed the "ControlWhere" key; the Edit and DynamicList branches skip it when
        /// its text is blank, while the DynamicComboBox branch writes it whenever the object
        /// exists.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { this.SetPropertyValue("Conditions", value); }
        }

        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [NodePropertyDefinition]
        [Category("Control Info")]
        public ParseAttributesList InstantiatedAttributes
        {
            get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
            set { this.SetPropertyValue("InstantiatedAttributes", value); }
        }

        /// <summary>
        /// Values is written through the type converter registered for its type, producing one
        /// string under "ControlValues" for ComboBox, Listbox and RadioButton.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition]
        [Category("Control Info")]
        public CT_GXTXVAL_type Values
        {
            get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
            set { this.SetPropertyValue("Values", value); }
        }
        #endregion

        /// <summary>
        /// Adds the entries for the current ControlType into the caller's dictionary, so the
        /// dictionary must not already hold any key the chosen branch adds, because Dictionary.Add
        /// throws on a duplicate key. A control type without a case adds nothing and does not
        /// throw.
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

                case LanviRaControlType_Enum.DynamicList:
                    SetDynamicListBoxControlInfo(ref properties);
                    break;

                case LanviRaControlType_Enum.Listbox:
                    SetListBoxControlInfo(ref properties);
                    break;

                case LanviRaControlType_Enum.RadioButton:
                    SetRadioButtonControlInfo(ref properties);
                    break;

                case LanviRaControlType_Enum.Switch:
                    SetSwitchControlInfo(ref properties);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Unlike the other branches, Switch writes ControlType as the text "Switch". The XML
        /// wrapper is built only when at least one value is non-empty: with checked "Y" and an
        /// empty unchecked value, only the CheckedValue element is placed between
        /// &lt;Properties&gt; and &lt;/Properties&gt;.
        /// </summary>
        private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", "Switch");
            if (!string.IsNullOrEmpty(SwitchCheckedValue) || !string.IsNullOrEmpty(SwitchUncheckedValue))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("<Properties>");
                if (!string.IsNullOrEmpty(SwitchCheckedValue))
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("CheckedValue", SwitchCheckedValue));
                if (!string.IsNullOrEmpty(SwitchUncheckedValue))
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("UncheckedValue", SwitchUncheckedValue));
                sb.Append("</Properties>");
                properties.Add("WebUserControlProperties", sb.ToString());
            }
        }

        /// <summary>
        /// The same key set as the ComboBox branch: AddEmptyItem always, EmptyItemText only when
        /// EmptyItem is true, and ControlValues only when Values exists.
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
        /// Writes every dynamic-list setting. A DataSourceFrom value other than Attributes or
        /// DataProvider writes no "DataSourceFrom" key. The DataProvider entry is the reference
        /// object itself, not a name.
        /// </summary>
        private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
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
            // Only attribute-based item references are written; the attribute is looked up by its
            // key in the form's model and its name is used, so a reference based on anything else
            // produces no key.
            if (ItemValues != null)
                if (ItemValues.BasedOn == BasedOnType.Attribute)
                    properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
            if (ItemDescriptions != null)
                if (ItemDescriptions.BasedOn == BasedOnType.Attribute)
                    properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
            // The Conditions text is trimmed only for this emptiness test; the untrimmed Data is
            // what gets written.
            if (Conditions != null)
                if (!Conditions.Data.Trim().Equals(string.Empty))
                    properties.Add("ControlWhere", Conditions.Data);
            if (InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
            if (DataProviderItemValues != null)
                properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
            if (DataProviderItemDescriptions != null)
                properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
            // These flags are written whether or not the designer shows them; FilterOperator is
            // written as its numeric value.
            properties.Add("FilterOperator", (int)FilterOperator);
            properties.Add("ControlSortDescription", SortDescriptions);
            properties.Add("CaseSensitive", CaseSensitive);
            properties.Add("AddEmptyItem", EmptyItem);
            properties.Add("EmptyItemText", EmptyItemText);
            properties.Add("NotifyContextChange", NotifyContextChange);
        }

        /// <summary>
        /// Matches the DynamicList branch, except that it writes ControlWhere without the
        /// blank-text test and writes no CaseSensitive key.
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
            if (ItemValues != null)
            {
                if (ItemValues.BasedOn == BasedOnType.Attribute)
                    properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
            }

            if (ItemDescriptions != null)
            {
                if (ItemDescriptions.BasedOn == BasedOnType.Attribute)
                    properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
            }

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
        /// The same key set as the Listbox branch, with ControlType written as its numeric value.
        /// </summary>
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
        /// ControlTitle is skipped when null, but the checked and unchecked values are written even
        /// when null; IsValid is what requires them to be non-empty for a CheckBox.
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
        /// RadioButton combines the static Values list with its direction and the empty-item
        /// settings.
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
                properties.Add("EmptyItemText", EmptyItemText);
        }

        /// <summary>
        /// Edit writes Suggest as an int under "EditAutocomplete", next to InputType, the
        /// attribute-based item names and the suggest options.
        /// </summary>
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)ControlType);
            properties.Add("EditAutocomplete", (int)Suggest);
            properties.Add("InputType", (int)InputType);
            if (ItemValues != null)
                if (ItemValues.BasedOn == BasedOnType.Attribute)
                    properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
            if (ItemDescriptions != null)
                if (ItemDescriptions.BasedOn == BasedOnType.Attribute)
                    properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
            if (Conditions != null)
                if (!Conditions.Data.Trim().Equals(string.Empty))
                    properties.Add("ControlWhere", Conditions.Data);
            if (InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

            properties.Add("FilterOperator", (int)FilterOperator);
            properties.Add("MaxItems", SuggestMaxItems);
            properties.Add("ControlSortDescription", SortDescriptions);
            properties.Add("CaseSensitive", CaseSensitive);
            properties.Add("NotifyContextChange", NotifyContextChange);
        }

        #region INodeIsVisibleProperty Members
        /// <summary>
        /// He determines the visibility of a property given 
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            // ControlType is read from the property bag as ATT.ControlType_Enum, but the property
            // is declared as LanviRaControlType_Enum. This works only while the two enums
            // share numeric values. Switch has its own case, which reads it as the LanviRa
            // enum.
            ATT.ControlType_Enum controlType;
            ATT.DataSourceFrom_Enum dataSourceFrom;
            // Each property that carries a visibility resolver attribute needs a case here; an
            // unlisted name reaches the default case and throws, naming both the property and this
            // node's path.
            switch (propertyName)
            {
                // The four data-provider properties are visible only for DynamicComboBox or
                // DynamicList whose DataSourceFrom is DataProvider; every other control type hides
                // them.
                case "DataProvider":
                case "Parameters":
                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                    {
                        controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicList)
                            return dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider;
                        return false;
                    }
                // The checkbox title and the two check values are shown only for CheckBox.
                case "ControlTitle":
                case "CheckedValue":
                case "UncheckValue":
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.CheckBox;
                // The suggest options are shown only for an Edit whose Suggest has a non-zero
                // numeric value; Suggest is compared as an int, not against a named member.
                case "SuggestMaxItems":
                case "FilterOperator":
                case "CaseSensitive":
                    {
                        if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") != ATT.ControlType_Enum.Edit) return false;
                        return ((int)propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest")) != 0;
                    }
                // Edit shows ItemDescriptions only with Descriptions input; dynamic controls show
                // it only when not fed by a data provider, where the data-provider description
                // field is used instead.
                case "ItemDescriptions":
                    {
                        dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        if (controlType == ATT.ControlType_Enum.Edit)
                            return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
                        if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicList)
                            return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
                        return false;
                    }
                // For Edit, either a non-zero Suggest or Descriptions input is enough: Edit with
                // Suggest 0 and Descriptions input returns true, while Suggest 0 with any other
                // input returns false.
                case "ItemValues":
                    {
                        dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        if (controlType == ATT.ControlType_Enum.Edit)
                        {
                            if (((int)propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest")) != 0) return true;
                            return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
                        }
                        if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicList)
                            return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
                        return false;
                    }
                // Dynamic controls always show SortDescriptions; Edit shows it only when Suggest
                // is non-zero; every other type hides it.
                case "SortDescriptions":
                    {
                        controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicList) return true;
                        if (controlType != ATT.ControlType_Enum.Edit) return false;
                        return ((int)propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest")) != 0;
                    }
                case "InputType":
                case "Suggest":
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit;
                case "SwitchCheckedValue":
                case "SwitchUncheckedValue":
                    // Switch is read here as LanviRaControlType_Enum, so this case does not depend
                    // on ATT.ControlType_Enum having a matching member.
                    return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch;
                case "RadioDirection":
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.RadioButton;
                // The dynamic check and the Edit checks here read DataSourceFrom, Suggest and
                // InputType from this node's own properties, while ControlType comes from
                // propertyBag.
                case "InstantiatedAttributes":
                case "Conditions":
                    {
                        controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        if ((controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicList) && DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
                            return true;
                        if (controlType != ATT.ControlType_Enum.Edit) return false;
                        if (((int)Suggest) != 0) return true;
                        return InputType == ATT.InputType_Enum.Descriptions;
                    }
                // The five list-like control types are the same ones whose generator branches
                // write "AddEmptyItem".
                case "EmptyItem":
                    {
                        controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        return controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicList || controlType == ATT.ControlType_Enum.ComboBox || controlType == ATT.ControlType_Enum.Listbox || controlType == ATT.ControlType_Enum.RadioButton;
                    }
                // EmptyItem is tested first, so the text is hidden for any control type while
                // EmptyItem is false.
                case "EmptyItemText":
                    {
                        controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        if (!propertyBag.GetPropertyValue<bool>("EmptyItem")) return false;
                        return controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicList || controlType == ATT.ControlType_Enum.ComboBox || controlType == ATT.ControlType_Enum.Listbox || controlType == ATT.ControlType_Enum.RadioButton;
                    }
                // Only the static list types use Values; the dynamic types take their items from
                // attributes or a data provider instead.
                case "Values":
                    {
                        controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        return controlType == ATT.ControlType_Enum.ComboBox || controlType == ATT.ControlType_Enum.Listbox || controlType == ATT.ControlType_Enum.RadioButton;
                    }
                case "DataSourceFrom":
                    {
                        controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        return controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicList;
                    }
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }
        #endregion


        #region INodeValidProperty Members
        /// <summary>
        /// He determines the validity of a property given 
        /// </summary>
        public bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
        {
            ATT.ControlType_Enum controlType;
            ATT.DataSourceFrom_Enum dataSourceFrom;
            // Only the six property names with a validity resolver are handled; any other name
            // throws, with the property name in the message.
            switch (propertyName)
            {
                // For a CheckBox the value must be a non-empty string; a value of another type
                // becomes null under the "as string" cast and is rejected.
                case "CheckedValue":
                case "UncheckValue":
                    {
                        if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") != ATT.ControlType_Enum.CheckBox) return true;
                        return !string.IsNullOrEmpty(value as string);
                    }
                // ItemValues must be non-null when Edit has a non-zero Suggest or Descriptions
                // input, or when a dynamic control is fed by attributes; every other combination
                // accepts null.
                case "ItemValues":
                    {
                        controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        if (controlType == ATT.ControlType_Enum.Edit)
                        {
                            if (((int)propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest")) != 0) return value != null;
                            if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions) return value != null;
                            return true;
                        }
                        if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicList)
                        {
                            if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider) return true;
                            return value != null;
                        }
                        return true;
                    }
                // Mirrors the ItemValues rule, except that Suggest does not matter for Edit: only
                // Descriptions input makes the value required.
                case "ItemDescriptions":
                    {
                        controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        if (controlType == ATT.ControlType_Enum.Edit)
                        {
                            if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") != ATT.InputType_Enum.Descriptions) return true;
                            return value != null;
                        }
                        if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicList)
                        {
                            if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider) return true;
                            return value != null;
                        }
                        return true;
                    }
                // A null value or a non-DataProvider source always passes. When no data provider
                // is set, KBObjectReferenceToDataProvider gives null and
                // SDTDataProviderContainsItem returns true, so only a chosen provider whose output
                // SDT root lacks the named item fails.
                case "DataProviderItemValues":
                    {
                        if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider) return true;
                        if (value == null) return true;
                        return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
                    }
                // Uses the same rule as DataProviderItemValues, looking the value up in the root
                // of the data provider's output SDT.
                case "DataProviderItemDescriptions":
                    {
                        if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider) return true;
                        if (value == null) return true;
                        return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
                    }
                default:
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
            }
        }

        /// <summary>
        /// Every check appends its own error and clears ret instead of returning early, so one pass
        /// can report several problems, and the result is false if any check failed.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool ret = true;

            // Switch is accepted only when the root web form node's WebFormGenerator is RWD.
            if (this.ControlType == LanviRaControlType_Enum.Switch)
            {
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RWD)
                {
                    output.Add(new OutputError(LanviRa.Resources.Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    ret = false;
                }
            }
            // The data provider checks cover both dynamic control types and Edit with Descriptions
            // input, and in each case they run only when DataSourceFrom is DataProvider.
            if (this.ControlType == LanviRaControlType_Enum.DynamicComboBox || this.ControlType == LanviRaControlType_Enum.DynamicList
                || (this.ControlType == LanviRaControlType_Enum.Edit && this.InputType == ATT.InputType_Enum.Descriptions))
            {
                if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
                {
                    if (this.DataProvider != (KBObjectReference)null)
                    {
                        var dp = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;

                        // The data provider's "OutputSDT" property gives the SDT whose root items
                        // are matched against the chosen field names; if it does not resolve to an
                        // SDT, only the not-found error is reported.
                        var sdt = ((PropertiesObject)dp).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dp.Model) as SDT;
                        if (sdt == null)
                        {
                            output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.DataProviderOutputSDTNotFound, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                            ret = false;
                        }
                        else
                        {
                            // The value field must be non-empty and must name a root-level item,
                            // compared case-insensitively: "customerid" matches an item named
                            // "CustomerId". A missing match makes FirstOrDefault return null,
                            // which fails the "is SDTItem" test.
                            string dpItemValue = this.DataProviderItemValues;
                            if (String.IsNullOrEmpty(dpItemValue))
                            {
                                output.Add(new OutputError(LanviRa.Resources.Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
                                ret = false;
                            }
                            else if (!(sdt.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
                            {
                                output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FieldNotFoundInDataProvider, dpItemValue, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                                ret = false;
                            }

                            // The description field is checked apart from the value field, so both
                            // empty-field errors can appear together.
                            string dpItemDescription = this.DataProviderItemDescriptions;
                            if (String.IsNullOrEmpty(dpItemDescription))
                            {
                                output.Add(new OutputError(LanviRa.Resources.Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
                                ret = false;
                            }
                            else
                            {
                                SDTItem sdtItem = sdt.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
                                if (sdtItem == null)
                                {
                                    output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FieldNotFoundInDataProvider, dpItemDescription, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                                    ret = false;
                                }
                                else if (sdtItem.Type != eDBType.CHARACTER && sdtItem.Type != eDBType.VARCHAR && sdtItem.Type != eDBType.LONGVARCHAR)
                                {
                                    output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.DataProviderItemDescriptionMustBeString, dpItemValue), MessageLevel.Error, new FormDesignerPosition(this)));
                                    ret = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // DataProvider source without a chosen provider adds this error and skips
                        // the SDT checks.
                        output.Add(new OutputError(LanviRa.Resources.Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                        ret = false;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// A missing provider counts as containing the item, so validation passes until a provider
        /// is chosen; otherwise the value's text is looked up with GetItem on the root of the
        /// provider's output SDT.
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == (KBObject)null) return true;
            else return (((PropertiesObject)(dataProvider)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItem(value.ToString()) != null;
        }

        /// <summary>
        /// Returns null for a null reference and also when the referenced object is not a
        /// DataProvider, because of the "as" cast.
        /// </summary>
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            if (objectReference == (KBObjectReference)null) return null;
            else return objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
        }

        /// <summary>
        /// The type comes from the parent: the object a VariableNode is based on, or the attribute
        /// of an AttributeNode. A parent of either kind with nothing set gives null, and any other
        /// parent throws.
        /// </summary>
        public ITypedObject GetTypedObject()
        {
            if (this.Parent as VariableNode != null)
                if ((this.Parent as VariableNode).BasedOn != null)
                    return KBObject.Get(this.FormDesignerPart.Model, ((VariableNode)this.Parent).BasedOn.ObjKey) as ITypedObject;
                else
                    return null;
            else if (this.Parent as AttributeNode != null)
                if ((this.Parent as AttributeNode).Attribute != null)
                    return (this.Parent as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as ITypedObject;
                else
                    return null;
            else
                throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo);
        }

        /// <summary>
        /// Returns true for each handled name even when the value it supplies is null; an unknown
        /// name throws, naming the property and this node's path.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            DataProvider dp;
            switch (propertyName)
            {
                case "DataProviderItemValues":
                    {
                        // Picks the first leaf SDT item whose type equals the parent's data type:
                        // a NUMERIC parent attribute with SDT items Code (NUMERIC) and Name
                        // (CHARACTER) gets "Code".
                        dp = this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                        value = null;
                        if (dp != (KBObject)null)
                            value = GetFirstSDTItemByType(dp, GetDataType(this.Parent));
                        return true;
                    }
                case "DataProviderItemDescriptions":
                    {
                        // Only exact CHARACTER items are chosen, so an SDT whose text items are
                        // all VARCHAR yields a null default.
                        dp = this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                        value = null;
                        if (dp != (KBObject)null)
                            value = GetFirstSDTItemByType(dp, eDBType.CHARACTER);
                        return true;
                    }
                case "ItemValues":
                    {
                        // Only a variable parent based on an attribute gets a default, a reference
                        // to that attribute's key; attribute parents and other variables get null.
                        if (this.Parent as VariableNode != null)
                        {
                            VariableNode varNode = this.Parent as VariableNode;
                            if (varNode.IsBasedOnAttribute())
                                value = new BasedOnReference(varNode.BasedOn.ObjKey);
                            else
                                value = null;
                        }
                        else
                            value = null;

                        return true;
                    }
                default:
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Walks the output SDT root's SDTItem entries in order and returns the name of the first
        /// leaf whose type matches, or null when none matches.
        /// </summary>
        private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
        {
            object ret = null;
            foreach (SDTItem item in ((StructureItem<SDTLevelEntity>)(((PropertiesObject)dataProvider).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root).GetItems<SDTItem>())
            {
                if (item is LeafItem<SDTItemEntity>)
                    if ((item as LeafItem<SDTItemEntity>).IsLeafItem)
                        if (item.Type == type)
                        {
                            ret = (item as LeafItem<SDTItemEntity>).Name;
                            break;
                        }
            }

            return ret;
        }

        /// <summary>
        /// An attribute parent gives its attribute's type; a variable parent with no BasedOn
        /// reference falls back to NUMERIC; any other node throws, which is why varNode is always
        /// assigned past this point.
        /// </summary>
        private eDBType GetDataType(BaseDesignerNode node)
        {
            VariableNode varNode;
            if (node is AttributeNode)
                return (((AttributeNode)node).Attribute.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute).Type;
            else if (node is VariableNode)
                varNode = node as VariableNode;
            else
                throw new WebPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);

            if (varNode.BasedOn == null)
                return eDBType.NUMERIC;
            else
                return (varNode.BasedOn.GetTypedObject((KBModel)FormDesignerPart.Model).Type);
        }
        #endregion


        #region IVariablesGenerator Members
        /// <summary>
        /// Being an iterator, this runs only when the result is enumerated. It yields at most one
        /// variable, and only for a dynamic list or combo that has an AdvancedFilters ancestor and
        /// takes its data from a data provider.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (ControlType == LanviRaControlType_Enum.DynamicList || ControlType == LanviRaControlType_Enum.DynamicComboBox)
                if (this.GetParent<AdvancedFilters>() != null)
                    if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
                    {
                        SDT sdt = ((PropertiesObject)DataProvider.GetKBObject(FormDesignerPart.Model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
                        Genexus.Common.Variable sdtVariable = new Genexus.Common.Variable(varPart);
                        // A provider whose OutputCollection flag is set types the variable on the
                        // whole SDT; otherwise the variable is typed on the SDT level named by the
                        // root's CollectionItemName.
                        if (((PropertiesObject)DataProvider.GetKBObject(FormDesignerPart.Model)).GetPropertyValue<bool>("OutputCollection"))
                        {
                            CommonHelpers.DefineVariableOnSDT(sdtVariable, sdt);
                        }
                        else
                        {
                            CommonHelpers.DefineVariableOnSDTLevel(sdtVariable, sdt, sdt.SDTStructure.Root.CollectionItemName);
                        }
                        yield return new FormVariable(sdtVariable, "DataProviderSdtItem");
                    }
        }
        #endregion

        /// <summary>
        /// Returns the same fixed help page identifier whatever the ControlType is.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }
    }
}
