/*
 * Holds the settings of one form control (edit, check box, combo, list box, radio button, switch
 * and their dynamic variants) for the attribute or variable node that is this node's parent, and
 * turns them into the output the form generator consumes. Every setting is stored in the node's
 * property bag under its own name. The designer asks IsVisibleProperty, IsValid and
 * GetDefaultValue about single settings, while the resolver attributes on each property name the
 * other settings it depends on. GetControlInfoProperties writes the settings for the current
 * ControlType into a dictionary. InternalValidateData checks data provider wiring and switch
 * support. GetVariables contributes one SDT variable for dynamic lists that take their data from a
 * data provider inside advanced filters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Common.Framework;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Types;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Interfaces;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using ModelInitializer = Jalnora.GXplorer.Common.ModelInitializer;
using LanviRa.Resources;
using SELDAZO.Packages.Editors.UI;
using Jalnora.SELDAZO.Common.Helpers;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.UserControl, "DP_SDT_ITEM_{InternalName}", true)]
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, ImageProperties="ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
    {
        /// <summary>
        /// The control kind drives everything else: GetControlInfoProperties picks one Set* method
        /// from it, and almost every visibility and validity rule below starts by comparing it.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [DefaultValue(ATT.ControlType_Enum.Edit)]
        [Description("")]
        public new LanviRaControlType_Enum ControlType
        {
            // Each property reads and writes the property bag by its own name, so the key string
            // must stay equal to the name that IsVisibleProperty, IsValid and the resolver
            // attributes use.
            get { return this.GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
            set { this.SetPropertyValue("ControlType",value); }
        }
        /// <summary>
        /// Shown only for Edit. Any value other than No makes CaseSensitive, SuggestMaxItems,
        /// FilterOperator and SortDescriptions visible and makes ItemValues required.
        /// SetEditControlInfo sends it as the integer EditAutocomplete.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [DefaultValue(ATT.Suggest_Enum.No)]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.Suggest_Enum Suggest
        {
            get { return this.GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
            set { this.SetPropertyValue("Suggest",value); }
        }
        /// <summary>
        /// Emitted as NotifyContextChange by every Set* method except the switch one.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [DefaultValue(false)]
        public bool NotifyContextChange
        {
            get { return this.GetPropertyValue<bool>("NotifyContextChange"); }
            set { this.SetPropertyValue("NotifyContextChange",value); }
        }
        /// <summary>
        /// Shown only for Edit. When it is Descriptions on an Edit, ItemValues and ItemDescriptions
        /// become visible and required, and InternalValidateData also checks the data provider
        /// settings. Edit and both dynamic kinds emit it as an integer.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.InputType_Enum InputType
        {
            get { return this.GetPropertyValue<ATT.InputType_Enum>("InputType"); }
            set { this.SetPropertyValue("InputType",value); }
        }
        /// <summary>
        /// Shown only for dynamic combo and list boxes. Attributes exposes ItemValues,
        /// ItemDescriptions, Conditions and InstantiatedAttributes. DataProvider exposes
        /// DataProvider, Parameters and the two DataProviderItem fields instead.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.DataSourceFrom_Enum DataSourceFrom
        {
            get { return this.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
            set { this.SetPropertyValue("DataSourceFrom",value); }
        }
        /// <summary>
        /// Reference to a data provider object. Validation, default values and GetVariables all
        /// resolve it in the form's model and then follow its OutputSDT property to the structure
        /// whose fields feed the list.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        public KBObjectReference DataProvider
        {
            get { return this.GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { this.SetPropertyValue("DataProvider",value); }
        }
        /// <summary>
        /// The dynamic Set* methods emit its Data as DataProviderParameters whenever the object is
        /// set, whatever DataSourceFrom holds.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        public ObjectParametersType Parameters
        {
            get { return this.GetPropertyValue<ObjectParametersType>("Parameters"); }
            set { this.SetPropertyValue("Parameters",value); }
        }
        /// <summary>
        /// Its default comes from GetDefaultValue: the parent variable's based-on attribute, if
        /// there is one. It is emitted as ControlItemValues holding the attribute's name, and only
        /// when the reference is based on an attribute.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public BasedOnReference ItemValues
        {
            get { return this.GetPropertyValue<BasedOnReference>("ItemValues"); }
            set { this.SetPropertyValue("ItemValues",value); }
        }
        /// <summary>
        /// Emitted as ControlItemDescription holding the attribute's name, and only when the
        /// reference is based on an attribute. It is required for an Edit with InputType
        /// Descriptions and for dynamic lists fed from attributes.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public BasedOnReference ItemDescriptions
        {
            get { return this.GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
            set { this.SetPropertyValue("ItemDescriptions",value); }
        }
        /// <summary>
        /// Name of a field in the data provider's output SDT. It defaults to the first leaf field
        /// whose type equals the parent's data type. When the source is a data provider,
        /// InternalValidateData requires it to be non-empty and present among the root items.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Description("ItemValues")]
        public string DataProviderItemValues
        {
            get { return this.GetPropertyValue<string>("DataProviderItemValues"); }
            set { this.SetPropertyValue("DataProviderItemValues",value); }
        }
        /// <summary>
        /// Name of an output SDT field used as item text. It defaults to the first CHARACTER leaf
        /// field, and validation also requires the chosen field to be CHARACTER, VARCHAR or
        /// LONGVARCHAR.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Description("ItemDescriptions")]
        public string DataProviderItemDescriptions
        {
            get { return this.GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { this.SetPropertyValue("DataProviderItemDescriptions",value); }
        }
        /// <summary>
        /// Emitted as ControlSortDescription by the Edit and both dynamic Set* methods. It is
        /// visible for dynamic lists, and for Edit only while Suggest is on.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public bool SortDescriptions
        {
            get { return this.GetPropertyValue<bool>("SortDescriptions"); }
            set { this.SetPropertyValue("SortDescriptions",value); }
        }
        /// <summary>
        /// Visible only for Edit with suggest. The Edit and both dynamic Set* methods emit it as an
        /// integer.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        public ATT.FilterOperator_Enum FilterOperator
        {
            get { return this.GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
            set { this.SetPropertyValue("FilterOperator",value); }
        }
        /// <summary>
        /// Emitted by the Edit and dynamic list box methods only. The dynamic combo box output has
        /// no CaseSensitive key.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        public bool CaseSensitive
        {
            get { return this.GetPropertyValue<bool>("CaseSensitive"); }
            set { this.SetPropertyValue("CaseSensitive",value); }
        }
        /// <summary>
        /// Emitted as MaxItems, and only by the Edit method.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [DefaultValue(5)]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Maximum number of records used in suggest")]
        public int SuggestMaxItems
        {
            get { return this.GetPropertyValue<int>("SuggestMaxItems"); }
            set { this.SetPropertyValue("SuggestMaxItems",value); }
        }
        /// <summary>
        /// Emitted as AddEmptyItem for combo, list box, radio button and both dynamic kinds. When
        /// true it also makes EmptyItemText visible.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        public bool EmptyItem
        {
            get { return this.GetPropertyValue<bool>("EmptyItem"); }
            set { this.SetPropertyValue("EmptyItem",value); }
        }
        /// <summary>
        /// The static combo, list box and radio methods emit it only while EmptyItem is true. Both
        /// dynamic methods emit it unconditionally.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [DefaultValue("GX_EmptyItemText")]
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        public string EmptyItemText
        {
            get { return this.GetPropertyValue<string>("EmptyItemText"); }
            set { this.SetPropertyValue("EmptyItemText",value); }
        }
        /// <summary>
        /// Visible only for CheckBox. It is emitted whenever it is not null, so an empty string is
        /// still written.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public string ControlTitle
        {
            get { return this.GetPropertyValue<string>("ControlTitle"); }
            set { this.SetPropertyValue("ControlTitle",value); }
        }
        /// <summary>
        /// The switch values are not separate keys. SetSwitchControlInfo packs them into the
        /// XML-like WebUserControlProperties string.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Description("Checked Value")]
        public string SwitchCheckedValue
        {
            get { return this.GetPropertyValue<string>("SwitchCheckedValue"); }
            set { this.SetPropertyValue("SwitchCheckedValue",value); }
        }
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Description("Unchecked Value")]
        public string SwitchUncheckedValue
        {
            get { return this.GetPropertyValue<string>("SwitchUncheckedValue"); }
            set { this.SetPropertyValue("SwitchUncheckedValue",value); }
        }
        /// <summary>
        /// For CheckBox, IsValid rejects a null or empty value. SetCheckBoxControlInfo always
        /// writes it as ControlCheckValue, even when it is null.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [BaseDesignerNodeValidResolver("ControlType")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public string CheckedValue
        {
            get { return this.GetPropertyValue<string>("CheckedValue"); }
            set { this.SetPropertyValue("CheckedValue",value); }
        }
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        public string UncheckValue
        {
            get { return this.GetPropertyValue<string>("UncheckValue"); }
            set { this.SetPropertyValue("UncheckValue",value); }
        }
        /// <summary>
        /// Emitted as the integer ControlDirection, and only for RadioButton.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.RadioDirection_Enum RadioDirection
        {
            get { return this.GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
            set { this.SetPropertyValue("RadioDirection",value); }
        }
        /// <summary>
        /// Its Data text becomes ControlWhere. The list box and Edit methods skip it when the text
        /// is blank after trimming.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        public ConditionType Conditions
        {
            get { return this.GetPropertyValue<ConditionType>("Conditions"); }
            set { this.SetPropertyValue("Conditions",value); }
        }
        /// <summary>
        /// Its Data text becomes ControlRestrictedBy whenever the object is set.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        public ParseAttributesList InstantiatedAttributes
        {
            get { return this.GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
            set { this.SetPropertyValue("InstantiatedAttributes",value); }
        }
        /// <summary>
        /// Fixed item list for combo, list box and radio button. It is written through its
        /// TypeDescriptor converter as one string under ControlValues.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public CT_GXTXVAL_type Values
        {
            get { return this.GetPropertyValue<CT_GXTXVAL_type>("Values"); }
            set { this.SetPropertyValue("Values",value); }
        }
        /// <summary>
        /// Adds the generator keys for the current ControlType to the caller's dictionary. Any
        /// other control kind adds nothing. Each Set* method uses Dictionary.Add, which throws on
        /// an existing key, so the dictionary must not already hold keys such as ControlType or
        /// NotifyContextChange. The ref on the helpers does not matter here: they only add entries
        /// to the same instance the caller holds.
        /// </summary>
        internal void GetControlInfoProperties(Dictionary<string, Object> properties)
        {
            switch (this.ControlType)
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
                default:
                    break;
            }
        }
        /// <summary>
        /// Example: SwitchCheckedValue "Y" and an empty SwitchUncheckedValue give ControlType
        /// "Switch" plus WebUserControlProperties made of "&lt;Properties&gt;", the CheckedValue
        /// fragment from Helpers.GetPropertyObjectString, and "&lt;/Properties&gt;".
        /// </summary>
        private void SetSwitchControlInfo(ref Dictionary<string, Object> properties)
        {
            StringBuilder controlProperties;
            // Unlike every other control kind, which stores the enum as an integer, the switch
            // stores the literal string "Switch".
            properties.Add("ControlType", "Switch");
            // When both values are null or empty, no property block is written at all, and only
            // the ControlType entry is added.
            if (!string.IsNullOrEmpty(this.SwitchCheckedValue) || !string.IsNullOrEmpty(this.SwitchUncheckedValue))
            {
                controlProperties = new StringBuilder();
                controlProperties.Append("<Properties>");
                if (!string.IsNullOrEmpty(this.SwitchCheckedValue))
                {
                    controlProperties.Append(Helpers.GetPropertyObjectString("CheckedValue", this.SwitchCheckedValue));
                }
                if (!string.IsNullOrEmpty(this.SwitchUncheckedValue))
                {
                    controlProperties.Append(Helpers.GetPropertyObjectString("UncheckedValue", this.SwitchUncheckedValue));
                }
                controlProperties.Append("</Properties>");
                properties.Add("WebUserControlProperties", controlProperties.ToString());
            }
        }
      
        /// <summary>
        /// A static list box writes the type, the empty-item settings and its fixed Values. It
        /// writes none of the item, condition or data provider keys.
        /// </summary>
        private void SetListBoxControlInfo(ref Dictionary<string, Object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);
            properties.Add("AddEmptyItem", this.EmptyItem);
            if (this.EmptyItem)
            {
                properties.Add("EmptyItemText", this.EmptyItemText);
            }
            properties.Add("NotifyContextChange", this.NotifyContextChange);
            if (this.Values != null)
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
        }
        /// <summary>
        /// A dynamic list box writes every list-related key. The optional ones appear only when
        /// their source property is set, while the filter, sort, case and empty-item keys are
        /// always written.
        /// </summary>
        private void SetDynamicListBoxControlInfo(ref Dictionary<string, Object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);
            properties.Add("InputType", (int)this.InputType);
            // DataSourceFrom is written as the enum's name text, not as an integer. Any value
            // other than these two adds no key.
            if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
            {
                properties.Add("DataSourceFrom", "Attributes");
            }
            else if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
            {
                properties.Add("DataSourceFrom", "DataProvider");
            }
            // The KBObjectReference itself is stored rather than a name. It is added whenever it
            // is set, even if DataSourceFrom is Attributes.
            if (this.DataProvider != null)
                properties.Add("DataProvider", this.DataProvider);
            if (this.Parameters != null)
                properties.Add("DataProviderParameters", this.Parameters.Data);
            // The attribute key is resolved in the designer part's model, and only the attribute's
            // name goes into the dictionary.
            if (this.ItemValues!=null && this.ItemValues.BasedOn==BasedOnType.Attribute)
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
            if (this.ItemDescriptions!= null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
            {
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
            }
            // Conditions whose text is only whitespace are left out. For example "  " trims to ""
            // and adds no ControlWhere.
            if (this.Conditions != null && !String.IsNullOrEmpty(this.Conditions.Data.Trim()))
            {
                properties.Add("ControlWhere", this.Conditions.Data);
            }
            if (this.InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            }
            // Only null is skipped here. An empty field name is still written as
            // DPItemValuesFieldSpecifier.
            if (this.DataProviderItemValues != null)
                properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
            if (this.DataProviderItemDescriptions != null)
                properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("CaseSensitive", this.CaseSensitive);
            properties.Add("AddEmptyItem", this.EmptyItem);
            properties.Add("EmptyItemText", this.EmptyItemText);
            properties.Add("NotifyContextChange", this.NotifyContextChange);
        }
        /// <summary>
        /// Writes the same keys as the dynamic list box, except that no CaseSensitive key is
        /// written and ControlWhere is added whenever Conditions exists, without the blank-text
        /// test.
        /// </summary>
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, Object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);
            properties.Add("InputType", (int)InputType);
            if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
            {
                properties.Add("DataSourceFrom", "Attributes");
            }
            else if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
            {
                properties.Add("DataSourceFrom", "DataProvider");
            }
            if (this.DataProvider != null)
                properties.Add("DataProvider", this.DataProvider);
            if (this.Parameters != null)
                properties.Add("DataProviderParameters", this.Parameters.Data);
            if (this.ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
            if (this.ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
            if (this.DataProviderItemValues != null)
                properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
            if (this.DataProviderItemDescriptions != null)
                properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
            if (this.Conditions != null)
                properties.Add("ControlWhere", this.Conditions.Data);
            if (this.InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("AddEmptyItem", this.EmptyItem);
            properties.Add("EmptyItemText", this.EmptyItemText);
            properties.Add("NotifyContextChange", this.NotifyContextChange);
        }
        /// <summary>
        /// Writes the same keys as the static list box: type, AddEmptyItem, the optional
        /// EmptyItemText, NotifyContextChange and ControlValues.
        /// </summary>
        private void SetComboBoxControlInfo(ref Dictionary<string, Object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);

            properties.Add("AddEmptyItem", this.EmptyItem);
            if (this.EmptyItem)
            {
                properties.Add("EmptyItemText", this.EmptyItemText);
            }
            properties.Add("NotifyContextChange", this.NotifyContextChange);

            if (this.Values != null)
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
        }

        /// <summary>
        /// The check and uncheck values are always added, while the title is added only when it is
        /// not null.
        /// </summary>
        private void SetCheckBoxControlInfo(ref Dictionary<string, Object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);
            if (this.ControlTitle != null)
                properties.Add("ControlTitle", this.ControlTitle);
            properties.Add("ControlCheckValue", this.CheckedValue);
            properties.Add("ControlUnCheckValue", this.UncheckValue);
            properties.Add("NotifyContextChange", this.NotifyContextChange);
        }
        /// <summary>
        /// Writes the fixed values, the direction and the empty-item settings. EmptyItemText is
        /// written only while EmptyItem is true.
        /// </summary>
        private void SetRadioButtonControlInfo(ref Dictionary<string, Object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);
            if (this.Values != null)
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
            properties.Add("ControlDirection", (int)this.RadioDirection);

            properties.Add("NotifyContextChange", this.NotifyContextChange);
            properties.Add("AddEmptyItem", this.EmptyItem);
            if (this.EmptyItem)
            {
                properties.Add("EmptyItemText", this.EmptyItemText);
            }
        }

        /// <summary>
        /// Writes every suggest-related key (filter operator, max items, sort, case) even when
        /// Suggest is No. Visibility only hides those settings in the grid; it does not drop them
        /// from the output.
        /// </summary>
        private void SetEditControlInfo(ref Dictionary<string, Object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);
            properties.Add("EditAutocomplete", (int)this.Suggest);
            properties.Add("InputType", (int)this.InputType);
            if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute )
            {
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
            }
            if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
            {
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
            }
            if (this.Conditions != null && !String.IsNullOrEmpty(this.Conditions.Data.Trim()))
            {
                properties.Add("ControlWhere", this.Conditions.Data);
            }
            if (this.InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            }
            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("MaxItems", this.SuggestMaxItems);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("CaseSensitive", this.CaseSensitive);
            properties.Add("NotifyContextChange", this.NotifyContextChange);
        }

        /// <summary>
        /// Decides which settings the property grid shows. ControlType is read from the bag as
        /// ATT.ControlType_Enum for every property except the switch values, which read it as
        /// LanviRaControlType_Enum. Any property name not listed here throws.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "UncheckValue":
                case "CheckedValue":
                    {
                        return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.CheckBox;
                    }
                case "SwitchCheckedValue":
                case "SwitchUncheckedValue":
                    {
                        return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch;
                    }
                case "CaseSensitive":
                case "SuggestMaxItems":
                    {
                        // CaseSensitive and SuggestMaxItems appear only for an Edit whose Suggest
                        // is not No. For any other control kind they stay hidden, whatever Suggest
                        // holds.
                        if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit)
                        {
                            return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case "FilterOperator":
                    {
                        if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit)
                        {
                            return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case "SortDescriptions":
                    {
                        // Shown for both dynamic kinds unconditionally, and for Edit only when
                        // suggest is on.
                        return ((propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.DynamicComboBox) ||
                            (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.DynamicListBox) || 
                            ((propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit) &&
                            (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No)));
                    }
                case "ControlTitle":
                    {
                        return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.CheckBox;
                    }
                case "DataProviderItemDescriptions":
                case "DataProviderItemValues":
                    {
                        // The data provider field names are shown only when a dynamic list takes
                        // its data from a data provider. For example, DynamicComboBox with
                        // DataSourceFrom DataProvider shows them and hides ItemValues.
                        ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        return (controlType == ATT.ControlType_Enum.DynamicComboBox
                                || controlType == ATT.ControlType_Enum.DynamicListBox) &&
                            (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider);
                    }
                case "ItemValues":
                    {
                        ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        // For an Edit, DataSourceFrom is ignored. ItemValues shows when suggest is
                        // on or when InputType is Descriptions.
                        if (controlType == ATT.ControlType_Enum.Edit)
                        {
                            return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No ||
                                propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
                        }
                        return (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox) &&
                            dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
                    }
                case "ItemDescriptions":
                    {
                        ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        // For an Edit, ItemDescriptions depends only on InputType being
                        // Descriptions, so suggest alone does not show it.
                        if (controlType == ATT.ControlType_Enum.Edit)
                        {
                            return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
                        }
                        return (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox) &&
                            dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
                    }
                case "DataProvider":
                case "Parameters":
                    {
                        ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        // DataProvider and Parameters are shown together, only for dynamic lists
                        // whose source is a data provider.
                        return (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider) &&
                            (
                                (controlType == ATT.ControlType_Enum.DynamicComboBox) ||
                                (controlType == ATT.ControlType_Enum.DynamicListBox)
                            );
                    }
                case "InputType":
                case "Suggest":
                    {
                        ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        return (controlType == ATT.ControlType_Enum.Edit);
                    }
                case "DataSourceFrom":
                    {
                        ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        return (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox);
                    }
                case "EmptyItem":
                    {
                        ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        return (controlType == ATT.ControlType_Enum.DynamicComboBox ||
                            controlType == ATT.ControlType_Enum.DynamicListBox ||
                            controlType == ATT.ControlType_Enum.ComboBox ||
                            controlType == ATT.ControlType_Enum.ListBox ||
                            controlType == ATT.ControlType_Enum.RadioButton);
                    }
                case "EmptyItemText":
                    {
                        ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        // EmptyItemText follows the same control kinds as EmptyItem and
                        // additionally needs EmptyItem to be true in the bag.
                        return (controlType == ATT.ControlType_Enum.ComboBox ||
                            controlType == ATT.ControlType_Enum.ListBox ||
                            controlType == ATT.ControlType_Enum.RadioButton ||
                            controlType == ATT.ControlType_Enum.DynamicComboBox ||
                            controlType == ATT.ControlType_Enum.DynamicListBox) &&
                            propertyBag.GetPropertyValue<bool>("EmptyItem");                        
                    }
                case "RadioDirection":
                    {
                        return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.RadioButton;
                    }
                case "Values":
                    {
                        ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        return (controlType == ATT.ControlType_Enum.ComboBox ||
                            controlType == ATT.ControlType_Enum.ListBox ||
                            controlType == ATT.ControlType_Enum.RadioButton);
                    }
                case "Conditions":
                case "InstantiatedAttributes":
                    {
                        ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        // Dynamic lists show conditions and instantiated attributes only for
                        // attribute-fed data. An Edit shows them under the same suggest or
                        // Descriptions test that ItemValues uses.
                        if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
                        {
                            return this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes;
                        }
                        else if (controlType == ATT.ControlType_Enum.Edit)
                        {
                            return this.Suggest != ATT.Suggest_Enum.No || this.InputType == ATT.InputType_Enum.Descriptions;
                        }
                        return false;
                    }
                default:
                    // Any property whose resolver names this method but has no case here ends in
                    // this exception, which carries the property name and the node path.
                    throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Checks a proposed value for one property against the other settings in the property bag.
        /// It returns true whenever the rule does not apply to the current control kind or source,
        /// and throws for property names it does not handle.
        /// </summary>
        public bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
        {
            ATT.ControlType_Enum controlType;
            ATT.DataSourceFrom_Enum dataSourceFrom;
            switch (propertyName)
            {
                case "CheckedValue":
                case "UncheckValue":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    if (controlType != ATT.ControlType_Enum.CheckBox)
                    {
                        return true;
                    }
                    // A value that is not a string becomes null through the as cast, so it is
                    // rejected just like an empty string.
                    return !string.IsNullOrEmpty(value as string);
                case "ItemValues":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    if (controlType == ATT.ControlType_Enum.Edit)
                    {
                        if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No ||
                            propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                        {
                            return value != null;
                        }
                        return true;
                    }
                    if ((controlType == ATT.ControlType_Enum.DynamicComboBox) || (controlType == ATT.ControlType_Enum.DynamicListBox))
                    {
                        // For a dynamic list, a missing ItemValues is accepted only when the
                        // source is a data provider. For example, DynamicListBox with Attributes
                        // and a null value returns false.
                        return (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider) || (value != null);
                    }
                    return true;
                case "ItemDescriptions":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    if (controlType == ATT.ControlType_Enum.Edit)
                    {
                        if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                        {
                            return value != null;
                        }
                        return true;
                    }
                    if ((controlType == ATT.ControlType_Enum.DynamicComboBox) || (controlType == ATT.ControlType_Enum.DynamicListBox))
                    {
                        return (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider) || (value != null);
                    }
                    return true;
                case "DataProviderItemValues":
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    // Outside data provider sourcing, or with no value yet, anything is accepted.
                    // Otherwise the name must exist in the provider's output SDT.
                    if ((dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider) || (value == null))
                    {
                        return true;
                    }
                    // If the bag's DataProvider reference is null, the lookup helper gets null and
                    // accepts the value, so a field name typed before any provider is chosen still
                    // passes here.
                    return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
                case "DataProviderItemDescriptions":
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    if ((dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider) || (value == null))
                    {
                        return true;
                    }
                    return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
                default:
                    // Reached for property names without a validity rule here; the exception
                    // carries the name.
                    throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECUnableToValidateProperty, propertyName));
            }
        }

        /// <summary>
        /// Builds error messages instead of throwing. Several checks keep going after an error so
        /// that more problems are reported at once, but the data provider chain stops at the first
        /// missing link because later checks need the resolved provider and SDT.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool validData = true;
            DataProvider dataProvider;
            SDT outputSDt;
            SDTItem item;
            string dpItemValue;
            string dpItemDescription;
            // The switch control is accepted only when the root form node uses the WebForm
            // generator. The error is recorded and checking continues.
            if (this.ControlType == LanviRaControlType_Enum.Switch)
            {
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WebForm)
                {
                    output.Add(new OutputError(LanviRa.Resources.Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    validData = false;
                }
            }
            // Data provider wiring is checked for dynamic lists and for an Edit that shows
            // descriptions. Every other control kind returns the result of the switch check as it
            // stands.
            if ((this.ControlType == LanviRaControlType_Enum.DynamicComboBox) ||
                (this.ControlType == LanviRaControlType_Enum.DynamicListBox) ||
                (this.ControlType == LanviRaControlType_Enum.Edit && this.InputType == ATT.InputType_Enum.Descriptions))
            {
                // With attribute sourcing there is nothing more to verify, so the switch result is
                // returned unchanged.
                if (this.DataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
                {
                    return validData;
                }
                if (this.DataProvider == null)
                {
                    output.Add(new OutputError(LanviRa.Resources.Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
                // The provider is resolved in the form's model, and its OutputSDT reference is
                // then resolved in the provider's own model.
                dataProvider = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
                outputSDt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dataProvider.Model) as SDT;
                if (outputSDt == null)
                {
                    output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.DataProviderOutputSDTNotFound, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
                // A missing or unknown item value field records an error but does not return, so
                // the description field is still checked and can add a second message.
                dpItemValue = this.DataProviderItemValues;
                if (string.IsNullOrEmpty(dpItemValue))
                {
                    output.Add(new OutputError(LanviRa.Resources.Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
                    validData = false;
                }
                else if (!(outputSDt.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
                {
                    output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FieldNotFoundInDataProvider, dpItemValue, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                    validData = false;
                }
                // From here on every failure returns at once, because the type check further down
                // needs the resolved item.
                dpItemDescription = this.DataProviderItemDescriptions;
                if (string.IsNullOrEmpty(dpItemDescription))
                {
                    output.Add(new OutputError(LanviRa.Resources.Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
                item = outputSDt.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
                if (item == null)
                {
                    output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FieldNotFoundInDataProvider, dpItemDescription, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
                // The description field must be a string type. CHARACTER, VARCHAR and LONGVARCHAR
                // pass, and for example a NUMERIC field fails with the must-be-string message.
                if (item.Type != eDBType.CHARACTER && item.Type != eDBType.LONGVARCHAR && item.Type != eDBType.VARCHAR)
                {
                    output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
            }
            return validData;
        }

        /// <summary>
        /// Looks a field name up through the root level's GetItem, using the value's ToString form.
        /// A null data provider counts as found, so validation passes until a provider is chosen.
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
            {
                return true;
            }
            else
            {
                return (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItem(value.ToString())!= null;
            }
        }

        /// <summary>
        /// Turns a reference into the DataProvider object from the form's model. A null reference
        /// gives null, and so does an object that is not a DataProvider, because of the as cast.
        /// </summary>
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            if (objectReference == null)
            {
                return null;
            }
            else
            {
                return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
            }
        }

        /// <summary>
        /// Supplies type information from the parent node. A variable gives its based-on object, or
        /// null when it is based on nothing. An attribute node gives its attribute, or null when
        /// none is set. Any other parent throws.
        /// </summary>
        public ITypedObject GetTypedObject()
        {
            if ((this.Parent as VariableNode) != null)
            {
                if ((this.Parent as VariableNode).BasedOn == null)
                {
                    return null;
                }
                return KBObject.Get(this.FormDesignerPart.Model, (this.Parent as VariableNode).BasedOn.ObjKey) as ITypedObject;
            }
            else if (this.Parent is AttributeNode)
            {
                if ((this.Parent as AttributeNode).Attribute != null)
                {
                    return (((this.Parent as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model)) as ITypedObject);
                }
                else
                {
                    return null;
                }
            }
            throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo);
        }

        /// <summary>
        /// Defaults exist only for three properties, and each returns true with value possibly
        /// null. Any other name throws. The defaults read the DataProvider reference from the bag
        /// passed in, not from this node.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            DataProvider provider;
            VariableNode variable;
            eDBType type;
            switch(propertyName)
            {
                case "ItemValues":
                    // ItemValues defaults to the parent variable's based-on key only when that
                    // variable is based on an attribute. Attribute parents and other variables get
                    // null.
                    value = null;
                    if (Parent is VariableNode)
                    {
                        variable = Parent as VariableNode;
                        if (variable.IsBasedOnAttribute())
                        {
                            value = new BasedOnReference(variable.BasedOn.ObjKey);
                        }
                    }
                    return true;
                case "DataProviderItemValues":                    
                    provider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    value = null;
                    if (provider != null)
                    {
                        // The item value default matches the parent's own type. For example, a
                        // variable with no BasedOn counts as NUMERIC, so the first NUMERIC leaf
                        // field of the output SDT is chosen.
                        type = GetDataType((BaseDesignerNode)Parent);
                        value = GetFirstSDTItemByType(provider, type);
                    }
                    return true;
                case "DataProviderItemDescriptions":
                    provider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    value = null;
                    if (provider != null)
                    {
                        // Only a CHARACTER field is picked as the default, even though validation
                        // also accepts VARCHAR and LONGVARCHAR.
                        value = GetFirstSDTItemByType(provider, eDBType.CHARACTER);
                    }
                    return true;
                default:
                    throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Walks the SDTItem entries from the output SDT root in enumeration order and returns the
        /// name of the first leaf whose type equals the requested one. It returns null when nothing
        /// matches.
        /// </summary>
        private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
        {
            foreach (var item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
            {
                if (item.IsLeafItem)
                {
                    if (item.Type == type)
                    {
                        return item.Name;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the parent's data type for the item value default. A variable with BasedOn uses
        /// that object's type, a variable without it is treated as NUMERIC, and an attribute node
        /// uses its attribute's type. Any other node throws.
        /// </summary>
        private eDBType GetDataType(BaseDesignerNode node)
        {
            VariableNode variable;
            if (node is VariableNode)
            {
                variable = node as VariableNode;
                if (variable.BasedOn != null)
                {
                    return variable.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
                }
                else
                {
                    return eDBType.NUMERIC;
                }
            }
            else if (node is AttributeNode)
            {
                return ((node as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            }
            throw new WebPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
        }

        /// <summary>
        /// Because this is an iterator, nothing runs until the caller enumerates it. It yields at
        /// most one variable, and only for a dynamic list inside an AdvancedFilters ancestor whose
        /// data comes from a set data provider.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if ((this.ControlType == LanviRaControlType_Enum.DynamicComboBox || this.ControlType == LanviRaControlType_Enum.DynamicListBox) && (this.GetParent<AdvancedFilters>() != null))
            {
                if(this.DataSourceFrom==ATT.DataSourceFrom_Enum.DataProvider && this.DataProvider != null)
                {
                    SDT dpOutputCol= 
                        ((Jalnora.Common.Properties.PropertiesObject)(((this.DataProvider.GetKBObject(this.FormDesignerPart.Model)) as Jalnora.Common.Properties.PropertiesObject))).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;
                    Jalnora.Genexus.Common.Variable tempVar;
                    // The provider's OutputCollection flag decides the variable's shape. When it
                    // is true the variable is defined on the whole output SDT. Otherwise it is
                    // defined on the SDT level named by the root's CollectionItemName.
                    Boolean isCollection = ((Jalnora.Common.Properties.PropertiesObject)(((this.DataProvider.GetKBObject(this.FormDesignerPart.Model)) as Jalnora.Common.Properties.PropertiesObject))).GetPropertyValue<Boolean>("OutputCollection");                
                    tempVar = new Jalnora.Genexus.Common.Variable(varPart);
                    if (isCollection)
                    {
                        CommonHelpers.DefineVariableOnSDT(tempVar, dpOutputCol);
                    }
                    else
                    {
                        CommonHelpers.DefineVariableOnSDTLevel(tempVar, dpOutputCol, dpOutputCol.SDTStructure.Root.CollectionItemName);
                    }
                    // The "DataProviderSdtItem" key matches the name declared in this class's
                    // VariableDef attribute, which links the produced variable to that definition.
                    yield return new FormVariable(tempVar, "DataProviderSdtItem");
                }
            }
        }

        /// <summary>
        /// Returns a fixed help page id that is the same for every ControlInfo node.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }
    }
}
