/*
 * Holds the control settings (edit, check box, combo box, dynamic combo box or radio button) for
 * the attribute or variable node that is its parent in the panel designer, and exports them as a
 * string-keyed dictionary. Each property is stored through GetPropertyValue/SetPropertyValue, and
 * its resolver attributes name the properties that IsVisibleProperty, IsValid and GetDefaultValue
 * read from a property bag to decide visibility, validity and defaults. Those three methods must
 * handle every property name that appears in a matching resolver attribute, because unknown names
 * throw SDPanelDesignerException. Data provider references and attribute keys are resolved through
 * FormDesignerPart.Model to look up output SDT items and attribute names. SetControlInfoProperties
 * writes the ControlType label first, then only the keys that belong to the selected control type.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using System.ComponentModel;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Common;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts.SDPanel;
using Suggest_Enum = Artech.Genexus.Common.Properties.ATT.Suggest_Enum;
using InputType_Enum = Artech.Genexus.Common.Properties.ATT.InputType_Enum;
using DataSourceFrom_Enum = Artech.Genexus.Common.Properties.ATT.DataSourceFrom_Enum;
using FilterOperator_Enum = Artech.Genexus.Common.Properties.ATT.FilterOperator_Enum;
using RadioDirection_Enum = Artech.Genexus.Common.Properties.ATT.RadioDirection_Enum;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
    {
        /// <summary>
        /// ControlType drives nearly every decision below. IsVisibleProperty, IsValid and
        /// SetControlInfoProperties all read it first. When adding an enum member, check each
        /// switch: unmatched values fall to default branches that return false (visibility) or true
        /// (validity), and the export adds no type-specific keys.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [Description("")]
        public ControlType_Enum ControlType
        {
            get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
            set { SetPropertyValue("ControlType", value); }
        }
        /// <summary>
        /// Shown only for Edit controls. Any value other than NoPrompt turns on SuggestMaxItems,
        /// FilterOperator, CaseSensitive and SortDescriptions, and makes a non-null ItemValues
        /// required. It is exported as the integer value of the enum under EditAutocomplete.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(Suggest_Enum.NoPrompt)]
        public Suggest_Enum Suggest
        {
            get { return GetPropertyValue<Suggest_Enum>("Suggest"); }
            set { SetPropertyValue("Suggest", value); }
        }
        /// <summary>
        /// Shown only for Edit. For an Edit, Descriptions makes ItemValues and ItemDescriptions
        /// visible and required, and shows Conditions and InstantiatedAttributes even when Suggest
        /// is NoPrompt. The Edit export and the DynamicComboBox export both write it as an integer.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public InputType_Enum InputType
        {
            get { return GetPropertyValue<InputType_Enum>("InputType"); }
            set { SetPropertyValue("InputType", value); }
        }
        /// <summary>
        /// Shown only for DynamicComboBox. DataProvider switches the list source from the attribute
        /// pair ItemValues/ItemDescriptions to DataProvider, Parameters and the two
        /// DataProviderItem strings. Attributes keeps the attribute pair visible and required.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(DataSourceFrom_Enum.Attributes)]
        public DataSourceFrom_Enum DataSourceFrom
        {
            get { return GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom"); }
            set { SetPropertyValue("DataSourceFrom", value); }
        }

        /// <summary>
        /// Resolved through KBObjectReferenceToDataProvider. Its value is read from the property
        /// bag when computing the defaults and validity of DataProviderItemValues and
        /// DataProviderItemDescriptions, which is why it appears in their resolver lists. Visible
        /// only for a DynamicComboBox whose DataSourceFrom is DataProvider.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        [Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
        public Jalnora.Architecture.Common.Objects.KBObjectReference DataProvider
        {
            get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }
        /// <summary>
        /// Same visibility rule as DataProvider. When non-null, its Data is exported under
        /// DataProviderParameters.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        public ObjectParametersType Parameters
        {
            get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
            set { SetPropertyValue("Parameters", value); }
        }
        /// <summary>
        /// The OnParentChange default comes from GetDefaultValue. A VariableNode parent based on an
        /// attribute yields a reference to that attribute; every other parent yields null. Only
        /// attribute-based references are exported, by name, under ControlItemValues.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public Jalnora.SELDAZO.Common.Types.BasedOnReference ItemValues
        {
            get { return GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("ItemValues"); }
            set { SetPropertyValue("ItemValues", value); }
        }


        /// <summary>
        /// Required (non-null) for an Edit whose InputType is Descriptions, or for a
        /// DynamicComboBox not fed by a data provider. Elsewhere any value passes. Exported under
        /// ControlItemDescription only when the reference is attribute-based.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        public Jalnora.SELDAZO.Common.Types.BasedOnReference ItemDescriptions
        {
            get { return GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("ItemDescriptions"); }
            set { SetPropertyValue("ItemDescriptions", value); }
        }

        /// <summary>
        /// Holds the name of a leaf item in the selected data provider's output SDT. The default is
        /// the first leaf whose type equals the parent's data type. For example, a numeric parent
        /// attribute picks the first numeric leaf, or null if there is none. IsValid checks that
        /// the name still exists in the SDT root.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [Description("ItemValues")]
        public string DataProviderItemValues
        {
            get { return GetPropertyValue<string>("DataProviderItemValues"); }
            set { SetPropertyValue("DataProviderItemValues", value); }
        }

        /// <summary>
        /// Same as DataProviderItemValues, except the default is the first leaf of type VARCHAR,
        /// whatever the parent's type.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [Description("ItemDescriptions")]
        public string DataProviderItemDescriptions
        {
            get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { SetPropertyValue("DataProviderItemDescriptions", value); }
        }
        /// <summary>
        /// Defaults to true. Visible for DynamicComboBox and for an Edit with suggest. Both the
        /// Edit export and the DynamicComboBox export write it under ControlSortDescription whether
        /// or not it is visible.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        public bool SortDescriptions
        {
            get { return GetPropertyValue<bool>("SortDescriptions"); }
            set { SetPropertyValue("SortDescriptions", value); }
        }
        /// <summary>
        /// Visible only for an Edit with suggest. Both the Edit export and the DynamicComboBox
        /// export write it as an integer.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        public FilterOperator_Enum FilterOperator
        {
            get { return GetPropertyValue<FilterOperator_Enum>("FilterOperator"); }
            set { SetPropertyValue("FilterOperator", value); }
        }
        /// <summary>
        /// Visible only for an Edit with suggest. Only the Edit export writes it.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        public bool CaseSensitive
        {
            get { return GetPropertyValue<bool>("CaseSensitive"); }
            set { SetPropertyValue("CaseSensitive", value); }
        }
        /// <summary>
        /// Defaults to 5. Visible only for an Edit with suggest. Only the Edit export writes it,
        /// under MaxItems.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DescriptionHelper("Maximum number of records used in suggest")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DefaultValue(5)]
        public int SuggestMaxItems
        {
            get { return GetPropertyValue<int>("SuggestMaxItems"); }
            set { SetPropertyValue("SuggestMaxItems", value); }
        }
        /// <summary>
        /// Visible for DynamicComboBox, ComboBox and RadioButton. It controls whether EmptyItemText
        /// is visible. For ComboBox and RadioButton it also controls whether EmptyItemText is
        /// exported. The DynamicComboBox export writes the text regardless of this flag.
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
        /// The OnParentChange default depends on the parent type: a FilterNode parent gets one text
        /// key and any other parent gets the other. It is visible only when EmptyItem is true and
        /// the type uses items.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string EmptyItemText
        {
            get { return GetPropertyValue<string>("EmptyItemText"); }
            set { SetPropertyValue("EmptyItemText", value); }
        }
        /// <summary>
        /// Visible only for CheckBox and RadioButton. The ComboBox export still writes it whenever
        /// it is non-null.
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
        /// For a CheckBox it must be a non-empty string. For any other control type every value
        /// passes. The CheckBox export writes it as ControlCheckValue even when null.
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
        /// <summary>
        /// Same visibility and validity rules as CheckedValue. Exported as ControlUnCheckValue.
        /// </summary>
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
        /// Visible only for RadioButton. Exported as an integer under ControlDirection.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Vertical)]
        public RadioDirection_Enum RadioDirection
        {
            get { return GetPropertyValue<RadioDirection_Enum>("RadioDirection"); }
            set { SetPropertyValue("RadioDirection", value); }
        }
        /// <summary>
        /// Visible for every DynamicComboBox, and for an Edit with suggest or Descriptions input.
        /// The Edit export skips a Data value that is empty or only whitespace. The DynamicComboBox
        /// export writes Data whenever the object is non-null.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }
        /// <summary>
        /// Same visibility rule as Conditions. When non-null, its Data is exported as
        /// ControlRestrictedBy by both the Edit export and the DynamicComboBox export.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        public ParseAttributesList InstantiatedAttributes
        {
            get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
            set { SetPropertyValue("InstantiatedAttributes", value); }
        }
        /// <summary>
        /// Visible only for ComboBox and RadioButton. Exported as the string produced by its
        /// TypeDescriptor converter.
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
        /// Returns true for every handled name, and sets value to null when nothing can be derived.
        /// Unknown names throw with the name and the node Path. Because this is the only default
        /// source, every property carrying a BaseDesignerNodeDefaultValueResolver attribute needs a
        /// branch here.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "ItemValues")
            {
                // The default applies only to a variable parent. An AttributeNode parent, or any
                // other node, leaves ItemValues null.
                VariableNode varNode = Parent as VariableNode;
                if (varNode != null)
                {
                    // Example: a variable based on an attribute gets a BasedOnReference built from
                    // that attribute's key. A variable with no BasedOn, or one based on something
                    // other than an attribute, gets null.
                    if (varNode.BasedOn != null && varNode.BasedOn.BasedOn == BasedOnType.Attribute)
                    {
                        value = new BasedOnReference((EntityKey)varNode.BasedOn.ObjKey);
                    }
                    else
                        value = null;
                }
                else
                    value = null;
            }
            else if (propertyName == "EmptyItemText")
            {
                // The FilterNode check is done on the immediate Parent only.
                if (Parent is FilterNode)
                    value = "GX_AllItems";
                else
                    value = "GX_EmptyItemText";
            }
            else if (propertyName == "DataProviderItemValues")
            {
                // The data provider comes from the supplied property bag, so the default follows
                // the value currently being edited. If there is no reference, or the reference is
                // not a data provider, the result is null.
                Jalnora.Genexus.Common.Objects.DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                value = null;
                if (dataProvider != null)
                    value = GetFirstSDTItemByType(dataProvider, GetDataType(Parent));
            }
            else if (propertyName == "DataProviderItemDescriptions")
            {
                Jalnora.Genexus.Common.Objects.DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                value = null;
                if (dataProvider != null)
                    value = GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);
            }
            else
                throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            return true;
        }

        /// <summary>
        /// Each branch reads the current values from propertyBag rather than from this node. This
        /// lets the designer evaluate visibility against values that are still being edited. Names
        /// without a case throw SDPanelDesignerException.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Parameters":
                case "DataProvider":
                    // Both conditions are required. Example: DynamicComboBox with DataSourceFrom
                    // Attributes returns false. An Edit returns false whatever DataSourceFrom
                    // holds.
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox)
                    {
                        if (propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom") == DataSourceFrom_Enum.DataProvider)
                            return true;
                        else
                            return false;
                    }
                    else
                        return false;

                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                    // Same rule as for DataProvider and Parameters, written as a single condition.
                    if ((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox) && (propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom") == DataSourceFrom_Enum.DataProvider))
                        return true;
                    else
                        return false;
                case "EmptyItemText":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        // EmptyItem must be true first. Then the text shows for DynamicComboBox,
                        // ComboBox and RadioButton only, matching the types for which EmptyItem
                        // itself is visible.
                        if (propertyBag.GetPropertyValue<bool>("EmptyItem"))
                            return (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton);
                        else
                            return false;
                    }

                case "ControlTitle":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        // A ComboBox does not show the title here, even though
                        // SetComboBoxControlInfo writes one when it is set.
                        if (controlType == ControlType_Enum.CheckBox || controlType == ControlType_Enum.RadioButton)
                            return true;
                        else
                            return false;
                    }
                case "CheckedValue":
                case "UncheckValue":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox);
                case "RadioDirection":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton);
                case "Suggest":
                case "InputType":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit);
                case "DataSourceFrom":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox);
                case "ItemValues":
                    {
                        DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        // Example: an Edit with Suggest NoPrompt but InputType Descriptions is
                        // visible. A DynamicComboBox with DataSourceFrom DataProvider is hidden,
                        // and a CheckBox is hidden.
                        if (controlType == ControlType_Enum.Edit)
                            return ((propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NoPrompt) || (propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions));
                        else
                            return (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != DataSourceFrom_Enum.DataProvider);
                    }
                case "ItemDescriptions":
                    {
                        DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        // For an Edit, suggest alone does not show ItemDescriptions; only
                        // Descriptions input does.
                        if (controlType == ControlType_Enum.Edit)
                            return (propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions);
                        else
                            return (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != DataSourceFrom_Enum.DataProvider);
                    }


                // SuggestMaxItems, FilterOperator and CaseSensitive share one rule: visible only
                // for an Edit whose Suggest is not NoPrompt. The listed types and the default
                // branch all return false.
                case "SuggestMaxItems":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        switch (controlType)
                        {
                            case ControlType_Enum.CheckBox:
                            case ControlType_Enum.ComboBox:
                            case ControlType_Enum.RadioButton:
                            case ControlType_Enum.DynamicComboBox:
                                return false;
                            case ControlType_Enum.Edit:
                                {
                                    if (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NoPrompt)
                                        return true;
                                    else
                                        return false;
                                }
                            default:
                                return false;
                        }
                    }
                case "FilterOperator":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        switch (controlType)
                        {
                            case ControlType_Enum.CheckBox:
                            case ControlType_Enum.ComboBox:
                            case ControlType_Enum.RadioButton:
                            case ControlType_Enum.DynamicComboBox:
                                return false;
                            case ControlType_Enum.Edit:
                                {
                                    if (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NoPrompt)
                                        return true;
                                    else
                                        return false;
                                }
                            default:
                                return false;
                        }
                    }

                case "CaseSensitive":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        switch (controlType)
                        {
                            case ControlType_Enum.CheckBox:
                            case ControlType_Enum.ComboBox:
                            case ControlType_Enum.RadioButton:
                            case ControlType_Enum.DynamicComboBox:
                                return false;
                            case ControlType_Enum.Edit:
                                {
                                    if (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NoPrompt)
                                        return true;
                                    else
                                        return false;
                                }
                            default:
                                return false;
                        }
                    }
                case "SortDescriptions":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        switch (controlType)
                        {
                            case ControlType_Enum.CheckBox:
                            case ControlType_Enum.ComboBox:
                            case ControlType_Enum.RadioButton:
                                return false;
                            // SortDescriptions differs from the suggest-only properties because a
                            // DynamicComboBox always shows it.
                            case ControlType_Enum.DynamicComboBox:
                                return true;
                            case ControlType_Enum.Edit:
                                {
                                    if (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NoPrompt)
                                        return true;
                                    else
                                        return false;
                                }
                            default:
                                return false;
                        }
                    }
                // InstantiatedAttributes and Conditions share a rule: every DynamicComboBox shows
                // them whatever DataSourceFrom holds. An Edit shows them with suggest or
                // Descriptions input. The other types hide them.
                case "InstantiatedAttributes":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        switch (controlType)
                        {
                            case ControlType_Enum.CheckBox:
                            case ControlType_Enum.ComboBox:
                            case ControlType_Enum.RadioButton:
                                return false;
                            case ControlType_Enum.Edit:
                                {
                                    if ((propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NoPrompt) || (propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions))
                                        return true;

                                    else
                                        return false;
                                }
                            case ControlType_Enum.DynamicComboBox:
                                return true;
                            default:
                                return false;
                        }
                    }
                case "Conditions":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        switch (controlType)
                        {
                            case ControlType_Enum.CheckBox:
                            case ControlType_Enum.ComboBox:
                            case ControlType_Enum.RadioButton:
                                return false;
                            case ControlType_Enum.Edit:
                                {
                                    if ((propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NoPrompt) || (propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions))
                                        return true;
                                    else
                                        return false;
                                }
                            case ControlType_Enum.DynamicComboBox:
                                return true;
                            default:
                                return false;
                        }
                    }
                case "Values":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        switch (controlType)
                        {
                            // Only the fixed-list types show Values. A DynamicComboBox takes its
                            // items from attributes or a data provider instead.
                            case ControlType_Enum.ComboBox:
                            case ControlType_Enum.RadioButton:
                                return true;
                            default:
                                return false;
                        }
                    }
                case "EmptyItem":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        // These are the three types whose exports write AddEmptyItem.
                        switch (controlType)
                        {
                            case ControlType_Enum.DynamicComboBox:
                            case ControlType_Enum.ComboBox:
                            case ControlType_Enum.RadioButton:
                                return true;
                            default:
                                return false;
                        }
                    }
                default:
                    // Reached by any property name whose visibility resolver has no case above.
                    throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        /// <summary>
        /// Mirrors the visibility rules: a non-null value is required only where the property is
        /// visible and needed, and everything else passes. Names without a case throw with the
        /// property name.
        /// </summary>
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "CheckedValue":
                case "UncheckValue":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        switch (controlType)
                        {
                            case ControlType_Enum.CheckBox:
                                // value as String turns a non-string into null, so null, empty and
                                // non-string values all fail for a CheckBox.
                                return (!String.IsNullOrEmpty(value as String));
                            default:
                                return true;

                        }
                    }
                case "ItemValues":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                        if (controlType == ControlType_Enum.Edit)
                        {
                            // With suggest on, ItemValues must be set. Otherwise it is required
                            // only for Descriptions input. Example: Suggest NoPrompt with a
                            // non-Descriptions input accepts null.
                            if (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NoPrompt)
                                return (value != null);
                            else
                            {
                                if (propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)
                                    return (value != null);
                                else
                                    return true;
                            }
                        }
                        else
                        {
                            // A DynamicComboBox fed by a data provider accepts null, because
                            // DataProviderItemValues supplies the item values instead.
                            if (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != DataSourceFrom_Enum.DataProvider)
                                return (value != null);
                            else
                                return true;
                        }
                    }
                case "ItemDescriptions":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                        if (controlType == ControlType_Enum.Edit)
                        {
                            if (propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)
                                return (value != null);
                            else
                                return true;
                        }
                        else
                        {
                            if (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != DataSourceFrom_Enum.DataProvider)
                                return (value != null);
                            else
                                return true;
                        }
                    }

                case "DataProviderItemValues":
                    // Null passes, and so does any value when DataSourceFrom is not DataProvider.
                    // Otherwise the name must exist among the output SDT items. An unresolvable
                    // data provider also passes, through SDTDataProviderContainsItem.
                    if (propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom") == DataSourceFrom_Enum.DataProvider && value != null)
                        return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
                    else
                        return true;
                case "DataProviderItemDescriptions":
                    // Same check as DataProviderItemValues, for the description item name.
                    if (propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom") == DataSourceFrom_Enum.DataProvider && value != null)
                        return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
                    else
                        return true;
                default:
                    throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECUnableToValidateProperty, propertyName));

            }
        }

        /// <summary>
        /// Returns true when there is no data provider, so an unset or non-data-provider reference
        /// is not reported as an invalid item. Otherwise it loads the OutputSDT reference through
        /// FormDesignerPart.Model and asks the SDT root for an item named value.ToString(). A null
        /// result means invalid.
        /// </summary>
        private bool SDTDataProviderContainsItem(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
                return true;
            else
            {
                return (((dataProvider.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model)) as Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root.GetItem(value.ToString()) != null);
            }

        }
        /// <summary>
        /// Null in, null out. A reference whose object is not a DataProvider also yields null,
        /// because of the as cast, and callers treat that as "no provider".
        /// </summary>
        private Jalnora.Genexus.Common.Objects.DataProvider KBObjectReferenceToDataProvider(Jalnora.Architecture.Common.Objects.KBObjectReference objectReference)
        {
            if (objectReference == null)
                return null;
            else
                return (objectReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider);

        }

        /// <summary>
        /// Walks the output SDT root items in the order GetItems returns them, skipping non-leaf
        /// items. It returns the name of the first leaf whose Type equals type. Example: with
        /// leaves Id (numeric) and Name (VARCHAR), VARCHAR yields "Name". If no leaf matches, it
        /// returns null.
        /// </summary>
        private object GetFirstSDTItemByType(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, eDBType type)
        {
            foreach (SDTItem sdtItem in (dataProvider.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root.GetItems<SDTItem>())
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
        /// An attribute parent resolves its attribute through the model and returns that
        /// attribute's type. A variable parent returns the type of its BasedOn typed object. Any
        /// other parent throws.
        /// </summary>
        private eDBType GetDataType(BaseDesignerNode node)
        {
            if (node is AttributeNode)
                return (((node as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type);
            else if (node is VariableNode)
                return ((node as VariableNode).BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type);
            else
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECErrorInGetNodeDataType);
        }



        /// <summary>
        /// Writes the readable ControlType label, then the keys for that type only. Every write
        /// uses Dictionary.Add, so the incoming dictionary must not already hold any of these keys,
        /// or Add throws ArgumentException.
        /// </summary>
        internal void SetControlInfoProperties(Dictionary<string, object> properties)
        {
            properties.Add("ControlType", GetControlTypeValue(this.ControlType));
            // A ControlType without a case here leaves only the ControlType entry, whose value is
            // null from GetControlTypeValue.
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
        /// Maps each known type to its exported label. Any other value returns null.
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
            }
            return null;
        }

        /// <summary>
        /// Writes InputType as an integer, then the source, list, filter and empty-item keys.
        /// Unlike the ComboBox and RadioButton exports, it writes EmptyItemText even when EmptyItem
        /// is false.
        /// </summary>
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("InputType", (int)InputType);
            // Any other DataSourceFrom value writes no DataSourceFrom key.
            if (DataSourceFrom == DataSourceFrom_Enum.Attributes)
                properties.Add("DataSourceFrom", "Attributes");
            else if (DataSourceFrom == DataSourceFrom_Enum.DataProvider)
                properties.Add("DataSourceFrom", "DataProvider");

            // DataProvider and Parameters are written whenever set, even when DataSourceFrom is
            // Attributes, so stale values still reach the output.
            if (DataProvider != null)
                properties.Add("DataProvider", DataProvider);
            if (Parameters != null)
                properties.Add("DataProviderParameters", Parameters.Data);

            if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
            {
                // As in the Edit path, only attribute-based references are exported. The entity
                // key must resolve through KBObject.Get; otherwise reading Name fails.
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, (EntityKey)ItemValues.ObjKey).Name);
            }
            // Like ItemValues, this is written only for an attribute-based reference and is
            // exported by the attribute's Name.
            if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, (EntityKey)ItemDescriptions.ObjKey).Name);

            // The DataProviderItem strings are written whenever non-null, whatever the source.
            if (DataProviderItemValues != null)
                properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
            if (DataProviderItemDescriptions != null)
                properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);

            if (Conditions != null)
                properties.Add("ControlWhere", Conditions.Data);
            if (InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

            // These four keys are always added for a DynamicComboBox, regardless of visibility.
            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("AddEmptyItem", this.EmptyItem);
            properties.Add("EmptyItemText", this.EmptyItemText);
        }

        /// <summary>
        /// The title is written only when non-null. AddEmptyItem is always written, and
        /// EmptyItemText only when EmptyItem is true.
        /// </summary>
        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
            {
                properties.Add("ControlTitle", this.ControlTitle);
            }
            properties.Add("AddEmptyItem", this.EmptyItem);
            if (this.EmptyItem)
            {
                properties.Add("EmptyItemText", this.EmptyItemText);
            }
            if (Values != null)
                properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));

        }

        /// <summary>
        /// Both check values are written even when null; IsValid is what requires them for a
        /// CheckBox.
        /// </summary>
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
            {
                properties.Add("ControlTitle", this.ControlTitle);
            }
            properties.Add("ControlCheckValue", this.CheckedValue);
            properties.Add("ControlUnCheckValue", this.UncheckValue);
        }

        /// <summary>
        /// Writes the optional title and value list, the direction as an integer, and the
        /// empty-item keys under the same EmptyItem rule as the ComboBox export.
        /// </summary>
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
                properties.Add("ControlTitle", this.ControlTitle);
            if (Values != null)
                properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));

            properties.Add("ControlDirection", (int)RadioDirection);
            properties.Add("AddEmptyItem", this.EmptyItem);
            if (this.EmptyItem)
            {
                properties.Add("EmptyItemText", this.EmptyItemText);
            }
        }

        /// <summary>
        /// Suggest goes out as EditAutocomplete, and the enum values go out as integers. Item
        /// references are exported only when attribute-based. MaxItems, FilterOperator,
        /// ControlSortDescription and CaseSensitive are always written.
        /// </summary>
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("EditAutocomplete", (int)Suggest);
            properties.Add("InputType", (int)InputType);

            if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
            {
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, (EntityKey)ItemValues.ObjKey).Name);
            }
            if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
            {
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, (EntityKey)ItemDescriptions.ObjKey).Name);
            }
            // Conditions whose Data is empty or only whitespace are not exported for an Edit.
            if (Conditions != null && !String.IsNullOrEmpty(Conditions.Data.Trim()))
                properties.Add("ControlWhere", Conditions.Data);

            if (InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("MaxItems", (int)this.SuggestMaxItems);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("CaseSensitive", CaseSensitive);

        }

        /// <summary>
        /// Returns the typed object behind the parent node. For an attribute parent that is the
        /// resolved attribute. For a variable parent it is the object whose key is stored in
        /// BasedOn. If the reference is unset it returns null, and any other parent type throws.
        /// </summary>
        public ITypedObject GetTypedObject()
        {
            if (this.Parent is AttributeNode)
            {
                if ((this.Parent as AttributeNode).Attribute != null)
                    return ((this.Parent as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute) as ITypedObject;
                else return null;
            }
            else if (this.Parent is VariableNode)
            {
                if ((this.Parent as VariableNode).BasedOn != null)
                {
                    // The object is fetched by the BasedOn key and cast with as, so a key that
                    // resolves to something other than an ITypedObject yields null.
                    return (KBObject.Get(this.FormDesignerPart.Model, (EntityKey)(this.Parent as VariableNode).BasedOn.ObjKey)) as ITypedObject;
                }
                else return null;
            }
            else
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo);
        }

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }

    }
}
