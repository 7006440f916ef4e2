/*
 * Holds the control settings (control type, item sources, suggest options, empty item, check and
 * radio values) for one designer node and turns them into a flat key/value dictionary. Every
 * setting is a designer property read and written under its own name, and ControlType decides
 * which of the others matter. IsVisibleProperty, IsValid and GetDefaultValue each switch on the
 * property name and read sibling values from the property bag they are given. As a result,
 * visibility, required values and defaults follow ControlType, Suggest, InputType and
 * DataSourceFrom. The data-provider helpers resolve a DataProvider reference against the form's
 * model and search its output SDT to pick or check item names. SetControlInfoProperties writes a
 * ControlType label and then only the keys that belong to that control type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;

using Artech.Architecture.Common.Objects;

using Artech.Common.Properties;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Properties;

using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Property names are matched as literal strings in IsVisibleProperty, IsValid and
    /// GetDefaultValue. A name with no case reaches the default branch and throws
    /// SDPanelDesignerException, so renaming a property means renaming it in those switches and in
    /// every GetPropertyValue call on the bag.
    /// </summary>
    [NodeDefinition(
       "ControlInfo",
       false,
       "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons),
       ImageProperties = "ControlType",       
       InternalNameVisible = false
   )]
    public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
    {
        #region Converters

        #region Enum

        /// <summary>
        /// The numeric values are explicit and not consecutive. Edit is 0, so
        /// default(ControlType_Enum) is Edit, and 3 has no member. A value outside the five members
        /// matches no case in SetControlInfoProperties, so only a null ControlType label is
        /// written; IsVisibleProperty returns false for every ControlType-dependent setting.
        /// </summary>
        public enum ControlType_Enum : int
        {
            CheckBox = 2,
            ComboBox = 4,
            DynamicComboBox = 5,
            Edit = 0,
            RadioButton = 1
        }

        #endregion

        #endregion

        #region Properties

        [NodePropertyDefinition]
        [Category("Control Info")]
        [Description("")]
        public ControlType_Enum ControlType
        {
            // The accessor name string is the same key the resolver methods pass to
            // propertyBag.GetPropertyValue, so the two must stay identical.
            get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
            set { SetPropertyValue("ControlType", value); }
        }

        /// <summary>
        /// Everywhere in this class Suggest is only compared with default(ATT.Suggest_Enum). Any
        /// other value counts as suggest being on, which for an Edit control shows FilterOperator,
        /// CaseSensitive, SuggestMaxItems and SortDescriptions and makes ItemValues required.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(default(ATT.Suggest_Enum))]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public ATT.Suggest_Enum Suggest
        {
            get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
            set { SetPropertyValue("Suggest", value); }
        }

        /// <summary>
        /// Only the Descriptions value is tested by the resolvers. For an Edit it shows ItemValues,
        /// ItemDescriptions, Conditions and InstantiatedAttributes and makes ItemValues and
        /// ItemDescriptions required. It is also written as an int by both the Edit and the dynamic
        /// combo helpers.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public ATT.InputType_Enum InputType
        {
            get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
            set { SetPropertyValue("InputType", value); }
        }

        /// <summary>
        /// IsValid requires a non-null value in exactly the cases where IsVisibleProperty shows it:
        /// an Edit with suggest on or Descriptions input, or a dynamic combo box not fed by a data
        /// provider. The default comes from the parent variable's attribute, as computed in
        /// GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        public BasedOnReference ItemValues
        {
            get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
            set { SetPropertyValue("ItemValues", value); }
        }

        /// <summary>
        /// Visible and required under the same conditions as ItemValues, except that for an Edit
        /// only InputType Descriptions counts; Suggest alone does not bring it in.
        /// </summary>
        [NodePropertyDefinition]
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
        /// Holds the name of an item in the data provider's output SDT, not an attribute reference.
        /// It is written as DPItemValuesFieldSpecifier. IsValid looks it up in that SDT only when
        /// DataSourceFrom is DataProvider and a value is set.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [Description("ItemValues")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        public string DataProviderItemValues
        {
            get { return GetPropertyValue<string>("DataProviderItemValues"); }
            set { SetPropertyValue("DataProviderItemValues", value); }
        }

        /// <summary>
        /// Same handling as DataProviderItemValues, but its default is the first VARCHAR leaf of
        /// the output SDT, regardless of the parent's type.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [Description("ItemDescriptions")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        public string DataProviderItemDescriptions
        {
            get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { SetPropertyValue("DataProviderItemDescriptions", value); }
        }

        /// <summary>
        /// Defaults to true. It is shown for every dynamic combo box, and for an Edit only when
        /// suggest is on; it is written as ControlSortDescription by both the Edit and the dynamic
        /// combo helpers.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DefaultValue(true)]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        public bool SortDescriptions
        {
            get { return GetPropertyValue<bool>("SortDescriptions"); }
            set { SetPropertyValue("SortDescriptions", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        [Category("Control Info")]
        public ATT.FilterOperator_Enum FilterOperator
        {
            get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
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
        /// Defaults to 5 and is written as MaxItems only by the Edit helper.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DefaultValue(5)]
        [DescriptionHelper("Maximum number of records used in suggest")]
        [Category("Control Info")]
        public int SuggestMaxItems
        {
            get { return GetPropertyValue<int>("SuggestMaxItems"); }
            set { SetPropertyValue("SuggestMaxItems", value); }
        }

        /// <summary>
        /// Shown for DynamicComboBox, ComboBox and RadioButton. The combo and radio helpers use it
        /// to decide whether EmptyItemText is written.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(false)]
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        [Category("Control Info")]
        public bool EmptyItem
        {
            get { return GetPropertyValue<bool>("EmptyItem"); }
            set { SetPropertyValue("EmptyItem", value); }
        }       

        /// <summary>
        /// Shown only when EmptyItem is true and the control is one of the three list types. The
        /// default depends on whether the parent is a FilterNode (see GetDefaultValue).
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

        /// <summary>
        /// Resolved against FormDesignerPart.Model through KBObjectReferenceToDataProvider. A
        /// reference that resolves to anything other than a DataProvider yields null, which leaves
        /// the item defaults null and lets every item name pass IsValid.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        [Category("Control Info")]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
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
        /// Shown only for a dynamic combo box fed by a data provider. Its Data text is written as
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
        /// Defaults to Attributes and is shown only for a dynamic combo box. Attributes selects
        /// ItemValues/ItemDescriptions; DataProvider selects DataProvider, Parameters and the two
        /// DP item fields instead.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public ATT.DataSourceFrom_Enum DataSourceFrom
        {
            get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
            set { SetPropertyValue("DataSourceFrom", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        [Category("Control Info")]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }        

        /// <summary>
        /// Shown only for CheckBox and RadioButton, though the combo box helper also writes it when
        /// it is not null.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public string ControlTitle
        {
            get { return GetPropertyValue<string>("ControlTitle"); }
            set { SetPropertyValue("ControlTitle", value); }
        }

        /// <summary>
        /// For a CheckBox it must be a non-empty string to pass IsValid; for any other control type
        /// it always passes.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        [Category("Control Info")]
        public string CheckedValue
        {
            get { return GetPropertyValue<string>("CheckedValue"); }
            set { SetPropertyValue("CheckedValue", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        [Category("Control Info")]
        public string UncheckValue
        {
            get { return GetPropertyValue<string>("UncheckValue"); }
            set { SetPropertyValue("UncheckValue", value); }
        }

        /// <summary>
        /// Shown only for RadioButton and written as the int ControlDirection.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public ATT.RadioDirection_Enum RadioDirection
        {
            get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
            set { SetPropertyValue("RadioDirection", value); }
        }                     

        /// <summary>
        /// Shown for ComboBox and RadioButton. Both helpers serialise it through its TypeDescriptor
        /// converter into the ControlValues string.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public CT_GXTXVAL_type Values
        {
            get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
            set { SetPropertyValue("Values", value); }
        }

        #endregion

        /// <summary>
        /// Handles four property names, and each returns true with value set, possibly to null; any
        /// other name throws, so the method never returns false. Sibling values such as
        /// DataProvider come from the properties bag passed in, not from this node's accessors, so
        /// the default follows whatever the bag holds.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            DataProvider dataProvider;

            switch (propertyName)
            {
                case "ItemValues":
                {
                    // Both BasedOn checks are needed because a variable may have no BasedOn or be
                    // based on something other than an attribute. In either case, or when the
                    // parent is not a VariableNode, the default is null.
                    VariableNode variableNode = this.Parent as VariableNode;

                    if (variableNode != null && variableNode.BasedOn != null && variableNode.BasedOn.BasedOn == BasedOnType.Attribute)
                    {
                        value = new BasedOnReference(variableNode.BasedOn.ObjKey);
                    }
                    else
                    {
                        value = null;
                    }

                    return true;
                }

                case "DataProviderItemValues":
                {
                    // A null or non-DataProvider reference leaves value null, and the method still
                    // returns true.
                    dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    value = null;

                    if (dataProvider != null)
                    {
                        // GetDataType throws SDPanelDesignerException unless the parent is an
                        // AttributeNode or VariableNode. Example: parent typed VARCHAR with output
                        // SDT leaves Id (not VARCHAR) then Name (VARCHAR) gives the default
                        // "Name".
                        value = GetFirstSDTItemByType(dataProvider, GetDataType((BaseDesignerNode)this.Parent));
                    }

                    return true;
                }

                case "DataProviderItemDescriptions":
                {
                    dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    value = null;

                    if (dataProvider != null)
                    {
                        // The type searched for is fixed at VARCHAR; if no leaf has that type,
                        // GetFirstSDTItemByType returns null and so does the default.
                        value = GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);
                    }

                    return true;
                }

                case "EmptyItemText":
                {
                    // The two literal defaults differ only by whether the parent is a FilterNode;
                    // every other parent gets GX_EmptyItemText.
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

                default:
                {
                    // The message includes both the property name and this node's Path, which
                    // identifies the failing node.
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
                }
            }
        }

        /// <summary>
        /// Returns false for control types no case lists, and throws for property names it has no
        /// case for. The same ControlType, Suggest, InputType and DataSourceFrom tests recur in
        /// IsValid, so a change to one rule usually needs the matching change there.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            ControlType_Enum controlType;
            ATT.DataSourceFrom_Enum dataSourceFrom;

            switch (propertyName)
            {
                case "Suggest":
                case "InputType":
                {
                    // Suggest and InputType only apply to Edit, and every Edit-related branch
                    // below checks ControlType before reading them.
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
                }

                case "DataSourceFrom":
                {
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox;
                }

                case "DataProvider":
                case "Parameters":
                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                {
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

                    // Both tests are required. A DataSourceFrom of DataProvider left over after
                    // ControlType is switched to ComboBox still hides these four settings.
                    return controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider;
                }

                case "ItemValues":
                {
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                    // Example: an Edit with default Suggest and InputType not Descriptions gives
                    // false. A dynamic combo with DataSourceFrom Attributes gives true; with
                    // DataProvider it gives false because DataProviderItemValues replaces it.
                    if (controlType == ControlType_Enum.Edit)
                    {
                        return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != default(ATT.Suggest_Enum)
                            || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
                    }

                    if (controlType == ControlType_Enum.DynamicComboBox)
                    {
                        return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
                    }

                    return false;
                }

                case "ItemDescriptions":
                {
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                    if (controlType == ControlType_Enum.Edit)
                    {
                        // Unlike ItemValues, Suggest is not consulted here; an Edit with suggest
                        // on but another input type hides ItemDescriptions.
                        return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
                    }

                    if (controlType == ControlType_Enum.DynamicComboBox)
                    {
                        return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
                    }

                    return false;
                }

                case "SortDescriptions":
                {
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                    // A dynamic combo always shows it; other non-Edit types never do; an Edit
                    // shows it only with suggest on.
                    if (controlType == ControlType_Enum.DynamicComboBox)
                    {
                        return true;
                    }

                    if (controlType != ControlType_Enum.Edit)
                    {
                        return false;
                    }

                    return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != default(ATT.Suggest_Enum);
                }

                case "FilterOperator":
                case "CaseSensitive":
                case "SuggestMaxItems":
                {
                    // These three are Edit-only and need suggest on; a dynamic combo box never
                    // shows them, even though its helper still writes FilterOperator.
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") != ControlType_Enum.Edit)
                    {
                        return false;
                    }

                    return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != default(ATT.Suggest_Enum);
                }

                case "Conditions":
                case "InstantiatedAttributes":
                {
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                    // For an Edit this matches the ItemValues rule. A dynamic combo shows them
                    // whatever DataSourceFrom is, unlike ItemValues.
                    if (controlType == ControlType_Enum.DynamicComboBox)
                    {
                        return true;
                    }

                    if (controlType != ControlType_Enum.Edit)
                    {
                        return false;
                    }

                    return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != default(ATT.Suggest_Enum)
                        || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
                }

                case "EmptyItem":
                {
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                    return controlType == ControlType_Enum.DynamicComboBox
                        || controlType == ControlType_Enum.ComboBox
                        || controlType == ControlType_Enum.RadioButton;
                }

                case "EmptyItemText":
                {
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                    // EmptyItem is tested first, so with EmptyItem false the text is hidden for
                    // every control type.
                    if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
                    {
                        return false;
                    }

                    return controlType == ControlType_Enum.DynamicComboBox
                        || controlType == ControlType_Enum.ComboBox
                        || controlType == ControlType_Enum.RadioButton;
                }

                case "ControlTitle":
                {
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                    // Example: CheckBox (2) or RadioButton (1) gives true; Edit (0), ComboBox (4)
                    // and DynamicComboBox (5) give false.
                    return controlType == ControlType_Enum.CheckBox || controlType == ControlType_Enum.RadioButton;
                }

                case "CheckedValue":
                case "UncheckValue":
                {
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
                }

                case "RadioDirection":
                {
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                }

                case "Values":
                {
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                    return controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
                }

                default:
                {
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
                }
            }
        }

        /// <summary>
        /// Returns false only when a required value is null or empty, or when a data-provider item
        /// name is not found in the output SDT. An unknown name throws, and unlike the other
        /// resolvers the message carries no node path.
        /// </summary>
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            ControlType_Enum controlType;
            ATT.DataSourceFrom_Enum dataSourceFrom;

            switch (propertyName)
            {
                case "CheckedValue":
                case "UncheckValue":
                {
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                    if (controlType != ControlType_Enum.CheckBox)
                    {
                        return true;
                    }

                    // The as cast turns a non-string value into null, so it fails exactly like
                    // null or an empty string.
                    return !string.IsNullOrEmpty(value as string);
                }

                case "ItemValues":
                {
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

                    if (controlType == ControlType_Enum.Edit)
                    {
                        // Suggest is tested before InputType, but both lead to the same non-null
                        // requirement; an Edit with neither accepts null.
                        if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != default(ATT.Suggest_Enum))
                        {
                            return value != null;
                        }

                        if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                        {
                            return value != null;
                        }

                        return true;
                    }

                    // A dynamic combo fed by a data provider accepts null here because its items
                    // come from DataProviderItemValues instead.
                    if (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
                    {
                        return value != null;
                    }

                    return true;
                }

                case "ItemDescriptions":
                {
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

                    if (controlType == ControlType_Enum.Edit)
                    {
                        if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") != ATT.InputType_Enum.Descriptions)
                        {
                            return true;
                        }

                        return value != null;
                    }

                    if (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
                    {
                        return value != null;
                    }

                    return true;
                }

                case "DataProviderItemValues":
                {
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

                    // Null is accepted, so an unset field never fails. Only a non-null value with
                    // DataSourceFrom DataProvider is looked up, and ControlType is not checked
                    // here.
                    if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider || value == null)
                    {
                        return true;
                    }

                    // The DataProvider reference comes from the bag. If it is unset or resolves to
                    // a non-DataProvider, the helper receives null and the value passes.
                    return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
                }

                case "DataProviderItemDescriptions":
                {
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

                    if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider || value == null)
                    {
                        return true;
                    }

                    return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
                }

                default:
                {
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
                }
            }
        }

        /// <summary>
        /// A null data provider returns true, so any name passes. Otherwise the provider's
        /// OutputSDT reference is resolved against the form's model, and value.ToString() is looked
        /// up by name on the SDT root; a non-null item means valid.
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
            {
                return true;
            }

            SDT outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;

            return outputSDT.SDTStructure.Root.GetItem(value.ToString()) != null;
        }

        /// <summary>
        /// A null reference returns null before any model lookup, and the as cast maps an object of
        /// another kind to null as well.
        /// </summary>
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            if (objectReference == null)
            {
                return null;
            }

            return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
        }

        /// <summary>
        /// Walks the root's items in GetItems order and returns the Name of the first leaf whose
        /// type equals the requested one exactly; non-leaf items are skipped. Returns null when
        /// nothing matches, which becomes the caller's default.
        /// </summary>
        private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
        {
            SDT outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;

            foreach (SDTItem item in outputSDT.SDTStructure.Root.GetItems<SDTItem>())
            {
                if (item.IsLeafItem && item.Type == type)
                {
                    return item.Name;
                }
            }

            return null;
        }

        /// <summary>
        /// AttributeNode is tested before VariableNode. For an attribute, the referenced KB object
        /// is resolved and cast to Attribute; for a variable, the BasedOn typed object supplies the
        /// type. Any other node throws, and the exception leaves GetDefaultValue unhandled.
        /// </summary>
        private eDBType GetDataType(BaseDesignerNode node)
        {
            if (node is AttributeNode)
            {
                return ((node as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            }

            if (node is VariableNode)
            {
                return (node as VariableNode).BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
            }

            throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
        }
        
        /// <summary>
        /// Every key is added with Dictionary.Add, which throws ArgumentException on a duplicate
        /// key, so the dictionary passed in must not already hold ControlType or any key the
        /// matching helper writes. Example: a CheckBox writes ControlType "Check Box", ControlTitle
        /// if set, then ControlCheckValue and ControlUnCheckValue.
        /// </summary>
        internal void SetControlInfoProperties(Dictionary<string, object> properties)
        {
            properties.Add("ControlType", GetControlTypeValue(this.ControlType));

            switch (this.ControlType)
            {
                case ControlInfoNode.ControlType_Enum.CheckBox:
                {
                    SetCheckBoxControlInfo(ref properties);
                }
                break;

                case ControlInfoNode.ControlType_Enum.ComboBox:
                {
                    SetComboBoxControlInfo(ref properties);
                }
                break;

                case ControlInfoNode.ControlType_Enum.DynamicComboBox:
                {
                    SetDynamicComboBoxControlInfo(ref properties);
                }
                break;

                case ControlInfoNode.ControlType_Enum.Edit:
                {
                    SetEditControlInfo(ref properties);
                }
                break;

                case ControlInfoNode.ControlType_Enum.RadioButton:
                {
                    SetRadioButtonControlInfo(ref properties);
                }
                break;
            }
        }

        /// <summary>
        /// Maps each member to a fixed display label; any other value returns null, which is still
        /// added under ControlType.
        /// </summary>
        private string GetControlTypeValue(ControlType_Enum controlType_Enum)
        {
            switch (controlType_Enum)
            {
                case ControlInfoNode.ControlType_Enum.CheckBox:
                {
                    return "Check Box";
                }

                case ControlInfoNode.ControlType_Enum.ComboBox:
                {
                    return "Combo Box";
                }

                case ControlInfoNode.ControlType_Enum.DynamicComboBox:
                {
                    return "Dynamic Combo Box";
                }

                case ControlInfoNode.ControlType_Enum.Edit:
                {
                    return "Edit";
                }

                case ControlInfoNode.ControlType_Enum.RadioButton:
                {
                    return "Radio Button";
                }

                default:
                {
                    return null;
                }
            }
        }        

        /// <summary>
        /// FilterOperator, SortDescriptions, EmptyItem and EmptyItemText are written
        /// unconditionally, even those IsVisibleProperty hides for this control type. Every other
        /// setting is written only when it is not null.
        /// </summary>
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("InputType", (int)this.InputType);

            // Only the two known DataSourceFrom values produce a key; any other value leaves
            // DataSourceFrom out of the dictionary.
            if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
            {
                properties.Add("DataSourceFrom", "Attributes");
            }
            else if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
            {
                properties.Add("DataSourceFrom", "DataProvider");
            }

            if (this.DataProvider != null)
            {
                properties.Add("DataProvider", this.DataProvider);
            }

            if (this.Parameters != null)
            {
                properties.Add("DataProviderParameters", this.Parameters.Data);
            }

            // The item values name is resolved by ObjKey from the model without checking BasedOn;
            // the descriptions below are written only when based on an attribute.
            if (this.ItemValues != null)
            {
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
            }

            if (this.ItemDescriptions != null)
            {
                if (this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
                {
                    properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
                }
            }

            // The DP item fields are written as raw SDT item names, with no lookup in the model.
            if (this.DataProviderItemValues != null)
            {
                properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
            }

            if (this.DataProviderItemDescriptions != null)
            {
                properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
            }

            if (this.Conditions != null)
            {
                properties.Add("ControlWhere", this.Conditions.Data);
            }

            if (this.InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            }

            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("AddEmptyItem", this.EmptyItem);            
            // Written even when EmptyItem is false, whereas the combo and radio helpers add
            // EmptyItemText only when EmptyItem is true.
            properties.Add("EmptyItemText", this.EmptyItemText);
        }

        /// <summary>
        /// AddEmptyItem is always written; EmptyItemText follows it only when EmptyItem is true,
        /// and ControlValues only when Values is set.
        /// </summary>
        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {   
            if (this.ControlTitle != null)
            {
                properties.Add("ControlTitle", this.ControlTitle);
            }

            properties.Add("AddEmptyItem", this.EmptyItem);

            if (this.EmptyItem)
            {
                properties.Add("EmptyItemText", this.EmptyItemText);
            }

            if (this.Values != null)
            {
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
            }
        }

        /// <summary>
        /// The check and uncheck values are written as-is, so a null or empty value that IsValid
        /// would reject still ends up in the dictionary.
        /// </summary>
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (this.ControlTitle != null)
            {
                properties.Add("ControlTitle", this.ControlTitle);
            }

            properties.Add("ControlCheckValue", this.CheckedValue);
            properties.Add("ControlUnCheckValue", this.UncheckValue);
        }

        /// <summary>
        /// Same empty-item rule as the combo box helper, plus RadioDirection as the int
        /// ControlDirection.
        /// </summary>
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            if (this.ControlTitle != null)
            {
                properties.Add("ControlTitle", this.ControlTitle);
            }

            if (this.Values != null)
            {
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
            }

            properties.Add("ControlDirection", (int)this.RadioDirection);
            properties.Add("AddEmptyItem", this.EmptyItem);

            if (this.EmptyItem)
            {
                properties.Add("EmptyItemText", this.EmptyItemText);
            }
        }

        /// <summary>
        /// Suggest and InputType are written as ints. Each item reference is written as the
        /// resolved object's Name, and only when its BasedOn is an attribute; otherwise its key is
        /// left out.
        /// </summary>
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("EditAutocomplete", (int)this.Suggest);
            properties.Add("InputType", (int)this.InputType);

            if (this.ItemValues != null)
            {
                if (this.ItemValues.BasedOn == BasedOnType.Attribute)
                {
                    properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
                }
            }

            if (this.ItemDescriptions != null)
            {
                if (this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
                {
                    properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
                }
            }

            // Condition text that is blank after trimming, such as only spaces, is left out, while
            // the dynamic combo helper writes any non-null Conditions.
            if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
            {
                properties.Add("ControlWhere", this.Conditions.Data);
            }           

            if (this.InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            }

            // These four keys are written for every Edit, with or without suggest.
            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("MaxItems", this.SuggestMaxItems);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("CaseSensitive", this.CaseSensitive);
        }       

        /// <summary>
        /// A VariableNode parent yields the object found by its BasedOn key, or null when it has no
        /// BasedOn or that object is not an ITypedObject. An AttributeNode parent yields its
        /// resolved attribute, or null when the reference is unset. Any other parent throws
        /// SDPanelDesignerException.
        /// </summary>
        public ITypedObject GetTypedObject()
        {
            if (this.Parent is VariableNode)
            {
                VariableNode variableNode = this.Parent as VariableNode;

                if (variableNode.BasedOn != null)
                {
                    return KBObject.Get(this.FormDesignerPart.Model, variableNode.BasedOn.ObjKey) as ITypedObject;
                }

                return null;
            }
            else if (this.Parent is AttributeNode)
            {
                AttributeNode attributeNode = this.Parent as AttributeNode;

                if (attributeNode.Attribute != null)
                {
                    return attributeNode.Attribute.GetKBObject(this.FormDesignerPart.Model) as ITypedObject;
                }

                return null;
            }

            throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
        }

        /// <summary>
        /// Returns the same fixed help page id for every instance, whatever the control type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }
    }    
}
