/*
 * Describes, as a designer node, how the control for its parent variable or attribute is
 * presented: control type, suggest behaviour, data source, item values and descriptions, empty
 * item, check-box values and fixed value lists. Every property is kept in the node's property bag
 * under a key equal to its own name, and the resolver attributes link properties to the resolver
 * methods below. Those methods read sibling values from the IPropertyBag they receive and switch
 * on the same name strings. SetControlInfoProperties then flattens the settings into a dictionary
 * of output keys, using one writer per control type. Data provider references are resolved through
 * FormDesignerPart.Model to their output SDT, and that SDT's leaf items supply defaults and
 * validation.
 */
using System;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Attributes;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Util;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Properties;
using System.Collections.Generic;
using Artech.Genexus.Common.Objects.Types;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.WP;
using LanviRa.Resources;
using System.ComponentModel;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false,
        "LanviRa.Resources.Icons, ControlInfo",
        typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
    {
        #region Properties

        /// <summary>
        /// ControlType drives nearly every visibility and validity rule below and selects which
        /// writer SetControlInfoProperties calls.
        /// </summary>
        [Category("Control Info")]
        [Description("")]        
        [NodePropertyDefinition]
        public ControlType_Enum ControlType
        {
            // The bag key must equal the property name, because the resolver switches look
            // properties up by these same literal strings; renaming one side alone makes the
            // resolvers throw or read defaults.
            get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
            set { this.SetPropertyValue("ControlType", value); }
        }

        /// <summary>
        /// The resolvers treat any nonzero Suggest value as suggest being on for an Edit control.
        /// That turns on CaseSensitive, SuggestMaxItems, FilterOperator and SortDescriptions and
        /// makes ItemValues required.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(default(Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum))]
        public ATT.Suggest_Enum Suggest
        {
            get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
            set { this.SetPropertyValue("Suggest", value); }
        }

        /// <summary>
        /// An InputType of Descriptions on an Edit control makes ItemDescriptions and ItemValues
        /// visible and required, and also shows Conditions and InstantiatedAttributes.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.InputType_Enum InputType
        {
            get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
            set { this.SetPropertyValue("InputType", value); }
        }

        /// <summary>
        /// For a dynamic combo box this chooses between attribute-based items
        /// (ItemValues/ItemDescriptions) and data-provider items (DataProvider, Parameters,
        /// DataProviderItemValues/Descriptions). The default is Attributes.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)]
        [Category("Control Info")]
        public Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum DataSourceFrom
        {
            get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
            set { this.SetPropertyValue("DataSourceFrom", value); }
        }

        /// <summary>
        /// This is a stored reference, turned into a DataProvider object on demand by
        /// KBObjectReferenceToDataProvider. A null reference, or one that does not resolve to a
        /// DataProvider, makes the data-provider defaults return null and the item checks pass.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        public Jalnora.Architecture.Common.Objects.KBObjectReference DataProvider
        {
            get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider"); }
            set { this.SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// Written out unchanged as DataProviderParameters from its Data value whenever it is
        /// non-null, whatever the current data source is.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        public ObjectParametersType Parameters
        {
            get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
            set { this.SetPropertyValue("Parameters", value); }
        }

        /// <summary>
        /// The default comes from the parent variable when that variable is based on an attribute;
        /// see the ItemValues case of GetDefaultValue.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public BasedOnReference ItemValues
        {
            get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
            set { this.SetPropertyValue("ItemValues", value); }
        }

        /// <summary>
        /// There is no default resolver here. The writers emit this only when the reference is
        /// based on an attribute, so other reference kinds are silently left out of the output.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        public BasedOnReference ItemDescriptions
        {
            get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
            set { this.SetPropertyValue("ItemDescriptions", value); }
        }

        /// <summary>
        /// Holds the name of a leaf item in the chosen data provider's output SDT, not an attribute
        /// reference. The default is the first leaf whose type matches the parent's data type.
        /// </summary>
        [Category("Control Info")]
        [Description("ItemValues")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        public string DataProviderItemValues
        {
            get { return GetPropertyValue<string>("DataProviderItemValues"); }
            set { this.SetPropertyValue("DataProviderItemValues", value); }
        }

        /// <summary>
        /// Also names a leaf item of the data provider's output SDT. The default is the first
        /// VARCHAR leaf.
        /// </summary>
        [Category("Control Info")]
        [Description("ItemDescriptions")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        public string DataProviderItemDescriptions
        {
            get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { this.SetPropertyValue("DataProviderItemDescriptions", value); }
        }

        /// <summary>
        /// Defaults to true and is written as ControlSortDescription for both Edit and dynamic
        /// combo box controls.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DefaultValue(true)]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public bool SortDescriptions
        {
            get { return GetPropertyValue<bool>("SortDescriptions"); }
            set { this.SetPropertyValue("SortDescriptions", value); }
        }

        /// <summary>
        /// Written as its integer value by both the Edit and dynamic combo box writers, even when
        /// the visibility rules hide it.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        public Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum FilterOperator
        {
            get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
            set { this.SetPropertyValue("FilterOperator", value); }
        }

        /// <summary>
        /// Emitted only by the Edit writer; it is visible only while suggest is on.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        public bool CaseSensitive
        {
            get { return GetPropertyValue<bool>("CaseSensitive"); }
            set { this.SetPropertyValue("CaseSensitive", value); }
        }

        /// <summary>
        /// Defaults to 5 and is emitted by the Edit writer under the key MaxItems.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DefaultValue(5)]
        [DescriptionHelper("Maximum number of records used in suggest")]
        public int SuggestMaxItems
        {
            get { return GetPropertyValue<int>("SuggestMaxItems"); }
            set { this.SetPropertyValue("SuggestMaxItems", value); }
        }

        /// <summary>
        /// Shown for dynamic combo boxes, combo boxes and radio buttons. It also gates whether
        /// EmptyItemText is visible.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(false)]
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        public bool EmptyItem
        {
            get { return GetPropertyValue<bool>("EmptyItem"); }
            set { this.SetPropertyValue("EmptyItem", value); }
        }

        /// <summary>
        /// The default depends on the parent node's type; see the EmptyItemText case of
        /// GetDefaultValue.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        [NodePropertyDefinition]
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        public string EmptyItemText
        {
            get { return GetPropertyValue<string>("EmptyItemText"); }
            set { this.SetPropertyValue("EmptyItemText", value); }
        }

        /// <summary>
        /// Visible only for check boxes and radio buttons, although the combo box writer also emits
        /// it when it is non-null.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public string ControlTitle
        {
            get { return GetPropertyValue<string>("ControlTitle"); }
            set { this.SetPropertyValue("ControlTitle", value); }
        }

        /// <summary>
        /// For a check box, both this value and UncheckValue must be non-empty strings to pass
        /// IsValid.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        public string CheckedValue
        {
            get { return GetPropertyValue<string>("CheckedValue"); }
            set { this.SetPropertyValue("CheckedValue", value); }
        }

        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        public string UncheckValue
        {
            get { return GetPropertyValue<string>("UncheckValue"); }
            set { this.SetPropertyValue("UncheckValue", value); }
        }

        /// <summary>
        /// Written as its integer value under ControlDirection, and only for radio buttons.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [DefaultValue(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Horizontal)]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.RadioDirection_Enum RadioDirection
        {
            get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
            set { this.SetPropertyValue("RadioDirection", value); }
        }

        /// <summary>
        /// For an Edit control this is written only when its Data is not blank. The dynamic combo
        /// box writer emits it whenever it is non-null.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { this.SetPropertyValue("Conditions", value); }
        }

        /// <summary>
        /// Emitted under the key ControlRestrictedBy from its Data value whenever it is non-null.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        public ParseAttributesList InstantiatedAttributes
        {
            get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
            set { this.SetPropertyValue("InstantiatedAttributes", value); }
        }

        /// <summary>
        /// Serialized for combo boxes and radio buttons through the TypeDescriptor converter
        /// registered for its type.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.CT_GXTXVAL_type Values
        {
            get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.CT_GXTXVAL_type>("Values"); }
            set { this.SetPropertyValue("Values", value); }
        }

        #endregion

        #region Resolvers

        /// <summary>
        /// Supplies defaults for the properties tagged with a default-value resolver. The parent
        /// node and the passed bag decide each value, and every handled case returns true even when
        /// the value it produces is null.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            DataProvider dataProvider = null;
            VariableNode variableNode;
            switch (propertyName)
            {
                // Only a variable parent whose BasedOn points at an attribute yields a default. In
                // that case the value references the same object key, so the item values follow
                // the attribute the variable is based on.
                case "ItemValues":
                    if (this.Parent is VariableNode)
                    {
                        variableNode = this.Parent as VariableNode;
                        if (variableNode.BasedOn == null)
                        {
                            value = null;
                        }
                        else if (variableNode.BasedOn.BasedOn == BasedOnType.Attribute)
                        {
                            // A new reference is built from the variable's ObjKey. For example, a
                            // variable based on attribute CustomerId gets ItemValues pointing at
                            // CustomerId.
                            value = 
                                new BasedOnReference(variableNode.BasedOn.ObjKey);
                        }
                        else
                        {
                            value = null;
                        }
                    }
                    else
                    {
                        value = null;
                    }
                    break;

                // The data provider comes from the bag, not from this node's getter. A variable
                // parent must have a BasedOn, because GetDataType reads it; an attribute parent is
                // accepted as it stands.
                case "DataProviderItemValues":
                    dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider"));
                    value = null;
                    variableNode = this.Parent as VariableNode;
                    if (dataProvider != null && (variableNode == null || variableNode.BasedOn != null))
                    {
                        // Any parent other than an attribute or variable node makes GetDataType
                        // throw, so the lookup is only reached for those two parents or a null
                        // parent.
                        Jalnora.Genexus.Common.eDBType type = GetDataType(this.Parent as BaseDesignerNode);
                        value = GetFirstSDTItemByType(dataProvider, type);
                    }
                    break;

                case "DataProviderItemDescriptions":
                    dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider"));
                    value = null;
                    if (dataProvider != null)
                    {
                        // The descriptions default ignores the parent's type and always looks for
                        // a VARCHAR leaf, because descriptions are shown as text.
                        value = GetFirstSDTItemByType(dataProvider, Jalnora.Genexus.Common.eDBType.VARCHAR);
                    }
                    break;

                // Inside a filter node the empty entry means no restriction, so that case gets the
                // GX_AllItems token; every other parent gets GX_EmptyItemText.
                case "EmptyItemText":
                    if (!(this.Parent is FilterNode))                    
                        value = "GX_EmptyItemText";
                     else
                        value = "GX_AllItems";
                    break;

                // Any property that declares a default resolver but has no case here throws.
                // Adding such an attribute therefore needs a matching case.
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented,
                                                                                propertyName, this.Path));
            }

            return true;
        }

        /// <summary>
        /// Decides whether each property is shown by reading sibling values from the passed bag.
        /// The answer always reflects that bag rather than this node's stored getters.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            //INodeIsVisibleProperty
            switch (propertyName)
            {
                // The data provider reference and its parameters apply only when a dynamic combo
                // box takes its items from a data provider.
                case "DataProvider":
                case "Parameters":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox &&
                            propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider);
                case "DataProviderItemDescriptions":
                case "DataProviderItemValues":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox) &&
                           (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider);
                // Example: an Edit with InputType Descriptions shows the property. A dynamic combo
                // box shows it for any data source except DataProvider, and every other control
                // type hides it.
                case "ItemDescriptions":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit) ?
                            propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions :
                            (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox &&
                             propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider);
                // Like ItemDescriptions, except that an Edit also shows it whenever suggest is on.
                // For example, Edit with Suggest nonzero and InputType Values gives true.
                case "ItemValues":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit) ?
                            (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != 0 ||
                             propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions) :
                            (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox &&
                             propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider);
                // Filtering applies to every dynamic combo box, whatever its data source, and to
                // Edit controls only when suggest or description input is in use.
                case "Conditions":
                case "InstantiatedAttributes":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox ||
                           (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit &&
                            (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != 0 ||
                             propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions));
                case "InputType":
                case "Suggest":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
                case "CaseSensitive":
                case "SuggestMaxItems":
                case "FilterOperator":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit &&
                           propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != 0;
                case "EmptyItem":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox ||
                           propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.ComboBox ||
                           propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                case "RadioDirection":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                case "DataSourceFrom":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox;
                case "ControlTitle":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox ||
                           propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                // The text needs EmptyItem to be true and a control type that supports an empty
                // item. For example, ComboBox with EmptyItem false gives false.
                case "EmptyItemText":                    
                    return propertyBag.GetPropertyValue<bool>("EmptyItem") &&
                           (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox ||
                            propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.ComboBox ||
                            propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton);

                case "CheckedValue":
                case "UncheckValue":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
                case "Values":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.ComboBox ||
                           propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                case "SortDescriptions":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox) ||
                            (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != 0);

                // An unhandled property name throws, so every property with a visibility resolver
                // needs a case here.
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented,
                                                                                propertyName , this.Path));
            }
        }

        /// <summary>
        /// Checks a proposed value against the control settings in the bag. Properties that the
        /// current settings do not require always pass.
        /// </summary>
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                // Validated only under a DataProvider data source with a non-null value. The name
                // must then exist among the output SDT root's items.
                case "DataProviderItemDescriptions":
                    return (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider && value != null) ?
                            SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider")), value, true) : true;
                case "DataProviderItemValues":
                    return (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider && value != null) ?
                            SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider")), value, false) : true;
                // The required-ness mirrors the visibility rules: when the property is shown, a
                // null value fails, and when it is hidden any value passes.
                case "ItemDescriptions":                    
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit)
                        return (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions) ?
                               value != null : true;
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox)
                        return (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider) ?
                               value != null : true;
                    return true;
                case "ItemValues":                                        
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit)
                        return (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != 0 ||
                                propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions) ?
                               value != null : true;
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox)
                        return (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider) ?
                               value != null : true;
                    return true;
                // For a check box a null value, an empty string or a non-string value fails,
                // because value as string yields null for non-strings.
                case "CheckedValue":
                case "UncheckValue":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox) ?
                            !string.IsNullOrEmpty(value as string) : true;
                // A property with a validity resolver but no case here throws.
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty,propertyName));
            }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Returns true when no data provider resolves, so there is nothing to check, and false
        /// when the provider has no output SDT. Otherwise it looks the value up by its string form
        /// in the SDT root.
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
                return true;

            Jalnora.Genexus.Common.Objects.SDT outputSDT = GetOutputSDT(dataProvider);
            if (outputSDT == null)
                return false;
            return outputSDT.SDTStructure.Root.GetItem(value.ToString()) != null;
        }

        /// <summary>
        /// Resolves against the current form designer model. Anything that is not a DataProvider
        /// becomes null, and callers treat that as no provider.
        /// </summary>
        private DataProvider KBObjectReferenceToDataProvider(Jalnora.Architecture.Common.Objects.KBObjectReference objectReference)
        {
            if (objectReference == null)
                return null;

            return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
        }

        /// <summary>
        /// Follows the provider's OutputSDT property. A missing reference, or one that does not
        /// resolve to an SDT, gives null.
        /// </summary>
        private Jalnora.Genexus.Common.Objects.SDT GetOutputSDT(DataProvider dataProvider)
        {
            KBObjectReference outputReference = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");
            if (outputReference == null)
                return null;
            return outputReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
        }

        /// <summary>
        /// Walks the items yielded by the root and returns the name of the first leaf whose type
        /// matches. Non-leaf items are skipped and null means no match, so the result depends on
        /// item order.
        /// </summary>
        private object GetFirstSDTItemByType(DataProvider dataProvider, Jalnora.Genexus.Common.eDBType type)
        {
            Jalnora.Genexus.Common.Objects.SDT outputSDT = GetOutputSDT(dataProvider);
            if (outputSDT == null)
                return null;

                foreach (var item in outputSDT.SDTStructure.Root.GetItems<SDTItem>())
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
        /// Reads the data type of the attribute or variable node that owns this control info. Any
        /// other node type throws.
        /// </summary>
        private Jalnora.Genexus.Common.eDBType GetDataType(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node)
        {
            if (node is AttributeNode)
            {
                AttributeNode AttribNode = node as AttributeNode;
                // Resolves the attribute reference in the current model and takes its Type.
                return (AttribNode.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            }
            else if (node is VariableNode)
            {
                VariableNode VarNode = node as VariableNode;
                // Uses the variable's BasedOn typed object, so BasedOn must be non-null here.
                return VarNode.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
            }
            throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Writes the settings into the caller's dictionary. Dictionary.Add throws on duplicate
        /// keys, so the dictionary must not already hold any of these keys. A control type not
        /// listed adds ControlType with a null value and calls no writer.
        /// </summary>
        internal void SetControlInfoProperties(Dictionary<string, object> properties)
        {
            properties.Add("ControlType", GetControlTypeValue(ControlType));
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
        /// Maps the enum to the display strings written into the output. Any other value gives
        /// null.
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
        /// Emits the dynamic combo box settings. Most keys are added only when their value is
        /// non-null. FilterOperator, ControlSortDescription, AddEmptyItem and EmptyItemText are
        /// always added, even when EmptyItem is false.
        /// </summary>
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("InputType", (int)InputType);
            // DataSourceFrom is written only for the Attributes and DataProvider values; any other
            // value leaves the key out.
            if (DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)
            {
                properties.Add("DataSourceFrom", "Attributes");
            }
            else if(DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
            {
                properties.Add("DataSourceFrom", "DataProvider");
            }

            if (this.DataProvider != null)
            {
                // The stored reference is written as the name of the object fetched by its entity
                // key from the current model.
                properties.Add("DataProvider", (KBObject.Get(base.FormDesignerPart.Model, this.DataProvider.EntityKey).Name));                    
            }

            if (this.Parameters != null)
            {
                properties.Add("DataProviderParameters", (this.Parameters.Data));
            }

            if (this.ItemValues != null)
            {
                properties.Add("ControlItemValues", (KBObject.Get(base.FormDesignerPart.Model, this.ItemValues.ObjKey).Name));
            }

            if (this.ItemDescriptions != null)
            {
                if (this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
                {
                    // Item values are written whatever their BasedOn kind, but descriptions only
                    // when based on an attribute.
                    properties.Add("ControlItemDescription", (KBObject.Get(base.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name));                        
                }
            }

            if (this.DataProviderItemValues != null)
            {
                properties.Add("DPItemValuesFieldSpecifier", (this.DataProviderItemValues));                    
            }
            
            if (this.DataProviderItemDescriptions != null)
            {
                properties.Add("DPItemDescriptionFieldSpecifier", (this.DataProviderItemDescriptions));                    
            }

            if (this.Conditions != null)
            {
                properties.Add("ControlWhere", this.Conditions.Data);
            }
            if (this.InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            }
            // These four keys are written unconditionally, so a dynamic combo box always carries
            // them even when the visibility rules hide them.
            properties.Add("FilterOperator", (int)FilterOperator);
            properties.Add("ControlSortDescription", SortDescriptions);
            properties.Add("AddEmptyItem", EmptyItem);
            properties.Add("EmptyItemText", EmptyItemText);
        }

        /// <summary>
        /// Combo box output adds EmptyItemText only when EmptyItem is true, unlike the dynamic
        /// combo box writer.
        /// </summary>
        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
                properties.Add("ControlTitle", ControlTitle);
            properties.Add("AddEmptyItem", EmptyItem);
            if (EmptyItem)
                properties.Add("EmptyItemText", EmptyItemText);
            // Values is converted to a string with its TypeDescriptor converter so that the fixed
            // list fits into one dictionary entry.
            if (this.Values != null)
                properties.Add("ControlValues",
                    TypeDescriptor.GetConverter(Values).ConvertToString(Values));
        }

        /// <summary>
        /// CheckedValue and UncheckValue are always added, even when null; IsValid is what demands
        /// that they are non-empty.
        /// </summary>
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
                if (ControlTitle != null)
                    properties.Add("ControlTitle", ControlTitle);
                properties.Add("ControlCheckValue", CheckedValue);                
                properties.Add("ControlUnCheckValue", UncheckValue);                
        }

        /// <summary>
        /// Radio buttons combine the combo box outputs (title, values, empty item) with
        /// ControlDirection.
        /// </summary>
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
                if (ControlTitle != null)
                    properties.Add("ControlTitle", ControlTitle);
                if (this.Values != null)
                    properties.Add("ControlValues",
                        TypeDescriptor.GetConverter(Values).ConvertToString(Values));
                // The direction is stored as the enum's integer value.
                properties.Add("ControlDirection", (int)RadioDirection);
                properties.Add("AddEmptyItem", EmptyItem);
                if (EmptyItem)
                    properties.Add("EmptyItemText", EmptyItemText);
        }

        /// <summary>
        /// Writes the Edit settings. The suggest setting goes out as EditAutocomplete, and the
        /// suggest-related values are written even when suggest is off.
        /// </summary>
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {            
                properties.Add("EditAutocomplete", (int)Suggest);                
                properties.Add("InputType", (int)InputType);

                if(ItemValues != null)
                {
                    // Only attribute-based item references are written, each by the name of the
                    // object under its key.
                    if(ItemValues.BasedOn == BasedOnType.Attribute)
                    {
                        properties.Add("ControlItemValues", KBObject.Get(base.FormDesignerPart.Model, ItemValues.ObjKey).Name);                            
                    }
                }
                if (ItemDescriptions != null)
                {
                    if (ItemDescriptions.BasedOn == BasedOnType.Attribute)
                    {
                        properties.Add("ControlItemDescription", (KBObject.Get(base.FormDesignerPart.Model, ItemDescriptions.ObjKey).Name));                            
                    }
                }
                // Whitespace-only condition text is treated as no condition and left out.
                if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
                {
                    properties.Add("ControlWhere", this.Conditions.Data);                        
                }
                if (this.InstantiatedAttributes != null)
                {
                    properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);                    
                }
                // These four keys are always added for Edit controls.
                properties.Add("FilterOperator", (int)FilterOperator);
                properties.Add("MaxItems", SuggestMaxItems);
                properties.Add("ControlSortDescription", SortDescriptions);
                properties.Add("CaseSensitive", CaseSensitive);
        }

        #endregion

        #region IGetTypedObject implementation

        /// <summary>
        /// Returns the typed object behind the parent: the variable's BasedOn object or the
        /// attribute itself. It returns null when either reference is missing and throws for any
        /// other parent type.
        /// </summary>
        public Jalnora.Genexus.Common.ITypedObject GetTypedObject()
        {
            if (this.Parent is VariableNode)
            {
                if ((this.Parent as VariableNode).BasedOn == null)
                    return null;
                // The variable's BasedOn key is looked up in the current model and cast; anything
                // that is not a typed object gives null.
                return (KBObject.Get(base.FormDesignerPart.Model, ((this.Parent as VariableNode).BasedOn).ObjKey) as Jalnora.Genexus.Common.ITypedObject);
            }
            else if (this.Parent is AttributeNode)
            {
                if ((this.Parent as AttributeNode).Attribute != null)
                {
                    return ((this.Parent as AttributeNode).Attribute.GetKBObject(base.FormDesignerPart.Model) as Jalnora.Genexus.Common.ITypedObject);
                }
                else
                    return null;
            }
            else
                throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
        }

        #endregion

        #region Help

        /// <summary>
        /// Returns a fixed help page identifier for this node.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }

        #endregion
    }
}
