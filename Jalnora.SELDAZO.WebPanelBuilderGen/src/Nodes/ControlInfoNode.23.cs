/*
 * Holds the control settings of a form designer node that stands for an attribute or variable, and
 * turns them into a flat dictionary of generation settings. The settings cover control type,
 * suggest options, data source, item fields, empty item, check box, switch, stepper and toggle
 * values. Most values live in the node's property store, read and written by name or through
 * shared property-definition instances over the node's Attributes. GetControlInfoProperties
 * branches on ControlType into one Set...ControlInfo method per supported type, and each method
 * adds its own keys to a dictionary the caller supplies. IsVisibleProperty and IsValid answer
 * visibility and validity queries by property name. InternalValidateData checks the whole node
 * against the form generator, its parent node, the model and the data provider's output structure,
 * and appends an error for each problem found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Diagnostics;

using LanviRa.Resources;
using Artech.Common.Properties;

using System.ComponentModel;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Parts.SDT.UI;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.FreeStyle;
using LanviRa.Utils.UI;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The node definition hides the internal name and picks the node image from the ControlType
    /// property. The class answers the visibility, validity and typed-object interfaces through
    /// IsVisibleProperty, IsValid and GetTypedObject below.
    /// </summary>
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, IGetTypedObject
    {
        /// <summary>
        /// Chooses which Set...ControlInfo branch GetControlInfoProperties takes and drives many of
        /// the visibility and validation rules below. IsVisibleProperty and IsValid read it both
        /// from this node and back from the property bag under the same name "ControlType".
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [Description("")]
        [DefaultValue(ATT.ControlType_Enum.Edit)]
        public LanviRaControlType_Enum ControlType
        {
            // The string passed here is the property-store key, so it must stay equal to the name
            // used in the property bag lookups and case labels further down.
            get { return GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
            set { SetPropertyValue("ControlType", value); }
        }

        /// <summary>
        /// Written as the integer "EditAutocomplete" value, and only by the edit branch.
        /// IsVisibleProperty shows it only when the bag's ControlType is Edit. Any value other than
        /// False shows SuggestMaxItems, FilterOperator and CaseSensitive, and makes ItemValues
        /// required in IsValid.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DefaultValue(ATT.Suggest_Enum.False)]
        [BaseDesignerNodeVisibleResolverAttribute("ControlType")]
        public ATT.Suggest_Enum Suggest
        {
            get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
            set { SetPropertyValue("Suggest", value); }
        }

        /// <summary>
        /// Emitted as is by the edit, check box, combo, list box, radio and both dynamic branches.
        /// The LanviRa stepper, switch, toggle and dynamic combo branches do not write it.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DefaultValue(false)]
        public bool NotifyContextChange
        {
            get { return GetPropertyValue<bool>("NotifyContextChange");}
            set { SetPropertyValue("NotifyContextChange", value);}
        }

        /// <summary>
        /// Written as an integer by the edit and both dynamic branches. The value Descriptions on
        /// an edit control makes ItemDescriptions required in IsValid, and it brings the data
        /// provider checks of InternalValidateData into play.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.InputType_Enum InputType
        {
            get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
            set { SetPropertyValue("InputType", value); }
        }

        /// <summary>
        /// Has no node property definition of its own; the value goes through the shared
        /// DatasourceFromProperty instance over this node's Attributes. DataProvider here shows the
        /// DataProviderItem... fields and lets ItemValues and ItemDescriptions be null in IsValid
        /// for dynamic types. It also turns on the output structure checks in InternalValidateData.
        /// </summary>
        public ControlDataSourceFrom_Enum DataSourceFrom
        {
            get { return DatasourceFromProperty.Instance.GetValue(this.Attributes); }
            set { DatasourceFromProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// The dynamic branches put this reference itself into the dictionary, not a name.
        /// InternalValidateData resolves it in the form's model to reach the data provider's output
        /// structure.
        /// </summary>
        public KBObjectReference DataProvider
        {
            get { return DatasourceDataProviderProperty.Instance.GetValue(this.Attributes); }
            set { DatasourceDataProviderProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Only its Data member is emitted, under "DataProviderParameters", and only when the value
        /// is not null.
        /// </summary>
        public ObjectParametersType Parameters
        {
            get { return DatasourceDataproviderParametersProperty.Instance.GetValue(this.Attributes); }
            set { DatasourceDataproviderParametersProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Emitted only when BasedOn is Object. The model lookup by ObjKey turns it into an object
        /// name stored under "ControlItemValues"; other BasedOn kinds add no key.
        /// </summary>
        public BasedOnReference ItemValues
        {
            get { return ItemValuesProperty.Instance.GetValue(this.Attributes); }
            set { ItemValuesProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Handled like ItemValues but stored under "ControlItemDescription". For dynamic types it
        /// is required in IsValid unless the source is a data provider.
        /// </summary>
        public BasedOnReference ItemDescriptions
        {
            get { return ItemDescriptionsProperty.Instance.GetValue(this.Attributes); }
            set { ItemDescriptionsProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// ItemImages, ItemDetails, ItemTrailingText and ItemCategory each take their definition
        /// from the named property class and keep their value through that class's singleton
        /// instance over Attributes.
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
        /// Names the field of the data provider's output structure that supplies item values. It is
        /// emitted as "DPItemValuesFieldSpecifier" when not null. InternalValidateData requires it
        /// to match a root-level item, ignoring case, whenever the source is a data provider.
        /// </summary>
        public string DataProviderItemValues
        {
            get { return DataProviderItemValuesProperty.Instance.GetValue(this.Attributes); }
            set { DataProviderItemValuesProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Emitted as "DPItemDescriptionFieldSpecifier" when not null. Validation also requires the
        /// matching root-level item to be character, varchar or long varchar.
        /// </summary>
        public string DataProviderItemDescriptions
        {
            get { return DataProviderItemDescriptionsProperty.Instance.GetValue(this.Attributes); }
            set { DataProviderItemDescriptionsProperty.Instance.SetValue(this.Attributes, value); }
        }


        /// <summary>
        /// This and the two following fields are optional. InternalValidateData checks them through
        /// ValidateThatSDTFieldExists only when non-empty, and IsValid checks a proposed value
        /// against the bag's data provider.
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
        /// Emitted as "ControlSortDescription" by the edit and both dynamic branches.
        /// </summary>
        public bool SortDescriptions
        {
            get { return SortDescriptionsProperty.Instance.GetValue(this.Attributes); }
            set { SortDescriptionsProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Written as an integer by the edit and both dynamic branches. IsVisibleProperty shows it
        /// only for an edit control whose Suggest is not False.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        public ATT.FilterOperator_Enum FilterOperator
        {
            get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
            set { SetPropertyValue("FilterOperator", value); }
        }

        /// <summary>
        /// Visible under the same rule as FilterOperator. It is emitted by the edit and dynamic
        /// list box branches, but not by the dynamic combo branch.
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
        /// Default 5. Emitted as "MaxItems" by the edit branch only, whatever the Suggest value.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DefaultValue(5)]
        [DescriptionHelper("Maximum number of records used in suggest")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        public int SuggestMaxItems
        {
            get { return GetPropertyValue<int>("SuggestMaxItems"); }
            set { SetPropertyValue("SuggestMaxItems", value); }
        }

        /// <summary>
        /// Emitted as "AddEmptyItem" by the combo, list box, radio and both dynamic branches. It is
        /// emitted as "IncludeEmptyItem" inside the custom property block of the LanviRa toggle and
        /// dynamic combo. IsVisibleProperty shows it for those seven control types.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DefaultValue(false)]
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public bool EmptyItem
        {
            get { return GetPropertyValue<bool>("EmptyItem"); }
            set { SetPropertyValue("EmptyItem", value); }
        }

        /// <summary>
        /// The default is the literal given here, stored unchanged. Combo, list box and radio emit
        /// the text only when EmptyItem is true, while the dynamic branches always emit it.
        /// IsVisibleProperty hides it whenever EmptyItem is false.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [DefaultValue("GX_EmptyItemText")]
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]      
        public string EmptyItemText
        {
            get { return GetPropertyValue<string>("EmptyItemText"); }
            set { SetPropertyValue("EmptyItemText", value); }
        }

        /// <summary>
        /// Check box only. It is added as "ControlTitle" when not null, so an empty string is still
        /// written.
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
        /// Switch values are written as "CheckedValue" and "UncheckedValue" inside the switch's
        /// property block. A null or empty value is left out of the block.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [Description("Checked Value")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public string SwitchCheckedValue
        {
            get { return GetPropertyValue<string>("SwitchCheckedValue"); }
            set { SetPropertyValue("SwitchCheckedValue", value); }
        }

        [NodePropertyDefinition]
        [Category("Control Info")]
        [Description("Unchecked Value")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public string SwitchUncheckedValue
        {
            get { return GetPropertyValue<string>("SwitchUncheckedValue"); }
            set { SetPropertyValue("SwitchUncheckedValue", value); }
        }

        /// <summary>
        /// Check box values are written as "ControlCheckValue" and "ControlUnCheckValue" even when
        /// null. IsValid is where a missing value is rejected, and only when the bag's ControlType
        /// is CheckBox.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeValidResolver("ControlType")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public string CheckedValue
        {
            get { return GetPropertyValue<string>("CheckedValue"); }
            set { SetPropertyValue("CheckedValue", value); }
        }

        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeValidResolver("ControlType")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public string UncheckValue
        {
            get { return GetPropertyValue<string>("UncheckValue"); }
            set { SetPropertyValue("UncheckValue", value); }
        }

        /// <summary>
        /// Written as the integer "ControlDirection" by the radio branch and visible only for radio
        /// buttons.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
        public ATT.RadioDirection_Enum RadioDirection
        {
            get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
            set { SetPropertyValue("RadioDirection", value); }
        }

        /// <summary>
        /// Its Data becomes "ControlWhere". The edit and dynamic list box branches skip it when
        /// Data is only white space, while the dynamic combo branch adds it whenever Conditions is
        /// not null.
        /// </summary>
        public ConditionType Conditions
        {
            get { return ConditionsProperty.Instance.GetValue(this.Attributes); }
            set { ConditionsProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Its Data is written as "ControlRestrictedBy" by the edit and both dynamic branches when
        /// the value is not null.
        /// </summary>
        public ParseAttributesList InstantiatedAttributes
        {
            get { return InstantiatedAttributesProperty.Instance.GetValue(this.Attributes); }
            set { InstantiatedAttributesProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Combo, list box and radio turn the whole list into one string through the TypeDescriptor
        /// converter of its runtime type, stored as "ControlValues".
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
        /// Stepper values are kept as strings. Default step "1". InternalValidateData requires each
        /// of the three to be non-empty and to pass NumericHelper.IsNumericWithDecimals.
        /// </summary>
        [NodePropertyDefinition]
        [Category(@"Control Info\Stepper")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue("1")]
        public string StepperStep
        {
            get { return GetPropertyValue<string>("StepperStep"); }
            set { SetPropertyValue("StepperStep", value); }
        }

        /// <summary>
        /// Has no fixed default; the default comes from StepperMinValueResolver, and
        /// StepperMaxValue takes its default from StepperMaxValueResolver the same way.
        /// </summary>
        [NodePropertyDefinition(DefaultResolverType = typeof(StepperMinValueResolver))]
        [Category(@"Control Info\Stepper")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public string StepperMinValue
        {
            get { return GetPropertyValue<string>("StepperMinValue"); }
            set { SetPropertyValue("StepperMinValue", value); }
        }

        [NodePropertyDefinition(DefaultResolverType = typeof(StepperMaxValueResolver))]
        [Category(@"Control Info\Stepper")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public string StepperMaxValue
        {
            get { return GetPropertyValue<string>("StepperMaxValue"); }
            set { SetPropertyValue("StepperMaxValue", value); }
        }

        /// <summary>
        /// Written into the custom property block of both the LanviRa toggle and the LanviRa
        /// dynamic combo.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(NoResultsFoundTextProperty))]
        public string NoResultsFoundText
        {
            get { return NoResultsFoundTextProperty.Instance.GetValue(this.Attributes); }
            set { NoResultsFoundTextProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Takes its definition from IncludeSearchProperty but, unlike its neighbours, is read and
        /// written by name in the property store. Only the LanviRa dynamic combo block writes it.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(IncludeSearchProperty))]
        public bool IncludeSearch
        {
            get { return GetPropertyValue<bool>("IncludeSearch"); }
            set { SetPropertyValue("IncludeSearch", value); }
        }

        /// <summary>
        /// Emitted in the dynamic combo block under the key "SearchFieldPlaceholder", not under its
        /// own name.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(SearchFieldInviteMessageProperty))]
        public string SearchFieldInviteMessage
        {
            get { return SearchFieldInviteMessageProperty.Instance.GetValue(this.Attributes); }
            set { SearchFieldInviteMessageProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// For the LanviRa dynamic combo, true makes InternalValidateData demand a
        /// NewItemComponent.
        /// </summary>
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
        /// InternalValidateData only checks this reference for null when EnableAddItem is true.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(NewItemComponentProperty))]
        public KBObjectReference NewItemComponent
        {
            get { return NewItemComponentProperty.Instance.GetValue(this.Attributes); }
            set { NewItemComponentProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Definition comes from NewItemComponentParametersProperty while the value is kept by name
        /// under "NewItemParameters".
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(NewItemComponentParametersProperty))]
        public ObjectParametersType NewItemParameters
        {
            get { return GetPropertyValue<ObjectParametersType>("NewItemParameters"); }
            set { SetPropertyValue("NewItemParameters", value); }
        }

        /// <summary>
        /// Written into the toggle block with ToString, so the enum member name is what reaches the
        /// dictionary.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(ToggleStyleProperty))]
        public ToggleStyle ToggleStyle
        {
            get { return GetPropertyValue<ToggleStyle>("ToggleStyle"); }
            set { SetPropertyValue("ToggleStyle", value); }
        }

        /// <summary>
        /// Adds this control's generation settings to properties by dispatching on ControlType; a
        /// type with no case leaves the dictionary unchanged. The dictionary must not already hold
        /// any key a branch writes, because Dictionary.Add throws ArgumentException on a duplicate
        /// key. For example, an edit control gets ControlType, EditAutocomplete, InputType,
        /// FilterOperator, MaxItems, ControlSortDescription, CaseSensitive and NotifyContextChange,
        /// plus any item, where and restriction keys that apply.
        /// </summary>
        internal void GetControlInfoProperties(Dictionary<string, object> properties)
        {
            // Built-in types write ControlType as the enum's integer value. The stepper, switch,
            // LanviRa dynamic combo and LanviRa toggle branches write a fixed display string
            // instead.
            switch (this.ControlType)
            {
                case LanviRaControlType_Enum.EditControl:
                    this.SetEditControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.CheckBoxControl:
                    this.SetCheckBoxControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.ComboBoxControl:
                    this.SetComboBoxControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.DynamicComboBoxControl:
                    this.SetDynamicComboBoxControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.DynamicListBoxControl:
                    this.SetDynamicListBoxControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.ListBoxControl:
                    this.SetListBoxControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.RadioButtonControl:
                    this.SetRadioButtonControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.SwitchControl:
                    this.SetSwitchControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.StepperControl:
                    this.SetStepperControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.LanviRaDynamicComboControl:
                    this.SetLanviRaDynamicComboControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.LanviRaToggleControl:
                    this.SetLanviRaToggleControlInfo(ref properties);
                    break;
            }
        }

        /// <summary>
        /// Writes a string ControlType and one Properties-wrapped string under
        /// "WebUserControlProperties". Each entry in that string comes from
        /// Helpers.GetPropertyObjectString with a key and the current value.
        /// </summary>
        private void SetLanviRaToggleControlInfo(ref Dictionary<string, object> properties)
        {
            // The string control type marks this as a user control; its settings travel only in
            // the property block below, not as separate keys.
            properties.Add("ControlType", "Toggle Bar LanviRa");

            StringBuilder controlProperties = new StringBuilder();
            controlProperties.Append("<Properties>");
            controlProperties.Append(Helpers.GetPropertyObjectString("IncludeEmptyItem", this.EmptyItem));
            controlProperties.Append(Helpers.GetPropertyObjectString("EmptyItemText", this.EmptyItemText));
            controlProperties.Append(Helpers.GetPropertyObjectString("NoResultsFoundText", this.NoResultsFoundText));
            controlProperties.Append(Helpers.GetPropertyObjectString("ToggleStyle", this.ToggleStyle.ToString()));
            controlProperties.Append("</Properties>");
            properties.Add("WebUserControlProperties", controlProperties.ToString());
        }

        /// <summary>
        /// Same shape as the toggle branch, with search, add-item, empty-item, no-results and
        /// placeholder entries. NewItemComponent and the data source settings are not part of the
        /// block.
        /// </summary>
        private void SetLanviRaDynamicComboControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", "Dynamic Combo Box LanviRa");

            StringBuilder controlProperties = new StringBuilder();
            controlProperties.Append("<Properties>");
            controlProperties.Append(Helpers.GetPropertyObjectString("IncludeSearch", this.IncludeSearch));
            controlProperties.Append(Helpers.GetPropertyObjectString("EnableAddItem", this.EnableAddItem));
            controlProperties.Append(Helpers.GetPropertyObjectString("IncludeEmptyItem", this.EmptyItem));
            controlProperties.Append(Helpers.GetPropertyObjectString("EmptyItemText", this.EmptyItemText));
            controlProperties.Append(Helpers.GetPropertyObjectString("NoResultsFoundText", this.NoResultsFoundText));
            controlProperties.Append(Helpers.GetPropertyObjectString("AddItemCaption", this.AddItemCaption));
            controlProperties.Append(Helpers.GetPropertyObjectString("SearchFieldPlaceholder", this.SearchFieldInviteMessage));
            controlProperties.Append("</Properties>");
            properties.Add("WebUserControlProperties", controlProperties.ToString());
        }

        /// <summary>
        /// The three stepper strings go into the block exactly as stored; their emptiness and
        /// numeric form are checked by InternalValidateData, not here.
        /// </summary>
        private void SetStepperControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", "Stepper LanviRa");

            StringBuilder controlProperties = new StringBuilder();
            controlProperties.Append("<Properties>");
            controlProperties.Append(Helpers.GetPropertyObjectString("Step", this.StepperStep));
            controlProperties.Append(Helpers.GetPropertyObjectString("MinValue", this.StepperMinValue));
            controlProperties.Append(Helpers.GetPropertyObjectString("MaxValue", this.StepperMaxValue));
            controlProperties.Append("</Properties>");
            properties.Add("WebUserControlProperties", controlProperties.ToString());
        }

        /// <summary>
        /// Always writes the string ControlType. The property block exists only when at least one
        /// of the switch values is set.
        /// </summary>
        private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", "Switch");
            // Both values null or empty means no "WebUserControlProperties" key at all, so an
            // empty Properties element is never produced.
            if (!string.IsNullOrEmpty(this.SwitchCheckedValue) || !string.IsNullOrEmpty(this.SwitchUncheckedValue))
            {
                StringBuilder controlProperties = new StringBuilder();
                controlProperties.Append("<Properties>");
                if (!string.IsNullOrEmpty(this.SwitchCheckedValue))
                {
                    controlProperties.Append(Helpers.GetPropertyObjectString("CheckedValue", this.SwitchCheckedValue));
                }

                if (!string.IsNullOrEmpty(this.SwitchUncheckedValue))
                {
                    controlProperties.Append(Helpers.GetPropertyObjectString("UncheckedValue", this.SwitchUncheckedValue));
                }
                controlProperties.Append("</Properties>");
                properties.Add("WebUserControlProperties", controlProperties.ToString());
            }
        }

        /// <summary>
        /// Static list box: integer ControlType, empty item flag and optional text, context change
        /// flag and the converted Values list.
        /// </summary>
        private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
        {
            // The cast stores the enum's numeric value. Renumbering LanviRaControlType_Enum would
            // change what the dictionary receives.
            properties.Add("ControlType", (int)this.ControlType);
            properties.Add("AddEmptyItem", this.EmptyItem);
            // AddEmptyItem is always written, but the text goes in only when the flag is true.
            if (this.EmptyItem)
            {
                properties.Add("EmptyItemText", EmptyItemText);
            }
            properties.Add("NotifyContextChange", this.NotifyContextChange);
            if (this.Values != null)
            {
                // GetConverter is asked for the converter of the Values object's type, and
                // ConvertToString turns the whole list into a single string.
                properties.Add("ControlValues", (TypeDescriptor.GetConverter(this.Values)).ConvertToString(this.Values));
            }
        }

        /// <summary>
        /// Dynamic list box: writes input type, data source kind, data provider and parameters,
        /// item lookups, conditions, restrictions and data provider field names. It ends with
        /// filter, sort, case and empty item settings that are always written.
        /// </summary>
        private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);
            properties.Add("InputType", (int)this.InputType);

            // Only the two known sources produce a "DataSourceFrom" entry, written as a word, not
            // a number. Any other value leaves the key out.
            if (this.DataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
            {
                properties.Add("DataSourceFrom", "Attributes");
            }
            else if (this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
            {
                properties.Add("DataSourceFrom", "DataProvider");
            }

            if (this.DataProvider != null)
            {
                // The KBObjectReference itself is stored, so the dictionary's consumer receives an
                // object reference rather than a string.
                properties.Add("DataProvider", this.DataProvider);
            }

            if (this.Parameters != null)
            {
                properties.Add("DataProviderParameters", this.Parameters.Data);
            }

            if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Object)
            {
                // KBObject.Get finds the object by key in the form's model, and only its Name
                // reaches the dictionary.
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
            }

            if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Object)
            {
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
            }

            // Data is trimmed just for the test; the untrimmed Data is what gets stored.
            if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
            {
                properties.Add("ControlWhere", this.Conditions.Data);
            }

            if (this.InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            }

            // Only null is skipped; an empty specifier string is still emitted.
            if (this.DataProviderItemValues != null)
            {
                properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
            }

            if (this.DataProviderItemDescriptions != null)
            {
                properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
            }

            // These keys are added unconditionally, so "EmptyItemText" appears even when EmptyItem
            // is false.
            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("CaseSensitive", this.CaseSensitive);
            properties.Add("AddEmptyItem", this.EmptyItem);
            properties.Add("EmptyItemText", this.EmptyItemText);
            properties.Add("NotifyContextChange", this.NotifyContextChange);
        }

        /// <summary>
        /// Matches the dynamic list box except that it writes no "CaseSensitive" key. It also emits
        /// Conditions without checking for blank Data.
        /// </summary>
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);
            properties.Add("InputType", (int)this.InputType);

            if (this.DataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
            {
                properties.Add("DataSourceFrom", "Attributes");
            }
            else if (this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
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

            if ((this.ItemValues != null) && (this.ItemValues.BasedOn == BasedOnType.Object))
            {
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
            }

            if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Object)
            {
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
            }

            if (this.DataProviderItemValues != null)
            {
                properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
            }

            if (DataProviderItemDescriptions != null)
            {
                properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
            }

            // Any non-null Conditions adds "ControlWhere" here, including one whose Data is blank.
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
            properties.Add("EmptyItemText", this.EmptyItemText);
            properties.Add("NotifyContextChange", this.NotifyContextChange);
        }

        /// <summary>
        /// Static combo box: same keys and rules as the list box branch.
        /// </summary>
        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);
            properties.Add("AddEmptyItem", this.EmptyItem);
            if (this.EmptyItem)
                properties.Add("EmptyItemText", this.EmptyItemText);
            properties.Add("NotifyContextChange", this.NotifyContextChange);
            if (this.Values != null)
                properties.Add("ControlValues", (TypeDescriptor.GetConverter(this.Values)).ConvertToString(this.Values));
        }

        /// <summary>
        /// ControlTitle is skipped only when null. The checked and unchecked values are added even
        /// when null or empty.
        /// </summary>
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);
            if (this.ControlTitle != null)
                properties.Add("ControlTitle", this.ControlTitle);
            properties.Add("ControlCheckValue", this.CheckedValue);
            properties.Add("ControlUnCheckValue", this.UncheckValue);
            properties.Add("NotifyContextChange", this.NotifyContextChange);
        }

        /// <summary>
        /// Writes the suggest and input settings, item lookups, conditions and restrictions.
        /// Filter, max items, sort, case and context keys are always written, including when
        /// Suggest is False.
        /// </summary>
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);
            // The suggest choice is stored as an integer under "EditAutocomplete", not under the
            // property's own name.
            properties.Add("EditAutocomplete", (int)this.Suggest);
            properties.Add("InputType", (int)this.InputType);

            if ((this.ItemValues != null) && (this.ItemValues.BasedOn == BasedOnType.Object))
            {
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
            }

            if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Object)
            {
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
            }

            // A Conditions value whose Data is white space only adds no "ControlWhere" key.
            if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
            {
                properties.Add("ControlWhere", this.Conditions.Data);
            }

            if (this.InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            }

            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("MaxItems", this.SuggestMaxItems);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("CaseSensitive", this.CaseSensitive);
            properties.Add("NotifyContextChange", this.NotifyContextChange);
        }

        /// <summary>
        /// Radio: converted Values when present, integer direction, context flag, and the empty
        /// item flag with its text only when the flag is true.
        /// </summary>
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);
            if (this.Values != null)
                properties.Add("ControlValues", (TypeDescriptor.GetConverter(this.Values)).ConvertToString(this.Values));
            properties.Add("ControlDirection", (int)this.RadioDirection);
            properties.Add("NotifyContextChange", this.NotifyContextChange);
            properties.Add("AddEmptyItem", this.EmptyItem);
            if (this.EmptyItem)
                properties.Add("EmptyItemText", EmptyItemText);
        }

        /// <summary>
        /// Tells whether the named property is shown for the current settings. Some cases read
        /// ControlType, Suggest and InputType from propertyBag; others read this node's own
        /// properties. Every name routed here needs a case, because an unmatched name falls through
        /// to the exception at the end.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ControlTitle":
                case "CheckedValue":
                case "UncheckValue":
                    // Title and check values belong to check boxes only.
                    return this.ControlType == LanviRaControlType_Enum.CheckBoxControl;

                case "SuggestMaxItems":
                case "FilterOperator":
                case "CaseSensitive":
                    {
                        // Suggest options need both an edit control and Suggest not False. For
                        // example, with ControlType Edit and Suggest False, SuggestMaxItems is
                        // hidden; any other Suggest value shows it.
                        if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") != ATT.ControlType_Enum.Edit)
                            return false;

                        return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.False;
                    }

                case "InputType":
                case "Suggest":
                    // Input type and the suggest choice are shown only when the bag's ControlType
                    // is Edit.
                    return (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit);

                case "StepperStep":
                case "StepperMinValue":
                case "StepperMaxValue":
                    // Stepper step, minimum and maximum show only for the stepper type.
                    return this.ControlType == LanviRaControlType_Enum.StepperControl;

                case "SwitchCheckedValue":
                case "SwitchUncheckedValue":
                    return this.ControlType == LanviRaControlType_Enum.SwitchControl;

                case "RadioDirection":
                    return this.ControlType == LanviRaControlType_Enum.RadioButtonControl;

                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                case "DataProviderItemImages":
                case "DataProviderItemDetails":
                case "DataProviderItemTrailingText":
                    // Field specifiers need one of the three dynamic types and a data provider
                    // source. For example, a DynamicComboBoxControl with DataSourceFrom Attributes
                    // hides all five.
                    return (this.ControlType == LanviRaControlType_Enum.DynamicComboBoxControl ||
                            this.ControlType == LanviRaControlType_Enum.DynamicListBoxControl ||
                            this.ControlType == LanviRaControlType_Enum.LanviRaDynamicComboControl) &&
                           this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider;

                // Shown for dynamic combo, dynamic list, combo, list box, radio, LanviRa dynamic
                // combo and LanviRa toggle; any other type hides it.
                case "EmptyItem":
                    {
                        if (this.ControlType == LanviRaControlType_Enum.DynamicComboBoxControl)
                            return true;

                        if (this.ControlType == LanviRaControlType_Enum.DynamicListBoxControl)
                            return true;

                        if (this.ControlType == LanviRaControlType_Enum.ComboBoxControl)
                            return true;

                        if (this.ControlType == LanviRaControlType_Enum.ListBoxControl)
                            return true;

                        if (this.ControlType == LanviRaControlType_Enum.RadioButtonControl)
                            return true;

                        if (this.ControlType == LanviRaControlType_Enum.LanviRaDynamicComboControl)
                            return true;

                        return this.ControlType == LanviRaControlType_Enum.LanviRaToggleControl;
                    }

                case "EmptyItemText":
                    {
                        // This test comes first, so the text is hidden for every type while no
                        // empty item is requested.
                        if (this.EmptyItem == false)
                            return false;

                        if (this.ControlType == LanviRaControlType_Enum.DynamicComboBoxControl)
                            return true;

                        if (this.ControlType == LanviRaControlType_Enum.DynamicListBoxControl)
                            return true;

                        if (this.ControlType == LanviRaControlType_Enum.ComboBoxControl)
                            return true;

                        if (this.ControlType == LanviRaControlType_Enum.ListBoxControl)
                            return true;

                        if (this.ControlType == LanviRaControlType_Enum.RadioButtonControl)
                            return true;

                        if (this.ControlType == LanviRaControlType_Enum.LanviRaDynamicComboControl)
                            return true;

                        return this.ControlType == LanviRaControlType_Enum.LanviRaToggleControl;
                    }

                // The static value list applies to combo, list box and radio only.
                case "Values":
                    {
                        if (this.ControlType == LanviRaControlType_Enum.ComboBoxControl)
                            return true;

                        if (this.ControlType == LanviRaControlType_Enum.ListBoxControl)
                            return true;

                        return this.ControlType == LanviRaControlType_Enum.RadioButtonControl;
                    }
            }

            // Reached only when no case matched. The message carries the property name and this
            // node's Path.
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Validates a proposed value for the named property and returns true whenever its rule
        /// does not apply. It throws for names without a rule. ControlType, Suggest, InputType and
        /// the DataProvider reference come from propertyBag, while DataSourceFrom comes from this
        /// node.
        /// </summary>
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "CheckedValue":
                case "UncheckValue":
                    {
                        ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        // Only check boxes need these values. For them a null, empty or non-string
                        // value fails, since the as cast yields null for a non-string.
                        if (controlType != ATT.ControlType_Enum.CheckBox)
                            return true;

                        return !string.IsNullOrEmpty(value as string);
                    }

                case "ItemValues":
                    {
                        ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        // For edit controls, suggest on or input type Descriptions makes the value
                        // required. For example, Edit with Suggest False and InputType other than
                        // Descriptions accepts null.
                        if (controlType == ATT.ControlType_Enum.Edit)
                        {
                            if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.False)
                                return value != null;

                            if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") != ATT.InputType_Enum.Descriptions)
                                return true;

                            return value != null;
                        }

                        // Dynamic combo and list box need item values unless the source is a data
                        // provider. With a data provider, InternalValidateData checks
                        // DataProviderItemValues instead.
                        if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
                        {
                            if (this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
                                return true;

                            return value != null;
                        }

                        return true;
                    }

                case "ItemDescriptions":
                    {
                        ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        // For edit controls, descriptions are required only when InputType is
                        // Descriptions; Suggest plays no part here.
                        if (controlType == ATT.ControlType_Enum.Edit)
                        {
                            if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") != ATT.InputType_Enum.Descriptions)
                                return true;

                            return value != null;
                        }

                        if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
                        {
                            if (this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
                                return true;

                            return value != null;
                        }

                        return true;
                    }

                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                case "DataProviderItemImages":
                case "DataProviderItemDetails":
                case "DataProviderItemTrailingText":
                    {
                        // Hidden properties, non-data-provider sources and null values pass at
                        // once. Only then is the data provider resolved and its output structure
                        // searched.
                        if (!this.IsVisibleProperty(propertyName, propertyBag))
                            return true;

                        if (this.DataSourceFrom != ControlDataSourceFrom_Enum.DataProvider)
                            return true;

                        if (value == null)
                            return true;

                        // The data provider reference is read from propertyBag rather than from
                        // this node's DataProvider property, and the value is matched through its
                        // ToString form.
                        return this.SDTDataProviderContainsItem(this.KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
                    }
            }

            // Names without a rule end here with an exception that carries the property name.
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
        }

        /// <summary>
        /// Runs the per-type checks and adds an error positioned at this node for each problem.
        /// Most checks set retVal to false and carry on, so several errors can be reported
        /// together. The stepper number checks and the unresolved data provider cases return false
        /// at once and skip the checks after them.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool retVal = true;

            if (this.ControlType == LanviRaControlType_Enum.StepperControl)
            {
                // Reads the generator setting from the form's root WebFormNode; the stepper needs
                // the RWD generator.
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RWD)
                {
                    output.Add(new OutputError(Messages.StepperOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    retVal = false;
                }

                // A read-only parent variable or SDT variable cannot host a stepper; other parent
                // kinds are not checked here.
                if ((this.Parent is VariableNode && (this.Parent as VariableNode).Readonly) || (this.Parent is SDTVariableNode && (this.Parent as SDTVariableNode).Readonly))
                {
                    output.Add(new OutputError(Messages.StepperCannotBeUsedInReadonlyAttributesOrVariables, MessageLevel.Error, new FormDesignerPosition(this)));
                    retVal = false;
                }

                // The stepper user control must be found in the model under the qualified name
                // written here.
                if (UserControl.Get(this.Model, new QualifiedName("K2BT_Stepper")) == null)
                {
                    output.Add(new OutputError(Messages.StepperUserControlNotFoundInKB, MessageLevel.Error, new FormDesignerPosition(this)));
                    retVal = false;
                }

                // From here on each stepper failure returns at once. For example, an empty min
                // value returns false after a single MinValue error, and MaxValue is never
                // examined.
                if (string.IsNullOrEmpty(this.StepperStep))
                {
                    output.Add(new OutputError(Messages.StepPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
                else if (!NumericHelper.IsNumericWithDecimals(this.StepperStep))
                {
                    output.Add(new OutputError(string.Format(Messages.StepPropertyIsNotAValidNumber, this.StepperStep), MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }

                if (string.IsNullOrEmpty(this.StepperMinValue))
                {
                    output.Add(new OutputError(Messages.MinValuePropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
                else if (!NumericHelper.IsNumericWithDecimals(this.StepperMinValue))
                {
                    output.Add(new OutputError(string.Format(Messages.MinValuePropertyIsNotAValidNumber, this.StepperMinValue), MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }

                if (string.IsNullOrEmpty(this.StepperMaxValue))
                {
                    output.Add(new OutputError(Messages.MaxValuePropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
                else if (!NumericHelper.IsNumericWithDecimals(this.StepperMaxValue))
                {
                    output.Add(new OutputError(string.Format(Messages.MaxValuePropertyIsNotAValidNumber, this.StepperMaxValue), MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
            }

            if (this.ControlType == LanviRaControlType_Enum.LanviRaDynamicComboControl)
            {
                // The LanviRa dynamic combo also needs the RWD generator, reported with its own
                // message.
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RWD)
                {
                    output.Add(new OutputError(Messages.DynamicComboLanviRaOnlySupportedInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    retVal = false;
                }

                // Both grid columns and free-style sections count as grids for this message.
                if (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>())
                {
                    output.Add(new OutputError(Messages.DynamicComboLanviRaNotSupportedInsideGrids, MessageLevel.Error, new FormDesignerPosition(this)));
                    retVal = false;
                }

                // The add-item feature needs a component to open; only a null reference is
                // reported.
                if (EnableAddItem == true)
                {
                    if (this.NewItemComponent == null)
                    {
                        output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                        retVal = false;
                    }
                }
            }

            if (this.ControlType == LanviRaControlType_Enum.SwitchControl)
            {
                // Switch has only the generator check.
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RWD)
                {
                    output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    retVal = false;
                }
            }

            // The data provider checks cover the three dynamic types and edit controls whose
            // InputType is Descriptions, and run only when the source is a data provider.
            if (this.ControlType == LanviRaControlType_Enum.DynamicComboBoxControl
                || this.ControlType == LanviRaControlType_Enum.DynamicListBoxControl
                || this.ControlType == LanviRaControlType_Enum.LanviRaDynamicComboControl
                || (this.ControlType == LanviRaControlType_Enum.EditControl && this.InputType == ATT.InputType_Enum.Descriptions))
            {
                if (this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
                {
                    if (DataProvider == null)
                    {
                        output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                        // Without a reference nothing else can be checked, so validation ends with
                        // false.
                        return false;
                    }

                    // The reference is resolved in the form's model; anything that is not a
                    // DataProvider becomes null.
                    DataProvider dataProvider = DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;

                    if (dataProvider == null)
                    {
                        output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                        // An unresolved reference reports the same message as a missing one.
                        return false;
                    }

                    // The null-conditional call turns a missing OutputSDT reference into null,
                    // which is reported below together with an SDT that does not resolve.
                    Jalnora.Genexus.Common.Objects.SDT outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(dataProvider.Model) as Jalnora.Genexus.Common.Objects.SDT;

                    if (outputSDT == null)
                    {
                        output.Add(new OutputError(string.Format(Messages.DataProviderOutputSDTNotFound, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }

                    // The field checks below search only the root level's direct items, not nested
                    // levels.
                    SDTLevel rootElement = outputSDT.SDTStructure.Root;

                    // Either the data provider's OutputCollection flag or a collection root level
                    // satisfies this. For example, OutputCollection false with a non-collection
                    // root gives one error, but validation continues.
                    if (!dataProvider.GetPropertyValue<bool>("OutputCollection") && !rootElement.IsCollection)
                    {
                        output.Add(new OutputError(Messages.TheSDTReturnedByDataproviderMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this)));
                        retVal = false;
                    }

                    // For the LanviRa dynamic combo, an output structure with this name ends
                    // validation here with the result so far, so no field names are required.
                    if (this.ControlType == LanviRaControlType_Enum.LanviRaDynamicComboControl && outputSDT.Name == "K2BT_ExtendedControlValues")
                    {
                        return retVal;
                    }

                    string dpItemValue = DataProviderItemValues;

                    // A null or empty value field is reported, and no lookup is attempted for it.
                    if (string.IsNullOrEmpty(dpItemValue))
                    {
                        output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
                        retVal = false;
                    }
                    else if (!(rootElement.Items.FirstOrDefault((IStructureItem i) => i.Name.Equals(dpItemValue, System.StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
                    {
                        output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                        retVal = false;
                    }

                    string dpItemDescription = DataProviderItemDescriptions;

                    if (string.IsNullOrEmpty(dpItemDescription))
                    {
                        output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
                        retVal = false;
                    }
                    else
                    {
                        // The as cast keeps only SDTItem matches, so the type test below runs on a
                        // real item.
                        SDTItem itemByDesc = rootElement.Items.FirstOrDefault((IStructureItem i) => i.Name.Equals(dpItemDescription, System.StringComparison.InvariantCultureIgnoreCase)) as SDTItem;

                        if (itemByDesc == null)
                        {
                            output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                            retVal = false;
                        }
                        else if (!(itemByDesc.Type == eDBType.CHARACTER || itemByDesc.Type == eDBType.VARCHAR || itemByDesc.Type == eDBType.LONGVARCHAR))
                        {
                            output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new FormDesignerPosition(this)));
                            retVal = false;
                        }
                    }

                    // The field check sits before && so it always runs and reports its error even
                    // when retVal is already false. An empty field name passes.
                    retVal = ValidateThatSDTFieldExists(output, dataProvider, outputSDT, DataProviderItemImages) && retVal;
                    retVal = ValidateThatSDTFieldExists(output, dataProvider, outputSDT, DataProviderItemDetails) && retVal;
                    retVal = ValidateThatSDTFieldExists(output, dataProvider, outputSDT, DataProviderItemTrailingText) && retVal;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns true for a null or empty field name. Otherwise it searches the root level of the
        /// data provider's output structure for an SDTItem with that name, ignoring case, and adds
        /// a FieldNotFoundInDataProvider error naming the data provider when none is found.
        /// </summary>
        private bool ValidateThatSDTFieldExists(OutputMessages output, DataProvider dp, Jalnora.Genexus.Common.Objects.SDT dataProviderSDT, string fieldName)
        {
            if (!String.IsNullOrEmpty(fieldName))
            {
                //Revisa que el attribute/variable asociado a ese campo exista en la sdt devuelta por el dataprovider
                if (!(dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(fieldName, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
                {
                    output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, fieldName, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true whenever the data provider, its OutputSDT reference or the referenced
        /// structure cannot be found, so only a fully resolved structure can reject a value.
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
            {
                return true;
            }

            KBObjectReference outputSDTReference = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");
            if (outputSDTReference == null)
            {
                return true;
            }

            Jalnora.Genexus.Common.Objects.SDT outputSDT = outputSDTReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;

            if (outputSDT == null)
            {
                return true;
            }

            // The root level's GetItem is asked for the value's string form; a non-null result
            // means the field exists.
            if (outputSDT.SDTStructure.Root.GetItem(value.ToString()) != null)
                return true;
            return false;
        }


        /// <summary>
        /// Returns null for a null reference or one that does not resolve to a DataProvider in the
        /// form's model. SDTDataProviderContainsItem treats that null as a pass.
        /// </summary>
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            if (objectReference == null)
                return null;

            return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
        }

        /// <summary>
        /// Takes type information from the parent node. A variable gives it only when BasedOn is
        /// set and an attribute only when its Attribute is set, returning null otherwise. An SDT
        /// variable always gives it, and any other parent kind throws.
        /// </summary>
        public ITypedObject GetTypedObject()
        {
            if (this.Parent is VariableNode)
            {
                VariableNode varNode = this.Parent as VariableNode;
                if (varNode.BasedOn != null)
                {
                    return varNode.TypeInfo;
                }
                else
                {
                    return null;
                }
            }
            else if (this.Parent is AttributeNode)
            {
                if ((this.Parent as AttributeNode).Attribute != null)
                {
                    return (this.Parent as AttributeNode).TypeInfo;
                }
                else
                {
                    return null;
                }
            }
            else if (this.Parent is SDTVariableNode)
            {
                // SDT variables are not checked for a base before their TypeInfo is returned.
                return (this.Parent as SDTVariableNode).TypeInfo;
            }
            else
            {
                // Reaching this branch means the control sits under a node kind that carries no
                // type information.
                throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
            }
        }

        /// <summary>
        /// Returns the database type behind an attribute or variable node. An attribute's type
        /// comes from its object in the model, and a based-on variable's from its typed object. A
        /// variable without BasedOn gives NUMERIC, and other node kinds throw.
        /// </summary>
        private eDBType GetDataType(BaseDesignerNode node)
        {
            AttributeNode attributeNode = node as AttributeNode;
            VariableNode variableNode = node as VariableNode;

            if (attributeNode != null) return (attributeNode.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;

            if (variableNode != null)
            {
                if (variableNode.BasedOn != null)
                {
                    return variableNode.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
                }
                else
                {
                    return eDBType.NUMERIC;
                }
            }

            throw new WebPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
        }

        /// <summary>
        /// Returns a fixed help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }
    }
}
