/*
 * Describes how a single field is rendered as an input control: an edit, a check box, a static
 * combo box, a dynamic combo box, or a radio button. Each property is stored in the node's
 * property bag under its own name, and ControlType decides which of the other properties matter.
 * The three resolver methods switch on a property name and read sibling values from the bag they
 * are given. They supply defaults, decide visibility and check validity. Defaults and validity for
 * data-provider fields open the provider's output SDT through the form designer model and look at
 * its root items. SetControlInfoProperties writes a control-type label and then one set of keys
 * per control type into a caller-owned dictionary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using System.Xml;
using System.IO;

using Artech.Common;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Wizard;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.Common.Services;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Constants;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Types;

using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;

using LanviRa.Resources;
using Artech.Common.Framework;
using Jalnora.SELDAZO.ObjectDesigner.FormDesigner;
using LanviRaUtils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    public partial class ControlInfoNode:BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
    {
        #region Node Properties

        #region Control Info Properties
        /// <summary>
        /// Selects the control kind. Almost every case in IsVisibleProperty and IsValid reads this
        /// value first, and SetControlInfoProperties uses it to pick which per-type writer fills
        /// the dictionary.
        /// </summary>
        [Category("Control Info")]
        [Description("")]
        [NodePropertyDefinition()]
        public ControlType_Enum ControlType
        {
            get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
            set { this.SetPropertyValue("ControlType", value); }
        }

        /// <summary>
        /// Defaults to No. Any other value on an Edit control shows FilterOperator, CaseSensitive,
        /// SuggestMaxItems and SortDescriptions, and makes ItemValues required. It is written as
        /// the integer "EditAutocomplete".
        /// </summary>
        [Category("Control Info")]
        [DefaultValue(Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.No)]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition()]
        public Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum Suggest
        {
            get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest"); }
            set { this.SetPropertyValue("Suggest", value); }
        }


        /// <summary>
        /// On an Edit control, the value Descriptions makes both ItemValues and ItemDescriptions
        /// visible and required. It is written as an integer for both Edit and DynamicComboBox
        /// controls.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public Jalnora.Genexus.Common.Properties.ATT.InputType_Enum InputType
        {
            get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType"); }
            set { this.SetPropertyValue("InputType", value); }
        }

        /// <summary>
        /// Visible only for DynamicComboBox. Choosing DataProvider hides ItemValues and
        /// ItemDescriptions and shows DataProvider, Parameters and the two DataProvider* field
        /// names instead.
        /// </summary>
        [DefaultValue(Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attribute)]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition()]
        public Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum DataSourceFrom
        {
            get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
            set { this.SetPropertyValue("DataSourceFrom", value); }
        }


        /// <summary>
        /// Shown only for a DynamicComboBox whose source is DataProvider. When set, its Data is
        /// written under "DataProviderParameters".
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        [Category("Control Info")]
        public ObjectParametersType Parameters
        {
            get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
            set { this.SetPropertyValue("Parameters", value); }
        }

        /// <summary>
        /// The reference is limited to DataProvider objects by its settings attribute. The
        /// resolvers read it from the bag and resolve it through the model to find the output SDT
        /// used for defaults and validation.
        /// </summary>
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        [NodePropertyDefinition()]
        public Jalnora.Architecture.Common.Objects.KBObjectReference DataProvider
        {
            get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider"); }
            set { this.SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// The default resolver runs on parent change. It copies the parent variable's BasedOn key
        /// only when that variable is based on an attribute; otherwise the default is null. The
        /// value must be non-null wherever IsVisibleProperty shows it.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [Category("Control Info")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public BasedOnReference ItemValues
        {
            get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
            set { this.SetPropertyValue("ItemValues", value); }
        }

        /// <summary>
        /// Required, meaning non-null, for an Edit with InputType Descriptions or for a
        /// DynamicComboBox not sourced from a data provider. In every other state it is always
        /// valid.
        /// </summary>
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        public BasedOnReference ItemDescriptions
        {
            get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
            set { this.SetPropertyValue("ItemDescriptions", value); }
        }

        /// <summary>
        /// Holds the name of an item in the data provider's output SDT. The default is the first
        /// leaf item whose type matches the parent node's data type. Validation checks that the
        /// name exists among the SDT's root items.
        /// </summary>
        [NodePropertyDefinition()]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [Description("ItemValues")]
        public string DataProviderItemValues
        {
            get { return GetPropertyValue<string>("DataProviderItemValues"); }
            set { this.SetPropertyValue("DataProviderItemValues", value); }
        }

        /// <summary>
        /// The default is the first VARCHAR leaf item of the data provider's output SDT.
        /// Validation, as for the values field, only checks that the named item exists in that SDT.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [Category("Control Info")]
        [Description("ItemDescriptions")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public string DataProviderItemDescriptions
        {
            get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { this.SetPropertyValue("DataProviderItemDescriptions", value); }
        }

        /// <summary>
        /// Defaults to true. It is visible for every DynamicComboBox, and for an Edit only when
        /// Suggest is not No.
        /// </summary>
        [NodePropertyDefinition()]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [Category("Control Info")]
        [DefaultValue(true)]
        public bool SortDescriptions
        {
            get { return GetPropertyValue<bool>("SortDescriptions"); }
            set { this.SetPropertyValue("SortDescriptions", value); }
        }
        
        /// <summary>
        /// Visible only for an Edit with suggest enabled. It is written as an integer by both the
        /// Edit and DynamicComboBox writers, whether or not it is visible.
        /// </summary>
        [NodePropertyDefinition()]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        public Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum FilterOperator
        {
            get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum>("FilterOperator"); }
            set { this.SetPropertyValue("FilterOperator", value); }
        }
        
        /// <summary>
        /// Visible only for an Edit with suggest enabled. It is written by the Edit writer under
        /// "CaseSensitive".
        /// </summary>
        [NodePropertyDefinition()]
        [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        public bool CaseSensitive
        {
            get { return GetPropertyValue<bool>("CaseSensitive"); }
            set { this.SetPropertyValue("CaseSensitive", value); }
        }
        
        /// <summary>
        /// Defaults to 5. It is written by the Edit writer under "MaxItems".
        /// </summary>
        [NodePropertyDefinition()]
        [DescriptionHelper("Maximum number of records used in suggest")]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DefaultValue(5)]
        public int SuggestMaxItems
        {
            get { return GetPropertyValue<int>("SuggestMaxItems"); }
            set { this.SetPropertyValue("SuggestMaxItems", value); }
        }

        /// <summary>
        /// Offered for DynamicComboBox, ComboBox and RadioButton. It also gates the visibility of
        /// EmptyItemText and whether the combo and radio writers emit that text.
        /// </summary>
        [NodePropertyDefinition()]
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(false)]
        public bool EmptyItem
        {
            get { return GetPropertyValue<bool>("EmptyItem"); }
            set { this.SetPropertyValue("EmptyItem", value); }
        }

        /// <summary>
        /// The default is chosen from the parent node type in GetDefaultValue and is recomputed on
        /// parent change. It is visible only when EmptyItem is true on one of the three list-like
        /// control types.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        [Category("Control Info")]
        public string EmptyItemText
        {
            get { return GetPropertyValue<string>("EmptyItemText"); }
            set { this.SetPropertyValue("EmptyItemText", value); }
        }

        /// <summary>
        /// Visible for CheckBox and RadioButton. The ComboBox writer also emits it when it is
        /// non-null, even though it is hidden for that type.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public string ControlTitle
        {
            get { return GetPropertyValue<string>("ControlTitle"); }
            set { this.SetPropertyValue("ControlTitle", value); }
        }

        /// <summary>
        /// For a CheckBox it must be a non-empty string to be valid. The CheckBox writer emits it
        /// even when it is null.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        [Category("Control Info")]
        [NodePropertyDefinition()]
        public string CheckedValue
        {
            get { return GetPropertyValue<string>("CheckedValue"); }
            set { this.SetPropertyValue("CheckedValue", value); }
        }

        /// <summary>
        /// Uses the same rule as CheckedValue: it must be a non-empty string only when ControlType
        /// is CheckBox.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        [Category("Control Info")]
        public string UncheckValue
        {
            get { return GetPropertyValue<string>("UncheckValue"); }
            set { this.SetPropertyValue("UncheckValue", value); }
        }
        
        /// <summary>
        /// Visible only for RadioButton. It is written as the integer "ControlDirection".
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Vertical)]
        [NodePropertyDefinition()]
        public Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum RadioDirection
        {
            get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum>("RadioDirection"); }
            set { this.SetPropertyValue("RadioDirection", value); }
        }

        /// <summary>
        /// Shown for every DynamicComboBox, and for an Edit with suggest or description input. The
        /// Edit writer skips blank or whitespace-only text; the dynamic combo writer emits it
        /// whenever it is non-null.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { this.SetPropertyValue("Conditions", value); }
        }

        /// <summary>
        /// Shares its visibility rule with Conditions. Its Data is written under
        /// "ControlRestrictedBy" by both the Edit and DynamicComboBox writers.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        public ParseAttributesList InstantiatedAttributes
        {
            get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
            set { this.SetPropertyValue("InstantiatedAttributes", value); }
        }

        /// <summary>
        /// Visible for ComboBox and RadioButton. It is serialized to a single string through the
        /// TypeConverter that TypeDescriptor returns for its runtime type.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public CT_GXTXVAL_type Values
        {
            get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
            set { this.SetPropertyValue("Values", value); }
        }
        #endregion
        #endregion

        #region Value Resolvers
        /// <summary>
        /// Returns true for every handled name and throws for any other name, with the name and
        /// this node's Path in the message. DataProvider is read from the supplied bag rather than
        /// from this node, so the default follows the value being edited.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            Jalnora.Genexus.Common.Objects.DataProvider dataProvider;
            switch (propertyName)
            {
                // A parent AttributeNode, a variable without BasedOn, or a variable based on
                // something other than an attribute all give null.
                case "ItemValues":
                    VariableNode basedOnVariableNode = Parent as VariableNode;
                    if (basedOnVariableNode != null && basedOnVariableNode.BasedOn != null && basedOnVariableNode.BasedOn.BasedOn == BasedOnType.Attribute)
                        value = new BasedOnReference(basedOnVariableNode.BasedOn.ObjKey);
                    else
                        value = null;
                    return true;
                // This is skipped for a variable parent with no BasedOn, because GetDataType would
                // otherwise call GetTypedObject on a null reference. Parents that are neither
                // attribute nor variable nodes reach GetDataType and throw.
                case "DataProviderItemValues":
                    dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    value = null;
                    if (dataProvider != null && !(Parent is VariableNode && ((VariableNode)Parent).BasedOn == null))
                        value = GetFirstSDTItemByType(dataProvider, GetDataType((BaseDesignerNode)Parent));
                    return true;
                // This does not depend on the parent. It always looks for the first VARCHAR leaf,
                // or yields null when no data provider is set.
                case "DataProviderItemDescriptions":
                    dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    value = null;
                    if (dataProvider != null)
                        value = GetFirstSDTItemByType(dataProvider, Jalnora.Genexus.Common.eDBType.VARCHAR);
                    return true;
                // The choice depends only on whether the parent is a FilterNode. The returned
                // strings are used as stored keys and are not resolved here.
                case "EmptyItemText":
                    if (Parent is FilterNode)
                    {
                        value = "GX_AllItems";
                        return true;
                    }
                    else
                    {
                        value = "GX_EmptyItemText";
                        return true;
                    }
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
        }

        /// <summary>
        /// Each case recomputes visibility from the bag's current ControlType and related values.
        /// For example, ControlType Edit with Suggest No and InputType Descriptions makes
        /// ItemValues visible. Names with no case throw, so every property carrying a visibility
        /// resolver attribute needs a case here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            ControlType_Enum controlType;
            switch (propertyName)
            {
                // For an Edit, either suggest or description input is enough. Otherwise only a
                // DynamicComboBox whose source is not DataProvider shows the attribute-based
                // values.
                case "ItemValues":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlType == ControlType_Enum.Edit)
                        return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.No
                            || propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
                    return controlType == ControlType_Enum.DynamicComboBox
                        && propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
                // Unlike ItemValues, suggest alone does not show descriptions on an Edit;
                // InputType must be Descriptions.
                case "ItemDescriptions":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlType == ControlType_Enum.Edit)
                        return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
                    return controlType == ControlType_Enum.DynamicComboBox
                        && propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
                // Every DynamicComboBox shows the sort option, whatever its source. An Edit shows
                // it only when suggest is enabled.
                case "SortDescriptions":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlType == ControlType_Enum.DynamicComboBox)
                        return true;
                    return controlType == ControlType_Enum.Edit
                        && propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.No;
                // The two data-provider field names, DataProvider and Parameters all share one
                // condition: a DynamicComboBox sourced from a data provider.
                case "DataProviderItemDescriptions":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox && propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
                case "DataProviderItemValues":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox && propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
                case "DataProvider":
                case "Parameters":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox && propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
                case "DataSourceFrom":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox;
                // Both conditions must hold. EmptyItem must be true, and the control must be one
                // of the three types that offer EmptyItem.
                case "EmptyItemText":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return propertyBag.GetPropertyValue<bool>("EmptyItem")
                        && (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton);
                // The checked and unchecked values are shown only for a CheckBox.
                case "CheckedValue":
                case "UncheckValue":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
                // ControlType is read twice. A CheckBox or a RadioButton shows the title.
                case "ControlTitle":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox || propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                case "RadioDirection":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                // Uses the same rule as ItemValues on an Edit. A DynamicComboBox shows both
                // properties regardless of its data source.
                case "InstantiatedAttributes":
                case "Conditions":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlType == ControlType_Enum.DynamicComboBox)
                        return true;
                    return controlType == ControlType_Enum.Edit
                        && (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.No
                            || propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions);
                case "InputType":
                case "Suggest":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
                // The three suggest tuning properties require an Edit control with Suggest set to
                // anything but No.
                case "FilterOperator":
                case "CaseSensitive":
                case "SuggestMaxItems":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit && propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.No;
                case "EmptyItem":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
                // Only static list controls, ComboBox and RadioButton, show the fixed value list.
                case "Values":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        /// <summary>
        /// Each case returns true whenever the property is not required in the current state, so a
        /// property that is hidden or not needed never blocks validation. Unknown names throw with
        /// only the name in the message.
        /// </summary>
        public bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
        {
            ControlType_Enum controlType;
            switch (propertyName)
            {
                // Any ControlType other than CheckBox passes. For a CheckBox, a value that is not
                // a string becomes null through the as cast and fails, just as an empty string
                // does.
                case "CheckedValue":
                case "UncheckValue":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") != ControlType_Enum.CheckBox
                        || !string.IsNullOrEmpty(value as string);
                // This mirrors the ItemValues visibility rule. For example, an Edit with Suggest
                // No and InputType Descriptions requires a non-null value, while an Edit with both
                // plain settings accepts null.
                case "ItemValues":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlType == ControlType_Enum.Edit)
                    {
                        if (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.No
                            || propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)
                            return value != null;
                        return true;
                    }
                    if (controlType == ControlType_Enum.DynamicComboBox
                        && propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
                        return value != null;
                    return true;
                // This mirrors ItemDescriptions visibility. A non-null value is required for an
                // Edit with InputType Descriptions or for a DynamicComboBox not sourced from a
                // data provider.
                case "ItemDescriptions":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlType == ControlType_Enum.Edit)
                    {
                        if (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)
                            return value != null;
                        return true;
                    }
                    if (controlType == ControlType_Enum.DynamicComboBox
                        && propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
                        return value != null;
                    return true;
                // Only the data source and the value are checked here, not ControlType. A null
                // value passes, and so does a missing or non-DataProvider reference, because the
                // helper then receives null and returns true.
                case "DataProviderItemValues":
                    if (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider && value != null)
                        return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
                    else
                        return true;
                // The same existence check is applied to the description field name. The third
                // argument is true here and false for the values field.
                case "DataProviderItemDescriptions":
                    if (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider && value != null)
                        return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
                    else
                        return true;
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
            }
        }

        /// <summary>
        /// With no data provider there is nothing to check, so the result is true. Otherwise the
        /// value's string form is looked up among the root items of the provider's output SDT, and
        /// the result is true only if an item with that name is found.
        /// </summary>
        private bool SDTDataProviderContainsItem(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider != null)
            {
                var attrItem = (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT)
                                                                                    .SDTStructure.Root.GetItem(value.ToString());
                return attrItem != null;
            }
            return true;
        }

        /// <summary>
        /// Gives null for a null reference, and also when the referenced object does not resolve to
        /// a DataProvider, because of the as cast.
        /// </summary>
        private Jalnora.Genexus.Common.Objects.DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            if (objectReference == null)
                return null;
            return objectReference.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
        }

        /// <summary>
        /// Walks the items returned by GetItems on the SDT root in their given order and returns
        /// the first leaf whose type matches; non-leaf items are skipped. For example, with root
        /// leaves Id numeric and Name VARCHAR, a VARCHAR request returns "Name". If nothing
        /// matches, it returns null.
        /// </summary>
        private object GetFirstSDTItemByType(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, Jalnora.Genexus.Common.eDBType type)
        {
            var sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
            foreach (SDTItem item in sdt.SDTStructure.Root.GetItems<SDTItem>())
            {
                if (item.IsLeafItem && item.Type == type)
                    return item.Name;
            }
            return null;
        }

        /// <summary>
        /// Takes the type from the referenced attribute for an AttributeNode, or from the BasedOn
        /// typed object for a VariableNode. Any other node type throws SDPanelDesignerException.
        /// </summary>
        private Jalnora.Genexus.Common.eDBType GetDataType(BaseDesignerNode node)
        {
            if (node is AttributeNode)
            {
                AttributeNode basedOnAttributeNode = node as AttributeNode;
                var attribute = basedOnAttributeNode.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                return attribute.Type;
            }
            else if (node is VariableNode)
            {
                VariableNode basedOnVariableNode = node as VariableNode;
                var dataTypedObject = basedOnVariableNode.BasedOn.GetTypedObject(FormDesignerPart.Model);
                return dataTypedObject.Type;
            }
            throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
        }
        #endregion

        #region Xml properties
        /// <summary>
        /// Every key is added with Dictionary.Add, which throws on a key already present. The
        /// caller's dictionary therefore must not already hold these keys, and each writer adds
        /// each key once. A ControlType with no case adds only "ControlType", mapped to null.
        /// </summary>
        internal void SetControlInfoProperties(Dictionary<string, object> properties)
        {
            properties.Add("ControlType", GetControlTypeValue(this.ControlType));

            switch (this.ControlType)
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
        /// Maps each enum member to the label stored under "ControlType". Any value outside these
        /// five yields null.
        /// </summary>
        private string GetControlTypeValue(ControlInfoNode.ControlType_Enum controlType_Enum)
        {
            switch(controlType_Enum)
            {
                case ControlType_Enum.CheckBox:
                    return "Check Box";
                case ControlType_Enum.ComboBox:
                    return "Combo Box";
                case ControlType_Enum.DynamicComboBox:
                    return "Dynamic Combo Box";
                case ControlType_Enum.Edit:
                    return "Edit";
                case ControlType_Enum.RadioButton:
                    return "Radio Button";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only the Attribute and DataProvider values of DataSourceFrom write a key; any other
        /// value writes none. Unlike the Edit writer, ItemValues is resolved by ObjKey without
        /// checking its BasedOn kind.
        /// </summary>
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("InputType", (int)this.InputType);

            if (this.DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attribute)
                properties.Add("DataSourceFrom", "Attributes");
            else if (this.DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
                properties.Add("DataSourceFrom", "DataProvider");

            // The stored reference is turned into the object's name by loading it from the model
            // through its EntityKey.
            if (this.DataProvider != null)
                properties.Add("DataProvider", Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, this.DataProvider.EntityKey).Name);

            if (this.Parameters != null)
                properties.Add("DataProviderParameters", this.Parameters.Data);

            if (this.ItemValues != null)
                properties.Add("ControlItemValues", Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, this.ItemValues.ObjKey).Name);

            if ((this.ItemDescriptions != null) && (this.ItemDescriptions.BasedOn == BasedOnType.Attribute))
                properties.Add("ControlItemDescription", Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

            if (this.DataProviderItemValues != null)
                properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);

            if (this.DataProviderItemDescriptions != null)
                properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);

            if (this.Conditions != null)
                properties.Add("ControlWhere", this.Conditions.Data);

            if (this.InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);

            // These four keys are always written. EmptyItemText is written here even when
            // EmptyItem is false, unlike in the combo and radio writers.
            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("AddEmptyItem", this.EmptyItem);
            properties.Add("EmptyItemText", this.EmptyItemText);
        }

        /// <summary>
        /// The title is written only when it is non-null. EmptyItemText is written only when
        /// EmptyItem is true, while AddEmptyItem itself is always written.
        /// </summary>
        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (this.ControlTitle != null)
                properties.Add("ControlTitle", this.ControlTitle);

            properties.Add("AddEmptyItem", this.EmptyItem);
            if (this.EmptyItem)
                properties.Add("EmptyItemText", this.EmptyItemText);

            // The converter produces the single string stored under "ControlValues".
            if (this.Values != null)
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
        }

        /// <summary>
        /// The check and uncheck values are always added, so a null value is stored as a null
        /// entry, unlike the optional title.
        /// </summary>
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (this.ControlTitle != null)
                properties.Add("ControlTitle", this.ControlTitle);

            properties.Add("ControlCheckValue", this.CheckedValue);
            properties.Add("ControlUnCheckValue", this.UncheckValue);
        }
        
        /// <summary>
        /// Writes the same title, value and empty-item keys as the ComboBox writer, plus the
        /// direction as an integer.
        /// </summary>
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            if (this.ControlTitle != null)
                properties.Add("ControlTitle", this.ControlTitle);

            if (this.Values != null)
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));

            properties.Add("ControlDirection", (int)this.RadioDirection);

            properties.Add("AddEmptyItem", this.EmptyItem);
            if (this.EmptyItem)
                properties.Add("EmptyItemText", this.EmptyItemText);
        }

        /// <summary>
        /// Suggest, InputType, FilterOperator, MaxItems, ControlSortDescription and CaseSensitive
        /// are always written. The item attributes are written only when they are non-null and
        /// based on an attribute.
        /// </summary>
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("EditAutocomplete", (int)this.Suggest);
            properties.Add("InputType", (int)this.InputType);

            if ((this.ItemValues != null) && (this.ItemValues.BasedOn == BasedOnType.Attribute))
                properties.Add("ControlItemValues", Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, this.ItemValues.ObjKey).Name);

            if ((this.ItemDescriptions != null) && (this.ItemDescriptions.BasedOn == BasedOnType.Attribute))
                properties.Add("ControlItemDescription", Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

            // Whitespace-only conditions are left out. For example, Data equal to "  " trims to
            // empty, so no "ControlWhere" key is added.
            if ((this.Conditions != null) && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
                properties.Add("ControlWhere", this.Conditions.Data);

            if (this.InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);

            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("MaxItems", this.SuggestMaxItems);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("CaseSensitive", this.CaseSensitive);
        }
        #endregion

        #region Other Methods

        #region IGetTypedObject Members

        /// <summary>
        /// A variable parent without BasedOn, or an attribute parent without an attribute
        /// reference, gives null. Any other parent type throws SDPanelDesignerException. A
        /// variable's typed object is loaded by ObjKey through KBObject.Get, while an attribute's
        /// is loaded through its reference's GetKBObject.
        /// </summary>
        public ITypedObject GetTypedObject()
        {
            if (Parent is VariableNode)
            {
                VariableNode basedOnVariableNode = Parent as VariableNode;
                if (basedOnVariableNode.BasedOn == null)
                    return null;
                return Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, basedOnVariableNode.BasedOn.ObjKey) as Jalnora.Genexus.Common.ITypedObject;
            }
            if (Parent is AttributeNode)
            {
                AttributeNode basedOnAttributeNode = Parent as AttributeNode;
                if (basedOnAttributeNode.Attribute == null)
                    return null;
                return basedOnAttributeNode.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.ITypedObject;
            }
            throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
        }

        #endregion

        /// <summary>
        /// Returns a fixed help page identifier for every ControlInfo node, whatever its property
        /// values.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }


        #endregion
    }
}
