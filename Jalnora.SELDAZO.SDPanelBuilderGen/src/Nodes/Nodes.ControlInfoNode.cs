/*
 * Defines the designer node that holds the input-control settings (control type, suggest, combo
 * data source, check-box values and so on) of a parent attribute, variable or filter node. Every
 * setting lives in the node's property bag under a string key equal to its property name. The
 * designer calls IsVisibleProperty, IsValid and GetDefaultValue with a bag of current values, and
 * each method picks its rule from the ControlType, Suggest, InputType and DataSourceFrom values in
 * that bag. The data-provider helpers look up the output SDT of the chosen data provider to check
 * or propose item names. SetControlInfoProperties writes the chosen settings into a flat
 * dictionary, with one branch per control type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Common;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Node that represents a control.
    /// </summary>
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    public partial class ControlInfoNode: BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
    {
        #region Design Properties

        /// <summary>
        /// Most other properties name a visible, valid or default resolver in their attributes.
        /// Each such property needs a matching case in the switch of IsVisibleProperty, IsValid or
        /// GetDefaultValue, because the default branch of each switch throws
        /// SDPanelDesignerException. ControlType has no resolver of its own and is the value that
        /// most of those cases read first.
        /// </summary>
        [Category("Control Info")]
        [Description("")]
        [NodePropertyDefinition]
        public ControlType_Enum ControlType 
        { 
            // The string key must match both the property name and the case labels used in the
            // resolver switches below. A key that is spelled differently would read or write a
            // separate bag entry.
            get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
            set { SetPropertyValue("ControlType", value); }
        }

        /// <summary>
        /// Shown only for Edit controls. In this class any nonzero Suggest value counts as suggest
        /// being on, and that turns on the filter, sort, case and max-items settings and makes
        /// ItemValues required.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [DefaultValue(Genexus.Common.Properties.ATT.Suggest_Enum.NONE)]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public Genexus.Common.Properties.ATT.Suggest_Enum Suggest
        {
            get { return GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest"); }
            set { SetPropertyValue("Suggest", value); }
        }

        /// <summary>
        /// Shown only for Edit controls. The DESCRIPTIONS value has the same effect as an active
        /// Suggest on ItemValues, Conditions and InstantiatedAttributes, and it is the only Edit
        /// setting that shows ItemDescriptions and makes it required.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public Genexus.Common.Properties.ATT.InputType_Enum InputType
        {
            get { return GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType"); }
            set { SetPropertyValue("InputType", value); }
        }

        /// <summary>
        /// Shown only for DynamicComboBox. DATAPROVIDER swaps the attribute-based item settings
        /// (ItemValues, ItemDescriptions) for the data-provider ones (DataProvider, Parameters and
        /// the two DataProviderItem strings).
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [DefaultValue(Genexus.Common.Properties.ATT.DataSourceFrom_Enum.GX_ATT)]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public Genexus.Common.Properties.ATT.DataSourceFrom_Enum DataSourceFrom
        {
            get { return GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
            set { SetPropertyValue("DataSourceFrom", value); }
        }

        /// <summary>
        /// The reference is limited to DataProvider objects. Its output SDT is what
        /// DataProviderItemValues and DataProviderItemDescriptions are checked against and
        /// defaulted from.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// Visible under the same rule as DataProvider. Its Data text is passed on as
        /// DataProviderParameters.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        public ObjectParametersType Parameters
        {
            get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
            set { SetPropertyValue("Parameters", value); }
        }

        /// <summary>
        /// When the parent is a variable based on a domain, the default is a reference to that
        /// domain. Otherwise the default is null.
        /// </summary>
        [Category("Control Info")]
        [DescriptionHelperAttribute("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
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
        /// This property has no default resolver. It is required for an Edit whose InputType is
        /// DESCRIPTIONS and for a dynamic combo whose data comes from attributes.
        /// </summary>
        [Category("Control Info")]
        [DescriptionHelperAttribute("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [NodePropertyDefinition]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]        
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        public BasedOnReference ItemDescriptions
        {
            get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
            set { SetPropertyValue("ItemDescriptions", value); }
        }

        /// <summary>
        /// Holds the name of an item in the data provider's output SDT, not a reference. Its
        /// default is the first leaf item whose data type equals that of the parent attribute or
        /// variable.
        /// </summary>
        [Category("Control Info")]
        [Description("ItemValues")]
        [DescriptionHelperAttribute("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]        
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        public string DataProviderItemValues
        {
            get { return GetPropertyValue<string>("DataProviderItemValues"); }
            set { SetPropertyValue("DataProviderItemValues", value); }
        }  

        /// <summary>
        /// Holds an SDT item name like DataProviderItemValues, but its default is the first leaf
        /// item of CHARACTER type, whatever the parent's type is.
        /// </summary>
        [Category("Control Info")]
        [Description("ItemDescriptions")]
        [DescriptionHelperAttribute("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [NodePropertyDefinition]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]        
        public string DataProviderItemDescriptions
        {
            get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { SetPropertyValue("DataProviderItemDescriptions", value); }
        }                        

        /// <summary>
        /// Defaults to true. It is visible for any dynamic combo and for an Edit with suggest, and
        /// both of those output branches write it as ControlSortDescription.
        /// </summary>
        [Category("Control Info")]
        [DescriptionHelperAttribute("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        public bool SortDescriptions
        {
            get { return GetPropertyValue<bool>("SortDescriptions"); }
            set { SetPropertyValue("SortDescriptions", value); }
        }

        /// <summary>
        /// Visible only for an Edit with suggest. The dynamic-combo output still writes it, as an
        /// integer, even though the property is hidden there.
        /// </summary>
        [Category("Control Info")]
        [DescriptionHelperAttribute("Filter operator used to select suggest options.")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        public Genexus.Common.Properties.ATT.FilterOperator_Enum FilterOperator
        {
            get { return GetPropertyValue<Genexus.Common.Properties.ATT.FilterOperator_Enum>("FilterOperator"); }
            set { SetPropertyValue("FilterOperator", value); }
        }               

        /// <summary>
        /// Visible only for an Edit with suggest, and written only by the Edit output branch.
        /// </summary>
        [Category("Control Info")]
        [DescriptionHelperAttribute("Suggest is case-sensitive (edits with suggest only).")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        public bool CaseSensitive
        {
            get { return GetPropertyValue<bool>("CaseSensitive"); }
            set { SetPropertyValue("CaseSensitive", value); }
        } 
               
        /// <summary>
        /// Defaults to 5 and is visible only for an Edit with suggest. It is written under the key
        /// MaxItems.
        /// </summary>
        [Category("Control Info")]
        [DescriptionHelperAttribute("Maximum number of records used in suggest")]
        [NodePropertyDefinition()]
        [DefaultValue(5)]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        public int SuggestMaxItems
        {
            get { return GetPropertyValue<int>("SuggestMaxItems"); }
            set { SetPropertyValue("SuggestMaxItems", value); }
        } 

        /// <summary>
        /// Visible for DynamicComboBox, ComboBox and RadioButton. It also controls whether
        /// EmptyItemText is shown.
        /// </summary>
        [Category("Control Info")]
        [DescriptionHelperAttribute("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        [NodePropertyDefinition()]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public bool EmptyItem
        {
            get { return GetPropertyValue<bool>("EmptyItem"); }
            set { SetPropertyValue("EmptyItem", value); }
        } 
              
        /// <summary>
        /// The default is recomputed from the parent: filter parents get one text key and all
        /// others get another, as GetDefaultValue shows.
        /// </summary>
        [Category("Control Info")]
        [DescriptionHelperAttribute("Text of the \"empty item\" (when EmptyItem is true).")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string EmptyItemText
        {
            get { return GetPropertyValue<string>("EmptyItemText"); }
            set { SetPropertyValue("EmptyItemText", value); }
        }       

        /// <summary>
        /// Visible for CheckBox and RadioButton, although the ComboBox output branch also writes it
        /// when it is set.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public string ControlTitle
        {
            get { return GetPropertyValue<string>("ControlTitle"); }
            set { SetPropertyValue("ControlTitle", value); }
        }

        /// <summary>
        /// Must be a non-empty string when the control is a CheckBox, and is not checked for any
        /// other type. Together with UncheckValue it is written only by the CheckBox branch.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        public string CheckedValue
        {
            get { return GetPropertyValue<string>("CheckedValue"); }
            set { SetPropertyValue("CheckedValue", value); }
        }

        /// <summary>
        /// Holds the same rule as CheckedValue and is written as ControlUnCheckValue.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        public string UncheckValue
        {
            get { return GetPropertyValue<string>("UncheckValue"); }
            set { SetPropertyValue("UncheckValue", value); }
        }

        /// <summary>
        /// Visible only for RadioButton and written as its integer enum value under
        /// ControlDirection.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.HORIZONTAL)]
        public Genexus.Common.Properties.ATT.RadioDirection_Enum RadioDirection
        {
            get { return GetPropertyValue<Genexus.Common.Properties.ATT.RadioDirection_Enum>("RadioDirection"); }
            set { SetPropertyValue("RadioDirection", value); }
        }

        /// <summary>
        /// Visible for a dynamic combo and for an Edit with suggest or DESCRIPTIONS input. The Edit
        /// output skips it when its text is blank after trimming, but the dynamic-combo output
        /// writes it whenever it is not null.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }

        /// <summary>
        /// Uses the same visibility rule as Conditions. Its Data text is written as
        /// ControlRestrictedBy.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        public ParseAttributesList InstantiatedAttributes
        {
            get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
            set { SetPropertyValue("InstantiatedAttributes", value); }
        }

        /// <summary>
        /// Visible for RadioButton and ComboBox. It is written as a string produced by the
        /// TypeDescriptor converter of its own type.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public CT_GXTXVAL_type Values
        {
            get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
            set { SetPropertyValue("Values", value); }
        }

        #endregion

        #region IBaseDesignerNodeVisibleProperty Members

        /// <inheritdoc />
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Each case reads the current values from the given bag rather than from this node, so
            // visibility follows edits that are not yet stored. An unknown name throws.
            switch (propertyName)
            {
                case "Suggest":
                case "InputType":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
                case "DataSourceFrom":                
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox;
                case "DataProvider":
                case "Parameters":
                    // The locals declared in this case belong to the whole switch block, and later
                    // cases only assign them. Moving or removing this case would stop the later
                    // cases from compiling.
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    return controlType == ControlType_Enum.DynamicComboBox &&
                           dataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DATAPROVIDER;
                case "ItemValues":
                    dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // For an Edit the data source is ignored. For example, Suggest 0 with
                    // InputType DESCRIPTIONS still shows ItemValues.
                    if (controlType == ControlType_Enum.Edit)
                        return propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != 0 ||
                               propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Genexus.Common.Properties.ATT.InputType_Enum.DESCRIPTIONS;
                    // For any type other than Edit, ItemValues shows only for a dynamic combo that
                    // is not fed by a data provider, so a CheckBox gets false here.
                    return controlType == ControlType_Enum.DynamicComboBox &&
                           dataSourceFrom != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DATAPROVIDER;
                case "DataProviderItemValues":
                    dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.DynamicComboBox &&
                           dataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DATAPROVIDER;
                case "ItemDescriptions":
                    dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlType == ControlType_Enum.Edit)
                        return propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Genexus.Common.Properties.ATT.InputType_Enum.DESCRIPTIONS;
                    // The data-provider item strings below use the opposite DataSourceFrom test,
                    // so a dynamic combo shows exactly one of the two pairs.
                    return controlType == ControlType_Enum.DynamicComboBox &&
                           dataSourceFrom != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DATAPROVIDER;
                case "DataProviderItemDescriptions":
                    dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.DynamicComboBox &&
                           dataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DATAPROVIDER;
                case "SortDescriptions":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // A dynamic combo shows the sort flag whatever its source, while an Edit shows
                    // it only when Suggest is nonzero.
                    return controlType == ControlType_Enum.DynamicComboBox ||
                           (controlType == ControlType_Enum.Edit && propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != 0);
                case "FilterOperator":
                case "CaseSensitive":
                case "SuggestMaxItems":                     
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit &&
                           propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != 0;
                case "ControlTitle":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.CheckBox || controlType == ControlType_Enum.RadioButton;
                case "CheckedValue":
                case "UncheckValue":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
                case "RadioDirection":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                case "Conditions":
                case "InstantiatedAttributes":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // Every dynamic combo shows these two settings, whatever its data source.
                    return controlType == ControlType_Enum.DynamicComboBox ||
                           (controlType == ControlType_Enum.Edit &&
                            (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != 0 ||
                             propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Genexus.Common.Properties.ATT.InputType_Enum.DESCRIPTIONS));
                case "EmptyItem":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox ||
                           controlType == ControlType_Enum.RadioButton;
                case "EmptyItemText":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // Both conditions are needed: EmptyItem alone would also be true on an Edit
                    // that carries a stale value.
                    return propertyBag.GetPropertyValue<bool>("EmptyItem") &&
                           (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox ||
                            controlType == ControlType_Enum.RadioButton);
                case "Values":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.RadioButton || controlType == ControlType_Enum.ComboBox;              
                default:
                    // Reached only for a property that names a visible resolver but has no case
                    // here. The message gets the property name and this node's path.
                    throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }
        #endregion

        #region IBaseDesignerNodeValidProperty Members

        /// <inheritdoc />
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            // Returning false marks the given value as invalid. Properties without a rule must not
            // reach here, because the default branch throws.
            switch (propertyName)
            {
                case "ItemValues":
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    // An Edit with suggest or DESCRIPTIONS input needs a value, and the data
                    // source is not consulted.
                    if (controlType == ControlType_Enum.Edit &&
                        (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != 0 ||
                         propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Genexus.Common.Properties.ATT.InputType_Enum.DESCRIPTIONS))
                        return value != null;
                    // In every other case a null value fails only for a dynamic combo fed from
                    // attributes. For example, a RadioButton or a data-provider combo is valid
                    // even with null.
                    return controlType != ControlType_Enum.DynamicComboBox ||
                           dataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DATAPROVIDER || value != null;
                case "ItemDescriptions":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    // Unlike ItemValues, an active Suggest alone does not make descriptions
                    // required for an Edit.
                    if (controlType == ControlType_Enum.Edit &&
                        propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Genexus.Common.Properties.ATT.InputType_Enum.DESCRIPTIONS)
                        return value != null;
                    return controlType != ControlType_Enum.DynamicComboBox ||
                           dataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DATAPROVIDER || value != null;
                case "DataProviderItemValues":
                    // The value passes when the source is not a data provider, when it is null, or
                    // when an item of that name exists in the provider's output SDT. A missing or
                    // non-DataProvider reference resolves to null, and the helper treats null as a
                    // match.
                    return propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DATAPROVIDER ||
                           value == null || SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
                case "DataProviderItemDescriptions":
                    return propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DATAPROVIDER ||
                           value == null || SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
                case "CheckedValue":
                case "UncheckValue":                    
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // The value is cast with as, so a non-string value or an empty string makes a
                    // CheckBox invalid. Any other control type always passes.
                    return controlType != ControlType_Enum.CheckBox || !String.IsNullOrEmpty(value as string);
                default:
                    throw new SDPanelDesignerException(String.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
            }
        }
        #endregion

        #region IGetNodeDefaultValue Members

        /// <inheritdoc />
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // In every case the out value is set and true is returned. An unknown name throws.
            switch (propertyName)
            {
                case "DataProviderItemDescriptions":
                    // The data provider is read from the given bag. A first CHARACTER leaf item of
                    // its output SDT becomes the default, or null when no such item or provider
                    // exists.
                    Genexus.Common.Objects.DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    if (dataProvider != null)                    
                        value = GetFirstSDTItemByType(dataProvider, Genexus.Common.eDBType.CHARACTER);
                    else
                        value = null;                                                        
                    
                    return true;
                case "DataProviderItemValues":
                    dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));                                       
                    // A variable parent without BasedOn is skipped, because GetDataType
                    // dereferences BasedOn. Any parent that is neither an attribute nor a variable
                    // makes GetDataType throw.
                    if (dataProvider != null && !(this.Parent is VariableNode && ((VariableNode)this.Parent).BasedOn == null)) 
                        value = GetFirstSDTItemByType(dataProvider, GetDataType((BaseDesignerNode)this.Parent));
                    else                                                                        
                        value = null;
                    return true;
                case "ItemValues":                                        
                    // Only a variable parent whose BasedOn is a domain gets a default, namely a
                    // new reference to that domain's key. Attribute and filter parents get null.
                    if (this.Parent is VariableNode)
                    {
                        VariableNode variableNode = this.Parent as VariableNode;
                        if (variableNode.BasedOn == null || variableNode.BasedOn.BasedOn != BasedOnType.Domain)
                            value = null;
                        else
                            value = new BasedOnReference(variableNode.BasedOn.ObjKey);
                    }
                    else
                    {
                        value = null;
                    }
                    return true;
                case "EmptyItemText":
                    // The text is chosen by the parent's type. The chosen key string is stored as
                    // is.
                    if (this.Parent is FilterNode)
                    {
                        value = "GX_AllItems";
                        return true;
                    }
                    else
                    {
                        value = "GX_EmptyItemText";
                        return true;
                    }
                default:
                    // Thrown for a property that names a default resolver but has no case here.
                    throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }
        #endregion

        #region IGetTypedObject Members

        /// <inheritdoc />
        public ITypedObject GetTypedObject()
        {            
            // Resolves the typed object from the parent node: an attribute parent gives its
            // attribute object, and a variable parent gives the object its BasedOn key points to.
            // Each returns null when the link is not set or the object is not an ITypedObject.
            if (this.Parent is AttributeNode)
            {
                AttributeNode  attributeNode = this.Parent as AttributeNode;
                if (attributeNode.Attribute != null)
                    return attributeNode.Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject;
                else
                    return null;
            }
            else if (this.Parent is VariableNode)
            {
                VariableNode variabbleNode = this.Parent as VariableNode;
                if (variabbleNode.BasedOn != null)
                    return KBObject.Get(FormDesignerPart.Model, variabbleNode.BasedOn.ObjKey) as ITypedObject;
                else
                    return null;                
            }
            else
            {
                // Any other parent, such as a filter node, is not supported here and throws.
                throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
            }
        }
        #endregion

        #region Class Helper Methods

        /// <inheritdoc />
        public override int GetHelpPageId()
        {
            return 20028;
        }        

        /// <summary>
        /// Returns true when no data provider is given, so validation passes until one is chosen.
        /// Otherwise the value's ToString text is looked up with GetItem on the root of the
        /// provider's OutputSDT structure.
        /// </summary>
        private bool SDTDataProviderContainsItem(Genexus.Common.Objects.DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)            
                return true;                            

            return (((PropertiesObject)dataProvider).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItem(value.ToString()) != null;            
        }

        /// <summary>
        /// Returns null both for a null reference and for a reference whose object is not a
        /// DataProvider, because of the as cast.
        /// </summary>
        private Genexus.Common.Objects.DataProvider KBObjectReferenceToDataProvider(Artech.Architecture.Common.Objects.KBObjectReference objectReference)
        {
            if (objectReference == null)
                return null;
            else
                return objectReference.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.DataProvider;
        }
        
        /// <summary>
        /// Walks the items returned by GetItems on the root of the output SDT in order, skipping
        /// items that are not leaves. For example, leaves Id (numeric) then Name (CHARACTER)
        /// searched for CHARACTER give "Name". It returns null when no leaf matches.
        /// </summary>
        private object GetFirstSDTItemByType(Genexus.Common.Objects.DataProvider dataProvider, eDBType type)
        {            
            foreach (Genexus.Common.Parts.SDT.SDTItem item in (((PropertiesObject)dataProvider).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
            {
                if (!item.IsLeafItem)
                    continue;

                if (item.Type == type)
                    return item.Name;
            }
            return null;
        }       

        /// <summary>
        /// An attribute node gives the type of its attribute object, and a variable node gives the
        /// type of the typed object of its BasedOn reference. Any other node throws
        /// SDPanelDesignerException.
        /// </summary>
        private eDBType GetDataType(BaseDesignerNode node)
        {
            if (node is AttributeNode)
                return (((AttributeNode)node).Attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute).Type;
            else if (node is VariableNode)
                return ((Genexus.Common.ITypedObject)((BasedOnReference) ((VariableNode)node).BasedOn).GetTypedObject(FormDesignerPart.Model)).Type;
            else
                throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
        }

        #endregion

        #region Internal Class Methods
        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so the caller must pass a dictionary that
        /// holds none of the keys written here. ControlType is always added first. An unmapped type
        /// adds only that key, with a null text.
        /// </summary>
        internal void SetControlInfoProperties(Dictionary<string, object> properties)
        {            
            properties.Add("ControlType", GetControlTypeValue(this.ControlType));            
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
                default:
                    break;
            }
        }

        /// <summary>
        /// Maps each handled control type to its text form, and returns null for any other value.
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
                    break;
            }
            return null;
        }

        /// <summary>
        /// A dynamic combo box passes both sets of settings, attribute-based and
        /// data-provider-based, whenever they are set, together with the DataSourceFrom text. Item
        /// values and descriptions are written here for any BasedOn kind.
        /// </summary>
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            // The integer InputType is written here even though that property is visible only for
            // Edit controls.
            properties.Add("InputType", (int)this.InputType);
            if (this.ItemValues != null)            
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
            
            if (this.ItemDescriptions != null)
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

            if (this.DataProviderItemValues != null)            
                properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);            
            
            if (this.DataProviderItemDescriptions != null)            
                properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
            
            if (this.DataProvider != null)            
                properties.Add("DataProvider", this.DataProvider);                        
            
            if (this.Parameters != null)            
                properties.Add("DataProviderParameters", this.Parameters.Data);
            
            if (this.InstantiatedAttributes != null)            
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            
            if (this.Conditions != null)            
                properties.Add("ControlWhere", this.Conditions.Data);
            
            // A DataSourceFrom value other than these two writes no DataSourceFrom key.
            if (this.DataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.GX_ATT)
                properties.Add("DataSourceFrom", "Attributes");
            else if (this.DataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DATAPROVIDER)
                properties.Add("DataSourceFrom", "DataProvider");

            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("AddEmptyItem", this.EmptyItem);
            // Here EmptyItemText is written even when EmptyItem is false, while the ComboBox and
            // RadioButton branches write it only when EmptyItem is true.
            properties.Add("EmptyItemText", this.EmptyItemText);
        }

        /// <summary>
        /// The flag is always written, and its text only when the flag is on. Values and
        /// ControlTitle are written only when they are set.
        /// </summary>
        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("AddEmptyItem", this.EmptyItem);
            if (this.EmptyItem)
                properties.Add("EmptyItemText", this.EmptyItemText);

            if (this.Values != null)            
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
            
            if (this.ControlTitle != null)            
                properties.Add("ControlTitle", this.ControlTitle);
        }                

        /// <summary>
        /// ControlTitle is optional. The check and uncheck values are always added, even when null,
        /// because validity is enforced only through IsValid.
        /// </summary>
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (this.ControlTitle != null)            
                properties.Add("ControlTitle", this.ControlTitle);
            
            properties.Add("ControlCheckValue", this.CheckedValue);
            properties.Add("ControlUnCheckValue", this.UncheckValue);
        }

        /// <summary>
        /// The direction is always written as an integer. Values, title and empty-item text follow
        /// the same rules as in the ComboBox branch.
        /// </summary>
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlDirection", (int)this.RadioDirection);
            if (this.Values != null)
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
            
            if (this.ControlTitle != null)            
                properties.Add("ControlTitle", this.ControlTitle);

            properties.Add("AddEmptyItem", this.EmptyItem);
            if (this.EmptyItem)
                properties.Add("EmptyItemText", this.EmptyItemText);
        }

        /// <summary>
        /// The input type and suggest mode are always written as integers, under InputType and
        /// EditAutocomplete.
        /// </summary>
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {            
            properties.Add("InputType", (int)this.InputType);
            properties.Add("EditAutocomplete", (int)this.Suggest);

            // Only domain-based item references are written for an Edit. A reference of any other
            // BasedOn kind is left out, unlike in the dynamic-combo branch.
            if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Domain)
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model,  this.ItemValues.ObjKey).Name);

            if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Domain)
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

            // A condition text that is empty or made only of whitespace is skipped.
            if (this.Conditions != null && !String.IsNullOrEmpty(this.Conditions.Data.Trim()))                
                properties.Add("ControlWhere", this.Conditions.Data);

            if (this.InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);

            // The suggest settings are written whatever the Suggest value is, including the
            // max-items count and case sensitivity, which only this branch emits.
            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("MaxItems", this.SuggestMaxItems);
            properties.Add("CaseSensitive", this.CaseSensitive);
        }
        #endregion       
    }
}
