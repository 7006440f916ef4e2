/*
 * Defines the property set of a control-info node whose parent is an attribute or variable node,
 * with each value kept under a string key through GetPropertyValue and SetPropertyValue. The
 * property grid calls three resolvers that switch on the property name: IsVisibleProperty decides
 * which properties are shown, IsValid decides which values are accepted, and GetDefaultValue
 * supplies defaults. All three throw SDPanelDesignerException for a name they do not handle, so
 * each resolver attribute added to a property needs a matching case. In most cases ControlType
 * picks the rule, and Suggest, InputType and DataSourceFrom refine it. SetControlInfoProperties
 * later writes ControlType and then one control-type-specific set of keys into a caller-supplied
 * dictionary; the data-provider helpers load the provider's output SDT from
 * FormDesignerPart.Model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
    {
        /// <summary>
        /// Stored under the key "ControlType". Nearly every visibility and validity case below
        /// branches on it, and it selects the single SetXxxControlInfo branch that
        /// SetControlInfoProperties runs.
        /// </summary>
        [Description("")]
        [Category("Control Info")]
        [NodePropertyDefinition()]
        public ControlType_Enum ControlType
        {
            get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
            set { SetPropertyValue("ControlType", value); }
        }

        /// <summary>
        /// Shown only when ControlType is Edit. Any value other than No makes SortDescriptions,
        /// FilterOperator, CaseSensitive and SuggestMaxItems visible and makes ItemValues required.
        /// It is exported as the integer "EditAutocomplete".
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Control Info"), BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(ATT.Suggest_Enum.No)]
        public ATT.Suggest_Enum Suggest
        {
            get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
            set { SetPropertyValue("Suggest", value); }
        }

        /// <summary>
        /// Shown only for Edit. For Edit, the value Descriptions makes ItemValues and
        /// ItemDescriptions visible and required. It is exported as an integer by both the Edit and
        /// the dynamic combo branches.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public ATT.InputType_Enum InputType
        {
            get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
            set { SetPropertyValue("InputType", value); }
        }

        /// <summary>
        /// Shown only for DynamicComboBox. The value DataProvider switches the dynamic combo from
        /// ItemValues and ItemDescriptions to DataProvider, Parameters and the two DataProvider*
        /// field names; visibility and validity both follow that switch.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
        [Category("Control Info")]
        public ATT.DataSourceFrom_Enum DataSourceFrom
        {
            get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
            set { SetPropertyValue("DataSourceFrom", value); }
        }

        /// <summary>
        /// Resolved to a DataProvider object through KBObjectReferenceToDataProvider. Its output
        /// SDT supplies the defaults for DataProviderItemValues and DataProviderItemDescriptions
        /// and is searched when those values are checked.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        [Category("Control Info")]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// Visible under the same rule as DataProvider: a DynamicComboBox whose source is a data
        /// provider. When non-null, its Data is exported as "DataProviderParameters".
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        [Category("Control Info")]
        public ObjectParametersType Parameters
        {
            get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
            set { SetPropertyValue("Parameters", value); }
        }

        /// <summary>
        /// The "OnParentChange" default comes from GetDefaultValue, which copies the parent
        /// variable's BasedOn key when that variable is based on an attribute. The dynamic combo
        /// branch exports the attribute name under "ControlItemValues" without checking BasedOn;
        /// the Edit branch checks it first.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        public BasedOnReference ItemValues
        {
            get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
            set { SetPropertyValue("ItemValues", value); }
        }

        /// <summary>
        /// Required only in the same cases in which it is shown. It is exported as
        /// "ControlItemDescription" only when it is based on an attribute.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        public BasedOnReference ItemDescriptions
        {
            get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
            set { SetPropertyValue("ItemDescriptions", value); }
        }

        /// <summary>
        /// Holds the name of an item in the data provider's output SDT. The default is the first
        /// leaf item whose database type matches the parent's data type. Any non-null value is
        /// accepted only if the output SDT root contains an item with that name.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        [Description("ItemValues")]
        public string DataProviderItemValues
        {
            get { return GetPropertyValue<string>("DataProviderItemValues"); }
            set { SetPropertyValue("DataProviderItemValues", value); }
        }

        /// <summary>
        /// The default is the first VARCHAR leaf item of the output SDT, whatever the parent's
        /// type. Validation uses the same SDT root lookup as DataProviderItemValues.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        [Description("ItemDescriptions")]
        public string DataProviderItemDescriptions
        {
            get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { SetPropertyValue("DataProviderItemDescriptions", value); }
        }

        /// <summary>
        /// Shown for every DynamicComboBox, and for Edit only when Suggest is not No. It is
        /// exported as "ControlSortDescription" by both the Edit and the dynamic combo branches.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        [DefaultValue(true)]
        public bool SortDescriptions
        {
            get { return GetPropertyValue<bool>("SortDescriptions"); }
            set { SetPropertyValue("SortDescriptions", value); }
        }

        /// <summary>
        /// Shown only for Edit with suggest, yet the dynamic combo branch also exports it as an
        /// integer, so its stored or default value reaches that output as well.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        [Category("Control Info")]
        public ATT.FilterOperator_Enum FilterOperator
        {
            get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
            set { SetPropertyValue("FilterOperator", value); }
        }

        /// <summary>
        /// Shown only for Edit with suggest, and exported only by the Edit branch.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        [Category("Control Info")]
        public bool CaseSensitive
        {
            get { return GetPropertyValue<bool>("CaseSensitive"); }
            set { SetPropertyValue("CaseSensitive", value); }
        }

        /// <summary>
        /// Exported by the Edit branch under the key "MaxItems"; IsValid places no range check on
        /// it.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Maximum number of records used in suggest")]
        [Category("Control Info")]
        [DefaultValue(5)]
        public int SuggestMaxItems
        {
            get { return GetPropertyValue<int>("SuggestMaxItems"); }
            set { SetPropertyValue("SuggestMaxItems", value); }
        }

        /// <summary>
        /// Shown for DynamicComboBox, ComboBox and RadioButton. Each of those three branches
        /// exports it as "AddEmptyItem".
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        [Category("Control Info")]
        [DefaultValue(false)]
        public bool EmptyItem
        {
            get { return GetPropertyValue<bool>("EmptyItem"); }
            set { SetPropertyValue("EmptyItem", value); }
        }

        /// <summary>
        /// The default depends on the parent: "GX_AllItems" under a FilterNode, and
        /// "GX_EmptyItemText" under any other parent. The combo box and radio button branches
        /// export it only when EmptyItem is true; the dynamic combo branch exports it every time.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        [Category("Control Info")]
        public String EmptyItemText
        {
            get { return GetPropertyValue<string>("EmptyItemText"); }
            set { SetPropertyValue("EmptyItemText", value); }
        }

        /// <summary>
        /// Shown only for CheckBox and RadioButton. The check box, combo box and radio button
        /// branches export it whenever it is non-null.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public string ControlTitle
        {
            get { return GetPropertyValue<string>("ControlTitle"); }
            set { SetPropertyValue("ControlTitle", value); }
        }

        /// <summary>
        /// Shown only for CheckBox, where it must be a non-empty string; it is exported as
        /// "ControlCheckValue" even when null.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        [Category("Control Info")]
        public string CheckedValue
        {
            get { return GetPropertyValue<string>("CheckedValue"); }
            set { SetPropertyValue("CheckedValue", value); }
        }

        /// <summary>
        /// Follows the same CheckBox-only visibility and non-empty rule as CheckedValue, and is
        /// exported as "ControlUnCheckValue".
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        [Category("Control Info")]
        public string UncheckValue
        {
            get { return GetPropertyValue<string>("UncheckValue"); }
            set { SetPropertyValue("UncheckValue", value); }
        }

        /// <summary>
        /// Shown only for RadioButton, and exported as the integer "ControlDirection".
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
        [Category("Control Info")]
        public ATT.RadioDirection_Enum RadioDirection
        {
            get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
            set { SetPropertyValue("RadioDirection", value); }
        }

        /// <summary>
        /// Shown for DynamicComboBox, and for Edit with suggest or with Descriptions input. Its
        /// Data is exported as "ControlWhere"; the Edit branch skips it when Data is blank after
        /// trimming, but the dynamic combo branch does not.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        [Category("Control Info")]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }

        /// <summary>
        /// Shown under the same rule as Conditions. Its Data is exported as "ControlRestrictedBy"
        /// by the Edit and dynamic combo branches.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        [Category("Control Info")]
        public ParseAttributesList InstantiatedAttributes
        {
            get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
            set { SetPropertyValue("InstantiatedAttributes", value); }
        }

        /// <summary>
        /// Shown for ComboBox and RadioButton. Those branches turn it into a string through its
        /// TypeDescriptor converter and export it as "ControlValues".
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.CT_GXTXVAL_type Values
        {
            get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.CT_GXTXVAL_type>("Values"); }
            set { SetPropertyValue("Values", value); }
        }

        /// <summary>
        /// Returns true for each of the four handled names; value is null when nothing can be
        /// derived. Any other name throws, which makes the resolver attributes and this method a
        /// matched pair.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            DataProvider dataProvider;

            if ("ItemValues" == propertyName)
            {
                VariableNode variableNode = Parent as VariableNode;
                // Only a variable parent that is based on an attribute yields a default. For
                // example, a variable based on an attribute gets a BasedOnReference to that same
                // key, while an attribute parent or a variable with no BasedOn gets null.
                if ((variableNode != null) && (variableNode.BasedOn != null) && (variableNode.BasedOn.BasedOn == Common.Types.BasedOnType.Attribute))
                    value = new BasedOnReference(variableNode.BasedOn.ObjKey);
                else
                    value = null;

                return true;
            }
            else if ("DataProviderItemValues" == propertyName)
            {
                // The data provider is read from the supplied property bag rather than from this
                // node's DataProvider property, so the default follows the value held in that bag.
                dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>(("DataProvider")));
                value = null;

                if (dataProvider != null)
                    value = GetFirstSDTItemByType(dataProvider, GetDataType(Parent));

                return true;
            }
            else if ("DataProviderItemDescriptions" == propertyName)
            {
                dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>(("DataProvider")));
                value = null;

                if (dataProvider != null)
                    value = GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);

                return true;
            }
            else if ("EmptyItemText" == propertyName)
            {
                // A filter parent gets the "all items" text instead of the empty-item text.
                if (Parent is FilterNode)
                    value = "GX_AllItems";
                else
                    value = "GX_EmptyItemText";

                return true;
            }
            else
                throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

        /// <summary>
        /// Each case reads its controlling values from the supplied bag, not from this node's
        /// properties, so visibility reflects the values in that bag.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case ("ControlTitle"):
                    {
                        ControlType_Enum val = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        return ((ControlType_Enum.CheckBox == val) || (ControlType_Enum.RadioButton == val));
                    }
                case ("CaseSensitive"):
                case ("FilterOperator"):
                case ("SuggestMaxItems"):
                    {
                        // Example: for Edit with Suggest set to No, this returns false; for any
                        // other Suggest value, it returns true; for any control type other than
                        // Edit, it returns false.
                        if (ControlType_Enum.Edit == propertyBag.GetPropertyValue<ControlType_Enum>("ControlType"))
                            return (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No);
                        return false;
                    }
                case ("EmptyItem"):
                    {
                        ControlType_Enum val = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        return ((ControlType_Enum.DynamicComboBox == val) || (ControlType_Enum.ComboBox == val) || (ControlType_Enum.RadioButton == val));
                    }
                case ("EmptyItemText"):
                    {
                        ControlType_Enum val = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        // The text is hidden whenever EmptyItem is off, even for the three control
                        // types that can show an empty item.
                        if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
                            return false;
                        return ((ControlType_Enum.DynamicComboBox == val) || (ControlType_Enum.ComboBox == val) || (ControlType_Enum.RadioButton == val));
                    }
                case ("ItemValues"):
                    {
                        ATT.DataSourceFrom_Enum dataSource = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        ControlType_Enum val = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        // Example for Edit: when Suggest is not No, the answer is true; when
                        // Suggest is No, it is true only if InputType is Descriptions. A
                        // DynamicComboBox shows the property only while its source is not a data
                        // provider.
                        if (ControlType_Enum.Edit == val)
                        {
                            if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No)
                                return true;
                            return (ATT.InputType_Enum.Descriptions == propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType"));
                        }
                        if (ControlType_Enum.DynamicComboBox == val)
                            return (ATT.DataSourceFrom_Enum.DataProvider != dataSource);
                        return false;
                    }
                case ("ItemDescriptions"):
                    {
                        ATT.DataSourceFrom_Enum dataSource = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        ControlType_Enum val = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        // Unlike ItemValues, Suggest plays no part here; for Edit, only
                        // Descriptions input shows the descriptions attribute.
                        if (ControlType_Enum.Edit == val)
                            return (ATT.InputType_Enum.Descriptions == propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType"));
                        if (ControlType_Enum.DynamicComboBox == val)
                            return (ATT.DataSourceFrom_Enum.DataProvider != dataSource);
                        return false;
                    }
                case ("DataProvider"):
                case ("Parameters"):
                case ("DataProviderItemValues"):
                case ("DataProviderItemDescriptions"):
                    {
                        ControlType_Enum val = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        ATT.DataSourceFrom_Enum dataSource = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        // The four data-provider properties are shown only for a DynamicComboBox
                        // whose DataSourceFrom is DataProvider.
                        if (ControlType_Enum.DynamicComboBox != val)
                            return false;
                        return (ATT.DataSourceFrom_Enum.DataProvider == dataSource);
                    }
                case ("CheckedValue"):
                case ("UncheckValue"):
                    return (ControlType_Enum.CheckBox == propertyBag.GetPropertyValue<ControlType_Enum>("ControlType"));
                case ("InputType"):
                case ("Suggest"):
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
                case ("InstantiatedAttributes"):
                case ("Conditions"):
                    {
                        ControlType_Enum val = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        // A DynamicComboBox always shows these. An Edit shows them when suggest is
                        // on, or, with suggest off, when InputType is Descriptions.
                        if (val == ControlType_Enum.DynamicComboBox)
                            return true;
                        if (val != ControlType_Enum.Edit)
                            return false;
                        if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No)
                            return true;
                        return (ATT.InputType_Enum.Descriptions == propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType"));
                    }
                case ("SortDescriptions"):
                    {
                        // For a DynamicComboBox, this is true whatever Suggest holds. For Edit, it
                        // depends on suggest. For any other type, it is false.
                        if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox)
                            return true;
                        if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") != ControlType_Enum.Edit)
                            return false;
                        return (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No);
                    }
                case ("RadioDirection"):
                    return (ControlType_Enum.RadioButton == propertyBag.GetPropertyValue<ControlType_Enum>("ControlType"));
                case ("Values"):
                    {
                        ControlType_Enum val = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        return ((ControlType_Enum.ComboBox == val) || (ControlType_Enum.RadioButton == val));
                    }
                case ("DataSourceFrom"):
                    return (ControlType_Enum.DynamicComboBox == propertyBag.GetPropertyValue<ControlType_Enum>("ControlType"));
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        /// <summary>
        /// A property is required only where it is applicable: each case returns true for a
        /// configuration in which the property is not used, and otherwise tests value. Unknown
        /// names throw.
        /// </summary>
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case ("ItemValues"):
                    {
                        ControlType_Enum val = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        ATT.DataSourceFrom_Enum dataSource = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        if (val == ControlType_Enum.Edit)
                        {
                            // Example for Edit: with suggest on, a null value fails; with suggest
                            // off, a null value fails only when InputType is Descriptions.
                            if (ATT.Suggest_Enum.No != propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest"))
                                return (value != null);
                            if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") != ATT.InputType_Enum.Descriptions)
                                return true;
                            return (value != null);
                        }
                        else if (val == ControlType_Enum.DynamicComboBox)
                        {
                            // A dynamic combo fed from attributes needs an item attribute; one fed
                            // from a data provider ignores this property.
                            if (ATT.DataSourceFrom_Enum.DataProvider != dataSource)
                                return (value != null);
                            return true;
                        }
                        return true;
                    }
                case ("UncheckValue"):
                case ("CheckedValue"):
                    {
                        ControlType_Enum val = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        if (val != ControlType_Enum.CheckBox)
                            return true;
                        // The value is cast with as, so both a non-string and an empty string fail
                        // for a CheckBox.
                        return !string.IsNullOrEmpty(value as string);
                    }
                case ("ItemDescriptions"):
                    {
                        ControlType_Enum val = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        ATT.DataSourceFrom_Enum dataSource = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        if (val == ControlType_Enum.Edit)
                        {
                            if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") != ATT.InputType_Enum.Descriptions)
                                return true;
                            return (value != null);
                        }
                        else if (val == ControlType_Enum.DynamicComboBox)
                        {
                            if (ATT.DataSourceFrom_Enum.DataProvider != dataSource)
                                return (value != null);
                            return true;
                        }
                        return true;
                    }
                case ("DataProviderItemValues"):
                case ("DataProviderItemDescriptions"):
                    {
                        ATT.DataSourceFrom_Enum dataSource = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

                        if (dataSource == ATT.DataSourceFrom_Enum.DataProvider)
                        {
                            // A null value passes, so a data-provider combo can be left without a
                            // field name; only a value that is actually set is looked up.
                            if (value == null)
                                return true;
                            // The lookup runs against the data provider currently held in the bag,
                            // so changing DataProvider can make a previously accepted field name
                            // fail.
                            return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>(("DataProvider"))), value, (propertyName == "DataProviderItemDescriptions"));
                        }

                        return true;
                    }
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
            }
        }

        /// <summary>
        /// Returns true when no data provider is resolved, so the value is not rejected before one
        /// is chosen. Otherwise it asks the output SDT root for an item named by value's string
        /// form and reports whether one was found.
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
                return true;

            return (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItem(value.ToString()) != null;
        }

        /// <summary>
        /// Returns null both for a null reference and for a reference whose object is not a
        /// DataProvider; callers treat both cases as having no data provider.
        /// </summary>
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            if (objectReference == null)
                return null;

            return (objectReference.GetKBObject(FormDesignerPart.Model)) as DataProvider;
        }

        /// <summary>
        /// Walks the items returned by the output SDT root in order, ignores non-leaf items, and
        /// returns the name of the first leaf whose type equals type. It returns null when no leaf
        /// matches.
        /// </summary>
        private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
        {
            foreach (SDTItem item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
            {
                if (item.IsLeafItem)
                {
                    if (item.Type == type)
                        return item.Name;
                }
            }
            return null;
        }

        /// <summary>
        /// An attribute parent yields its attribute's type, and a variable parent yields the type
        /// of its BasedOn typed object. Any other parent throws, so callers must run under one of
        /// those two node kinds.
        /// </summary>
        private eDBType GetDataType(BaseDesignerNode node)
        {
            if (node is AttributeNode)
                return ((node as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            else if (node is VariableNode)
                return ((node as VariableNode).BasedOn.GetTypedObject(FormDesignerPart.Model) as ITypedObject).Type;
            else
                throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
        }

        /// <summary>
        /// Every key is added with Dictionary.Add, which throws on a key already present, so the
        /// caller must pass a dictionary that holds none of these keys. ControlType is written
        /// first as a display string, and the matching branch then adds its own keys.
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
        /// Maps each of the five handled control types to a display string. Any other value returns
        /// null, and that null is then stored under "ControlType".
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
        /// InputType and the last four keys are always written. The other entries are added only
        /// when their source value is set, and DataSourceFrom is written only for its two known
        /// values.
        /// </summary>
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("InputType", (int)InputType);

            if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
                properties.Add("DataSourceFrom", "Attributes");
            else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
                properties.Add("DataSourceFrom", "DataProvider");

            if (DataProvider != null)
                properties.Add("DataProvider", DataProvider);

            if (Parameters != null)
                properties.Add("DataProviderParameters", Parameters.Data);

            if (ItemValues != null)
                properties.Add("ControlItemValues", ((Entity)KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey)).Name);

            if (ItemDescriptions != null && ItemDescriptions.BasedOn == Common.Types.BasedOnType.Attribute)
                properties.Add("ControlItemDescription", ((Entity)KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey)).Name);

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

        /// <summary>
        /// EmptyItemText is written only when EmptyItem is true, so a combo box without an empty
        /// item carries no text key.
        /// </summary>
        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
                properties.Add("ControlTitle", ControlTitle);

            properties.Add("AddEmptyItem", EmptyItem);

            if (EmptyItem)
            {
                properties.Add("EmptyItemText", EmptyItemText);
            }

            if (Values != null)
            {
                properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
            }
        }

        /// <summary>
        /// Both check values are always added, even when null; IsValid is what keeps them non-empty
        /// for a CheckBox.
        /// </summary>
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
                properties.Add("ControlTitle", ControlTitle);

            properties.Add("ControlCheckValue", CheckedValue);
            properties.Add("ControlUnCheckValue", UncheckValue);
        }

        /// <summary>
        /// Follows the same empty-item rule as the combo box, and additionally exports the radio
        /// direction as an integer.
        /// </summary>
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
                properties.Add("ControlTitle", ControlTitle);

            properties.Add("ControlDirection", (int)RadioDirection);

            properties.Add("AddEmptyItem", EmptyItem);
            if (EmptyItem)
                properties.Add("EmptyItemText", EmptyItemText);

            if (Values != null)
                properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
        }

        /// <summary>
        /// Item attributes are exported only when they are based on an attribute. The input,
        /// suggest, filter, max-items, sort and case flags are written whether or not suggest is
        /// on.
        /// </summary>
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            if (ItemValues != null)
            {
                if (ItemValues.BasedOn == Common.Types.BasedOnType.Attribute)
                    properties.Add("ControlItemValues", ((Entity)KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey)).Name);
            }

            if (ItemDescriptions != null && ItemDescriptions.BasedOn == Common.Types.BasedOnType.Attribute)
                properties.Add("ControlItemDescription", ((Entity)KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey)).Name);

            properties.Add("InputType", (int)InputType);
            properties.Add("EditAutocomplete", (int)Suggest);

            // A condition that is only whitespace is treated as absent and is not written.
            if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data.Trim()))
                properties.Add("ControlWhere", Conditions.Data);

            if (InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

            properties.Add("FilterOperator", (int)FilterOperator);
            properties.Add("MaxItems", SuggestMaxItems);
            properties.Add("ControlSortDescription", SortDescriptions);

            properties.Add("CaseSensitive", CaseSensitive);
        }

        #region IGetTypedObject Members

        /// <summary>
        /// Returns the typed object related with the current node.
        /// </summary>
        public ITypedObject GetTypedObject()
        {
            // An attribute parent resolves through its Attribute reference, and a variable parent
            // through KBObject.Get on its BasedOn key. Either returns null when the reference is
            // missing or the object is not an ITypedObject, and any other parent throws.
            if (Parent is AttributeNode)
            {
                AttributeNode an = Parent as AttributeNode;
                if (an.Attribute != null)
                    return an.Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject;
            }
            else if (Parent is VariableNode)
            {
                VariableNode vn = Parent as VariableNode;
                if (vn.BasedOn != null)
                    return KBObject.Get(FormDesignerPart.Model, vn.BasedOn.ObjKey) as ITypedObject;
            }
            else
                throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);

            return null;
        }
        #endregion

        /// <summary>
        /// Gets the help page id.
        /// </summary>
        /// <returns>An integer with the help page id</returns>
        public override int GetHelpPageId()
        {
            return 20028;
        }
    }
}
