/*
 * Models the input-control settings attached to a parent attribute or variable node: the kind of
 * control (edit, check box, combo box, dynamic combo box, radio button) and the options that kind
 * uses. Every property reads and writes through the base node's named property store. The designer
 * calls IsVisibleProperty, IsValid and GetDefaultValue by property name to show only the options
 * that fit the current control type, to check them and to fill defaults. Some defaults and checks
 * resolve the selected data provider's output structured type through the form designer's model.
 * SetControlInfoProperties later flattens the chosen settings into a dictionary keyed by output
 * names, adding only the entries that fit the control type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.Architecture.BL.Framework;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using static Jalnora.Genexus.Common.Properties.ATT;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons),
                    InternalNameVisible = false, ImageProperties = "ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue,
                                   IGetTypedObject
    {
        /// <summary>
        /// Selects the control kind; the visibility, validity and export rules in this class all
        /// branch on this value, so changing it hides, shows or drops most other options.
        /// </summary>
        [Description("")]
        [NodePropertyDefinitionAttribute]
        [Category("Control Info")]
        public ControlType_Enum ControlType
        {
            get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
            set { SetPropertyValue("ControlType", value); }
        }

        /// <summary>
        /// Shown only when ControlType is Edit; any value other than Disabled makes
        /// SortDescriptions, FilterOperator, CaseSensitive, SuggestMaxItems, Conditions and
        /// InstantiatedAttributes visible and makes ItemValues required. Exported as the integer
        /// EditAutocomplete.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(Suggest_Enum.Disabled)]
        public Suggest_Enum Suggest
        {
            get { return GetPropertyValue<Suggest_Enum>("Suggest"); }
            set { SetPropertyValue("Suggest", value); }
        }

        /// <summary>
        /// Shown only for edits; the Descriptions value makes both ItemValues and ItemDescriptions
        /// visible and required for an edit, even with Suggest disabled.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public InputType_Enum InputType
        {
            get { return GetPropertyValue<InputType_Enum>("InputType"); }
            set { SetPropertyValue("InputType", value); }
        }

        /// <summary>
        /// Shown only for dynamic combo boxes. Attributes takes items from ItemValues and
        /// ItemDescriptions, while DataProvider switches to the DataProvider reference and the
        /// DataProviderItemValues and DataProviderItemDescriptions field names.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(DataSourceFrom_Enum.Attributes)]
        public DataSourceFrom_Enum DataSourceFrom
        {
            get { return GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom"); }
            set { SetPropertyValue("DataSourceFrom", value); }
        }

        /// <summary>
        /// The output structured type of this data provider lists the leaf fields that the two
        /// DataProviderItem properties may name. It is resolved through the form designer's model
        /// whenever a default or a check needs it.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        [KBObjectReferenceSettings(typeof (DataProvider))]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// Visible under the same rule as DataProvider; its Data is exported as
        /// DataProviderParameters.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        public ObjectParametersType Parameters
        {
            get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
            set { SetPropertyValue("Parameters", value); }
        }

        /// <summary>
        /// Its default comes from the parent variable's attribute base (see GetDefaultValue).
        /// IsValid requires a non-null value in the cases where IsVisibleProperty shows it, and
        /// accepts anything otherwise.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public BasedOnReference ItemValues
        {
            get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
            set { SetPropertyValue("ItemValues", value); }
        }

        /// <summary>
        /// Required, like ItemValues, only in the cases where it is visible. On export it is
        /// written only when its BasedOn is an attribute.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        public BasedOnReference ItemDescriptions
        {
            get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
            set { SetPropertyValue("ItemDescriptions", value); }
        }

        /// <summary>
        /// Names a leaf field of the data provider's output type. The default is the first leaf
        /// whose type matches the parent's data type, and IsValid checks that the name exists in
        /// that type.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [Category("Control Info")]
        [Description("ItemValues")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        public String DataProviderItemValues
        {
            get { return GetPropertyValue<String>("DataProviderItemValues"); }
            set { SetPropertyValue("DataProviderItemValues", value); }
        }

        /// <summary>
        /// Names a leaf field of the data provider's output type. The default is the first
        /// character-varying leaf, and IsValid checks that the name exists.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Description("ItemDescriptions")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        public String DataProviderItemDescriptions
        {
            get { return GetPropertyValue<String>("DataProviderItemDescriptions"); }
            set { SetPropertyValue("DataProviderItemDescriptions", value); }
        }

        /// <summary>
        /// Defaults to true; visible for every dynamic combo box and for edits with suggest
        /// enabled. Exported as ControlSortDescription.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DefaultValue(true)]
        public bool SortDescriptions
        {
            get { return GetPropertyValue<bool>("SortDescriptions"); }
            set { SetPropertyValue("SortDescriptions", value); }
        }

        [NodePropertyDefinitionAttribute]
        [Category("Control Info")]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        public FilterOperator_Enum FilterOperator
        {
            get { return GetPropertyValue<FilterOperator_Enum>("FilterOperator"); }
            set { SetPropertyValue("FilterOperator", value); }
        }

        [NodePropertyDefinitionAttribute]
        [Category("Control Info")]
        [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        public bool CaseSensitive
        {
            get { return GetPropertyValue<bool>("CaseSensitive"); }
            set { SetPropertyValue("CaseSensitive", value); }
        }

        /// <summary>
        /// Defaults to 5; exported as MaxItems, and only by the edit writer.
        /// </summary>
        [NodePropertyDefinitionAttribute]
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
        /// Visible for combo boxes, dynamic combo boxes and radio buttons; exported as AddEmptyItem
        /// by those three writers.
        /// </summary>
        [NodePropertyDefinitionAttribute]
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
        /// Visible only while EmptyItem is true for one of the three item-list control types; the
        /// default text depends on whether the parent is a filter.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [Category("Control Info")]
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public String EmptyItemText
        {
            get { return GetPropertyValue<String>("EmptyItemText"); }
            set { SetPropertyValue("EmptyItemText", value); }
        }

        /// <summary>
        /// Visible for check boxes and radio buttons; when non-null it is written by the combo box,
        /// check box and radio button writers.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public String ControlTitle
        {
            get { return GetPropertyValue<String>("ControlTitle"); }
            set { SetPropertyValue("ControlTitle", value); }
        }

        /// <summary>
        /// For check boxes IsValid rejects null or empty strings; for any other control type every
        /// value passes.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [Category("Control Info")]
        [BaseDesignerNodeValidResolver("ControlType")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public String CheckedValue
        {
            get { return GetPropertyValue<String>("CheckedValue"); }
            set { SetPropertyValue("CheckedValue", value); }
        }

        /// <summary>
        /// Same rule as CheckedValue: it must be non-empty only when the control is a check box.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [Category("Control Info")]
        [BaseDesignerNodeValidResolver("ControlType")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public String UncheckValue
        {
            get { return GetPropertyValue<String>("UncheckValue"); }
            set { SetPropertyValue("UncheckValue", value); }
        }

        /// <summary>
        /// Defaults to Vertical; radio buttons export it as the integer ControlDirection.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Vertical)]
        public RadioDirection_Enum RadioDirection
        {
            get { return GetPropertyValue<RadioDirection_Enum>("RadioDirection"); }
            set { SetPropertyValue("RadioDirection", value); }
        }

        /// <summary>
        /// Visible for dynamic combo boxes and for edits that use suggest or descriptions input;
        /// its Data text is exported as ControlWhere.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }

        /// <summary>
        /// Visible under the same rule as Conditions; its Data is exported as ControlRestrictedBy.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        public ParseAttributesList InstantiatedAttributes
        {
            get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
            set { SetPropertyValue("InstantiatedAttributes", value); }
        }

        /// <summary>
        /// Fixed item list for combo boxes and radio buttons, exported as a string through its
        /// TypeDescriptor converter.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public CT_GXTXVAL_type Values
        {
            get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
            set { SetPropertyValue("Values", value); }
        }

        /// <summary>
        /// Supplies defaults for the properties that carry a default-value resolver. It returns
        /// true for each name it handles, even when value is null, and throws
        /// SDPanelDesignerException for any other name. DataProvider is read from the passed bag,
        /// not from this node's stored value.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            if ("ItemValues" == propertyName)
            {
                // If the parent variable is based on an attribute, the default is a reference to
                // that attribute's key. For example, a variable based on attribute CustomerId gets
                // CustomerId. Any other base, or a parent that is not a variable, yields null.
                VariableNode variable = this.Parent as VariableNode;

                if (variable != null && variable.BasedOn != null && variable.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    value = new BasedOnReference(variable.BasedOn.ObjKey);
                    return true;
                }

                value = null;
                return true;
            }

            if ("DataProviderItemValues" == propertyName || "DataProviderItemDescriptions" == propertyName)
            {
                // Both data-provider field defaults stay null when no provider is chosen or the
                // reference does not resolve to a DataProvider.
                value = null;

                DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));

                if (dataProvider == null)
                    return true;

                if ("DataProviderItemValues" == propertyName)
                {
                    // The value field must share the parent's data type. GetDataType reads that
                    // type from the parent attribute or variable and throws for any other parent;
                    // if no leaf matches, the default is null.
                    eDBType type = GetDataType(this.Parent as BaseDesignerNode);

                    value = GetFirstSDTItemByType(dataProvider, type);
                }
                else
                {
                    // Descriptions default to the first VARCHAR leaf regardless of the parent's
                    // type.
                    value = GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);
                }

                return true;
            }

            if ("EmptyItemText" == propertyName)
            {
                // Under a filter the empty entry stands for all items, so it gets a different
                // resource key than the ordinary empty item.
                if (Parent is FilterNode)
                {
                    value = "GX_AllItems";
                    return true;
                }

                value = "GX_EmptyItemText";
                return true;
            }

            // Reached only for a name without a default rule; the message includes the property
            // name and this node's Path.
            throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

        /// <summary>
        /// Decides per property name whether the designer shows it. Sibling values are read from
        /// the passed bag rather than from this node's own properties. Any name not listed throws
        /// SDPanelDesignerException.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Suggest":
                case "InputType":
                    // Both edit-only options depend solely on ControlType.
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;

                case "DataSourceFrom":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox);

                // DataProvider and Parameters appear only for a dynamic combo box whose
                // DataSourceFrom is DataProvider.
                case "DataProvider":
                case "Parameters":
                    {
                        DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                        if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") != ControlType_Enum.DynamicComboBox)
                            return false;
                        if (dataSourceFrom != DataSourceFrom_Enum.DataProvider)
                            return false;
                        return true;
                    }

                // For an edit it is shown when suggest is on or input is Descriptions. For a
                // dynamic combo box it is shown only when DataSourceFrom is not DataProvider,
                // since DataProviderItemValues takes its place there. For other controls it is
                // hidden.
                case "ItemValues":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                        if (controlType == ControlType_Enum.Edit)
                            return (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.Disabled
                                    || propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions);
                        if (controlType != ControlType_Enum.DynamicComboBox)
                            return false;
                        return (propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom") != DataSourceFrom_Enum.DataProvider);
                    }

                // The exact complement of the dynamic-combo branch of ItemValues: shown only for a
                // dynamic combo box fed by a data provider.
                case "DataProviderItemValues":
                    {
                        DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");

                        if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") != ControlType_Enum.DynamicComboBox)
                            return false;

                        if (dataSourceFrom != DataSourceFrom_Enum.DataProvider)
                            return false;
                        return true;
                    }

                // Same shape as ItemValues, but for an edit only InputType Descriptions shows it;
                // suggest alone does not.
                case "ItemDescriptions":
                    {
                        DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                        if (controlType == ControlType_Enum.Edit)
                            return (propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions);
                        if (controlType != ControlType_Enum.DynamicComboBox)
                            return false;
                        return (dataSourceFrom != DataSourceFrom_Enum.DataProvider);
                    }

                // Shown only for a dynamic combo box whose source is DataProvider.
                case "DataProviderItemDescriptions":
                    {
                        DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");

                        if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") != ControlType_Enum.DynamicComboBox)
                            return false;
                        return (dataSourceFrom == DataSourceFrom_Enum.DataProvider);
                    }

                // A dynamic combo box always shows it; for other types it needs an edit with
                // suggest enabled. For example, a ComboBox returns false here because its
                // ControlType is not Edit.
                case "SortDescriptions":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        if (controlType == ControlType_Enum.DynamicComboBox)
                            return true;
                        return (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.Disabled && controlType == ControlType_Enum.Edit);
                    }

                // Both depend on the same edit-with-suggest rule as FilterOperator below.
                case "CaseSensitive":
                case "SuggestMaxItems":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        return (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.Disabled && controlType == ControlType_Enum.Edit);
                    }

                case "FilterOperator":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        return (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.Disabled && controlType == ControlType_Enum.Edit);
                    }

                case "EmptyItem":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        return (controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.RadioButton);
                    }

                // EmptyItem is checked first, so the text stays hidden while the flag is off,
                // whatever the control type.
                case "EmptyItemText":
                    {
                        if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
                            return false;
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        return (controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.RadioButton);
                    }

                // Shown only for check boxes and radio buttons.
                case "ControlTitle":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox || propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton);

                // Only check boxes carry checked and unchecked values.
                case "CheckedValue":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        return (controlType == ControlType_Enum.CheckBox);
                    }

                case "UncheckValue":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        return (controlType == ControlType_Enum.CheckBox);
                    }

                case "RadioDirection":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        return (controlType == ControlType_Enum.RadioButton);
                    }

                // Static item lists apply to plain combo boxes and radio buttons, not to dynamic
                // combo boxes.
                case "Values":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        return (controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton);
                    }

                // Visible for any dynamic combo box, or for an edit that uses suggest or
                // descriptions input, which is the same condition that shows ItemValues for an
                // edit.
                case "Conditions":
                case "InstantiatedAttributes":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                        return controlType == ControlType_Enum.DynamicComboBox
                                ||
                               (controlType == ControlType_Enum.Edit
                                && (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.Disabled
                                    || propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)
                            );
                    }

                default:
                    throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        /// <summary>
        /// Checks if the proposed property value exists in the Dataproviders's SDT Collection
        /// </summary>
        public bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
        {
            // Only the names below have validity rules; any other name throws
            // SDPanelDesignerException.
            switch (propertyName)
            {
                case "CheckedValue":
                case "UncheckValue":
                    {
                        // For a non-check-box control the value is not used, so anything passes.
                        if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") != ControlType_Enum.CheckBox)
                            return true;

                        return !String.IsNullOrEmpty(value as string);
                    }

                case "ItemValues":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");

                        // An edit requires a value only when suggest is on or input is
                        // Descriptions. A dynamic combo box requires one only when items come from
                        // attributes. Every other case passes.
                        if (controlType == ControlType_Enum.Edit)
                        {
                            if (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.Disabled
                                || propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)
                                return value != null;
                            return true;
                        }

                        if (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != DataSourceFrom_Enum.DataProvider)
                            return value != null;
                        return true;
                    }

                case "ItemDescriptions":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");

                        // An edit requires a value only for Descriptions input; the dynamic combo
                        // rule matches the one for ItemValues.
                        if (controlType == ControlType_Enum.Edit)
                        {
                            if (propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)
                                return value != null;
                            return true;
                        }

                        if (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != DataSourceFrom_Enum.DataProvider)
                            return value != null;
                        return true;
                    }

                case "DataProviderItemValues":
                    {
                        DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                        // A null field name, or a source other than DataProvider, passes.
                        // Otherwise the name must exist in the output type: with leaves Id and
                        // Name, the value "Name" passes and "Title" fails.
                        if (dataSourceFrom != DataSourceFrom_Enum.DataProvider || value == null)
                            return true;

                        return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
                    }

                case "DataProviderItemDescriptions":
                    {
                        DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                        // Same rule as DataProviderItemValues, passing true as the third argument.
                        if (dataSourceFrom != DataSourceFrom_Enum.DataProvider || value == null)
                            return true;

                        return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
                    }

                default:
                    throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(String.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
            }
        }

        /// <summary>
        /// Returns true when no data provider is resolved, so a missing reference is not reported
        /// by this check. Otherwise it loads the provider's OutputSDT reference from the model and
        /// asks the structure's root for an item named by value.ToString().
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
                return true;

            return ((dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItem(value.ToString()) != null);
        }

        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            // A null reference, or one whose object is not a DataProvider, yields null, which
            // callers treat as no data provider.
            if (objectReference == null)
                return null;

            return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
        }

        private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
        {
            // Scans the items returned by the root's GetItems in order and returns the name of the
            // first leaf whose type equals type. For example, leaves Id and Name with Name of type
            // VARCHAR give "Name" for VARCHAR. If nothing matches, the result is null.
            foreach (Jalnora.Genexus.Common.Parts.SDT.SDTItem SDTItem in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
            {
                if (SDTItem.IsLeafItem && SDTItem.Type == type)
                {
                    object value = SDTItem.Name;
                    return value;
                }
            }
            return null;
        }

        private eDBType GetDataType(BaseDesignerNode node)
        {
            // An attribute parent gives the attribute object's type, and a variable parent gives
            // the type of its BasedOn typed object; any other node throws.
            if (node is AttributeNode)
                return ((node as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            else if (node is VariableNode)
                return (node as VariableNode).BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
            else
                throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
        }

        /// <summary>
        /// Writes ControlType's display name first, then calls the writer for that control type. An
        /// unlisted ControlType adds only a ControlType entry, with a null value from
        /// GetControlTypeValue. Entries are added with Dictionary.Add, so none of the written keys
        /// may already be present, or Add throws ArgumentException.
        /// </summary>
        internal void SetControlInfoProperties(Dictionary<string, Object> properties)
        {
            properties.Add("ControlType", GetControlTypeValue(this.ControlType));

            switch (this.ControlType)
            {
                case ControlType_Enum.Edit:
                {
                    SetEditControlInfo(ref properties);
                    break;
                }
                case ControlType_Enum.CheckBox:
                {
                    SetCheckBoxControlInfo(ref properties);
                    break;
                }
                case ControlType_Enum.ComboBox:
                {
                    SetComboBoxControlInfo(ref properties);
                    break;
                }
                case ControlType_Enum.DynamicComboBox:
                {
                    SetDynamicComboBoxControlInfo(ref properties);
                    break;
                }
                case ControlType_Enum.RadioButton:
                {
                    SetRadioButtonControlInfo(ref properties);
                    break;
                }
            }
        }

        /// <summary>
        /// Maps each control kind to the display string written under ControlType; any other value
        /// maps to null.
        /// </summary>
        private string GetControlTypeValue(ControlType_Enum controlType_Enum)
        {
            switch (controlType_Enum)
            {
                case ControlType_Enum.Edit: return "Edit";
                case ControlType_Enum.ComboBox: return "Combo Box";
                case ControlType_Enum.DynamicComboBox: return "Dynamic Combo Box";
                case ControlType_Enum.CheckBox: return "Check Box";
                case ControlType_Enum.RadioButton: return "Radio Button";
                default: return null;
            }
        }

        /// <summary>
        /// The attribute-based and data-provider-based item entries below are each written whenever
        /// set, regardless of which DataSourceFrom was chosen.
        /// </summary>
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, Object> properties)
        {
            properties.Add("InputType", (int)this.InputType);

            // Only the two named sources produce a DataSourceFrom entry; any other enum value adds
            // none.
            if (DataSourceFrom == DataSourceFrom_Enum.Attributes)
                properties.Add("DataSourceFrom", "Attributes");
            else if (DataSourceFrom == DataSourceFrom_Enum.DataProvider)
                properties.Add("DataSourceFrom", "DataProvider");

            if (this.DataProvider != null)
                properties.Add("DataProvider", this.DataProvider);

            if (this.Parameters != null)
                properties.Add("DataProviderParameters", this.Parameters.Data);

            // ItemValues is exported as the name of the object its key resolves to in the model.
            if (this.ItemValues != null)
                properties.Add("ControlItemValues", Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);

            // ItemDescriptions is exported only when it is based on an attribute.
            if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
                properties.Add("ControlItemDescription", Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

            if (this.DataProviderItemValues != null)
                properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);

            if (this.DataProviderItemDescriptions != null)
                properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);

            if (this.Conditions != null)
                properties.Add("ControlWhere", this.Conditions.Data);

            if (this.InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);

            // FilterOperator and ControlSortDescription are written unconditionally as an integer
            // and a bool.
            properties.Add("FilterOperator", (int)this.FilterOperator);

            properties.Add("ControlSortDescription", this.SortDescriptions);

            // EmptyItemText is written even when EmptyItem is false, whereas the combo box and
            // radio button writers add it only when the flag is set.
            properties.Add("AddEmptyItem", this.EmptyItem);
            properties.Add("EmptyItemText", this.EmptyItemText);
        }

        /// <summary>
        /// Writes the title, the empty-item flag, the text only when the flag is set, and the
        /// static value list.
        /// </summary>
        private void SetComboBoxControlInfo(ref Dictionary<string, Object> properties)
        {
            if (this.ControlTitle != null)
                properties.Add("ControlTitle", this.ControlTitle);

            properties.Add("AddEmptyItem", this.EmptyItem);

            if (this.EmptyItem)
                properties.Add("EmptyItemText", this.EmptyItemText);

            // The value list goes out as the string form produced by the TypeDescriptor converter
            // for its runtime type.
            if (this.Values != null)
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
        }

        /// <summary>
        /// Check values are written even when null; IsValid is what requires them to be non-empty
        /// for check boxes.
        /// </summary>
        private void SetCheckBoxControlInfo(ref Dictionary<string, Object> properties)
        {
            if (this.ControlTitle != null)
                properties.Add("ControlTitle", this.ControlTitle);

            properties.Add("ControlCheckValue", this.CheckedValue);

            properties.Add("ControlUnCheckValue", this.UncheckValue);
        }

        /// <summary>
        /// Same entries as the combo box writer plus ControlDirection; entries are added in a
        /// different order, which does not change the dictionary's contents.
        /// </summary>
        private void SetRadioButtonControlInfo(ref Dictionary<string, Object> properties)
        {
            if (this.ControlTitle != null)
                properties.Add("ControlTitle", this.ControlTitle);

            if (this.Values != null)
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));

            properties.Add("ControlDirection", (int)this.RadioDirection);

            properties.Add("AddEmptyItem", this.EmptyItem);

            if (this.EmptyItem)
                properties.Add("EmptyItemText", this.EmptyItemText);
        }

        /// <summary>
        /// Writes the suggest mode and input type as integers, then the optional item, condition
        /// and restriction entries, then the suggest tuning values unconditionally.
        /// </summary>
        private void SetEditControlInfo(ref Dictionary<string, Object> properties)
        {
            properties.Add("EditAutocomplete", (int)this.Suggest);

            properties.Add("InputType", (int)this.InputType);

            // Each item entry is written only when it is based on an attribute, and goes out as
            // that attribute's name looked up by key.
            if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
                properties.Add("ControlItemValues", Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);

            if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
                properties.Add("ControlItemDescription", Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

            // Condition text that is empty or only whitespace after Trim is left out here, while
            // the dynamic combo writer writes any non-null Conditions.
            if (this.Conditions != null && !String.IsNullOrEmpty(this.Conditions.Data.Trim()))
                properties.Add("ControlWhere", this.Conditions.Data);

            if (this.InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);

            properties.Add("FilterOperator", (int)this.FilterOperator);

            properties.Add("MaxItems", this.SuggestMaxItems);

            properties.Add("ControlSortDescription", this.SortDescriptions);

            properties.Add("CaseSensitive", this.CaseSensitive);
        }

        /// <summary>
        /// Returns the typed object behind the parent: the object a variable is based on, or the
        /// attribute of an attribute node. It returns null when the parent has no base or attribute
        /// set, and throws for any other parent kind.
        /// </summary>
        public ITypedObject GetTypedObject()
        {
            if (this.Parent is VariableNode)
            {
                VariableNode variable = this.Parent as VariableNode;

                if (variable.BasedOn != null)
                {
                    // The object is fetched from the model by key and cast with as, so an object
                    // that is not an ITypedObject also gives null.
                    return Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, variable.BasedOn.ObjKey) as ITypedObject;
                }
                else
                {
                    return null;
                }
            }

            if (this.Parent is AttributeNode)
            {
                AttributeNode attribute = this.Parent as AttributeNode;

                if (attribute.Attribute != null)
                {
                    // The attribute reference is resolved through the form designer's model, with
                    // the same null result for a non-typed object.
                    return attribute.Attribute.GetKBObject(this.FormDesignerPart.Model) as ITypedObject;
                }
                else
                {
                    return null;
                }
            }

            throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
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
