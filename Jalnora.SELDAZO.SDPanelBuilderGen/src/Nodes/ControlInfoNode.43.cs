/*
 * Describes one control in a panel designer and decides how it renders: an edit, check box, static
 * or dynamic combo box, or radio button. Each property is read from and written to the node's
 * property bag by name. The designer calls IsVisibleProperty, IsValid and GetDefaultValue with a
 * property name and the current bag. These read ControlType and a few dependent selectors
 * (Suggest, InputType, DataSourceFrom, EmptyItem) to decide which other properties apply. Data
 * types and typed objects come from the parent node, which must be an AttributeNode or a
 * VariableNode; some paths throw for other parents. SetControlInfoProperties then flattens the
 * applicable values into a string-keyed dictionary for the generation report.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    using System.ComponentModel;
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Properties;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
    using Artech.Udm.Framework;
    using Genexus.Common;
    using Genexus.Common.CustomTypes;
    using Genexus.Common.Objects;
    using Genexus.Common.Parts.SDT;
    using Genexus.Common.Properties;
    using LanviRa.Resources;

    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons),
        ImageProperties = "ControlType", InternalNameVisible = false)]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue,
        IGetTypedObject
    {
        #region Properties

        /// <summary>
        /// ControlType is the main selector: nearly every visibility and validity rule below reads
        /// it first, and SetControlInfoProperties switches on it to choose which keys to emit, so
        /// adding a control type means extending all of those switches.
        /// </summary>
        [Category("Control Info")]
        [Description("")]
        [NodePropertyDefinition]
        public ControlType_Enum ControlType
        {
            get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
            set { SetPropertyValue("ControlType", value); }
        }

        /// <summary>
        /// Shown only for Edit controls. Any value other than the enum default counts as suggest
        /// being on. That makes SuggestMaxItems, FilterOperator and CaseSensitive visible, and
        /// makes ItemValues visible and required.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(default(ATT.Suggest_Enum))]
        public ATT.Suggest_Enum Suggest
        {
            get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
            set { SetPropertyValue("Suggest", value); }
        }

        /// <summary>
        /// Shown only for Edit controls. When it equals Descriptions, both ItemValues and
        /// ItemDescriptions become visible and must be non-null. The dynamic combo report also
        /// writes it as an integer.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.InputType_Enum InputType
        {
            get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
            set { SetPropertyValue("InputType", value); }
        }

        /// <summary>
        /// Shown only for DynamicComboBox. The DataProvider value switches the control from the
        /// attribute-based ItemValues/ItemDescriptions to the DataProvider, Parameters and
        /// DataProviderItem* group; IsVisibleProperty uses opposite conditions so only one group
        /// shows.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(default(ATT.DataSourceFrom_Enum))]
        public ATT.DataSourceFrom_Enum DataSourceFrom
        {
            get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
            set { SetPropertyValue("DataSourceFrom", value); }
        }

        /// <summary>
        /// The output SDT of the referenced object supplies both the default names and the
        /// validation lookup for DataProviderItemValues and DataProviderItemDescriptions. A null
        /// reference gives null defaults and lets any item name pass validation.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// Visible under the same rule as DataProvider. The report copies its raw Data text under
        /// the key DataProviderParameters.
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
        /// For a VariableNode parent whose BasedOn points at a KBObject, the default is a new
        /// reference to that object key; other parents default to null. When visible, IsValid
        /// requires it to be non-null: Edit with suggest on or Descriptions input, or
        /// DynamicComboBox not fed by a DataProvider.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [DescriptionHelper(
            "Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes."
        )]
        public BasedOnReference ItemValues
        {
            get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
            set { SetPropertyValue("ItemValues", value); }
        }

        /// <summary>
        /// Unlike ItemValues, for an Edit this is visible and required only when InputType is
        /// Descriptions; suggest alone does not bring it in. The report writes its object name only
        /// when it is KBObject-based.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [DescriptionHelper(
            "Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes."
        )]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        public BasedOnReference ItemDescriptions
        {
            get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
            set { SetPropertyValue("ItemDescriptions", value); }
        }

        /// <summary>
        /// Holds the name of an item in the data provider's output SDT. The default is the first
        /// leaf item whose type equals the parent's data type: with leaves Id (numeric) then Name
        /// (character) and a numeric parent attribute, it defaults to "Id". Validation checks that
        /// the name exists at the SDT root.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeDefaultValueResolver(
            "ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeValidResolver(
            "ControlType:InputType:DataSourceFrom:DataProvider")]
        [Description("ItemValues")]
        [DescriptionHelper(
            "Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes."
        )]
        public string DataProviderItemValues
        {
            get { return GetPropertyValue<string>("DataProviderItemValues"); }
            set { SetPropertyValue("DataProviderItemValues", value); }
        }

        /// <summary>
        /// The default is the first leaf item of the output SDT whose type matches the fixed
        /// eDBType value used in GetDefaultValue, regardless of the parent's type. Validation uses
        /// the same root-name lookup as DataProviderItemValues.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeValidResolver(
            "ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver(
            "ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [Description("ItemDescriptions")]
        [DescriptionHelper(
            "Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes."
        )]
        public string DataProviderItemDescriptions
        {
            get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { SetPropertyValue("DataProviderItemDescriptions", value); }
        }

        /// <summary>
        /// Defaults to true. Visible for every DynamicComboBox, and for an Edit only when suggest
        /// is on. Both the edit and the dynamic combo reports write it under
        /// ControlSortDescription.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DefaultValue(true)]
        [DescriptionHelper(
            "Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes."
        )]
        public bool SortDescriptions
        {
            get { return GetPropertyValue<bool>("SortDescriptions"); }
            set { SetPropertyValue("SortDescriptions", value); }
        }

        /// <summary>
        /// FilterOperator and CaseSensitive are visible only for an Edit with suggest on.
        /// FilterOperator is still written as an integer in the dynamic combo report.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        public ATT.FilterOperator_Enum FilterOperator
        {
            get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
            set { SetPropertyValue("FilterOperator", value); }
        }

        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        public bool CaseSensitive
        {
            get { return GetPropertyValue<bool>("CaseSensitive"); }
            set { SetPropertyValue("CaseSensitive", value); }
        }

        /// <summary>
        /// Defaults to 5 and is visible only for an Edit with suggest on. Only the edit report
        /// writes it, under MaxItems.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DefaultValue(5)]
        [DescriptionHelper("Maximum number of records used in suggest")]
        public int SuggestMaxItems
        {
            get { return GetPropertyValue<int>("SuggestMaxItems"); }
            set { SetPropertyValue("SuggestMaxItems", value); }
        }

        /// <summary>
        /// Visible for DynamicComboBox, ComboBox and RadioButton. It controls whether EmptyItemText
        /// is visible, and for combo and radio reports whether EmptyItemText is written at all.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(false)]
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        public bool EmptyItem
        {
            get { return GetPropertyValue<bool>("EmptyItem"); }
            set { SetPropertyValue("EmptyItem", value); }
        }

        /// <summary>
        /// The default text depends on the parent: "GX_AllItems" under a FilterNode, otherwise
        /// "GX_EmptyItemText". It is visible only while EmptyItem is true. The dynamic combo report
        /// writes it whatever EmptyItem holds.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        public string EmptyItemText
        {
            get { return GetPropertyValue<string>("EmptyItemText"); }
            set { SetPropertyValue("EmptyItemText", value); }
        }

        /// <summary>
        /// Visible only for CheckBox and RadioButton. The check box, combo box and radio button
        /// reports all write it whenever it is non-null.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public string ControlTitle
        {
            get { return GetPropertyValue<string>("ControlTitle"); }
            set { SetPropertyValue("ControlTitle", value); }
        }

        /// <summary>
        /// CheckedValue and UncheckValue are visible only for CheckBox. For a CheckBox both must be
        /// non-empty strings; for any other control type IsValid accepts them.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        public string CheckedValue
        {
            get { return GetPropertyValue<string>("CheckedValue"); }
            set { SetPropertyValue("CheckedValue", value); }
        }

        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        public string UncheckValue
        {
            get { return GetPropertyValue<string>("UncheckValue"); }
            set { SetPropertyValue("UncheckValue", value); }
        }

        /// <summary>
        /// Visible only for RadioButton. The report writes its integer value under
        /// ControlDirection.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue((SDTITEM.RadioDirection_Enum)1)]
        public ATT.RadioDirection_Enum RadioDirection
        {
            get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
            set { SetPropertyValue("RadioDirection", value); }
        }

        /// <summary>
        /// Visible for every DynamicComboBox, and for an Edit with suggest on or Descriptions
        /// input. The edit report skips it when its Data is blank after trimming; the dynamic combo
        /// report writes Data whenever the object is non-null.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }

        /// <summary>
        /// Same visibility rule as Conditions. When non-null, its Data is written under
        /// ControlRestrictedBy.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        public ParseAttributesList InstantiatedAttributes
        {
            get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
            set { SetPropertyValue("InstantiatedAttributes", value); }
        }

        /// <summary>
        /// Visible for ComboBox and RadioButton only. The report turns it into text through its
        /// TypeDescriptor converter and writes it under ControlValues.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public CT_GXTXVAL_type Values
        {
            get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
            set { SetPropertyValue("Values", value); }
        }

        #endregion
        #region INodeGetDefaultValue Member

        /// <summary>
        /// Returns true for every name it handles, even when the computed value is null, so null is
        /// a real default here. Any other name throws, naming the property and this node's Path, so
        /// each property marked with a default resolver needs a case here. Every branch must assign
        /// the out value.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ItemValues":
                    // Only a VariableNode parent can supply this default; attribute and other
                    // parents get null.
                    if (Parent is VariableNode)
                    {
                        BasedOnReference basedOn = ((VariableNode)Parent).BasedOn;

                        if (basedOn != null)
                        {
                            // Only a reference based on a KBObject is carried over, and as a fresh
                            // BasedOnReference built from its object key; other based-on kinds
                            // give null.
                            if (basedOn.BasedOn == BasedOnType.KBObject)
                            {
                                value = new BasedOnReference(basedOn.ObjKey);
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
                    }
                    else
                    {
                        value = null;
                    }
                    break;
                case "DataProviderItemValues":
                    {
                        // The DataProvider is read from the passed-in bag rather than from this
                        // node's stored value, so the default follows a value that is being edited
                        // but not yet saved.
                        DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));

                        if ((dataProvider != null))
                        {
                            // GetDataType throws when the parent is neither an AttributeNode nor a
                            // VariableNode, so this default needs one of those parents.
                            eDBType type = this.GetDataType((BaseDesignerNode)this.Parent);
                            value = GetFirstSDTItemByType(dataProvider, type);
                        }
                        else
                        {
                            value = null;
                        }
                    }
                    break;
                case "DataProviderItemDescriptions":
                    {
                        DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));

                        if ((dataProvider != null))
                        {
                            // Descriptions are matched on a fixed type, not on the parent's type,
                            // so a value item and a description item can differ in type.
                            value = GetFirstSDTItemByType(dataProvider, (eDBType)5);
                        }
                        else
                        {
                            value = null;
                        }
                    }
                    break;
                case "EmptyItemText":
                    // A control under a FilterNode gets the all-items text; any other parent gets
                    // the empty-item text.
                    if (Parent is FilterNode)
                    {
                        value = "GX_AllItems";
                    }
                    else
                    {
                        value = "GX_EmptyItemText";
                    }

                    break;

                default:
                    // An unhandled name is a programming error, not a user error, so it raises
                    // rather than returning false.
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented,
                        propertyName, Path));
            }
            return true;
        }

        #endregion

        #region INodeIsVisibleProperty Member
        /// <summary>
        /// Every case reads its selectors from the passed-in bag, so visibility follows pending
        /// edits. Unknown names throw, so any property carrying a visible resolver attribute needs
        /// a case here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Suggest":
                case "InputType":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;

                case "SuggestMaxItems":
                case "FilterOperator":
                case "CaseSensitive":
                    switch (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType"))
                    {
                        case ControlType_Enum.Edit:
                            // Any non-default Suggest value counts as suggest being on.
                            return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != default(ATT.Suggest_Enum);

                        default:
                            return false;
                    }

                case "DataSourceFrom":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox;

                case "DataProvider":
                case "Parameters":
                case "DataProviderItemDescriptions":
                case "DataProviderItemValues":
                    switch (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType"))
                    {
                        case ControlType_Enum.DynamicComboBox:
                            // DataProvider-fed fields show only for a DynamicComboBox whose source
                            // is DataProvider. For example, DynamicComboBox with Attributes hides
                            // them and shows ItemValues and ItemDescriptions instead.
                            return propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") ==
                                   ATT.DataSourceFrom_Enum.DataProvider;

                        default:
                            return false;
                    }

                case "ItemValues":
                    switch (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType"))
                    {
                        case ControlType_Enum.DynamicComboBox:
                            return propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") !=
                                   ATT.DataSourceFrom_Enum.DataProvider;

                        case ControlType_Enum.Edit:
                            // For an Edit, item values are needed either to supply suggest options
                            // or to map descriptions back to values.
                            return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") !=
                                   default(ATT.Suggest_Enum)
                                   ||
                                   propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") ==
                                   ATT.InputType_Enum.Descriptions;

                        default:
                            return false;
                    }

                case "ItemDescriptions":
                    switch (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType"))
                    {
                        case ControlType_Enum.DynamicComboBox:
                            return propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") !=
                                   ATT.DataSourceFrom_Enum.DataProvider;

                        case ControlType_Enum.Edit:
                            // An Edit shows descriptions only in Descriptions input mode; suggest
                            // alone keeps this hidden.
                            return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") ==
                                   ATT.InputType_Enum.Descriptions;

                        default:
                            return false;
                    }

                case "SortDescriptions":
                    switch (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType"))
                    {
                        case ControlType_Enum.DynamicComboBox:
                            // Every dynamic combo can sort descriptions, whatever its source.
                            return true;

                        case ControlType_Enum.Edit:
                            return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != default(ATT.Suggest_Enum);

                        default:
                            return false;
                    }

                case "Conditions":
                case "InstantiatedAttributes":
                    switch (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType"))
                    {
                        case ControlType_Enum.DynamicComboBox:
                            return true;

                        case ControlType_Enum.Edit:
                            return
                                propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != default(ATT.Suggest_Enum)
                                || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;

                        default:
                            return false;
                    }

                case "EmptyItem":
                    switch (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType"))
                    {
                        case ControlType_Enum.DynamicComboBox:
                        case ControlType_Enum.ComboBox:
                        case ControlType_Enum.RadioButton:
                            return true;

                        default:
                            return false;
                    }

                case "EmptyItemText":
                    switch (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType"))
                    {
                        case ControlType_Enum.DynamicComboBox:
                        case ControlType_Enum.ComboBox:
                        case ControlType_Enum.RadioButton:
                            // For the three list-style controls, the text field follows the
                            // EmptyItem flag in the bag.
                            return (propertyBag.GetPropertyValue<bool>("EmptyItem"));

                        default:
                            return false;
                    }

                case "ControlTitle":
                    // Both comparisons reread ControlType from the bag; only CheckBox and
                    // RadioButton show a title.
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox
                        || propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton);

                case "CheckedValue":
                case "UncheckValue":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox);

                case "Values":
                    switch (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType"))
                    {
                        case ControlType_Enum.ComboBox:
                        case ControlType_Enum.RadioButton:
                            return true;

                        default:
                            return false;
                    }

                case "RadioDirection":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton);

                default:
                    // An unhandled name throws instead of defaulting to hidden.
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented,
                        propertyName, Path));
            }
        }

        #endregion

        #region INodeValidProperty Member
        /// <summary>
        /// Returns false only where a property is required or must match the data provider. Cases
        /// whose condition does not hold break out of the inner switch and reach the final return
        /// true. The requirements mirror the visibility rules, so a hidden property is never
        /// required. Unknown names throw.
        /// </summary>
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "ItemValues":
                    switch (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType"))
                    {
                        case ControlType_Enum.Edit:
                            if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != default(ATT.Suggest_Enum)
                                || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                            {
                                // Here the property is visible and therefore required, so null is
                                // invalid.
                                return value != null;
                            }
                            break;

                        case ControlType_Enum.DynamicComboBox:
                            if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") !=
                                ATT.DataSourceFrom_Enum.DataProvider)
                            {
                                return value != null;
                            }
                            break;
                    }
                    break;

                case "ItemDescriptions":
                    switch (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType"))
                    {
                        case ControlType_Enum.Edit:
                            if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                            {
                                return value != null;
                            }
                            break;

                        case ControlType_Enum.DynamicComboBox:
                            if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") !=
                                ATT.DataSourceFrom_Enum.DataProvider)
                            {
                                return value != null;
                            }
                            break;
                    }
                    break;

                case "CheckedValue":
                case "UncheckValue":
                    switch (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType"))
                    {
                        case ControlType_Enum.CheckBox:
                            // `as string` turns a non-string value into null, so a non-string
                            // value fails this check the same way null or "" does.
                            return !string.IsNullOrEmpty(value as string);

                        default:
                            return true;
                    }

                case "DataProviderItemValues":
                    if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") ==
                        ATT.DataSourceFrom_Enum.DataProvider && value != null)
                    {
                        // Checked only when the source is DataProvider and a value is set; null
                        // passes. A DataProvider reference that is missing or cannot be resolved
                        // also passes, because the helper returns true for a null provider.
                        return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
                    }
                    return true;

                case "DataProviderItemDescriptions":
                    if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") ==
                        ATT.DataSourceFrom_Enum.DataProvider && value != null)
                    {
                        return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
                    }
                    return true;

                default:
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
            }
            return true;
        }

        /// <summary>
        /// A null data provider counts as a match. Otherwise the method resolves the provider's
        /// OutputSDT through the form designer's model and asks the root of the SDT structure for
        /// an item named by the value's string form. For example, "Id" is valid when the root has
        /// an item "Id".
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
            {
                return true;
            }
            SDT sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;
            return sdt.SDTStructure.Root.GetItem(value.ToString()) != null;
        }

        /// <summary>
        /// Returns null for a null reference, and also when the resolved object is not a
        /// DataProvider, because of the `as` cast.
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

        #endregion INodeIsValidProperty Member

        /// <summary>
        /// Walks the items returned by the output SDT's root in order, skips every item that is not
        /// a leaf, and returns the name of the first leaf whose Type equals the requested type. It
        /// returns null when no leaf matches. The caller must pass a non-null provider.
        /// </summary>
        private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
        {
            foreach (SDTItem item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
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
        /// Takes the type from the attribute object for an attribute parent, or from the typed
        /// object behind BasedOn for a variable parent. Any other node type throws.
        /// </summary>
        private eDBType GetDataType(BaseDesignerNode node)
        {
            if (node is AttributeNode)
            {
                Attribute att = ((AttributeNode)node).Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
                return att.Type;
            }
            else if (node is VariableNode)
            {
                return ((VariableNode)node).BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
            }
            else
            {
                throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
            }
        }

        #region Generation Report

        /// <summary>
        /// Writes ControlType as a display name first, then adds the keys for that control type.
        /// Dictionary.Add throws ArgumentException on a duplicate key, so the passed dictionary
        /// must not already hold any of these keys. An unmapped control type adds only ControlType,
        /// with a null value.
        /// </summary>
        internal void SetControlInfoProperties(System.Collections.Generic.Dictionary<string, object> properties)
        {
            properties.Add ("ControlType", this.GetControlTypeValue(this.ControlType));

            switch (this.ControlType)
            {
                case ControlType_Enum.Edit:
                    this.SetEditControlInfo (ref properties);
                    break;

                case ControlType_Enum.CheckBox:
                    this.SetCheckBoxControlInfo (ref properties);
                    break;

                case ControlType_Enum.ComboBox:
                    this.SetComboBoxControlInfo (ref properties);
                    break;

                case ControlType_Enum.DynamicComboBox:
                    this.SetDynamicComboBoxControlInfo (ref properties);
                    break;

                case ControlType_Enum.RadioButton:
                    this.SetRadioButtonControlInfo (ref properties);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Maps each of the five known control types to a display name; any other value maps to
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
        /// InputType is written here even though it is hidden for dynamic combos. Only the
        /// Attributes and DataProvider sources add a DataSourceFrom key; any other value adds none.
        /// </summary>
        private void SetDynamicComboBoxControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties)
        {
            properties.Add ("InputType", (int)this.InputType);

            switch (this.DataSourceFrom)
            {
                case ATT.DataSourceFrom_Enum.Attributes:
                    properties.Add ("DataSourceFrom", "Attributes");
                    break;

                case ATT.DataSourceFrom_Enum.DataProvider:
                    properties.Add ("DataSourceFrom", "DataProvider");
                    break;
            }

            if (this.DataProvider != null)
            {
                // The DataProvider key holds the referenced object's Name, looked up through the
                // model by its EntityKey.
                properties.Add ("DataProvider", KBObject.Get(this.FormDesignerPart.Model, this.DataProvider.EntityKey).Name);
            }

            if (this.Parameters != null)
            {
                properties.Add ("DataProviderParameters", this.Parameters.Data);
            }

            if (this.ItemValues != null)
            {
                properties.Add ("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
            }

            if (this.ItemDescriptions != null)
            {
                if (this.ItemDescriptions.BasedOn == BasedOnType.KBObject)
                {
                    // Only a KBObject-based description reference is written, as the object's
                    // Name.
                    properties.Add ("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
                }
            }

            if (this.DataProviderItemValues != null)
            {
                properties.Add ("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
            }

            if (this.DataProviderItemDescriptions != null)
            {
                properties.Add ("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
            }

            if (this.Conditions != null)
            {
                properties.Add ("ControlWhere", this.Conditions.Data);
            }

            if (this.InstantiatedAttributes != null)
            {
                properties.Add ("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            }

            // These four keys are always written, even when their properties are hidden for this
            // combination, so readers always find them.
            properties.Add ("FilterOperator", (int)this.FilterOperator);
            properties.Add ("ControlSortDescription", this.SortDescriptions);
            properties.Add ("AddEmptyItem", this.EmptyItem);
            properties.Add ("EmptyItemText", this.EmptyItemText);
        }

        /// <summary>
        /// The empty-item text is written only while EmptyItem is on. ControlTitle is written
        /// whenever it is non-null.
        /// </summary>
        private void SetComboBoxControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties)
        {
            if (this.ControlTitle != null)
            {
                properties.Add ("ControlTitle", this.ControlTitle);
            }

            properties.Add ("AddEmptyItem", this.EmptyItem);

            if (this.EmptyItem)
            {
                properties.Add ("EmptyItemText", this.EmptyItemText);
            }

            if (this.Values != null)
            {
                // The converter picked for the Values instance produces the text form that is
                // stored.
                properties.Add ("ControlValues", TypeDescriptor.GetConverter (this.Values).ConvertToString (this.Values));
            }
        }

        private void SetCheckBoxControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties)
        {
            if (this.ControlTitle != null)
            {
                properties.Add ("ControlTitle", this.ControlTitle);
            }
            // Both values are written even when null, so the keys are always present for a check
            // box.
            properties.Add ("ControlCheckValue", this.CheckedValue);
            properties.Add ("ControlUnCheckValue", this.UncheckValue);
        }

        private void SetRadioButtonControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties)
        {
            if (this.ControlTitle != null)
            {
                properties.Add ("ControlTitle", this.ControlTitle);
            }

            if (this.Values != null)
            {
                // Radio buttons write their values the same way as static combo boxes, and also
                // write the layout direction.
                properties.Add ("ControlValues", TypeDescriptor.GetConverter (this.Values).ConvertToString (this.Values));
            }

            properties.Add ("ControlDirection", (int)this.RadioDirection);
            properties.Add ("AddEmptyItem", this.EmptyItem);

            if (this.EmptyItem)
            {
                properties.Add ("EmptyItemText", this.EmptyItemText);
            }
        }

        /// <summary>
        /// Suggest and InputType are always written as integers. The attribute references are
        /// written by object Name, and only when they are KBObject-based.
        /// </summary>
        private void SetEditControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties)
        {
            properties.Add ("EditAutocomplete", (int)this.Suggest);
            properties.Add ("InputType", (int)this.InputType);

            if (this.ItemValues != null)
            {
                if (this.ItemValues.BasedOn == BasedOnType.KBObject)
                {
                    properties.Add ("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
                }
            }

            if (this.ItemDescriptions != null)
            {
                if (this.ItemDescriptions.BasedOn == BasedOnType.KBObject)
                {
                    properties.Add ("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
                }
            }

            // A Conditions object whose Data is empty or only whitespace adds no ControlWhere key.
            if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
            {
                properties.Add ("ControlWhere", this.Conditions.Data);
            }

            if (this.InstantiatedAttributes != null)
            {
                properties.Add ("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            }

            // These four keys are written for every Edit, whether or not suggest is on.
            properties.Add ("FilterOperator", (int)this.FilterOperator);
            properties.Add ("MaxItems", this.SuggestMaxItems);
            properties.Add ("ControlSortDescription", this.SortDescriptions);
            properties.Add ("CaseSensitive", this.CaseSensitive);
        }

        /// <summary>
        /// Gets type information from the parent. For a variable, it looks up the object behind its
        /// BasedOn key; for an attribute, it resolves the attribute object. It returns null when
        /// that reference is missing or the object is not an ITypedObject, and throws for any other
        /// parent type.
        /// </summary>
        public Jalnora.Genexus.Common.ITypedObject GetTypedObject()
        {
            if (this.Parent is VariableNode)
            {
                if (((VariableNode)this.Parent).BasedOn != null)
                {
                    return KBObject.Get(this.FormDesignerPart.Model, ((VariableNode)this.Parent).BasedOn.ObjKey) as Jalnora.Genexus.Common.ITypedObject;
                }
                else
                {
                    return null;
                }
            }
            else if (this.Parent is AttributeNode)
            {
                if (((AttributeNode)this.Parent).Attribute != null)
                {
                    return ((AttributeNode)this.Parent).Attribute.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.ITypedObject;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
            }
        }

        /// <summary>
        /// Returns a fixed help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }
        #endregion
    }
}
