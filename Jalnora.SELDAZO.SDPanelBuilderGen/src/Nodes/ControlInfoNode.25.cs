/*
 * Holds the control settings of a node as named values in the base node's property bag, and turns
 * them into a flat dictionary of keys for generation. The designer asks the node, one property
 * name at a time, whether a setting is visible, whether its value is valid and what its default
 * is. Each answer is a switch over that name which reads ControlType, Suggest, InputType and
 * DataSourceFrom from the passed bag. Defaults and checks for the data provider fields resolve the
 * provider's output SDT through FormDesignerPart.Model, and the parent node supplies the data
 * type. SetControlInfoProperties writes the ControlType label first and then only the keys that
 * belong to that control type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using ATT = Artech.Genexus.Common.Properties.ATT;
using SDTITEM = Artech.Genexus.Common.Properties.SDTITEM;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons),
        ImageProperties = "ControlType",
        InternalNameVisible = false
    )]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
    {
        #region PROPERTIES

        /// <summary>
        /// Every case of IsVisibleProperty reads this value, and so do the IsValid cases that
        /// depend on the control kind. The property name strings used by these getters and setters
        /// must match the case labels in those switches, because an unknown name reaches a default
        /// branch that throws SDPanelDesignerException.
        /// </summary>
        [Category("Control Info")]
        [Description("")]
        [NodePropertyDefinition]
        public ControlType_Enum ControlType
        {
            get
            {
                return GetPropertyValue<ControlType_Enum>("ControlType");
            }
            set
            {
                SetPropertyValue("ControlType", value);
            }
        }

        /// <summary>
        /// Shown only when ControlType is Edit. Any value other than None then makes ItemValues
        /// required and exposes SortDescriptions, CaseSensitive, FilterOperator and
        /// SuggestMaxItems.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(ATT.Suggest_Enum.None)]
        public ATT.Suggest_Enum Suggest
        {
            get
            {
                return GetPropertyValue<ATT.Suggest_Enum>("Suggest");
            }
            set
            {
                SetPropertyValue("Suggest", value);
            }
        }

        /// <summary>
        /// Also shown only for Edit. On an Edit, the List value makes ItemDescriptions visible and
        /// required, and together with Suggest it decides whether Conditions and
        /// InstantiatedAttributes are shown.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.InputType_Enum InputType
        {
            get
            {
                return GetPropertyValue<ATT.InputType_Enum>("InputType");
            }
            set
            {
                SetPropertyValue("InputType", value);
            }
        }

        /// <summary>
        /// Shown only for DynamicComboBox. With the DataProvider value, the DataProvider,
        /// Parameters and two DataProviderItem fields appear. The attribute-based ItemValues and
        /// ItemDescriptions are then hidden and no longer required.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
        [Category("Control Info")]
        public ATT.DataSourceFrom_Enum DataSourceFrom
        {
            get
            {
                return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
            }
            set
            {
                SetPropertyValue("DataSourceFrom", value);
            }
        }

        /// <summary>
        /// GetDefaultValue and IsValid resolve this reference through FormDesignerPart.Model to a
        /// DataProvider. A null reference, or one to another kind of object, yields null, which
        /// both of them treat as nothing to look up.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        public KBObjectReference DataProvider
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("DataProvider");
            }
            set
            {
                SetPropertyValue("DataProvider", value);
            }
        }

        /// <summary>
        /// Follows the same visibility rule as DataProvider. The dynamic combo export writes its
        /// Data under DataProviderParameters when it is not null.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        [NodePropertyDefinition]
        public ObjectParametersType Parameters
        {
            get
            {
                return GetPropertyValue<ObjectParametersType>("Parameters");
            }
            set
            {
                SetPropertyValue("Parameters", value);
            }
        }

        /// <summary>
        /// Visible for an Edit whose Suggest is not None or whose InputType is List, and for a
        /// DynamicComboBox that is not fed by a data provider. In those cases IsValid rejects null.
        /// Its default is copied from a VariableNode parent that is based on an attribute.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public BasedOnReference ItemValues
        {
            get
            {
                return GetPropertyValue<BasedOnReference>("ItemValues");
            }
            set
            {
                SetPropertyValue("ItemValues", value);
            }
        }

        /// <summary>
        /// Visible and required for an Edit with InputType List, and for a DynamicComboBox that
        /// does not use a data provider. Both exports write it only when the reference is based on
        /// an attribute.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        public BasedOnReference ItemDescriptions
        {
            get
            {
                return GetPropertyValue<BasedOnReference>("ItemDescriptions");
            }
            set
            {
                SetPropertyValue("ItemDescriptions", value);
            }
        }

        /// <summary>
        /// Holds the name of an item of the provider's output SDT. It is visible only for a
        /// DynamicComboBox whose DataSourceFrom is DataProvider. Its default is the first leaf item
        /// whose type matches the parent's data type, and a value is valid when the SDT root has an
        /// item with that name.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [Description("ItemValues")]
        public string DataProviderItemValues
        {
            get
            {
                return GetPropertyValue<string>("DataProviderItemValues");
            }
            set
            {
                SetPropertyValue("DataProviderItemValues", value);
            }
        }

        /// <summary>
        /// Follows the same visibility and validity rules as DataProviderItemValues. Its default is
        /// different: the first VARCHAR leaf item, whatever the parent's type.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [Description("ItemDescriptions")]
        public string DataProviderItemDescriptions
        {
            get
            {
                return GetPropertyValue<string>("DataProviderItemDescriptions");
            }
            set
            {
                SetPropertyValue("DataProviderItemDescriptions", value);
            }
        }

        /// <summary>
        /// Visible for any DynamicComboBox and for an Edit whose Suggest is not None. Both of those
        /// exports write it as ControlSortDescription.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [DefaultValue(true)]
        public bool SortDescriptions
        {
            get
            {
                return GetPropertyValue<bool>("SortDescriptions");
            }
            set
            {
                SetPropertyValue("SortDescriptions", value);
            }
        }

        /// <summary>
        /// Visible only for an Edit with Suggest set. The edit export and the dynamic combo export
        /// both write it as the enum's integer value.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        public ATT.FilterOperator_Enum FilterOperator
        {
            get
            {
                return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator");
            }
            set
            {
                SetPropertyValue("FilterOperator", value);
            }
        }

        /// <summary>
        /// Visible only for an Edit with Suggest set, and exported only by SetEditControlInfo.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        [Category("Control Info")]
        public bool CaseSensitive
        {
            get
            {
                return GetPropertyValue<bool>("CaseSensitive");
            }
            set
            {
                SetPropertyValue("CaseSensitive", value);
            }
        }

        /// <summary>
        /// Same visibility as CaseSensitive. SetEditControlInfo exports it under the MaxItems key.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [Category("Control Info")]
        [DefaultValue(5)]
        [DescriptionHelper("Maximum number of records used in suggest")]
        public int SuggestMaxItems
        {
            get
            {
                return GetPropertyValue<int>("SuggestMaxItems");
            }
            set
            {
                SetPropertyValue("SuggestMaxItems", value);
            }
        }

        /// <summary>
        /// Visible for DynamicComboBox, ComboBox and RadioButton, which are the three types whose
        /// exports write AddEmptyItem.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        [Category("Control Info")]
        [DefaultValue(false)]
        public bool EmptyItem
        {
            get
            {
                return GetPropertyValue<bool>("EmptyItem");
            }
            set
            {
                SetPropertyValue("EmptyItem", value);
            }
        }

        /// <summary>
        /// Visible only when EmptyItem is true for one of those three types. Its default depends on
        /// the parent: a FilterNode parent gets GX_AllItems and any other parent gets
        /// GX_EmptyItemText.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Control Info")]
        public string EmptyItemText
        {
            get
            {
                return GetPropertyValue<string>("EmptyItemText");
            }
            set
            {
                SetPropertyValue("EmptyItemText", value);
            }
        }

        /// <summary>
        /// Visible for CheckBox and RadioButton. The ComboBox export also writes it whenever it is
        /// not null.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public string ControlTitle
        {
            get
            {
                return GetPropertyValue<string>("ControlTitle");
            }
            set
            {
                SetPropertyValue("ControlTitle", value);
            }
        }

        /// <summary>
        /// Visible for CheckBox only. For a CheckBox, IsValid rejects null or empty text; for every
        /// other type any value passes.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        [Category("Control Info")]
        public string CheckedValue
        {
            get
            {
                return GetPropertyValue<string>("CheckedValue");
            }
            set
            {
                SetPropertyValue("CheckedValue", value);
            }
        }

        /// <summary>
        /// Same visibility and emptiness check as CheckedValue. It is exported as
        /// ControlUnCheckValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        [Category("Control Info")]
        public string UncheckValue
        {
            get
            {
                return GetPropertyValue<string>("UncheckValue");
            }
            set
            {
                SetPropertyValue("UncheckValue", value);
            }
        }

        /// <summary>
        /// Visible only for RadioButton. It is exported under ControlDirection as the enum's
        /// integer value.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
        [Category("Control Info")]
        public ATT.RadioDirection_Enum RadioDirection
        {
            get
            {
                return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection");
            }
            set
            {
                SetPropertyValue("RadioDirection", value);
            }
        }

        /// <summary>
        /// Visible for any DynamicComboBox, and for an Edit with Suggest set or InputType List. The
        /// Edit export skips it when its Data text is blank after trimming, while the dynamic combo
        /// export writes any non-null value.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        [Category("Control Info")]
        public ConditionType Conditions
        {
            get
            {
                return GetPropertyValue<ConditionType>("Conditions");
            }
            set
            {
                SetPropertyValue("Conditions", value);
            }
        }

        /// <summary>
        /// Shares the visibility rule of Conditions, and both exports write it as
        /// ControlRestrictedBy whenever it is not null.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        [Category("Control Info")]
        public ParseAttributesList InstantiatedAttributes
        {
            get
            {
                return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes");
            }
            set
            {
                SetPropertyValue("InstantiatedAttributes", value);
            }
        }

        /// <summary>
        /// Visible for ComboBox and RadioButton. Their exports turn it into one string with the
        /// type's TypeDescriptor converter.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public CT_GXTXVAL_type Values
        {
            get
            {
                return GetPropertyValue<CT_GXTXVAL_type>("Values");
            }
            set
            {
                SetPropertyValue("Values", value);
            }
        }
        #endregion

        #region INodeDefaults Implementation

        /// <summary>
        /// Handles the four names that carry a default resolver, and reads DataProvider from the
        /// passed bag rather than from this node. DataProviderItemDescriptions returns inside its
        /// own case. DataProviderItemValues breaks out of the switch so that the shared tail below
        /// can match items against the parent's type. Every path that does not throw returns true.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            DataProvider dp = null;

            switch (propertyName)
            {
                case "DataProviderItemValues":
                    // The resolved provider, or null, is kept in dp for the shared tail after the
                    // switch.
                    dp = KBObjectReferenceToDataProvider(
                        (KBObjectReference)properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    break;
                case "DataProviderItemDescriptions":
                    dp = KBObjectReferenceToDataProvider(
                        (KBObjectReference)properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    // Without a resolvable provider the default stays null. Otherwise it is the
                    // name of the first VARCHAR leaf item, or null if the SDT has none.
                    value = null;
                    if (dp != null)
                        value = GetFirstSDTItemByType(dp, eDBType.VARCHAR);
                    return true;
                case "ItemValues":
                    // Only a VariableNode parent based on an attribute yields a default, which is
                    // a new BasedOnReference to the same object key. A variable with no BasedOn, a
                    // variable based on something else, or any other parent gives null.
                    if (Parent is VariableNode)
                    {
                        VariableNode parent = Parent as VariableNode;

                        if (parent.BasedOn == null || parent.BasedOn.BasedOn != BasedOnType.Attribute)
                        {
                            value = null;
                            return true;
                        }
                        else
                        {
                            value = new BasedOnReference(parent.BasedOn.ObjKey);
                            return true;
                        }
                    }
                    else
                    {
                        value = null;
                        return true;
                    }
                case "EmptyItemText":
                    // Any parent other than a FilterNode, including a null Parent, gets
                    // GX_EmptyItemText.
                    if (!(Parent is FilterNode))
                    {
                        value = "GX_EmptyItemText";
                        return true;
                    }
                    else
                    {
                        value = "GX_AllItems";
                        return true;
                    }
                default:
                    // This is reached for any name without a case here; the message carries the
                    // property name and the node's Path.
                    throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }

            // Reached only from the DataProviderItemValues case, because every other case returns
            // or throws.
            if (dp == null)
            {
                value = null;
                return true;
            }

            //If we have the DataProvider get the first SDTItem suitable for restrictions/filters according to the Type
            eDBType type = GetDataType((BaseDesignerNode)Parent);
            // The type comes from GetDataType, which throws unless the parent is an AttributeNode
            // or VariableNode. Example: with a VARCHAR parent this picks the same item that
            // DataProviderItemDescriptions defaults to. If no leaf has the matching type, the
            // default is null.
            value = GetFirstSDTItemByType(dp, type);
            return true;
        }
        #endregion

        #region INodeIsVisibleProperty Implementation

        /// <summary>
        /// Reads ControlType and the other deciding values from the passed bag rather than from
        /// this node's getters. Each case returns false for control types it does not name, and
        /// unknown names throw.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            ATT.Suggest_Enum suggest;
            ATT.DataSourceFrom_Enum dsf;
            ControlType_Enum controlType;

            switch (propertyName)
            {
                //Control Info
                case "Suggest":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
                case "InputType":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
                case "DataSourceFrom":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return (controlType == ControlType_Enum.DynamicComboBox);
                case "DataProvider":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    dsf = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    return (controlType == ControlType_Enum.DynamicComboBox)
                        && (dsf == ATT.DataSourceFrom_Enum.DataProvider);
                // Parameters shares the DataProvider rule: only a DynamicComboBox fed from a data
                // provider shows it.
                case "Parameters":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    dsf = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    return (controlType == ControlType_Enum.DynamicComboBox)
                        && (dsf == ATT.DataSourceFrom_Enum.DataProvider);
                // Example: an Edit with Suggest None and InputType List gives true, and the same
                // Edit with another InputType gives false. A DynamicComboBox with DataSourceFrom
                // DataProvider gives false, since the provider item fields are shown instead.
                case "ItemValues":
                    dsf = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlType == ControlType_Enum.Edit)
                    {
                        suggest = propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest");
                        if (suggest != ATT.Suggest_Enum.None)
                            return true;
                        else
                            return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.List;
                    }
                    else if (controlType == ControlType_Enum.DynamicComboBox)
                        return (dsf != ATT.DataSourceFrom_Enum.DataProvider);
                    else
                        return false;
                // Unlike ItemValues, a Suggest setting alone does not show descriptions for an
                // Edit; only InputType List does.
                case "ItemDescriptions":
                    dsf = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                    if (controlType == ControlType_Enum.Edit)
                    {
                        return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.List;
                    }
                    else if (controlType == ControlType_Enum.DynamicComboBox)
                    {
                        return (dsf != ATT.DataSourceFrom_Enum.DataProvider);
                    }
                    else
                        return false;

                // The two provider item fields share one rule: a DynamicComboBox whose
                // DataSourceFrom is DataProvider.
                case "DataProviderItemValues":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    dsf = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

                    if (controlType == ControlType_Enum.DynamicComboBox)
                        return (dsf == ATT.DataSourceFrom_Enum.DataProvider);
                    else
                        return false;

                case "DataProviderItemDescriptions":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    dsf = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

                    if (controlType == ControlType_Enum.DynamicComboBox)
                        return (dsf == ATT.DataSourceFrom_Enum.DataProvider);
                    else
                        return false;
                // A DynamicComboBox always shows it, whatever its data source.
                case "SortDescriptions":
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox)
                        return true;
                    else if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit)
                        return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None;
                    else
                        return false;

                case "CaseSensitive":
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit)
                        return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None;
                    else
                        return false;

                case "FilterOperator":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlType == ControlType_Enum.Edit)
                    {
                        suggest = propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest");
                        return suggest != ATT.Suggest_Enum.None;
                    }
                    else
                        return false;

                case "SuggestMaxItems":
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit)
                        return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None;
                    else
                        return false;

                case "EmptyItem":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return (controlType == ControlType_Enum.DynamicComboBox)
                        || (controlType == ControlType_Enum.ComboBox)
                        || (controlType == ControlType_Enum.RadioButton);
                // EmptyItem is the first operand of the && chain, so the text stays hidden
                // whenever EmptyItem is false, whatever the control type.
                case "EmptyItemText":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return propertyBag.GetPropertyValue<bool>("EmptyItem")
                        && ((controlType == ControlType_Enum.DynamicComboBox)
                            || (controlType == ControlType_Enum.ComboBox)
                            || (controlType == ControlType_Enum.RadioButton));

                case "ControlTitle":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox)
                        || (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton);

                case "CheckedValue":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox);

                case "UncheckValue":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox);

                case "RadioDirection":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton);

                // Both names fall into one case and share the rule below.
                case "InstantiatedAttributes":
                case "Conditions":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlType == ControlType_Enum.DynamicComboBox)
                        return true;
                    else if (controlType == ControlType_Enum.Edit)
                        return (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None)
                            || (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.List);
                    else
                        return false;

                case "Values":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return (controlType == ControlType_Enum.ComboBox)
                        || (controlType == ControlType_Enum.RadioButton);

                // Any name without a case, including ControlType itself, throws with the name and
                // the node's Path.
                default:
                    throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        #endregion

        #region INodeValidProperty Implementation

        /// <summary>
        /// Checks the six properties that carry a valid resolver. Each case returns true when the
        /// data source or control type means the value is not needed, and only then tests the
        /// value. Unknown names throw.
        /// </summary>
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            ATT.DataSourceFrom_Enum dsf;
            ControlType_Enum controlType;

            switch (propertyName)
            {
                case "DataProviderItemValues":
                    dsf = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    // A null value passes, so an empty field is accepted. Otherwise the name must
                    // exist in the provider's output SDT, and a provider that cannot be resolved
                    // also passes.
                    if ((dsf != ATT.DataSourceFrom_Enum.DataProvider) || (value == null))
                        return true;
                    return SDTDataProviderContainsItem(
                        KBObjectReferenceToDataProvider(
                            (KBObjectReference)propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")),
                        value, false);
                case "DataProviderItemDescriptions":
                    dsf = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    if ((dsf != ATT.DataSourceFrom_Enum.DataProvider) || (value == null))
                        return true;
                    // Uses the same lookup by name in the provider's output SDT as the item values
                    // case above.
                    return SDTDataProviderContainsItem(
                        KBObjectReferenceToDataProvider(
                            (KBObjectReference)propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")),
                        value, true);
                case "ItemValues":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    dsf = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    // Example: an Edit with Suggest set and a null value is invalid, while an Edit
                    // with Suggest None and InputType not List is valid. A DynamicComboBox with
                    // DataSourceFrom DataProvider accepts null.
                    if (controlType == ControlType_Enum.Edit)
                    {
                        if ((propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None)
                            || (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.List))
                            return (value != null);
                        else
                            return true;
                    }
                    else if (controlType == ControlType_Enum.DynamicComboBox)
                        return (dsf == ATT.DataSourceFrom_Enum.DataProvider)
                            || (value != null);
                    else
                        return true;
                case "ItemDescriptions":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    dsf = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    if (controlType == ControlType_Enum.Edit)
                        return (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") != ATT.InputType_Enum.List)
                            || (value != null);
                    else if (controlType == ControlType_Enum.DynamicComboBox)
                        return (dsf == ATT.DataSourceFrom_Enum.DataProvider)
                            || (value != null);
                    else
                        return true;
                case "CheckedValue":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // The expression value as string yields null for a value that is not a string,
                    // so a CheckBox whose value is not a string, or is empty, fails.
                    return (controlType != ControlType_Enum.CheckBox)
                        || !string.IsNullOrEmpty(value as string);
                case "UncheckValue":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return (controlType != ControlType_Enum.CheckBox)
                        || !string.IsNullOrEmpty(value as string);
                default:
                    // Unlike the other two resolvers, this message is formatted with the property
                    // name only, without Path.
                    throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECUnableToValidateProperty, propertyName));
            }
        }

        /// <summary>
        /// Looks the value up by its ToString text among the root items of the provider's output
        /// SDT, through GetItem. A null provider counts as containing the item. The OutputSDT
        /// reference is resolved through FormDesignerPart.Model and cast to SDT before the lookup.
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
                return true;

            SDT sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;

            if (sdt.SDTStructure.Root.GetItem(value.ToString()) != null)
                return true;
            else
                return false;
        }

        #endregion

        #region Aux Methods
        /// <summary>
        /// Resolves a reference in the current model. A null reference gives null, and so does an
        /// object that is not a DataProvider, because the cast uses as.
        /// </summary>
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            if (objectReference == null)
                return null;
            else
                return objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
        }

        /// <summary>
        /// Walks the root's items in the order GetItems returns them and returns the Name of the
        /// first leaf item with the requested type. Items that are not leaves are passed over even
        /// when their type matches. Returns null when no item matches.
        /// </summary>
        private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
        {
            foreach (SDTItem item in ((dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root).GetItems<SDTItem>())
            {
                if ((item.IsLeafItem) && (item.Type == type))
                    return item.Name;
            }
            return null;
        }

        /// <summary>
        /// Gives the data type of the parent node's value. An AttributeNode uses its attribute's
        /// Type, and a VariableNode uses the Type of the typed object its BasedOn resolves to. Any
        /// other kind of node throws.
        /// </summary>
        private eDBType GetDataType(BaseDesignerNode node)
        {
            if (node is AttributeNode)
                return ((node as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type;
            else if (node is VariableNode)
                return ((node as VariableNode).BasedOn.GetTypedObject(FormDesignerPart.Model)).Type;
            else
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECErrorInGetNodeDataType);
        }

        #endregion

        #region Internal Methods
        /// <summary>
        /// Fills the caller's dictionary with generation keys. The label from GetControlTypeValue
        /// goes in first, then one helper adds the keys for the current ControlType. A type with no
        /// case adds only ControlType, with a null value. Dictionary.Add throws on an existing key,
        /// so the dictionary must not already hold any of these keys.
        /// </summary>
        internal void SetControlInfoProperties(Dictionary<string, object> properties)
        {
            properties.Add("ControlType", GetControlTypeValue(ControlType));

            //Add properties for each control type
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
                default:
                    break;
            }
        }

        /// <summary>
        /// Maps each of the five listed control types to its display label; any other value yields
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
                default:
                    return null;
            }
        }

        /// <summary>
        /// DataSourceFrom is written as text only for its Attributes and DataProvider values; any
        /// other value leaves the key out. Object references are exported by the name of the object
        /// found through KBObject.Get. AddEmptyItem and EmptyItemText are written even when
        /// EmptyItem is false.
        /// </summary>
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("InputType", (int)InputType);

            if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
                properties.Add("DataSourceFrom", "Attributes");
            else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
                properties.Add("DataSourceFrom", "DataProvider");

            if (DataProvider != null)
                properties.Add("DataProvider", KBObject.Get(FormDesignerPart.Model, DataProvider.EntityKey).Name);
            if (Parameters != null)
                properties.Add("DataProviderParameters", Parameters.Data);
            // Unlike the Edit export, ItemValues is written here without checking that it is based
            // on an attribute.
            if (ItemValues != null)
                properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
            if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
                properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
            if (DataProviderItemValues != null)
                properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
            if (DataProviderItemDescriptions != null)
                properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
            if (Conditions != null)
                properties.Add("ControlWhere", Conditions.Data);
            if (InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

            properties.Add("FilterOperator", (int)FilterOperator);
            properties.Add("ControlSortDescription", SortDescriptions);
            properties.Add("AddEmptyItem", EmptyItem);
            properties.Add("EmptyItemText", EmptyItemText);
        }

        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
                properties.Add("ControlTitle", ControlTitle);
            properties.Add("AddEmptyItem", EmptyItem);
            // EmptyItemText is added only when EmptyItem is true, so the key is missing otherwise.
            if (EmptyItem)
                properties.Add("EmptyItemText", EmptyItemText);
            // Values goes through its TypeDescriptor converter to a single string under the
            // ControlValues key.
            if (Values != null)
                properties.Add("ControlValues", System.ComponentModel.TypeDescriptor.GetConverter(Values).ConvertToString(Values));
        }

        /// <summary>
        /// CheckedValue and UncheckValue are added even when null; empty values are rejected only
        /// by IsValid.
        /// </summary>
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
                properties.Add("ControlTitle", ControlTitle);
            properties.Add("ControlCheckValue", CheckedValue);
            properties.Add("ControlUnCheckValue", UncheckValue);
        }

        /// <summary>
        /// Writes the same ControlTitle, ControlValues and empty item keys as the ComboBox export,
        /// plus ControlDirection as an integer.
        /// </summary>
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
                properties.Add("ControlTitle", ControlTitle);
            if (Values != null)
                properties.Add("ControlValues", System.ComponentModel.TypeDescriptor.GetConverter(Values).ConvertToString(Values));
            properties.Add("ControlDirection", (int)RadioDirection);
            properties.Add("AddEmptyItem", EmptyItem);
            if (EmptyItem)
                properties.Add("EmptyItemText", EmptyItemText);
        }

        /// <summary>
        /// Suggest is exported under EditAutocomplete as the enum's integer value. The item
        /// references are written by object name only when they are based on an attribute.
        /// </summary>
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("EditAutocomplete", (int)Suggest);
            properties.Add("InputType", (int)InputType);

            if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
                properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);

            if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
                properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);

            // Conditions is skipped when the text of its Data is empty or whitespace; for example,
            // Data of "  " trims to empty and adds no ControlWhere.
            if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data.ToString().Trim()))
                properties.Add("ControlWhere", Conditions.Data);
            if (InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

            properties.Add("FilterOperator", (int)FilterOperator);
            properties.Add("MaxItems", SuggestMaxItems);
            properties.Add("ControlSortDescription", SortDescriptions);
            properties.Add("CaseSensitive", CaseSensitive);
        }

        #endregion
        
        #region IGetTypedObject Members

        /// <summary>
        /// Returns type information for the node this control belongs to. For an attribute parent
        /// it is the attribute's object; for a variable parent it is the object found by the ObjKey
        /// of BasedOn. A parent with no attribute or no BasedOn gives null, and any other kind of
        /// parent throws.
        /// </summary>
        public ITypedObject GetTypedObject()
        {
            if (Parent is AttributeNode)
            {
                if ((Parent as AttributeNode).Attribute != null)
                    return (Parent as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject;
                else
                    return null;
            }
            else if (Parent is VariableNode)
            {
                if ((Parent as VariableNode).BasedOn != null)
                    return KBObject.Get(FormDesignerPart.Model, (Parent as VariableNode).BasedOn.ObjKey) as ITypedObject;
                else
                    return null;
            }
            else
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo);

        }
        #endregion

        #region IDesignerNode Members

        /// <summary>
        /// The page id is a constant, so every ControlInfo node returns the same one.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }

        #endregion
    }
}
