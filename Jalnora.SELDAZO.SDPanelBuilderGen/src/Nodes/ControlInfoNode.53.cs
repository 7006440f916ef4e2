/*
 * Models the control-info settings of a designer node. Every property reads and writes a named
 * value through the base node's property store, and the node's interface methods answer the
 * designer's questions about those values. IsVisibleProperty and IsValid use ControlType, Suggest,
 * InputType, DataSourceFrom and EmptyItem from the given property bag to decide which settings
 * apply and which must be filled. GetDefaultValue derives defaults from the parent node or from
 * the output SDT of the chosen data provider. SetControlInfoProperties later flattens the current
 * values into a string-keyed dictionary, using one helper per control type. The type lookups throw
 * for parents that are neither attribute nor variable nodes.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Nodes;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false,
    ImageProperties = "ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
    {
        #region Control Info

        /// <summary>
        /// This is the central switch for the other settings. IsVisibleProperty reads it for every
        /// property it handles, and SetControlInfoProperties picks its helper by it.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [Description("")]
        public ControlType_Enum ControlType
        {
            get { return base.GetPropertyValue<ControlType_Enum>("ControlType"); }
            set { SetPropertyValue("ControlType", value); }
        }

        /// <summary>
        /// Any value other than No counts as suggest being on. For an Edit control, that alone
        /// makes ItemValues, SortDescriptions, FilterOperator, CaseSensitive, SuggestMaxItems,
        /// Conditions and InstantiatedAttributes visible.
        /// </summary>
        [Category("Control Info")]
        [DefaultValue(ATT.Suggest_Enum.No)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.Suggest_Enum Suggest
        {
            get { return base.GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
            set { SetPropertyValue("Suggest", value); }
        }

        /// <summary>
        /// On an Edit control, Descriptions makes ItemValues, ItemDescriptions, Conditions and
        /// InstantiatedAttributes visible. It also makes IsValid require ItemValues and
        /// ItemDescriptions, even when Suggest is No.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.InputType_Enum InputType
        {
            get { return base.GetPropertyValue<ATT.InputType_Enum>("InputType"); }
            set { SetPropertyValue("InputType", value); }
        }

        /// <summary>
        /// This is shown only for dynamic combo boxes. The DataProvider value switches them from
        /// the ItemValues/ItemDescriptions attribute pair to the DataProvider, Parameters,
        /// DataProviderItemValues and DataProviderItemDescriptions settings.
        /// </summary>
        [Category("Control Info")]
        [DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.DataSourceFrom_Enum DataSourceFrom
        {
            get { return base.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
            set { SetPropertyValue("DataSourceFrom", value); }
        }

        /// <summary>
        /// Its reference settings name the DataProvider type. GetDefaultValue and IsValid resolve
        /// it in the model and read its OutputSDT to propose or check field names.
        /// </summary>
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        public KBObjectReference DataProvider
        {
            get { return base.GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// This is visible only for a dynamic combo box reading from a data provider, and the
        /// dynamic combo box helper writes its Data under DataProviderParameters.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        public ObjectParametersType Parameters
        {
            get { return base.GetPropertyValue<ObjectParametersType>("Parameters"); }
            set { SetPropertyValue("Parameters", value); }
        }

        /// <summary>
        /// GetDefaultValue supplies the default: a parent variable based on an attribute gives that
        /// attribute, otherwise there is no value. IsValid requires it for Edit controls with
        /// suggest or description input, and for dynamic combo boxes not fed by a data provider.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Control Info")]
        public BasedOnReference ItemValues
        {
            get { return base.GetPropertyValue<BasedOnReference>("ItemValues"); }
            set { SetPropertyValue("ItemValues", value); }
        }

        /// <summary>
        /// This is written out only when it refers to an attribute; both the edit and dynamic combo
        /// helpers drop other BasedOn kinds.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [NodePropertyDefinition]
        [Category("Control Info")]
        public BasedOnReference ItemDescriptions
        {
            get { return base.GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
            set { SetPropertyValue("ItemDescriptions", value); }
        }

        /// <summary>
        /// Holds the name of a field in the data provider's output SDT. The default is the first
        /// leaf item whose type equals the parent attribute's or variable's type. When
        /// DataSourceFrom is DataProvider, a non-null value must name an item found through the SDT
        /// root.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Description("ItemValues")]
        public string DataProviderItemValues
        {
            get { return base.GetPropertyValue<string>("DataProviderItemValues"); }
            set { SetPropertyValue("DataProviderItemValues", value); }
        }

        /// <summary>
        /// Works like DataProviderItemValues, but the default is the first leaf item of type
        /// VARCHAR, whatever the parent's type.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [NodePropertyDefinition]
        [Description("ItemDescriptions")]
        [Category("Control Info")]
        public string DataProviderItemDescriptions
        {
            get { return base.GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { SetPropertyValue("DataProviderItemDescriptions", value); }
        }

        /// <summary>
        /// Visible for every dynamic combo box and for Edit controls with suggest on. The edit and
        /// dynamic combo helpers always write it as ControlSortDescription.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        public bool SortDescriptions
        {
            get { return base.GetPropertyValue<bool>("SortDescriptions"); }
            set { SetPropertyValue("SortDescriptions", value); }
        }

        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        public ATT.FilterOperator_Enum FilterOperator
        {
            get { return base.GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
            set { SetPropertyValue("FilterOperator", value); }
        }

        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        public bool CaseSensitive
        {
            get { return base.GetPropertyValue<bool>("CaseSensitive"); }
            set { SetPropertyValue("CaseSensitive", value); }
        }

        /// <summary>
        /// Only the edit helper writes this, under MaxItems; the dynamic combo helper does not emit
        /// it.
        /// </summary>
        [DefaultValue(5)]
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Maximum number of records used in suggest")]
        public int SuggestMaxItems
        {
            get { return base.GetPropertyValue<int>("SuggestMaxItems"); }
            set { SetPropertyValue("SuggestMaxItems", value); }
        }

        /// <summary>
        /// Applies to dynamic combo boxes, combo boxes and radio buttons. It also gates
        /// EmptyItemText: while false, that text is hidden and the combo and radio helpers skip it.
        /// </summary>
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(false)]
        [Category("Control Info")]
        public bool EmptyItem
        {
            get { return base.GetPropertyValue<bool>("EmptyItem"); }
            set { SetPropertyValue("EmptyItem", value); }
        }

        /// <summary>
        /// GetDefaultValue supplies the default, which depends on whether the parent is a filter
        /// node.
        /// </summary>
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string EmptyItemText
        {
            get { return base.GetPropertyValue<string>("EmptyItemText"); }
            set { SetPropertyValue("EmptyItemText", value); }
        }

        /// <summary>
        /// Shown only for check boxes and radio buttons, though the combo box helper also writes it
        /// when it is set.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public string ControlTitle
        {
            get { return base.GetPropertyValue<string>("ControlTitle"); }
            set { SetPropertyValue("ControlTitle", value); }
        }

        /// <summary>
        /// For check boxes, IsValid rejects a null or empty string; for other control types any
        /// value passes.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeValidResolver("ControlType")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition]
        public string CheckedValue
        {
            get { return base.GetPropertyValue<string>("CheckedValue"); }
            set { SetPropertyValue("CheckedValue", value); }
        }

        [Category("Control Info")]
        [BaseDesignerNodeValidResolver("ControlType")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition]
        public string UncheckValue
        {
            get { return base.GetPropertyValue<string>("UncheckValue"); }
            set { SetPropertyValue("UncheckValue", value); }
        }

        /// <summary>
        /// Written as its integer enum value under ControlDirection by the radio button helper.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(SDTITEM.RadioDirection_Enum.Horizontal)]
        public ATT.RadioDirection_Enum RadioDirection
        {
            get { return base.GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
            set { SetPropertyValue("RadioDirection", value); }
        }

        /// <summary>
        /// Its Data text becomes ControlWhere. The edit helper skips it when that text is blank
        /// after trimming; the dynamic combo helper does not.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        public ConditionType Conditions
        {
            get { return base.GetPropertyValue<ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }

        /// <summary>
        /// Visible under the same rules as Conditions; its Data text is written as
        /// ControlRestrictedBy.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        public ParseAttributesList InstantiatedAttributes
        {
            get { return base.GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
            set { SetPropertyValue("InstantiatedAttributes", value); }
        }

        /// <summary>
        /// Holds the fixed item list for combo boxes and radio buttons. The helpers turn it into a
        /// string through its TypeDescriptor converter.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public CT_GXTXVAL_type Values
        {
            get { return base.GetPropertyValue<CT_GXTXVAL_type>("Values"); }
            set { SetPropertyValue("Values", value); }
        }

        #endregion

        #region Node Events

        /// <summary>
        /// Supplies defaults for four property names and throws for any other. Each handled branch
        /// returns true, and may set value to null when no default can be derived. The DataProvider
        /// reference is read from the supplied bag, not from this node's DataProvider property.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "ItemValues")
            {
                if (this.Parent is VariableNode)
                {
                    VariableNode variableNode = this.Parent as VariableNode;
                    // Only an attribute-based variable yields a default; the new reference points
                    // at the same object key as the variable's BasedOn.
                    if (variableNode.BasedOn != null && variableNode.BasedOn.BasedOn == BasedOnType.Attribute)
                    {
                        value = new BasedOnReference(variableNode.BasedOn.ObjKey);
                        return true;
                    }
                }
                // Either the parent is not a variable, or the variable is not attribute-based, so
                // there is no default.
                value = null;
            }
            else if (propertyName == "DataProviderItemValues")
            {
                DataProvider dataProvider = this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                value = null;
                // A variable parent with no BasedOn is skipped because GetDataType reads the type
                // through that reference. Other non-attribute parents reach GetDataType and throw.
                // Example: a VARCHAR attribute parent makes the first VARCHAR leaf of the output
                // SDT the default.
                if (dataProvider != null && !(this.Parent is VariableNode && ((VariableNode)this.Parent).BasedOn == null))
                {
                    value = GetFirstSDTItemByType(dataProvider, GetDataType(this.Parent as BaseDesignerNode));
                }
            }
            else if (propertyName == "DataProviderItemDescriptions")
            {
                DataProvider dataProvider = this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                value = null;
                if (dataProvider != null)
                {
                    // Descriptions are matched as VARCHAR fields whatever the parent is, so no
                    // parent type lookup happens on this path.
                    value = GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);
                }
            }
            else if (propertyName == "EmptyItemText")
            {
                // A filter parent gets GX_AllItems and every other parent gets GX_EmptyItemText;
                // both are returned as literal strings.
                if (this.Parent is FilterNode)
                {
                    value = "GX_AllItems";
                }
                else
                {
                    value = "GX_EmptyItemText";
                }
            }
            else
            {
                // Reached when a property names this method as its default resolver without a
                // branch here. The message carries the property name and the node path.
                throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            // Every branch that does not throw reports success, even when value was left null.
            return true;
        }

        /// <summary>
        /// Decides visibility from values in the given bag, never from this node's own properties.
        /// Names not handled in the switch throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "InstantiatedAttributes":
                case "Conditions":
                    // controlType is declared in this switch section, but C# scopes it to the
                    // whole switch. Later sections reuse it after assigning it themselves.
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // Dynamic combo boxes always show these; Edit controls show them only with
                    // suggest on or description input. For example, Edit with Suggest No and
                    // InputType Descriptions returns true.
                    if (controlType == ControlType_Enum.DynamicComboBox)
                    {
                        return true;
                    }
                    if (controlType == ControlType_Enum.Edit)
                    {
                        if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No)
                        {
                            return true;
                        }
                        return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
                    }
                    return false;
                case "DataSourceFrom":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.DynamicComboBox;
                // These four follow one rule: a dynamic combo box reading from a data provider.
                case "DataProvider":
                case "Parameters":
                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlType == ControlType_Enum.DynamicComboBox)
                    {
                        return propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider;
                    }
                    return false;
                // For a dynamic combo box, the attribute pair is shown exactly when the data
                // provider fields are hidden.
                case "ItemValues":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlType == ControlType_Enum.Edit)
                    {
                        if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No)
                        {
                            return true;
                        }
                        return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
                    }
                    if (controlType == ControlType_Enum.DynamicComboBox)
                    {
                        return propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider;
                    }
                    return false;
                // Unlike ItemValues, suggest alone does not show descriptions on an Edit control;
                // only InputType Descriptions does.
                case "ItemDescriptions":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlType == ControlType_Enum.Edit)
                    {
                        return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
                    }
                    if (controlType == ControlType_Enum.DynamicComboBox)
                    {
                        return propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider;
                    }
                    return false;
                case "SortDescriptions":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlType == ControlType_Enum.DynamicComboBox)
                    {
                        return true;
                    }
                    if (controlType == ControlType_Enum.Edit)
                    {
                        return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No;
                    }
                    return false;
                // These suggest tuning settings show only on Edit controls with suggest on.
                case "FilterOperator":
                case "CaseSensitive":
                case "SuggestMaxItems":
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit)
                    {
                        return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No;
                    }
                    return false;
                case "Suggest":
                case "InputType":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
                // EmptyItemText below adds the EmptyItem check on top of this same control-type
                // list.
                case "EmptyItem":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
                case "EmptyItemText":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
                    {
                        return false;
                    }
                    return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
                // The title is shown for check boxes and radio buttons, not combo boxes.
                case "ControlTitle":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.CheckBox || controlType == ControlType_Enum.RadioButton;
                case "RadioDirection":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                case "UncheckValue":
                case "CheckedValue":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
                case "Values":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
            }
            // Unknown names raise an error rather than defaulting to hidden, so each property with
            // a visible resolver needs a case here.
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Answers whether value is acceptable for propertyName given the other settings in the
        /// bag. A property that does not apply to the current control type always passes, and
        /// unknown names throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                // For check boxes both values must be non-empty strings. A non-string value counts
                // as empty because the as cast yields null.
                case "CheckedValue":
                case "UncheckValue":
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox)
                    {
                        return !string.IsNullOrEmpty(value as string);
                    }
                    return true;
                // Both control type and data source are read up front; dataSourceFrom only matters
                // in the dynamic combo box test.
                case "ItemValues":
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    if (controlType == ControlType_Enum.Edit)
                    {
                        if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No ||
                            propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                        {
                            return value != null;
                        }
                        return true;
                    }
                    // Example: DynamicComboBox with DataSourceFrom Attributes and no ItemValues
                    // returns false; the same control with DataProvider returns true.
                    if (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
                    {
                        return value != null;
                    }
                    return true;
                // Mirrors ItemValues, except that on Edit controls only description input makes a
                // value required.
                case "ItemDescriptions":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    if (controlType == ControlType_Enum.Edit)
                    {
                        if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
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
                // A null field name is accepted. Otherwise the name must resolve in the data
                // provider's output SDT. A DataProvider reference that does not resolve also
                // passes, because the helper treats a null provider as valid.
                case "DataProviderItemValues":
                    if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider && value != null)
                    {
                        return this.SDTDataProviderContainsItem(this.KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
                    }
                    return true;
                // Same check as DataProviderItemValues; a name found through the SDT root passes
                // whatever that item's type is.
                case "DataProviderItemDescriptions":
                    if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider && value != null)
                    {
                        return this.SDTDataProviderContainsItem(this.KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
                    }
                    return true;
            }
            // This uses a different message from the other resolvers and omits the node path.
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
        }

        /// <summary>
        /// Looks up value by its string form through the root of the provider's OutputSDT. Returns
        /// true when the provider is null, so an unset or unresolvable reference does not fail
        /// validation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
            {
                return true;
            }
            // A non-null result from GetItem means the named item exists, giving true.
            return (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT)
                .SDTStructure.Root.GetItem(value.ToString()) != null;
        }

        /// <summary>
        /// Turns a stored reference into the DataProvider object in the current model. A null
        /// reference, or one resolving to another kind of object, gives null through the as cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            if (objectReference == null)
            {
                return null;
            }
            return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
        }

        /// <summary>
        /// Returns the name of the first matching item, in the order GetItems yields them from the
        /// output SDT root. Only leaf items whose type equals type qualify, so group items are
        /// never returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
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
            // No leaf item has the requested type, so the default stays null.
            return null;
        }

        /// <summary>
        /// Finds the data type of the node this control info hangs under: an attribute node's
        /// attribute, or the object a variable node is based on. Other nodes throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private eDBType GetDataType(BaseDesignerNode node)
        {
            if (node is AttributeNode)
            {
                return (((AttributeNode)node).Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Type;
            }
            if (node is VariableNode)
            {
                return ((VariableNode)node).BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
            }
            throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
        }

        /// <summary>
        /// Flattens this node's settings into properties for later output. Dictionary.Add throws on
        /// a key already present, so properties must not already hold any key the chosen helper
        /// writes. Each helper adds each of its keys at most once and only adds entries, so the
        /// caller's dictionary receives them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetControlInfoProperties(Dictionary<string, object> properties)
        {
            // ControlType is always added first, as a display name rather than the enum value.
            properties.Add("ControlType", GetControlTypeValue(this.ControlType));
            // Control types outside these five add only the ControlType entry, and its value is
            // then null.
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
        /// Maps each control type to its display name; any other value maps to null.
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
        /// Writes every dynamic combo box setting that is set, whether or not the current
        /// DataSourceFrom makes it visible. InputType, FilterOperator, ControlSortDescription,
        /// AddEmptyItem and EmptyItemText are written unconditionally.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("InputType", (int)this.InputType);
            // Only the two known sources are written, as names; any other DataSourceFrom value
            // leaves the key out.
            if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
            {
                properties.Add("DataSourceFrom", "Attributes");
            }
            else if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
            {
                properties.Add("DataSourceFrom", "DataProvider");
            }
            if (this.DataProvider != null)
            {
                // Stores the object's name, looked up by entity key in the current model, not the
                // reference itself.
                properties.Add("DataProvider", KBObject.Get(this.FormDesignerPart.Model, this.DataProvider.EntityKey).Name);
            }
            if (this.Parameters != null)
            {
                properties.Add("DataProviderParameters", this.Parameters.Data);
            }
            // Unlike the edit helper, this writes ItemValues without checking its BasedOn kind.
            if (this.ItemValues != null)
            {
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
            }
            if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
            {
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
            }
            if (this.DataProviderItemValues != null)
            {
                properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
            }
            if (this.DataProviderItemDescriptions != null)
            {
                properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
            }
            if (this.Conditions != null)
            {
                properties.Add("ControlWhere", this.Conditions.Data);
            }
            if (this.InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            }
            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("AddEmptyItem", this.EmptyItem);
            // EmptyItemText is written even when EmptyItem is false, unlike in the combo box and
            // radio button helpers.
            properties.Add("EmptyItemText", this.EmptyItemText);
        }

        /// <summary>
        /// For a static combo box, writes the title when set and always the empty-item flag. The
        /// flag's text is added only when the flag is on, and the fixed value list as text.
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
            // The TypeDescriptor converter registered for the Values type decides the string
            // format of ControlValues.
            if (Values != null)
            {
                properties.Add("ControlValues",
                    TypeDescriptor.GetConverter(Values)
                    .ConvertToString(Values));
            }
        }

        /// <summary>
        /// Both check values are written even when null; it is IsValid that keeps them non-empty in
        /// the designer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (this.ControlTitle != null)
            {
                properties.Add("ControlTitle", this.ControlTitle);
            }
            properties.Add("ControlCheckValue", this.CheckedValue);
            properties.Add("ControlUnCheckValue", this.UncheckValue);
        }

        /// <summary>
        /// Writes the same title, value list and empty-item entries as the combo box helper, plus
        /// ControlDirection.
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
                properties.Add("ControlValues", TypeDescriptor.GetConverter(Values)
                                                      .ConvertToString(Values));
            }
            properties.Add("ControlDirection", (int)RadioDirection);
            properties.Add("AddEmptyItem", EmptyItem);
            if (EmptyItem)
            {
                properties.Add("EmptyItemText", EmptyItemText);
            }
        }

        /// <summary>
        /// Enum settings are written as their integer values. Attribute references are written by
        /// name, and only when they are attribute-based.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            // Suggest goes out under the key EditAutocomplete.
            properties.Add("EditAutocomplete", (int)Suggest);
            properties.Add("InputType", (int)InputType);
            if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
            {
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey).Name);
            }
            if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
            {
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
            }
            // Whitespace-only conditions count as absent; for example, Data of two spaces adds no
            // ControlWhere.
            if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
            {
                properties.Add("ControlWhere", this.Conditions.Data);
            }
            if (this.InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            }
            // These four are written for every Edit control, even when suggest is off and they are
            // hidden.
            properties.Add("FilterOperator", (int)FilterOperator);
            properties.Add("MaxItems", SuggestMaxItems);
            properties.Add("ControlSortDescription", SortDescriptions);
            properties.Add("CaseSensitive", CaseSensitive);
        }

        /// <summary>
        /// Returns the typed object behind the parent node: an attribute node's attribute, or a
        /// variable node's BasedOn object. Returns null when that reference is unset, and throws
        /// for any other parent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ITypedObject GetTypedObject()
        {
            if (this.Parent is AttributeNode)
            {
                if (((AttributeNode)this.Parent).Attribute != null)
                {
                    // The attribute reference is resolved in the current model; an object that is
                    // not typed gives null.
                    return ((AttributeNode)this.Parent).Attribute.GetKBObject(this.FormDesignerPart.Model) as ITypedObject;
                }
            }
            else if (this.Parent is VariableNode)
            {
                if (((VariableNode)this.Parent).BasedOn != null)
                {
                    // The variable's BasedOn object is fetched by its key from the current model.
                    return KBObject.Get(this.FormDesignerPart.Model, ((VariableNode)this.Parent).BasedOn.ObjKey) as ITypedObject;
                }
            }
            else
            {
                throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
            }
            return null;
        }

        /// <summary>
        /// Returns a fixed help page identifier for this node type, overriding the base node's
        /// value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 20028;
        }
        #endregion

    }
}
