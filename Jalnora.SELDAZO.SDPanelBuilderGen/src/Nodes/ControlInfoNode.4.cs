/*
 * Describes how one field is shown as an input control (edit, combo box, dynamic combo box, check
 * box or radio button) and turns those settings into a flat dictionary. Each setting lives in the
 * node's property bag under its own name. GetDefaultValue, IsVisibleProperty and IsValid answer
 * questions about one property by name, reading the other settings from the bag they are passed.
 * Defaults and checks for the data provider fields load the data provider and its output SDT from
 * the FormDesignerPart model. SetControlInfoProperties writes "ControlType" first and then calls
 * exactly one writer for that control type, each adding its own keys.
 */
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Enums;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Composition;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Core.UI.Shell;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using static Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute;
using static Jalnora.Genexus.Common.Properties.ATT;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
    {
        /// <summary>
        /// Almost every visibility and validity rule below branches on this value, and so does the
        /// choice of writer in SetControlInfoProperties.
        /// </summary>
        [Category("Control Info")]
        [Description("")] [NodePropertyDefinition]
        public ControlType_Enum ControlType { get { return GetPropertyValue<ControlType_Enum>("ControlType"); } set { SetPropertyValue("ControlType", value); } }

        /// <summary>
        /// Shown only for Edit. Any value other than None makes ItemValues required, and it also
        /// makes FilterOperator, CaseSensitive, SuggestMaxItems and SortDescriptions visible. The
        /// edit writer stores it as an integer under "EditAutocomplete".
        /// </summary>
        [NodePropertyDefinition] [DefaultValue(Suggest_Enum.None)]
        [BaseDesignerNodeVisibleResolver("ControlType")] [Category("Control Info")]
        public Suggest_Enum Suggest  { get { return GetPropertyValue<Suggest_Enum>("Suggest"); } set { SetPropertyValue("Suggest", value); } }
        
        /// <summary>
        /// Shown only for Edit. When it is Descriptions, ItemValues and ItemDescriptions become
        /// visible and required for an Edit control, whatever Suggest is.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition]
        public InputType_Enum InputType { get { return GetPropertyValue<InputType_Enum>("InputType"); } set { SetPropertyValue("InputType", value); } }

        //DataSourceFrom
        [NodePropertyDefinition] [DefaultValue(DataSourceFrom_Enum.Attributes)]
        [Category("Control Info")] [BaseDesignerNodeVisibleResolver("ControlType")]
        public DataSourceFrom_Enum DataSourceFrom { get { return GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom"); } set { SetPropertyValue("DataSourceFrom", value); } }

        //8. DataProvider
                [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [NodePropertyDefinition]
        public KBObjectReference DataProvider { get { return GetPropertyValue<KBObjectReference>("DataProvider"); } set { SetPropertyValue("DataProvider", value); } }

        //Parameters
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        [NodePropertyDefinition]
        public ObjectParametersType Parameters { get { return GetPropertyValue<ObjectParametersType>("Parameters"); } set { SetPropertyValue("Parameters", value); } }

        //9. ItemValues
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        public BasedOnReference ItemValues { get { return GetPropertyValue<BasedOnReference>("ItemValues"); } set { SetPropertyValue("ItemValues", value); } }

        //10. ItemDescriptions
        [Category("Control Info")]
        [NodePropertyDefinition]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        public BasedOnReference ItemDescriptions { get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); } set { SetPropertyValue("ItemDescriptions", value); } }

        /// <summary>
        /// Holds the name of a leaf item in the data provider's output SDT, not a reference. The
        /// default is the first leaf whose type matches the parent node's data type. The value
        /// passes validation only if the SDT root can find an item with that name. It is shown only
        /// for a DynamicComboBox fed from a DataProvider and is written as
        /// "DPItemValuesFieldSpecifier".
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [Description("ItemValues")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        public string DataProviderItemValues { get { return GetPropertyValue<string>("DataProviderItemValues"); } set { SetPropertyValue("DataProviderItemValues", value); } }

        /// <summary>
        /// Same as DataProviderItemValues, except that the default is the first VARCHAR leaf,
        /// whatever the parent's type. It is written as "DPItemDescriptionFieldSpecifier".
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [Description("ItemDescriptions")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]        
        public string DataProviderItemDescriptions { get { return GetPropertyValue<string>("DataProviderItemDescriptions"); } set { SetPropertyValue("DataProviderItemDescriptions", value); } }

        // 11. SortDescriptions
        [Category("Control Info")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public bool SortDescriptions { get { return GetPropertyValue<bool>("SortDescriptions"); } set { SetPropertyValue("SortDescriptions", value); } }

        // 12. FilterOperator
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        public FilterOperator_Enum FilterOperator { get { return GetPropertyValue<FilterOperator_Enum>("FilterOperator"); } set { SetPropertyValue("FilterOperator", value); } }

        // 13. CaseSensitive        
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [Category("Control Info")]
        [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        public bool CaseSensitive { get { return GetPropertyValue<bool>("CaseSensitive"); } set { SetPropertyValue("CaseSensitive", value); } }

        // 14. SuggestMaxItems
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DefaultValue(5)]
        [DescriptionHelper("Maximum number of records used in suggest")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        public int SuggestMaxItems { get { return GetPropertyValue<int>("SuggestMaxItems"); } set { SetPropertyValue("SuggestMaxItems", value); } }

        // 15. EmptyItem
        [Category("Control Info")]
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")] [DefaultValue(false)]
        public bool EmptyItem { get { return GetPropertyValue<bool>("EmptyItem"); } set { SetPropertyValue("EmptyItem", value); } }

        // 16. EmptyItemText
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        [Category("Control Info")]
        public string EmptyItemText { get { return GetPropertyValue<string>("EmptyItemText"); } set { SetPropertyValue("EmptyItemText", value); } }

        // 17. ControlTitle
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        public string ControlTitle { get { return GetPropertyValue<string>("ControlTitle"); } set { SetPropertyValue("ControlTitle", value); } }

        //18. CheckedValue
        [Category("Control Info")]
        [BaseDesignerNodeValidResolver("ControlType")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition]
        public string CheckedValue { get { return GetPropertyValue<string>("CheckedValue"); } set { SetPropertyValue("CheckedValue", value); } }

        //19. UncheckValue
        [Category("Control Info")]
        [BaseDesignerNodeValidResolver("ControlType")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [NodePropertyDefinition]
        public string UncheckValue { get { return GetPropertyValue<string>("UncheckValue"); } set { SetPropertyValue("UncheckValue", value); } }

        //20.  RadioDirection
        [NodePropertyDefinition] [DefaultValue(SDTITEM.RadioDirection_Enum.Horizontal)]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public RadioDirection_Enum RadioDirection { get { return GetPropertyValue<RadioDirection_Enum>("RadioDirection"); } set { SetPropertyValue("RadioDirection", value); } }

        //21. Conditions
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        public ConditionType Conditions { get { return GetPropertyValue<ConditionType>("Conditions"); } set { SetPropertyValue("Conditions", value); } }
        //22. InstantiatedAttributes
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        public ParseAttributesList InstantiatedAttributes { get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); } set { SetPropertyValue("InstantiatedAttributes", value); } }

        //23. Values
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public CT_GXTXVAL_type Values { get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); } set { SetPropertyValue("Values", value); } }

        #region INodeGetDefaultValue Members
        /// <summary>
        /// Returns true for each name it handles, even when value comes back null, so null is
        /// itself a resolved default. Any other name throws. The four cases match the four
        /// properties that carry a BaseDesignerNodeDefaultValueResolver attribute, so adding that
        /// attribute to another property requires a new case here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                // Defaults to a reference to the attribute that the parent variable is based on.
                // The result is null when the parent is not a VariableNode, has no BasedOn, or is
                // based on something other than an attribute.
                case ("ItemValues"):
                    VariableNode varNode = this.Parent as VariableNode;
                    if (varNode != null)
                    {
                        if (varNode.BasedOn != null)
                            if (varNode.BasedOn.BasedOn == BasedOnType.Attribute)
                            {
                                // The reference is built from the parent's BasedOn key cast to
                                // EntityKey, so the default points at the same model object as the
                                // variable.
                                value = new BasedOnReference((EntityKey)varNode.BasedOn.ObjKey);
                                return true;
                            }
                        value = null;
                    }
                    else value = null;
                    // Reached on every path that did not find an attribute. It still reports
                    // success, with value already set to null above.
                    return true;
                // The DataProvider reference comes from the bag that is passed in.
                // KBObjectReferenceToDataProvider returns null when that reference is empty or
                // does not resolve to a data provider, and then there is no default.
                case ("DataProviderItemValues"):
                    DataProvider dataProvider3 = this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    // A VariableNode parent without BasedOn is excluded because GetDataType would
                    // dereference its null BasedOn. Any parent other than an attribute or variable
                    // makes GetDataType throw. Example: an attribute parent of type NUMERIC, with
                    // SDT leaves Id (NUMERIC) and Name (VARCHAR), gives the default "Id".
                    if (dataProvider3 != null && !(this.Parent is VariableNode && (this.Parent as VariableNode).BasedOn == null))
                        value = GetFirstSDTItemByType(dataProvider3, GetDataType((BaseDesignerNode)this.Parent));
                    else
                        value = null;
                    return true;
                // Does not look at the parent's type, so no parent check is needed. With the
                // leaves above, the default is "Name".
                case ("DataProviderItemDescriptions"):
                    DataProvider dataProvider4 = this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    if (dataProvider4 != null)
                        value = GetFirstSDTItemByType(dataProvider4, eDBType.VARCHAR);
                    else
                        value = null;
                    return true;
                // A FilterNode parent gets "GX_AllItems" and every other parent gets
                // "GX_EmptyItemText". The value is only a default, so the user can still override
                // it.
                case ("EmptyItemText"):
                    if (this.Parent is FilterNode)
                        value = "GX_AllItems";
                    else value = "GX_EmptyItemText";
                    return true;
                default:
                    // Reaching this means a property asked for a default that has no case above.
                    // The message includes the property name and the node Path.
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
        }
        #endregion
        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Answers visibility by name using only the values in propertyBag, so the answer follows
        /// unsaved edits in that bag. Unknown names throw rather than defaulting to visible.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            ControlType_Enum controlType;
            DataSourceFrom_Enum dataSourceFrom;

            switch (propertyName)
            {
                // Visible for an Edit that has any Suggest or Descriptions input, or for a
                // DynamicComboBox not fed from a DataProvider. Example: Edit with Suggest None and
                // InputType Descriptions gives true. DynamicComboBox with DataProvider gives
                // false.
                case ("ItemValues"):
                    dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return (controlType == ControlType_Enum.Edit && (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None || propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions))
                        || (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != DataSourceFrom_Enum.DataProvider);
                // Unlike ItemValues, Suggest alone does not show this for an Edit; only
                // Descriptions input does.
                case ("ItemDescriptions"):
                    dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return (controlType == ControlType_Enum.Edit && propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)
                        || (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != DataSourceFrom_Enum.DataProvider);
                // These four properties are shown or hidden together. They appear only for a
                // DynamicComboBox whose items come from a DataProvider, which is the exact
                // complement of the attribute-based ItemValues case for that control.
                case ("DataProvider"):
                case ("Parameters"):
                case ("DataProviderItemValues"):
                case ("DataProviderItemDescriptions"):
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                    return controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom == DataSourceFrom_Enum.DataProvider;
                // DataSourceFrom itself is shown only for DynamicComboBox, which matches every
                // rule above that reads it.
                case ("DataSourceFrom"):
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox;
                // The empty item option applies to the three list-like controls: DynamicComboBox,
                // ComboBox and RadioButton.
                case ("EmptyItem"):
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
                // Needs both EmptyItem set to true and one of the same three control types as
                // EmptyItem.
                case ("EmptyItemText"):
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return propertyBag.GetPropertyValue<bool>("EmptyItem")
                        && (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton);
                // Shown for CheckBox and RadioButton.
                case ("ControlTitle"):
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.CheckBox || controlType == ControlType_Enum.RadioButton;
                // Only RadioButton uses a direction, and it is written as an integer by the radio
                // writer.
                case ("RadioDirection"):
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                // Both values are shown only for CheckBox, which is also the only type for which
                // IsValid requires them.
                case ("CheckedValue"):
                case ("UncheckValue"):
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
                // Both are edit-only settings, and the rules for ItemValues, ItemDescriptions and
                // the suggest options depend on them.
                case ("Suggest"):
                case ("InputType"):
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
                // Shown for every DynamicComboBox, and for an Edit only when Suggest is not None.
                case ("SortDescriptions"):
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.DynamicComboBox
                        || (controlType == ControlType_Enum.Edit && propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None);
                // These three settings are shown only for an Edit with Suggest set to something
                // other than None.
                case ("FilterOperator"):
                case ("CaseSensitive"):
                case ("SuggestMaxItems"):
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.Edit && propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None;
                // Same as ItemValues for Edit, but a DynamicComboBox shows these whatever its
                // DataSourceFrom is.
                case("Conditions"):
                case ("InstantiatedAttributes"):
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.DynamicComboBox
                            || (controlType == ControlType_Enum.Edit && (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None || propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions));
                // The fixed value list applies to ComboBox and RadioButton, and their writers emit
                // it as "ControlValues".
                case ("Values"):
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
                default:
                    // Any other name throws, with the name and the node Path in the message.
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }
        #endregion

        #region INodeValidProperty Members

        /// <summary>
        /// Returns false only when a required value is missing or when a data provider item name is
        /// not found. Otherwise it returns true, including for properties that the current settings
        /// hide.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
        {
            ControlType_Enum controlType;
            DataSourceFrom_Enum dataSourceFrom;
            switch (propertyName)
            {
                // Required only for CheckBox. Because of the "as string" cast, a non-string value
                // counts as empty. Example: CheckBox with CheckedValue "" gives false, and
                // ComboBox with "" gives true.
                case ("CheckedValue"):
                case ("UncheckValue"):
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlType == ControlType_Enum.CheckBox)
                        return !string.IsNullOrEmpty(value as string);
                    return true;
                // Required exactly when IsVisibleProperty shows it. Example: Edit with Suggest
                // None and InputType Descriptions requires a value, while an Edit with neither
                // falls through to true.
                case ("ItemValues"):
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                    if (controlType == ControlType_Enum.Edit)
                    {
                        if (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None)
                            return value != null;
                        if (propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)
                            return value != null;
                    }
                    else if (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != DataSourceFrom_Enum.DataProvider)
                    {
                        return value != null;
                    }
                    // Reached when the control type, Suggest or InputType make the value optional.
                    return true;
                // Follows the same pattern as ItemValues, keyed on the ItemDescriptions visibility
                // rule.
                case ("ItemDescriptions"):
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                    if (controlType == ControlType_Enum.Edit)
                    {
                        if (propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)
                            return value != null;
                    }
                    else if (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != DataSourceFrom_Enum.DataProvider)
                    {
                        return value != null;
                    }
                    return true;
                // Checked only when the source is DataProvider and a name is set, so an empty
                // value passes here.
                case ("DataProviderItemValues"):
                    dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                    // Passing false or true as the last argument does not change the lookup inside
                    // SDTDataProviderContainsItem.
                    if (dataSourceFrom == DataSourceFrom_Enum.DataProvider && value != null)
                        return this.SDTDataProviderContainsItem(this.KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
                    else return true;
                // Same check as DataProviderItemValues, against the same SDT root.
                case ("DataProviderItemDescriptions"):
                    dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                    if (dataSourceFrom == DataSourceFrom_Enum.DataProvider && value != null)
                        return this.SDTDataProviderContainsItem(this.KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
                    else return true;
                default:
                    // Properties with a BaseDesignerNodeValidResolver attribute need a case here,
                    // or validating them throws.
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
            }
        }
        #endregion
        /// <summary>
        /// A null data provider, meaning an empty or unresolvable reference, counts as valid.
        /// Otherwise the check asks the root level of the provider's output SDT for an item named
        /// by value's string form, and reports whether one was returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
                return true;
            // Follows the provider's "OutputSDT" reference through the model. That reference has
            // to resolve to an SDT, because the result of the "as" cast is used directly.
            SDTLevel root = (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root;
            return root.GetItem(value.ToString()) != null;
        }

        /// <summary>
        /// Resolves a reference against the designer's model. It returns null both for a null
        /// reference and for an object that is not a DataProvider.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            if (objectReference != null)
                return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
            return null;
        }

        /// <summary>
        /// Walks the items of the output SDT root in the order GetItems returns them, and returns
        /// the name of the first leaf whose type equals type. It returns null when none match.
        /// Example: leaves Code (NUMERIC) and Title (VARCHAR) with type VARCHAR give "Title".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
        {
            SDTLevel root = (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root;
            foreach (SDTItem item in root.GetItems<SDTItem>())
            {
                if (item.IsLeafItem && item.Type == type)
                    return item.Name;
            }
            return null;
        }

        /// <summary>
        /// Gives the attribute's type for an AttributeNode, or the type of the variable's BasedOn
        /// object for a VariableNode. Any other node throws. BasedOn must not be null, which
        /// GetDefaultValue checks before calling.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private eDBType GetDataType(BaseDesignerNode node)
        {
            if (node is AttributeNode)
                return ((node as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            if (node is VariableNode)
                return ((node as VariableNode).BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
            throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
        }

        /// <summary>
        /// Fills the caller's dictionary with "ControlType" and then the entries for that control
        /// type. Dictionary.Add throws on a key that is already present, so the dictionary must not
        /// already hold any of these keys. Within each writer, every key is added at most once.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void SetControlInfoProperties(Dictionary<string, object> properties)
        {
            // Added before the switch. For a value outside the five listed types, the entry is
            // null and nothing else is written.
            properties.Add("ControlType", GetControlTypeValue(this.ControlType));

            // Exactly one writer runs, chosen by the stored ControlType.
            switch (this.ControlType)
            {
                case ControlType_Enum.Edit:
                    this.SetEditControlInfo(ref properties);
                    break;
                case ControlType_Enum.DynamicComboBox:
                    this.SetDynamicComboBoxControlInfo(ref properties);
                    break;
                case ControlType_Enum.ComboBox:
                    this.SetComboBoxControlInfo(ref properties);
                    break;
                case ControlType_Enum.CheckBox:
                    this.SetCheckBoxControlInfo(ref properties);
                    break;
                case ControlType_Enum.RadioButton:
                    this.SetRadioButtonControlInfo(ref properties);
                    break;
                // Control types without a writer contribute only the "ControlType" entry.
                default:
                    break;
            }
        }

        /// <summary>
        /// Maps each control type to its display label. Unknown values give null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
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
        /// Writes the dynamic combo settings whatever DataSourceFrom is. Attribute-based entries
        /// and data-provider entries are each added when their values are set, so both kinds can
        /// appear together.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("InputType", (int)this.InputType);

            // Stored as a string name. A DataSourceFrom that is neither value adds no key.
            if (DataSourceFrom == DataSourceFrom_Enum.Attributes)
            {
                properties.Add("DataSourceFrom", "Attributes");
            }
            else
            if (DataSourceFrom == DataSourceFrom_Enum.DataProvider)
            {
                properties.Add("DataSourceFrom", "DataProvider");
            }

            // The optional entries below are added only when non-null, so a missing setting means
            // a missing key, not a null value.
            if (this.DataProvider != null)
            {
                properties.Add("DataProvider", this.DataProvider);
            }
            if (this.Parameters != null)
            {
                properties.Add("DataProviderParameters", this.Parameters.Data);
            }
            if (this.ItemValues != null)
            {
                // The ItemValues reference becomes the name of the model object found by its key.
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, (EntityKey)this.ItemValues.ObjKey).Name);
            }
            if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
            {
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, (EntityKey)this.ItemDescriptions.ObjKey).Name);
            }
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
            // These keys are always written. Unlike the ComboBox and RadioButton writers,
            // EmptyItemText is included even when EmptyItem is false.
            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("AddEmptyItem", EmptyItem);
            properties.Add("EmptyItemText", EmptyItemText);
        }

        /// <summary>
        /// The title is written only when set. EmptyItemText is written only when EmptyItem is
        /// true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (this.ControlTitle != null)
                properties.Add("ControlTitle", ControlTitle);
            properties.Add("AddEmptyItem", EmptyItem);
            if (EmptyItem)
                properties.Add("EmptyItemText", EmptyItemText);
            if (this.Values != null)
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
        }

        /// <summary>
        /// The title is optional, but both check values are always written, even when null. IsValid
        /// is what requires them to be non-empty for CheckBox.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (this.ControlTitle != null)
                properties.Add("ControlTitle", ControlTitle);
            properties.Add("ControlCheckValue", CheckedValue);
            properties.Add("ControlUnCheckValue", UncheckValue);
        }

        /// <summary>
        /// Like the ComboBox writer, but it also writes RadioDirection as an integer under
        /// "ControlDirection".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
                properties.Add("ControlTitle", ControlTitle);
            if (Values != null)
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
            properties.Add("ControlDirection", (int)this.RadioDirection);
            properties.Add("AddEmptyItem", this.EmptyItem);
            if (this.EmptyItem)
                properties.Add("EmptyItemText", this.EmptyItemText);
        }

        /// <summary>
        /// Suggest and InputType are written as integers, and the item references only when they
        /// are based on attributes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("EditAutocomplete", (int)this.Suggest);
            properties.Add("InputType", (int)this.InputType);

            // Only attribute-based references become an object name, and any other BasedOn kind is
            // left out.
            if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
            {
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, (EntityKey)this.ItemValues.ObjKey).Name);
            }
            if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
            {
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, (EntityKey)this.ItemDescriptions.ObjKey).Name);
            }
            // A condition text that is only whitespace is treated as absent and adds no
            // "ControlWhere" key.
            if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
            {
                properties.Add("ControlWhere", this.Conditions.Data);
            }
            if (this.InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            }
            // These four entries are always written for an Edit, including the SuggestMaxItems
            // default of 5 when it has not been changed.
            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("MaxItems", this.SuggestMaxItems);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("CaseSensitive", this.CaseSensitive);
        }

        /// <summary>
        /// Takes the type from the parent node. For a VariableNode that is its BasedOn object, and
        /// for an AttributeNode its attribute. It returns null when the parent has neither set, and
        /// throws for any other parent kind.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ITypedObject GetTypedObject()
        {
            if (this.Parent is VariableNode)
            {
                if ((this.Parent as VariableNode).BasedOn != null)
                    return KBObject.Get(this.FormDesignerPart.Model, (EntityKey)(this.Parent as VariableNode).BasedOn.ObjKey) as ITypedObject;
                return null;
            }
            else
            if (this.Parent is AttributeNode)
            {
                if ((this.Parent as AttributeNode).Attribute != null)
                    return (this.Parent as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as ITypedObject;
                return null;
            }
            throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);        
        }

        /// <summary>
        /// Returns a fixed help page identifier for this node.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }
    }
}
