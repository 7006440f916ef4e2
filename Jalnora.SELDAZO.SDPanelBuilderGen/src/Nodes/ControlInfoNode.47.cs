/*
 * Backs the Control Info node of a panel designer, a set of designer properties that describe how
 * a variable or attribute is shown as an input control: edit, check box, combo box, dynamic combo
 * box or radio button. Each property is stored through GetPropertyValue and SetPropertyValue under
 * its own name. The resolver methods GetDefaultValue, IsVisibleProperty and IsValid answer per
 * property name by reading ControlType, Suggest, InputType, DataSourceFrom and EmptyItem from the
 * property bag passed in. Object lookups go through the model reached from FormDesignerPart, and
 * the parent node (VariableNode, AttributeNode or FilterNode) steers defaults and type lookups.
 * SetControlInfoProperties flattens the settings into a string-keyed dictionary, and ControlType
 * decides which keys it writes.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Genexus.Common;
    using Jalnora.Genexus.Common.CustomTypes;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.Genexus.Common.Parts.SDT;
    using Jalnora.Genexus.Common.Properties.ATT;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
    using LanviRa.Resources;
    using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), ImageProperties = "ControlType", InternalNameVisible = false)]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
    {
        /// <summary>
        /// Most other properties depend on this one: IsVisibleProperty, IsValid and
        /// SetControlInfoProperties all branch on it before anything else.
        /// </summary>
        [Category("Control Info")]
        [Description("")]
        [NodePropertyDefinition]
        public ControlType_Enum ControlType
        {
            get { return this.GetPropertyValue<ControlType_Enum>("ControlType"); }
            set { this.SetPropertyValue("ControlType", value); }
        }

        /// <summary>
        /// Shown only for Edit controls. Any value other than NoAutomaticSearch makes
        /// FilterOperator, SuggestMaxItems, CaseSensitive and SortDescriptions visible, and makes
        /// ItemValues visible and non-null in IsValid.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition]
        [DefaultValue(Suggest_Enum.NoAutomaticSearch)]
        public Suggest_Enum Suggest
        {
            get { return this.GetPropertyValue<Suggest_Enum>("Suggest"); }
            set { this.SetPropertyValue("Suggest", value); }
        }

        /// <summary>
        /// Shown only for Edit controls. The Descriptions value makes both ItemValues and
        /// ItemDescriptions visible and required. It is written as its integer value for Edit and
        /// dynamic combo box controls.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public InputType_Enum InputType
        {
            get { return this.GetPropertyValue<InputType_Enum>("InputType"); }
            set { this.SetPropertyValue("InputType", value); }
        }

        /// <summary>
        /// Shown only for DynamicComboBox. The DataProvider value shows DataProvider, Parameters
        /// and the two DataProviderItem properties and hides ItemValues and ItemDescriptions; any
        /// other value does the reverse.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition]
        [DefaultValue(DataSourceFrom_Enum.Attributes)]
        public DataSourceFrom_Enum DataSourceFrom
        {
            get { return this.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom"); }
            set { this.SetPropertyValue("DataSourceFrom", value); }
        }

        /// <summary>
        /// Visible only for a dynamic combo box fed from a data provider. GetDefaultValue and
        /// IsValid resolve this reference in the model and follow its OutputSDT reference to find
        /// item names.
        /// </summary>
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        public KBObjectReference DataProvider
        {
            get { return this.GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { this.SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// Visible under the same rule as DataProvider; its Data text is written out as
        /// DataProviderParameters.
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
        /// The default comes from the parent: a VariableNode based on AttributesVariables supplies
        /// a reference to the same object, and any other parent gives null. Worked case for Edit:
        /// with Suggest NoAutomaticSearch and InputType other than Descriptions, null is valid;
        /// switching Suggest to any other value makes null invalid.
        /// </summary>
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [NodePropertyDefinition]
        public BasedOnReference ItemValues
        {
            get { return this.GetPropertyValue<BasedOnReference>("ItemValues"); }
            set { this.SetPropertyValue("ItemValues", value); }
        }

        /// <summary>
        /// Must be non-null for Edit with InputType Descriptions, and for a dynamic combo box whose
        /// source is not DataProvider. It is written out only when the reference is based on
        /// AttributesVariables.
        /// </summary>
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [NodePropertyDefinition]
        public BasedOnReference ItemDescriptions
        {
            get { return this.GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
            set { this.SetPropertyValue("ItemDescriptions", value); }
        }

        /// <summary>
        /// Holds the name of an item in the data provider's output SDT. The default is the first
        /// leaf item whose type matches the parent's data type. A non-null value is valid only if
        /// the output SDT root finds an item by that name.
        /// </summary>
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Description("ItemValues")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [NodePropertyDefinition]
        public string DataProviderItemValues
        {
            get { return this.GetPropertyValue<string>("DataProviderItemValues"); }
            set { this.SetPropertyValue("DataProviderItemValues", value); }
        }

        /// <summary>
        /// Works like DataProviderItemValues, but its default is the first leaf item of CHARACTER
        /// type, whatever the parent's type is.
        /// </summary>
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Description("ItemDescriptions")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [NodePropertyDefinition]
        public string DataProviderItemDescriptions
        {
            get { return this.GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { this.SetPropertyValue("DataProviderItemDescriptions", value); }
        }

        /// <summary>
        /// Defaults to true. It is visible for dynamic combo boxes and for Edit with suggest on,
        /// and is written as ControlSortDescription for both.
        /// </summary>
        [Category("Control Info")]
        [DefaultValue(true)]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [NodePropertyDefinition]
        public bool SortDescriptions
        {
            get { return this.GetPropertyValue<bool>("SortDescriptions"); }
            set { this.SetPropertyValue("SortDescriptions", value); }
        }

        /// <summary>
        /// Visible only for Edit with suggest on, yet SetDynamicComboBoxControlInfo also writes it
        /// as an integer.
        /// </summary>
        [Category("Control Info")]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [NodePropertyDefinition]
        public FilterOperator_Enum FilterOperator
        {
            get { return this.GetPropertyValue<FilterOperator_Enum>("FilterOperator"); }
            set { this.SetPropertyValue("FilterOperator", value); }
        }

        [Category("Control Info")]
        [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [NodePropertyDefinition]
        public bool CaseSensitive
        {
            get { return this.GetPropertyValue<bool>("CaseSensitive"); }
            set { this.SetPropertyValue("CaseSensitive", value); }
        }

        /// <summary>
        /// Defaults to 5 and is written under MaxItems for Edit controls only.
        /// </summary>
        [Category("Control Info")]
        [DefaultValue(5)]
        [DescriptionHelper("Maximum number of records used in suggest")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [NodePropertyDefinition]
        public int SuggestMaxItems
        {
            get { return this.GetPropertyValue<int>("SuggestMaxItems"); }
            set { this.SetPropertyValue("SuggestMaxItems", value); }
        }

        /// <summary>
        /// Applies to dynamic combo, combo and radio button controls. For combo and radio controls
        /// the EmptyItemText key is written only when this is true.
        /// </summary>
        [Category("Control Info")]
        [DefaultValue(false)]
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition]
        public bool EmptyItem
        {
            get { return this.GetPropertyValue<bool>("EmptyItem"); }
            set { this.SetPropertyValue("EmptyItem", value); }
        }

        /// <summary>
        /// The default depends only on the parent: a FilterNode parent gets GX_AllItems and any
        /// other parent gets GX_EmptyItemText.
        /// </summary>
        [Category("Control Info")]
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        [NodePropertyDefinition]
        public string EmptyItemText
        {
            get { return this.GetPropertyValue<string>("EmptyItemText"); }
            set { this.SetPropertyValue("EmptyItemText", value); }
        }

        /// <summary>
        /// Shown for check boxes and radio buttons. It is also written for combo boxes, in each
        /// case only when it is not null.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition]
        public string ControlTitle
        {
            get { return this.GetPropertyValue<string>("ControlTitle"); }
            set { this.SetPropertyValue("ControlTitle", value); }
        }

        /// <summary>
        /// For a check box the value must be a non-empty string. It is written as ControlCheckValue
        /// even when null.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeValidResolver("ControlType")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition]
        public string CheckedValue
        {
            get { return this.GetPropertyValue<string>("CheckedValue"); }
            set { this.SetPropertyValue("CheckedValue", value); }
        }

        [Category("Control Info")]
        [BaseDesignerNodeValidResolver("ControlType")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition]
        public string UncheckValue
        {
            get { return this.GetPropertyValue<string>("UncheckValue"); }
            set { this.SetPropertyValue("UncheckValue", value); }
        }

        /// <summary>
        /// Defaults to Vertical and is written as its integer value under ControlDirection.
        /// </summary>
        [Category("Control Info")]
        [DefaultValue(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Vertical)]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition]
        public RadioDirection_Enum RadioDirection
        {
            get { return this.GetPropertyValue<RadioDirection_Enum>("RadioDirection"); }
            set { this.SetPropertyValue("RadioDirection", value); }
        }

        /// <summary>
        /// Visible for dynamic combo boxes, and for Edit when suggest is on or InputType is
        /// Descriptions. Its Data text is written as ControlWhere.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        [NodePropertyDefinition]
        public ConditionType Conditions
        {
            get { return this.GetPropertyValue<ConditionType>("Conditions"); }
            set { this.SetPropertyValue("Conditions", value); }
        }

        /// <summary>
        /// Shares its visibility rule with Conditions; its Data text is written as
        /// ControlRestrictedBy.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        [NodePropertyDefinition]
        public ParseAttributesList InstantiatedAttributes
        {
            get { return this.GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
            set { this.SetPropertyValue("InstantiatedAttributes", value); }
        }

        /// <summary>
        /// Fixed item list for combo boxes and radio buttons. When written out, its TypeDescriptor
        /// converter turns the whole list into one string.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition]
        public CT_GXTXVAL_type Values
        {
            get { return this.GetPropertyValue<CT_GXTXVAL_type>("Values"); }
            set { this.SetPropertyValue("Values", value); }
        }

        /// <summary>
        /// Returns the default for the four properties that declare a default resolver. It returns
        /// true in every handled case, and the value may be null. Any other name throws
        /// SDPanelDesignerException with that name and this node's Path. DataProvider is read from
        /// the passed bag, not from this node's own property.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ItemValues":
                    // Only a VariableNode parent based on AttributesVariables yields a default
                    // here. An attribute parent, or a variable based on anything else, falls
                    // through to null.
                    if (this.Parent is VariableNode)
                    {
                        VariableNode vNode = this.Parent as VariableNode;
                        if (vNode.BasedOn != null && vNode.BasedOn.BasedOn == BasedOnType.AttributesVariables)
                        {
                            value = new BasedOnReference(vNode.BasedOn.ObjKey);
                            return true;
                        }
                    }

                    value = null;
                    return true;
                case "DataProviderItemValues":
                    // A missing reference, or one that does not resolve to a DataProvider, leaves
                    // the default at null.
                    DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    value = null;

                    if (dataProvider != null)
                    {
                        // The wanted type comes from the parent node; for example, a CHARACTER
                        // attribute picks the first CHARACTER leaf item. A parent that is neither
                        // an AttributeNode nor a VariableNode makes GetDataType throw.
                        value = this.GetFirstSDTItemByType(dataProvider, this.GetDataType((BaseDesignerNode)this.Parent));
                    }

                    return true;
                case "DataProviderItemDescriptions":
                    dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    value = null;

                    if (dataProvider != null)
                    {
                        value = this.GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
                    }

                    return true;
                case "EmptyItemText":
                    // EmptyItem itself is not consulted; only the parent type chooses the text.
                    if (this.Parent is FilterNode)
                    {
                        value = "GX_AllItems";
                    }
                    else
                    {
                        value = "GX_EmptyItemText";
                    }

                    return true;
            }

            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Decides visibility per property from ControlType and, where needed, Suggest, InputType,
        /// DataSourceFrom and EmptyItem from the bag. Example: Edit with Suggest NoAutomaticSearch
        /// and InputType Descriptions shows Suggest, InputType, ItemValues, ItemDescriptions,
        /// Conditions and InstantiatedAttributes, but hides FilterOperator, SuggestMaxItems,
        /// CaseSensitive and SortDescriptions. A name with no case, including ControlType itself,
        /// throws.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Suggest":
                case "InputType":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
                case "DataSourceFrom":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox;
                case "Conditions":
                case "InstantiatedAttributes":
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // Suggest and InputType only matter for Edit. For a dynamic combo box these
                    // two properties are visible whatever the data source.
                    return controlType == ControlType_Enum.DynamicComboBox ||
                           (controlType == ControlType_Enum.Edit && (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NoAutomaticSearch || propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions));
                case "ItemValues":
                    DataSourceFrom_Enum dataSource = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // For a dynamic combo box this turns off once DataSourceFrom is DataProvider,
                    // where DataProviderItemValues is shown instead.
                    return (controlType == ControlType_Enum.Edit && (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NoAutomaticSearch || propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)) ||
                           (controlType == ControlType_Enum.DynamicComboBox && dataSource != DataSourceFrom_Enum.DataProvider);
                case "ItemDescriptions":
                    dataSource = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // Unlike ItemValues, suggest alone does not show this on an Edit; only
                    // InputType Descriptions does.
                    return (controlType == ControlType_Enum.Edit && propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions) ||
                           (controlType == ControlType_Enum.DynamicComboBox && dataSource != DataSourceFrom_Enum.DataProvider);
                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                case "Parameters":
                case "DataProvider":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    dataSource = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                    // All four data-provider properties share one rule: a dynamic combo box with
                    // DataProvider as its source.
                    return controlType == ControlType_Enum.DynamicComboBox && dataSource == DataSourceFrom_Enum.DataProvider;
                case "CheckedValue":
                case "UncheckValue":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
                case "RadioDirection":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                case "EmptyItem":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
                case "Values":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
                case "SortDescriptions":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox ||
                           (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit && propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NoAutomaticSearch);
                case "FilterOperator":
                case "SuggestMaxItems":
                case "CaseSensitive":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit && propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NoAutomaticSearch;
                case "ControlTitle":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox ||
                           propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                case "EmptyItemText":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // Needs both EmptyItem set and one of the three list-style control types.
                    return propertyBag.GetPropertyValue<bool>("EmptyItem") &&
                           (controlType == ControlType_Enum.DynamicComboBox ||
                            controlType == ControlType_Enum.ComboBox ||
                            controlType == ControlType_Enum.RadioButton);
            }

            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Checks a candidate value against the other settings in the bag. A property counts as
        /// valid whenever it does not apply, so only an applicable value that is missing or
        /// unmatched fails. Names outside the six handled cases throw SDPanelDesignerException.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "ItemValues":
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    DataSourceFrom_Enum dataSource = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                    if (controlType == ControlType_Enum.Edit)
                    {
                        // For Edit, null passes only when suggest is off and InputType is not
                        // Descriptions. For example, any Suggest other than NoAutomaticSearch
                        // together with a null value fails.
                        return (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") == Suggest_Enum.NoAutomaticSearch && propertyBag.GetPropertyValue<InputType_Enum>("InputType") != InputType_Enum.Descriptions) || value != null;
                    }

                    // Any control other than Edit or DynamicComboBox, and a combo fed by a data
                    // provider, accepts null.
                    return controlType != ControlType_Enum.DynamicComboBox || dataSource == DataSourceFrom_Enum.DataProvider || value != null;
                case "ItemDescriptions":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    dataSource = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                    if (controlType == ControlType_Enum.Edit)
                    {
                        return propertyBag.GetPropertyValue<InputType_Enum>("InputType") != InputType_Enum.Descriptions || value != null;
                    }

                    return controlType != ControlType_Enum.DynamicComboBox || dataSource == DataSourceFrom_Enum.DataProvider || value != null;
                case "DataProviderItemValues":
                    dataSource = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                    // A null value or a source other than DataProvider passes without a lookup.
                    // Otherwise the value's text must name an item at the output SDT root.
                    return dataSource != DataSourceFrom_Enum.DataProvider || value == null ||
                           this.SDTDataProviderContainsItem(this.KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
                case "DataProviderItemDescriptions":
                    dataSource = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                    return dataSource != DataSourceFrom_Enum.DataProvider || value == null ||
                           this.SDTDataProviderContainsItem(this.KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
                case "CheckedValue":
                case "UncheckValue":
                    // The as cast turns a non-string value into null, which fails for a check box
                    // just as an empty string does.
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") != ControlType_Enum.CheckBox || !string.IsNullOrEmpty(value as string);
            }

            throw new SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
        }

        /// <summary>
        /// Resolves the provider's OutputSDT reference in the model and asks the SDT root for an
        /// item named by value.ToString(). A null provider counts as a match; that includes a
        /// reference that did not resolve to a DataProvider.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
            {
                return true;
            }

            return ((dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) as SDT).SDTStructure.Root.GetItem(value.ToString()) != null);
        }

        /// <summary>
        /// A null reference gives null. Otherwise the reference is resolved in FormDesignerPart's
        /// model, and the as cast yields null when the object is not a DataProvider.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            if (objectReference == null)
            {
                return null;
            }

            return objectReference.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) as DataProvider;
        }

        /// <summary>
        /// Walks the items the output SDT root yields, in order, and returns the Name of the first
        /// leaf item whose type matches. The result is therefore a name string, not the item
        /// itself. Items that are not leaves are skipped, and with no match the result is null.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
        private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
        {
            foreach (SDTItem sdtItem in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
            {
                if (sdtItem.Type == type && sdtItem.IsLeafItem)
                {
                    return sdtItem.Name;
                }
            }

            return null;
        }

        /// <summary>
        /// An attribute parent gives its attribute's type, and a variable parent gives the type of
        /// whatever its BasedOn resolves to. Any other node throws with
        /// PELRETECErrorInGetNodeDataType.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
        private eDBType GetDataType(BaseDesignerNode node)
        {
            if (node is AttributeNode)
            {
                return (((node as AttributeNode).Attribute.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) as Attribute).Type);
            }
            else if (node is VariableNode)
            {
                return ((((node as VariableNode).BasedOn.GetTypedObject(((KBObjectPart)this.FormDesignerPart).Model))).Type);
            }

            throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
        }

        /// <summary>
        /// Writes the display text of ControlType first, then only the keys for that control type.
        /// Dictionary.Add throws ArgumentException on a key that already exists, so the dictionary
        /// must not already hold any of these keys. A ControlType outside the five handled values
        /// leaves only ControlType, with a null value.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
        internal void SetControlInfoProperties(Dictionary<string, object> properties)
        {
            properties.Add("ControlType", this.GetControlTypeValue(this.ControlType));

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
        /// Maps each handled control type to the spaced display text written under ControlType; any
        /// other value maps to null.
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
        /// Unlike the combo and radio writers, this writes FilterOperator, ControlSortDescription,
        /// AddEmptyItem and EmptyItemText unconditionally, so EmptyItemText is present even when
        /// EmptyItem is false.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("InputType", (int)this.InputType);

            // Only the two named sources are written; any other DataSourceFrom value leaves the
            // key out.
            switch (this.DataSourceFrom)
            {
                case DataSourceFrom_Enum.Attributes:
                    properties.Add("DataSourceFrom", "Attributes");
                    break;

                case DataSourceFrom_Enum.DataProvider:
                    properties.Add("DataSourceFrom", "DataProvider");
                    break;
            }

            if (this.DataProvider != null)
            {
                // The reference holds a key; that key is resolved in the model so the object's
                // Name can be written.
                properties.Add("DataProvider", KBObject.Get(((KBObjectPart)this.FormDesignerPart).Model, this.DataProvider.EntityKey).Name);
            }

            if (this.Parameters != null)
            {
                properties.Add("DataProviderParameters", this.Parameters.Data);
            }

            if (this.ItemValues != null)
            {
                // ItemValues is written whatever its BasedOn kind, while ItemDescriptions below
                // also needs AttributesVariables.
                properties.Add("ControlItemValues", KBObject.Get(((KBObjectPart)this.FormDesignerPart).Model, this.ItemValues.ObjKey).Name);
            }

            if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.AttributesVariables)
            {
                properties.Add("ControlItemDescription", KBObject.Get(((KBObjectPart)this.FormDesignerPart).Model, this.ItemDescriptions.ObjKey).Name);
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
            properties.Add("EmptyItemText", this.EmptyItemText);
        }

        /// <summary>
        /// The EmptyItemText key is written only when EmptyItem is true, next to the AddEmptyItem
        /// flag.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (this.ControlTitle != null)
            {
                properties.Add("ControlTitle", this.ControlTitle);
            }

            properties.Add("AddEmptyItem", this.EmptyItem);

            if (this.EmptyItem)
            {
                properties.Add("EmptyItemText", this.EmptyItemText);
            }

            if (this.Values != null)
            {
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
            }
        }

        /// <summary>
        /// CheckedValue and UncheckValue are written even when null or empty; IsValid is where an
        /// empty value is rejected.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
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
        /// Title and values are written only when set, and the direction is written as the enum's
        /// integer value.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            if (this.ControlTitle != null)
            {
                properties.Add("ControlTitle", this.ControlTitle);
            }

            if (this.Values != null)
            {
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
            }

            properties.Add("ControlDirection", (int)this.RadioDirection);
            properties.Add("AddEmptyItem", this.EmptyItem);

            if (this.EmptyItem)
            {
                properties.Add("EmptyItemText", this.EmptyItemText);
            }
        }

        /// <summary>
        /// Suggest is written as its integer value under EditAutocomplete. Item names are written
        /// only for references based on AttributesVariables.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("EditAutocomplete", (int)this.Suggest);
            properties.Add("InputType", (int)this.InputType);

            if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.AttributesVariables)
            {
                properties.Add("ControlItemValues", KBObject.Get(((KBObjectPart)this.FormDesignerPart).Model, this.ItemValues.ObjKey).Name);
            }

            if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.AttributesVariables)
            {
                properties.Add("ControlItemDescription", KBObject.Get(((KBObjectPart)this.FormDesignerPart).Model, this.ItemDescriptions.ObjKey).Name);
            }

            // Condition text made only of whitespace, such as three spaces, counts as no
            // condition, and the key is left out.
            if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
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
        }

        /// <summary>
        /// Returns the typed object behind the parent: the variable's BasedOn target or the
        /// attribute itself. It returns null when that reference is missing or resolves to
        /// something that is not an ITypedObject. Any other kind of parent throws.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public ITypedObject GetTypedObject()
        {
            if (this.Parent is VariableNode)
            {
                VariableNode variableNode = this.Parent as VariableNode;
                if (variableNode.BasedOn == null)
                {
                    return null;
                }

                return KBObject.Get(((KBObjectPart)this.FormDesignerPart).Model, variableNode.BasedOn.ObjKey) as ITypedObject;
            }

            if (this.Parent is AttributeNode)
            {
                AttributeNode attributeNode = this.Parent as AttributeNode;
                if (attributeNode.Attribute == null)
                {
                    return null;
                }

                return attributeNode.Attribute.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) as ITypedObject;
            }

            throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
        }

        /// <summary>
        /// Returns the same fixed help page id for every instance of this node.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "This method will return DIFFERENT help pages for each node.")]
        public override int GetHelpPageId()
        {
            return 20028;
        }
    }
}
