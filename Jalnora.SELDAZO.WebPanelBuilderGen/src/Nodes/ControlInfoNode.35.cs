/*
 * Holds the control settings of a variable or attribute field in the web panel form designer and
 * turns them into generator properties. GetControlInfoProperties reads the typed properties below,
 * picks one Set* method for the current ControlType, and adds keys to a dictionary the caller
 * owns. IsVisibleProperty, IsValid and GetDefaultValue each answer one per-property question from
 * a property bag, and each throws for names it does not handle. InternalValidateData checks the
 * data-provider setup against the provider's output SDT. GetVariables yields one extra SDT
 * variable for dynamic lists inside advanced filters, and the type lookups go through the parent
 * VariableNode or AttributeNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using static Jalnora.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Expected to sit under a VariableNode or AttributeNode: GetTypedObject and GetDataType throw
    /// for any other parent. The name "DataProviderSdtItem" in the VariableDef attribute is the
    /// same key that GetVariables passes to FormVariable, so renaming one means renaming the other.
    /// </summary>
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    [VariableDefAttribute("DataProviderSdtItem", VariableVisibilityType_Enum.GlobalOnly, "DP_SDT_ITEM_{InternalName}", true)]
    public class ControlInfoNode : BaseDesignerNode, IGetTypedObject, INodeIsVisibleProperty, IVariablesGenerator, INodeValidProperty, INodeGetDefaultValue
    {
        /// <summary>
        /// Drives everything else. GetControlInfoProperties switches on it, and most visibility,
        /// validity and validation rules start from it. A value that has no case in that switch
        /// adds nothing to the dictionary.
        /// </summary>
        [DefaultValue(ATT.ControlType_Enum.Edit), NodePropertyDefinition, Description(""), Category("Control Info")]
        public LanviRaControlType_Enum ControlType
        {
            get { return GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
            set { SetPropertyValue("ControlType", value); }
        }
        /// <summary>
        /// Shown only for Edit controls. When it is not None, ItemValues becomes required, and
        /// CaseSensitive, FilterOperator, SuggestMaxItems and SortDescriptions become visible.
        /// SetEditControlInfo writes it as the integer EditAutocomplete.
        /// </summary>
        [DefaultValue(Suggest_Enum.None), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType"), Category("Control Info")]
        public Suggest_Enum Suggest
        {
            get { return GetPropertyValue<Suggest_Enum>("Suggest"); }
            set { SetPropertyValue("Suggest", value); }
        }
        /// <summary>
        /// Has no visibility resolver. Every Set* method except the switch one writes it.
        /// </summary>
        [DefaultValue(false), Category("Control Info"), NodePropertyDefinition]
        public bool NotifyContextChange
        {
            get { return GetPropertyValue<bool>("NotifyContextChange"); }
            set { SetPropertyValue("NotifyContextChange", value); }
        }
        /// <summary>
        /// Shown only for Edit. For an Edit, the Descriptions value makes ItemDescriptions visible
        /// and required, and InternalValidateData also runs the data-provider checks. The dynamic
        /// combo and list methods write it too, although it is hidden for those controls.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType")]
        public InputType_Enum InputType
        {
            get { return GetPropertyValue<InputType_Enum>("InputType"); }
            set { SetPropertyValue("InputType", value); }
        }
        /// <summary>
        /// Shown only for DynamicComboBox and DynamicListBox. With Attributes, the default,
        /// ItemValues and ItemDescriptions are visible. With DataProvider, DataProvider, Parameters
        /// and the two DataProviderItem* names are visible instead.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, DefaultValue(DataSourceFrom_Enum.Attributes), BaseDesignerNodeVisibleResolver("ControlType")]
        public DataSourceFrom_Enum DataSourceFrom
        {
            get { return GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom"); }
            set { SetPropertyValue("DataSourceFrom", value); }
        }
        /// <summary>
        /// The data provider whose output SDT supplies the items. InternalValidateData reports an
        /// error when it is empty while DataSourceFrom is DataProvider, for a dynamic control or
        /// for an Edit with Descriptions input.
        /// </summary>
        [Category("Control Info"), KBObjectReferenceSettings(typeof(DataProvider)), BaseDesignerNodeVisibleResolver("DataSourceFrom"), NodePropertyDefinition]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }
        /// <summary>
        /// Arguments for DataProvider. Only their Data text is written, under the key
        /// DataProviderParameters.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        public ObjectParametersType Parameters
        {
            get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
            set { SetPropertyValue("Parameters", value); }
        }
        /// <summary>
        /// Attribute that supplies item values. When nothing is set, GetDefaultValue uses the
        /// parent variable's base attribute, if there is one. The Set* methods write it only when
        /// it refers to an attribute, and then they write the attribute's name.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes."), BaseDesignerNodeVisibleResolver("ControlType:Suggest"), BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom"), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public BasedOnReference ItemValues
        {
            get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
            set { SetPropertyValue("ItemValues", value); }
        }
        /// <summary>
        /// Attribute that supplies item descriptions. Like ItemValues, it is written only when it
        /// refers to an attribute, under the key ControlItemDescription.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes."), BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom"), BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        public BasedOnReference ItemDescriptions
        {
            get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
            set { SetPropertyValue("ItemDescriptions", value); }
        }
        /// <summary>
        /// Name of the output SDT item used as the item value when DataSourceFrom is DataProvider.
        /// Validation matches it against the SDT's root items, ignoring case. The default is the
        /// first leaf item whose type equals the parent field's data type.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, Description("ItemValues"), BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom"), BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider"), BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider"), DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public string DataProviderItemValues
        {
            get { return GetPropertyValue<string>("DataProviderItemValues"); }
            set { SetPropertyValue("DataProviderItemValues", value); }
        }
        /// <summary>
        /// Counterpart of DataProviderItemValues for descriptions. InternalValidateData also
        /// requires the matched item to be CHARACTER, VARCHAR or LONGVARCHAR, but the default only
        /// ever picks a CHARACTER item.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, Description("ItemDescriptions"), BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom"), BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider"), BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider"), DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public string DataProviderItemDescriptions
        {
            get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { SetPropertyValue("DataProviderItemDescriptions", value); }
        }
        /// <summary>
        /// The Edit method and both dynamic methods write it as ControlSortDescription, whether or
        /// not it is visible.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, DefaultValue(true), BaseDesignerNodeVisibleResolver("ControlType:Suggest"), DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public bool SortDescriptions
        {
            get { return GetPropertyValue<bool>("SortDescriptions"); }
            set { SetPropertyValue("SortDescriptions", value); }
        }
        /// <summary>
        /// Edit and the dynamic controls write it as an integer, but it is visible only for an Edit
        /// with a suggest mode.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType:Suggest"), DescriptionHelper("Filter operator used to select suggest options.")]
        public FilterOperator_Enum FilterOperator
        {
            get { return GetPropertyValue<FilterOperator_Enum>("FilterOperator"); }
            set { SetPropertyValue("FilterOperator", value); }
        }
        /// <summary>
        /// SetEditControlInfo and SetDynamicListBoxControlInfo write it.
        /// SetDynamicComboBoxControlInfo does not.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType:Suggest"), DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        public bool CaseSensitive
        {
            get { return GetPropertyValue<bool>("CaseSensitive"); }
            set { SetPropertyValue("CaseSensitive", value); }
        }
        /// <summary>
        /// Only SetEditControlInfo writes it, under the key MaxItems. The default of 5 applies when
        /// nothing is set.
        /// </summary>
        [DefaultValue(5), BaseDesignerNodeVisibleResolver("ControlType:Suggest"), NodePropertyDefinition, DescriptionHelper("Maximum number of records used in suggest"), Category("Control Info")]
        public int SuggestMaxItems
        {
            get { return GetPropertyValue<int>("SuggestMaxItems"); }
            set { SetPropertyValue("SuggestMaxItems", value); }
        }
        /// <summary>
        /// Visible for static and dynamic combo and list boxes and for radio buttons. The static
        /// kinds and radio buttons write EmptyItemText only when this is true, while the dynamic
        /// kinds always write it.
        /// </summary>
        [Category("Control Info"), DefaultValue(false), BaseDesignerNodeVisibleResolver("ControlType"), DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes."), NodePropertyDefinition]
        public bool EmptyItem
        {
            get { return GetPropertyValue<bool>("EmptyItem"); }
            set { SetPropertyValue("EmptyItem", value); }
        }
        /// <summary>
        /// Hidden whenever EmptyItem is false, whatever the control type.
        /// </summary>
        [DefaultValue("GX_EmptyItemText"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType:EmptyItem"), DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true)."), Category("Control Info")]
        public string EmptyItemText
        {
            get { return GetPropertyValue<string>("EmptyItemText"); }
            set { SetPropertyValue("EmptyItemText", value); }
        }
        /// <summary>
        /// Written only for CheckBox, and only when it is not null.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType")]
        public string ControlTitle
        {
            get { return GetPropertyValue<string>("ControlTitle"); }
            set { SetPropertyValue("ControlTitle", value); }
        }
        /// <summary>
        /// Only the Switch control reads these two. SetSwitchControlInfo wraps whichever of them
        /// are non-empty in a single Properties block.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, Description("Checked Value"), BaseDesignerNodeVisibleResolver("ControlType")]
        public string SwitchCheckedValue
        {
            get { return GetPropertyValue<string>("SwitchCheckedValue"); }
            set { SetPropertyValue("SwitchCheckedValue", value); }
        }
        [BaseDesignerNodeVisibleResolver("ControlType"), NodePropertyDefinition, Category("Control Info"), Description("Unchecked Value")]
        public string SwitchUncheckedValue
        {
            get { return GetPropertyValue<string>("SwitchUncheckedValue"); }
            set { SetPropertyValue("SwitchUncheckedValue", value); }
        }
        /// <summary>
        /// CheckBox values. For a CheckBox, IsValid rejects a null or empty string.
        /// SetCheckBoxControlInfo still writes them, even when null, as ControlCheckValue and
        /// ControlUnCheckValue.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType"), BaseDesignerNodeValidResolver("ControlType")]
        public string CheckedValue
        {
            get { return GetPropertyValue<string>("CheckedValue"); }
            set { SetPropertyValue("CheckedValue", value); }
        }
        [Category("Control Info"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType"), BaseDesignerNodeValidResolver("ControlType")]
        public string UncheckValue
        {
            get { return GetPropertyValue<string>("UncheckValue"); }
            set { SetPropertyValue("UncheckValue", value); }
        }
        /// <summary>
        /// Read only for RadioButton, and written as the integer ControlDirection.
        /// </summary>
        [NodePropertyDefinition, Category("Control Info"), DefaultValue(SDTITEM.RadioDirection_Enum.Vertical), BaseDesignerNodeVisibleResolver("ControlType")]
        public RadioDirection_Enum RadioDirection
        {
            get { return GetPropertyValue<RadioDirection_Enum>("RadioDirection"); }
            set { SetPropertyValue("RadioDirection", value); }
        }
        /// <summary>
        /// Filter condition text. SetEditControlInfo and SetDynamicListBoxControlInfo skip it when
        /// its Data is blank after trimming. SetDynamicComboBoxControlInfo writes it whenever the
        /// object exists.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }
        /// <summary>
        /// Written as ControlRestrictedBy, using its Data text, whenever the object exists.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        public ParseAttributesList InstantiatedAttributes
        {
            get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
            set { SetPropertyValue("InstantiatedAttributes", value); }
        }
        /// <summary>
        /// Fixed item list for ComboBox, ListBox and RadioButton. It is written as ControlValues,
        /// using the string form that its TypeDescriptor converter produces.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType")]
        public CT_GXTXVAL_type Values
        {
            get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
            set { SetPropertyValue("Values", value); }
        }

        /// <summary>
        /// Entry point for generation: adds the keys for the current ControlType to properties.
        /// Dictionary.Add throws on an existing key, so the dictionary must not already hold any
        /// key that the chosen method writes. Call this once per dictionary.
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
        /// Unlike the other methods, this writes ControlType as the string "Switch" rather than the
        /// enum's integer value. When both switch values are empty, only ControlType is added.
        /// </summary>
        private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
        {
            StringBuilder builder;
            properties.Add("ControlType", "Switch");
            // Example: with checked value "1" and an empty unchecked value,
            // WebUserControlProperties becomes "<Properties>", then the GetPropertyObjectString
            // fragment for CheckedValue, then "</Properties>".
            if (!String.IsNullOrEmpty(SwitchCheckedValue) || !String.IsNullOrEmpty(SwitchUncheckedValue))
            {
                builder = new StringBuilder();
                builder.Append("<Properties>");
                if (!String.IsNullOrEmpty(SwitchCheckedValue))
                {
                    builder.Append(Helpers.GetPropertyObjectString("CheckedValue", SwitchCheckedValue));
                }
                if (!String.IsNullOrEmpty(SwitchUncheckedValue))
                {
                    builder.Append(Helpers.GetPropertyObjectString("UncheckedValue", SwitchUncheckedValue));
                }
                builder.Append("</Properties>");
                properties.Add("WebUserControlProperties", builder.ToString());
            }
        }

        /// <summary>
        /// Static list box. It writes the same keys as SetComboBoxControlInfo; only the ControlType
        /// value differs.
        /// </summary>
        private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int) ControlType);
            properties.Add("AddEmptyItem", EmptyItem);
            // EmptyItemText is added only when the empty item is enabled. The dynamic methods, by
            // contrast, always add it.
            if (EmptyItem)
            {
                properties.Add("EmptyItemText", EmptyItemText);
            }
            properties.Add("NotifyContextChange", NotifyContextChange);
            if ((Values != null))
            {
                // GetConverter is called on the instance, so whatever converter the runtime finds
                // for CT_GXTXVAL_type decides the text.
                properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
            }
        }

        /// <summary>
        /// Dynamic list box. It writes the settings of both data sources whenever they are set;
        /// only the DataSourceFrom key records which source is chosen.
        /// </summary>
        private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int) ControlType);
            properties.Add("InputType", (int) InputType);
            // A DataSourceFrom value other than these two leaves the key out.
            if ((DataSourceFrom == DataSourceFrom_Enum.Attributes))
            {
                properties.Add("DataSourceFrom", "Attributes");
            }
            else if ((DataSourceFrom == DataSourceFrom_Enum.DataProvider))
            {
                properties.Add("DataSourceFrom", "DataProvider");
            }
            if ((DataProvider != null))
            {
                // The reference object itself is stored here, not a name.
                properties.Add("DataProvider", DataProvider);
            }
            if ((Parameters != null))
            {
                properties.Add("DataProviderParameters", Parameters.Data);
            }
            if ((ItemValues != null))
            {
                if (ItemValues.BasedOn == BasedOnType.Attribute)
                {
                    // KBObject.Get resolves the stored key in the designer's model so the
                    // attribute's name can be read. Other BasedOn kinds add no key.
                    properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
                }
            }
            if ((ItemDescriptions != null))
            {
                if (ItemDescriptions.BasedOn == BasedOnType.Attribute)
                {
                    properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
                }
            }
            if ((Conditions != null))
            {
                // Blank or whitespace-only conditions are skipped, but the text that gets written
                // is the untrimmed text.
                if ((String.IsNullOrEmpty(Conditions.Data.Trim()) == false))
                {
                    properties.Add("ControlWhere", Conditions.Data);
                }
            }
            if ((InstantiatedAttributes != null))
            {
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
            }
            // A null item name is skipped, but an empty string is still written.
            if ((DataProviderItemValues != null))
            {
                properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
            }
            if ((DataProviderItemDescriptions != null))
            {
                properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
            }
            properties.Add("FilterOperator", (int) FilterOperator);
            properties.Add("ControlSortDescription", SortDescriptions);
            properties.Add("CaseSensitive", CaseSensitive);
            // Both empty-item keys are written even when EmptyItem is false.
            properties.Add("AddEmptyItem", EmptyItem);
            properties.Add("EmptyItemText", EmptyItemText);
            properties.Add("NotifyContextChange", NotifyContextChange);
        }

        /// <summary>
        /// Dynamic combo box. It writes the same keys as the list-box variant, except that
        /// CaseSensitive is omitted and ControlWhere is written without the blank check.
        /// </summary>
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int) ControlType);
            properties.Add("InputType", (int) InputType);
            if ((DataSourceFrom == DataSourceFrom_Enum.Attributes))
            {
                properties.Add("DataSourceFrom", "Attributes");
            }
            else if ((DataSourceFrom == DataSourceFrom_Enum.DataProvider))
            {
                properties.Add("DataSourceFrom", "DataProvider");
            }
            if ((DataProvider != null))
            {
                properties.Add("DataProvider", DataProvider);
            }
            if ((Parameters != null))
            {
                properties.Add("DataProviderParameters", Parameters.Data);
            }
            if ((ItemValues != null))
            {
                if (ItemValues.BasedOn == BasedOnType.Attribute)
                {
                    properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
                }
            }
            if ((ItemDescriptions != null))
            {
                if (ItemDescriptions.BasedOn == BasedOnType.Attribute)
                {
                    properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
                }
            }
            if ((DataProviderItemValues != null))
            {
                properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
            }
            if ((DataProviderItemDescriptions != null))
            {
                properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
            }
            if ((Conditions != null))
            {
                properties.Add("ControlWhere", Conditions.Data);
            }
            if ((InstantiatedAttributes != null))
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
        /// Static combo box. Its items come from Values, not from attributes or a data provider.
        /// </summary>
        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int) ControlType);
            properties.Add("AddEmptyItem", EmptyItem);
            if (EmptyItem)
            {
                properties.Add("EmptyItemText", EmptyItemText);
            }
            properties.Add("NotifyContextChange", NotifyContextChange);
            if ((Values != null))
            {
                properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
            }
        }

        /// <summary>
        /// CheckBox. ControlTitle is the only optional key; the check values are written as they
        /// are, and IsValid flags them separately when they are null or empty.
        /// </summary>
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int) ControlType);
            if ((ControlTitle != null))
            {
                properties.Add("ControlTitle", ControlTitle);
            }
            properties.Add("ControlCheckValue", CheckedValue);
            properties.Add("ControlUnCheckValue", UncheckValue);
            properties.Add("NotifyContextChange", NotifyContextChange);
        }

        /// <summary>
        /// Radio button. It writes the same keys as the static combo box, plus ControlDirection.
        /// </summary>
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int) ControlType);
            if ((Values != null))
            {
                properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
            }
            properties.Add("ControlDirection", (int) RadioDirection);
            properties.Add("NotifyContextChange", NotifyContextChange);
            properties.Add("AddEmptyItem", EmptyItem);
            if (EmptyItem)
            {
                properties.Add("EmptyItemText", EmptyItemText);
            }
        }

        /// <summary>
        /// Edit. It writes the suggest and description settings whenever they are set, even with
        /// Suggest None, so the values of properties hidden in the grid still reach the output.
        /// </summary>
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int) ControlType);
            properties.Add("EditAutocomplete", (int) Suggest);
            properties.Add("InputType", (int) InputType);
            if ((ItemValues != null))
            {
                if (ItemValues.BasedOn == BasedOnType.Attribute)
                {
                    properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
                }
            }
            if ((ItemDescriptions != null))
            {
                if (ItemDescriptions.BasedOn == BasedOnType.Attribute)
                {
                    properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
                }
            }
            if ((Conditions != null))
            {
                if ((String.IsNullOrEmpty(Conditions.Data.Trim()) == false))
                {
                    properties.Add("ControlWhere", Conditions.Data);
                }
            }
            if ((InstantiatedAttributes != null))
            {
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
            }
            properties.Add("FilterOperator", (int) FilterOperator);
            properties.Add("MaxItems", SuggestMaxItems);
            properties.Add("ControlSortDescription", SortDescriptions);
            properties.Add("CaseSensitive", CaseSensitive);
            properties.Add("NotifyContextChange", NotifyContextChange);
        }

        /// <summary>
        /// Decides whether a property is shown, reading the other values from propertyBag. A name
        /// with no case falls through to the throw at the end. Each property marked with
        /// BaseDesignerNodeVisibleResolver therefore has a case here, and adding that attribute to
        /// a new property needs a new case.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            ATT.ControlType_Enum controlType;
            ATT.DataSourceFrom_Enum dataSourceFrom;
            switch (propertyName)
            {
                case "ControlTitle":
                    // These checks read ControlType as ATT.ControlType_Enum while the Switch cases
                    // read LanviRaControlType_Enum. The comparisons only work as long as the
                    // values shared by both enums stay the same.
                    return (propertyBag.GetPropertyValue<ATT.ControlType_Enum>(
                        "ControlType") == ATT.ControlType_Enum.CheckBox);
                case "SwitchCheckedValue":
                    return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch;
                case "SwitchUncheckedValue":
                    return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch;
                case "CheckedValue":
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>(
                        "ControlType") == ATT.ControlType_Enum.CheckBox;
                case "UncheckValue":
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>(
                        "ControlType") == ATT.ControlType_Enum.CheckBox;
                // Example: ComboBox gives true, and CheckBox or Edit gives false.
                case "EmptyItem":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    return (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox ||
                            controlType == ATT.ControlType_Enum.ComboBox || controlType == ATT.ControlType_Enum.ListBox ||
                            controlType == ATT.ControlType_Enum.RadioButton);
                case "EmptyItemText":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    // When EmptyItem is false, the text is hidden for every control type, before
                    // the type is even checked.
                    if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
                    {
                        return false;
                    }
                    return (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox ||
                            controlType == ATT.ControlType_Enum.ComboBox || controlType == ATT.ControlType_Enum.ListBox ||
                            controlType == ATT.ControlType_Enum.RadioButton);
                case "RadioDirection":
                    return (propertyBag.GetPropertyValue<ATT.ControlType_Enum>(
                        "ControlType") == ATT.ControlType_Enum.RadioButton);
                case "Suggest":
                    return (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") ==
                            ATT.ControlType_Enum.Edit);
                // Example: an Edit with Suggest None and InputType Descriptions gives true. A
                // DynamicComboBox whose source is DataProvider gives false, because
                // DataProviderItemValues shows in its place.
                case "ItemValues":
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    if (controlType == ATT.ControlType_Enum.Edit)
                    {
                        if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None)
                        {
                            return true;
                        }
                        return (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions);
                    }
                    if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
                    {
                        return (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider);
                    }
                    return false;
                // Unlike ItemValues, a suggest mode alone does not show descriptions for an Edit;
                // only InputType Descriptions does.
                case "ItemDescriptions":
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    if (controlType == ATT.ControlType_Enum.Edit)
                    {
                        return (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions);
                    }
                    if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
                    {
                        return (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider);
                    }
                    return false;
                // For dynamic controls this is the exact complement of ItemValues and
                // ItemDescriptions, so only one of the two pairs is visible at a time.
                case "DataProviderItemValues":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    return ((controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox) &&
                            dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider);
                case "DataProviderItemDescriptions":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    return ((controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox) &&
                            dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider);
                case "DataSourceFrom":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    return (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox);
                case "InputType":
                    return (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") ==
                            ATT.ControlType_Enum.Edit);
                case "CaseSensitive":
                    if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") ==
                        ATT.ControlType_Enum.Edit)
                    {
                        return (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None);
                    }
                    return false;
                // Dynamic controls with the Attributes source show it. For an Edit, it is visible
                // when a suggest mode is set or when InputType is Descriptions, which matches
                // ItemValues.
                case "Conditions":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    if ((controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox) &&
                        DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
                    {
                        return true;
                    }
                    if (controlType != ATT.ControlType_Enum.Edit)
                    {
                        return false;
                    }
                    if (Suggest == ATT.Suggest_Enum.None)
                    {
                        return (InputType == ATT.InputType_Enum.Descriptions);
                    }
                    return true;
                // Follows the same rule as Conditions.
                case "InstantiatedAttributes":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    if ((controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox) &&
                        DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
                    {
                        return true;
                    }
                    if (controlType != ATT.ControlType_Enum.Edit)
                    {
                        return false;
                    }
                    if (Suggest == ATT.Suggest_Enum.None)
                    {
                        return (InputType == ATT.InputType_Enum.Descriptions);
                    }
                    return true;
                case "Values":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    return (controlType == ATT.ControlType_Enum.ComboBox || controlType == ATT.ControlType_Enum.ListBox ||
                            controlType == ATT.ControlType_Enum.RadioButton);
                case "SuggestMaxItems":
                    if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit)
                    {
                        return (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None);
                    }
                    return false;
                // Dynamic combo and list boxes always show it. An Edit shows it only when a
                // suggest mode is set.
                case "SortDescriptions":
                    if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.DynamicComboBox)
                    {
                        return true;
                    }
                    if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.DynamicListBox)
                    {
                        return true;
                    }
                    if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") != ATT.ControlType_Enum.Edit)
                    {
                        return false;
                    }
                    return (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None);
                case "FilterOperator":
                    if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit)
                    {
                        return (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None);
                    }
                    return false;
                // DataProvider and Parameters share one rule: visible only for a dynamic control
                // whose source is DataProvider.
                case "DataProvider":
                case "Parameters":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    return ((controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox) &&
                            dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider);
            }
            // Reached for any property name not handled above. The message includes that name and
            // this node's Path.
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }
        /// <summary>
        /// Returns whether value is acceptable for propertyName, given the other values in
        /// propertyBag; true means no check applies. Unhandled names throw, so each property marked
        /// with BaseDesignerNodeValidResolver needs a case here.
        /// </summary>
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            ControlType_Enum controlType;
            DataSourceFrom_Enum dataSourceFrom;
            switch (propertyName)
            {
                case "ItemValues":
                controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                // Example: an Edit with a suggest mode and a null value gives false. An Edit with
                // Suggest None and an InputType other than Descriptions accepts null.
                if ((controlType == ControlType_Enum.Edit))
                {
                    if ((propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None))
                    {
                        return (value != null);
                    }
                    if ((propertyBag.GetPropertyValue<InputType_Enum>("InputType") != InputType_Enum.Descriptions))
                    {
                        return true;
                    }
                    return (value != null);
                }
                if ((controlType == ControlType_Enum.DynamicComboBox) || (controlType == ControlType_Enum.DynamicListBox))
                {
                    // With the DataProvider source the attribute is not used, so any value passes,
                    // null included.
                    if ((dataSourceFrom == DataSourceFrom_Enum.DataProvider))
                    {
                        return true;
                    }
                    return (value != null);
                }
                return true;
                case "ItemDescriptions":
                controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                if ((controlType == ControlType_Enum.Edit))
                {
                    if ((propertyBag.GetPropertyValue<InputType_Enum>("InputType") != InputType_Enum.Descriptions))
                    {
                        return true;
                    }
                    return (value != null);
                }
                if ((controlType == ControlType_Enum.DynamicComboBox) || (controlType == ControlType_Enum.DynamicListBox))
                {
                    if ((dataSourceFrom == DataSourceFrom_Enum.DataProvider))
                    {
                        return true;
                    }
                    return (value != null);
                }
                return true;
                // Null passes here, because InternalValidateData reports an empty name separately.
                // Otherwise the name must exist in the output SDT of the data provider currently
                // set in the bag.
                case "DataProviderItemValues":
                if ((propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom") != DataSourceFrom_Enum.DataProvider))
                {
                    return true;
                }
                if ((value == null))
                {
                    return true;
                }
                return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
                case "DataProviderItemDescriptions":
                if ((propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom") != DataSourceFrom_Enum.DataProvider))
                {
                    return true;
                }
                if ((value == null))
                {
                    return true;
                }
                return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);

                // Because of value as string, any value that is not a string counts as empty, so
                // for a CheckBox it fails.
                case "CheckedValue":
                    if ((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox))
                    {
                        return !String.IsNullOrEmpty(value as string);
                    }
                    return true;

                case "UncheckValue":
                    if ((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox))
                    {
                        return !String.IsNullOrEmpty(value as string);
                    }
                    return true;
            }
            // Unhandled names throw, with the property name in the message.
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
        }

        /// <summary>
        /// Adds errors to output and returns false if any were found. Most checks keep going after
        /// an error, so several can be reported in one pass. A missing DataProvider returns at
        /// once.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool found = true;
            // Switch is accepted only when the root form node uses the RWD generator. After the
            // error, a Switch leaves at the next check, because it is neither a dynamic control
            // nor an Edit.
            if (ControlType == LanviRaControlType_Enum.Switch)
            {
                if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RWD)
                {
                    output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    found = false;
                }
            }
            // Only dynamic combo and list boxes, and an Edit with InputType Descriptions, go on to
            // the data-provider checks. Example: a ComboBox returns here. An Edit with
            // Descriptions continues, and returns at the next step while its source is the default
            // Attributes.
            if (ControlType != LanviRaControlType_Enum.DynamicComboBox && ControlType != LanviRaControlType_Enum.DynamicListBox)
            {
                if (ControlType != LanviRaControlType_Enum.Edit || InputType != InputType_Enum.Descriptions)
                {
                    return found;
                }
            }
            if (DataSourceFrom != DataSourceFrom_Enum.DataProvider)
            {
                return found;
            }
            if (DataProvider == null)
            {
                output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                found = false;
                return found;
            }
            // Loads the provider from the model and then follows its OutputSDT reference. A
            // missing SDT is reported below, with the provider's name.
            DataProvider dp = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;
            SDT sdt = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dp.Model) as SDT;
            if (sdt != null)
            {
                string dpItemValue = DataProviderItemValues;
                if (!String.IsNullOrEmpty(dpItemValue))
                {
                    // Only Root.Items is searched, by name and ignoring case. An empty name gets
                    // its own error in the else branch.
                    if (!(sdt.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemValue, System.StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
                    {
                        output.Add(new OutputError(String.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                        found = false;
                    }
                }
                else
                {
                    output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
                    found = false;
                }
                string dpItemDescription = DataProviderItemDescriptions;
                if (!String.IsNullOrEmpty(dpItemDescription))
                {
                    SDTItem sdtItemDescription = sdt.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemDescription, System.StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
                    if (sdtItemDescription == null)
                    {
                        output.Add(new OutputError(String.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                        found = false;
                    }
                    else
                    {
                        // Example: an item of type NUMERIC named as the description is found, but
                        // it still fails this type check.
                        if (sdtItemDescription.Type != eDBType.CHARACTER && sdtItemDescription.Type != eDBType.LONGVARCHAR && sdtItemDescription.Type != eDBType.VARCHAR)
                        {
                            output.Add(new OutputError(String.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new FormDesignerPosition(this)));
                            found = false;
                        }
                    }
                }
                else
                {
                    output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
                    found = false;
                }
            }
            else
            {
                output.Add(new OutputError(String.Format(Messages.DataProviderOutputSDTNotFound, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                found = false;
            }
            return found;
        }

        /// <summary>
        /// Returns true when there is no provider to check. Otherwise the value's string form must
        /// name an item that Root.GetItem finds in the provider's output SDT. A missing SDT gives
        /// false.
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar) 
        {
            if (dataProvider == null)
            {
                return true;
            }
            SDT sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
            return sdt != null && sdt.SDTStructure.Root.GetItem(value.ToString()) != null;
        }

        /// <summary>
        /// Resolves a reference against the designer model. A null reference gives null, and an
        /// object that is not a DataProvider also gives null.
        /// </summary>
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            if ((objectReference == null))
            {
                return null;
            }
            return objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
        }

        #region IGetTypedObject Members

        /// <summary>
        /// Returns the typed object behind the parent: the object a variable's BasedOn points to,
        /// or an attribute node's attribute. It returns null when those references are unset and
        /// throws for any other parent.
        /// </summary>
        public Jalnora.Genexus.Common.ITypedObject GetTypedObject()
        {
            BaseDesignerNode node = Parent;
            if ((Parent is VariableNode))
            {
                if (((node as VariableNode).BasedOn != null))
                {
                    return KBObject.Get(FormDesignerPart.Model, (node as VariableNode).BasedOn.ObjKey) as ITypedObject;
                }
                return null;
            }
            if (Parent is AttributeNode)
            {
                if ((node as AttributeNode).Attribute != null)
                {
                    return (node as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject;
                }
                return null;
            }
            throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
        }

        /// <summary>
        /// Supplies defaults for the three properties marked with
        /// BaseDesignerNodeDefaultValueResolver. For these it always returns true, possibly with a
        /// null value; it throws for any other name.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            DataProvider dataProvider;
            if (propertyName == "ItemValues")
            {
                if (Parent is VariableNode)
                {
                    VariableNode variableNode = Parent as VariableNode;
                    // Only a variable based on an attribute gives a default. An attribute parent,
                    // or a variable not based on an attribute, gets null.
                    if (variableNode.IsBasedOnAttribute())
                    {
                        value = new BasedOnReference(variableNode.BasedOn.ObjKey);
                        return true;
                    }
                }
                value = null;
                return true;
            }
            if (propertyName == "DataProviderItemValues")
            {
                dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                value = null;
                if (dataProvider != null)
                {
                    // Example: if the parent attribute is NUMERIC, the default is the name of the
                    // first NUMERIC leaf item in the provider's output SDT, or null if there is
                    // none.
                    value = GetFirstSDTItemByType(dataProvider, GetDataType(Parent));
                }
                return true;
            }
            if (propertyName == "DataProviderItemDescriptions")
            {
                dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                value = null;
                if (dataProvider != null)
                {
                    // Descriptions default to the first CHARACTER leaf. VARCHAR and LONGVARCHAR
                    // items, which validation also accepts, are never picked.
                    value = GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
                }
                return true;
            }
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Walks the output SDT's items in the order GetItems returns them, skipping items that are
        /// not leaves. It returns the name of the first item of the requested type as an object, or
        /// null.
        /// </summary>
        private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
        {
            var sdt = (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT);        
            foreach (var sdtItem in sdt.SDTStructure.Root.GetItems<SDTItem>())
            {
                if (!sdtItem.IsLeafItem)
                {
                    continue;
                }

                if (sdtItem.Type != type)
                {
                    continue;
                }
                return sdtItem.Name;
            }
            return null;
        }

        /// <summary>
        /// Data type of the parent field. An AttributeNode gives its attribute's type, and a
        /// VariableNode gives its BasedOn type, or NUMERIC when it has no BasedOn. Any other node
        /// throws.
        /// </summary>
        private eDBType GetDataType(BaseDesignerNode node)
        {
            VariableNode variableNode = null;
            if ((node is AttributeNode))
            {
                return ((node as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            }
            if (node is VariableNode)
            {
                variableNode = node as VariableNode;
            }
            if (variableNode != null)
            {
                if (variableNode.BasedOn != null)
                {
                    return variableNode.BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
                }
                return eDBType.NUMERIC;
            }
            throw new WebPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
        }

        #endregion IGetTypedObject Members

        #region IVariablesGenerator Members

        /// <summary>
        /// Yields at most one variable, and only for a dynamic combo or list box that has an
        /// AdvancedFilters parent and uses the DataProvider source. As an iterator, none of this
        /// runs until the result is enumerated.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
        {
            if ((ControlType == LanviRaControlType_Enum.DynamicComboBox || ControlType == LanviRaControlType_Enum.DynamicListBox) &&
                GetParent<AdvancedFilters>() != null &&
                DataSourceFrom == DataSourceFrom_Enum.DataProvider)
            {
                KBObject dataProvider = DataProvider.GetKBObject(FormDesignerPart.Model);
                Jalnora.Genexus.Common.Objects.SDT sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
                // OutputCollection chooses the variable's shape: true defines it on the whole SDT,
                // and false defines it on the level named by the root's CollectionItemName.
                bool outputCollection = dataProvider.GetPropertyValue<bool>("OutputCollection");
                Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart);
                if (outputCollection)
                {
                    CommonHelpers.DefineVariableOnSDT(variable, sdt);
                }
                else
                {
                    CommonHelpers.DefineVariableOnSDTLevel(variable, sdt, sdt.SDTStructure.Root.CollectionItemName);
                }
                // The key "DataProviderSdtItem" matches the VariableDef attribute on the class,
                // which names the variable "DP_SDT_ITEM_{InternalName}".
                yield return new FormVariable(variable, "DataProviderSdtItem");
            }
        }

        #endregion IVariablesGenerator Members

        #region Help

        public override int GetHelpPageId()
        {
            return 20028;
        }

        #endregion
    }
}
