/*
 * Describes a designer node for the input control that shows a variable or attribute: which kind
 * of control it is, and the settings that go with that kind. Each setting is kept in the node's
 * property bag under a string key. The designer calls GetDefaultValue, IsVisibleProperty and
 * IsValid with those keys to fill, show or hide, and check the settings, and each of them reads
 * ControlType first. When the node is exported, SetControlInfoProperties copies only the settings
 * of the current control type into a name/value dictionary. The parent node (attribute, variable
 * or filter) and a referenced data provider's output SDT supply defaults and type information.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Forms;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible= false, ImageProperties = "ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
    {
        #region Node Properties

        /// <summary>
        /// ControlType drives almost everything here. IsVisibleProperty, IsValid and
        /// SetControlInfoProperties all branch on it, so a new enum member needs handling in each.
        /// SetControlInfoProperties has no default case, so an unhandled type exports only a
        /// "ControlType" entry, and GetControlTypeValue gives null for it.
        /// </summary>
        [Category("Control Info")]
        [Description("")]
        [NodePropertyDefinition()]
        public ControlType_Enum ControlType
        {
            // Each getter and setter reads or writes the property bag under a key equal to the
            // property name. The resolver methods below look up the same literal strings, so
            // renaming a property means changing every matching key string.
            get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
            set { this.SetPropertyValue("ControlType", value); }
        }

        #region Text Specific Properties
        /// <summary>
        /// Shown only for Edit controls. Any value other than None makes ItemValues, Conditions,
        /// InstantiatedAttributes and the suggest tuning properties visible, and makes ItemValues
        /// required.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition()]
        [DefaultValue(Genexus.Common.Properties.ATT.Suggest_Enum.None)]
        public Genexus.Common.Properties.ATT.Suggest_Enum Suggest
        {
            get { return GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest"); }
            set { this.SetPropertyValue("Suggest", value); }
        }
        
        /// <summary>
        /// Shown only for Edit controls, where EditWithSuggest makes both ItemValues and
        /// ItemDescriptions visible and required. SetDynamicComboBoxControlInfo also exports it as
        /// an integer, even though it is hidden for that type.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition()]
        public Genexus.Common.Properties.ATT.InputType_Enum InputType
        {
            get { return GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType"); }
            set { this.SetPropertyValue("InputType", value); }
        }

        /// <summary>
        /// Shown only for dynamic combo boxes. Choosing DataProvider swaps the attribute-based
        /// ItemValues and ItemDescriptions for the string-valued DataProviderItemValues and
        /// DataProviderItemDescriptions.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition()]
        [DefaultValue(Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)]
        public Genexus.Common.Properties.ATT.DataSourceFrom_Enum DataSourceFrom
        {
            get { return GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
            set { this.SetPropertyValue("DataSourceFrom", value); }
        }

        /// <summary>
        /// Visible only for a dynamic combo box whose DataSourceFrom is DataProvider. The stored
        /// reference goes through KBObjectReferenceToDataProvider when the DataProvider* item names
        /// get their defaults or are checked.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { this.SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// Has the same visibility rule as DataProvider. When it is not null, its Data text is
        /// exported under "DataProviderParameters".
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        [NodePropertyDefinition()]
        public ObjectParametersType Parameters
        {
            get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
            set { this.SetPropertyValue("Parameters", value); }
        }        
                
        /// <summary>
        /// When visible it must be non-null, as IsValid enforces. Its default comes from the parent
        /// variable's BasedOn in GetDefaultValue. It is exported as the referenced object's name,
        /// not as the reference itself.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition()]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public BasedOnReference ItemValues
        {
            get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
            set { this.SetPropertyValue("ItemValues", value); }
        }
        
        /// <summary>
        /// For an Edit it appears and is required only with InputType EditWithSuggest. A non-None
        /// Suggest alone does not bring it up. It is exported only when its BasedOn is an
        /// attribute.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        [NodePropertyDefinition()]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public BasedOnReference ItemDescriptions
        {
            get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
            set { this.SetPropertyValue("ItemDescriptions", value); }
        }
    
        /// <summary>
        /// Holds the name of a leaf item in the data provider's output SDT. The default picks the
        /// first leaf whose data type equals the parent's type. Validation requires the name to
        /// exist on the SDT root.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [Description("ItemValues")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public string DataProviderItemValues
        {
            get { return GetPropertyValue<string>("DataProviderItemValues"); }
            set { this.SetPropertyValue("DataProviderItemValues", value); }
        }
    
        /// <summary>
        /// Same rules as DataProviderItemValues, except the default is the first VARCHAR leaf
        /// instead of a type that matches the parent.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [Description("ItemDescriptions")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public string DataProviderItemDescriptions
        {
            get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { this.SetPropertyValue("DataProviderItemDescriptions", value); }
        }
        
        /// <summary>
        /// Visible for every dynamic combo box, and for an Edit whose Suggest is not None. It is
        /// exported as "ControlSortDescription" by both the edit and dynamic combo paths.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public bool SortDescriptions
        {
            get { return GetPropertyValue<bool>("SortDescriptions"); }
            set { this.SetPropertyValue("SortDescriptions", value); }
        }
        
        /// <summary>
        /// Visible only for an Edit with Suggest other than None. It is still exported as an
        /// integer by the dynamic combo path as well as the edit path.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [NodePropertyDefinition()]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        public Genexus.Common.Properties.ATT.FilterOperator_Enum FilterOperator
        {
            get { return GetPropertyValue<Genexus.Common.Properties.ATT.FilterOperator_Enum>("FilterOperator"); }
            set { this.SetPropertyValue("FilterOperator", value); }
        }

        /// <summary>
        /// Visible only for an Edit with suggest enabled, and exported only by SetEditControlInfo.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [NodePropertyDefinition()]
        [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        public bool CaseSensitive
        {
            get { return GetPropertyValue<bool>("CaseSensitive"); }
            set { this.SetPropertyValue("CaseSensitive", value); }
        
        }
        
        /// <summary>
        /// Visible only for an Edit with suggest enabled. It is exported as "MaxItems" by
        /// SetEditControlInfo alone, with the declared default of 5.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [NodePropertyDefinition()]
        [DefaultValue(5)]
        [DescriptionHelper("Maximum number of records used in suggest")]
        public int SuggestMaxItems
        {
            get { return GetPropertyValue<int>("SuggestMaxItems"); }
            set { this.SetPropertyValue("SuggestMaxItems", value); }

        }

        /// <summary>
        /// Visible for ComboBox, RadioButton and DynamicComboBox. It also gates whether
        /// EmptyItemText is shown and, for combo and radio, whether it is exported.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition()]
        [DefaultValue(false)]
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        public bool EmptyItem
        {
            get { return GetPropertyValue<bool>("EmptyItem"); }
            set { this.SetPropertyValue("EmptyItem", value); }
        }

        /// <summary>
        /// Its default depends on the parent node type; see GetDefaultValue. It is visible only
        /// when EmptyItem is true and the control type is one that shows EmptyItem.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        public string EmptyItemText
        {
            get { return GetPropertyValue<string>("EmptyItemText"); }
            set { this.SetPropertyValue("EmptyItemText", value); }
        }
        #endregion

        #region Generic Properties
        /// <summary>
        /// Visible only for CheckBox and RadioButton. SetComboBoxControlInfo still exports it when
        /// it is not null.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition()]
        public string ControlTitle
        {
            get { return GetPropertyValue<string>("ControlTitle"); }
            set { this.SetPropertyValue("ControlTitle", value); }
        }
        #endregion

        #region Check Boxes Specific Properties

        /// <summary>
        /// For a CheckBox, IsValid rejects a null or empty string here and in UncheckValue. For
        /// other control types any value passes.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        [NodePropertyDefinition()]
        public string CheckedValue
        {
            get { return GetPropertyValue<string>("CheckedValue"); }
            set { this.SetPropertyValue("CheckedValue", value); }
        }

        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        [NodePropertyDefinition()]
        public string UncheckValue
        {
            get { return GetPropertyValue<string>("UncheckValue"); }
            set { this.SetPropertyValue("UncheckValue", value); }
        }
        #endregion

        #region Radio Buttons Specific Properties

        /// <summary>
        /// Visible only for radio buttons, and exported as the integer of the enum value under
        /// "ControlDirection".
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition()]
        [DefaultValue(Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Vertical)]
        public Genexus.Common.Properties.ATT.RadioDirection_Enum RadioDirection
        {
            get { return GetPropertyValue<Genexus.Common.Properties.ATT.RadioDirection_Enum>("RadioDirection"); }
            set { this.SetPropertyValue("RadioDirection", value); }
        }
        #endregion

        #region Dynamic Combo Specific Properties

        /// <summary>
        /// Exported under "ControlWhere". The edit path skips text that is empty after trimming,
        /// while the dynamic combo path writes Data whenever the object is not null.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        [NodePropertyDefinition()]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { this.SetPropertyValue("Conditions", value); }
        }

        /// <summary>
        /// Has the same visibility rule as Conditions. When not null, its Data is exported under
        /// "ControlRestrictedBy" by both the edit and dynamic combo paths.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        [NodePropertyDefinition()]
        public ParseAttributesList InstantiatedAttributes
        {
            get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
            set { this.SetPropertyValue("InstantiatedAttributes", value); }
        }
        #endregion

        #region Simple Combo Specific Properties

        /// <summary>
        /// Visible for ComboBox and RadioButton. It is exported as one string made by the type
        /// converter that TypeDescriptor finds for the value.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition()]
        public CT_GXTXVAL_type Values
        {
            get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
            set { this.SetPropertyValue("Values", value); }
        }

        #endregion

        #endregion

        #region Event Handlers
        /// <summary>
        /// Handles exactly four property names and returns true with a value that may be null. Any
        /// other name throws, so adding a BaseDesignerNodeDefaultValueResolver attribute to a
        /// property needs a matching branch here.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "ItemValues")
            {
                // A default exists only under a VariableNode parent whose BasedOn points at an
                // attribute. The new reference reuses that attribute's key, so a variable based on
                // attribute A gets ItemValues referring to A. Every other parent yields null.
                if (this.Parent is VariableNode)
                {
                    VariableNode variable = this.Parent as VariableNode;
                    if (variable.BasedOn != null && variable.BasedOn.BasedOn == BasedOnType.Attribute)
                    {
                        value = new BasedOnReference(variable.BasedOn.ObjKey);
                    }
                    else
                    {
                        value = null;
                    }
                }
                else
                    value = null;
                return true;
            }
            else if(propertyName  == "DataProviderItemValues")
            {
                // Reads DataProvider from the bag passed in, not from this node's getter, so the
                // default follows the value held in that bag. A missing or non-data-provider
                // reference leaves the default null.
                DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                value = null;
                if (dataProvider != null)
                    value = this.GetFirstSDTItemByType(dataProvider, GetDataType((BaseDesignerNode)this.Parent));
                return true;
            }
            else if(propertyName  == "DataProviderItemDescriptions")
            {
                DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                value = null;
                if (dataProvider != null)
                    value = this.GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);
                return true;
            }
            else if (propertyName == "EmptyItemText")
            {
                // Under a FilterNode the default text is the literal "GX_AllItems". Under any
                // other parent it is "GX_EmptyItemText".
                if (this.Parent is FilterNode)
                    value = "GX_AllItems";
                else
                    value = "GX_EmptyItemText";
                return true;
            }
            // The exception message carries the property name and this node's Path.
            throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Every case evaluates the given property bag instead of this node's getters. Names
        /// without a case throw, so each property marked with BaseDesignerNodeVisibleResolver needs
        /// a case here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            ControlType_Enum controlType;
            Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom;
            switch (propertyName)
            {
                #region General Properties
                case "ControlTitle":
                    {
                        controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        return controlType == ControlType_Enum.CheckBox || controlType == ControlType_Enum.RadioButton;
                    }
                case "Suggest":
                    {
                        controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        return controlType == ControlType_Enum.Edit;
                    }
                case "InputType":
                    {
                        controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        return controlType == ControlType_Enum.Edit;
                    }
                case "DataSourceFrom":
                    {
                        controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        return controlType == ControlType_Enum.DynamicComboBox;
                    }
                case "DataProvider":
                    {
                        controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        return controlType == ControlType_Enum.DynamicComboBox && propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
                    }
                case "Parameters":
                    {
                        controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        return controlType == ControlType_Enum.DynamicComboBox && propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
                    }
                case "ItemValues":
                    {
                        dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        // Because && binds tighter than ||, this reads as (Edit and (Suggest not
                        // None or InputType EditWithSuggest)) or (DynamicComboBox and
                        // DataSourceFrom not DataProvider). For example, an Edit with Suggest None
                        // and InputType EditWithSuggest is visible, and a dynamic combo fed by a
                        // DataProvider is hidden.
                        return controlType == ControlType_Enum.Edit && (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.None || propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Genexus.Common.Properties.ATT.InputType_Enum.EditWithSuggest) || (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider);
                    }
                case "ItemDescriptions":
                    {
                        dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        // This parses as (Edit and InputType EditWithSuggest) or (DynamicComboBox
                        // and DataSourceFrom not DataProvider). Suggest is never read, unlike for
                        // ItemValues.
                        return controlType == ControlType_Enum.Edit && propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Genexus.Common.Properties.ATT.InputType_Enum.EditWithSuggest || (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider);
                    }
                case "DataProviderItemValues":
                    {
                        controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        // These two DataProvider* cases are the mirror image of the
                        // ItemValues/ItemDescriptions dynamic combo branches. For a dynamic combo
                        // box exactly one of the two pairs is visible, and for an Edit neither
                        // DataProvider* field is.
                        return controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
                    }
                case "DataProviderItemDescriptions":
                    {
                        controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        return controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
                    }
                case "SortDescriptions":
                    {
                        controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        // True for any dynamic combo box, whatever its DataSourceFrom, or for an
                        // Edit with Suggest other than None.
                        bool flag = controlType == ControlType_Enum.DynamicComboBox || (controlType == ControlType_Enum.Edit && propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.None);
                        return flag;
                    }
                case "FilterOperator":
                    {
                        controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        return controlType == ControlType_Enum.Edit && propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.None;
                    }
                case "CaseSensitive":
                    {
                        controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        return controlType == ControlType_Enum.Edit && propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.None;
                    }
                case "SuggestMaxItems":
                    {
                        controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        return controlType == ControlType_Enum.Edit && propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.None;
                    }
                case "EmptyItem":
                    {
                        controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        return controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton || controlType == ControlType_Enum.DynamicComboBox; 
                    }
                case "EmptyItemText":
                    {
                        controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        // A false EmptyItem hides the text before ControlType is considered, so
                        // the text shows only when both conditions hold.
                        if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
                            return false;
                        return controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton || controlType == ControlType_Enum.DynamicComboBox;
                    }
                #endregion
                #region Checkbox key properties
                case "CheckedValue": 
                    {
                        return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
                    }
                case "UncheckValue":
                    {
                        return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
                    }
                #endregion
                #region Radio Buttons key properties
                case "RadioDirection": 
                    {
                        return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                    }
                #endregion
                #region Dynamic Combo key properties
                case "Conditions":
                    {
                        controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        // Uses the same Edit test as ItemValues, but shows for every dynamic combo
                        // box, including ones fed by a DataProvider.
                        return controlType == ControlType_Enum.DynamicComboBox || (controlType == ControlType_Enum.Edit && (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.None || propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Genexus.Common.Properties.ATT.InputType_Enum.EditWithSuggest));
                    }
                case "InstantiatedAttributes":
                    {
                        controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        return controlType == ControlType_Enum.DynamicComboBox || (controlType == ControlType_Enum.Edit && (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.None || propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Genexus.Common.Properties.ATT.InputType_Enum.EditWithSuggest));
                    }
                #endregion
                #region Simple Combo key properties
                case "Values":
                    {
                        controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        return controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
                    }
                #endregion
                default:
                    {
                        // The message names the property and the node Path, so a new
                        // visible-resolved property without a case here fails at display time.
                        throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
                    }
            }
        }

        /// <summary>
        /// Returns false to mark a value invalid. Six names are handled and any other throws.
        /// Required fields are null-checked only under the same control configuration in which
        /// IsVisibleProperty shows them; in every other configuration the method returns true.
        /// </summary>
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom;
            ControlType_Enum controlType;
            switch (propertyName)
            {
                case "ItemValues":
                    {
                        controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        if (controlType == ControlType_Enum.Edit)
                        {
                            // An Edit without suggest and without EditWithSuggest falls through to
                            // the final true, so a null ItemValues is accepted there.
                            if (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.None ||
                                propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Genexus.Common.Properties.ATT.InputType_Enum.EditWithSuggest)
                                return value != null;
                        }
                        else if (controlType == ControlType_Enum.DynamicComboBox)
                        {
                            // A dynamic combo fed by attributes needs a value. With DataSourceFrom
                            // DataProvider the DataProvider* fields carry the item names instead,
                            // so null is accepted.
                            if (dataSourceFrom != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
                                return value != null;
                        }

                        return true;
                    }
                case "ItemDescriptions":
                    {
                        controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        if (controlType == ControlType_Enum.Edit)
                        {
                            if (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Genexus.Common.Properties.ATT.InputType_Enum.EditWithSuggest)
                                return value != null;
                        }
                        else if (controlType == ControlType_Enum.DynamicComboBox)
                        {
                            if (dataSourceFrom != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
                                return value != null;
                        }
                        return true;
                    }
                case "DataProviderItemValues":
                    {
                        dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        // A null value, or a source other than DataProvider, passes. Otherwise the
                        // name must match an item on the root of the data provider's output SDT.
                        if (dataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider && value != null)
                            return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
                        return true;
                    }
                case "DataProviderItemDescriptions":
                    {
                        dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        // Same check as for DataProviderItemValues, against the same SDT root,
                        // with true passed as the last argument.
                        if (dataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider && value != null)
                            return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
                        return true;
                    }
                case "UncheckValue":
                case "CheckedValue":
                    { 
                        controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        // A value that is not a string becomes null through the as cast and so
                        // fails for check boxes, as does an empty string.
                        if (controlType == ControlType_Enum.CheckBox)
                            return (!String.IsNullOrEmpty(value as string));
                        return true;
                    }
                default:
                    {
                        // Unlike the other resolvers, this message carries only the property name,
                        // not the node path.
                        throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECUnableToValidateProperty, propertyName));
                    }
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// A null data provider counts as containing the item, so validation passes when the
        /// reference cannot be resolved. Otherwise the OutputSDT reference is loaded from the
        /// designer part's model, cast to SDT, and value.ToString() is looked up on the structure
        /// root.
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if(dataProvider ==  null)
                return true;
            return ((SDT)(dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model))).SDTStructure.Root.GetItem(value.ToString()) != null; 
        }
       
        /// <summary>
        /// Resolves the reference within this node's designer part model. A null reference, or an
        /// object that is not a DataProvider, gives null because of the as cast.
        /// </summary>
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            if (objectReference == null)
                return null;
            return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
        }

        /// <summary>
        /// Walks the items that GetItems returns from the output SDT root, in order, and returns
        /// the Name of the first leaf whose type matches. For example, with root items Id
        /// (numeric), Title (VARCHAR) and Code (VARCHAR), a VARCHAR request returns "Title". Null
        /// means no leaf matched.
        /// </summary>
        private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
        {
            foreach(SDTItem sdtItem in ((SDT)(dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model))).SDTStructure.Root.GetItems<SDTItem>())
            {
                if(sdtItem.IsLeafItem && sdtItem.Type == type)
                    return sdtItem.Name;
            }
            return null;
        }

        /// <summary>
        /// Only the DataProviderItemValues default uses this. An attribute node yields the
        /// attribute's type from the model, a variable node yields the type of the object its
        /// BasedOn resolves to, and any other node throws.
        /// </summary>
        private eDBType GetDataType(BaseDesignerNode node)
        {
            if (node is AttributeNode)
            {
                return ((Genexus.Common.Objects.Attribute)(((AttributeNode)node).Attribute.GetKBObject(this.FormDesignerPart.Model))).Type;
            }
            else if (node is VariableNode)
            {
                return ((ITypedObject)((VariableNode)node).BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
            }
            throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECErrorInGetNodeDataType);
        }
        #endregion

        #region Set ControlInfo

        /// <summary>
        /// Writes the ControlType display string first, then the entries of the current type. All
        /// writes use Dictionary.Add, which throws ArgumentException on an existing key, so the
        /// caller's dictionary must not already hold any of these keys. Each helper adds a given
        /// key at most once.
        /// </summary>
        internal void SetControlInfoProperties(Dictionary<string, object> properties)
        {
            // The enum value is exported as the readable label from GetControlTypeValue, for
            // instance DynamicComboBox becomes "Dynamic Combo Box", not its integer.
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
        /// Maps the five handled control types to spaced labels. Any other value returns null,
        /// which is then stored as the "ControlType" value.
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
        /// Writes both item pairs whenever they are set, without checking DataSourceFrom.
        /// DataSourceFrom itself is written only for its Attributes and DataProvider values.
        /// ItemValues is exported without the attribute-only BasedOn check that the edit path uses.
        /// </summary>
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("InputType", (int)this.InputType);
            if(this.DataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)
            {
                properties.Add("DataSourceFrom", "Attributes");
            }
            else if(this.DataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
            {
                properties.Add("DataSourceFrom", "DataProvider");
            }
            if(this.DataProvider != null)
            {
                properties.Add("DataProvider", this.DataProvider);
            }
            if(this.Parameters != null)
            {
                properties.Add("DataProviderParameters", this.Parameters.Data);
            }
            if (this.ItemValues != null)
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
            if (this.ItemDescriptions != null)
            {
                if (this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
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
            if(this.Conditions != null)
            {
                properties.Add("ControlWhere", this.Conditions.Data);
            }
            if(this.InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            }
            // These four entries are written on every call. Unlike the combo and radio paths,
            // EmptyItemText is exported even when EmptyItem is false.
            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("AddEmptyItem", this.EmptyItem);
            properties.Add("EmptyItemText", this.EmptyItemText);
        }

        /// <summary>
        /// Combo boxes export EmptyItemText only when EmptyItem is true, while AddEmptyItem is
        /// always present.
        /// </summary>
        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (this.ControlTitle != null)
                properties.Add("ControlTitle", this.ControlTitle);
            properties.Add("AddEmptyItem", this.EmptyItem);
            if (this.EmptyItem)
            {
                properties.Add("EmptyItemText", this.EmptyItemText);
            }
            if (this.Values != null)
            {
                // The converter is looked up from the runtime value of Values and turns it into
                // one string stored under "ControlValues".
                properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
            }
        }

        /// <summary>
        /// The check and uncheck values are added even when null. IsValid is what rejects empty
        /// values for check boxes.
        /// </summary>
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
        /// Radio buttons export title, values, direction and the empty-item pair. EmptyItemText is
        /// written only when EmptyItem is true.
        /// </summary>
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            if (this.ControlTitle != null)
                properties.Add("ControlTitle", this.ControlTitle);
            if (this.Values != null)
            {
                properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
            }
            properties.Add("ControlDirection", (int)this.RadioDirection);
            properties.Add("AddEmptyItem", this.EmptyItem);
            if (this.EmptyItem)
            {
                properties.Add("EmptyItemText", this.EmptyItemText);
            }
        }

        /// <summary>
        /// Suggest is exported as "EditAutocomplete" and InputType as an integer. ItemValues is
        /// exported only when its BasedOn is an attribute.
        /// </summary>
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("EditAutocomplete", (int)this.Suggest);
            properties.Add("InputType", (int)this.InputType);
            if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
            if (this.ItemDescriptions != null)
            {
                if (this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
                    properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
            }
            // Trimming means Conditions text made only of whitespace writes no "ControlWhere"
            // entry on the edit path.
            if(this.Conditions != null && !String.IsNullOrEmpty(Conditions.Data.Trim()))
                properties.Add("ControlWhere", this.Conditions.Data);
            if (this.InstantiatedAttributes != null)
                    properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("MaxItems", this.SuggestMaxItems);
            properties.Add("ControlSortDescription", SortDescriptions);
            properties.Add("CaseSensitive", this.CaseSensitive);

        }
        #endregion

        #region IGetTypedObject Members

        /// <summary>
        /// Under an attribute parent this returns the attribute object. Under a variable parent it
        /// returns the object that BasedOn.ObjKey refers to. The result is null when the reference
        /// is missing or the object is not an ITypedObject, and any other parent type throws.
        /// </summary>
        public Genexus.Common.ITypedObject GetTypedObject()
        {
            if (this.Parent is AttributeNode)
            {
                if(((AttributeNode)this.Parent).Attribute != null)
                    return ((AttributeNode)this.Parent).Attribute.GetKBObject(this.FormDesignerPart.Model) as ITypedObject;
            }
            else if (this.Parent is VariableNode)
            {
                if(((VariableNode)this.Parent).BasedOn != null)
                    return KBObject.Get(this.FormDesignerPart.Model, ((VariableNode)this.Parent).BasedOn.ObjKey) as ITypedObject;
            }
            else
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo);
            return null;
        }
        #endregion

        #region Help
        public override int GetHelpPageId()
        {
            // A fixed help page id, the same for every ControlInfo node whatever its control type.
            return 20028;
        }
        #endregion
    }
}
