/*
 * Holds the control settings for the attribute or variable node it sits under. Each setting is
 * stored as a named value in the node's property bag. The designer asks the node, by property
 * name, three things: whether a property is shown (IsVisibleProperty), whether a value is
 * acceptable (IsValid) and what default to propose (GetDefaultValue). Each of these throws for a
 * name it has no case for. InternalValidateData checks the settings as a whole, including the
 * fields of the data provider's output SDT, and adds errors to an OutputMessages list.
 * GetControlInfoProperties switches on ControlType and writes the matching keys into a dictionary
 * the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Common;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Every property below keeps its value in the node's property bag in one of two ways. Some go
    /// by name through GetPropertyValue/SetPropertyValue. The others go through a
    /// property-definition singleton working on this node's Attributes. ImageProperties names
    /// ControlType.
    /// </summary>
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
    {
        #region Properties

        /// <summary>
        /// Picks the control kind. GetControlInfoProperties dispatches on it, and IsVisibleProperty
        /// and InternalValidateData branch on it for almost every other setting.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(ATT.ControlType_Enum.Edit)]
        [Category("Control Info")]
        [Description("")]
        public LanviRaControlType_Enum ControlType
        {
            get { return GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
            set { SetPropertyValue("ControlType", value); }
        }

        /// <summary>
        /// Autocomplete mode for an Edit. While it is None, IsVisibleProperty hides
        /// SuggestMaxItems, FilterOperator and CaseSensitive, and IsValid stops requiring
        /// ItemValues unless InputType is Descriptions. SetEditControlInfo exports it as
        /// EditAutocomplete.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        [DefaultValue(ATT.Suggest_Enum.None)]
        public ATT.Suggest_Enum Suggest
        {
            get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
            set { SetPropertyValue("Suggest", value); }
        }

        [Category("Control Info")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool NotifyContextChange
        {
            get { return GetPropertyValue<bool>("NotifyContextChange"); }
            set { SetPropertyValue("NotifyContextChange", value); }
        }

        /// <summary>
        /// For an Edit, the value Descriptions makes ItemValues, ItemDescriptions, Conditions and
        /// InstantiatedAttributes visible. It also makes both item references required in IsValid,
        /// and it brings the Edit into the data provider checks at the end of InternalValidateData.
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
        /// Chooses attribute-based items (ItemValues, ItemDescriptions, Conditions,
        /// InstantiatedAttributes) or a data provider (DataProvider, Parameters,
        /// DataProviderItem*). The dynamic combo and list box exporters write a DataSourceFrom key
        /// only for these two values; any other value adds no key.
        /// </summary>
        [Category("Datasource")]
        [DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.DataSourceFrom_Enum DataSourceFrom
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("DataSourceFrom", value); }
        }

        /// <summary>
        /// InternalValidateData resolves this reference. It requires the data provider's OutputSDT
        /// to resolve and to return a collection, and that SDT must hold the fields named by the
        /// DataProviderItem* settings. IsValid and GetDefaultValue read the reference from the
        /// property bag they are given, not from this node.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Datasource")]
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// Exported as DataProviderParameters using its Data text; visible only alongside
        /// DataProvider.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        [Category("Datasource")]
        public ObjectParametersType Parameters
        {
            get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
            set { SetPropertyValue("Parameters", value); }
        }

        /// <summary>
        /// Attribute reference for item values. It is exported as ControlItemValues, as the
        /// referenced object's name, only when BasedOn is SELDAZOAttribute; any other BasedOn kind
        /// adds nothing. Its default comes from a parent variable that is based on an attribute.
        /// </summary>
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [Category("Datasource")]
        public BasedOnReference ItemValues
        {
            get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
            set { SetPropertyValue("ItemValues", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the description for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Datasource")]
        public BasedOnReference ItemDescriptions
        {
            get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
            set { SetPropertyValue("ItemDescriptions", value); }
        }

        /// <summary>
        /// The four item references here are read and written through singleton property
        /// definitions over Attributes, not by name. None of the four is exported by the Set*
        /// methods in this class.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(ItemImagesProperty))]
        public BasedOnReference ItemImages
        {
            get { return ItemImagesProperty.Instance.GetValue(this.Attributes); }
            set { ItemImagesProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ItemDetailsProperty))]
        public BasedOnReference ItemDetails
        {
            get { return ItemDetailsProperty.Instance.GetValue(this.Attributes); }
            set { ItemDetailsProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ItemTrailingTextProperty))]
        public BasedOnReference ItemTrailingText
        {
            get { return ItemTrailingTextProperty.Instance.GetValue(this.Attributes); }
            set { ItemTrailingTextProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ItemCategoryProperty))]
        public BasedOnReference ItemCategory
        {
            get { return ItemCategoryProperty.Instance.GetValue(this.Attributes); }
            set { ItemCategoryProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Name of the output SDT field that gives item values. InternalValidateData matches it
        /// case-insensitively against the direct items of the SDT root, while IsValid looks it up
        /// with Root.GetItem. Its default is the first leaf item with the parent's data type. It is
        /// exported as DPItemValuesFieldSpecifier whenever it is non-null, so an empty string is
        /// exported too.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [Description("ItemValues")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Datasource")]
        public string DataProviderItemValues
        {
            get { return GetPropertyValue<string>("DataProviderItemValues"); }
            set { SetPropertyValue("DataProviderItemValues", value); }
        }

        /// <summary>
        /// Description field name. Besides existing in the output SDT, it must be CHARACTER,
        /// VARCHAR or LONGVARCHAR, and its default is the first CHARACTER leaf item. It is exported
        /// as DPItemDescriptionFieldSpecifier when non-null.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [Description("ItemDescriptions")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Datasource")]
        public string DataProviderItemDescriptions
        {
            get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { SetPropertyValue("DataProviderItemDescriptions", value); }
        }

        /// <summary>
        /// Optional extra field names, here and below. An empty value passes InternalValidateData,
        /// and a non-empty one only has to exist among the output SDT's direct items; its type is
        /// not checked.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(DataproviderItemImagesProperty))]
        public string DataProviderItemImages
        {
            get { return DataproviderItemImagesProperty.Instance.GetValue(this.Attributes); }
            set { DataproviderItemImagesProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(DataproviderItemDetailsProperty))]
        public string DataProviderItemDetails
        {
            get { return DataproviderItemDetailsProperty.Instance.GetValue(this.Attributes); }
            set { DataproviderItemDetailsProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(DataproviderItemTrailingTextProperty))]
        public string DataProviderItemTrailingText
        {
            get { return DataproviderItemTrailingTextProperty.Instance.GetValue(this.Attributes); }
            set { DataproviderItemTrailingTextProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Exported as ControlSortDescription by the Edit, dynamic combo and dynamic list box
        /// paths. It is shown for the dynamic types whatever Suggest is, and for an Edit only with
        /// a suggest mode set.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public bool SortDescriptions
        {
            get { return GetPropertyValue<bool>("SortDescriptions"); }
            set { SetPropertyValue("SortDescriptions", value); }
        }

        /// <summary>
        /// Exported as its enum int under FilterOperator by the Edit and dynamic exporters.
        /// </summary>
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
        /// Exported as MaxItems, and only by SetEditControlInfo.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Maximum number of records used in suggest")]
        [DefaultValue(5)]
        [Category("Control Info")]
        public int SuggestMaxItems
        {
            get { return GetPropertyValue<int>("SuggestMaxItems"); }
            set { SetPropertyValue("SuggestMaxItems", value); }
        }

        /// <summary>
        /// Exported as AddEmptyItem by the combo, list box, radio and dynamic paths, and as
        /// IncludeEmptyItem inside the searchable combo's property block. Combo, list box and radio
        /// write EmptyItemText only while this is true; the dynamic combo and list box always write
        /// it.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        [DefaultValue(false)]
        [Category("Control Info")]
        public bool EmptyItem
        {
            get { return GetPropertyValue<bool>("EmptyItem"); }
            set { SetPropertyValue("EmptyItem", value); }
        }


        /// <summary>
        /// Shown only while EmptyItem on this node is true and the control type is one that offers
        /// an empty item.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        [DefaultValue("GX_EmptyItemText")]
        [Category("Control Info")]
        public string EmptyItemText
        {
            get { return GetPropertyValue<string>("EmptyItemText"); }
            set { SetPropertyValue("EmptyItemText", value); }
        }

        /// <summary>
        /// Checkbox-only caption, exported as ControlTitle when non-null.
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
        /// A Switch uses this pair instead of CheckedValue/UncheckValue, which belong to a
        /// Checkbox. The Switch exports them as CheckedValue and UncheckedValue inside
        /// WebUserControlProperties, and only the non-empty ones.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Description("Checked Value")]
        [Category("Control Info")]
        public string SwitchCheckedValue
        {
            get { return GetPropertyValue<string>("SwitchCheckedValue"); }
            set { SetPropertyValue("SwitchCheckedValue", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Description("Unchecked Value")]
        [Category("Control Info")]
        public string SwitchUncheckedValue
        {
            get { return GetPropertyValue<string>("SwitchUncheckedValue"); }
            set { SetPropertyValue("SwitchUncheckedValue", value); }
        }

        /// <summary>
        /// For a Checkbox, IsValid rejects an empty or non-string value for this and UncheckValue.
        /// The exporter still adds both, as ControlCheckValue and ControlUnCheckValue, even when
        /// they are null.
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
        /// Radio-only setting, exported as its enum int under ControlDirection.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
        [Category("Control Info")]
        public ATT.RadioDirection_Enum RadioDirection
        {
            get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
            set { SetPropertyValue("RadioDirection", value); }
        }

        /// <summary>
        /// Filter text exported as ControlWhere. The Edit and dynamic list box paths leave it out
        /// when its text is blank after trimming; the dynamic combo path adds it whenever the
        /// object is non-null.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [Category("Datasource")]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }

        /// <summary>
        /// Exported as ControlRestrictedBy, using its Data text, whenever it is non-null.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [Category("Datasource")]
        public ParseAttributesList InstantiatedAttributes
        {
            get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
            set { SetPropertyValue("InstantiatedAttributes", value); }
        }

        /// <summary>
        /// Fixed item list for Combo_Box, ListBox and Radio_Button. It is exported as ControlValues
        /// by turning it into a string with its TypeDescriptor converter.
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
        /// The three stepper values are kept as strings. InternalValidateData requires each to be
        /// non-empty and numeric, with decimals allowed, and SetStepperControlInfo exports them raw
        /// as Step, MinValue and MaxValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue("1")]
        [Category("Control Info\\Stepper")]
        public string StepperStep
        {
            get { return GetPropertyValue<string>("StepperStep"); }
            set { SetPropertyValue("StepperStep", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue("0")]
        [Category("Control Info\\Stepper")]
        public string StepperMinValue
        {
            get { return GetPropertyValue<string>("StepperMinValue"); }
            set { SetPropertyValue("StepperMinValue", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue("10")]
        [Category("Control Info\\Stepper")]
        public string StepperMaxValue
        {
            get { return GetPropertyValue<string>("StepperMaxValue"); }
            set { SetPropertyValue("StepperMaxValue", value); }
        }

        [NodePropertyDefinition(Definition = typeof(NoResultsFoundTextProperty))]
        public string NoResultsFoundText
        {
            get { return NoResultsFoundTextProperty.Instance.GetValue(this.Attributes); }
            set { NoResultsFoundTextProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Unlike the neighbouring definition-backed properties, this one is read and written by
        /// name through the property bag.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(IncludeSearchProperty))]
        public bool IncludeSearch
        {
            get { return GetPropertyValue<bool>("IncludeSearch"); }
            set { SetPropertyValue("IncludeSearch", value); }
        }

        [NodePropertyDefinition(Definition = typeof(SearchFieldInviteMessageProperty))]
        public string SearchFieldInviteMessage
        {
            get { return SearchFieldInviteMessageProperty.Instance.GetValue(this.Attributes); }
            set { SearchFieldInviteMessageProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(EnableAddItemProperty))]
        public bool EnableAddItem
        {
            get { return EnableAddItemProperty.Instance.GetValue(this.Attributes); }
            set { EnableAddItemProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(AddItemCaptionProperty))]
        public string AddItemCaption
        {
            get { return AddItemCaptionProperty.Instance.GetValue(this.Attributes); }
            set { AddItemCaptionProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Required by InternalValidateData when EnableAddItem is set on the searchable combo.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(NewItemComponentProperty))]
        public KBObjectReference NewItemComponent
        {
            get { return NewItemComponentProperty.Instance.GetValue(this.Attributes); }
            set { NewItemComponentProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(NewItemComponentParametersProperty))]
        public ObjectParametersType NewItemParameters
        {
            get { return GetPropertyValue<ObjectParametersType>("NewItemParameters"); }
            set { SetPropertyValue("NewItemParameters", value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fills properties with the keys for the current ControlType by handing it to exactly one
        /// Set* method. Every Set* method adds with Dictionary.Add. So the dictionary must not
        /// already hold ControlType or any type-specific key that method writes, or Add throws
        /// ArgumentException. A ControlType with no case leaves the dictionary unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void GetControlInfoProperties(Dictionary<String, Object> properties)
        {
            switch (this.ControlType)
            {
                case LanviRaControlType_Enum.Edit:
                    this.SetEditControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.Checkbox:
                    this.SetCheckBoxControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.Combo_Box:
                    this.SetComboBoxControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.Dynamic_Combo_Box:
                    this.SetDynamicComboBoxControlInfo(ref properties);
                    break;

                case LanviRaControlType_Enum.Dynamic_Listbox:
                    this.SetDynamicListBoxControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.ListBox:
                    this.SetListBoxControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.Radio_Button:
                    this.SetRadioButtonControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.Switch:
                    this.SetSwitchControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.Stepper:
                    this.SetStepperControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.LanviRa_Dynamic_Combo_Box_Searchable:
                    this.SetLanviRaDynamicComboControlInfo(ref properties);
                    break;
            }
        }

        /// <summary>
        /// Packs the searchable combo's settings into one Properties string made of
        /// Helpers.GetPropertyObjectString fragments. Two keys are renamed on the way: EmptyItem
        /// becomes IncludeEmptyItem and SearchFieldInviteMessage becomes SearchFieldPlaceholder. No
        /// data source keys are written by this method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetLanviRaDynamicComboControlInfo(ref Dictionary<String, Object> properties)
        {
            // The LanviRa control types export ControlType as a name string and put their
            // settings into one WebUserControlProperties block. The standard types export the enum
            // as an int with flat keys.
            properties.Add("ControlType", "Dynamic Combo Box LanviRa");
            StringBuilder sb = new StringBuilder();
            sb.Append("<Properties>");
            sb.Append(Helpers.GetPropertyObjectString("IncludeSearch", this.IncludeSearch));
            sb.Append(Helpers.GetPropertyObjectString("EnableAddItem", this.EnableAddItem));
            sb.Append(Helpers.GetPropertyObjectString("IncludeEmptyItem", this.EmptyItem));
            sb.Append(Helpers.GetPropertyObjectString("EmptyItemText", this.EmptyItemText));
            sb.Append(Helpers.GetPropertyObjectString("NoResultsFoundText", this.NoResultsFoundText));
            sb.Append(Helpers.GetPropertyObjectString("AddItemCaption", this.AddItemCaption));
            sb.Append(Helpers.GetPropertyObjectString("SearchFieldPlaceholder", this.SearchFieldInviteMessage));
            sb.Append("</Properties>");
            properties.Add("WebUserControlProperties", sb.ToString());
        }

        /// <summary>
        /// Step, minimum and maximum go out as their raw strings; their numeric form is checked
        /// only in InternalValidateData.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetStepperControlInfo(ref Dictionary<String, Object> properties)
        {
            properties.Add("ControlType", "Stepper LanviRa");
            StringBuilder sb = new StringBuilder();
            sb.Append("<Properties>");
            sb.Append(Helpers.GetPropertyObjectString("Step", this.StepperStep));
            sb.Append(Helpers.GetPropertyObjectString("MinValue", this.StepperMinValue));
            sb.Append(Helpers.GetPropertyObjectString("MaxValue", this.StepperMaxValue));
            sb.Append("</Properties>");
            properties.Add("WebUserControlProperties", sb.ToString());
        }

        /// <summary>
        /// Adds WebUserControlProperties only when at least one switch value is set, and inside it
        /// only the non-empty ones. Example: SwitchCheckedValue "Y" with an empty unchecked value
        /// gives a block holding a single CheckedValue entry. With both values empty, only the
        /// ControlType key is added.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetSwitchControlInfo(ref Dictionary<String, Object> properties)
        {
            properties.Add("ControlType", "Switch");
            if (!string.IsNullOrEmpty(this.SwitchCheckedValue) || !string.IsNullOrEmpty(this.SwitchUncheckedValue))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("<Properties>");
                if (!string.IsNullOrEmpty(this.SwitchCheckedValue))
                {
                    sb.Append(Helpers.GetPropertyObjectString("CheckedValue", this.SwitchCheckedValue));
                }
                if (!string.IsNullOrEmpty(this.SwitchUncheckedValue))
                {
                    sb.Append(Helpers.GetPropertyObjectString("UncheckedValue", this.SwitchUncheckedValue));
                }
                sb.Append("</Properties>");
                properties.Add("WebUserControlProperties", sb.ToString());
            }
        }

        /// <summary>
        /// Writes the same key set as SetComboBoxControlInfo: ControlType as its enum int,
        /// AddEmptyItem, EmptyItemText only while EmptyItem is true, NotifyContextChange, and
        /// ControlValues when Values is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetListBoxControlInfo(ref Dictionary<String, Object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);

            properties.Add("AddEmptyItem", this.EmptyItem);

            if (this.EmptyItem)
            {
                properties.Add("EmptyItemText", this.EmptyItemText);
            }

            properties.Add("NotifyContextChange", this.NotifyContextChange);

            if (this.Values != null)
            {
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
            }
        }

        /// <summary>
        /// Writes both the attribute-based keys and the data provider keys whatever DataSourceFrom
        /// holds, each gated only by its own value being set. DataProvider is added as the
        /// reference object itself. ItemValues and ItemDescriptions are turned into the referenced
        /// object's name through the form designer part's model.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDynamicListBoxControlInfo(ref Dictionary<String, Object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);

            properties.Add("InputType", (int)this.InputType);

            if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
            {
                properties.Add("DataSourceFrom", "Attributes");
            }
            else if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
            {
                properties.Add("DataSourceFrom", "DataProvider");
            }

            if (this.DataProvider != null)
                properties.Add("DataProvider", this.DataProvider);

            if (this.Parameters != null)
                properties.Add("DataProviderParameters", this.Parameters.Data);

            // The attribute is looked up by its key in the form's model and exported by its
            // current Name.
            if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.SELDAZOAttribute)
            {
                properties.Add("ControlItemValues",
                               Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
            }

            if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.SELDAZOAttribute)
            {
                properties.Add("ControlItemDescription",
                               Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
            }

            // Trim is called on Data, so Data has to be non-null whenever Conditions is set;
            // whitespace-only text is left out.
            if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
                properties.Add("ControlWhere", this.Conditions.Data);

            if (this.InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);

            if (this.DataProviderItemValues != null)
                properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);

            if (this.DataProviderItemDescriptions != null)
                properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);

            properties.Add("FilterOperator", (int)this.FilterOperator);

            properties.Add("ControlSortDescription", this.SortDescriptions);

            properties.Add("CaseSensitive", this.CaseSensitive);

            // EmptyItemText is added here even when EmptyItem is false, unlike the static combo,
            // list box and radio paths.
            properties.Add("AddEmptyItem", this.EmptyItem);

            properties.Add("EmptyItemText", this.EmptyItemText);

            properties.Add("NotifyContextChange", this.NotifyContextChange);
        }

        /// <summary>
        /// Writes the same keys as SetDynamicListBoxControlInfo except for two differences: it adds
        /// no CaseSensitive key, and it writes ControlWhere for any non-null Conditions, blank text
        /// included.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDynamicComboBoxControlInfo(ref Dictionary<String, Object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);

            properties.Add("InputType", (int)this.InputType);

            if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
            {
                properties.Add("DataSourceFrom", "Attributes");
            }
            else if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
            {
                properties.Add("DataSourceFrom", "DataProvider");
            }

            if (this.DataProvider != null)
                properties.Add("DataProvider", this.DataProvider);

            if (this.Parameters != null)
                properties.Add("DataProviderParameters", this.Parameters.Data);

            if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.SELDAZOAttribute)
            {
                properties.Add("ControlItemValues",
                               Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
            }

            if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.SELDAZOAttribute)
            {
                properties.Add("ControlItemDescription",
                               Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
            }

            if (this.DataProviderItemValues != null)
                properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);

            if (this.DataProviderItemDescriptions != null)
                properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);

            if (this.Conditions != null)
                properties.Add("ControlWhere", this.Conditions.Data);

            if (this.InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);

            properties.Add("FilterOperator", (int)this.FilterOperator);

            properties.Add("ControlSortDescription", this.SortDescriptions);

            properties.Add("AddEmptyItem", this.EmptyItem);

            properties.Add("EmptyItemText", this.EmptyItemText);

            properties.Add("NotifyContextChange", this.NotifyContextChange);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetComboBoxControlInfo(ref Dictionary<String, Object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);

            properties.Add("AddEmptyItem", this.EmptyItem);

            if (this.EmptyItem)
                properties.Add("EmptyItemText", this.EmptyItemText);

            properties.Add("NotifyContextChange", this.NotifyContextChange);

            if (this.Values != null)
            {
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
            }
        }

        /// <summary>
        /// ControlTitle is added only when non-null, while the check and uncheck values are always
        /// added. The rule that both be non-empty for a checkbox is enforced in IsValid, not here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCheckBoxControlInfo(ref Dictionary<String, Object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);

            if (this.ControlTitle != null)
                properties.Add("ControlTitle", this.ControlTitle);

            properties.Add("ControlCheckValue", this.CheckedValue);

            properties.Add("ControlUnCheckValue", this.UncheckValue);

            properties.Add("NotifyContextChange", this.NotifyContextChange);
        }

        /// <summary>
        /// The empty item keys follow the same rule as combo and list box: AddEmptyItem always,
        /// EmptyItemText only while it is true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetRadioButtonControlInfo(ref Dictionary<String, Object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);

            if (this.Values != null)
            {
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
            }

            properties.Add("ControlDirection", (int)this.RadioDirection);

            properties.Add("NotifyContextChange", this.NotifyContextChange);

            properties.Add("AddEmptyItem", this.EmptyItem);

            if (this.EmptyItem)
                properties.Add("EmptyItemText", this.EmptyItemText);
        }

        /// <summary>
        /// Exports the Edit's suggest settings (EditAutocomplete, MaxItems, FilterOperator,
        /// CaseSensitive, ControlSortDescription) with the attribute-based item and filter keys.
        /// Item references that are not SELDAZOAttribute-based are skipped silently.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetEditControlInfo(ref Dictionary<String, Object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);

            properties.Add("EditAutocomplete", (int)this.Suggest);

            properties.Add("InputType", (int)this.InputType);

            if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.SELDAZOAttribute)
            {
                properties.Add("ControlItemValues", Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
            }

            if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.SELDAZOAttribute)
            {
                properties.Add("ControlItemDescription", Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
            }

            if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
            {
                properties.Add("ControlWhere", this.Conditions.Data);
            }

            if (this.InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);

            properties.Add("FilterOperator", (int)this.FilterOperator);

            properties.Add("MaxItems", this.SuggestMaxItems);

            properties.Add("ControlSortDescription", this.SortDescriptions);

            properties.Add("CaseSensitive", this.CaseSensitive);

            properties.Add("NotifyContextChange", this.NotifyContextChange);
        }

        /// <summary>
        /// Decides, per property name, whether the designer shows the property. Most cases read
        /// this node's own current values. The Suggest, InputType, SortDescriptions and
        /// suggest-setting cases read ControlType and Suggest from propertyBag, and the Edit
        /// branches of ItemValues/ItemDescriptions read Suggest and InputType from it. A name with
        /// no case throws WebPanelDesignerException, so any new property name passed here needs its
        /// own case.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ControlTitle":
                case "CheckedValue":
                case "UncheckValue":
                    return this.ControlType == LanviRaControlType_Enum.Checkbox;
                case "SwitchCheckedValue":
                case "SwitchUncheckedValue":
                    return this.ControlType == LanviRaControlType_Enum.Switch;
                case "ItemValues":
                    // Example: an Edit with Suggest None but InputType Descriptions shows
                    // ItemValues. For the dynamic types it is shown only while the source is not a
                    // data provider, where the DataProviderItem* names take its place.
                    if (this.ControlType == LanviRaControlType_Enum.Edit)
                        return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None ||
                               propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
                    return (this.ControlType == LanviRaControlType_Enum.Dynamic_Combo_Box ||
                            this.ControlType == LanviRaControlType_Enum.Dynamic_Listbox ||
                            this.ControlType == LanviRaControlType_Enum.LanviRa_Dynamic_Combo_Box_Searchable) &&
                           this.DataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
                case "ItemDescriptions":
                    if (this.ControlType == LanviRaControlType_Enum.Edit)
                        return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
                    return (this.ControlType == LanviRaControlType_Enum.Dynamic_Combo_Box ||
                            this.ControlType == LanviRaControlType_Enum.Dynamic_Listbox ||
                            this.ControlType == LanviRaControlType_Enum.LanviRa_Dynamic_Combo_Box_Searchable) &&
                           this.DataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
                case "DataProvider":
                case "Parameters":
                    return (this.ControlType == LanviRaControlType_Enum.Dynamic_Combo_Box ||
                            this.ControlType == LanviRaControlType_Enum.Dynamic_Listbox ||
                            this.ControlType == LanviRaControlType_Enum.LanviRa_Dynamic_Combo_Box_Searchable) &&
                           this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider;
                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                case "DataProviderItemImages":
                case "DataProviderItemDetails":
                case "DataProviderItemTrailingText":
                    // For the searchable combo, the field names are hidden under a data provider
                    // source only when the provider's output SDT is named
                    // K2BT_ExtendedControlValues. Each lookup step yields null when the step
                    // before did, and a null name never equals that literal. So an unset or
                    // unresolved provider or SDT leaves the fields visible.
                    if (this.ControlType == LanviRaControlType_Enum.LanviRa_Dynamic_Combo_Box_Searchable)
                    {
                        if (this.DataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
                            return false;

                        DataProvider dataProvider = (this.DataProvider == null) ? null : this.DataProvider.GetKBObject(this.Model) as DataProvider;
                        KBObjectReference outputSDT = (dataProvider == null) ? null : dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");
                        KBObject outputSDTObject = (outputSDT == null) ? null : outputSDT.GetKBObject(this.Model);
                        string outputSDTName = (outputSDTObject == null) ? null : outputSDTObject.Name;

                        return outputSDTName != "K2BT_ExtendedControlValues";
                    }
                    return (this.ControlType == LanviRaControlType_Enum.Dynamic_Combo_Box ||
                            this.ControlType == LanviRaControlType_Enum.Dynamic_Listbox) &&
                           this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider;
                case "Values":
                    return this.ControlType == LanviRaControlType_Enum.Combo_Box ||
                           this.ControlType == LanviRaControlType_Enum.ListBox ||
                           this.ControlType == LanviRaControlType_Enum.Radio_Button;
                case "RadioDirection":
                    return this.ControlType == LanviRaControlType_Enum.Radio_Button;
                // Shown only for an Edit, judged from the ControlType held in the property bag
                // rather than on this node.
                case "Suggest":
                case "InputType":
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit;
                case "SortDescriptions":
                    if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Dynamic_Combo_Box ||
                        propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Dynamic_Listbox)
                        return true;
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit &&
                           propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None;
                case "SuggestMaxItems":
                case "FilterOperator":
                case "CaseSensitive":
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit &&
                           propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None;
                case "DataSourceFrom":
                    return this.ControlType == LanviRaControlType_Enum.Dynamic_Combo_Box ||
                           this.ControlType == LanviRaControlType_Enum.Dynamic_Listbox ||
                           this.ControlType == LanviRaControlType_Enum.LanviRa_Dynamic_Combo_Box_Searchable;
                // Shown for the three dynamic types fed by attributes, and for an Edit that uses
                // suggest or shows descriptions. This is the same Edit rule under which ItemValues
                // is shown.
                case "Conditions":
                case "InstantiatedAttributes":
                    if ((this.ControlType == LanviRaControlType_Enum.Dynamic_Combo_Box ||
                         this.ControlType == LanviRaControlType_Enum.Dynamic_Listbox ||
                         this.ControlType == LanviRaControlType_Enum.LanviRa_Dynamic_Combo_Box_Searchable) &&
                        this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
                        return true;
                    return this.ControlType == LanviRaControlType_Enum.Edit &&
                           (this.Suggest != ATT.Suggest_Enum.None || this.InputType == ATT.InputType_Enum.Descriptions);
                case "EmptyItem":
                    return this.ControlType == LanviRaControlType_Enum.Dynamic_Combo_Box ||
                           this.ControlType == LanviRaControlType_Enum.Dynamic_Listbox ||
                           this.ControlType == LanviRaControlType_Enum.Combo_Box ||
                           this.ControlType == LanviRaControlType_Enum.ListBox ||
                           this.ControlType == LanviRaControlType_Enum.Radio_Button ||
                           this.ControlType == LanviRaControlType_Enum.LanviRa_Dynamic_Combo_Box_Searchable;
                // Needs EmptyItem set on this node and a control type that offers an empty item,
                // the same list as the EmptyItem case.
                case "EmptyItemText":
                    return EmptyItem &&
                           (this.ControlType == LanviRaControlType_Enum.Dynamic_Combo_Box ||
                            this.ControlType == LanviRaControlType_Enum.Dynamic_Listbox ||
                            this.ControlType == LanviRaControlType_Enum.Combo_Box ||
                            this.ControlType == LanviRaControlType_Enum.ListBox ||
                            this.ControlType == LanviRaControlType_Enum.Radio_Button ||
                            this.ControlType == LanviRaControlType_Enum.LanviRa_Dynamic_Combo_Box_Searchable);
                case "StepperStep":
                case "StepperMinValue":
                case "StepperMaxValue":
                    return this.ControlType == LanviRaControlType_Enum.Stepper;
            }

            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Answers, per property, whether value is acceptable. It takes control type, data source
        /// and suggest settings from propertyBag; names without a case throw
        /// WebPanelDesignerException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                case "DataProviderItemImages":
                case "DataProviderItemDetails":
                case "DataProviderItemTrailingText":
                    // Only a visible field under a DataProvider source, with a value, is checked;
                    // everything else passes. Visibility and DataSourceFrom come from this node,
                    // while the DataProvider reference comes from propertyBag. If that reference
                    // is unset or does not resolve to a DataProvider, the check returns true and
                    // leaves the error to InternalValidateData.
                    if (IsVisibleProperty(propertyName, propertyBag) &&
                        this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider &&
                        value != null)
                    {
                        return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
                    }

                    return true;
                // Example: Dynamic_Combo_Box with DataSourceFrom Attributes and a null value
                // returns false, and switching the source to DataProvider makes the same null
                // valid. An Edit needs a value only when it uses suggest or shows descriptions.
                case "ItemValues":
                    {
                        ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

                        if (controlType == ATT.ControlType_Enum.Edit)
                        {
                            if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None ||
                                propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                                return value != null;

                            return true;
                        }

                        if (controlType == ATT.ControlType_Enum.Dynamic_Combo_Box || controlType == ATT.ControlType_Enum.Dynamic_Listbox)
                            return dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider || value != null;

                        return true;
                    }
                // Same shape as ItemValues, except that an Edit needs a description only for
                // InputType Descriptions; suggest alone does not require one.
                case "ItemDescriptions":
                    {
                        ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

                        if (controlType == ATT.ControlType_Enum.Edit)
                        {
                            if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                                return value != null;

                            return true;
                        }

                        if (controlType == ATT.ControlType_Enum.Dynamic_Combo_Box || controlType == ATT.ControlType_Enum.Dynamic_Listbox)
                            return dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider || value != null;

                        return true;
                    }
                // value as string turns a non-string value into null, which fails the same way as
                // an empty string.
                case "CheckedValue":
                case "UncheckValue":
                    if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") != ATT.ControlType_Enum.Checkbox)
                        return true;

                    return !string.IsNullOrEmpty(value as string);
            }

            throw new WebPanelDesignerException(String.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
        }


        /// <summary>
        /// Adds errors to output and returns whether the node passed. Most failures clear isValid
        /// and keep going, so several errors are reported together. The stepper number checks and
        /// the data provider lookups instead return false at once and skip every later check.
        /// Checks run in this order: stepper, searchable combo, switch, then the data provider and
        /// its output SDT fields.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool isValid = true;

            // The generator, read-only parent and K2BT_Stepper user control checks all accumulate.
            // The step, minimum and maximum checks stop at the first failure, so an empty step is
            // the only one of those three reported. A stepper never counts as using a data source,
            // so a passing one ends at the usesDataSource return below.
            if (this.ControlType == LanviRaControlType_Enum.Stepper)
            {
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
                {
                    output.Add(new OutputError(Messages.StepperOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    isValid = false;
                }

                // Only the two variable parent kinds are checked for Readonly; any other parent
                // passes this check.
                VariableNode variableNode = this.Parent as VariableNode;
                SDTVariableNode sdtVariableNode = this.Parent as SDTVariableNode;

                if ((variableNode != null && variableNode.Readonly) || (sdtVariableNode != null && sdtVariableNode.Readonly))
                {
                    output.Add(new OutputError(Messages.StepperCannotBeUsedInReadonlyAttributesOrVariables, MessageLevel.Error, new FormDesignerPosition(this)));
                    isValid = false;
                }

                if (UserControl.Get(this.Model, new QualifiedName("K2BT_Stepper")) == null)
                {
                    output.Add(new OutputError(Messages.StepperUserControlNotFoundInKB, MessageLevel.Error, new FormDesignerPosition(this)));
                    isValid = false;
                }

                if (string.IsNullOrEmpty(this.StepperStep))
                {
                    output.Add(new OutputError(Messages.StepPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }

                if (LanviRa.Utils.Helpers.NumericHelper.IsNumericWithDecimals(this.StepperStep) == false)
                {
                    output.Add(new OutputError(String.Format(Messages.StepPropertyIsNotAValidNumber, this.StepperStep), MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }

                if (string.IsNullOrEmpty(this.StepperMinValue))
                {
                    output.Add(new OutputError(Messages.MinValuePropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }

                if (LanviRa.Utils.Helpers.NumericHelper.IsNumericWithDecimals(this.StepperMinValue) == false)
                {
                    output.Add(new OutputError(String.Format(Messages.MinValuePropertyIsNotAValidNumber, this.StepperMinValue), MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }

                if (string.IsNullOrEmpty(this.StepperMaxValue))
                {
                    output.Add(new OutputError(Messages.MaxValuePropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }

                if (LanviRa.Utils.Helpers.NumericHelper.IsNumericWithDecimals(this.StepperMaxValue) == false)
                {
                    output.Add(new OutputError(String.Format(Messages.MaxValuePropertyIsNotAValidNumber, this.StepperMaxValue), MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
            }

            // The searchable combo needs the responsive generator, must not sit under grid columns
            // or a free style section, and needs a NewItemComponent when adding items is enabled.
            // All three failures accumulate.
            if (this.ControlType == LanviRaControlType_Enum.LanviRa_Dynamic_Combo_Box_Searchable)
            {
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
                {
                    output.Add(new OutputError(Messages.DynamicComboLanviRaOnlySupportedInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    isValid = false;
                }

                if (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>())
                {
                    output.Add(new OutputError(Messages.DynamicComboLanviRaNotSupportedInsideGrids, MessageLevel.Error, new FormDesignerPosition(this)));
                    isValid = false;
                }

                if (this.EnableAddItem && this.NewItemComponent == null)
                {
                    output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    isValid = false;
                }
            }

            if (this.ControlType == LanviRaControlType_Enum.Switch &&
                (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
            {
                output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                isValid = false;
            }

            // Controls whose items may come from a data provider; an Edit counts only when
            // InputType is Descriptions. Any other control, or any source other than DataProvider,
            // ends validation here with the result so far.
            bool usesDataSource = this.ControlType == LanviRaControlType_Enum.Dynamic_Combo_Box ||
                                  this.ControlType == LanviRaControlType_Enum.Dynamic_Listbox ||
                                  this.ControlType == LanviRaControlType_Enum.LanviRa_Dynamic_Combo_Box_Searchable ||
                                  (this.ControlType == LanviRaControlType_Enum.Edit && this.InputType == ATT.InputType_Enum.Descriptions);

            if (!usesDataSource || this.DataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
                return isValid;

            // From here on, a missing provider or output SDT returns false at once, because every
            // later check reads the SDT.
            if (this.DataProvider == null)
            {
                output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            // A reference that does not resolve to a DataProvider gets the same message as an
            // unset one.
            DataProvider dp = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;

            if (dp == null)
            {
                output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            KBObjectReference outputSDTReference = dp.GetPropertyValue<KBObjectReference>("OutputSDT");
            SDT dataProviderSDT = (outputSDTReference == null) ? null : outputSDTReference.GetKBObject(dp.Model) as SDT;

            if (dataProviderSDT == null)
            {
                output.Add(new OutputError(String.Format(Messages.DataProviderOutputSDTNotFound, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            // Passes if the provider returns a collection or the SDT root is itself a collection;
            // only both false is an error. This error does not stop the field checks that follow.
            if (dp.GetPropertyValue<Boolean>("OutputCollection") == false && !dataProviderSDT.SDTStructure.Root.IsCollection)
            {
                output.Add(new OutputError(Messages.TheSDTReturnedByDataproviderMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this)));
                isValid = false;
            }

            // With this output SDT the searchable combo skips all field checks. This matches
            // IsVisibleProperty, which hides the field names in the same case.
            if (this.ControlType == LanviRaControlType_Enum.LanviRa_Dynamic_Combo_Box_Searchable &&
                dataProviderSDT.Name == "K2BT_ExtendedControlValues")
                return isValid;

            string dpItemValue = this.DataProviderItemValues;

            if (string.IsNullOrEmpty(dpItemValue))
            {
                output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
                isValid = false;
            }
            else
            {
                // The lookup is case-insensitive over the root's direct Items, and a match that is
                // not an SDTItem counts as missing. Example: dpItemValue "id" matches an item
                // named "Id".
                IStructureItem item = dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(
                    i => i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)
                    );
                if (!(item is SDTItem))
                {
                    output.Add(new OutputError(String.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                    isValid = false;
                }
            }

            string dpItemDescription = this.DataProviderItemDescriptions;

            if (string.IsNullOrEmpty(dpItemDescription))
            {
                output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
                isValid = false;
            }
            else
            {
                // Same lookup as for the value field, then the found item must be a character type
                // (CHARACTER, VARCHAR or LONGVARCHAR). Any other type, numeric included, is
                // reported.
                SDTItem sdtItem = dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(
                    i => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)
                    ) as SDTItem;
                if (sdtItem == null)
                {
                    output.Add(new OutputError(String.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                    isValid = false;
                }
                else if (sdtItem.Type != eDBType.CHARACTER && sdtItem.Type != eDBType.VARCHAR && sdtItem.Type != eDBType.LONGVARCHAR)
                {
                    output.Add(new OutputError(String.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new FormDesignerPosition(this)));
                    isValid = false;
                }
            }

            // The call sits left of &&, so each optional field is checked and reported even when
            // isValid is already false. isValid ends true only if every check passed.
            isValid = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, DataProviderItemImages) && isValid;
            isValid = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, DataProviderItemDetails) && isValid;
            isValid = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, DataProviderItemTrailingText) && isValid;

            return isValid;
        }

        /// <summary>
        /// Check for optional fields: an empty name passes. Otherwise it uses the same
        /// case-insensitive lookup over the root's direct items as the required fields, with no
        /// type check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ValidateThatSDTFieldExists(OutputMessages output, DataProvider dp, SDT dataProviderSDT, string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName))
                return true;

            IStructureItem item = dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(fieldName, StringComparison.InvariantCultureIgnoreCase));
            if (!(item is SDTItem))
            {
                output.Add(new OutputError(String.Format(Messages.FieldNotFoundInDataProvider, fieldName, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Used only by IsValid. A null dataProvider leaves nothing to check against, so the value
        /// passes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
                return true;

            // The lookup goes through Root.GetItem using value.ToString(). It is not the
            // case-insensitive search over top-level items that InternalValidateData uses.
            // An output SDT that is unset or does not resolve is treated as valid too;
            // InternalValidateData reports it.
            SDT outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(this.FormDesignerPart.Model) as SDT;
            if (outputSDT == null)
                return true;

            // value is non-null here, because IsValid tests it before calling.
            return (outputSDT.SDTStructure.Root.GetItem(value.ToString()) != null);
        }

        /// <summary>
        /// A null reference gives null, and so does a reference that resolves to something other
        /// than a DataProvider. Callers treat null as nothing to validate or default from.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            if (objectReference == null)
                return null;
            else
                return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
        }


        #region IGetTypedObject Members

        /// <summary>
        /// Returns the type information of the parent this control describes. Parents are tested in
        /// order: variable, attribute, SDT variable. A variable with no BasedOn, or an attribute
        /// node with no Attribute, yields null; any other parent kind throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ITypedObject GetTypedObject()
        {
            if (this.Parent is VariableNode)
            {
                VariableNode variableNode = this.Parent as VariableNode;

                if (variableNode.BasedOn == null)
                    return null;

                return variableNode.TypeInfo;
            }
            else if (this.Parent is AttributeNode)
            {
                if ((this.Parent as AttributeNode).Attribute == null)
                    return null;

                return (this.Parent as AttributeNode).TypeInfo;
            }
            else if (this.Parent is SDTVariableNode)
            {
                return (this.Parent as SDTVariableNode).TypeInfo;
            }

            throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
        }

        #endregion

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Supplies defaults for three names. Each handled case returns true, with value left null
        /// when there is nothing to propose; other names throw. The two data provider cases read
        /// DataProvider from properties, not from this node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            DataProvider dataProvider = null;

            switch (propertyName)
            {
                // Only a parent variable based on an attribute proposes a value: a new reference
                // to that attribute's key. Every other parent gets null.
                case "ItemValues":
                    value = null;
                    if ((this.Parent is VariableNode))
                    {
                        VariableNode vNode = this.Parent as VariableNode;

                        if (vNode.IsBasedOnAttribute())
                            value = new BasedOnReference(vNode.BasedOn.ObjKey);
                    }

                    return true;
                // Example: the parent attribute is NUMERIC and the output SDT has leaf items Id
                // (NUMERIC) then Name (CHARACTER). The default here becomes "Id", and
                // DataProviderItemDescriptions defaults to "Name".
                case "DataProviderItemValues":
                    dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    value = null;

                    if (dataProvider == null)
                        return true;
                    else
                    {
                        // GetDataType throws for a parent that is neither an attribute nor a
                        // variable node, so with an SDT variable parent this case throws instead
                        // of returning a default.
                        eDBType dataType = GetDataType((BaseDesignerNode)this.Parent);
                        value = GetFirstSDTItemByType(dataProvider, dataType);
                    }

                    return true;
                case "DataProviderItemDescriptions":
                    dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    value = null;

                    // Descriptions always default to a CHARACTER item. VARCHAR and LONGVARCHAR
                    // fields are accepted by InternalValidateData but never proposed here.
                    if (dataProvider == null)
                        return true;
                    else
                        value = GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);

                    return true;
            }

            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Walks the output SDT root's items in the order GetItems yields them. It returns the name
        /// of the first leaf item whose type equals type exactly, or null when none does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
        {
            foreach (SDTItem item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT)
                .SDTStructure.Root.GetItems<SDTItem>())
            {
                if (item.IsLeafItem)
                    if (item.Type == type)
                        return item.Name;
            }

            return null;
        }

        /// <summary>
        /// For an attribute parent, returns the resolved attribute's type. For a variable parent,
        /// returns the type of whatever the variable is based on, or NUMERIC when it has no
        /// BasedOn, which makes the default search pick the first NUMERIC leaf.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private eDBType GetDataType(BaseDesignerNode node)
        {
            if (node is AttributeNode)
                return ((node as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            else if (node is VariableNode)
            {
                VariableNode variableNode = node as VariableNode;

                if (variableNode.BasedOn != null)
                    return variableNode.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
                else
                    return eDBType.NUMERIC;
            }
            else
                throw new WebPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
        }

        #endregion

        /// <summary>
        /// The same fixed help page id is returned whatever the control type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }

        #endregion
    }
}
