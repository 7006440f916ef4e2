/*
 * Defines the designer node that holds the input-control settings of a field, such as the control
 * type, suggest options, data-provider item mapping and empty-item text, and exports them as a
 * flat property dictionary. Each typed property reads and writes the node's property bag under its
 * own name. The designer calls GetDefaultValue, IsVisibleProperty and IsValid with a property
 * name, and those methods switch on that name. Most of these rules depend on the current
 * ControlType and, for some properties, on Suggest, InputType or DataSourceFrom.
 * SetControlInfoProperties writes the "ControlType" entry and then hands off to one
 * control-specific writer. Data-provider lookups resolve references against FormDesignerPart.Model
 * and look for items in the provider's OutputSDT structure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Types;
using Artech.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Udm.Framework;
using KB = Artech.Architecture.Common.Objects;
using Genexus = Artech.Genexus.Common;
using Denali = Jalnora.SELDAZO.ObjectDesigner.Interop;
using Patterns = Artech.Packages.Patterns;

using ATT = Artech.Genexus.Common.Properties.ATT;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts.SDT;

namespace  Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons),
    InternalNameVisible = false, 
    ImageProperties = "ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
    {
        #pragma warning disable 618

/// <summary>
/// Central switch for the node: IsVisibleProperty and IsValid read this value for almost every
/// property, and SetControlInfoProperties picks the export routine from it.
/// </summary>
[Category("Control Info"), Description(""), NodePropertyDefinition ] public ControlType_Enum ControlType { get{ return GetPropertyValue<ControlType_Enum>("ControlType"); } set {SetPropertyValue("ControlType", value);}}
/// <summary>
/// Defaults to NoSuggest. On an Edit, any other value shows FilterOperator, CaseSensitive,
/// SuggestMaxItems and SortDescriptions, and makes ItemValues required.
/// </summary>
[Category("Control Info"), NodePropertyDefinition] [BaseDesignerNodeVisibleResolver("ControlType")] [DefaultValue(ATT.Suggest_Enum.NoSuggest)]public ATT.Suggest_Enum Suggest{ get{ return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); } set {SetPropertyValue("Suggest", value);}}
/// <summary>
/// Only shown for Edit controls. The Automatic value makes both ItemValues and ItemDescriptions
/// visible and required.
/// </summary>
[Category("Control Info"), NodePropertyDefinition] [BaseDesignerNodeVisibleResolver("ControlType")]public ATT.InputType_Enum InputType{ get{ return GetPropertyValue<ATT.InputType_Enum>("InputType"); } set {SetPropertyValue("InputType", value);}}
/// <summary>
/// Defaults to Attributes and is only shown for DynamicComboBox. Switching it to DataProvider hides
/// ItemValues and ItemDescriptions and shows DataProvider, Parameters and the two DataProviderItem*
/// string properties.
/// </summary>
[Category("Control Info"), NodePropertyDefinition] [BaseDesignerNodeVisibleResolver("ControlType")] [DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]public ATT.DataSourceFrom_Enum DataSourceFrom{ get{ return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); } set {SetPropertyValue("DataSourceFrom", value);}}
/// <summary>
/// The settings attribute limits this reference to DataProvider objects. The reference is resolved
/// against FormDesignerPart.Model so that its OutputSDT can be searched for item names.
/// </summary>
[Category("Control Info"), NodePropertyDefinition] [BaseDesignerNodeVisibleResolver("DataSourceFrom")] [KBObjectReferenceSettings(typeof(DataProvider))]public KB.KBObjectReference DataProvider{ get{ return GetPropertyValue<KB.KBObjectReference>("DataProvider"); } set {SetPropertyValue("DataProvider", value);}}
[Category("Control Info"), NodePropertyDefinition] [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]public ObjectParametersType Parameters{ get{ return GetPropertyValue<ObjectParametersType>("Parameters"); } set {SetPropertyValue("Parameters", value);}}
/// <summary>
/// Its default comes from the parent: when the parent is a VariableNode based on an attribute, the
/// default is a reference to that attribute. It is exported by name only when it points to an
/// attribute.
/// </summary>
[Category("Control Info"), NodePropertyDefinition] [BaseDesignerNodeVisibleResolver("ControlType:Suggest")] [BaseDesignerNodeDefaultValueResolver("OnParentChange")] [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")] [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]public BasedOnReference ItemValues{ get{ return GetPropertyValue<BasedOnReference>("ItemValues"); } set {SetPropertyValue("ItemValues", value);}}
/// <summary>
/// Required when the control is an Edit with InputType Automatic, or a DynamicComboBox not fed by a
/// data provider. It is exported only when based on an attribute.
/// </summary>
[Category("Control Info"), NodePropertyDefinition] [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")] [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")] [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]public BasedOnReference ItemDescriptions{ get{ return GetPropertyValue<BasedOnReference>("ItemDescriptions"); } set {SetPropertyValue("ItemDescriptions", value);}}
/// <summary>
/// Holds the name of an item in the data provider's output SDT. Its default is the first leaf item
/// whose type matches the parent's data type, and a value is valid only if the SDT root returns an
/// item for that name.
/// </summary>
[Category("Control Info"), Description("ItemValues"), NodePropertyDefinition] [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")] [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")] [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")] [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]public string DataProviderItemValues { get { return GetPropertyValue<string>("DataProviderItemValues"); } set { SetPropertyValue("DataProviderItemValues", value); } }
/// <summary>
/// Same lookup as DataProviderItemValues, but the default is always the first CHARACTER leaf item,
/// and validation passes true as the searchOnlyChar argument.
/// </summary>
[Category("Control Info"), Description("ItemDescriptions"), NodePropertyDefinition] [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")] [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")] [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")] [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]public string DataProviderItemDescriptions { get { return GetPropertyValue<string>("DataProviderItemDescriptions"); } set { SetPropertyValue("DataProviderItemDescriptions", value); } }
/// <summary>
/// Defaults to true. Visible for DynamicComboBox, or for an Edit with suggest enabled, and exported
/// as "ControlSortDescription".
/// </summary>
[Category("Control Info"), NodePropertyDefinition] [BaseDesignerNodeVisibleResolver("ControlType:Suggest")] [DefaultValue(true)] [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]public bool SortDescriptions{ get{ return GetPropertyValue<bool>("SortDescriptions"); } set {SetPropertyValue("SortDescriptions", value);}}
[Category("Control Info"), NodePropertyDefinition] [BaseDesignerNodeVisibleResolver("ControlType:Suggest")] [DescriptionHelper("Filter operator used to select suggest options.")]public ATT.FilterOperator_Enum FilterOperator{ get{ return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); } set {SetPropertyValue("FilterOperator", value);}}
[Category("Control Info"), NodePropertyDefinition] [BaseDesignerNodeVisibleResolver("ControlType:Suggest")] [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]public bool CaseSensitive{ get{ return GetPropertyValue<bool>("CaseSensitive"); } set {SetPropertyValue("CaseSensitive", value);}}
/// <summary>
/// Defaults to 5. Only Edit controls export it, under the key "MaxItems".
/// </summary>
[Category("Control Info"), NodePropertyDefinition] [BaseDesignerNodeVisibleResolver("ControlType:Suggest")] [DefaultValue(5)] [DescriptionHelper("Maximum number of records used in suggest")]public int SuggestMaxItems{ get{ return GetPropertyValue<int>("SuggestMaxItems"); } set {SetPropertyValue("SuggestMaxItems", value);}}
/// <summary>
/// Only offered for DynamicComboBox, ComboBox and RadioButton, and gates whether EmptyItemText is
/// visible.
/// </summary>
[Category("Control Info"), NodePropertyDefinition] [BaseDesignerNodeVisibleResolver("ControlType")] [DefaultValue(false)] [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]public bool EmptyItem{ get{ return GetPropertyValue<bool>("EmptyItem"); } set {SetPropertyValue("EmptyItem", value);}}
/// <summary>
/// Its default depends on the parent node: "GX_AllItems" under a FilterNode and "GX_EmptyItemText"
/// otherwise.
/// </summary>
[Category("Control Info"), NodePropertyDefinition] [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")] [BaseDesignerNodeDefaultValueResolver("OnParentChange")] [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]public string EmptyItemText{ get{ return GetPropertyValue<string>("EmptyItemText"); } set {SetPropertyValue("EmptyItemText", value);}}
[Category("Control Info"), NodePropertyDefinition] [BaseDesignerNodeVisibleResolver("ControlType")]public string ControlTitle{ get{ return GetPropertyValue<string>("ControlTitle"); } set {SetPropertyValue("ControlTitle", value);}}
/// <summary>
/// For a CheckBox, a null or empty string fails validation. For any other control type every value
/// passes.
/// </summary>
[Category("Control Info"), NodePropertyDefinition] [BaseDesignerNodeVisibleResolver("ControlType")] [BaseDesignerNodeValidResolver("ControlType")]public string CheckedValue{ get{ return GetPropertyValue<string>("CheckedValue"); } set {SetPropertyValue("CheckedValue", value);}}
[Category("Control Info"), NodePropertyDefinition] [BaseDesignerNodeVisibleResolver("ControlType")] [BaseDesignerNodeValidResolver("ControlType")]public string UncheckValue{ get{ return GetPropertyValue<string>("UncheckValue"); } set {SetPropertyValue("UncheckValue", value);}}
/// <summary>
/// Shown only for RadioButton and exported as its integer enum value under "ControlDirection".
/// </summary>
[Category("Control Info"), NodePropertyDefinition] [BaseDesignerNodeVisibleResolver("ControlType")] [DefaultValue(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Vertical)]public ATT.RadioDirection_Enum RadioDirection{ get{ return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); } set {SetPropertyValue("RadioDirection", value);}}
[Category("Control Info"), NodePropertyDefinition] [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]public ConditionType Conditions{ get{ return GetPropertyValue<ConditionType>("Conditions"); } set {SetPropertyValue("Conditions", value);}}
[Category("Control Info"), NodePropertyDefinition] [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]public ParseAttributesList InstantiatedAttributes{ get{ return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); } set {SetPropertyValue("InstantiatedAttributes", value);}}
/// <summary>
/// Shown for ComboBox and RadioButton. On export it is turned into a string by the type converter
/// that TypeDescriptor returns for the value.
/// </summary>
[Category("Control Info"), NodePropertyDefinition] [BaseDesignerNodeVisibleResolver("ControlType")]public CT_GXTXVAL_type Values{ get{ return GetPropertyValue<CT_GXTXVAL_type>("Values"); } set {SetPropertyValue("Values", value);}}
#pragma warning restore 618

        /// <summary>
        /// Supplies computed defaults for the properties whose default depends on the parent node
        /// or on the chosen data provider. Every handled name returns true, even when value ends up
        /// null, so null means "no default" rather than "not handled". An unhandled name throws
        /// SDPanelDesignerException with the node Path.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case Names.ItemValues:
                {
                    // Only a VariableNode parent can supply a default. An attribute parent or any
                    // other parent falls through and gets null.
                    VariableNode variableNode = Parent as VariableNode;
                    if (variableNode?.BasedOn != null && variableNode.BasedOn.BasedOn == BasedOnType.Attribute)
                    {
                        // Example: a variable based on an attribute yields a BasedOnReference to
                        // that attribute's entity key. A variable based on anything other than an
                        // attribute, or one with no BasedOn, yields null.
                        value = new BasedOnReference((EntityKey)variableNode.BasedOn.ObjKey);
                        return true;
                    }
                    value = null;
                    return true;
                }
                case Names.DataProviderItemValues:
                {
                    // The data provider is read from the property bag passed in, not from this
                    // node's own DataProvider property, so a value being edited is taken into
                    // account. A null or non-DataProvider reference gives null.
                    DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>(Names.DataProvider));
                    value = null;
                    // A VariableNode parent with no BasedOn is skipped because GetDataType would
                    // dereference its BasedOn. A parent that is neither an AttributeNode nor a
                    // VariableNode makes GetDataType throw.
                    if (dataProvider != null && !(Parent is VariableNode unbasedVariable && unbasedVariable.BasedOn == null))
                    {
                        // The parent's data type is used to choose the matching output-SDT item.
                        // For example, a numeric attribute parent picks the first numeric leaf
                        // item.
                        eDBType controlType = GetDataType((BaseDesignerNode)Parent);
                        value = GetFirstSDTItemByType(dataProvider, controlType);
                    }
                    return true;
                }
                case Names.DataProviderItemDescriptions:
                {
                    DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>(Names.DataProvider));
                    value = null;
                    if (dataProvider != null)
                    {
                        // Descriptions are text, so the search always looks for a CHARACTER leaf
                        // item, whatever the parent's type.
                        value = GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
                    }
                    return true;
                }
                case Names.EmptyItemText:
                {
                    // The text depends only on the parent's type: "GX_AllItems" for filters and
                    // "GX_EmptyItemText" everywhere else.
                    if (Parent is FilterNode)
                    {
                        value = "GX_AllItems";
                        return true;
                    }
                    value = "GX_EmptyItemText";
                    return true;
                }
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
        }

        /// <summary>
        /// Decides whether a property is shown, using only values read from the supplied property
        /// bag. Each case is a boolean rule over ControlType and, where relevant, Suggest,
        /// InputType, DataSourceFrom or EmptyItem. A name with no case throws
        /// SDPanelDesignerException rather than defaulting to visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case Names.ControlTitle:
                    // A title is only offered for CheckBox and RadioButton. ComboBox output still
                    // writes ControlTitle when it is non-null.
                    return propertyBag.GetPropertyValue<ControlType_Enum>(Names.ControlType) == ControlType_Enum.CheckBox ||
                        propertyBag.GetPropertyValue<ControlType_Enum>(Names.ControlType) == ControlType_Enum.RadioButton;

                case Names.CheckedValue:
                case Names.UncheckValue:
                    return propertyBag.GetPropertyValue<ControlType_Enum>(Names.ControlType) == ControlType_Enum.CheckBox;

                case Names.RadioDirection:
                    return propertyBag.GetPropertyValue<ControlType_Enum>(Names.ControlType) == ControlType_Enum.RadioButton;

                case Names.EmptyItem:
                {
                    var controlType = propertyBag.GetPropertyValue<ControlType_Enum>(Names.ControlType);
                    return controlType == ControlType_Enum.DynamicComboBox ||
                        controlType == ControlType_Enum.ComboBox ||
                        controlType == ControlType_Enum.RadioButton;
                }

                case Names.EmptyItemText:
                {
                    var controlType = propertyBag.GetPropertyValue<ControlType_Enum>(Names.ControlType);
                    // Both conditions must hold. For example, ComboBox with EmptyItem false hides
                    // the text, and Edit with EmptyItem true hides it too.
                    return propertyBag.GetPropertyValue<bool>(Names.EmptyItem) &&
                        (controlType == ControlType_Enum.DynamicComboBox ||
                        controlType == ControlType_Enum.ComboBox ||
                        controlType == ControlType_Enum.RadioButton);
                }

                case Names.InputType:
                    return propertyBag.GetPropertyValue<ControlType_Enum>(Names.ControlType) == ControlType_Enum.Edit;

                case Names.DataSourceFrom:
                    return propertyBag.GetPropertyValue<ControlType_Enum>(Names.ControlType) == ControlType_Enum.DynamicComboBox;

                case Names.Parameters:
                case Names.DataProvider:
                case Names.DataProviderItemValues:
                case Names.DataProviderItemDescriptions:
                {
                    var controlType = propertyBag.GetPropertyValue<ControlType_Enum>(Names.ControlType);
                    var dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>(Names.DataSourceFrom);
                    // All four data-provider properties share one rule: the control must be a
                    // DynamicComboBox and the source must be DataProvider.
                    return controlType == ControlType_Enum.DynamicComboBox &&
                        dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider;
                }

                case Names.Values:
                {
                    var controlType = propertyBag.GetPropertyValue<ControlType_Enum>(Names.ControlType);
                    return controlType == ControlType_Enum.ComboBox ||
                        controlType == ControlType_Enum.RadioButton;
                }

                case Names.Suggest:
                    return propertyBag.GetPropertyValue<ControlType_Enum>(Names.ControlType) == ControlType_Enum.Edit;

                case Names.ItemValues:
                {
                    var dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>(Names.DataSourceFrom);
                    var controlType = propertyBag.GetPropertyValue<ControlType_Enum>(Names.ControlType);
                    // Example: Edit with Suggest NoSuggest and InputType Automatic is visible.
                    // DynamicComboBox with DataSourceFrom DataProvider is hidden, because
                    // DataProviderItemValues replaces it there.
                    return (controlType == ControlType_Enum.Edit &&
                                (propertyBag.GetPropertyValue<ATT.Suggest_Enum>(Names.Suggest) != ATT.Suggest_Enum.NoSuggest ||
                                propertyBag.GetPropertyValue<ATT.InputType_Enum>(Names.InputType) == ATT.InputType_Enum.Automatic)) ||
                            (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider);
                }

                case Names.ItemDescriptions:
                {
                    var dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>(Names.DataSourceFrom);
                    var controlType = propertyBag.GetPropertyValue<ControlType_Enum>(Names.ControlType);
                    // Unlike ItemValues, suggest alone does not show descriptions on an Edit. Only
                    // InputType Automatic does.
                    return (controlType == ControlType_Enum.Edit &&
                            propertyBag.GetPropertyValue<ATT.InputType_Enum>(Names.InputType) == ATT.InputType_Enum.Automatic) ||
                            (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider);
                }

                case Names.Conditions:
                case Names.InstantiatedAttributes:
                {
                    var controlType = propertyBag.GetPropertyValue<ControlType_Enum>(Names.ControlType);
                    // Every DynamicComboBox shows these, whatever its DataSourceFrom. An Edit
                    // shows them under the same suggest-or-automatic rule as ItemValues.
                    return controlType == ControlType_Enum.DynamicComboBox ||
                        (controlType == ControlType_Enum.Edit &&
                            (propertyBag.GetPropertyValue<ATT.Suggest_Enum>(Names.Suggest) != ATT.Suggest_Enum.NoSuggest ||
                            propertyBag.GetPropertyValue<ATT.InputType_Enum>(Names.InputType) == ATT.InputType_Enum.Automatic));
                }

                case Names.FilterOperator:
                case Names.CaseSensitive:
                case Names.SuggestMaxItems:
                    return propertyBag.GetPropertyValue<ControlType_Enum>(Names.ControlType) == ControlType_Enum.Edit &&
                        propertyBag.GetPropertyValue<ATT.Suggest_Enum>(Names.Suggest) != ATT.Suggest_Enum.NoSuggest;

                case Names.SortDescriptions:
                    return propertyBag.GetPropertyValue<ControlType_Enum>(Names.ControlType) == ControlType_Enum.DynamicComboBox ||
                        (propertyBag.GetPropertyValue<ControlType_Enum>(Names.ControlType) == ControlType_Enum.Edit &&
                        propertyBag.GetPropertyValue<ATT.Suggest_Enum>(Names.Suggest) != ATT.Suggest_Enum.NoSuggest);

                default:
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        /// <summary>
        /// Validates a single property value against the current bag. It returns true wherever the
        /// property does not apply, so hidden properties never block validation. An unhandled name
        /// throws SDPanelDesignerException.
        /// </summary>
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case Names.CheckedValue:
                case Names.UncheckValue:
                    {
                        if (propertyBag.GetPropertyValue<ControlType_Enum>(Names.ControlType) != ControlType_Enum.CheckBox)
                        {
                            return true;
                        }
                        // The "as string" cast turns a non-string value into null, so such a value
                        // fails here as well.
                        return !String.IsNullOrEmpty(value as string);
                    }
                case Names.ItemValues:
                    {
                        var controlType = propertyBag.GetPropertyValue<ControlType_Enum>(Names.ControlType);
                        var dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>(Names.DataSourceFrom);
                        // This mirrors the ItemValues visibility rule: the value must be non-null
                        // exactly where the property is shown, and anything passes elsewhere.
                        if (controlType == ControlType_Enum.Edit)
                        {
                            if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>(Names.Suggest) != ATT.Suggest_Enum.NoSuggest ||
                                propertyBag.GetPropertyValue<ATT.InputType_Enum>(Names.InputType) == ATT.InputType_Enum.Automatic)
                            {
                                // Example: Edit with Suggest enabled and no attribute chosen
                                // returns false. The same Edit with NoSuggest and a non-Automatic
                                // input type returns true.
                                return value != null;
                            }
                            return true;
                        }
                        if (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
                        {
                            return value != null;
                        }
                        return true;
                    }
                case Names.ItemDescriptions:
                    {
                        var controlType = propertyBag.GetPropertyValue<ControlType_Enum>(Names.ControlType);
                        var dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>(Names.DataSourceFrom);
                        if (controlType == ControlType_Enum.Edit)
                        {
                            // Only InputType Automatic makes descriptions required on an Edit.
                            // Suggest does not, which matches the visibility rule above.
                            if (propertyBag.GetPropertyValue<ATT.InputType_Enum>(Names.InputType) == ATT.InputType_Enum.Automatic)
                            {
                                return value != null;
                            }
                            return true;
                        }
                        if (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
                        {
                            return value != null;
                        }
                        return true;
                    }
                case Names.DataProviderItemValues:
                    {
                        // The SDT is only checked when the source is a data provider and a value
                        // is set. A null value is accepted, so an empty selection is not reported
                        // as invalid.
                        if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>(Names.DataSourceFrom) != ATT.DataSourceFrom_Enum.DataProvider || value == null)
                        {
                            return true;
                        }
                        // A missing or unresolvable DataProvider reference makes the check pass,
                        // because SDTDataProviderContainsItem returns true for a null provider.
                        return SDTDataProviderContainsItem(
                            KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>(Names.DataProvider)),
                            value,
                            false);
                    }
                case Names.DataProviderItemDescriptions:
                    {
                        if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>(Names.DataSourceFrom) != ATT.DataSourceFrom_Enum.DataProvider || value == null)
                        {
                            return true;
                        }
                        return SDTDataProviderContainsItem(
                            KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>(Names.DataProvider)),
                            value,
                            true);
                    }
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
            }
        }

        /// <summary>
        /// Looks up the value's string form with GetItem on the root of the provider's OutputSDT
        /// structure. A non-null result counts as found, and a null provider counts as found too.
        /// The searchOnlyChar argument is accepted, but the lookup shown does not use it.
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
            {
                return true;
            }
            // The chain resolves the OutputSDT reference in FormDesignerPart.Model and casts it to
            // SDT. The provider is therefore expected to have an output SDT property that resolves
            // to an SDT object.
            return (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItem(value.ToString()) != null;
        }

        /// <summary>
        /// Turns a reference into a DataProvider. It returns null for a null reference or for a
        /// reference whose object is not a DataProvider, and callers treat null as "no provider
        /// selected".
        /// </summary>
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            if (objectReference == null)
            {
                return null;
            }
            return objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
        }

        /// <summary>
        /// Walks the items of the output SDT's root in enumeration order and returns the Name of
        /// the first leaf item whose Type equals the requested type. Group items are skipped, and
        /// null means no leaf matched.
        /// </summary>
        private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
        {
            foreach (var item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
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
        /// Gets the data type of the node that owns this control info. For an attribute node it
        /// reads the resolved attribute's Type, and for a variable node it reads the Type of its
        /// BasedOn typed object. Any other node type throws SDPanelDesignerException.
        /// </summary>
        private eDBType GetDataType(BaseDesignerNode node)
        {
            if (node is AttributeNode)
            {
                return (((AttributeNode)node).Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            }
            else if (node is VariableNode)
            {
                // This dereferences BasedOn directly, so callers must rule out unbased variables
                // first, as the DataProviderItemValues default does.
                return (((VariableNode)node).BasedOn.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.ITypedObject).Type;
            }
            throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
        }

        /// <summary>
        /// Set common properties.
        /// </summary>
        internal void SetControlInfoProperties(Dictionary<string, object> properties)
        {
            // Dictionary.Add throws if the key already exists, so the dictionary passed in must
            // not already hold "ControlType" or any key the per-type writer adds. An unmapped
            // ControlType adds a null value and matches no case below.
            properties.Add("ControlType", GetControlTypeValue(ControlType));
            // Exactly one writer runs for each recognised control type. Each writer adds only the
            // keys that its control type uses.
            switch (ControlType)
            {
                case ControlInfoNode.ControlType_Enum.Edit:
                    this.SetEditControlInfo(ref properties);
                    break;
                case ControlInfoNode.ControlType_Enum.CheckBox:
                    this.SetCheckBoxControlInfo(ref properties);
                    break;
                case ControlInfoNode.ControlType_Enum.ComboBox:
                    this.SetComboBoxControlInfo(ref properties);
                    break;
                case ControlInfoNode.ControlType_Enum.DynamicComboBox:
                    this.SetDynamicComboBoxControlInfo(ref properties);
                    break;
                case ControlInfoNode.ControlType_Enum.RadioButton:
                    this.SetRadioButtonControlInfo(ref properties);
                    break;
            }
        }

        /// <summary>
        /// Maps the enum to the display text written into the output. Any value outside the five
        /// handled cases maps to null.
        /// </summary>
        private string GetControlTypeValue(ControlType_Enum controlType_Enum)
        {
            switch (controlType_Enum)
            {
                case ControlInfoNode.ControlType_Enum.CheckBox:
                    return "Check Box";
                case ControlInfoNode.ControlType_Enum.ComboBox:
                    return "Combo Box";
                case ControlInfoNode.ControlType_Enum.DynamicComboBox:
                    return "Dynamic Combo Box";
                case ControlInfoNode.ControlType_Enum.Edit:
                    return "Edit";
                case ControlInfoNode.ControlType_Enum.RadioButton:
                    return "Radio Button";
                default:
                    return null;
            }
        }

        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            // The enums are written as their integer values. DataSourceFrom is written as text,
            // and only for its Attributes and DataProvider values.
            properties.Add("InputType", ((int)InputType));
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
                // Only the referenced object's Name is exported. It is looked up by entity key in
                // FormDesignerPart.Model.
                properties.Add("DataProvider", KB.KBObject.Get(FormDesignerPart.Model, DataProvider.EntityKey).Name);
            }
            if (this.Parameters != null)
            {
                properties.Add("DataProviderParameters", Parameters.Data);
            }
            if (ItemValues != null)
            {
                // Unlike the Edit writer, this writes ItemValues by name without first checking
                // that it is based on an attribute.
                properties.Add("ControlItemValues", KB.KBObject.Get(FormDesignerPart.Model, (EntityKey)this.ItemValues.ObjKey).Name);
            }
            if (ItemDescriptions != null)
            {
                if (ItemDescriptions.BasedOn == BasedOnType.Attribute)
                {
                    properties.Add("ControlItemDescription", KB.KBObject.Get(FormDesignerPart.Model, (EntityKey)this.ItemDescriptions.ObjKey).Name);
                }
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
                // Conditions are written whenever the object exists, even when its text is blank.
                // The Edit writer trims the text first and skips blank conditions.
                properties.Add("ControlWhere", Conditions.Data);
            }
            if (this.InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
            }
            // These four keys are always written for a dynamic combo box. EmptyItemText is written
            // even when EmptyItem is false, in which case the value may be null.
            properties.Add("FilterOperator", ((int)FilterOperator));
            properties.Add("ControlSortDescription", SortDescriptions);
            properties.Add("AddEmptyItem", EmptyItem);
            properties.Add("EmptyItemText", EmptyItemText);
        }

        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
            {
                properties.Add("ControlTitle", ControlTitle);
            }
            // AddEmptyItem is always written, but the text follows only when EmptyItem is true, so
            // consumers must tolerate a missing "EmptyItemText" key.
            properties.Add("AddEmptyItem", EmptyItem);
            if (EmptyItem)
            {
                properties.Add("EmptyItemText", EmptyItemText);
            }
            if (Values != null)
            {
                properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
            }
        }

        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
            {
                properties.Add("ControlTitle", ControlTitle);
            }
            // Both check values are written even when null or empty. IsValid is what rejects empty
            // values for check boxes.
            properties.Add("ControlCheckValue", CheckedValue);
            properties.Add("ControlUnCheckValue", UncheckValue);
        }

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
            // The direction is written as its integer enum value. The empty-item keys follow the
            // same pattern as the combo box: the flag is always written and the text only when the
            // flag is set.
            properties.Add("ControlDirection", ((int)RadioDirection));
            properties.Add("AddEmptyItem", EmptyItem);
            if (EmptyItem)
            {
                properties.Add("EmptyItemText", EmptyItemText);
            }
        }

        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            // Suggest is exported under "EditAutocomplete" as an integer. InputType,
            // FilterOperator, MaxItems, ControlSortDescription and CaseSensitive are always
            // written, even when suggest is off.
            properties.Add("EditAutocomplete", ((int)Suggest));
            properties.Add("InputType", ((int)InputType));
            if (ItemValues != null)
            {
                if (ItemValues.BasedOn == BasedOnType.Attribute)
                {
                    properties.Add("ControlItemValues", KB.KBObject.Get(FormDesignerPart.Model, (EntityKey)this.ItemValues.ObjKey).Name);
                }
            }
            if (ItemDescriptions != null)
            {
                if (ItemDescriptions.BasedOn == BasedOnType.Attribute)
                {
                    properties.Add("ControlItemDescription", KB.KBObject.Get(FormDesignerPart.Model, (EntityKey)this.ItemDescriptions.ObjKey).Name);
                }
            }
            if (Conditions != null)
            {
                // Whitespace-only conditions are dropped. For example, "   " trims to an empty
                // string and no "ControlWhere" key is added.
                if (!String.IsNullOrEmpty(Conditions.Data.Trim()))
                {
                    properties.Add("ControlWhere", Conditions.Data);
                }
            }
            if (InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
            }
            properties.Add("FilterOperator", ((int)FilterOperator));
            properties.Add("MaxItems", SuggestMaxItems);
            properties.Add("ControlSortDescription", SortDescriptions);
            properties.Add("CaseSensitive", CaseSensitive);
        }

        /// <summary>
        /// Returns the typed object behind the parent node: the variable's BasedOn object or the
        /// node's attribute, resolved in FormDesignerPart.Model. It returns null when either is
        /// unset, and any other parent type throws SDPanelDesignerException.
        /// </summary>
        public Jalnora.Genexus.Common.ITypedObject GetTypedObject()
        {
            switch (Parent)
            {
                case VariableNode variableNode:
                    if (variableNode.BasedOn == null)
                    {
                        return null;
                    }
                    // The lookup goes through the BasedOn entity key, and the "as" cast gives null
                    // when the object found is not an ITypedObject.
                    return KB.KBObject.Get(FormDesignerPart.Model, (EntityKey)variableNode.BasedOn.ObjKey) as Jalnora.Genexus.Common.ITypedObject;
                case AttributeNode attributeNode:
                    if (attributeNode.Attribute == null)
                    {
                        return null;
                    }
                    return attributeNode.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.ITypedObject;
                default:
                    throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
            }
        }

        /// <summary>
        /// Fixed help page identifier returned for this node type.
        /// </summary>
        public override int GetHelpPageId() => 20028;
    }
}
