/*
 * Describes how a panel control bound to its parent variable or attribute node is set up, and
 * turns that setup into a flat dictionary of named settings. Each property reads and writes the
 * node's property bag under its own name. The resolver attributes on each property name, separated
 * by colons, the other properties that its visibility, validity or default is tied to.
 * IsVisibleProperty, IsValid and GetDefaultValue answer those questions by property name and throw
 * SDPanelDesignerException for any name they do not handle. SetControlInfoProperties writes
 * ControlType first and then passes the same dictionary to one writer per control type, which
 * reads the current values and resolves object keys against FormDesignerPart.Model.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Controls.Properties;
using Artech.Common.Framework.Properties;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Core.UI.Properties;
using Artech.New.UI.Panel;
using Jalnora.SELDAZO.ObjectDesigner.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types.NodeDescriptors;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UIFramework;
using Jalnora.SELDAZO.ObjectDesigner.UIFramework.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UIFramework.NodeTypes;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common;

using Jalnora.SELDAZO.Common.Properties.TypeConverters;

using Artech.Udm.Framework;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UIFramework.Descriptors.NodeAttributes;
using MyImplOfProp = Artech.Common.Properties.BaseProperty;
using MyType = Jalnora.SELDAZO.Common.Types.BasedOnReference;
using System.ComponentModel.Design;
using Jalnora.SELDAZO.SDPanelBuilderGen.NodeDescriptors;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Parts.SD;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Properties.ATT;
using LanviRa.Resources;
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
    {
        /// <summary>
        /// Selects the control kind. IsVisibleProperty and IsValid read it first for nearly every
        /// other property, and SetControlInfoProperties picks its writer from it.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [Description("")]
        public ControlType_Enum ControlType
        {
            // The string key must match the property name, because the resolver methods read the
            // bag by those same names.
            get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
            set { SetPropertyValue("ControlType", value); }
        }
        /// <summary>
        /// Defaults to No. Any other value makes the suggest options visible for Edit controls and
        /// makes ItemValues required there.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(Suggest_Enum.No)]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public Suggest_Enum Suggest
        {
            get { return GetPropertyValue<Suggest_Enum>("Suggest"); }
            set { SetPropertyValue("Suggest", value); }
        }
        /// <summary>
        /// Shown only for Edit. The Descriptions value makes both ItemValues and ItemDescriptions
        /// visible and required for Edit controls.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public InputType_Enum InputType
        {
            get { return GetPropertyValue<InputType_Enum>("InputType"); }
            set { SetPropertyValue("InputType", value); }
        }

        /// <summary>
        /// Shown only for DynamicComboBox and defaults to Attributes. The DataProvider value
        /// replaces the attribute-based item properties with the data provider ones.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(DataSourceFrom_Enum.Attributes)]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public DataSourceFrom_Enum DataSourceFrom
        {
            get { return GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom"); }
            set { SetPropertyValue("DataSourceFrom", value); }
        }

        /// <summary>
        /// Its settings attribute limits it to data provider objects. It is resolved through
        /// KBObjectReferenceToDataProvider both for the item field defaults and for validating
        /// those fields.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        [Category("Control Info")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }
        /// <summary>
        /// Shown only for a dynamic combo that reads from a data provider. Its Data is written as
        /// DataProviderParameters.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        [Category("Control Info")]
        public ObjectParametersType Parameters
        {
            get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
            set { SetPropertyValue("Parameters", value); }
        }

        /// <summary>
        /// On parent change, GetDefaultValue fills it from the parent variable's attribute base.
        /// SetEditControlInfo writes it only when it is based on an attribute, while
        /// SetDynamicComboBoxControlInfo writes the referenced object's name whenever it is set.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public BasedOnReference ItemValues
        {
            get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
            set { SetPropertyValue("ItemValues", value); }
        }

        /// <summary>
        /// Required for Edit with InputType Descriptions, and for a dynamic combo that does not
        /// read from a data provider. It is written out only when it is based on an attribute.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public BasedOnReference ItemDescriptions
        {
            get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
            set { SetPropertyValue("ItemDescriptions", value); }
        }

        /// <summary>
        /// Holds the name of an item in the data provider's output SDT, not a reference. The
        /// default is the first leaf item whose type matches the parent's data type, and IsValid
        /// checks that the name still exists in that SDT.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Description("ItemValues")]
        public string DataProviderItemValues
        {
            get { return GetPropertyValue<string>("DataProviderItemValues"); }
            set { SetPropertyValue("DataProviderItemValues", value); }
        }

        /// <summary>
        /// Works like DataProviderItemValues, but its default is the first VARCHAR leaf item of the
        /// output SDT.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Description("ItemDescriptions")]
        public string DataProviderItemDescriptions
        {
            get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { SetPropertyValue("DataProviderItemDescriptions", value); }
        }

        /// <summary>
        /// Defaults to true. It is written as ControlSortDescription for both Edit and dynamic
        /// combo controls.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DefaultValue(true)]
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public bool SortDescriptions
        {
            get { return GetPropertyValue<bool>("SortDescriptions"); }
            set { SetPropertyValue("SortDescriptions", value); }
        }

        /// <summary>
        /// Written as its integer value for Edit and dynamic combo controls, although it is shown
        /// only for Edit with suggest.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        [Category("Control Info")]
        public FilterOperator_Enum FilterOperator
        {
            get { return GetPropertyValue<FilterOperator_Enum>("FilterOperator"); }
            set { SetPropertyValue("FilterOperator", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        [Category("Control Info")]
        public bool CaseSensitive
        {
            get { return GetPropertyValue<bool>("CaseSensitive"); }
            set { SetPropertyValue("CaseSensitive", value); }
        }

        /// <summary>
        /// Defaults to 5 and is written as MaxItems only for Edit controls. No range check is made
        /// here.
        /// </summary>
        [NodePropertyDefinition]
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
        /// Defaults to false. The combo box and radio button writers emit EmptyItemText only while
        /// it is true, but the dynamic combo writer always emits both.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        [Category("Control Info")]
        public bool EmptyItem
        {
            get { return GetPropertyValue<bool>("EmptyItem"); }
            set { SetPropertyValue("EmptyItem", value); }
        }

        /// <summary>
        /// GetDefaultValue picks its default from the parent node kind. It is shown only for radio
        /// buttons and both combo kinds, and only while EmptyItem is true.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        [Category("Control Info")]
        public string EmptyItemText
        {
            get { return GetPropertyValue<string>("EmptyItemText"); }
            set { SetPropertyValue("EmptyItemText", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public string ControlTitle
        {
            get { return GetPropertyValue<string>("ControlTitle"); }
            set { SetPropertyValue("ControlTitle", value); }
        }

        /// <summary>
        /// Must be a non-empty string when the control is a check box. IsValid accepts any value
        /// for other control types.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeValidResolver("ControlType")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public string CheckedValue
        {
            get { return GetPropertyValue<string>("CheckedValue"); }
            set { SetPropertyValue("CheckedValue", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeValidResolver("ControlType")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public string UncheckValue
        {
            get { return GetPropertyValue<string>("UncheckValue"); }
            set { SetPropertyValue("UncheckValue", value); }
        }
        /// <summary>
        /// Defaults to Vertical and is written as its integer value under ControlDirection, for
        /// radio buttons only.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Vertical)]
        [Category("Control Info")]
        public RadioDirection_Enum RadioDirection
        {
            get { return GetPropertyValue<RadioDirection_Enum>("RadioDirection"); }
            set { SetPropertyValue("RadioDirection", value); }
        }
        /// <summary>
        /// Shown for dynamic combos and for Edit controls that use suggest or descriptions. The
        /// Edit writer skips it when its text trims to empty; the dynamic combo writer does not.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        [Category("Control Info")]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        [Category("Control Info")]
        public ParseAttributesList InstantiatedAttributes
        {
            get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
            set { SetPropertyValue("InstantiatedAttributes", value); }
        }
        /// <summary>
        /// The fixed item list for combo boxes and radio buttons, written as the single string its
        /// TypeDescriptor converter produces.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public CT_GXTXVAL_type Values
        {
            get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
            set { SetPropertyValue("Values", value); }
        }

        /// <summary>
        /// Computes defaults for the four properties that carry a default resolver. Every handled
        /// name returns true even when value stays null, so null is a real default here. Any other
        /// name throws.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (String.Equals(propertyName, "ItemValues"))
            {
                // The default follows the parent only when the parent is a variable based on an
                // attribute, and the new reference reuses that attribute's ObjKey. Any other
                // parent gives a null default.
                VariableNode variableNode = this.Parent as VariableNode;
                if (variableNode != null && variableNode.BasedOn != null && variableNode.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    value = new MyType(variableNode.BasedOn.ObjKey);
                    return true;
                }
                value = null;
                return true;
            }
            if (String.Equals(propertyName, "DataProviderItemValues"))
            {
                // Reads DataProvider from the passed bag, not through the DataProvider property. A
                // missing reference, or one that is not a data provider, leaves value null.
                DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                value = null;
                VariableNode parentVariable = this.Parent as VariableNode;
                // A variable parent with no BasedOn has no data type to match, so no default is
                // computed. A non-variable parent goes on to GetDataType, which throws unless that
                // parent is an attribute node.
                if (dataProvider != null && (parentVariable == null || parentVariable.BasedOn != null))
                {
                    eDBType type = GetDataType(this.Parent as BaseDesignerNode);
                    value = GetFirstSDTItemByType(dataProvider, type);
                }
                return true;
            }
            if (String.Equals(propertyName, "DataProviderItemDescriptions"))
            {
                DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                value = null;
                if (dataProvider != null)
                {
                    // Descriptions are matched by VARCHAR type, whatever the parent's data type
                    // is.
                    value = GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);
                }
                return true;
            }
            if (String.Equals(propertyName, "EmptyItemText"))
            {
                // The text key depends only on whether the parent is a FilterNode.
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

            // Reached for any property without a default rule here. The message includes the
            // property name and this node's path.
            throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }
        /// <summary>
        /// Decides visibility only from values in the passed bag, not from this node's properties.
        /// Names with no case throw after the switch.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Suggest":
                case "InputType":
                    {
                        return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
                    }
                case "DataSourceFrom":
                    {
                        return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox;
                    }
                case "DataProvider":
                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                case "Parameters":
                    {
                        // All data provider settings need both a dynamic combo and DataSourceFrom
                        // set to DataProvider, so changing either one hides them all together.
                        return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox &&
                            propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom") == DataSourceFrom_Enum.DataProvider;
                    }
                case "ItemValues":
                    {
                        // Example: an Edit with Suggest No and InputType Descriptions still shows
                        // ItemValues, because either condition is enough. A CheckBox never shows
                        // it.
                        switch (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType"))
                        {
                            case ControlType_Enum.Edit:
                                return propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.No ||
                                       propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions;
                            case ControlType_Enum.DynamicComboBox:
                                return propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom") != DataSourceFrom_Enum.DataProvider;
                            default:
                                return false;

                        }
                    }
                case "ItemDescriptions":
                    {
                        // For Edit, descriptions appear only with InputType Descriptions.
                        // ItemValues, by contrast, is also shown when suggest alone is on.
                        switch (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType"))
                        {
                            case ControlType_Enum.Edit:
                                return propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions;
                            case ControlType_Enum.DynamicComboBox:
                                return propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom") != DataSourceFrom_Enum.DataProvider;
                            default:
                                return false;
                        }
                    }
                case "SortDescriptions":
                    {
                        // Visible for every dynamic combo, but for Edit only when suggest is on.
                        // Other control types hide it.
                        return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox ||
                               (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit &&
                                propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.No);
                    }
                case "FilterOperator":
                case "CaseSensitive":
                case "SuggestMaxItems":
                    {
                        return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit &&
                               propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.No;
                    }
                case "EmptyItem":
                    {
                        // Check boxes and Edit controls have no empty item.
                        return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton ||
                               propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox ||
                               propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.ComboBox;
                    }
                case "EmptyItemText":
                    {
                        // The three control types share one rule: the text is visible exactly
                        // while EmptyItem is true. Other types hide it whatever EmptyItem holds.
                        switch (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType"))
                        {
                            case ControlType_Enum.RadioButton:
                                return propertyBag.GetPropertyValue<bool>("EmptyItem");
                            case ControlType_Enum.ComboBox:
                                return propertyBag.GetPropertyValue<bool>("EmptyItem");
                            case ControlType_Enum.DynamicComboBox:
                                return propertyBag.GetPropertyValue<bool>("EmptyItem");
                            default:
                                return false;
                        }
                    }
                case "ControlTitle":
                    {
                        // Only check boxes and radio buttons show a title here, though the combo
                        // box writer also emits ControlTitle when it is set.
                        return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox || ControlType_Enum.RadioButton == propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    }
                case "CheckedValue":
                case "UncheckValue":
                    {
                        return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
                    }
                case "RadioDirection":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                case "Conditions":
                case "InstantiatedAttributes":
                    {
                        // Uses the same rule as ItemValues for Edit, but is shown for every
                        // dynamic combo, including one fed by a data provider.
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        return controlType == ControlType_Enum.DynamicComboBox ||
                               (controlType == ControlType_Enum.Edit &&
                                (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.No ||
                                 propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions));
                    }
                case "Values":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.ComboBox || propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
            }

            // The message includes the property name and this node's path.
            throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Returns false when a required value is missing for the current control setup. Names
        /// without a case throw instead of passing.
        /// </summary>
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "ItemValues":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                        switch (controlType)
                        {
                            case ControlType_Enum.Edit:
                                // Example: Edit, value null, Suggest No and InputType not
                                // Descriptions gives true, since the field is hidden. Turning
                                // Suggest on while the value is still null gives false.
                                return value != null ||
                                       (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") == Suggest_Enum.No &&
                                        propertyBag.GetPropertyValue<InputType_Enum>("InputType") != InputType_Enum.Descriptions);
                            case ControlType_Enum.DynamicComboBox:
                                // A dynamic combo fed by a data provider does not need ItemValues,
                                // so null passes there.
                                return value != null || dataSourceFrom == DataSourceFrom_Enum.DataProvider;
                            default:
                                return true;
                        }
                    }
                case "ItemDescriptions":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                        switch (controlType)
                        {
                            case ControlType_Enum.Edit:
                                // For Edit, a null value fails only when InputType is
                                // Descriptions; suggest alone does not require descriptions.
                                return value != null || propertyBag.GetPropertyValue<InputType_Enum>("InputType") != InputType_Enum.Descriptions;
                            case ControlType_Enum.DynamicComboBox:
                                return value != null || dataSourceFrom == DataSourceFrom_Enum.DataProvider;
                            default:
                                return true;
                        }
                    }
                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                    {
                        DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                        // Null item names pass, and any value passes when the source is
                        // Attributes. Only a set name under a data provider source is checked
                        // against the output SDT.
                        if (dataSourceFrom == DataSourceFrom_Enum.DataProvider && value != null)
                        {
                            // The last argument is true only for the descriptions property. A
                            // reference that does not resolve to a data provider arrives as null
                            // and passes.
                            return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, String.Equals(propertyName, "DataProviderItemDescriptions"));
                        }
                        return true;
                    }
                case "CheckedValue":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        if (controlType == ControlType_Enum.CheckBox)
                        {
                            // A value that is not a string becomes null through the as cast and so
                            // fails for a check box.
                            return !String.IsNullOrEmpty(value as string);
                        }
                        return true;
                    }
                case "UncheckValue":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        // Same rule as CheckedValue, written as one expression.
                        return controlType != ControlType_Enum.CheckBox || !String.IsNullOrEmpty(value as string);
                    }
            }

            // Unlike the other two resolvers, this message carries only the property name.
            throw new SDPanelDesignerException(String.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
        }

       /// <summary>
       /// Returns true for a missing data provider. Otherwise it loads the output SDT named by the
       /// provider's OutputSDT property and looks up the value's string form by name on the root
       /// level; the item is valid when the lookup finds something.
       /// </summary>
       private bool SDTDataProviderContainsItem(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
                return true;
            return ((dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root as SDTLevel).GetItem(value.ToString()) != null;
        }
        /// <summary>
        /// Returns null for a null reference, or for one whose object in the model is not a data
        /// provider.
        /// </summary>
        private Jalnora.Genexus.Common.Objects.DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            if (objectReference == null) return null;
            return objectReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
        }

        /// <summary>
        /// Walks the items returned for the root level of the provider's output SDT, in order, and
        /// returns the name of the first leaf item of the given type. Returns null when none
        /// matches, for example when no VARCHAR leaf exists for descriptions.
        /// </summary>
        private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
        {
            foreach (SDTItem item in ((dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root as StructureItem<SDTLevelEntity>).GetItems<SDTItem>())
            {
                if (item.IsLeafItem && item.Type == type)
                {
                    return item.Name;
                }
            }
            return null;
        }
        /// <summary>
        /// Takes the type from the attribute object for an attribute node, or from the typed object
        /// of the variable's BasedOn for a variable node. Any other node, null included, throws.
        /// </summary>
        private eDBType GetDataType(BaseDesignerNode node)
        {
            if (node is AttributeNode)
            {
                return (((node as AttributeNode).Attribute).GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            }
            else if (node is VariableNode)
            {
                return (((node as VariableNode).BasedOn).GetTypedObject(FormDesignerPart.Model)).Type;
            }
            else
            {
                throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
            }
        }
        /// <summary>
        /// Adds ControlType first as a display string, then the matching writer adds its own keys.
        /// Dictionary.Add throws on a duplicate key, so the dictionary must not already hold any of
        /// these keys. A control type with no case gets only the ControlType entry.
        /// </summary>
        internal void SetControlInfoProperties(Dictionary<string, object> properties)
        {
            properties.Add("ControlType", GetControlTypeValue(ControlType));
            switch (ControlType)
            {
                case ControlType_Enum.Edit:
                    {
                        SetEditControlInfo(ref properties);
                        return;
                    }
                case ControlType_Enum.CheckBox:
                    {
                        SetCheckBoxControlInfo(ref properties);
                        return;
                    }
                case ControlType_Enum.ComboBox:
                    {
                        SetComboBoxControlInfo(ref properties);
                        return;
                    }
                case ControlType_Enum.DynamicComboBox:
                    {
                        SetDynamicComboBoxControlInfo(ref properties);
                        return;
                    }
                case ControlType_Enum.RadioButton:
                    {
                        SetRadioButtonControlInfo(ref properties);
                        return;
                    }
            }
        }
        /// <summary>
        /// Maps enum values to the spaced names written under ControlType. An unmapped value gives
        /// null, and that null is still added.
        /// </summary>
        private string GetControlTypeValue(ControlType_Enum controlType_Enum)
        {
            switch (controlType_Enum)
            {
                case ControlType_Enum.Edit:
                    return "Edit";
                case ControlType_Enum.CheckBox:
                    return "Check Box";
                case ControlType_Enum.ComboBox:
                    return "Combo Box";
                case ControlType_Enum.DynamicComboBox:
                    return "Dynamic Combo Box";
                case ControlType_Enum.RadioButton:
                    return "Radio Button";
            }
            return null;
        }
        /// <summary>
        /// Optional references are added only when set. FilterOperator, ControlSortDescription,
        /// AddEmptyItem and EmptyItemText are always added, even when EmptyItem is false.
        /// </summary>
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("InputType", (int)InputType);
            // DataSourceFrom is written by name; a value outside the two cases adds no entry.
            switch (DataSourceFrom)
            {
                case DataSourceFrom_Enum.Attributes:
                    properties.Add("DataSourceFrom", "Attributes");
                    break;
                case DataSourceFrom_Enum.DataProvider:
                    properties.Add("DataSourceFrom", "DataProvider");
                    break;
            }
            if (DataProvider != null)
            {
                properties.Add("DataProvider", DataProvider);
            }
            if (Parameters != null)
            {
                // Parameters, Conditions and InstantiatedAttributes are written through their
                // Data, not as the wrapper objects.
                properties.Add("DataProviderParameters", Parameters.Data);
            }
            if (ItemValues != null)
            {
                // Written as the name of the object its ObjKey points to in the model, whatever
                // its BasedOn kind.
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey).Name);
            }
            if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
            {
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
            }
            if (DataProviderItemValues != null)
            {
                properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
            }
            if (DataProviderItemDescriptions != null)
            {
                properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
            }
            if (Conditions != null)
            {
                properties.Add("ControlWhere", Conditions.Data);
            }
            if (InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
            }
            properties.Add("FilterOperator", (int)FilterOperator);
            properties.Add("ControlSortDescription", SortDescriptions);
            properties.Add("AddEmptyItem", EmptyItem);
            properties.Add("EmptyItemText", EmptyItemText);
        }
        /// <summary>
        /// ControlTitle is optional, AddEmptyItem is always written, and EmptyItemText is written
        /// only when EmptyItem is true.
        /// </summary>
        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
            {
                properties.Add("ControlTitle", ControlTitle);
            }
            properties.Add("AddEmptyItem", EmptyItem);
            if (EmptyItem)
            {
                properties.Add("EmptyItemText", EmptyItemText);
            }
            if (Values != null)
            {
                // The converter turns the whole list into one string entry.
                properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
            }
        }
        /// <summary>
        /// Both check values are added as they are, null included; empty values are rejected only
        /// in IsValid.
        /// </summary>
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
            {
                properties.Add("ControlTitle", ControlTitle);
            }
            properties.Add("ControlCheckValue", CheckedValue);
            properties.Add("ControlUnCheckValue", UncheckValue);
        }
        /// <summary>
        /// Radio buttons combine the combo box entries with ControlDirection, the integer value of
        /// RadioDirection.
        /// </summary>
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
            {
                properties.Add("ControlTitle", ControlTitle);
            }
            if (Values != null)
            {
                properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
            }
            properties.Add("ControlDirection", (int)RadioDirection);
            properties.Add("AddEmptyItem", EmptyItem);
            if (EmptyItem)
            {
                properties.Add("EmptyItemText", EmptyItemText);
            }
        }
        /// <summary>
        /// Suggest is written under EditAutocomplete and InputType under its own name, both as
        /// integers. Item references are written only when they are based on an attribute.
        /// </summary>
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("EditAutocomplete", (int)Suggest);
            properties.Add("InputType", (int)InputType);
            if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
            {
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey).Name);
            }
            if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
            {
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
            }
            // Data is cast to string and trimmed, so blank conditions are left out. A Data value
            // that is not a string would make the cast throw.
            if (Conditions != null && !String.IsNullOrEmpty(((string)Conditions.Data).Trim()))
            {
                properties.Add("ControlWhere", Conditions.Data);
            }
            if (InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
            }
            properties.Add("FilterOperator", (int)FilterOperator);
            // The suggest settings are always written for Edit, even when Suggest is No.
            properties.Add("MaxItems", SuggestMaxItems);
            properties.Add("ControlSortDescription", SortDescriptions);
            properties.Add("CaseSensitive", CaseSensitive);
        }
        /// <summary>
        /// Returns the typed object behind the parent: the object keyed by a variable's BasedOn, or
        /// the attribute an attribute node references. Returns null when that reference is missing
        /// and throws for any other parent.
        /// </summary>
        public ITypedObject GetTypedObject()
        {
            if (this.Parent is VariableNode)
            {
                var varReference = (this.Parent as VariableNode).BasedOn;
                if (varReference != null)
                {
                    return KBObject.Get(FormDesignerPart.Model, varReference.ObjKey) as ITypedObject;
                }
                return null;
            }
            else if (this.Parent is AttributeNode)
            {
                var attibuteReference = (this.Parent as AttributeNode).Attribute;
                if (attibuteReference != null)
                {
                    return attibuteReference.GetKBObject(FormDesignerPart.Model) as ITypedObject;
                }
                return null;
            }
            else
            {
                throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
            }
        }

        /// <summary>
        /// Returns a fixed help page id for this node kind.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }
    }
}
