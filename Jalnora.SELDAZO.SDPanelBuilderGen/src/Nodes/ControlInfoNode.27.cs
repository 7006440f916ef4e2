/*
 * Holds the settings for how a data-bound control is presented and fed, and turns them into a flat
 * dictionary of output keys. Each typed property is stored in the node's property bag under a
 * string key equal to its name. The designer asks IsVisibleProperty, IsValid and GetDefaultValue
 * about a property by that name, and these methods read the other current values from the bag they
 * are given. The attributes on each property list the properties those answers depend on.
 * SetControlInfoProperties picks one writer method by ControlType. Type data and knowledge-base
 * lookups come from the parent VariableNode or AttributeNode, resolved through
 * FormDesignerPart.Model.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

#endregion

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof (Icons),
        InternalNameVisible = false, ImageProperties = "ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue,
        IGetTypedObject
    {
        #region Control Info Properties

        /// <summary>
        /// Drives nearly every other property here: almost every visibility and validity case reads
        /// it from the bag, and SetControlInfoProperties picks which set of output keys to write
        /// from its value.
        /// </summary>
        [Category("Control Info")]
        [Description("")]
        [NodePropertyDefinition]
        public ControlType_Enum ControlType
        {
            // The string key must match the names used in the switch cases of the resolver methods
            // below; renaming a property without changing both leaves the designer throwing from
            // the default case.
            get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
            set { SetPropertyValue("ControlType", value); }
        }

        /// <summary>
        /// Shown only for Edit controls. For Edit, any value other than No makes FilterOperator,
        /// CaseSensitive, SuggestMaxItems, SortDescriptions, ItemValues, Conditions and
        /// InstantiatedAttributes visible. It is written to output as the integer
        /// "EditAutocomplete".
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(Genexus.Common.Properties.ATT.Suggest_Enum.No)]
        public ATT.Suggest_Enum Suggest
        {
            get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
            set { SetPropertyValue("Suggest", value); }
        }

        /// <summary>
        /// Visible only for Edit. The value Descriptions makes ItemDescriptions visible and
        /// required, and also shows ItemValues, Conditions and InstantiatedAttributes even when
        /// Suggest is No.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.InputType_Enum InputType
        {
            get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
            set { SetPropertyValue("InputType", value); }
        }

        /// <summary>
        /// Visible only for DynamicComboBox. Choosing DataProvider hides ItemValues and
        /// ItemDescriptions and shows DataProvider, Parameters and the two DataProvider item fields
        /// instead, so for a dynamic combo the two groups are never visible together.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)]
        [Category("Control Info")]
        public ATT.DataSourceFrom_Enum DataSourceFrom
        {
            get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
            set { SetPropertyValue("DataSourceFrom", value); }
        }

        /// <summary>
        /// The visibility case also checks ControlType, so this is shown only for a DynamicComboBox
        /// fed from a data provider. The reference is resolved with KBObjectReferenceToDataProvider
        /// when defaults and validity of the item fields are worked out.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        [Architecture.Common.Objects.KBObjectReferenceSettings(typeof (Genexus.Common.Objects.DataProvider))]
        [NodePropertyDefinition]
        public Architecture.Common.Objects.KBObjectReference DataProvider
        {
            get { return GetPropertyValue<Architecture.Common.Objects.KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        public Genexus.Common.CustomTypes.ObjectParametersType Parameters
        {
            get { return GetPropertyValue<Genexus.Common.CustomTypes.ObjectParametersType>("Parameters"); }
            set { SetPropertyValue("Parameters", value); }
        }

        /// <summary>
        /// Its default comes from the "ItemValues" case of GetDefaultValue, which copies the
        /// attribute basis of a parent VariableNode. IsValid requires it to be non-null under
        /// exactly the conditions where IsVisibleProperty shows it.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public BasedOnReference ItemValues
        {
            get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
            set { SetPropertyValue("ItemValues", value); }
        }

        /// <summary>
        /// Required, which means non-null, for an Edit whose InputType is Descriptions, or for a
        /// DynamicComboBox not fed from a data provider. The writers put it into output only when
        /// it is based on an attribute.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public BasedOnReference ItemDescriptions
        {
            get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
            set { SetPropertyValue("ItemDescriptions", value); }
        }

        /// <summary>
        /// Holds the name of a leaf item in the data provider's output SDT. The default is the
        /// first leaf whose type equals the parent's data type. IsValid checks that an item with
        /// this name exists at the SDT root.
        /// </summary>
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [Category("Control Info")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [Description("ItemValues")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public string DataProviderItemValues
        {
            get { return GetPropertyValue<string>("DataProviderItemValues"); }
            set { SetPropertyValue("DataProviderItemValues", value); }
        }

        /// <summary>
        /// The default is the first VARCHAR leaf of the provider's output SDT, whatever the
        /// parent's type. Validation follows the same name lookup as DataProviderItemValues.
        /// </summary>
        [Description("ItemDescriptions")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [NodePropertyDefinition]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [Category("Control Info")]
        public string DataProviderItemDescriptions
        {
            get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { SetPropertyValue("DataProviderItemDescriptions", value); }
        }

        /// <summary>
        /// Defaults to true. Visible for a DynamicComboBox, or for an Edit with suggest on. It is
        /// written as "ControlSortDescription" by both the Edit and the dynamic combo writers.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool SortDescriptions
        {
            get { return GetPropertyValue<bool>("SortDescriptions"); }
            set { SetPropertyValue("SortDescriptions", value); }
        }

        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        public ATT.FilterOperator_Enum FilterOperator
        {
            get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
            set { SetPropertyValue("FilterOperator", value); }
        }

        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        public bool CaseSensitive
        {
            get { return GetPropertyValue<bool>("CaseSensitive"); }
            set { SetPropertyValue("CaseSensitive", value); }
        }

        /// <summary>
        /// Defaults to 5. Only the Edit writer emits it, under the key "MaxItems".
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [Category("Control Info")]
        [DefaultValue(5)]
        [DescriptionHelper("Maximum number of records used in suggest")]
        public int SuggestMaxItems
        {
            get { return GetPropertyValue<int>("SuggestMaxItems"); }
            set { SetPropertyValue("SuggestMaxItems", value); }
        }

        /// <summary>
        /// Visible for ComboBox, DynamicComboBox and RadioButton. The combo and radio writers add
        /// EmptyItemText only when this is true; the dynamic combo writer always adds both.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(false)]
        [Category("Control Info")]
        [NodePropertyDefinition]
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        public bool EmptyItem
        {
            get { return GetPropertyValue<bool>("EmptyItem"); }
            set { SetPropertyValue("EmptyItem", value); }
        }

        /// <summary>
        /// The default depends on the parent: a FilterNode parent gets "GX_AllItems" and any other
        /// parent gets "GX_EmptyItemText". Visibility also needs EmptyItem to be true.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        [Category("Control Info")]
        public string EmptyItemText
        {
            get { return GetPropertyValue<string>("EmptyItemText"); }
            set { SetPropertyValue("EmptyItemText", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public string ControlTitle
        {
            get { return GetPropertyValue<string>("ControlTitle"); }
            set { SetPropertyValue("ControlTitle", value); }
        }

        /// <summary>
        /// For a CheckBox, IsValid rejects null, an empty string or a value that isn't a string.
        /// For other control types any value passes.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        [Category("Control Info")]
        public string CheckedValue
        {
            get { return GetPropertyValue<string>("CheckedValue"); }
            set { SetPropertyValue("CheckedValue", value); }
        }

        [BaseDesignerNodeValidResolver("ControlType")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public string UncheckValue
        {
            get { return GetPropertyValue<string>("UncheckValue"); }
            set { SetPropertyValue("UncheckValue", value); }
        }

        /// <summary>
        /// Written to output as an integer under "ControlDirection", and only by the radio button
        /// writer.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        [DefaultValue(Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Horizontal)]
        [NodePropertyDefinition]
        public ATT.RadioDirection_Enum RadioDirection
        {
            get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
            set { SetPropertyValue("RadioDirection", value); }
        }

        /// <summary>
        /// The Edit writer skips it when its Data is blank after trimming. The dynamic combo writer
        /// emits it whenever it is non-null.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        [Category("Control Info")]
        public Genexus.Common.CustomTypes.ConditionType Conditions
        {
            get { return GetPropertyValue<Genexus.Common.CustomTypes.ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }

        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        public Genexus.Common.CustomTypes.ParseAttributesList InstantiatedAttributes
        {
            get
            {
                return GetPropertyValue<Genexus.Common.CustomTypes.ParseAttributesList>("InstantiatedAttributes");
            }
            set { SetPropertyValue("InstantiatedAttributes", value); }
        }

        /// <summary>
        /// When it is non-null, the combo and radio writers turn it into a single string through
        /// its TypeDescriptor converter.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public CT_GXTXVAL_type Values
        {
            get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
            set { SetPropertyValue("Values", value); }
        }

        #endregion

        #region Control Info Methods

        /// <summary>
        /// Returns true for every handled name, so the result counts as supplied even when value is
        /// null. The properties bag, not this node's own getters, supplies DataProvider, so the
        /// default follows whatever values the caller passes in. Unknown names throw.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ItemValues":
                {
                    // Example: a parent variable based on an attribute gets a BasedOnReference to
                    // that attribute's key. An AttributeNode parent, a variable without BasedOn,
                    // or a variable based on something other than an attribute all get null.
                    VariableNode variableNode = Parent as VariableNode;

                    if (variableNode != null && variableNode.BasedOn != null &&
                        variableNode.BasedOn.BasedOn == BasedOnType.Attribute)
                    {
                        value = new BasedOnReference(variableNode.BasedOn.ObjKey);
                    }
                    else
                    {
                        value = null;
                    }
                    
                    return true;
                }
                
                case "DataProviderItemValues":
                {
                    // A null or unresolvable reference gives a null provider, and the default then
                    // stays null.
                    Genexus.Common.Objects.DataProvider dataProvider =
                        KBObjectReferenceToDataProvider(
                            properties.GetPropertyValue<Architecture.Common.Objects.KBObjectReference>("DataProvider"));

                    value = null;

                    VariableNode parentVariable = Parent as VariableNode;

                    // A parent that isn't a VariableNode passes this test, and GetDataType then
                    // accepts only an AttributeNode and throws for anything else. A VariableNode
                    // without BasedOn is skipped, because GetDataType reads BasedOn for variables.
                    if (dataProvider != null && (parentVariable == null || parentVariable.BasedOn != null))
                    {
                        Genexus.Common.eDBType attType = GetDataType((BaseDesignerNode) Parent);
                        value = GetFirstSDTItemByType(dataProvider, attType);
                    }

                    return true;
                }

                case "DataProviderItemDescriptions":
                {
                    Genexus.Common.Objects.DataProvider dataProvider =
                        KBObjectReferenceToDataProvider(
                            properties.GetPropertyValue<Architecture.Common.Objects.KBObjectReference>("DataProvider"));

                    value = null;

                    if (dataProvider != null)
                    {
                        // Descriptions always look for text: the first VARCHAR leaf is chosen no
                        // matter what type the parent has.
                        value = GetFirstSDTItemByType(dataProvider, Genexus.Common.eDBType.VARCHAR);
                    }

                    return true;
                }
                
                case "EmptyItemText":
                {
                    if ((Parent is FilterNode))
                    {
                        // Both defaults are literal strings returned as they are; only the parent
                        // type decides which one is used.
                        value = "GX_AllItems";
                        return true;
                    }

                    value = "GX_EmptyItemText";

                    return true;
                }

                default:
                {
                    // A property that has a default resolver attribute but no case here fails with
                    // the property name and this node's Path in the message.
                    throw new Exception.SDPanelDesignerException(
                        string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
                }
            }
        }

        /// <summary>
        /// Each case decides visibility only from values read out of propertyBag, so the answer
        /// reflects the bag the caller passes rather than this node's stored properties. Unknown
        /// names throw.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "CheckedValue":
                {
                    ControlType_Enum controlValue = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return (controlValue == ControlType_Enum.CheckBox);
                }
                case "UncheckValue":
                {
                    ControlType_Enum controlValue = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return (controlValue == ControlType_Enum.CheckBox);
                }
                case "EmptyItem":
                {
                    ControlType_Enum controlValue = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // EmptyItem covers ComboBox, DynamicComboBox and RadioButton. EmptyItemText
                    // needs the same types and also EmptyItem true; for example, a ComboBox with
                    // EmptyItem false hides the text.
                    return (controlValue == ControlType_Enum.ComboBox
                            || controlValue == ControlType_Enum.DynamicComboBox || controlValue == ControlType_Enum.RadioButton);
                }
                case "EmptyItemText":
                {
                    ControlType_Enum controlValue = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return propertyBag.GetPropertyValue<bool>("EmptyItem")
                           && (controlValue == ControlType_Enum.ComboBox
                               || controlValue == ControlType_Enum.DynamicComboBox || controlValue == ControlType_Enum.RadioButton);
                }
                case "Suggest":
                {
                    ControlType_Enum controlValue = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return (controlValue == ControlType_Enum.Edit);
                }
                case "SortDescriptions":
                {
                    ControlType_Enum controlValue = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // Example: an Edit with Suggest No hides it, and the same Edit with Suggest
                    // set to any other value shows it. A DynamicComboBox shows it whatever Suggest
                    // holds.
                    return controlValue == ControlType_Enum.DynamicComboBox
                           || (controlValue == ControlType_Enum.Edit
                               && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No);
                }
                case "ItemDescriptions":
                {
                    ATT.DataSourceFrom_Enum sourceFrom =
                        propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    ControlType_Enum controlValue = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // For Edit, DataSourceFrom is ignored and InputType alone decides. Of the
                    // other types, only a DynamicComboBox not using a data provider shows
                    // descriptions.
                    if (controlValue == ControlType_Enum.Edit)
                    {
                        return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") ==
                               ATT.InputType_Enum.Descriptions;
                    }

                    return controlValue == ControlType_Enum.DynamicComboBox
                           && sourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
                }
                case "InputType":
                {
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") ==
                           ControlType_Enum.Edit;
                }
                // These three suggest settings share one rule: Edit with Suggest not No.
                case "FilterOperator":case "CaseSensitive":case "SuggestMaxItems":
                {
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") ==
                           ControlType_Enum.Edit &&
                           propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") !=
                           ATT.Suggest_Enum.No;
                }

                case "DataSourceFrom":
                {
                    ControlType_Enum controlValue = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlValue == ControlType_Enum.DynamicComboBox;
                }
                // Static item lists apply only to ComboBox and RadioButton; a DynamicComboBox
                // takes its items from attributes or a data provider instead.
                case "Values": 
                {
                    ControlType_Enum controlValue = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlValue == ControlType_Enum.ComboBox
                           || controlValue == ControlType_Enum.RadioButton;
                }
                // The four data-provider properties appear together only for a DynamicComboBox
                // whose DataSourceFrom is DataProvider. This is the exact negation of the dynamic
                // combo branch in the ItemValues and ItemDescriptions cases.
                case "DataProvider":
                case "Parameters":
                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                {
                    ControlType_Enum controlValue = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    ATT.DataSourceFrom_Enum sourceFrom =
                        propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    return controlValue == ControlType_Enum.DynamicComboBox
                           && sourceFrom == ATT.DataSourceFrom_Enum.DataProvider;
                }
                case "ItemValues":
                {
                    ATT.DataSourceFrom_Enum sourceFrom =
                        propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    ControlType_Enum controlValue = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // For Edit, item values are shown when suggest is on or InputType is
                    // Descriptions. This is broader than ItemDescriptions, which needs
                    // Descriptions alone.
                    if (controlValue == ControlType_Enum.Edit)
                    {
                        return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No
                               || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") ==
                               ATT.InputType_Enum.Descriptions;
                    }

                    return controlValue == ControlType_Enum.DynamicComboBox
                           && sourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
                }
                case "ControlTitle":
                {
                    ControlType_Enum controlValue = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlValue == ControlType_Enum.CheckBox
                           || controlValue == ControlType_Enum.RadioButton;
                }
                case "RadioDirection":
                {
                    ControlType_Enum controlValue = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlValue == ControlType_Enum.RadioButton;
                }
                // These are shown under the same Edit rule as ItemValues. A DynamicComboBox shows
                // them whatever DataSourceFrom holds.
                case "Conditions":case "InstantiatedAttributes":
                {
                    ControlType_Enum controlValue = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlValue == ControlType_Enum.DynamicComboBox
                           || (controlValue == ControlType_Enum.Edit
                               && (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No
                                   || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") ==
                                   ATT.InputType_Enum.Descriptions));
                }
                default:
                {
                    throw new Exception.SDPanelDesignerException(
                        string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
                }
            }
        }

        /// <summary>
        /// Returns false only when a needed value is missing or doesn't match; any case that
        /// doesn't apply returns true. The ItemValues and ItemDescriptions cases require non-null
        /// under the same conditions that make them visible. Unknown names throw.
        /// </summary>
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "ItemValues":
                {
                    ControlType_Enum controlValue = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    ATT.DataSourceFrom_Enum sourceFrom =
                        propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

                    if (controlValue == ControlType_Enum.Edit)
                    {
                        // Example: an Edit with Suggest No and InputType Descriptions needs a
                        // non-null value. With Suggest No and any other InputType, any value, null
                        // included, passes.
                        if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No
                            || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                        {
                            return value != null;
                        }

                        return true;
                    }

                    if (controlValue == ControlType_Enum.DynamicComboBox
                        && sourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
                    {
                        return value != null;
                    }

                    return true;
                }
                case "ItemDescriptions":
                {
                    ControlType_Enum controlValue = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    ATT.DataSourceFrom_Enum sourceFrom =
                        propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

                    if (controlValue == ControlType_Enum.Edit)
                    {
                        if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                        {
                            return value != null;
                        }

                        return true;
                    }

                    if (controlValue == ControlType_Enum.DynamicComboBox
                        && sourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
                    {
                        return value != null;
                    }

                    return true;
                }
                case "UncheckValue":
                case "CheckedValue":
                {
                    ControlType_Enum controlValue = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlValue == ControlType_Enum.CheckBox)
                    {
                        // The as cast turns a value that isn't a string into null, so it fails
                        // just as null or "" does for a CheckBox.
                        string strValue = value as string;
                        return !string.IsNullOrEmpty(strValue);
                    }
                    return true;
                }
                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                {
                    // Checked only when the source is a data provider and a value is set. A null
                    // value, or any other source, passes.
                    if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") ==
                        ATT.DataSourceFrom_Enum.DataProvider && value != null)
                    {
                        Genexus.Common.Objects.DataProvider provider =
                            KBObjectReferenceToDataProvider(
                                propertyBag.GetPropertyValue<Architecture.Common.Objects.KBObjectReference>(
                                    "DataProvider"));

                        bool searchOnlyChar = String.Equals(propertyName, "DataProviderItemDescriptions");

                        // The lookup uses the DataProvider held in the bag, so a provider that
                        // doesn't resolve makes the value pass.
                        return SDTDataProviderContainsItem(provider, value, searchOnlyChar);
                    }
                    return true;
                }
                
                default:
                {
                    // This message carries only the property name, without the node Path used by
                    // the other resolvers.
                    throw new Exception.SDPanelDesignerException(
                        string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
                }
            }
        }

        /// <summary>
        /// Passes when the provider is null, when it has no OutputSDT reference, or when that
        /// reference doesn't resolve to an SDT. It fails only when an SDT is found and its root has
        /// no item named value.ToString(). Example: value "Code" against an SDT whose root lacks
        /// "Code" gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SDTDataProviderContainsItem(Genexus.Common.Objects.DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
            {
                return true;
            }
            
            var outputSDTReference =
                dataProvider.GetPropertyValue<Architecture.Common.Objects.KBObjectReference>("OutputSDT");
            var dataProviderSDT = outputSDTReference == null
                ? null
                : (outputSDTReference.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.SDT);

            if (dataProviderSDT == null)
            {
                return true;
            }

            return dataProviderSDT.SDTStructure.Root.GetItem(value.ToString()) != null;
        }

        /// <summary>
        /// A null reference gives null, and so does a reference to an object that isn't a
        /// DataProvider, because of the as cast. Callers treat null as having no provider.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Genexus.Common.Objects.DataProvider KBObjectReferenceToDataProvider(
            Architecture.Common.Objects.KBObjectReference objectReference)
        {
            if (objectReference == null)
            {
                return null;
            }

            return objectReference.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.DataProvider;
        }

        /// <summary>
        /// Walks the root's items in the order GetItems yields them and returns the Name of the
        /// first leaf item whose Type equals type, or null if none matches. Example: leaves Id
        /// (numeric) and Title (VARCHAR) searched for VARCHAR give "Title". It expects the
        /// provider's OutputSDT reference to be set and to resolve to an SDT.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetFirstSDTItemByType(Genexus.Common.Objects.DataProvider dataProvider,
            Genexus.Common.eDBType type)
        {
            var dataProviderSDT =
                (dataProvider.GetPropertyValue<Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(
                    FormDesignerPart.Model) as Genexus.Common.Objects.SDT);

            foreach (Genexus.Common.Parts.SDT.SDTItem item in dataProviderSDT.SDTStructure.Root.GetItems<Genexus.Common.Parts.SDT.SDTItem>())
            {
                if (item.Type != type)
                    continue;

                if (!item.IsLeafItem)
                    continue;

                return item.Name;
            }
            return null;
        }

        /// <summary>
        /// For an AttributeNode, the type comes from the resolved Attribute; the direct cast
        /// requires that reference to resolve to an Attribute. For a VariableNode, it comes from
        /// the BasedOn typed object, so BasedOn must be set. Any other node type throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Genexus.Common.eDBType GetDataType(BaseDesignerNode node)
        {
            var attrNode = node as AttributeNode;

            if (attrNode != null)
            {
                return
                    (((Genexus.Common.Objects.Attribute)
                        (attrNode.Attribute.GetKBObject(
                            this.FormDesignerPart.Model)))).Type;
            }

            var varNode = node as VariableNode;

            if (varNode != null)
            {
                return (varNode.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
            }

            throw
                new Exception.SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
        }

        /// <summary>
        /// Dictionary.Add is used for every key, so the caller must pass a dictionary that holds
        /// none of the keys written here, or Add throws. A ControlType outside the five handled
        /// values writes "ControlType" as null and nothing more.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetControlInfoProperties(Dictionary<string, object> properties)
        {
            properties.Add("ControlType", GetControlTypeValue(ControlType));

            switch (ControlType)
            {
                case ControlType_Enum.Edit:
                {
                    SetEditControlInfo(ref properties);
                    break;
                }

                case ControlType_Enum.CheckBox:
                {
                    SetCheckBoxControlInfo(ref properties);
                    break;
                }

                case ControlType_Enum.ComboBox:
                {
                    SetComboBoxControlInfo(ref properties);
                    break;
                }

                case ControlType_Enum.DynamicComboBox:
                {
                    SetDynamicComboBoxControlInfo(ref properties);
                    break;
                }

                case ControlType_Enum.RadioButton:
                {
                    SetRadioButtonControlInfo(ref properties);
                    break;
                }
            }
        }

        /// <summary>
        /// These are the display strings written under the "ControlType" key; any value without a
        /// case maps to null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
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
        /// Writes InputType and FilterOperator as integers whether or not they are visible for this
        /// control type. DataSourceFrom is written as a string only for the two named values.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add(("InputType"), (int) InputType);

            if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
            {
                properties.Add("DataSourceFrom", "Attributes");
            }
            else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
            {
                properties.Add("DataSourceFrom", "DataProvider");
            }

            // DataProvider, ItemValues and an attribute-based ItemDescriptions are written as
            // knowledge-base object names looked up by key in the model, not as references.
            // ItemValues is written without checking its BasedOn kind.
            if (DataProvider != null)
            {
                properties.Add("DataProvider",
                    Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, DataProvider.EntityKey).Name);
            }

            if (Parameters != null)
            {
                properties.Add("DataProviderParameters", Parameters.Data);
            }

            if (ItemValues != null)
            {
                properties.Add("ControlItemValues",
                    Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
            }

            if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
            {
                properties.Add("ControlItemDescription",
                    Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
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

            // These four keys are always added. EmptyItemText is included even when EmptyItem is
            // false, unlike the combo and radio writers.
            properties.Add("FilterOperator", (int) FilterOperator);

            properties.Add("ControlSortDescription", SortDescriptions);

            properties.Add("AddEmptyItem", EmptyItem);

            properties.Add("EmptyItemText", EmptyItemText);
        }

        /// <summary>
        /// A static combo writes its title when set, EmptyItemText only when EmptyItem is true, and
        /// Values as the string its TypeDescriptor converter produces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
            {
                properties.Add("ControlTitle", ControlTitle);
            }

            properties.Add("AddEmptyItem", EmptyItem);

            if (EmptyItem)
            {
                properties.Add("EmptyItemText", EmptyItemText);
            }

            if (Values != null)
            {
                properties.Add("ControlValues",
                    TypeDescriptor.GetConverter(Values).ConvertToString(Values));
            }
        }

        /// <summary>
        /// Both check values are added even when they are null, so downstream code sees the keys
        /// with null values.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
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
        /// Writes the same title, values and empty-item keys as the combo writer, plus the
        /// direction as an integer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
            {
                properties.Add("ControlTitle", ControlTitle);
            }

            if (Values != null)
            {
                properties.Add("ControlValues",
                    TypeDescriptor.GetConverter(Values).ConvertToString(Values));
            }

            properties.Add("ControlDirection", (int) RadioDirection);

            properties.Add("AddEmptyItem", EmptyItem);

            if (EmptyItem)
            {
                properties.Add("EmptyItemText", EmptyItemText);
            }
        }

        /// <summary>
        /// Suggest goes out as the integer "EditAutocomplete". ItemValues and ItemDescriptions are
        /// written only when they are based on an attribute, so a variable-based reference leaves
        /// the key out.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("EditAutocomplete", (int) Suggest);

            properties.Add("InputType", (int) InputType);

            if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
            {
                properties.Add("ControlItemValues",
                    Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
            }

            if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
            {
                properties.Add("ControlItemDescription",
                    Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
            }

            // Trim is called on Data, so Conditions must carry non-null Data. Blank or
            // whitespace-only conditions are left out.
            if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data.Trim()))
            {
                properties.Add("ControlWhere", Conditions.Data);
            }

            if (InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
            }

            properties.Add("FilterOperator", (int) FilterOperator);

            properties.Add("MaxItems", SuggestMaxItems);

            properties.Add("ControlSortDescription", SortDescriptions);

            properties.Add("CaseSensitive", CaseSensitive);
        }

        /// <summary>
        /// Resolves the type object behind the parent. A VariableNode parent gives the object found
        /// by its BasedOn key, and an AttributeNode parent gives its attribute's object. Either
        /// gives null when no basis is set or the object isn't an ITypedObject. Any other parent
        /// throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ITypedObject GetTypedObject()
        {
            if (Parent is VariableNode)
            {
                var node = Parent as VariableNode;

                if (node.BasedOn == null)
                {
                    return null;
                }

                return Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, node.BasedOn.ObjKey) as ITypedObject;
            }

            if (Parent is AttributeNode)
            {
                var node = Parent as AttributeNode;

                if (node.Attribute == null)
                {
                    return null;
                }

                return node.Attribute.GetKBObject(this.FormDesignerPart.Model) as ITypedObject;
            }

            throw new Exception.SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
        }

        /// <summary>
        /// Returns a constant on every call; the node's state plays no part in it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 20028;
        }

        #endregion
    }
}
