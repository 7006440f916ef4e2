/*
 * Holds the control settings for a panel field whose parent node is an attribute or a variable.
 * These settings are the control type plus the options that apply to that type. Every property is
 * stored in and read from the node's property bag. Three resolver methods answer visibility,
 * validity and default-value queries by property name, and they read the other current values from
 * the bag passed to them. Default field names for a data-provider source come from that provider's
 * output SDT, matched against the parent node's data type. SetControlInfoProperties flattens the
 * node into a string-keyed dictionary: ControlType first, then only the keys written for that
 * control type.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Udm.Framework;
using LanviRa.Resources;
using BasedOnReference = Jalnora.SELDAZO.Common.Types.BasedOnReference;
using ConditionType = Artech.Genexus.Common.CustomTypes.ConditionType;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Each resolver method below throws SDPanelDesignerException for a property name it has no
    /// case for. A property that gains a visible, valid or default-value resolver attribute
    /// therefore needs a matching case in that method.
    /// </summary>
    [NodeDefinition("ControlInfo",
        false,
        "ControlInfo",
        InternalNameVisible = false,
        ImageProperties = "ControlType")]
    public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
    {
        #region Constructor

        public ControlInfoNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
        }

        #endregion

        #region Public Enums

        /// <summary>
        /// GetControlTypeValue maps each member to the text written under "ControlType", and
        /// SetControlInfoProperties uses it to pick the writer. A new member with no case in either
        /// gets a null ControlType value and no other keys.
        /// </summary>
        public enum ControlType_Enum
        {
            ComboBox,
            RadioButton,
            Edit,
            CheckBox,
            DynamicComboBox
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Every case in IsVisibleProperty reads this value, so changing it can show or hide any
        /// other property on the node. Edit is the default.
        /// </summary>
        [Category("Control Info")]
        [Description("")]
        [DefaultValue(ControlType_Enum.Edit)]
        [NodePropertyDefinition]
        public ControlType_Enum ControlType
        {
            get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
            set { SetPropertyValue("ControlType", value); }
        }

        /// <summary>
        /// Shown only for Edit controls. Any value other than No makes ItemValues,
        /// SortDescriptions, FilterOperator, CaseSensitive, SuggestMaxItems, Conditions and
        /// InstantiatedAttributes visible for an Edit. The edit writer outputs it as an int under
        /// "EditAutocomplete".
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(ATT.Suggest_Enum.No)]
        [NodePropertyDefinition]
        public ATT.Suggest_Enum Suggest
        {
            get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
            set { SetPropertyValue("Suggest", value); }
        }

        /// <summary>
        /// No default is declared. Shown only for Edit, where the value Descriptions makes
        /// ItemValues, ItemDescriptions, Conditions and InstantiatedAttributes visible even with
        /// Suggest set to No. Both the edit writer and the dynamic combo writer output it as an
        /// int.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition]
        public ATT.InputType_Enum InputType
        {
            get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
            set { SetPropertyValue("InputType", value); }
        }

        /// <summary>
        /// Shown only for DynamicComboBox. Attributes uses ItemValues and ItemDescriptions;
        /// DataProvider uses DataProvider, Parameters and the two DataProvider field-name
        /// properties. The writer outputs it as the text "Attributes" or "DataProvider".
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
        [NodePropertyDefinition]
        public ATT.DataSourceFrom_Enum DataSourceFrom
        {
            get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
            set { SetPropertyValue("DataSourceFrom", value); }
        }

        /// <summary>
        /// Visible only for a DynamicComboBox whose DataSourceFrom is DataProvider. The output SDT
        /// of the referenced object supplies the defaults for the two DataProvider field names and
        /// the item names they are checked against.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [NodePropertyDefinition]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// The dynamic combo writer outputs its Data text under "DataProviderParameters" whenever
        /// it is non-null.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        [NodePropertyDefinition]
        public ObjectParametersType Parameters
        {
            get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
            set { SetPropertyValue("Parameters", value); }
        }

        /// <summary>
        /// Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.
        /// </summary>
        [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        public BasedOnReference ItemValues
        {
            // The default comes from GetDefaultValue. A variable parent based on an SD object gets
            // a reference to that same object, and any other parent gets null. The edit writer
            // outputs this value only when it is SD-based, and the dynamic combo writer only when
            // it is attribute-based.
            get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
            set { SetPropertyValue("ItemValues", value); }
        }

        /// <summary>
        /// Required and visible for an Edit with InputType Descriptions, or for a DynamicComboBox
        /// not sourced from a data provider. Unlike ItemValues, Suggest alone does not bring it
        /// into play.
        /// </summary>
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        public BasedOnReference ItemDescriptions
        {
            get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
            set { SetPropertyValue("ItemDescriptions", value); }
        }

        /// <summary>
        /// Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.
        /// </summary>
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [Description("ItemValues")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        public string DataProviderItemValues
        {
            // By default this is the name of the first leaf item at the root of the provider's
            // output SDT whose type equals the parent field's type. A non-null value must name a
            // root item of that SDT.
            get { return GetPropertyValue<string>("DataProviderItemValues"); }
            set { SetPropertyValue("DataProviderItemValues", value); }
        }

        /// <summary>
        /// By default this is the first root leaf item of type CHARACTER, whatever the parent's
        /// type. It is checked against the output SDT in the same way as DataProviderItemValues.
        /// </summary>
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        [Description("ItemDescriptions")]
        [NodePropertyDefinition]
        public string DataProviderItemDescriptions
        {
            get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { SetPropertyValue("DataProviderItemDescriptions", value); }
        }

        /// <summary>
        /// Defaults to true. Visible for a DynamicComboBox, or for an Edit with suggest on. Both of
        /// those writers output it as "ControlSortDescription".
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        public bool SortDescriptions
        {
            get { return GetPropertyValue<bool>("SortDescriptions"); }
            set { SetPropertyValue("SortDescriptions", value); }
        }

        /// <summary>
        /// No default is declared. Both the edit writer and the dynamic combo writer output it as
        /// an int, although IsVisibleProperty shows it only for an Edit with suggest.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [Category("Control Info")]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        [NodePropertyDefinition]
        public ATT.FilterOperator_Enum FilterOperator
        {
            get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
            set { SetPropertyValue("FilterOperator", value); }
        }

        /// <summary>
        /// Only the edit writer outputs it, under "CaseSensitive".
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [Category("Control Info")]
        [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        [NodePropertyDefinition]
        public bool CaseSensitive
        {
            get { return GetPropertyValue<bool>("CaseSensitive"); }
            set { SetPropertyValue("CaseSensitive", value); }
        }

        /// <summary>
        /// Defaults to 5 and is written as "MaxItems" by the edit writer. No validity resolver is
        /// declared, so any int, including zero or a negative number, passes through unchanged.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DefaultValue(5)]
        [Category("Control Info")]
        [DescriptionHelper("Maximum number of records used in suggest")]
        [NodePropertyDefinition]
        public int SuggestMaxItems
        {
            get { return GetPropertyValue<int>("SuggestMaxItems"); }
            set { SetPropertyValue("SuggestMaxItems", value); }
        }

        /// <summary>
        /// Defaults to false and is shown for ComboBox, DynamicComboBox and RadioButton. The combo
        /// and radio writers output EmptyItemText only when this is true; the dynamic combo writer
        /// outputs both values every time.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(false)]
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        public bool EmptyItem
        {
            get { return GetPropertyValue<bool>("EmptyItem"); }
            set { SetPropertyValue("EmptyItem", value); }
        }

        /// <summary>
        /// The default depends on the parent: under a FilterNode it is "GX_AllItems", otherwise
        /// "GX_EmptyItemText". Visible only while EmptyItem is true for a control that offers an
        /// empty item.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        public string EmptyItemText
        {
            get { return GetPropertyValue<string>("EmptyItemText"); }
            set { SetPropertyValue("EmptyItemText", value); }
        }

        /// <summary>
        /// Shown for CheckBox and RadioButton. The ComboBox writer also outputs it when it is
        /// non-null, even though it is hidden for that type.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition]
        public string ControlTitle
        {
            get { return GetPropertyValue<string>("ControlTitle"); }
            set { SetPropertyValue("ControlTitle", value); }
        }

        /// <summary>
        /// For a CheckBox this must be a non-empty string, so null or "" fails validation. For any
        /// other control type any value is valid.
        /// </summary>
        [BaseDesignerNodeValidResolver("ControlType")]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition]
        public string CheckedValue
        {
            get { return GetPropertyValue<string>("CheckedValue"); }
            set { SetPropertyValue("CheckedValue", value); }
        }

        /// <summary>
        /// Follows the same rule as CheckedValue: it must be non-empty only when ControlType is
        /// CheckBox.
        /// </summary>
        [BaseDesignerNodeValidResolver("ControlType")]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition]
        public string UncheckValue
        {
            get { return GetPropertyValue<string>("UncheckValue"); }
            set { SetPropertyValue("UncheckValue", value); }
        }

        /// <summary>
        /// Shown only for RadioButton, whose writer outputs it as an int under "ControlDirection".
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(SDTITEM.RadioDirection_Enum.Column)]
        [NodePropertyDefinition]
        public ATT.RadioDirection_Enum RadioDirection
        {
            get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
            set { SetPropertyValue("RadioDirection", value); }
        }

        /// <summary>
        /// Visible for a DynamicComboBox, or for an Edit with suggest on or InputType Descriptions.
        /// The dynamic combo writer outputs any non-null value; the edit writer skips text that is
        /// blank after trimming.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        [NodePropertyDefinition]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }

        /// <summary>
        /// Has the same visibility rule as Conditions. Both writers output its Data text as
        /// "ControlRestrictedBy" when it is non-null.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        [NodePropertyDefinition]
        public ParseAttributesList InstantiatedAttributes
        {
            get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
            set { SetPropertyValue("InstantiatedAttributes", value); }
        }

        /// <summary>
        /// Shown for ComboBox and RadioButton. Their writers turn it into a string with its
        /// TypeDescriptor converter under "ControlValues".
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition]
        public CT_GXTXVAL_type Values
        {
            get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
            set { SetPropertyValue("Values", value); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns true on every path that does not throw, so the value written to the out
        /// parameter is the answer and may be null. DataProvider is read from the bag passed in,
        /// not from this node's own property.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                // Only a VariableNode parent whose BasedOn is an SD object gets a default. Every
                // other parent falls out of the switch and gets null.
                case "ItemValues":
                    if (Parent is VariableNode)
                    {
                        VariableNode variableNode = Parent as VariableNode;
                        if (variableNode.BasedOn != null && variableNode.BasedOn.BasedOn == BasedOnType.SD)
                        {
                            value = new BasedOnReference(variableNode.BasedOn.ObjKey);
                            return true;
                        }
                    }
                    break;
                // Example: suppose the parent is an attribute of type CHARACTER. The output SDT
                // root holds a group, then a leaf Code of another type, then a leaf Name of type
                // CHARACTER. The default is then "Name", because groups are skipped, types must
                // match exactly, and the first match wins.
                case "DataProviderItemValues":
                    {
                        var dataProvider = KBObjectReferenceToDataProvider(
                            properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                        value = null;
                        VariableNode variableNode = Parent as VariableNode;
                        // Only an attribute, or a variable based on something, has a type to
                        // match; any other parent (a filter, an SDT variable) gets no default.
                        if (dataProvider != null && (Parent is AttributeNode || (variableNode != null && variableNode.BasedOn != null)))
                        {
                            // GetDataType throws for any node that is neither an attribute nor a
                            // variable. The guard above keeps such parents, and variables with no
                            // BasedOn, from reaching it.
                            Artech.Genexus.Common.eDBType type = GetDataType(Parent);
                            value = GetFirstSDTItemByType(dataProvider, type);
                        }
                        return true;
                    }
                // The match is fixed to CHARACTER, so an SDT with no root leaf of exactly that
                // type yields null even when a provider is set.
                case "DataProviderItemDescriptions":
                    {
                        var dataProvider = KBObjectReferenceToDataProvider(
                            properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                        value = null;
                        if (dataProvider != null)
                        {
                            value = GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
                        }
                        return true;
                    }
                // Always produces a text, chosen only by whether the parent is a FilterNode.
                case "EmptyItemText":
                    if (Parent is FilterNode) value = "GX_AllItems";
                    else value = "GX_EmptyItemText";
                    return true;
                // A property with a default-value resolver but no case here fails with the
                // property name and this node's Path in the message.
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
            // Only the ItemValues case reaches this point, when its parent check does not match.
            value = null;
            return true;
        }

        /// <summary>
        /// Each case depends only on values read from the bag passed in, so it reflects pending
        /// edits to ControlType and the other deciding properties rather than this node's own
        /// stored values.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Artech.Common.Properties.IPropertyBag propertyBag)
        {
            ATT.DataSourceFrom_Enum dataSourceFrom;
            ControlType_Enum controlType;
            switch (propertyName)
            {
                case "Suggest":
                case "InputType":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
                // Example: an Edit with Suggest No and an InputType other than Descriptions is
                // hidden. A DynamicComboBox is shown unless it reads from a data provider.
                // ComboBox, CheckBox and RadioButton are always hidden.
                case "ItemValues":
                       dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                       controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        if (controlType == ControlType_Enum.Edit)
                        {
                            if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No
                                || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                            {
                                return true;
                            }
                        }
                        else if (controlType == ControlType_Enum.DynamicComboBox
                                 && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
                        {
                            return true;
                        }
                        return false;
                // Same as ItemValues except that Suggest is ignored: for an Edit, only InputType
                // Descriptions shows it.
                case "ItemDescriptions":
                       dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                       controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        if (controlType == ControlType_Enum.Edit)
                        {
                            if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                            {
                                return true;
                            }
                        }
                        else if (controlType == ControlType_Enum.DynamicComboBox
                                 && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
                        {
                            return true;
                        }
                        return false;
                // && binds tighter than ||, so this reads as DynamicComboBox OR (Edit AND Suggest
                // not No). A ComboBox with some Suggest value left over from an earlier type is
                // therefore hidden.
                case "SortDescriptions":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox ||
                           propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit &&
                           propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No;
                case "FilterOperator":
                case "CaseSensitive":
                case "SuggestMaxItems":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit &&
                           propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No;
                // These three control types draw items from a list, so they are the only ones
                // offered an empty entry.
                case "EmptyItem":
                       controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                       return
                           controlType == ControlType_Enum.DynamicComboBox ||
                           controlType == ControlType_Enum.ComboBox ||
                           controlType == ControlType_Enum.RadioButton;
                // Needs both EmptyItem true and one of the list-type controls. EmptyItem left true
                // after switching to Edit or CheckBox still hides it.
                case "EmptyItemText":
                       controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                       return
                           propertyBag.GetPropertyValue<bool>("EmptyItem") &&
                           (controlType == ControlType_Enum.DynamicComboBox ||
                            controlType == ControlType_Enum.ComboBox ||
                            controlType == ControlType_Enum.RadioButton);

                case "ControlTitle":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox
                        || propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                case "CheckedValue":
                case "UncheckValue":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
                case "RadioDirection":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                // Mirrors ItemValues for an Edit. For a DynamicComboBox it is shown whatever
                // DataSourceFrom is.
                case "Conditions":
                case "InstantiatedAttributes":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return
                        controlType == ControlType_Enum.DynamicComboBox ||
                        (controlType == ControlType_Enum.Edit && (
                         propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No ||
                         propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                        );
                case "Values":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return
                        controlType == ControlType_Enum.ComboBox ||
                        controlType == ControlType_Enum.RadioButton;

                case "DataSourceFrom":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return
                        controlType == ControlType_Enum.DynamicComboBox;
                // All four properties are shown together, and only when both conditions hold.
                case "Parameters":
                case "DataProvider":
                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                       dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                       return
                           controlType == ControlType_Enum.DynamicComboBox &&
                           dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider;
                // A visibility resolver attribute with no case here makes this throw when the
                // property is evaluated.
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }


        /// <summary>
        /// A rule applies only while the property matters for the current settings. Every other
        /// combination returns true, so a hidden property is never reported invalid.
        /// </summary>
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            ControlType_Enum controlType;
            ATT.DataSourceFrom_Enum dataSourceFrom;
            switch (propertyName)
            {
                // A non-CheckBox control breaks out and reaches the final return true.
                case "CheckedValue":
                case "UncheckValue":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlType == ControlType_Enum.CheckBox)
                    {
                        var checkedValue = value as string;
                        return !string.IsNullOrEmpty(checkedValue);
                    }
                    break;
                // Uses the same conditions as its visibility: wherever it is shown, null is
                // invalid, and wherever it is hidden, anything goes.
                case "ItemValues":
                       controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                       dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        if (controlType == ControlType_Enum.Edit)
                        {
                            if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No
                                || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                            {
                                return value != null;
                            }
                        }
                        else if (controlType == ControlType_Enum.DynamicComboBox
                                 && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
                        {
                            return value != null;
                        }
                        return true;
                case "ItemDescriptions":
                       controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                       dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        if (controlType == ControlType_Enum.Edit)
                        {
                            if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                            {
                                return value != null;
                            }
                        }
                        else if (controlType == ControlType_Enum.DynamicComboBox
                                 && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
                        {
                            return value != null;
                        }
                        return true;
                // Checked only when DataSourceFrom is DataProvider, whatever the control type. A
                // null field name is valid, and a provider that cannot be resolved also passes,
                // through SDTDataProviderContainsItem.
                case "DataProviderItemValues":
                       dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider && value != null)
                        {
                            return SDTDataProviderContainsItem(
                                KBObjectReferenceToDataProvider(
                                    propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);

                        }
                        return true;
                // The same as DataProviderItemValues, with searchOnlyChar set to true.
                case "DataProviderItemDescriptions":
                       dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider && value != null)
                        {
                            return SDTDataProviderContainsItem(
                                KBObjectReferenceToDataProvider(
                                    propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
                        }
                        return true;
                default:
                    // Uses a different message from the other two resolvers.
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, Path, propertyName, value));
            }
            // Reached only from the CheckedValue and UncheckValue cases when the control is not a
            // CheckBox.
            return true;
        }


        /// <summary>
        /// Looks the name up in the root of the data provider's output SDT. With no data provider,
        /// or one whose output is not an SDT, it returns true, so an unset provider never blocks a
        /// field name. searchOnlyChar is accepted but not used by the lookup.
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
            {
                return true;
            }
            SDT itemsSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(
                FormDesignerPart.Model) as SDT;
            if (itemsSDT == null)
            {
                return true;
            }
            // Only direct children of the root are searched. A field nested inside a group
            // therefore returns false and fails validation, even though it exists in the SDT.
            return itemsSDT.SDTStructure.Root.GetItem(value.ToString()) != null;
        }

        /// <summary>
        /// A null reference, or a reference to an object that is not a DataProvider, gives null.
        /// Callers treat null as "no provider".
        /// </summary>
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            return objectReference == null ? null : objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
        }

        /// <summary>
        /// Returns the name of the first root leaf item in SDT order whose type equals the
        /// requested one, or null. The provider itself must be non-null, which both callers check
        /// first.
        /// </summary>
        private object GetFirstSDTItemByType(DataProvider dataProvider, Artech.Genexus.Common.eDBType type)
        {
            SDT sdtOut = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(FormDesignerPart.Model) as SDT;
            if (sdtOut == null)
                return null;
            foreach (SDTItem item in sdtOut.SDTStructure.Root.GetItems<SDTItem>())
            {
                if (item.IsLeafItem && item.Type == type)
                {
                    return item.Name;
                }
            }
            return null;
        }

        /// <summary>
        /// An attribute parent gives the stored attribute's type; a variable parent gives the type
        /// of whatever its BasedOn resolves to. Callers check the node kind first because this
        /// throws for anything else.
        /// </summary>
        private eDBType GetDataType(BaseDesignerNode node)
        {
            if (node is AttributeNode)
            {
                return ((node as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute).Type;
            }
            
            if (node is VariableNode)
            {
                
                ITypedObject obj = (node as VariableNode).BasedOn.GetTypedObject(FormDesignerPart.Model);

                return obj.Type;
            }
            throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
        }



        #endregion

        #region Internal Methods

        /// <summary>
        /// Adds keys to the caller's dictionary with Add, which throws ArgumentException if a key
        /// is already there. The dictionary must therefore not already contain "ControlType" or any
        /// key that the chosen writer adds. Within one call, every writer adds each key at most
        /// once.
        /// </summary>
        internal void SetControlInfoProperties(Dictionary<string, object> properties)
        {
            properties.Add("ControlType", GetControlTypeValue(ControlType));
            // The writers take the dictionary by ref but only add entries and never replace it.
            // Control types that are not listed get nothing beyond "ControlType".
            switch (ControlType)
            {
                case ControlType_Enum.CheckBox:
                    SetCheckBoxControlInfo(ref properties);
                    break;
                case ControlType_Enum.ComboBox:
                    SetComboBoxControlInfo(ref properties);
                    break;
                case ControlType_Enum.DynamicComboBox:
                    SetDynamicComboBoxControlInfo(ref properties);
                    break;
                case ControlType_Enum.Edit:
                    SetEditControlInfo(ref properties);
                    break;
                case ControlType_Enum.RadioButton:
                    SetRadioButtonControlInfo(ref properties);
                    break;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns null for a value outside the five cases, and SetControlInfoProperties stores
        /// that null as the "ControlType" value.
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
        /// The attribute-based and data-provider keys are each written whenever their value is set,
        /// independent of DataSourceFrom. Leftover values from the source not in use are therefore
        /// output too.
        /// </summary>
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("InputType", (int)InputType);
            if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
            {
                properties.Add("DataSourceFrom", "Attributes");
            }
            else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
            {
                properties.Add("DataSourceFrom", "DataProvider");
            }

            // The reference object itself is stored, not its name.
            if (DataProvider != null)
            {
                properties.Add("DataProvider", DataProvider);
            }

            if (Parameters != null)
            {
                properties.Add("DataProviderParameters", Parameters.Data);
            }

            // Only attribute-based item values and descriptions are written, by the attribute's
            // name.
            if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
            {
                // Looks up the object by its key in the designer's model and writes its name.
                properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
            }
            if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
            {
                properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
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

            // These four keys are always written, including EmptyItemText while EmptyItem is
            // false, which the combo and radio writers avoid.
            properties.Add("FilterOperator", (int)FilterOperator);
            properties.Add("ControlSortDescription", SortDescriptions);
            properties.Add("AddEmptyItem", EmptyItem);
            properties.Add("EmptyItemText", EmptyItemText);
        }

        /// <summary>
        /// Writes only the title, the empty-item settings and the static value list; none of the
        /// dynamic or suggest keys are added.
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
                // The property type's own TypeConverter produces the string form of the value
                // list.
                properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
            }

        }

        /// <summary>
        /// Both values are written even when null or empty. Only IsValid reports that case, so this
        /// method does not stop it.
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
        /// Writes the same title, value list and empty-item keys as the combo writer, plus the
        /// layout direction.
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
        /// Item values and descriptions are written only when they are SD-based. An attribute-based
        /// reference is skipped here, which is the reverse of the dynamic combo writer.
        /// </summary>
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("EditAutocomplete", (int)Suggest);
            properties.Add("InputType", (int)InputType);
            if (ItemValues != null && ItemValues.BasedOn == BasedOnType.SD)
            {
                properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
            }
            if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.SD)
            {
                properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
            }
            // Example: Conditions whose Data is "   " trims to empty and is omitted, while " A > 0
            // " is written untrimmed.
            if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data.Trim()))
            {
                properties.Add("ControlWhere", Conditions.Data);
            }
            if (InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
            }
            properties.Add("FilterOperator", (int)FilterOperator);
            properties.Add("MaxItems", SuggestMaxItems);
            properties.Add("ControlSortDescription", SortDescriptions);
            properties.Add("CaseSensitive", CaseSensitive);
        }

        #endregion

        #region IGetTypedObject Methods

        /// <summary>
        /// A variable parent gives the object its BasedOn key points to, and an attribute parent
        /// gives the stored attribute. Either gives null when its reference is unset, and any other
        /// parent throws.
        /// </summary>
        public ITypedObject GetTypedObject()
        {
            if (Parent is Nodes.VariableNode)
            {
                if ((Parent as VariableNode).BasedOn != null)
                {
                    return KBObject.Get(FormDesignerPart.Model, (Parent as VariableNode).BasedOn.ObjKey) as ITypedObject;
                }
                return null;
            }
            else if (Parent is Nodes.AttributeNode)
            {
                if ((Parent as AttributeNode).Attribute != null)
                {
                    return (Parent as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject;
                }
                return null;
            }
            throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
        }
        public override int GetHelpPageId()
        {
            return 20028;
        }
        #endregion
    }
}
