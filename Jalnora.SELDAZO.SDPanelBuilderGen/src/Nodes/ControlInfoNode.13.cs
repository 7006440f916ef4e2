/*
 * Holds the display settings of an edit, check box, combo box, dynamic combo box or radio button
 * that belongs to a parent attribute, variable or filter node. The settings live in a property bag
 * keyed by each property's own name. Three interface methods decide, by property name, which
 * settings are shown, which values are valid and what the defaults are. Most of these decisions
 * branch on ControlType, Suggest, InputType, DataSourceFrom and EmptyItem.
 * SetControlInfoProperties then writes the settings into a flat dictionary: ControlType comes
 * first, then only the keys that belong to that control type. Every object and data-provider
 * reference is resolved through FormDesignerPart.Model.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.BL.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;
using Artech.Common;
using Artech.Core.UI;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Types;
using Artech.Architecture.Common.HelperPages;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Descriptors;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common;
using System.Xml.Serialization;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Editors;
using Jalnora.SELDAZO.Panels;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common.Collections;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties="ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
    {
        /// <summary>
        /// Main switch for the node: nearly every visibility and validity rule, and the choice of
        /// builder in SetControlInfoProperties, branches on this value.
        /// </summary>
        [NodePropertyDefinition]
        [Description(""), Category("Control Info")]
        public ControlType_Enum ControlType
        {
            get { return this.GetPropertyValue<ControlType_Enum>("ControlType"); }
            set { this.SetPropertyValue("ControlType", value); }
        }

        /// <summary>
        /// Shown only for Edit. Any value other than None makes ItemValues required and shows
        /// FilterOperator, CaseSensitive, SuggestMaxItems and SortDescriptions. The Edit builder
        /// writes it as an integer under "EditAutocomplete".
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(ATT.Suggest_Enum.None)]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.Suggest_Enum Suggest
        {
            get { return this.GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
            set { this.SetPropertyValue("Suggest", value); }
        }

        /// <summary>
        /// Shown only for Edit. AutomaticByFilter shows ItemValues and ItemDescriptions and makes
        /// both required. The Edit and dynamic combo builders write it as an integer.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.InputType_Enum InputType
        {
            get { return this.GetPropertyValue<ATT.InputType_Enum>("InputType"); }
            set { this.SetPropertyValue("InputType", value); }
        }

        /// <summary>
        /// Matters only for DynamicComboBox. Attributes (the default) uses ItemValues and
        /// ItemDescriptions. DataProvider uses DataProvider, Parameters and the two
        /// DataProviderItem settings instead.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public ATT.DataSourceFrom_Enum DataSourceFrom
        {
            get { return this.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
            set { this.SetPropertyValue("DataSourceFrom", value); }
        }

        /// <summary>
        /// Shown only for a DynamicComboBox fed by a data provider. The provider's "OutputSDT"
        /// structure supplies the defaults for DataProviderItemValues and
        /// DataProviderItemDescriptions and is what they are checked against.
        /// </summary>
        [Category("Control Info")]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        [NodePropertyDefinition]
        public KBObjectReference DataProvider
        {
            get { return this.GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { this.SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// Shown under the same condition as DataProvider. The dynamic combo builder writes its
        /// Data under "DataProviderParameters".
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        [NodePropertyDefinition]
        public ObjectParametersType Parameters
        {
            get { return this.GetPropertyValue<ObjectParametersType>("Parameters"); }
            set { this.SetPropertyValue("Parameters", value); }
        }

        /// <summary>
        /// When the parent is a variable based on an attribute, defaults to that attribute's key;
        /// otherwise the default is null. It must be non-null for an Edit with suggest or
        /// AutomaticByFilter, and for a DynamicComboBox not fed by a data provider.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        public BasedOnReference ItemValues
        {
            get { return this.GetPropertyValue<BasedOnReference>("ItemValues"); }
            set { this.SetPropertyValue("ItemValues", value); }
        }

        /// <summary>
        /// Stricter than ItemValues for Edit: only AutomaticByFilter shows it and makes it
        /// required, so a suggest setting alone neither shows it nor requires it. The builders
        /// write it only when it is based on an attribute.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [NodePropertyDefinition]
        public BasedOnReference ItemDescriptions
        {
            get { return this.GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
            set { this.SetPropertyValue("ItemDescriptions", value); }
        }

        /// <summary>
        /// Holds the name of an item in the data provider's output SDT. It defaults to the first
        /// leaf item whose type equals the parent node's data type.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [Description("ItemValues")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [NodePropertyDefinition]
        public string DataProviderItemValues
        {
            get { return this.GetPropertyValue<string>("DataProviderItemValues"); }
            set { this.SetPropertyValue("DataProviderItemValues", value); }
        }

        /// <summary>
        /// Defaults to the first leaf item of CHARACTER type in the output SDT. Validation looks
        /// the name up in the root of that structure.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [Description("ItemDescriptions")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [NodePropertyDefinition]
        public string DataProviderItemDescriptions
        {
            get { return this.GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { this.SetPropertyValue("DataProviderItemDescriptions", value); }
        }

        /// <summary>
        /// Defaults to true. Shown for DynamicComboBox, or for an Edit with suggest. Both of those
        /// builders write it as "ControlSortDescription".
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool SortDescriptions
        {
            get { return this.GetPropertyValue<bool>("SortDescriptions"); }
            set { this.SetPropertyValue("SortDescriptions", value); }
        }

        /// <summary>
        /// Shown only for an Edit with suggest. The dynamic combo builder also writes it as an
        /// integer.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        [NodePropertyDefinition]
        public ATT.FilterOperator_Enum FilterOperator
        {
            get { return this.GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
            set { this.SetPropertyValue("FilterOperator", value); }
        }

        /// <summary>
        /// Shown only for an Edit with suggest, and written only by the Edit builder.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        public bool CaseSensitive
        {
            get { return this.GetPropertyValue<bool>("CaseSensitive"); }
            set { this.SetPropertyValue("CaseSensitive", value); }
        }

        /// <summary>
        /// Defaults to 5. The Edit builder writes it under "MaxItems".
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [NodePropertyDefinition]
        [DefaultValue(5)]
        [DescriptionHelper("Maximum number of records used in suggest")]
        public int SuggestMaxItems
        {
            get { return this.GetPropertyValue<int>("SuggestMaxItems"); }
            set { this.SetPropertyValue("SuggestMaxItems", value); }
        }

        /// <summary>
        /// Shown for ComboBox, RadioButton and DynamicComboBox. Those three builders write it as
        /// "AddEmptyItem".
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool EmptyItem
        {
            get { return this.GetPropertyValue<bool>("EmptyItem"); }
            set { this.SetPropertyValue("EmptyItem", value); }
        }

        /// <summary>
        /// The default depends on the parent: "GX_AllItems" under a FilterNode, otherwise
        /// "GX_EmptyItemText". The dynamic combo builder always writes it; the combo and radio
        /// builders write it only while EmptyItem is true.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string EmptyItemText
        {
            get { return this.GetPropertyValue<string>("EmptyItemText"); }
            set { this.SetPropertyValue("EmptyItemText", value); }
        }

        /// <summary>
        /// Shown only for CheckBox and RadioButton. The check box, combo and radio builders write
        /// it whenever it is non-null.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public string ControlTitle
        {
            get { return this.GetPropertyValue<string>("ControlTitle"); }
            set { this.SetPropertyValue("ControlTitle", value); }
        }

        /// <summary>
        /// For CheckBox it must be a non-empty string; for any other control type every value
        /// passes. The check box builder writes it even when it is null.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        public string CheckedValue
        {
            get { return this.GetPropertyValue<string>("CheckedValue"); }
            set { this.SetPropertyValue("CheckedValue", value); }
        }

        /// <summary>
        /// Follows the same visibility, validity and output rules as CheckedValue, and is written
        /// under "ControlUnCheckValue".
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        [BaseDesignerNodeValidResolver("ControlType")]
        public string UncheckValue
        {
            get { return this.GetPropertyValue<string>("UncheckValue"); }
            set { this.SetPropertyValue("UncheckValue", value); }
        }

        /// <summary>
        /// Shown only for RadioButton. The radio builder writes it as an integer under
        /// "ControlDirection".
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.RadioDirection_Enum RadioDirection
        {
            get { return this.GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
            set { this.SetPropertyValue("RadioDirection", value); }
        }

        /// <summary>
        /// Shown for DynamicComboBox, or for an Edit with suggest or AutomaticByFilter. The Edit
        /// builder skips Data that is empty or only whitespace; the dynamic combo builder writes
        /// Data whenever Conditions is non-null.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        [Category("Control Info")]
        public ConditionType Conditions
        {
            get { return this.GetPropertyValue<ConditionType>("Conditions"); }
            set { this.SetPropertyValue("Conditions", value); }
        }

        /// <summary>
        /// Shown under the same condition as Conditions. Both builders write its Data under
        /// "ControlRestrictedBy".
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        public ParseAttributesList InstantiatedAttributes
        {
            get { return this.GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
            set { this.SetPropertyValue("InstantiatedAttributes", value); }
        }

        /// <summary>
        /// The fixed item list for RadioButton and ComboBox. It is turned into one string through
        /// its TypeDescriptor converter before it is written.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public CT_GXTXVAL_type Values
        {
            get { return this.GetPropertyValue<CT_GXTXVAL_type>("Values"); }
            set { this.SetPropertyValue("Values", value); }
        }

        #region GetDefaultValues

        /// <summary>
        /// Returns true for every name it handles, even when value is null, so null is itself a
        /// valid default here. An unhandled name throws SDPanelDesignerException, and the message
        /// includes this node's Path.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ItemValues":
                    // Only a parent variable whose BasedOn points at an attribute yields a
                    // default. Any other parent, or a variable with no basis or a different basis,
                    // gives null.
                    if (this.Parent is VariableNode)
                    {
                        VariableNode variable = this.Parent as VariableNode;
                        if (variable.BasedOn != null && variable.BasedOn.BasedOn == BasedOnType.Attribute)
                        {
                            value = new BasedOnReference(variable.BasedOn.ObjKey);
                            return true;
                        }
                    }
                    value = null;
                    return true;
                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                    // The provider is read from the supplied properties bag rather than from this
                    // node's DataProvider property. An unset reference, or one that does not
                    // resolve to a DataProvider, gives a null default.
                    DataProvider dataProvider = this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    if (dataProvider != null)
                    {
                        // The value item must match the parent's data type; GetDataType throws if
                        // the parent is neither an attribute node nor a variable with a basis. For
                        // a character attribute parent, both defaults would be the same first
                        // CHARACTER leaf.
                        if (propertyName == "DataProviderItemValues")
                            value = this.GetFirstSDTItemByType(dataProvider, this.GetDataType(this.Parent as BaseDesignerNode));
                        else
                            value = this.GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
                    }
                    else
                        value = null;
                    return true;

                // The result depends only on the parent's type, not on ControlType.
                case "EmptyItemText":
                    if (this.Parent is FilterNode)
                        value = "GX_AllItems";
                    else
                        value = "GX_EmptyItemText";
                    return true;
                default:
                    throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        #endregion

        #region IsVisibleProperty

        /// <summary>
        /// Each case reads the current values from the supplied bag, not from this node's
        /// properties. A property name with no case throws SDPanelDesignerException.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ControlTitle":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox
                        || propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                case "CheckedValue":
                case "UncheckValue":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
                // For Edit, shown when suggest is on or InputType is AutomaticByFilter. For
                // example, Suggest None with another input type hides it. Among other control
                // types, only a DynamicComboBox whose source is not a data provider shows it.
                case "ItemValues":
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit)
                        return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None
                            || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.AutomaticByFilter;
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox)
                        && (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider);
                case "Suggest":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
                case "InputType":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
                // The local controlType declared here is shared by the later cases of this switch,
                // which assign it again before use.
                case "DataSourceFrom":
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.DynamicComboBox;
                // DataProvider, Parameters and the two DataProviderItem settings all use the same
                // test: a DynamicComboBox whose source is DataProvider. This makes them the
                // complement of the attribute-based item settings.
                case "DataProvider":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return (controlType == ControlType_Enum.DynamicComboBox) && (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider);
                case "Parameters":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return ((controlType == ControlType_Enum.DynamicComboBox) && (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider));
                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return ((controlType == ControlType_Enum.DynamicComboBox) && (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider));
                // Unlike ItemValues, a suggest setting alone does not show this for Edit; only
                // AutomaticByFilter does.
                case "ItemDescriptions":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlType == ControlType_Enum.Edit)
                        return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.AutomaticByFilter;
                    return (controlType == ControlType_Enum.DynamicComboBox)
                        && (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider);
                case "SortDescriptions":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox
                        || (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit
                            && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None));
                case "FilterOperator":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit
                        && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None;
                case "CaseSensitive":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None;
                case "SuggestMaxItems":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit
                        && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None;
                // Uses the non-short-circuit | operator, so all three comparisons are evaluated.
                // The result is the same as with ||.
                case "EmptyItem":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.ComboBox |
                        propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton |
                        propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox);
                // Needs both EmptyItem set to true and one of the three control types that write
                // an empty item.
                case "EmptyItemText":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return propertyBag.GetPropertyValue<bool>("EmptyItem") &&
                        (controlType == ControlType_Enum.DynamicComboBox ||
                        controlType == ControlType_Enum.ComboBox ||
                        controlType == ControlType_Enum.RadioButton);
                case "Values":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton ||
                        propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.ComboBox);
                case "RadioDirection":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                // A DynamicComboBox always shows these, whatever its data source; an Edit shows
                // them only with suggest or AutomaticByFilter.
                case "Conditions":
                case "InstantiatedAttributes":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.DynamicComboBox ||
                        (controlType == ControlType_Enum.Edit &&
                        (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None ||
                        propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.AutomaticByFilter));
                default:
                    throw new SDPanelDesignerException(string.Format(
                        LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented,
                        propertyName, this.Path));
            }
        }

        #endregion

        #region IsValid

        /// <summary>
        /// Fails only when a required value is missing, empty or not found. Cases that break out,
        /// and conditions that do not apply, fall through to true. An unknown name throws
        /// SDPanelDesignerException.
        /// </summary>
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                // Trace: for an Edit with Suggest None, InputType AutomaticByFilter and a null
                // value, this returns false. A DynamicComboBox fed by a data provider returns true
                // whatever the value.
                case "ItemValues":
                    ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlType == ControlType_Enum.Edit)
                    {
                        if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None ||
                            propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.AutomaticByFilter)
                            return value != null;
                    }
                    else
                    {
                        if (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
                            return value != null;
                    }
                    return true;
                case "ItemDescriptions":
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlType == ControlType_Enum.Edit)
                    {
                        if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.AutomaticByFilter)
                            return value != null;
                    }
                    else if (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
                    {
                        return value != null;
                    }
                    return true;
                // The value goes through "as string", so a value that is not a string counts as
                // empty and fails for a CheckBox.
                case "CheckedValue":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlType == ControlType_Enum.CheckBox)
                    {
                        return !string.IsNullOrEmpty(value as string);
                    }
                    break;
                case "UncheckValue":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlType == ControlType_Enum.CheckBox )
                    {
                        return !string.IsNullOrEmpty(value as string);
                    }
                    break;
                // Checked only when the source is DataProvider. A null value passes, so an unset
                // item name is accepted; a set name must be found in the provider's output SDT.
                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                    if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider)
                    {
                        if (value != null)
                            return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")),
                                value, propertyName == "DataProviderItemDescriptions");
                        else
                            return true;
                    }
                    break;
                default:
                    throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECUnableToValidateProperty, propertyName));
            }
            return true;
        }

        #endregion


        /// <summary>
        /// Returns true when the provider is null, so item names are not rejected while no provider
        /// is chosen. Otherwise it looks up value.ToString() among the items of the output SDT's
        /// root.
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if(dataProvider == null)
                return true;
            return ((dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItem(value.ToString()) != null);
        }

        /// <summary>
        /// Returns null for a null reference, and also when the resolved object is not a
        /// DataProvider, because of the "as" cast.
        /// </summary>
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            if (objectReference == null)
                return null;
            return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
        }

		/// <summary>
		/// Returns the Name of the first matching item, as a string. Items of the right type that
		/// are not leaves are skipped. Null means no leaf of that type exists.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
        {
			// Return the first item in the right order (level and item order)
            foreach (Jalnora.Genexus.Common.Parts.SDT.SDTItem item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<Jalnora.Genexus.Common.Parts.SDT.SDTItem>())
            {
				if(item.Type == type)
					{
						if (item.IsLeafItem)
							return item.Name;
					}
            }
            return null;
        }

        /// <summary>
        /// An attribute node gives the type of its attribute object; a variable node with a BasedOn
        /// gives the type of its typed object. Any other node, including a variable with no basis,
        /// throws.
        /// </summary>
        private eDBType GetDataType(BaseDesignerNode node)
        {
            if (node is AttributeNode)
            {
                Jalnora.Genexus.Common.Objects.Attribute att = (node as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                return att.Type;
            }
            if (node is VariableNode && (node as VariableNode).BasedOn != null)
                return ((node as VariableNode).BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
            throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECErrorInGetNodeDataType);
        }

        /// <summary>
        /// Uses Dictionary.Add throughout, so the dictionary must not already hold any of these
        /// keys, or ArgumentException is thrown. A control type with no case adds only
        /// "ControlType", whose value is then null.
        /// </summary>
        internal void SetControlInfoProperties(Dictionary<string, object> properties)
        {
            properties.Add("ControlType", GetControlTypeValue(this.ControlType));
            switch (this.ControlType)
            {
                case ControlType_Enum.Edit:
                    this.SetEditControlInfo(ref properties);
                    break;
                case ControlType_Enum.CheckBox:
                    this.SetCheckBoxControlInfo(ref properties);
                    break;
                case ControlType_Enum.ComboBox:
                    this.SetComboBoxControlInfo(ref properties);
                    break;
                case ControlType_Enum.DynamicComboBox:
                    this.SetDynamicComboBoxControlInfo(ref properties);
                    break;
                case ControlType_Enum.RadioButton:
                    this.SetRadioButtonControlInfo(ref properties);
                    break;
            }
        }

        /// <summary>
        /// Maps each known control type to its display string; any other value gives null.
        /// </summary>
        private string GetControlTypeValue(ControlInfoNode.ControlType_Enum controlType_Enum)
        {
            switch (controlType_Enum)
            {
                case ControlType_Enum.CheckBox: return "Check Box";
                case ControlType_Enum.ComboBox: return "Combo Box";
                case ControlType_Enum.DynamicComboBox: return "Dynamic Combo Box";
                case ControlType_Enum.Edit: return "Edit";
                case ControlType_Enum.RadioButton: return "Radio Button";
            }
            return null;
        }

        /// <summary>
        /// Writes both the attribute-based keys and the data-provider keys whenever their values
        /// are set, whatever DataSourceFrom is. "DataSourceFrom" itself is written only for its two
        /// known values.
        /// </summary>
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("InputType", (int)InputType);

            if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
                properties.Add("DataSourceFrom", "Attributes");
            else if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
                properties.Add("DataSourceFrom", "DataProvider");

            if (this.DataProvider != null)
                properties.Add("DataProvider", this.DataProvider);

            if (Parameters != null)
            {
                properties.Add("DataProviderParameters", Parameters.Data);
            }

            if (ItemValues != null)
            {
                // Resolves the referenced object by key in the model and writes its Name. Unlike
                // the Edit builder, this does not check BasedOn first.
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey).Name);
            }
            if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
            {
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
            }

            if (this.DataProviderItemValues != null)
                properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
            if (this.DataProviderItemDescriptions != null)
                properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);

            if (Conditions != null)
                properties.Add("ControlWhere", this.Conditions.Data);

            if (InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);

            properties.Add("FilterOperator", (int)FilterOperator);

            properties.Add("ControlSortDescription", SortDescriptions);

            properties.Add("AddEmptyItem", EmptyItem);
            // Written even when EmptyItem is false, unlike in the combo and radio builders.
            properties.Add("EmptyItemText", EmptyItemText);
        }

        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (this.ControlTitle != null)
                properties.Add("ControlTitle", this.ControlTitle);

            properties.Add("AddEmptyItem", EmptyItem);
            // EmptyItemText is added only when an empty item is actually requested.
            if (EmptyItem)
                properties.Add("EmptyItemText", this.EmptyItemText);

            // The converter turns the whole value list into a single string stored under
            // "ControlValues".
            if (this.Values != null)
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
        }

        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (this.ControlTitle != null)
                properties.Add("ControlTitle", this.ControlTitle);

            // Both check values are written even when they are null; IsValid is where non-empty
            // values are required.
            properties.Add("ControlCheckValue", this.CheckedValue);

            properties.Add("ControlUnCheckValue", this.UncheckValue);
        }

        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            if (this.ControlTitle != null)
                properties.Add("ControlTitle", ControlTitle);

            if (this.Values != null)
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).
                    ConvertToString(this.Values));

            properties.Add("ControlDirection", (int)RadioDirection);

            properties.Add("AddEmptyItem", EmptyItem);

            // Mirrors the combo builder: the text goes in only when EmptyItem is true.
            if (this.EmptyItem)
                properties.Add("EmptyItemText", this.EmptyItemText);
        }

        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            // The enum is stored as an integer, so the meaning of the output depends on the enum's
            // numbering.
            properties.Add("EditAutocomplete", (int)this.Suggest);
            properties.Add("InputType", (int)this.InputType);

            // Item values and descriptions are written only when they are based on an attribute;
            // other kinds of reference are left out of the output.
            if ((this.ItemValues != null) && (this.ItemValues.BasedOn == BasedOnType.Attribute))
            {
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
            }

            if ((this.ItemDescriptions != null) && (this.ItemDescriptions.BasedOn == BasedOnType.Attribute))
            {
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
            }
            if (this.Conditions != null)
            {
                // Data is trimmed only for this test; when it is added, the untrimmed text is
                // written.
                if (!string.IsNullOrEmpty(this.Conditions.Data.Trim()))
                    properties.Add("ControlWhere", this.Conditions.Data);
            }
            if (this.InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);

            properties.Add("FilterOperator", (int)this.FilterOperator);
            // The Edit builder always writes these suggest settings, even when Suggest is None.
            properties.Add("MaxItems", this.SuggestMaxItems);
            properties.Add("ControlSortDescription", this.SortDescriptions);

            properties.Add("CaseSensitive", this.CaseSensitive);
        }

        /// <summary>
        /// A variable parent gives the object its BasedOn key points to, and an attribute parent
        /// gives its attribute object. Either returns null when the reference is missing or the
        /// object does not implement the typed-object interface. Any other parent throws.
        /// </summary>
        public Jalnora.Genexus.Common.ITypedObject GetTypedObject()
        {
            if (this.Parent is VariableNode)
            {
                if (((this.Parent as VariableNode).BasedOn) != null)
                    return (KBObject.Get(this.FormDesignerPart.Model, (this.Parent as VariableNode).BasedOn.ObjKey) as Jalnora.Genexus.Common.ITypedObject);
                else
                    return null;
            }
            else
                if (this.Parent is AttributeNode)
                {
                    if ((this.Parent as AttributeNode).Attribute != null)
                        return ((this.Parent as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.ITypedObject);
                    else
                        return null;
                }
            throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo);
        }

        /// <summary>
        /// Returns a constant help page id for this node type in place of the base node's id.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }
    }
}
