/*
 * Holds the settings of a form control shown in the panel designer: an edit, check box, combo box,
 * dynamic combo box or radio button. Each setting is kept in the base node's property store. The
 * designer asks three resolvers about these settings. IsVisibleProperty decides which settings
 * apply to the current ControlType, Suggest, InputType and DataSourceFrom. IsValid rejects missing
 * required values. GetDefaultValue fills values from the parent node or from the output SDT of the
 * chosen data provider. SetControlInfoProperties flattens the current values into a string-keyed
 * dictionary through one writer per control type. Helpers resolve KB object references against
 * FormDesignerPart.Model.
 */
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Artech.Common.Framework.Transactions;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms.Design;
using LanviRa.Resources;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
    {
        /// <summary>
        /// Every visibility and validity rule below reads ControlType from the property bag, and
        /// SetControlInfoProperties uses it to pick a writer. The accessors store each value under
        /// a key string that equals the property name, and the resolver switches dispatch on those
        /// same strings.
        /// </summary>
        [NodePropertyDefinitionAttribute,Description(""), Category("Control Info")]
        public ControlType_Enum ControlType
        {
            get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
            set { SetPropertyValue("ControlType", value); }
        }
        /// <summary>
        /// Shown only for Edit. Any value other than False shows FilterOperator, CaseSensitive and
        /// SuggestMaxItems and makes ItemValues required. The Edit writer emits it as an integer
        /// under "EditAutocomplete".
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition, Category("Control Info"), DefaultValue(ATT.Suggest_Enum.False)]
        public ATT.Suggest_Enum  Suggest
        {
            get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
            set { SetPropertyValue("Suggest", value); }
        }
        /// <summary>
        /// Shown only for Edit. For Edit, the value Descriptions shows ItemValues and
        /// ItemDescriptions and makes them required. The Edit and dynamic combo writers emit it as
        /// an integer.
        /// </summary>
        [NodePropertyDefinition, Category("Control Info"), BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.InputType_Enum InputType
        {
            get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
            set { SetPropertyValue("InputType", value); }
        }
        /// <summary>
        /// Shown only for DynamicComboBox. The value DataProvider swaps ItemValues and
        /// ItemDescriptions for DataProvider, Parameters and the two DataProviderItem properties.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition, Category("Control Info"),DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
        public ATT.DataSourceFrom_Enum DataSourceFrom
        {
            get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
            set { SetPropertyValue("DataSourceFrom", value); }
        }
        /// <summary>
        /// The settings attribute limits choices to DataProvider objects. GetDefaultValue and
        /// IsValid read this reference back from the bag to reach the provider's output SDT. The
        /// dynamic combo writer emits the referenced object's name.
        /// </summary>
        [KBObjectReferenceSettings(typeof(DataProvider)), NodePropertyDefinition, Category("Control Info"), BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }
        /// <summary>
        /// Shown under the same condition as DataProvider. The dynamic combo writer emits its raw
        /// Data text under "DataProviderParameters".
        /// </summary>
        [NodePropertyDefinition, Category("Control Info"), BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        public ObjectParametersType Parameters
        {
            get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
            set { SetPropertyValue("Parameters", value); }
        }
        /// <summary>
        /// When the parent is a variable based on a structure, GetDefaultValue fills this from the
        /// variable's BasedOn key. For Edit it is required when Suggest is not False or InputType
        /// is Descriptions. For a dynamic combo it is required unless the combo reads from a data
        /// provider.
        /// </summary>
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [NodePropertyDefinition, Category("Control Info"), BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom"), BaseDesignerNodeDefaultValueResolver("OnParentChange")
            , BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        public BasedOnReference ItemValues
        {
            get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
            set { SetPropertyValue("ItemValues", value); }
        }
        /// <summary>
        /// For Edit it is required only when InputType is Descriptions, so Suggest alone does not
        /// make it required. For a dynamic combo it follows the same rule as ItemValues. Writers
        /// emit it only when its BasedOn is Structure.
        /// </summary>
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom"), Category("Control Info"), BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        public BasedOnReference ItemDescriptions
        {
            get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
            set { SetPropertyValue("ItemDescriptions", value); }
        }
        /// <summary>
        /// Holds the name of an item in the data provider's output SDT. By default it is the first
        /// leaf item whose type matches the parent attribute's or variable's data type. IsValid
        /// checks that the name exists at the SDT root level.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom"), Description("ItemValues")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [NodePropertyDefinition, BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider"), BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider"), Category("Control Info")]
        public string DataProviderItemValues
        {
            get { return GetPropertyValue<string>("DataProviderItemValues"); }
            set { SetPropertyValue("DataProviderItemValues", value); }
        }
        /// <summary>
        /// Defaults to the name of the first leaf item of type VARCHAR in the data provider's
        /// output SDT, whatever the parent's type. It is validated the same way as
        /// DataProviderItemValues.
        /// </summary>
        [Description("ItemDescriptions")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom"), BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider"), BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider"), Category("Control Info")]
        public string DataProviderItemDescriptions
        {
            get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { SetPropertyValue("DataProviderItemDescriptions", value); }
        }
        /// <summary>
        /// Shown for any dynamic combo, or for an Edit with Suggest not False. Both the dynamic
        /// combo and Edit writers emit it as "ControlSortDescription".
        /// </summary>
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType:Suggest"), DefaultValue(true), Category("Control Info")]
        public bool SortDescriptions
        {
            get { return GetPropertyValue<bool>("SortDescriptions"); }
            set { SetPropertyValue("SortDescriptions", value); }
        }
        /// <summary>
        /// Shown only for an Edit with suggest on. The writers emit it as an integer even when it
        /// is hidden.
        /// </summary>
        [DescriptionHelper("Filter operator used to select suggest options."), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType:Suggest"), Category("Control Info")]
        public ATT.FilterOperator_Enum FilterOperator
        {
            get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
            set { SetPropertyValue("FilterOperator", value); }
        }
        /// <summary>
        /// Emitted only by the Edit writer, under "CaseSensitive".
        /// </summary>
        [DescriptionHelper("Suggest is case-sensitive (edits with suggest only)."), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType:Suggest"), Category("Control Info")]
        public bool CaseSensitive
        {
            get { return GetPropertyValue<bool>("CaseSensitive"); }
            set { SetPropertyValue("CaseSensitive", value); }
        }
        /// <summary>
        /// The Edit writer emits it under "MaxItems". It defaults to 5.
        /// </summary>
        [DescriptionHelper("Maximum number of records used in suggest"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType:Suggest"), DefaultValue(5), Category("Control Info")]
        public int SuggestMaxItems
        {
            get { return GetPropertyValue<int>("SuggestMaxItems"); }
            set { SetPropertyValue("SuggestMaxItems", value); }
        }
        /// <summary>
        /// Shown for DynamicComboBox, ComboBox and RadioButton. The dynamic combo writer also emits
        /// EmptyItemText unconditionally. The combo and radio writers emit the text only when this
        /// is true.
        /// </summary>
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes."), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType"), DefaultValue(false), Category("Control Info")]
        public bool EmptyItem
        {
            get { return GetPropertyValue<bool>("EmptyItem"); }
            set { SetPropertyValue("EmptyItem", value); }
        }
        /// <summary>
        /// Defaults to "GX_AllItems" under a filter node and to "GX_EmptyItemText" elsewhere. It is
        /// shown only when EmptyItem is true.
        /// </summary>
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true)."), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType:EmptyItem"), BaseDesignerNodeDefaultValueResolver("OnParentChange"), Category("Control Info")]
        public string EmptyItemText
        {
            get { return GetPropertyValue<string>("EmptyItemText"); }
            set { SetPropertyValue("EmptyItemText", value); }
        }
        /// <summary>
        /// Shown for CheckBox and RadioButton. The check box, combo box and radio button writers
        /// emit it when it is not null.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType"), NodePropertyDefinition, Category("Control Info")]
        public string ControlTitle
        {
            get { return GetPropertyValue<string>("ControlTitle"); }
            set { SetPropertyValue("ControlTitle", value); }
        }
        /// <summary>
        /// Required and non-empty only for CheckBox; any other control type accepts any value. It
        /// is emitted as "ControlCheckValue" even when null.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType"), NodePropertyDefinition, BaseDesignerNodeValidResolver("ControlType"), Category("Control Info")]
        public string CheckedValue
        {
            get { return GetPropertyValue<string>("CheckedValue"); }
            set { SetPropertyValue("CheckedValue", value); }
        }
        /// <summary>
        /// Follows the same rule as CheckedValue and is emitted as "ControlUnCheckValue".
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType"), NodePropertyDefinition, BaseDesignerNodeValidResolver("ControlType"), Category("Control Info")]
        public string UncheckValue
        {
            get { return GetPropertyValue<string>("UncheckValue"); }
            set { SetPropertyValue("UncheckValue", value); }
        }
        /// <summary>
        /// Shown only for RadioButton and emitted as an integer under "ControlDirection".
        /// </summary>
        [DefaultValue(SDTITEM.RadioDirection_Enum.VerticalChanges),BaseDesignerNodeVisibleResolver("ControlType"),NodePropertyDefinition,Category("Control Info")]
        public ATT.RadioDirection_Enum RadioDirection
        {
            get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
            set { SetPropertyValue("RadioDirection", value); }
        }
        /// <summary>
        /// Always shown for a dynamic combo. For Edit it is shown only with suggest on or InputType
        /// Descriptions. The Edit writer skips whitespace-only condition text; the dynamic combo
        /// writer emits any non-null value.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType"), NodePropertyDefinition, Category("Control Info")]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }
        /// <summary>
        /// Shown under the same rule as Conditions. It is emitted as raw Data under
        /// "ControlRestrictedBy".
        /// </summary>
        [NodePropertyDefinition, Category("Control Info"), BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        public ParseAttributesList InstantiatedAttributes
        {
            get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
            set { SetPropertyValue<ParseAttributesList>("InstantiatedAttributes", value); }
        }
        /// <summary>
        /// Shown for ComboBox and RadioButton. It is emitted as a string produced by the
        /// TypeConverter that TypeDescriptor finds for the value.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType"), Category("Control Info")]
        public CT_GXTXVAL_type Values
        {
            get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
            set { SetPropertyValue("Values", value); }
        }

        /// <summary>
        /// The framework passes the bag being edited in properties, so the data provider is read
        /// from there rather than from this node's DataProvider property. Every handled name
        /// returns true, even when the value it sets is null. A name without a case throws.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ItemValues":
                {
                    // Only a variable parent based on a structure yields a default. An attribute
                    // parent, a variable with no BasedOn, or any other base type gives null.
                    if (this.Parent is VariableNode)
                    {
                        VariableNode var = this.Parent as VariableNode;
                        if (var.BasedOn != null && var.BasedOn.BasedOn == BasedOnType.Structure)
                        {
                            value = new BasedOnReference(var.BasedOn.ObjKey);
                            return true;
                        }
                    }
                    value = null;
                    return true;
                }
                case "DataProviderItemValues":
                {
                    // Resolving the reference gives null when there is no reference or the object
                    // is not a data provider, so the item stays null.
                    DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    if (dataProvider != null)
                    {
                        // GetDataType throws for any parent other than an attribute or variable
                        // node. For example, under a numeric attribute this yields the name of the
                        // first numeric leaf item in the SDT.
                        eDBType type = GetDataType((BaseDesignerNode)this.Parent);
                        value = GetFirstSDTItemByType(dataProvider, type);
                    }
                    else
                    {
                        value = null;
                    }
                    return true;
                }
                case "DataProviderItemDescriptions":
                {
                    DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    if (dataProvider != null)
                    {
                        // Descriptions always look for a VARCHAR leaf, independent of the parent's
                        // type.
                        value = GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);
                    }
                    else
                    {
                        value = null;
                    }
                    return true;
                }
                case "EmptyItemText":
                {
                    // A filter node parent gets the all-items text key; every other parent gets
                    // the empty-item text key.
                    if (this.Parent is FilterNode)
                        value = "GX_AllItems";
                    else
                        value= "GX_EmptyItemText";
                    return true;
                }
            }
            // Reached for any property name without a case above. The message is formatted with
            // the property name and this node's path.
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }
        /// <summary>
        /// The framework supplies the bag with current values, so each rule reads sibling settings
        /// from it rather than from this node's getters. Returns true when the property applies to
        /// the current combination of settings.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "FilterOperator":
                case "CaseSensitive":
                // Example: ControlType Edit with Suggest not False gives true for all three names.
                // A combo box gives false.
                case "SuggestMaxItems":{ return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.False; }
                case "EmptyItem":
                {
                    ControlType_Enum type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // The three list-style controls that support an empty entry; Edit and CheckBox
                    // hide it.
                    return type == ControlType_Enum.DynamicComboBox || type == ControlType_Enum.ComboBox || type == ControlType_Enum.RadioButton;
                }
                case "EmptyItemText":
                {
                    ControlType_Enum type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // The EmptyItem flag is checked first, so the text stays hidden for a combo
                    // box until EmptyItem is set.
                    if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
                    {
                        return false;
                    }
                    return type == ControlType_Enum.DynamicComboBox || type == ControlType_Enum.ComboBox || type == ControlType_Enum.RadioButton;
                }
                // The expression reads ControlType from the bag twice; both reads give the same
                // value.
                case "SortDescriptions":{ return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox
                                                || (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.False); }
                case "DataProviderItemValues": 
                case "DataProviderItemDescriptions":
                // The data-provider fields apply only to a dynamic combo whose DataSourceFrom is
                // DataProvider.
                case "DataProvider": { return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox && propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider; }
                // Uses the same test as the three data-provider fields above.
                case "Parameters":{ return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox && propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider; }
                case "ItemValues":
                {
                    ATT.DataSourceFrom_Enum from = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    ControlType_Enum type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // For Edit, DataSourceFrom is ignored; either suggest or a Descriptions input
                    // type shows the item values.
                    if (type == ControlType_Enum.Edit)
                    {
                        return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.False
                            || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
                    }
                    // For a dynamic combo, ItemValues appears only when items come from
                    // attributes, not from a data provider. Every other control type hides it.
                    return type == ControlType_Enum.DynamicComboBox && from != ATT.DataSourceFrom_Enum.DataProvider;
                }
                case "ItemDescriptions":
                {
                    ATT.DataSourceFrom_Enum from = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    ControlType_Enum type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (type == ControlType_Enum.Edit)
                    {
                        // Unlike ItemValues, Suggest alone does not show ItemDescriptions for an
                        // Edit.
                        return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
                    }
                    return type == ControlType_Enum.DynamicComboBox && from != ATT.DataSourceFrom_Enum.DataProvider;
                }
                case "DataSourceFrom":{ return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox; }
                case "Suggest": { return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit; }
                case "InputType": { return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit; }
                case "Conditions":
                case "InstantiatedAttributes":
                {
                    ControlType_Enum type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // A dynamic combo shows these for either data source.
                    if (type == ControlType_Enum.DynamicComboBox)
                    {
                        return true;
                    }
                    // Edit needs suggest on or InputType Descriptions; all other types hide these.
                    return type == ControlType_Enum.Edit
                        && (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.False
                            || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions);
                }
                // Both reads of ControlType give the same value.
                case "ControlTitle": { return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox ||propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton; }
                case "CheckedValue":
                // Both check box values share one rule.
                case "UncheckValue": { return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox; }
                // Only radio buttons have a direction.
                case "RadioDirection": {return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton; }
                case "Values":
                {
                    ControlType_Enum type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // Fixed value lists apply to static combo boxes and radio buttons only;
                    // dynamic combos take their items from attributes or a data provider.
                    return type == ControlType_Enum.ComboBox || type == ControlType_Enum.RadioButton;
                }
                // Every property above that carries a visible resolver has a case; a name without
                // one throws with the node path.
                default:{ throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path)); }
            }
        }
        /// <summary>
        /// Returns false to reject a value. A value is required only under the same combinations
        /// that make the property visible in IsVisibleProperty; hidden combinations accept
        /// anything, including null.
        /// </summary>
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "ItemValues":
                {  
                    ControlType_Enum type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    ATT.DataSourceFrom_Enum from = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    if (type == ControlType_Enum.Edit)
                    {
                        if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.False
                            || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                        {
                            // Example: an Edit with Suggest on and no ItemValues fails. The same
                            // Edit with Suggest False and a non-Descriptions input type passes.
                            return value != null;
                        }
                        return true;
                    }
                    // A dynamic combo fed from a data provider, and every non-Edit type, accept a
                    // null ItemValues.
                    if (type == ControlType_Enum.DynamicComboBox && from != ATT.DataSourceFrom_Enum.DataProvider)
                    {
                        return value != null;
                    }
                    else
                    {
                        return true;
                    } 
                }
                case "ItemDescriptions":
                {  
                    ControlType_Enum type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    ATT.DataSourceFrom_Enum from = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    if (type == ControlType_Enum.Edit)
                    {
                        // Only the Descriptions input type makes descriptions mandatory for Edit.
                        if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                        {
                            return value != null;
                        }
                        return true;
                    }
                    if (type == ControlType_Enum.DynamicComboBox && from != ATT.DataSourceFrom_Enum.DataProvider)
                    {
                        return value != null;
                    }
                    else
                    {
                        return true;
                    } 
                }
                case "DataProviderItemValues":
                {  
                    ATT.DataSourceFrom_Enum from = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    // A null value or a source other than DataProvider passes. Otherwise the named
                    // item must exist in the provider's output SDT.
                    if (from == ATT.DataSourceFrom_Enum.DataProvider && value != null)
                    {
                        return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
                    }
                    else
                    {
                        return true;
                    } 
                }
                case "DataProviderItemDescriptions":
                {  
                    ATT.DataSourceFrom_Enum from = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    // Checked the same way as DataProviderItemValues, by looking the name up in
                    // the provider's output SDT.
                    if (from == ATT.DataSourceFrom_Enum.DataProvider && value != null)
                    {
                        return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
                    }
                    else
                    {
                        return true;
                    } 
                }
                case "CheckedValue":
                {
                    ControlType_Enum type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (type == ControlType_Enum.CheckBox)
                    {
                        // The as cast yields null for a non-string value, so null, an empty string
                        // or a non-string all fail for a check box.
                        return !string.IsNullOrEmpty(value as string);
                    }
                    else
                    {
                        return true;
                    }
                }
                case "UncheckValue":
                {
                    ControlType_Enum type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (type == ControlType_Enum.CheckBox)
                    {
                        // Uses the same rule as CheckedValue.
                        return !string.IsNullOrEmpty(value as string);
                    }
                    else
                    {
                        return true;
                    }
                }
                default:
                {  
                    // Unlike the other resolvers, this message carries only the property name.
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
                }
            }
        }
        /// <summary>
        /// A missing data provider passes, because there is nothing to check against. Otherwise the
        /// provider's OutputSDT reference is resolved in the model and the value's string form is
        /// looked up at the root level of that SDT's structure.
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
            {
                return true;
            }
            else
            {
                SDTLevel structureItem = (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root;
                return structureItem.GetItem(value.ToString()) != null;
            }
        }
        /// <summary>
        /// A null reference gives null. A reference to an object that is not a DataProvider also
        /// gives null through the as cast.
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
        /// Walks the items returned by the root level of the provider's output SDT and returns the
        /// name of the first leaf item with the requested type, or null when none matches. Items
        /// that are not leaves are skipped even when their type matches. Example: root leaves Id
        /// numeric and Name VARCHAR with type VARCHAR give "Name".
        /// </summary>
        private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
        {
            object value = null;
            foreach (SDTItem sdt in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
            {
                if (sdt.IsLeafItem)
                {
                    if (sdt.Type == type)
                    {
                        value = sdt.Name;
                        break;
                    }
                }
            }
            return value;
        }
        /// <summary>
        /// An attribute node takes its type from the attribute object. A variable node takes it
        /// from the object its BasedOn reference resolves to. Any other node throws.
        /// </summary>
        private eDBType GetDataType(BaseDesignerNode node)
        {
            if (node is AttributeNode)
            {
                return (((AttributeNode)node).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            }
            else if (node is VariableNode)
            {
                return (((VariableNode)node).BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
            }
            else
            {
                throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
            }
        }

        /// <summary>
        /// Writes the display name of ControlType first, then hands the same dictionary to the
        /// writer for that type. Dictionary.Add throws on a duplicate key, so the dictionary must
        /// not already contain any key the chosen writer adds. A ControlType outside the five cases
        /// adds a null "ControlType" entry and nothing else.
        /// </summary>
        internal void SetControlInfoProperties(Dictionary<string, object> properties)
        {
            properties.Add("ControlType", GetControlTypeValue(ControlType));
            switch (ControlType)
            {
                case ControlType_Enum.Edit: { SetEditControlInfo(ref properties); break; }
                case ControlType_Enum.CheckBox: { SetCheckBoxControlInfo(ref properties); break; }
                case ControlType_Enum.ComboBox: { SetComboBoxControlInfo(ref properties); break; }
                case ControlType_Enum.DynamicComboBox: { SetDynamicComboBoxControlInfo(ref properties); break; }
                case ControlType_Enum.RadioButton: { SetRadioButtonControlInfo(ref properties); break; }
            }
        }
        /// <summary>
        /// Maps each type to the display string written under "ControlType"; any other value gives
        /// null.
        /// </summary>
        private string GetControlTypeValue(ControlType_Enum controlType_Enum)
        {
            switch (controlType_Enum)
            {
                case ControlType_Enum.CheckBox: return "Check Box";
                case ControlType_Enum.ComboBox: return "Combo Box";
                case ControlType_Enum.DynamicComboBox: return "Dynamic Combo Box";
                case ControlType_Enum.Edit: return "Edit";
                case ControlType_Enum.RadioButton: return "Radio Button";
                default: return null;
            }
        }
        /// <summary>
        /// DataSourceFrom is written as a string only for the Attributes and DataProvider values.
        /// Referenced objects are written by the name KBObject.Get returns for their key.
        /// FilterOperator, SortDescriptions, EmptyItem and EmptyItemText are written on every call,
        /// visible or not.
        /// </summary>
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("InputType", (int)InputType);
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
                properties.Add("DataProvider", KBObject.Get(this.FormDesignerPart.Model, DataProvider.EntityKey).Name);
            }   
            if (Parameters != null)
            {
                properties.Add("DataProviderParameters", Parameters.Data);
            }
            if (ItemValues != null)
            {
                // ItemValues is written by name whatever its BasedOn kind, while ItemDescriptions
                // below is written only when based on a structure.
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey).Name);
            }   
            if (ItemDescriptions != null)
            {
                if (ItemDescriptions.BasedOn == BasedOnType.Structure)
                {
                    properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
                }
            }
            // Field names inside the provider's SDT are written as plain strings.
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
            // Written for dynamic combos even though FilterOperator is shown only for an Edit with
            // suggest.
            properties.Add("FilterOperator", (int)FilterOperator);
            properties.Add("ControlSortDescription", SortDescriptions);
            properties.Add("AddEmptyItem", EmptyItem);
            properties.Add("EmptyItemText", EmptyItemText);
        }
        /// <summary>
        /// EmptyItemText is emitted only when EmptyItem is true, so a consumer sees "AddEmptyItem"
        /// false with no text key.
        /// </summary>
        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
            {
                 properties.Add("ControlTitle", ControlTitle);
            }  
            properties.Add("AddEmptyItem", EmptyItem);
            if(EmptyItem)
            {
                properties.Add("EmptyItemText", EmptyItemText);
            }
            if (Values != null)
            {
                // The converter turns the value list into one string.
                properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
            }
        }
        /// <summary>
        /// Both values are always written, even when null.
        /// </summary>
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
            {
                properties.Add("ControlTitle", ControlTitle);
            }
            properties.Add("ControlCheckValue", CheckedValue);
            properties.Add("ControlUnCheckValue", UncheckValue);
        }
        /// <summary>
        /// Values are written through the same converter as combo boxes, and the direction is
        /// written as its enum integer.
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
            properties.Add("ControlDirection", (int)RadioDirection);
            properties.Add("AddEmptyItem", EmptyItem);
            // As with combo boxes, the text follows the flag.
            if (EmptyItem)
            {
                properties.Add("EmptyItemText", EmptyItemText);
            }  
        }
        /// <summary>
        /// Suggest, InputType, FilterOperator, MaxItems, SortDescriptions and CaseSensitive are
        /// always written. Item references are written only when based on a structure.
        /// </summary>
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("EditAutocomplete", (int)Suggest);
            properties.Add("InputType", (int)InputType);
            if (this.ItemValues != null &&  ItemValues.BasedOn == BasedOnType.Structure)
            {
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey).Name);
            } 
            if (this.ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Structure)
            {
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
            }  
            // Whitespace-only condition text is skipped, so "ControlWhere" appears only with real
            // content.
            if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data.Trim()))
            {
                properties.Add("ControlWhere", Conditions.Data);
            }
            if (InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
            }
            // Written as the enum's integer value.
            properties.Add("FilterOperator", (int)FilterOperator);
            properties.Add("MaxItems", SuggestMaxItems);
            properties.Add("ControlSortDescription", SortDescriptions);
            properties.Add("CaseSensitive", CaseSensitive);
        }

        /// <summary>
        /// A variable parent gives the object its BasedOn key points to, or null when it has no
        /// BasedOn. An attribute parent gives the attribute object, or null when the reference is
        /// null. The as casts give null for objects that are not typed objects, and any other
        /// parent throws.
        /// </summary>
        public Jalnora.Genexus.Common.ITypedObject GetTypedObject()
        {
            if (this.Parent is VariableNode)
            {
                if ((this.Parent as VariableNode).BasedOn == null)
                {
                    return null;
                }
                return KBObject.Get(this.FormDesignerPart.Model, (this.Parent as VariableNode).BasedOn.ObjKey) as Jalnora.Genexus.Common.ITypedObject;
            }
            if (this.Parent is AttributeNode)
            {
                if ((this.Parent as AttributeNode).Attribute != null)
                {
                    return (this.Parent as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.ITypedObject;
                }  
                else return null;
            }  
            throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
        }

        /// <summary>
        /// Returns a fixed help page id for this node.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }
    }
}
