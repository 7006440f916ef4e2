/*
 * Holds the control settings for a parent attribute or variable node in the panel designer: the
 * kind of input control (edit, check box, combo box, dynamic combo box or radio button) and its
 * options. It also holds the resolvers the designer calls for each property's visibility, validity
 * and default value. Every property goes through GetPropertyValue/SetPropertyValue, so all state
 * lives in the base node's property store. The visibility and validity resolvers read the other
 * settings from the property bag they are passed. ControlType drives almost every rule: it decides
 * which properties show, which must hold a value and which export routine runs. Data-provider item
 * names are resolved by loading the provider's output SDT from the designer model.
 * SetControlInfoProperties flattens the active control's settings into a string-keyed dictionary,
 * with the control type name first.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Artech.Udm.Framework;
using Artech.Udm.Framework.Models;

using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.CustomTypes;

using LanviRa.Resources;
using LanviRa.Utils;
using KBObject = Artech.Architecture.Common.Objects.KBObject;
using KBObjectReference = Artech.Architecture.Common.Objects.KBObjectReference;
using KBObjectReferenceSettingsAttribute = Artech.Architecture.Common.Objects.KBObjectReferenceSettingsAttribute;
using BasedOnReference = Jalnora.SELDAZO.Common.Types.BasedOnReference;
using BasedOnType = Jalnora.SELDAZO.Common.Types.BasedOnType;
using Suggest_Enum = Artech.Genexus.Common.Properties.ATT.Suggest_Enum;
using InputType_Enum = Artech.Genexus.Common.Properties.ATT.InputType_Enum;
using DataSourceFrom_Enum = Artech.Genexus.Common.Properties.ATT.DataSourceFrom_Enum;
using FilterOperator_Enum = Artech.Genexus.Common.Properties.ATT.FilterOperator_Enum;
using RadioDirection_Enum = Artech.Genexus.Common.Properties.ATT.RadioDirection_Enum;
using eDBType = Artech.Genexus.Common.eDBType;
using SDTItem = Artech.Genexus.Common.Parts.SDT.SDTItem;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue,
         IGetTypedObject
    {
        #region Properties

        /// <summary>
        /// Kind of control to render. The visible and valid resolvers and SetControlInfoProperties
        /// all branch on it. A new enum member would make every visibility check below return false
        /// and would export only a ControlType key whose value is null.
        /// </summary>
        [Category("Control Info")]
        [Description("")]
        [NodePropertyDefinition]
        public ControlType_Enum ControlType
        {
            get { return GetPropertyValue<ControlType_Enum>(); }
            set { SetPropertyValue(value); }
        }
        /// <summary>
        /// Autocomplete mode for Edit controls. Any value other than None makes ItemValues required
        /// and reveals SortDescriptions, FilterOperator, CaseSensitive and SuggestMaxItems. It is
        /// exported as the integer EditAutocomplete.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DefaultValue(Suggest_Enum.None)]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public Suggest_Enum Suggest
        {
            get { return GetPropertyValue<Suggest_Enum>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// For Edit controls, Descriptions makes ItemValues and ItemDescriptions visible and
        /// required. It is also exported as an integer for dynamic combo boxes, although the
        /// visibility rule only shows it for Edit.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition]
        public InputType_Enum InputType
        {
            get { return GetPropertyValue<InputType_Enum>(); }
            set { SetPropertyValue(value); }
        }
        /// <summary>
        /// Shown only for dynamic combo boxes. There, DataProvider moves the item source to
        /// DataProvider, Parameters and the two DataProviderItem names, and lifts the non-null
        /// requirement on ItemValues and ItemDescriptions.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(DataSourceFrom_Enum.Attributes)]
        [Category("Control Info")]
        public DataSourceFrom_Enum DataSourceFrom
        {
            get { return GetPropertyValue<DataSourceFrom_Enum>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Reference to a data provider KB object. KBObjectReferenceToDataProvider resolves it
        /// against the model, and the provider's OutputSDT property supplies the item names for the
        /// DataProviderItem defaults and checks.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [NodePropertyDefinition]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Visible under the same rule as DataProvider and exported as its Data text under the key
        /// DataProviderParameters.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        [NodePropertyDefinition]
        public ObjectParametersType Parameters
        {
            get { return GetPropertyValue<ObjectParametersType>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Attribute that supplies each item's value. Its default copies the parent variable's
        /// basis when that variable is based on an attribute. On export it is written, by attribute
        /// name, only when the reference is based on an attribute.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeValidResolverAttribute("ControlType:Suggest:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public BasedOnReference ItemValues
        {
            get { return GetPropertyValue<BasedOnReference>(); }
            set { SetPropertyValue(value); }
        }
        /// <summary>
        /// Attribute that supplies each item's displayed text. Like ItemValues, it is exported by
        /// name only when the reference is based on an attribute.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        public BasedOnReference ItemDescriptions
        {
            get { return GetPropertyValue<BasedOnReference>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Name of an item in the provider's output SDT, used as the item value. Its default is the
        /// first leaf item whose type matches the parent attribute's or variable's type. A non-null
        /// value is valid only when the SDT root finds an item with that name.
        /// </summary>
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [NodePropertyDefinition]
        [Description("ItemValues")]
        public string DataProviderItemValues
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }
        /// <summary>
        /// Name of the output SDT item used as display text. Its default is the first CHARACTER
        /// leaf item, whatever the parent's type.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [Description("ItemDescriptions")]
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        public string DataProviderItemDescriptions
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Shown for every dynamic combo box and for edits with suggest. It is exported as
        /// ControlSortDescription for both control types.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public bool SortDescriptions
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Shown only for edits with suggest, but exported as an integer by both the Edit and the
        /// dynamic combo box routines.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        [NodePropertyDefinition]
        public FilterOperator_Enum FilterOperator
        {
            get { return GetPropertyValue<FilterOperator_Enum>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Shown for edits with suggest and exported only by the Edit routine.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [Category("Control Info")]
        [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        public bool CaseSensitive
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Defaults to 5 and is exported as MaxItems by the Edit routine.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DefaultValue(5)]
        [DescriptionHelper("Maximum number of records used in suggest")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        public int SuggestMaxItems
        {
            get { return GetPropertyValue<int>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Shown for combo boxes, dynamic combo boxes and radio buttons, which are the same three
        /// types for which EmptyItemText can become visible.
        /// </summary>
        [Category("Control Info")]
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(false)]
        public bool EmptyItem
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Its default depends on the parent node type (see GetDefaultValue). Combo boxes and radio
        /// buttons export it only while EmptyItem is true, while the dynamic combo box routine
        /// always exports it.
        /// </summary>
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        [Category("Control Info")]
        public string EmptyItemText
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Shown for check boxes and radio buttons. The combo box routine also exports it whenever
        /// it is non-null.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        public string ControlTitle
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Must be a non-empty string when the control is a CheckBox. It is exported as
        /// ControlCheckValue even when null.
        /// </summary>
        [BaseDesignerNodeValidResolver("ControlType")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public string CheckedValue
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Same rule as CheckedValue, and exported as ControlUnCheckValue.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        public string UncheckValue
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Shown only for radio buttons and exported as the integer ControlDirection.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Vertical)]
        [Category("Control Info")]
        public RadioDirection_Enum RadioDirection
        {
            get { return GetPropertyValue<RadioDirection_Enum>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Its Data text is exported as ControlWhere. The Edit routine skips it when that text is
        /// blank after trimming.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Its Data text is exported as ControlRestrictedBy by both the Edit and the dynamic combo
        /// box routines.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        public ParseAttributesList InstantiatedAttributes
        {
            get { return GetPropertyValue<ParseAttributesList>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Fixed value list for combo boxes and radio buttons. It is exported as ControlValues in
        /// the string form produced by the TypeConverter for its type.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public CT_GXTXVAL_type Values
        {
            get { return GetPropertyValue<CT_GXTXVAL_type>(); }
            set { SetPropertyValue(value); }
        }

        #endregion

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Computes defaults for EmptyItemText, the two DataProviderItem names and ItemValues. Each
        /// handled case returns true even when the value is null, so null is itself the chosen
        /// default. Any other name throws.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "EmptyItemText":
                    // Under a FilterNode the empty entry stands for all items, so it gets
                    // GX_AllItems; every other parent gets GX_EmptyItemText.
                    if (Parent is FilterNode)
                        value = "GX_AllItems";
                    else value = "GX_EmptyItemText";
                    return true;

                case "DataProviderItemValues":
                    {
                        // The provider comes from the bag passed in, not from this node's stored
                        // DataProvider. It is null when the reference is missing or does not
                        // resolve to a DataProvider.
                        DataProvider dp = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                        value = null;
                        // A variable parent with no BasedOn is skipped because GetDataType would
                        // dereference that null BasedOn. A parent that is neither an attribute nor
                        // a variable makes GetDataType throw. Example: for a CHARACTER parent
                        // attribute and output leaves Id and Name, where only Name is CHARACTER,
                        // the default is Name.
                        if (dp != null && !(Parent is VariableNode && (Parent as VariableNode).BasedOn == null))
                            value = GetFirstSDTItemByType(dp, GetDataType((BaseDesignerNode)Parent));
                        return true;
                    }
                case "DataProviderItemDescriptions":
                    {
                        DataProvider dp = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                        value = null;
                        // Descriptions are text, so the first CHARACTER leaf is picked without
                        // consulting the parent's type.
                        if (dp != null)
                            value = GetFirstSDTItemByType(dp, eDBType.CHARACTER);
                        return true;
                    }
                case "ItemValues":
                    // Only a variable based on an attribute yields a default. The new
                    // BasedOnReference carries that attribute's object key, which the export later
                    // turns back into the attribute's name. Attribute parents and other variables
                    // default to null.
                    if (Parent is VariableNode)
                    {
                        VariableNode variable = (Parent as VariableNode);
                        if (variable.BasedOn != null && variable.BasedOn.BasedOn == BasedOnType.Attribute)
                        {
                            value = new BasedOnReference(variable.BasedOn.ObjKey);
                            return true;
                        }
                    }
                    value = null;
                    return true;

                default:
                    // The message carries the property name and this node's path.
                    throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }
        #endregion

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Decides designer visibility from the values currently in propertyBag. Each case compares
        /// ControlType with a few dependent settings, and an unlisted property name throws.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "EmptyItemText":
                    // Needs EmptyItem set and one of the three list-style control types.
                    return
                         propertyBag.GetPropertyValue<bool>("EmptyItem") &&
                         (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox ||
                          propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.ComboBox ||
                          propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton);
                case "ControlTitle":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox ||
                            propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton);
                case "UncheckValue":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox);
                case "CheckedValue":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox);
                // The four data-provider properties share one rule: a dynamic combo box whose
                // DataSourceFrom is DataProvider.
                case "Parameters":
                case "DataProvider":
                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox &&
                            propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom") == DataSourceFrom_Enum.DataProvider);
                case "DataSourceFrom":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox);
                // For a dynamic combo box this is the opposite of the data-provider rule. For Edit
                // it shows when suggest is on or InputType is Descriptions. Example: Edit with
                // Suggest None and InputType Descriptions returns true.
                case "ItemValues":
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox)
                    {
                        DataSourceFrom_Enum dataSource = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                        return dataSource != DataSourceFrom_Enum.DataProvider;
                    }
                    else if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit)
                    {
                        return 
                        (
                            (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None) 
                            || (propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)
                        );
                    }
                    return false;
                // For Edit, only InputType Descriptions shows this. Suggest alone does not, unlike
                // ItemValues.
                case "ItemDescriptions":
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox)
                    {
                        DataSourceFrom_Enum dataSource = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                        return dataSource != DataSourceFrom_Enum.DataProvider;
                    }
                    else if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit)
                    {
                        return propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions;
                    }
                    return false;
                case "Suggest":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType")==ControlType_Enum.Edit;
                case "InputType":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit);
                // Every dynamic combo box shows it. An edit shows it only when suggest is on.
                case "SortDescriptions":
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox)
                        return true;
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit)
                        return (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None);
                    return false;
                case "FilterOperator":
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit)
                    {
                        return (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None);
                    }
                    return false;
                case "SuggestMaxItems":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit && 
                           propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None;

                case "EmptyItem":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType")==ControlType_Enum.ComboBox ||
                           propertyBag.GetPropertyValue<ControlType_Enum>("ControlType")==ControlType_Enum.DynamicComboBox || 
                           propertyBag.GetPropertyValue<ControlType_Enum>("ControlType")==ControlType_Enum.RadioButton;
                case "CaseSensitive":
                   return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit &&
                          propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None;
                case "RadioDirection":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType")==ControlType_Enum.RadioButton;

                // For edits this follows the ItemValues rule, but a dynamic combo box shows it
                // whatever DataSourceFrom is.
                case "InstantiatedAttributes":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox ||
                           (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit &&
                           (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None ||
                           propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions));
               
                // Same rule as InstantiatedAttributes.
                case "Conditions":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox ||
                           (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit &&
                           (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None ||
                           propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions));
                
                // Only static combo boxes and radio buttons carry a fixed value list.
                case "Values":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.ComboBox ||
                           propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                default:
                    throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        #endregion

        #region INodeValidProperty Members

        /// <summary>
        /// Checks a candidate value against the other settings in propertyBag. A property that does
        /// not apply to the current control type passes, so only the active configuration can fail.
        /// Unknown names throw.
        /// </summary>
        public bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "UncheckValue":
                case "CheckedValue":
                    // The `as string` cast turns a non-string value into null, so it fails here
                    // like an empty string.
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox)
                        return !String.IsNullOrEmpty(value as string);
                    return true;

                case "ItemDescriptions":
                {
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    DataSourceFrom_Enum dataSource = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                    // For Edit, a value is required only when InputType is Descriptions.
                    if (controlType == ControlType_Enum.Edit)
                        return propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions ? value != null : true;
                    // A dynamic combo box fed by attributes must name the description attribute. A
                    // provider-fed one passes with null.
                    if (controlType == ControlType_Enum.DynamicComboBox)
                        return dataSource == DataSourceFrom_Enum.DataProvider || value != null;
                    return true;
                }

                case "DataProviderItemDescriptions":
                    // Passes when the source is not a data provider, when no item is chosen, or
                    // when the provider's output SDT has an item with that name. ControlType is
                    // not consulted here.
                    return propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom") != DataSourceFrom_Enum.DataProvider || value == null ||
                        SDTDataProviderContainsItem(KBObjectReferenceToDataProvider
                            (propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
                       
                case "DataProviderItemValues":
                    // Same rule as DataProviderItemDescriptions. An unresolvable provider
                    // reference also passes, because SDTDataProviderContainsItem treats a null
                    // provider as a match.
                    return propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom") != DataSourceFrom_Enum.DataProvider || value == null ||
                           SDTDataProviderContainsItem(KBObjectReferenceToDataProvider
                           (propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);

                case "ItemValues":
                {
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    DataSourceFrom_Enum dataSource = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                    // For Edit, a value is required when suggest is on or InputType is
                    // Descriptions. Example: a dynamic combo box with DataSourceFrom Attributes
                    // and a null value fails, while the same case with DataProvider passes.
                    if (controlType == ControlType_Enum.Edit)
                        return (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None ||
                                propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions) ? value != null : true;
                    if (controlType == ControlType_Enum.DynamicComboBox)
                        return dataSource == DataSourceFrom_Enum.DataProvider || value != null;
                    return true;
                }

                default:
                    throw new SDPanelDesignerException(String.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
            }
        }

        /// <summary>
        /// Loads the provider's OutputSDT through the model and asks the SDT root for an item named
        /// by value.ToString(). A null provider counts as a match, so validation passes when no
        /// provider can be resolved.
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
                return true;
            else return (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT).
                    SDTStructure.Root.GetItem(value.ToString())!=null;
        }

        /// <summary>
        /// Returns null for a null reference, and also when the resolved object is not a
        /// DataProvider, because of the as-cast.
        /// </summary>
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            if (objectReference == null)
                return null;

            return objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
        }

        /// <summary>
        /// Walks the items returned by the SDT root's GetItems in order, skipping anything that is
        /// not a leaf. It returns the name of the first leaf whose type equals the requested type,
        /// or null when none matches.
        /// </summary>
        private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
        {
            Jalnora.Genexus.Common.Objects.SDT sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
            foreach (SDTItem item in sdt.SDTStructure.Root.GetItems<SDTItem>())
            {
                if (item.IsLeafItem && item.Type == type)
                    return item.Name;
            }
            return null;
        }

        /// <summary>
        /// The type comes from the attribute object for an attribute parent and from the variable's
        /// basis for a variable parent. Any other node type throws.
        /// </summary>
        private eDBType GetDataType(BaseDesignerNode node)
        {
            if (node is AttributeNode)
                return ((node as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            else if (node is VariableNode)
                return (node as VariableNode).BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
            else throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Writes the export keys for the current control into properties. Dictionary.Add throws on
        /// a key that is already present, so the dictionary must not yet hold any of these keys.
        /// Each per-type routine adds each of its keys at most once. An unrecognized type adds only
        /// ControlType, with a null value.
        /// </summary>
        internal void SetControlInfoProperties(Dictionary<string, object> properties)
        {
            properties.Add("ControlType", GetControlTypeValue(ControlType));
            switch (ControlType)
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
                default:
                    break;
            }
        }

        /// <summary>
        /// Maps each known control type to its spaced display name, and any other value to null.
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
        /// Optional references are skipped when null. FilterOperator, ControlSortDescription,
        /// AddEmptyItem and EmptyItemText are always written, so EmptyItemText is present even when
        /// EmptyItem is false.
        /// </summary>
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("InputType", (int)(InputType));

            // The source is written as its name string. Any other enum value adds no
            // DataSourceFrom key.
            if (DataSourceFrom == DataSourceFrom_Enum.Attributes)
                properties.Add("DataSourceFrom", "Attributes");
            else if (DataSourceFrom == DataSourceFrom_Enum.DataProvider)
                properties.Add("DataSourceFrom", "DataProvider");

            // The reference object itself is stored here, not a name.
            if (DataProvider != null)
                properties.Add("DataProvider", DataProvider);
            if (Parameters != null)
                properties.Add("DataProviderParameters", Parameters.Data);

            if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
            {
                // As in the edit export, ItemValues is resolved by ObjKey only when it is based
                // on an attribute.
                properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);        
            }

            // Looked up by object key and exported as the attribute's name, under the same
            // attribute-only rule as ItemValues.
            if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
            { 
                properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
            }

            // Both provider item names are written whenever set, even if DataSourceFrom is
            // Attributes.
            if (DataProviderItemValues != null)
                properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
           
            if (DataProviderItemDescriptions != null)
                    properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);

            if (Conditions != null)
                properties.Add("ControlWhere", Conditions.Data);
            
            if (InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

                properties.Add("FilterOperator", (int)(FilterOperator));            

                properties.Add("ControlSortDescription", SortDescriptions);                                                             
           
            properties.Add("AddEmptyItem", EmptyItem);
            
            properties.Add("EmptyItemText", EmptyItemText);
        }

        /// <summary>
        /// Writes the title if set, the empty-item flag, the empty-item text only while the flag is
        /// on, and the value list in its converter string form.
        /// </summary>
        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
                properties.Add("ControlTitle", ControlTitle);

            properties.Add("AddEmptyItem", EmptyItem);

            if (EmptyItem)
                properties.Add("EmptyItemText", EmptyItemText);

            if (Values!=null)
                properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
        }

        /// <summary>
        /// Both check values are added even when null. IsValid is what keeps them non-empty in the
        /// designer.
        /// </summary>
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
                properties.Add("ControlTitle", ControlTitle);
            properties.Add("ControlCheckValue", CheckedValue);
            properties.Add("ControlUnCheckValue", UncheckValue);
        }

        /// <summary>
        /// Writes the title and value list as the combo box routine does, plus the layout direction
        /// as an integer and the empty-item settings.
        /// </summary>
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
                properties.Add("ControlTitle", ControlTitle);
             if (Values!=null)
                properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));

            properties.Add("ControlDirection", (int)RadioDirection);
            properties.Add("AddEmptyItem", EmptyItem);

            if (EmptyItem)
                properties.Add("EmptyItemText", EmptyItemText);
        }

        /// <summary>
        /// Suggest is exported as its integer value under EditAutocomplete. The suggest tuning
        /// values are written whatever Suggest is.
        /// </summary>
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("EditAutocomplete", (int)Suggest);

            properties.Add("InputType", (int)InputType);

            if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
                properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);

            if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
            {
                properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
            }

            // Unlike the dynamic combo box routine, this skips a condition whose text is empty or
            // whitespace only.
            if (Conditions != null && !String.IsNullOrEmpty(Conditions.Data.Trim()))
                properties.Add("ControlWhere", Conditions.Data);

            if (InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

            properties.Add("FilterOperator", (int)(FilterOperator));

            properties.Add("MaxItems", SuggestMaxItems);

            properties.Add("ControlSortDescription", SortDescriptions);

            properties.Add("CaseSensitive", CaseSensitive);
        }

        /// <summary>
        /// Returns the typed KB object behind the parent: the object a variable is based on, looked
        /// up by key, or the attribute's object. It returns null when the parent has no basis or no
        /// attribute reference, or when the object is not an ITypedObject. Any other parent type
        /// throws.
        /// </summary>
        public Jalnora.Genexus.Common.ITypedObject GetTypedObject()
        {
            if (Parent is VariableNode)
            {
                if ((Parent as VariableNode).BasedOn != null)
                    return KBObject.Get(FormDesignerPart.Model, (Parent as VariableNode).BasedOn.ObjKey) as Jalnora.Genexus.Common.ITypedObject;
                else return null;
            }
            else if (Parent is AttributeNode)
            {
                if ((Parent as AttributeNode).Attribute != null)
                    return (Parent as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.ITypedObject;
                else return null;
            }
            else throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
        }

        /// <summary>
        /// Fixed identifier of the help page for this node.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }
        #endregion
    }
}
