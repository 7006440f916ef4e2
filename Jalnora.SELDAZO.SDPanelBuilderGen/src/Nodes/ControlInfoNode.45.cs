/*
 * Defines the control-info node of a panel designer tree. It holds typed properties that set up a
 * field's input control: edit, check box, combo box, dynamic combo box or radio button. The
 * properties are stored in the base node's property bag under string keys. The designer calls
 * IsVisibleProperty, IsValid and GetDefaultValue with a property name. Each answers from
 * ControlType and a few related values read from the bag it is given, and throws
 * SDPanelDesignerException for names it has no case for. Defaults and checks for the data-provider
 * fields load the chosen data provider and read the items at the root of its output SDT.
 * SetControlInfoProperties flattens the current values into a string-keyed dictionary, with one
 * branch per control type. GetTypedObject and GetDataType read the parent node, which must be a
 * variable node or an attribute node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Core.UI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
    {
        /// <summary>
        /// Almost every visibility and validity rule below reads this value, and
        /// SetControlInfoProperties uses it to pick which Set*ControlInfo method fills the
        /// dictionary.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [Description("")]
        public ControlType_Enum ControlType
        {
            // The string key passed to GetPropertyValue and SetPropertyValue must match the name
            // used in the resolver attributes and in the switch cases below, or those lookups miss
            // the property.
            get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
            set { SetPropertyValue("ControlType", value); }
        }

        /// <summary>
        /// Visible only when ControlType is Edit. Any value other than Disable makes
        /// SuggestMaxItems, FilterOperator and CaseSensitive visible, and it also makes ItemValues
        /// visible and required.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DefaultValue(ATT.Suggest_Enum.Disable)]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.Suggest_Enum Suggest
        {
            get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
            set { SetPropertyValue("Suggest", value); }
        }

        /// <summary>
        /// Visible only for Edit, where the Descriptions value makes ItemValues, ItemDescriptions,
        /// Conditions and InstantiatedAttributes visible and requires both item attributes.
        /// SetDynamicComboBoxControlInfo also exports it as an int, even though the property is
        /// hidden for that control type.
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
        /// Visible only for DynamicComboBox. It chooses between the attribute-based ItemValues and
        /// ItemDescriptions and the DataProvider, Parameters and DataProviderItem* properties,
        /// which are shown only for the DataProvider value.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.DataSourceFrom_Enum DataSourceFrom
        {
            get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
            set { SetPropertyValue("DataSourceFrom", value); }
        }

        /// <summary>
        /// The resolver attribute names only DataSourceFrom, but IsVisibleProperty also reads
        /// ControlType here. The reference is turned into a DataProvider through
        /// KBObjectReferenceToDataProvider when computing defaults and validating, and it is
        /// exported as the object's name.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// Shown under the same condition as DataProvider. Only its Data member is exported, under
        /// the key DataProviderParameters.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType" + ":" +
                                                "DataSourceFrom")]
        public ObjectParametersType Parameters
        {
            get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
            set { SetPropertyValue("Parameters", value); }
        }

        /// <summary>
        /// When the parent is a variable based on an attribute, the default is a reference to that
        /// attribute. It is required, meaning non-null, for Edit with suggest or with the
        /// Descriptions input type, and for a DynamicComboBox not fed by a data provider.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeVisibleResolver("ControlType" + ":" +
                                                "Suggest" + ":" +
                                                "InputType" + ":" +
                                                "DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType" + ":" +
                                                "Suggest" + ":" +
                                                "InputType" + ":" +
                                                "DataSourceFrom")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public BasedOnReference ItemValues
        {
            get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
            set { SetPropertyValue("ItemValues", value); }
        }

        /// <summary>
        /// Required under the same dynamic-combo rule as ItemValues, but for Edit it is required
        /// only when InputType is Descriptions. Suggest alone does not require it.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeVisibleResolver("ControlType" + ":" +
                                                "InputType" + ":" +
                                                "DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType" + ":" +
                                                "InputType" + ":" +
                                                "DataSourceFrom")]
        public BasedOnReference ItemDescriptions
        {
            get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
            set { SetPropertyValue("ItemDescriptions", value); }
        }

        /// <summary>
        /// Holds the name of an item at the root of the data provider's output SDT, not a
        /// reference. The default is the first leaf item whose type matches the parent's data type.
        /// A non-null value is valid only if the root has an item with that name.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [Description("ItemValues")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeVisibleResolver("ControlType" + ":" +
                                                "InputType" + ":" +
                                                "DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType" + ":" +
                                                "InputType" + ":" +
                                                "DataSourceFrom" + ":" +
                                                "DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType" + ":" + 
                                                "InputType" + ":" + 
                                                "DataSourceFrom" + ":" +
                                                "DataProvider")]
        public string DataProviderItemValues
        {
            get { return GetPropertyValue<string>("DataProviderItemValues"); }
            set { SetPropertyValue("DataProviderItemValues", value); }
        }

        /// <summary>
        /// The default is the first leaf item of type VARCHAR in the data provider's output SDT,
        /// whatever the parent's type. Validation looks the name up at the root in the same way as
        /// DataProviderItemValues.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [Description("ItemDescriptions")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeVisibleResolver("ControlType" + ":" +
                                        "InputType" + ":" +
                                        "DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType"+":"+
                                        "InputType" +":"+ 
                                        "DataSourceFrom"+":"+
                                        "DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType" + ":" + 
                                        "InputType" + ":" + 
                                        "DataSourceFrom" + ":" +
                                        "DataProvider")]
        public string DataProviderItemDescriptions
        {
            get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { SetPropertyValue("DataProviderItemDescriptions", value); }
        }

        /// <summary>
        /// Defaults to true. It is always visible for DynamicComboBox and visible for Edit only
        /// when Suggest is not Disable. Both of those branches export it as ControlSortDescription.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("ControlType" + ":" + "Suggest")]
        public bool SortDescriptions
        {
            get { return GetPropertyValue<bool>("SortDescriptions"); }
            set { SetPropertyValue("SortDescriptions", value); }
        }

        /// <summary>
        /// Exported as an int for both Edit and DynamicComboBox, even though it is visible only for
        /// Edit with suggest turned on.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        [BaseDesignerNodeVisibleResolver("ControlType" + ":" + "Suggest")]
        public ATT.FilterOperator_Enum FilterOperator
        {
            get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
            set { SetPropertyValue("FilterOperator", value); }
        }

        /// <summary>
        /// Exported only by the Edit branch, under the key CaseSensitive.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        [BaseDesignerNodeVisibleResolver("ControlType" + ":" + "Suggest")]
        public bool CaseSensitive
        {
            get { return GetPropertyValue<bool>("CaseSensitive"); }
            set { SetPropertyValue("CaseSensitive", value); }
        }

        /// <summary>
        /// Defaults to 5 and is exported for Edit under the key MaxItems.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DescriptionHelper("Maximum number of records used in suggest")]
        [BaseDesignerNodeVisibleResolver("ControlType" + ":" + "Suggest")]
        [DefaultValue(5)]
        public int SuggestMaxItems
        {
            get { return GetPropertyValue<int>("SuggestMaxItems"); }
            set { SetPropertyValue("SuggestMaxItems", value); }
        }

        /// <summary>
        /// Visible for DynamicComboBox, ComboBox and RadioButton. Each of those three branches
        /// exports it as AddEmptyItem.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(false)]
        public bool EmptyItem
        {
            get { return GetPropertyValue<bool>("EmptyItem"); }
            set { SetPropertyValue("EmptyItem", value); }
        }

        /// <summary>
        /// The default depends on the parent node: "GX_AllItems" under a FilterNode and
        /// "GX_EmptyItemText" anywhere else. It is visible only while EmptyItem is true.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        [BaseDesignerNodeVisibleResolver("ControlType" + ":" + "EmptyItem")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string EmptyItemText
        {
            get { return GetPropertyValue<string>("EmptyItemText"); }
            set { SetPropertyValue("EmptyItemText", value); }
        }

        /// <summary>
        /// Visible only for CheckBox and RadioButton, yet SetComboBoxControlInfo also exports it
        /// when it is not null.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]        
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public string ControlTitle
        {
            get { return GetPropertyValue<string>("ControlTitle"); }
            set { SetPropertyValue("ControlTitle", value); }
        }

        /// <summary>
        /// For a CheckBox, IsValid rejects null or empty text here and in UncheckValue. Both values
        /// are exported as given, under ControlCheckValue and ControlUnCheckValue.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        public string CheckedValue
        {
            get { return GetPropertyValue<string>("CheckedValue"); }
            set { SetPropertyValue("CheckedValue", value); }
        }

        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        public string UncheckValue
        {
            get { return GetPropertyValue<string>("UncheckValue"); }
            set { SetPropertyValue("UncheckValue", value); }
        }

        /// <summary>
        /// Visible only for RadioButton, and exported as an int under ControlDirection.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(SDTITEM.RadioDirection_Enum.Horizontal)]        
        public ATT.RadioDirection_Enum RadioDirection
        {
            get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
            set { SetPropertyValue("RadioDirection", value); }
        }

        /// <summary>
        /// Visible for DynamicComboBox, and for Edit with suggest or with the Descriptions input
        /// type. Its Data is exported as ControlWhere.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType" + ":" + "Suggest" + ":" +"InputType")]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }

        /// <summary>
        /// Visible under the same rule as Conditions. Its Data is exported as ControlRestrictedBy.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType" + ":" + "Suggest" + ":" + "InputType")]
        public ParseAttributesList InstantiatedAttributes
        {
            get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
            set { SetPropertyValue("InstantiatedAttributes", value); }
        }

        /// <summary>
        /// Used by ComboBox and RadioButton. It is exported as the string produced by the
        /// TypeDescriptor converter registered for its type.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public CT_GXTXVAL_type Values
        {
            get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
            set { SetPropertyValue("Values", value); }
        }

        /// <summary>
        /// Computes a default for the properties marked with a default-value resolver. It always
        /// returns true, with the result in value, which may be null. Any other property name
        /// throws.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if(propertyName == "ItemValues")
            {
                // Only a variable parent whose BasedOn is an attribute yields a reference. A
                // variable based on anything else, or an attribute parent, gets null.
                if (this.Parent is VariableNode)
                {
                    VariableNode varNode = this.Parent as VariableNode;
                    if (varNode.BasedOn != null && varNode.BasedOn.BasedOn == BasedOnType.Attribute)
                    {
                        value = new BasedOnReference(varNode.BasedOn.ObjKey);
                        return true;
                    }
                }
                value = null;
                return true;
            }
            if(propertyName == "DataProviderItemValues")
            {
                // The data provider is read from the passed property bag, while the type to match
                // comes from this node's parent.
                DataProvider dp = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                value = null;
                if(dp == null)
                {
                    return true;
                }
                // A variable with no BasedOn has no type to match. This exit also keeps
                // GetDataType from dereferencing a null BasedOn.
                if (this.Parent is VariableNode && (this.Parent as VariableNode).BasedOn == null)
                {
                    return true;
                }
                eDBType dataType = GetDataType((BaseDesignerNode)this.Parent);
                // For example, if the parent attribute is VARCHAR and the root items are Id, a
                // non-VARCHAR leaf, then Name, a VARCHAR leaf, the result is "Name". If no leaf
                // matches, the result is null.
                value = GetFirstSDTItemByType(dp, dataType);
                return true;
            }
            if(propertyName == "DataProviderItemDescriptions")
            {
                DataProvider dp = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                value = null;
                if (dp == null)
                {
                    return true;
                }
                // The description field is always matched against VARCHAR. With root leaves Id and
                // Name where only Name is VARCHAR, this yields "Name".
                value = GetFirstSDTItemByType(dp, eDBType.VARCHAR);
                return true;
            }
            if (propertyName == "EmptyItemText")
            {
                if (this.Parent is FilterNode)
                    value = "GX_AllItems";
                else
                    value = "GX_EmptyItemText";
                return true;
            }

            // Reached for any resolver name that has no branch above. The message includes the
            // property name and this node's Path.
            throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Decides whether a property is shown, using only values read from the given property bag
        /// rather than this node's own getters. Every property with a visible resolver must have a
        /// case here, or the default branch throws.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            ControlType_Enum controlType;
            switch(propertyName)
            {
                case "DataProvider":
                case "Parameters":
                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                    // All four data-provider properties need both conditions at once: a
                    // DynamicComboBox whose DataSourceFrom is DataProvider.
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox
                                    && propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider;

                case "ControlTitle":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.CheckBox || controlType == ControlType_Enum.RadioButton;

                // These three are shown only for Edit with suggest turned on, meaning Suggest is
                // not Disable.
                case "SuggestMaxItems":
                case "FilterOperator":
                case "CaseSensitive":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit
                                    && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.Disable;

                case "ItemValues":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // Example: an Edit with Suggest Disable and InputType Descriptions returns
                    // true, and with Suggest Disable and any other InputType it returns false.
                    if (controlType == ControlType_Enum.Edit)
                        return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.Disable
                                    || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
                    // For a dynamic combo box, the attribute-based item properties are hidden
                    // exactly when the data provider properties are shown.
                    if (controlType == ControlType_Enum.DynamicComboBox)
                        return propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider;
                    return false;

                case "ItemDescriptions":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlType == ControlType_Enum.Edit)
                        return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
                    if (controlType == ControlType_Enum.DynamicComboBox)
                        return propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider;
                    return false;

                case "Values":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;

                // Shown only for DynamicComboBox, so the DataSourceFrom value has no effect on
                // visibility for other control types.
                case "DataSourceFrom":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox;

                case "InputType":
                case "Suggest":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;

                case "SortDescriptions":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlType == ControlType_Enum.DynamicComboBox)
                        return true;
                    if (controlType == ControlType_Enum.Edit)
                        return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.Disable;
                    return false;

                case "RadioDirection":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;

                case "EmptyItem":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;

                case "CheckedValue":
                case "UncheckValue":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;

                case "Conditions":
                case "InstantiatedAttributes":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlType == ControlType_Enum.DynamicComboBox)
                        return true;
                    if (controlType == ControlType_Enum.Edit)
                        return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.Disable
                                    || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
                    return false;

                case "EmptyItemText":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // EmptyItem is checked first, so the text stays hidden while the flag is off,
                    // whatever the control type.
                    if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
                        return false;
                    return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
                
                // Any name missing above throws, so adding a visible resolver to a new property
                // needs a matching case here.
                default:
                    throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
            
        }

        /// <summary>
        /// Checks a candidate value for one property against the other values in the bag. Most
        /// branches return true when the rule does not apply to the current control type. Unlisted
        /// names throw.
        /// </summary>
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            ControlType_Enum controlType;
            ATT.DataSourceFrom_Enum dataSourceFrom;
            switch(propertyName)
            {
                case "CheckedValue":
                case "UncheckValue":
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") != ControlType_Enum.CheckBox)
                        return true;
                    // `value as string` turns a non-string value into null, so that value fails
                    // the check along with null and "".
                    return !string.IsNullOrEmpty(value as string);

                case "ItemValues":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    if (controlType == ControlType_Enum.Edit)
                    {
                        // The rule for Edit mirrors IsVisibleProperty: the value is required only
                        // while ItemValues is shown.
                        if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.Disable
                            || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                            return value != null;
                        return true;
                    }
                    if (controlType == ControlType_Enum.DynamicComboBox)
                        return dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider || value != null;
                    return true;

                case "ItemDescriptions":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    if (controlType == ControlType_Enum.Edit)
                        return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") != ATT.InputType_Enum.Descriptions || value != null;
                    if (controlType == ControlType_Enum.DynamicComboBox)
                        return dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider || value != null;
                    return true;

                case "DataProviderItemValues":
                    // Null is accepted, as is any value when DataSourceFrom is not DataProvider.
                    // Only a set name under a data provider source is checked.
                    if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider || value == null)
                        return true;
                    // The last argument only separates this call from the descriptions call below;
                    // the lookup itself is by name.
                    return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);

                case "DataProviderItemDescriptions":
                    if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider || value == null)
                        return true;
                    return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);

                default:
                    // The message is formatted with the property name only.
                    throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
            }
           
        }

        /// <summary>
        /// Returns true when there is no data provider, so a missing provider never fails
        /// validation on its own. Otherwise it reads the OutputSDT reference, loads the SDT from
        /// the model, and asks the root for an item named value.ToString().
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value,bool searchOnlyChar)
        {
            if (dataProvider == null)
                return true;
            SDT sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;
            return sdt.SDTStructure.Root.GetItem(value.ToString()) != null;            
        }

        /// <summary>
        /// Returns null for a null reference, and also when the referenced object is not a
        /// DataProvider, since `as` yields null on a type mismatch.
        /// </summary>
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            if (objectReference == null)
                return null;
            return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
        }

        /// <summary>
        /// Scans only the items at the root, in order, skips non-leaf items and returns the Name of
        /// the first leaf whose type matches. It returns null when none match.
        /// </summary>
        private object GetFirstSDTItemByType(DataProvider dataProvider,eDBType type)
        {
            foreach (var sdtItem in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
            {
                if (sdtItem.IsLeafItem)
                {
                    if (sdtItem.Type == type)
                        return sdtItem.Name;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the type from an attribute parent's attribute, or from a variable parent's BasedOn
        /// typed object. Any other node kind throws, and callers must screen out a variable without
        /// BasedOn before calling.
        /// </summary>
        private eDBType GetDataType(BaseDesignerNode node)
        {
            if(node is AttributeNode)
            {
                return ((node as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            }
            if(node is VariableNode)
            {
                return ((node as VariableNode).BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type);
            }

            throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
        }

        /// <summary>
        /// Fills the caller's dictionary for export. Dictionary.Add throws on a key that is already
        /// present, so the dictionary must not already hold ControlType or any key written by the
        /// chosen branch.
        /// </summary>
        internal void SetControlInfoProperties(Dictionary<string, object> properties)
        {
            // The enum is stored as a display string from GetControlTypeValue, unlike the other
            // enums below, which are stored as ints.
            properties.Add("ControlType", GetControlTypeValue(this.ControlType));
            // A control type with no case here adds only the ControlType entry.
            switch (this.ControlType)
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
        /// Maps each handled control type to a fixed display string. Any other value gives null,
        /// which is then stored as the ControlType entry.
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
            }
            return null;
        }

        /// <summary>
        /// Writes the dynamic-combo keys. Optional references are added only when set, and are
        /// resolved to object names through the model.
        /// </summary>
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("InputType", (int)this.InputType);
            // DataSourceFrom is stored as the string "Attributes" or "DataProvider". Any other
            // enum value adds no DataSourceFrom key.
            if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
                properties.Add("DataSourceFrom", "Attributes");
            else if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
                properties.Add("DataSourceFrom", "DataProvider");
            if (this.DataProvider != null)
                properties.Add("DataProvider", KBObject.Get(this.FormDesignerPart.Model, this.DataProvider.EntityKey).Name);
            if (this.Parameters != null)
                properties.Add("DataProviderParameters", this.Parameters.Data);
            // This does not check ItemValues.BasedOn, while ItemDescriptions on the next line is
            // added only when it is based on an attribute.
            if (this.ItemValues != null)
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
            if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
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
            // Unlike the combo box and radio button branches, the text is written even when
            // EmptyItem is false.
            properties.Add("EmptyItemText", this.EmptyItemText);
        }

        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if(this.ControlTitle != null)
                properties.Add("ControlTitle", this.ControlTitle);
            properties.Add("AddEmptyItem", this.EmptyItem);
            // EmptyItemText is added only when EmptyItem is true, so the key is absent otherwise.
            if(this.EmptyItem)
                properties.Add("EmptyItemText", this.EmptyItemText);
            // Uses the converter that TypeDescriptor finds for the Values object's type to produce
            // the stored string.
            if(this.Values != null)
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
        }

        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (this.ControlTitle != null)
                properties.Add("ControlTitle", this.ControlTitle);
            // Both values are added even when null or empty. IsValid is the only place they are
            // checked.
            properties.Add("ControlCheckValue", this.CheckedValue);
            properties.Add("ControlUnCheckValue", this.UncheckValue);
        }

        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            if(this.ControlTitle != null)
                properties.Add("ControlTitle",this.ControlTitle);
            if(this.Values != null)
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
            // The direction enum is stored as its int value.
            properties.Add("ControlDirection",(int)this.RadioDirection);
            properties.Add("AddEmptyItem",this.EmptyItem);
            if(this.EmptyItem)
                properties.Add("EmptyItemText",this.EmptyItemText);
        }

        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            // Suggest is stored as its int value under the key EditAutocomplete.
            properties.Add("EditAutocomplete",(int)this.Suggest);
            properties.Add("InputType", (int)this.InputType);
            // Both item references are exported only when based on an attribute, and are resolved
            // to attribute names through the model.
            if(this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
            if(this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
            // ControlWhere is skipped when the condition text is empty or whitespace after
            // trimming.
            if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
                properties.Add("ControlWhere", this.Conditions.Data);
            if (this.InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("MaxItems", this.SuggestMaxItems);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("CaseSensitive", this.CaseSensitive);
        }

        /// <summary>
        /// Returns the typed object behind the parent field. It returns null when a variable parent
        /// has no BasedOn or an attribute parent has no Attribute, and throws for any other parent
        /// kind.
        /// </summary>
        public ITypedObject GetTypedObject()
        {
            if (this.Parent is VariableNode)
            {
                if ((this.Parent as VariableNode).BasedOn == null)
                    return null;
                // Uses the model-wide KBObject.Get with the BasedOn key. Getting null back means
                // the object is missing or is not an ITypedObject.
                return KBObject.Get(this.FormDesignerPart.Model, (this.Parent as VariableNode).BasedOn.ObjKey) as ITypedObject;
            }
            if (this.Parent is AttributeNode)
            {
                if ((this.Parent as AttributeNode).Attribute == null)
                    return null;
                return (this.Parent as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as ITypedObject;
            }
            throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
        }

        /// <summary>
        /// Returns the Help PageId.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }
    }
}
