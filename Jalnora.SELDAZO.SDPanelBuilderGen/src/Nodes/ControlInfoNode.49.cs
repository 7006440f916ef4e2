/*
 * Holds the control settings of one attribute or variable node in a panel designer: the control
 * type plus the options for edits with suggest, fixed and dynamic combo boxes, check boxes and
 * radio buttons, each kept in the base node's property store under its own name. The resolver
 * attributes on each property name the sibling properties a rule depends on, and
 * IsVisibleProperty, IsValid and GetDefaultValue answer per property name by reading those
 * siblings from the supplied property bag. As a result, ControlType, Suggest, InputType and
 * DataSourceFrom decide which other settings are shown, required or defaulted. Defaults and checks
 * for data-provider fields load the referenced data provider and its output SDT from the designer
 * part's model. SetControlInfoProperties flattens the node into a string-keyed dictionary, writing
 * ControlType first and then only the keys of that control type. GetTypedObject gets its type from
 * the parent node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.OperationRules;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Types.Collections;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types.Enums;
using Jalnora.Udm.Framework;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Helpers.EditMask;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinitionAttribute("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
    {
        #region Properties

        /// <summary>
        /// Every rule in this class branches on this value: visibility, validity and the export in
        /// SetControlInfoProperties. A value outside the five handled types exports only a null
        /// "ControlType" entry.
        /// </summary>
        [DescriptionAttribute("")]
        [NodePropertyDefinitionAttribute]
        [CategoryAttribute("Control Info")]
        public ControlType_Enum ControlType
        {
            get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
            set { SetPropertyValue("ControlType", value); }
        }

        /// <summary>
        /// Shown only for Edit controls. Any value other than No makes ItemValues required and
        /// shows SortDescriptions, FilterOperator, CaseSensitive, SuggestMaxItems, Conditions and
        /// InstantiatedAttributes. The Edit export writes it as an integer under
        /// "EditAutocomplete".
        /// </summary>
        [CategoryAttribute("Control Info")]
        [DefaultValue(ATT.Suggest_Enum.No)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolverAttribute("ControlType")]
        public ATT.Suggest_Enum Suggest
        {
            get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
            set { SetPropertyValue("Suggest", value); }
        }

        /// <summary>
        /// Shown only for Edit controls. The value Descriptions makes both ItemValues and
        /// ItemDescriptions visible and required on an Edit control. It is also exported as an
        /// integer for dynamic combo boxes, where it is hidden.
        /// </summary>
        [NodePropertyDefinition]
        [CategoryAttribute("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.InputType_Enum InputType
        {
            get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
            set { SetPropertyValue("InputType", value); }
        }

        /// <summary>
        /// Shown only for DynamicComboBox. Choosing DataProvider hides ItemValues and
        /// ItemDescriptions and shows DataProvider, Parameters and the two DataProvider item
        /// fields, so the two pairs of item fields are never visible together on a dynamic combo.
        /// </summary>
        [CategoryAttribute("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinitionAttribute]
        [DefaultValueAttribute(ATT.DataSourceFrom_Enum.Attribute)]
        public ATT.DataSourceFrom_Enum DataSourceFrom
        {
            get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
            set { SetPropertyValue("DataSourceFrom", value); }
        }

        /// <summary>
        /// Shown only for a dynamic combo that gets its data from a data provider. The output SDT
        /// of the referenced object supplies the item names used by DataProviderItemValues and
        /// DataProviderItemDescriptions.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        [NodePropertyDefinitionAttribute]
        [CategoryAttribute("Control Info")]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// Same visibility rule as DataProvider. It is exported as "DataProviderParameters" using
        /// its Data text.
        /// </summary>
        [CategoryAttribute("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        public ObjectParametersType Parameters
        {
            get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
            set { SetPropertyValue("Parameters", value); }
        }

        /// <summary>
        /// Its default is resolved again when the parent changes, through GetDefaultValue, which
        /// copies the parent variable's based-on attribute.
        /// </summary>
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [CategoryAttribute("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        public BasedOnReference ItemValues
        {
            get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
            set { SetPropertyValue("ItemValues", value); }
        }

        /// <summary>
        /// Required for an Edit whose InputType is Descriptions and for a dynamic combo not fed by
        /// a data provider. Suggest alone does not show it.
        /// </summary>
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [CategoryAttribute("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        public BasedOnReference ItemDescriptions
        {
            get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
            set { SetPropertyValue("ItemDescriptions", value); }
        }

        /// <summary>
        /// Holds the name of an item in the data provider's output SDT. IsValid rejects names that
        /// the SDT root does not contain, and the default picks the first leaf whose type matches
        /// the parent's data type.
        /// </summary>
        [NodePropertyDefinition]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Description("ItemValues")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [CategoryAttribute("Control Info")]
        public string DataProviderItemValues
        {
            get { return GetPropertyValue<string>("DataProviderItemValues"); }
            set { SetPropertyValue("DataProviderItemValues", value); }
        }

        /// <summary>
        /// Holds the name of an item in the data provider's output SDT. The default is the first
        /// VARCHAR leaf, and IsValid checks the name the same way as for DataProviderItemValues.
        /// </summary>
        [CategoryAttribute("Control Info")]
        [Description("ItemDescriptions")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public string DataProviderItemDescriptions
        {
            get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { SetPropertyValue("DataProviderItemDescriptions", value); }
        }

        /// <summary>
        /// Defaults to true. Shown for any dynamic combo and for an Edit with suggest, and written
        /// to both exports as "ControlSortDescription".
        /// </summary>
        [CategoryAttribute("Control Info")]
        [DefaultValueAttribute(true)]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [NodePropertyDefinition]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public bool SortDescriptions
        {
            get { return GetPropertyValue<bool>("SortDescriptions"); }
            set { SetPropertyValue("SortDescriptions", value); }
        }

        [CategoryAttribute("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [NodePropertyDefinition]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        public ATT.FilterOperator_Enum FilterOperator
        {
            // Exported as an integer for both Edit and dynamic combo controls, although it is only
            // shown for an Edit with suggest.
            get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
            set { SetPropertyValue("FilterOperator", value); }
        }

        [CategoryAttribute("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [NodePropertyDefinition]
        [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        public bool CaseSensitive
        {
            get { return GetPropertyValue<bool>("CaseSensitive"); }
            set { SetPropertyValue("CaseSensitive", value); }
        }

        /// <summary>
        /// Defaults to 5. Only the Edit export writes it, under the key "MaxItems".
        /// </summary>
        [CategoryAttribute("Control Info")]
        [DefaultValueAttribute(5)]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [NodePropertyDefinition]
        [DescriptionHelper("Maximum number of records used in suggest")]
        public int SuggestMaxItems
        {
            get { return GetPropertyValue<int>("SuggestMaxItems"); }
            set { SetPropertyValue("SuggestMaxItems", value); }
        }

        /// <summary>
        /// Shown for dynamic combo, combo and radio controls. When false, combo and radio exports
        /// leave out EmptyItemText.
        /// </summary>
        [CategoryAttribute("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition]
        [DefaultValueAttribute(false)]
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        public bool EmptyItem
        {
            get { return GetPropertyValue<bool>("EmptyItem"); }
            set { SetPropertyValue("EmptyItem", value); }
        }

        /// <summary>
        /// The default depends on the parent node rather than on sibling properties, so it is
        /// resolved again when the parent changes.
        /// </summary>
        [CategoryAttribute("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        [NodePropertyDefinition]
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string EmptyItemText
        {
            get { return GetPropertyValue<string>("EmptyItemText"); }
            set { SetPropertyValue("EmptyItemText", value); }
        }

        /// <summary>
        /// Shown only for radio buttons and check boxes, but the combo box export also writes it
        /// when it is not null.
        /// </summary>
        [CategoryAttribute("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public string ControlTitle
        {
            get { return GetPropertyValue<string>("ControlTitle"); }
            set { SetPropertyValue("ControlTitle", value); }
        }

        /// <summary>
        /// Visible and validated only for CheckBox, where IsValid requires a non-empty string.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition]
        [BaseDesignerNodeValidResolver("ControlType")]
        [CategoryAttribute("Control Info")]
        public string CheckedValue
        {
            get { return GetPropertyValue<string>("CheckedValue"); }
            set { SetPropertyValue("CheckedValue", value); }
        }

        /// <summary>
        /// Same rules as CheckedValue. The check box export writes it as "ControlUnCheckValue".
        /// </summary>
        [CategoryAttribute("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition]
        [BaseDesignerNodeValidResolver("ControlType")]
        public string UncheckValue
        {
            get { return GetPropertyValue<string>("UncheckValue"); }
            set { SetPropertyValue("UncheckValue", value); }
        }

        [CategoryAttribute("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition]
        [DefaultValueAttribute(SDTITEM.RadioDirection_Enum.Vertical)]
        public ATT.RadioDirection_Enum RadioDirection
        {
            // Exported as an integer under "ControlDirection" only for radio buttons.
            get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
            set { SetPropertyValue("RadioDirection", value); }
        }

        /// <summary>
        /// Shown for any dynamic combo and for an Edit with suggest or with InputType Descriptions.
        /// The Edit export skips text that is empty or only whitespace, while the dynamic combo
        /// export writes any non-null value.
        /// </summary>
        [CategoryAttribute("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        [NodePropertyDefinitionAttribute]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }

        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        [NodePropertyDefinition]
        [CategoryAttribute("Control Info")]
        public ParseAttributesList InstantiatedAttributes
        {
            // Shown under the same rule as Conditions and exported from its Data text as
            // "ControlRestrictedBy".
            get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
            set { SetPropertyValue("InstantiatedAttributes", value); }
        }

        #region Values
        /// <summary>
        /// Fixed item list for combo boxes and radio buttons. It is exported as a string produced
        /// by its TypeDescriptor converter.
        /// </summary>
        [CategoryAttribute("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public CT_GXTXVAL_type Values
        {
            get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
            set { SetPropertyValue("Values", value); }
        }
        #endregion
        #endregion

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Returns true for each of the four handled names, even when the default it produces is
        /// null. Any other name throws. The data provider is read from the supplied bag, while
        /// parent information comes from this node's own Parent.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                #region ItemValues
                case "ItemValues":
                    VariableNode varNode = this.Parent as VariableNode;
                    // Only a parent variable based on an attribute yields a default. A parent
                    // attribute node, or a variable based on something else, gets null.
                    if (varNode != null && varNode.BasedOn != null && varNode.BasedOn.BasedOn == BasedOnType.Attribute)
                    {
                        value = new BasedOnReference(varNode.BasedOn.ObjKey);
                        return true;
                    }
                    value = null;
                    return true;
                #endregion
                #region DataProviderItemDescriptions
                case "DataProviderItemDescriptions":
                    // Reads the reference from the bag passed in rather than from this node's
                    // stored value, so the default follows the bag being edited.
                    DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    if (dataProvider == null)
                    {
                        value = null;
                        return true;
                    }

                    // Null when the provider's output SDT has no VARCHAR leaf.
                    value = GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);
                    return true;
                #endregion
                #region DataProviderItemValues
                case "DataProviderItemValues":
                    dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    if (dataProvider == null)
                    {
                        value = null;
                        return true;
                    }

                    varNode = this.Parent as VariableNode;
                    // A variable with no based-on reference has no data type to match. This check
                    // must run before GetDataType, which reads BasedOn from the variable without
                    // checking it.
                    if (varNode != null && varNode.BasedOn == null)
                    {
                        value = null;
                        return true;
                    }
                    // The parent's type picks the item. For example, a parent attribute of type
                    // VARCHAR gets the same first VARCHAR leaf as the descriptions default. A
                    // parent that is neither an attribute nor a variable makes GetDataType throw.
                    value = GetFirstSDTItemByType(dataProvider, GetDataType(this.Parent));
                    return true;
                #endregion
                #region EmptyItemText
                case "EmptyItemText":
                    // Both branches return a fixed text key chosen by whether the parent is a
                    // FilterNode.
                    if (this.Parent is FilterNode)
                        value = "GX_AllItems";
                    else
                        value = "GX_EmptyItemText";
                    return true;
                #endregion
            }

            // The message is formatted with the property name and this node's Path.
            throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

        #endregion

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Each case reads only from the supplied bag, so visibility follows values that may not
        /// yet be stored on the node. Names without a case throw at the end.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                #region Suggest
                case "Suggest":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
                #endregion
                #region InputType
                case "InputType":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
                #endregion
                #region ItemValues
                case "ItemValues":
                    // Example: ControlType Edit with Suggest No and InputType Descriptions gives
                    // true. DynamicComboBox with DataSourceFrom DataProvider gives false, which
                    // leaves DataProviderItemValues as the visible field.
                    return ((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit) &&
                            (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No ||
                             propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)) ||
                        ((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox) &&
                            (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider));
                #endregion
                case "DataSourceFrom":
                    // The only property whose visibility depends on DynamicComboBox alone. The
                    // four data-provider properties below also need its value to be DataProvider.
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox;
                #region DataProvider
                case "DataProvider":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox) &&
                        (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider);
                #endregion
                #region Parameters
                case "Parameters":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox) &&
                        (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider);
                #endregion
                #region ItemDescriptions
                case "ItemDescriptions":
                    // Same shape as the ItemValues rule minus the Suggest test, so an Edit with
                    // suggest but InputType not Descriptions shows values but not descriptions.
                    return ((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit) &&
                            (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)) ||
                        ((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox) &&
                            (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider));
                #endregion
                #region DataProviderItemValues
                case "DataProviderItemValues":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox) &&
                        (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider);
                #endregion
                #region DataProviderItemDescriptions
                case "DataProviderItemDescriptions":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox) &&
                        (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider);
                #endregion
                #region SortDescriptions
                case "SortDescriptions":
                    // True for every dynamic combo whatever its data source, and for an Edit only
                    // when suggest is on.
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox) ||
                        (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No);
                #endregion
                #region FilterOperator
                case "FilterOperator":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No;
                #endregion
                #region CaseSensitive
                case "CaseSensitive":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No;
                #endregion
                #region SuggestMaxItems
                case "SuggestMaxItems":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No;
                #endregion
                #region EmptyItem
                case "EmptyItem":
                    // Only the three list-style controls offer an empty item.
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox ||
                        propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.ComboBox ||
                        propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                #endregion
                #region EmptyItemText
                case "EmptyItemText":
                    // Needs EmptyItem checked as well as one of the list-style control types.
                    return propertyBag.GetPropertyValue<bool>("EmptyItem") &&
                        (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox ||
                        propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.ComboBox ||
                        propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton);
                #endregion
                #region ControlTitle
                case "ControlTitle":
                    // Combo boxes are not included here even though their export writes a non-null
                    // title.
                    var controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.RadioButton
                        || controlType == ControlType_Enum.CheckBox;
                #endregion
                #region CheckedValue
                case "CheckedValue":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
                #endregion
                #region UncheckValue
                case "UncheckValue":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
                #endregion
                #region RadioDirection
                case "RadioDirection":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                #endregion
                #region Conditions
                case "Conditions":
                    // Conditions and InstantiatedAttributes share this rule, and it matches the
                    // ItemValues rule for Edit. Any dynamic combo shows them, whatever its data
                    // source.
                    ControlType_Enum cType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return cType == ControlType_Enum.DynamicComboBox ||
                        (cType == ControlType_Enum.Edit &&
                            (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No ||
                             propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions));
                #endregion
                #region InstantiatedAttributes
                case "InstantiatedAttributes":
                    cType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return cType == ControlType_Enum.DynamicComboBox ||
                        (cType == ControlType_Enum.Edit &&
                            (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No ||
                             propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions));
                #endregion
                #region Values
                case "Values":
                    // Only the two controls with fixed item lists show Values.
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.ComboBox ||
                            propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                #endregion
            }

            // Unlike the validity error, this message also carries the node's Path.
            throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        #endregion

        #region INodeValidProperty Members

        /// <summary>
        /// Returns true whenever a rule does not apply to the current control type or data source,
        /// so only the combinations that need a value can fail. Names without a case throw.
        /// </summary>
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                #region DataProviderItemValues
                case "DataProviderItemValues":
                    // Applies only when the source is DataProvider. A null name is accepted;
                    // otherwise the name must exist in the output SDT, and a missing provider
                    // counts as valid.
                    return (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider) ? (value == null) || SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false) : true;
                #endregion
                #region DataProviderItemDescriptions
                case "DataProviderItemDescriptions":
                    return (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider) ? (value == null) || SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true) : true;
                #endregion
                #region ItemDescriptions
                case "ItemDescriptions":
                    // Example: DynamicComboBox with DataSourceFrom Attribute and a null value
                    // gives false. The same control fed by a data provider gives true, since
                    // DataProviderItemDescriptions takes over.
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // True when a dynamic combo reads its items from a data provider; it is only
                    // consulted in the DynamicComboBox branch.
                    bool b1 = (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider);
                    if (controlType == ControlType_Enum.Edit)
                        return (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions) ? value != null : true;
                    else if (controlType == ControlType_Enum.DynamicComboBox)
                        return !b1 ? value != null : true;
                    else
                        return true;
                #endregion
                #region ItemValues
                case "ItemValues":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    b1 = (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider);
                    // For Edit, a value is required when suggest is on or InputType is
                    // Descriptions. This matches the visibility rule, so a hidden ItemValues never
                    // fails validation.
                    if (controlType == ControlType_Enum.Edit)
                        return (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions) ? value != null : true;
                    else if (controlType == ControlType_Enum.DynamicComboBox)
                        return !b1 ? value != null : true;
                    else
                        return true;
                #endregion
                #region UncheckValue
                case "UncheckValue":
                    // The value is cast with "as", so a non-string value counts as empty and fails
                    // for a check box.
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox) ? !String.IsNullOrEmpty(value as String) : true;
                #endregion
                #region CheckedValue
                case "CheckedValue":
                    // Same rule as UncheckValue, applied to the checked value.
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox) ? !String.IsNullOrEmpty(value as String) : true;
                #endregion
            }
            // Reached for any property name without a case above.
            throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECUnableToValidateProperty, propertyName));
        }

        #endregion

        #region BaseDesignerNode methods

        #region SDTDataProviderContainsItem
        /// <summary>
        /// Tells whether the output SDT of a data provider has an item named by the value's text. A
        /// null provider returns true, so a name is not rejected before a provider is chosen.
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
                return true;

            // Resolves the provider's OutputSDT reference in the designer part's model, casts it
            // to SDT and looks up the item through the root of its structure.
            return ((dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItem(value.ToString()) != null);
        }
        #endregion

        #region KBObjectReferenceToDataProvider
        /// <summary>
        /// Returns null for a null reference, and also when the referenced object is not a
        /// DataProvider, because of the "as" cast. Callers treat null as "no provider chosen".
        /// </summary>
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            if (objectReference == null)
                return null;

            return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
        }
        #endregion

        #region GetFirstSDTItemByType
        /// <summary>
        /// Walks the items returned by the output SDT root in order and returns the Name of the
        /// first leaf whose type equals the requested one, or null when none matches. Used only to
        /// build defaults for the two DataProvider item fields.
        /// </summary>
        private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
        {
            object sdtItemFullName = null;
            foreach (SDTItem item in ((dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>()))
            {
                // Non-leaf items are skipped, so a group is never offered as an item field even
                // when its type matches.
                if ((item.IsLeafItem) && item.Type == type)
                {
                    sdtItemFullName = item.Name;
                    break;
                }
            }

            return sdtItemFullName;
        }
        #endregion

        #region GetDataType
        /// <summary>
        /// Gives the data type of a parent node: an attribute's own type, or the type of the object
        /// a variable is based on. Any other node type throws.
        /// </summary>
        private eDBType GetDataType(BaseDesignerNode node)
        {
            if (node is AttributeNode)
            {
                return ((Jalnora.Genexus.Common.Objects.Attribute)((AttributeNode)node).Attribute.GetKBObject(this.FormDesignerPart.Model)).Type;
            }
            else if (node is VariableNode)
            {
                // Assumes BasedOn is set. The DataProviderItemValues default checks this before
                // calling.
                return ((VariableNode)node).BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
            }
            else
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECErrorInGetNodeDataType);
        }
        #endregion

        #endregion

        #region SetControlInfoProperties

        /// <summary>
        /// Writes this node's settings into the caller's dictionary using Dictionary.Add, which
        /// throws on a duplicate key, so the dictionary must not already hold any of these keys.
        /// "ControlType" is always added first with its display text, then the branch adds only
        /// that control's keys.
        /// </summary>
        internal void SetControlInfoProperties(Dictionary<string, object> properties)
        {
            properties.Add("ControlType", GetControlTypeValue(ControlType));
            // A control type outside these five adds nothing beyond "ControlType".
            switch (ControlType)
            {
                case ControlType_Enum.Edit:
                    SetEditControlInfo(ref properties);
                    break;

                case ControlType_Enum.CheckBox:
                    SetCheckBoxControlInfo(ref properties);
                    break;

                case ControlType_Enum.ComboBox:
                    SetComboBoxControlInfo(ref properties);
                    break;

                case ControlType_Enum.DynamicComboBox:
                    SetDynamicComboBoxControlInfo(ref properties);
                    break;

                case ControlType_Enum.RadioButton:
                    SetRadioButtonControlInfo(ref properties);
                    break;
            }
        }

        /// <summary>
        /// Maps each control type to the display text written under "ControlType", and returns null
        /// for any other value.
        /// </summary>
        private string GetControlTypeValue(ControlType_Enum controlType_Enum)
        {
            switch (controlType_Enum)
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
        /// Exports every dynamic combo setting, including some that IsVisibleProperty hides for
        /// this control, such as InputType and FilterOperator. DataSourceFrom is written as a
        /// string, and only for its Attribute and DataProvider values.
        /// </summary>
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("InputType", (int)InputType);

            #region Parameters

            if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attribute)
                properties.Add("DataSourceFrom", "Attributes");
            else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
                properties.Add("DataSourceFrom", "DataProvider");

            // Exports the data provider by name, looked up from its EntityKey in the designer
            // part's model.
            if (DataProvider != null)
                properties.Add("DataProvider", KBObject.Get(this.FormDesignerPart.Model, this.DataProvider.EntityKey).Name);

            if (Parameters != null)
                properties.Add("DataProviderParameters", Parameters.Data);

            // Unlike the Edit export, item values are written whatever kind of object they are
            // based on. Descriptions are written only when they are based on an attribute.
            if (ItemValues != null)
            {
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey).Name);
            }
            if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
            {
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
            }
            // The two data-provider item names are written as stored; they are already SDT item
            // names, not object keys.
            if (DataProviderItemValues != null)
            {
                properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
            }
            if (DataProviderItemDescriptions != null)
            {
                properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
            }

            #endregion

            if (Conditions != null)
            {
                properties.Add("ControlWhere", Conditions.Data);
            }
            if (InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
            }
            properties.Add("FilterOperator", (int)FilterOperator);
            properties.Add("ControlSortDescription", SortDescriptions);
            properties.Add("AddEmptyItem", EmptyItem);
            // Written even when EmptyItem is false, unlike the combo and radio exports, which add
            // the text only when the empty item is on.
            properties.Add("EmptyItemText", EmptyItemText);
        }

        /// <summary>
        /// Writes the title when it is set, the empty-item flag, the text only when that flag is
        /// on, and the fixed values.
        /// </summary>
        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
            {
                properties.Add("ControlTitle", ControlTitle);
            }

            properties.Add("AddEmptyItem", EmptyItem);
            #region EmptyItemText

            if (EmptyItem)
            {
                properties.Add("EmptyItemText", EmptyItemText);
            }
            #endregion

            if (Values != null)
            {
                // Converts the item list to one string through its registered TypeDescriptor
                // converter.
                properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
            }
        }

        /// <summary>
        /// Both checked and unchecked values are added even when null. IsValid is what requires
        /// them to be non-empty for check boxes.
        /// </summary>
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
                properties.Add("ControlTitle", ControlTitle);
            
            properties.Add("ControlCheckValue", CheckedValue);
            properties.Add("ControlUnCheckValue", UncheckValue);
        }

        /// <summary>
        /// Same keys as the combo box export, plus the layout direction.
        /// </summary>
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
            {
                properties.Add("ControlTitle", ControlTitle);
            }

            if (Values != null)
            {
                properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
            }

            // The enum is cast to its integer value, as are the other enum settings in these
            // exports.
            properties.Add("ControlDirection", (int)RadioDirection);

            properties.Add("AddEmptyItem", EmptyItem);
            #region EmptyItemText

            if (EmptyItem)
            {
                properties.Add("EmptyItemText", EmptyItemText);
            }
            #endregion
        }

        /// <summary>
        /// Writes the suggest mode, input type and list settings of an Edit. The suggest settings
        /// are added whether or not suggest is on.
        /// </summary>
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("EditAutocomplete", (int)Suggest);
            properties.Add("InputType", (int)InputType);
            #region Parameters
            // Item references are exported by object name only when they are based on an
            // attribute; other kinds are left out.
            if (ItemValues != null)
            {
                if (ItemValues.BasedOn == BasedOnType.Attribute)
                {
                    properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey).Name);
                }
            }

            if (ItemDescriptions != null)
            {
                if (ItemDescriptions.BasedOn == BasedOnType.Attribute)
                {
                    properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
                }
            }
            #endregion
            // Trimming means a condition of only spaces is left out of the export.
            if (Conditions != null && !String.IsNullOrEmpty(Conditions.Data.Trim()))
            {
                properties.Add("ControlWhere", Conditions.Data);
            }
            if (InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
            }
            properties.Add("FilterOperator", (int)FilterOperator);
            properties.Add("MaxItems", SuggestMaxItems);
            properties.Add("ControlSortDescription", SortDescriptions);
            properties.Add("CaseSensitive", CaseSensitive);
        }
        #endregion

        #region GetTypedObject
        /// <summary>
        /// Returns the typed object behind the parent: the object a variable is based on, or the
        /// attribute of an attribute node. Null comes back when that reference is missing or the
        /// object is not an ITypedObject, and any other parent type throws.
        /// </summary>
        public ITypedObject GetTypedObject()
        {
            if (this.Parent is VariableNode)
            {
                if ((this.Parent as VariableNode).BasedOn != null)
                {
                    // Resolves the based-on object by its key in the designer part's model.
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
            else
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo);
        }
        #endregion

        /// <summary>
        /// Gives every ControlInfo node the same fixed help page number instead of the base class's
        /// value.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }
    }
}
